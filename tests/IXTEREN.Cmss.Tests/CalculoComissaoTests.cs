/*
 * Tests BoCalculoComissao on the shared database: calculating commissions from a rule without
 * storing them, recording them, settling PMT entries with BaixarComissoesPMT, reversing a
 * settlement, cancelling, and closing through BoFechamento. xUnit builds a new instance for each
 * test, so each test gets fresh codes for back office, partner firm and proposal, plus one active
 * agent linked to that pair, which keeps its rows apart from other tests' rows. FecharComissao
 * takes only a date, so each test that closes uses a date no other test closes.
 */
using System;
using System.Linq;
using IXTEREN.Cmss.BLL;
using IXTEREN.Cmss.DML;
using IXTEREN.Util;
using Xunit;
using static IXTEREN.Cmss.DML.TiposCmss;

namespace IXTEREN.Cmss.Tests
{
    public class CalculoComissaoTests
    {
        private readonly BoCalculoComissao bo = new BoCalculoComissao();
        private readonly int backOffice = Banco.NovoCodigo(), promotora = Banco.NovoCodigo(), proposta = Banco.NovoCodigo();
        private readonly int comissionado;

        public CalculoComissaoTests()
        {
            comissionado = Banco.NovoComissionado(new CmssPromotoras { Banco.Promotora(backOffice, promotora) });
        }

        /// <summary>
        /// The defaults fall inside the rule that Banco.NovaRegra writes: term 24 within 12 to 48,
        /// rate 2.0 within 1 to 3, a date in 2029, table TAB1, employer 7 and proposal type 1.
        /// 10000 is the financed value and 9000 the net one.
        /// </summary>
        private CalculosComissao Calcular(int prazo = 24, double taxa = 2.0, string data = "2029-06-01", string tabela = "TAB1") =>
            bo.CalcularComissao(backOffice, promotora, 7, 1, proposta, DateTime.Parse(data), tabela, 10000, 9000, prazo, taxa);

        /// <summary>
        /// ExecuteScalar gives the column of the first matching row, so the contract and
        /// installment are expected to pick out one commission.
        /// </summary>
        private static DateTime Data(string coluna, string contrato, int parcela = 1) =>
            (DateTime)Banco.Valor("SELECT " + coluna + " FROM COMISSAO WHERE CCNROPER = @p0 AND CCNRPARC = @p1", contrato, parcela);

        private int NovaRegra(double valor, TipoValorRegraComissao tipoValor = TipoValorRegraComissao.Percentual, TipoCalculoComissao tipoCalculo = TipoCalculoComissao.ValorFinanciado) =>
            Banco.NovaRegra(backOffice, promotora, new DateTime(2029, 1, 1), new DateTime(2029, 12, 31), valor, tipoValor, tipoCalculo);

        [Fact]
        public void CalcularComissao_PercentualSobreOFinanciado_ParaCadaComissionadoAtivo_SemGravar()
        {
            int regra = NovaRegra(2.5);
            int inativo = Banco.NovoComissionado(new CmssPromotoras { Banco.Promotora(backOffice, promotora) });
            // This second agent is linked to the same partner firm but made inactive;
            // Assert.Single then shows that it gets no calculation.
            new BoComissionado().AlterarStatus(inativo, false);

            CalculoComissao calculo = Assert.Single(Calcular());

            // A Percentual rule on ValorFinanciado: 2.5% of 10000 gives 250.
            Assert.Equal((comissionado, proposta, regra, 1, backOffice, TipoCalculoComissao.ValorFinanciado, 2.5, 10000.0, 250.0, TipoValorComissao.Unico, TipoLancamento.Credito),
                (calculo.CodigoComissionado, calculo.NumeroProposta, calculo.CodigoRegra, calculo.Sequencial, calculo.CodigoBackOffice, calculo.TipoCalculoComissao,
                 calculo.Porcentagem, calculo.ValorBaseCalculo, calculo.ValorComissao, calculo.TipoValorComissao, calculo.TipoLancamento));
            Assert.True(calculo.IdRegraDetalhe > 0 && calculo.IdRegraTabela > 0);
            // CalcularComissao only returns its result; nothing is stored for the proposal.
            Assert.Empty(bo.ConsultarComissoesProposta(proposta));
        }

        [Fact]
        public void CalcularComissao_FixoSobreOLiquido_ATardeDoUltimoDiaDaVigencia_DaOValorFixo()
        {
            NovaRegra(80, TipoValorRegraComissao.Fixo, TipoCalculoComissao.ValorLiquido);

            // At 15:00 on the rule's last day the rule still matches, so the end date covers the
            // whole day. The fixed rule gives 80 whatever the base, here the net 9000.
            CalculoComissao calculo = Assert.Single(Calcular(data: "2029-12-31 15:00"));

            Assert.Equal((9000.0, 80.0), (calculo.ValorBaseCalculo, calculo.ValorComissao));
        }

        /// <summary>
        /// Each row breaks one condition of the rule: term 60 is above 48, term 6 is below 12, rate
        /// 3.5 is above 3, a date in 2030 is outside the 2029 validity, and table TAB2 is not TAB1.
        /// </summary>
        [Theory]
        [InlineData(60, 2.0, "2029-06-01", "TAB1")]
        [InlineData(6, 2.0, "2029-06-01", "TAB1")]
        [InlineData(24, 3.5, "2029-06-01", "TAB1")]
        [InlineData(24, 2.0, "2030-06-01", "TAB1")]
        [InlineData(24, 2.0, "2029-06-01", "TAB2")]
        public void CalcularComissao_PrazoTaxaVigenciaOuTabelaFora_NaoDaNada(int prazo, double taxa, string data, string tabela)
        {
            NovaRegra(2.5);

            Assert.Empty(Calcular(prazo, taxa, data, tabela));
        }

        [Fact]
        public void IncluirComissao_AsDuasSobrecargas_GravamNaoPagas_EAConsultaTrazAsDaProposta()
        {
            DateTime data = new DateTime(2043, 3, 1);
            bo.IncluirComissao(comissionado, proposta, "I1", 2, 5, 1, backOffice, 11, 12, TipoCalculoComissao.ValorLiquido, 2.5, 9000, 225, data, data.AddDays(5),
                Constantes.DataIndeterminada, TipoValorComissao.PMT, TipoLancamento.Credito, "obs", "Cliente", "11122233344");
            bo.IncluirComissao(comissionado, proposta, "I2", 1, 5, 1, backOffice, 11, 12, TipoCalculoComissao.ValorFinanciado, 1, 10000, 100, data, data,
                Constantes.DataIndeterminada, TipoValorComissao.Unico, TipoLancamento.Debito, "", "Cliente", "11122233344", "ORIG-9");
            // A commission of another proposal, which the query must leave out.
            Banco.NovaComissao(comissionado, backOffice, Banco.NovoCodigo(), 50, data);

            CalculosComissao gravadas = bo.ConsultarComissoesProposta(proposta);

            Assert.Equal(new[] { "I1", "I2" }, gravadas.Select(x => x.NumeroContrato));
            CalculoComissao primeira = gravadas[0];
            Assert.Equal((2, 5, 11, 12, TipoCalculoComissao.ValorLiquido, 225.0, data.AddDays(5), TipoValorComissao.PMT, "obs", ""),
                (primeira.NumeroParcela, primeira.CodigoRegra, primeira.IdRegraDetalhe, primeira.IdRegraTabela, primeira.TipoCalculoComissao, primeira.ValorComissao,
                 primeira.DataAgendamento, primeira.TipoValorComissao, primeira.Observacao, primeira.IdOriginador));
            Assert.Equal(("ORIG-9", TipoLancamento.Debito), (gravadas[1].IdOriginador, gravadas[1].TipoLancamento));
            // Recorded commissions start unpaid: their payment date is still DataIndeterminada and
            // their payment id is 0.
            Assert.Equal(0, Banco.Executar("SELECT COUNT(*) FROM COMISSAO WHERE CCNRPROP = @p0 AND (CCDTPGTO <> @p1 OR CCIDPGTO <> 0)", proposta, Constantes.DataIndeterminada));
        }

        [Fact]
        public void BaixarComissoesPMT_SoAsPMTDoBackOfficeAgendadasAteODiaDaData()
        {
            string c = "B" + proposta;
            // Of the four entries, only "a" is settled. It is a PMT entry of this back office
            // scheduled on the cut-off day, and even at 15:00, past that day's midnight, it gets
            // the calculation date as CCDTBAIXA. "b" is a day late and "d" belongs to another back
            // office, so both keep DataIndeterminada. The Unico entry "c" already carries its own
            // date from the recording.
            DateTime agendada = new DateTime(2041, 1, 31, 15, 0, 0), calculo = new DateTime(2041, 2, 1);
            Banco.NovaComissao(comissionado, backOffice, proposta, 10, agendada, TipoValorComissao.PMT, c + "a");
            Banco.NovaComissao(comissionado, backOffice, proposta, 10, agendada.AddDays(1), TipoValorComissao.PMT, c + "b");
            Banco.NovaComissao(comissionado, backOffice, proposta, 10, agendada, TipoValorComissao.Unico, c + "c");
            Banco.NovaComissao(comissionado, Banco.NovoCodigo(), proposta, 10, agendada, TipoValorComissao.PMT, c + "d");

            bo.BaixarComissoesPMT(backOffice, new DateTime(2041, 1, 31), calculo);

            Assert.Equal(new[] { calculo, Constantes.DataIndeterminada, agendada, Constantes.DataIndeterminada }, new[] { "a", "b", "c", "d" }.Select(x => Data("CCDTBAIXA", c + x)));
        }

        [Fact]
        public void EstornarComissoes_DesfazABaixaDasAindaNaoFechadas()
        {
            string c = "E" + proposta;
            DateTime calculo = new DateTime(2042, 1, 6);
            // The "fechada" entry is settled on the calculation date and closed by FecharComissao.
            // Only then is the "aberta" entry recorded and settled on the same calculation date.
            Banco.NovaComissao(comissionado, backOffice, proposta, 10, new DateTime(2042, 1, 5), TipoValorComissao.PMT, c + "fechada");
            bo.BaixarComissoesPMT(backOffice, new DateTime(2042, 1, 5), calculo);
            new BoFechamento().FecharComissao(calculo);
            Banco.NovaComissao(comissionado, backOffice, proposta, 10, new DateTime(2042, 1, 31, 15, 0, 0), TipoValorComissao.PMT, c + "aberta");
            bo.BaixarComissoesPMT(backOffice, new DateTime(2042, 1, 31), calculo);

            // A reversal whose calculation date differs from the settlement's leaves the entry
            // settled.
            bo.EstornarComissoes(backOffice, new DateTime(2042, 1, 31), calculo.AddDays(1));
            Assert.Equal(calculo, Data("CCDTBAIXA", c + "aberta"));
            bo.EstornarComissoes(backOffice, new DateTime(2042, 1, 31), calculo);

            Assert.Equal(Constantes.DataIndeterminada, Data("CCDTBAIXA", c + "aberta"));
            // The closed entry keeps its settlement even though it falls inside the reversal's
            // range.
            Assert.Equal(calculo, Data("CCDTBAIXA", c + "fechada"));
        }

        [Fact]
        public void CancelarComissoes_TiraAParcelaDoFechamentoEDoRelatorio()
        {
            string c = "C" + proposta;
            DateTime data = new DateTime(2032, 3, 10), fechamento = new DateTime(2032, 3, 31);
            Banco.NovaComissao(comissionado, backOffice, proposta, 10, data, TipoValorComissao.Unico, c, 1);
            Banco.NovaComissao(comissionado, backOffice, proposta, 30, data, TipoValorComissao.Unico, c, 2);

            // Cancels only installment 1 of the contract, giving it a cancellation date five days
            // after its own date.
            bo.CancelarComissoes(backOffice, comissionado, 1, data.AddDays(5), c, 1);
            new BoFechamento().FecharComissao(fechamento);

            // The closing skips the cancelled installment, which stays open, while installment 2
            // is closed on the closing date.
            Assert.Equal((data.AddDays(5), Constantes.DataIndeterminada, fechamento), (Data("CCDTCANC", c), Data("CCDTFECH", c), Data("CCDTFECH", c, 2)));
            Comissao sintetica = Assert.Single(new BoComissoes().ConsultarComissaoSintetica(comissionado, fechamento, fechamento, "F", StatusPagamentoComissao.Todos, false));
            // The report for the closing date totals only installment 2, so it shows 30 rather
            // than 10 plus 30.
            Assert.Equal(30, sintetica.ValorComissao);
        }

        [Fact]
        public void FecharComissao_FechaAsDevidasAteAData_ESegundoFechamentoFalha()
        {
            string c = "F" + proposta;
            DateTime data = new DateTime(2031, 1, 10), fechamento = new DateTime(2031, 1, 31);
            // Three entries: a Unico one due before the closing date, a PMT one that is never
            // settled, and a Unico one dated a month after the closing date.
            Banco.NovaComissao(comissionado, backOffice, proposta, 10, data, TipoValorComissao.Unico, c + "devida");
            Banco.NovaComissao(comissionado, backOffice, proposta, 10, data, TipoValorComissao.PMT, c + "pmt");
            Banco.NovaComissao(comissionado, backOffice, proposta, 10, data.AddMonths(1), TipoValorComissao.Unico, c + "depois");

            BoFechamento boFechamento = new BoFechamento();
            boFechamento.FecharComissao(fechamento);

            Assert.Equal(new[] { fechamento, Constantes.DataIndeterminada, Constantes.DataIndeterminada }, new[] { "devida", "pmt", "depois" }.Select(x => Data("CCDTFECH", c + x)));
            // Closing the same date a second time throws a plain Exception whose message shows the
            // date as day/month/year.
            Exception erro = Assert.Throws<Exception>(() => boFechamento.FecharComissao(fechamento));
            Assert.Equal("Fechamento não executado. Sistema já está fechado para a data 31/01/2031!", erro.Message);
        }
    }
}
