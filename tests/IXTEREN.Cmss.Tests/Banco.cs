using System;
using System.Linq;
using System.Threading;
using IXTEREN.Cmss.BLL;
using IXTEREN.Cmss.DML;
using IXTEREN.Util;
using MySqlConnector;
using Xunit;

// The tests share one database, and one of them switches a setting: they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IXTEREN.Cmss.Tests
{
    /// <summary>
    /// Plain SQL for what a part of the product outside this library writes (rules, payments), and
    /// short ways to set up agents and commissions through the Bo classes.
    /// </summary>
    internal static class Banco
    {
        private static int ultimoCodigo = 1000;

        /// <summary>A code not used by any other test of this run.</summary>
        public static int NovoCodigo() => Interlocked.Increment(ref ultimoCodigo);

        /// <summary>The value the statement selects, else the id it inserted. Values go in as @p0, @p1...</summary>
        public static object Valor(string sql, params object[] valores)
        {
            using MySqlConnection conn = new MySqlConnection(Environment.GetEnvironmentVariable("BPOCMSS"));
            conn.Open();
            using MySqlCommand cmd = new MySqlCommand(sql, conn);
            for (int i = 0; i < valores.Length; i++)
                cmd.Parameters.AddWithValue("@p" + i, valores[i]);
            return cmd.ExecuteScalar() ?? cmd.LastInsertedId;
        }

        public static long Executar(string sql, params object[] valores) => Convert.ToInt64(Valor(sql, valores));

        public static CmssPromotora Promotora(int codigoBackOffice, int codigoPromotora) =>
            new CmssPromotora { CodigoBackOffice = codigoBackOffice, CodigoPromotora = codigoPromotora, NomePromotora = "Promotora " + codigoPromotora };

        /// <summary>Includes an agent with a unique name and returns its code.</summary>
        public static int NovoComissionado(CmssPromotoras promotoras, int vinculo = 0, bool bloqueiaPagamento = false, string banco = "001", string nome = null)
        {
            nome ??= "Agente " + NovoCodigo();
            BoComissionado bo = new BoComissionado();
            bo.IncluirComissionado(nome, "11222333000181", banco, "1234", "98765", "0", 1.5, 2, TiposCmss.TipoComissionado.Comissionado, 0, "teste",
                promotoras, TiposCmss.TipoChavePix.Aleatoria, default, bloqueiaPagamento, "obs", TiposCmss.TipoFechamentoComissao.Mensal, vinculo);
            return bo.ConsultarListaComissionado(TiposCmss.Status.Ativo).Single(x => x.NomeComissionado == nome).CodigoComissionado;
        }

        /// <summary>
        /// An active rule valid from inicio to fim, with one table for the back office, partner firm,
        /// employer 7, proposal type 1 and table "TAB1", and one detail for terms 12 to 48 and rates
        /// 1 to 3. Returns the rule's code.
        /// </summary>
        public static int NovaRegra(int codigoBackOffice, int codigoPromotora, DateTime inicio, DateTime fim, double valor,
            TiposCmss.TipoValorRegraComissao tipoValor = TiposCmss.TipoValorRegraComissao.Percentual,
            TiposCmss.TipoCalculoComissao tipoCalculo = TiposCmss.TipoCalculoComissao.ValorFinanciado)
        {
            int regra = NovoCodigo();
            Executar("INSERT INTO REGRACOMISSAO (RCCODREGRA, RCNRSEQ, RCCODBACK, RCNOMEREGRA, RCDTINI, RCDTFIM) VALUES (@p0, 1, @p1, @p2, @p3, @p4)",
                regra, codigoBackOffice, "Regra " + regra, inicio, fim);
            Executar("INSERT INTO REGRACOMISSAO_TABELA (RTCODREGRA, RTNRSEQ, RTCODBACK, RTCODPROM, RTNOMEPROM, RTCODEMPR, RTNOMEEMPR, RTTPPROP, RTCODTAB, RTNOMETAB) " +
                "VALUES (@p0, 1, @p1, @p2, 'Promotora', 7, 'Empregador', 1, 'TAB1', 'Tabela 1')", regra, codigoBackOffice, codigoPromotora);
            Executar("INSERT INTO REGRACOMISSAO_DETALHE (RDCODREGRA, RDNRSEQ, RDTPCALC, RDPRAZO, RDPRAZOFIM, RDFXTXINI, RDFXTXFIM, RDVLRCMSS, RDTPVLRCMSS, RDTPOPCMSS) " +
                "VALUES (@p0, 1, @p1, 12, 48, 1, 3, @p2, @p3, @p4)", regra, TiposCmss.ConverterTipoCalculoComissao(tipoCalculo), valor,
                TiposCmss.ConverterTipoValorRegraComissao(tipoValor), TiposCmss.ConverterTipoOperacaoComissao(TiposCmss.TipoOperacaoComissao.Unico));
            return regra;
        }

        /// <summary>Records an unpaid, open commission of the agent through BoCalculoComissao.</summary>
        public static void NovaComissao(int comissionado, int backOffice, int proposta, double valor, DateTime data,
            TiposCmss.TipoValorComissao tipoValor = TiposCmss.TipoValorComissao.Unico, string contrato = "CT", int parcela = 1,
            TiposCmss.TipoLancamento lancamento = TiposCmss.TipoLancamento.Credito)
        {
            new BoCalculoComissao().IncluirComissao(comissionado, proposta, contrato, parcela, 1, 1, backOffice, 0, 0, TiposCmss.TipoCalculoComissao.ValorFinanciado,
                1, valor * 100, valor, data, data, Constantes.DataIndeterminada, tipoValor, lancamento, "", "Cliente", "11122233344");
        }

        /// <summary>Records a payment of the agent (as the paying part of the product does) and marks the agent's closed commissions paid by it.</summary>
        public static int Pagar(int comissionado, DateTime data, TiposCmss.StatusPixQI statusQI = TiposCmss.StatusPixQI.Confirmado, string observacao = null, string chavePix = null)
        {
            int id = (int)Executar("INSERT INTO PAGAMENTO (PCCODCOM, PCVLRPGTO, PCDTPGTO, PCSTATUSQI, PCOBSERVACAO, PCCUSUPGTO, PCCHAVEPIX) VALUES (@p0, 99.5, @p1, @p2, @p3, 'pagador', @p4)",
                comissionado, data, (int)statusQI, observacao, chavePix);
            Executar("UPDATE COMISSAO SET CCIDPGTO = @p0, CCDTPGTO = @p1 WHERE CCCODCOM = @p2 AND CCDTFECH <> @p3 AND CCIDPGTO = 0", id, data, comissionado, Constantes.DataIndeterminada);
            return id;
        }
    }
}
