/*
 * Checks commission queries in BoComissoes and payment validation in BoPagamentoComissao against
 * the database. Each test creates comissionados on a back office unique to its instance, records
 * commissions with Banco.NovaComissao, closes them with BoFechamento.FecharComissao and registers
 * payments with Banco.Pagar. It then reads the results back through the business objects. Each
 * test uses dates in its own year, so closings and payments from different tests stay apart.
 * Validation keeps comissionados in a cache between calls, so a test that changes a comissionado
 * and validates it again must either bypass or clear that cache.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using IXTEREN.Cmss.BLL;
using IXTEREN.Cmss.DML;
using IXTEREN.Util;
using Xunit;
using static IXTEREN.Cmss.DML.TiposCmss;

namespace IXTEREN.Cmss.Tests
{
    public class ComissoesTests
    {
        private readonly BoComissoes bo = new BoComissoes();
        private readonly BoPagamentoComissao boPagamento = new BoPagamentoComissao();
        /// <summary>
        /// A readonly field initialised per instance, and xUnit builds one instance per test, so
        /// every test gets its own back office code.
        /// </summary>
        private readonly int backOffice = Banco.NovoCodigo();

        /// <summary>
        /// Creates a comissionado with one new promotora on this instance's back office.
        /// bloqueiaPagamento and banco are passed through, so tests can make a blocked
        /// comissionado, one with an empty bank or one whose bank has no ISPB.
        /// </summary>
        private int Comissionado(bool bloqueiaPagamento = false, string banco = "001") =>
            Banco.NovoComissionado(new CmssPromotoras { Banco.Promotora(backOffice, Banco.NovoCodigo()) }, 0, bloqueiaPagamento, banco);

        /// <summary>
        /// Validates a bare Comissao that carries only the comissionado code and returns the
        /// message. The boolean result is discarded, so callers compare messages, and an empty
        /// string means nothing blocks payment.
        /// </summary>
        private string Validar(int comissionado, bool usarCache = true)
        {
            boPagamento.ValidaPagamentoComissao(new Comissao { CodigoComissionado = comissionado }, out string mensagem, usarCache);
            return mensagem;
        }

        [Fact]
        public void ConsultarComissaoSintetica_SomaAsFechadasPorComissionado_DebitoNegativo_FiltraPropostaEPagamento()
        {
            int a = Comissionado(), b = Comissionado(), proposta = Banco.NovoCodigo();
            // The commissions are dated 10 May, closed on 31 May and paid on 5 June.
            DateTime data = new DateTime(2034, 5, 10), fechamento = new DateTime(2034, 5, 31), pagamento = new DateTime(2034, 6, 5);
            Banco.NovaComissao(a, backOffice, proposta, 10, data);
            Banco.NovaComissao(a, backOffice, Banco.NovoCodigo(), 30, data);
            // This one is a debit, so a's closed total is 10 + 30 − 5 = 35: debits count as
            // negative in the sum.
            Banco.NovaComissao(a, backOffice, Banco.NovoCodigo(), 5, data, lancamento: TipoLancamento.Debito);
            Banco.NovaComissao(b, backOffice, Banco.NovoCodigo(), 7, data);
            // The closing runs before the next commission is added, so that later entry stays open
            // and the 'F' total remains 35.
            new BoFechamento().FecharComissao(fechamento);
            Banco.NovaComissao(a, backOffice, proposta, 5, data);

            Comissao linha = Assert.Single(bo.ConsultarComissaoSintetica(a, fechamento, fechamento, "F", StatusPagamentoComissao.Todos, true));
            // Before payment, the row carries no payment: DataPagamento holds
            // Constantes.DataIndeterminada, IdPagamento is 0 and DetalhePagamento is null.
            Assert.Equal((35.0, fechamento, 1.5, Constantes.DataIndeterminada, 0, null), (linha.ValorComissao, linha.DataDeFechamento, linha.TaxaIR, linha.DataPagamento, linha.IdPagamento, linha.DetalhePagamento));
            // This commission is filtered by proposta, and that proposta also has the open entry
            // of 5, yet the result is still a single row of 10.
            Assert.Equal(10, Assert.Single(bo.ConsultarComissaoSintetica(a, data, data, "C", StatusPagamentoComissao.Previsto, false, pNumeroProposta: proposta)).ValorComissao);
            // Code 0 means all comissionados. The result is narrowed to a and b and expected in
            // that order, 35 then 7.
            Assert.Equal(new[] { 35.0, 7.0 }, bo.ConsultarComissaoSintetica(0, fechamento, fechamento, "F", StatusPagamentoComissao.Todos, false).Where(x => x.CodigoComissionado == a || x.CodigoComissionado == b).Select(x => x.ValorComissao));

            // Once paid, a has no Previsto row on its closing date, and the paid row is found by
            // payment date with 'P'.
            int id = Banco.Pagar(a, pagamento);

            Assert.Empty(bo.ConsultarComissaoSintetica(a, fechamento, fechamento, "F", StatusPagamentoComissao.Previsto, false));
            Comissao paga = Assert.Single(bo.ConsultarComissaoSintetica(a, pagamento, pagamento, "P", StatusPagamentoComissao.Pago, true));
            // The row's IdPagamento and its DetalhePagamento both refer to the payment id returned
            // by Pagar.
            Assert.Equal((id, id, 99.5), (paga.IdPagamento, paga.DetalhePagamento.IdPagamento, paga.DetalhePagamento.ValorPagamento));
        }

        [Fact]
        public void ConsultarComissaoSintetica_ValidaOPagamentoSoComAConfiguracaoLigada()
        {
            // Four comissionados for four outcomes: apt, blocked, last payment rejected, and
            // rejected but paid later.
            int apto = Comissionado(), bloqueado = Comissionado(true), rejeitado = Comissionado(), pagoAposRejeicao = Comissionado();
            DateTime fechamento = new DateTime(2035, 5, 31);
            foreach (int comissionado in new[] { apto, bloqueado, rejeitado, pagoAposRejeicao })
                Banco.NovaComissao(comissionado, backOffice, Banco.NovoCodigo(), 10, fechamento);
            Banco.Pagar(rejeitado, new DateTime(2035, 4, 1), StatusPixQI.Rejeitado, "Chave PIX recusada");
            Banco.Pagar(pagoAposRejeicao, new DateTime(2035, 4, 1), StatusPixQI.Rejeitado, "Conta inexistente");
            // A successful payment after the rejection means this comissionado's last payment is
            // no longer the rejected one.
            Banco.Pagar(pagoAposRejeicao, new DateTime(2035, 4, 15));
            new BoFechamento().FecharComissao(fechamento);

            // Supplies a bank-to-ISPB map holding only bank 001, the default bank that
            // Comissionado passes.
            Dictionary<int, string> Mensagens() => bo.ConsultarComissaoSintetica(0, fechamento, fechamento, "F", StatusPagamentoComissao.Todos, false, true, new Dictionary<string, string> { ["001"] = "00000000" })
                .ToDictionary(x => x.CodigoComissionado, x => x.MensagemValidacaoPagamento);

            // While CMSS_PAGAMENTO_COMISSAO_QI is unset, no validation message is filled in, not
            // even for the apt comissionado.
            Assert.Null(Mensagens()[apto]);
            Environment.SetEnvironmentVariable("CMSS_PAGAMENTO_COMISSAO_QI", "true");
            try
            {
                Dictionary<int, string> mensagens = Mensagens();
                // The rejected comissionado reports the observation text of its rejected payment,
                // while the one paid after a rejection counts as apt.
                Assert.Equal(("Comissão apta ao pagamento.", "Pagamento bloqueado para o comissionado.", "Chave PIX recusada", "Comissão apta ao pagamento."),
                    (mensagens[apto], mensagens[bloqueado], mensagens[rejeitado], mensagens[pagoAposRejeicao]));
            }
            finally
            {
                // Removes the variable again, so later tests see it unset.
                Environment.SetEnvironmentVariable("CMSS_PAGAMENTO_COMISSAO_QI", null);
            }
        }

        [Fact]
        public void ConsultarComissaoAnalitica_UmaAUma_ComOPagamentoEAChavePixDaPaga()
        {
            int a = Comissionado();
            Guid chave = Guid.NewGuid();
            Banco.NovaComissao(a, backOffice, Banco.NovoCodigo(), 10, new DateTime(2036, 5, 10), contrato: "paga");
            new BoFechamento().FecharComissao(new DateTime(2036, 5, 31));
            int id = Banco.Pagar(a, new DateTime(2036, 6, 5), chavePix: chave.ToString());
            Banco.NovaComissao(a, backOffice, Banco.NovoCodigo(), 20, new DateTime(2036, 6, 10), contrato: "aberta");
            new BoFechamento().FecharComissao(new DateTime(2036, 6, 30));

            Comissoes comissoes = bo.ConsultarComissaoAnalitica(a, new DateTime(2036, 5, 1), new DateTime(2036, 6, 30), "F", 0);

            Assert.Equal(new[] { "paga", "aberta" }, comissoes.Select(x => x.NumeroContrato));
            // The paid commission's detail carries the Pix key that was given to Pagar as text and
            // comes back as a Guid. It also has status Confirmado and the user 'pagador'.
            Assert.Equal((id, chave, StatusPixQI.Confirmado, "pagador"), (comissoes[0].DetalhePagamento.IdPagamento, comissoes[0].DetalhePagamento.ChavePix, comissoes[0].DetalhePagamento.StatusQI, comissoes[0].DetalhePagamento.UsuarioResponsavel));
            // The commission closed after that payment has no payment detail.
            Assert.Null(comissoes[1].DetalhePagamento);
            // A nonzero payment id restricts the list to the commissions of that payment, while 0
            // leaves it unrestricted.
            Assert.Equal("paga", Assert.Single(bo.ConsultarComissaoAnalitica(a, new DateTime(2036, 5, 1), new DateTime(2036, 6, 30), "F", id)).NumeroContrato);
        }

        [Fact]
        public void ConsultarComissaoPaga_TrazOsPagamentosDoPeriodoAteOFimDoUltimoDia()
        {
            int a = Comissionado();
            // The 18:00 payment on 10 January must fall inside a period ending on 10 January at
            // midnight, so the query reaches the end of that day; the 11 January payment stays
            // out.
            int id = Banco.Pagar(a, new DateTime(2037, 1, 10, 18, 0, 0));
            Banco.Pagar(a, new DateTime(2037, 1, 11));

            DataTable pagos = bo.ConsultarComissaoPaga(a, new DateTime(2037, 1, 1), new DateTime(2037, 1, 10)).Tables[0];

            Assert.Equal(new[] { id }, pagos.Rows.Cast<DataRow>().Select(x => Convert.ToInt32(x["PCIDPGTO"])));
        }

        [Fact]
        public void ValidaPagamentoComissao_DizPorQueNaoPodePagar()
        {
            int inativo = Comissionado(), semConta = Comissionado(banco: ""), semISPB = Comissionado(banco: "999"), apto = Comissionado();
            new BoComissionado().AlterarStatus(inativo, false);
            // Loads the map that validation reads. Only bank 001 is known, so bank 999 gets the
            // missing-ISPB message.
            boPagamento.CarregarDicionarioBancoISPB(new Dictionary<string, string> { ["001"] = "00000000" });

            // Expected messages in order: unknown code 987654, inactive, empty bank, bank without
            // ISPB, and an empty message for the apt comissionado.
            Assert.Equal(new[] { "Comissionado não encontrado.", "Comissionado inativo.", "Comissionado sem conta bancária cadastrada.", "Banco 999 do comissionado sem código ISPB.", "" },
                new[] { 987654, inativo, semConta, semISPB, apto }.Select(x => Validar(x)));
            Assert.True(boPagamento.ValidaPagamentoComissao(new Comissao { CodigoComissionado = apto }, out _, true));
        }

        [Fact]
        public void LimparCacheComissionado_FazAValidacaoLerOComissionadoDeNovo()
        {
            int a = Comissionado();
            // The first validation caches a as active.
            Validar(a);
            new BoComissionado().AlterarStatus(a, false);

            // While the cache is in use, the deactivation goes unseen.
            Assert.Equal("", Validar(a));
            // Bypassing the cache reads the inactive state and also stores it. After reactivation,
            // the cached call still reports the comissionado as inactive.
            Assert.Equal("Comissionado inativo.", Validar(a, false));
            new BoComissionado().AlterarStatus(a, true);
            Assert.Equal("Comissionado inativo.", Validar(a));
            // Clearing the cache makes the next cached call read the current, active state.
            boPagamento.LimparCacheComissionado();
            Assert.Equal("", Validar(a));
        }

        [Fact]
        public void ConsultarUltimaRejeicaoQI_SoQuandoOUltimoPagamentoFoiRejeitado()
        {
            int a = Comissionado();
            Banco.Pagar(a, new DateTime(2038, 1, 1), StatusPixQI.Rejeitado, "antiga");
            Banco.Pagar(a, new DateTime(2038, 2, 1), StatusPixQI.Rejeitado, "recente");

            // With two rejections, the one with the later date is returned.
            Assert.Equal("recente", boPagamento.ConsultarUltimaRejeicaoQI(a).Observacao);
            Banco.Pagar(a, new DateTime(2038, 3, 1), StatusPixQI.Confirmado, "paga");
            // After a confirmed payment the result is null, because only the last payment counts;
            // a comissionado with no payments also gives null.
            Assert.Null(boPagamento.ConsultarUltimaRejeicaoQI(a));
            Assert.Null(boPagamento.ConsultarUltimaRejeicaoQI(Comissionado()));
        }

        [Fact]
        public void ConsultarPagamentosComissionadoPorID_SoOPagamentoDoComissionado()
        {
            int a = Comissionado();
            int id = Banco.Pagar(a, new DateTime(2038, 5, 1));

            Assert.Equal(id, Assert.Single(boPagamento.ConsultarPagamentosComissionadoPorID(a, id)).IdPagamento);
            // The same payment id under another comissionado's code gives nothing.
            Assert.Empty(boPagamento.ConsultarPagamentosComissionadoPorID(Comissionado(), id));
        }
    }
}
