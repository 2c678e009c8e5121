/*
 * Runs two report procedures through AcessoTabelasCMSS and returns their DataSets as they come,
 * with no mapping or empty-result check, so callers read the columns themselves.
 */
using System;

namespace IXTEREN.Cmss.DAL
{
    internal class DispatcherRelatorios : DispatcherBaseJD
    {
        #region "PROCEDURES"

        private const string PROC_RELATORIO_COMISSOES = "JD_SP_BPOCMSS_RL_COMISSOES_V9";

        private const string PROC_RELATORIO_REGRAS = "JD_SP_BPOCMSS_RL_REGRAS_V3";

        #endregion

        public DispatcherRelatorios()
            : base()
        {
        }

        public System.Data.DataSet ConsultarRelatorioDeComissoes(string pTipoData, DateTime pDataInicio, DateTime pDataFim, int pCodigoComissaionado)
        {
            // Arguments go in this order: date type, start date, end date, commissioned code;
            // pTipoData is sent as the raw string.
            object[] parametros = { pTipoData, pDataInicio, pDataFim, pCodigoComissaionado };
            return this.AcessoTabelasCMSS.ObterRegistros(PROC_RELATORIO_COMISSOES, ref parametros);
        }

        public System.Data.DataSet ConsultarRelatorioDeRegras(DateTime pDataReferencia)
        {
            object[] parametros = { pDataReferencia };
            return this.AcessoTabelasCMSS.ObterRegistros(PROC_RELATORIO_REGRAS, ref parametros);
        }
    }
}
