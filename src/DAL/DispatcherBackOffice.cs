/*
 * Reads and writes back offices through stored procedures. Status and type values are converted
 * with TiposCmss helpers before being sent. Returned rows become BackOfficeCmss objects through
 * PreencherDataSetBackOffice, which both reads share. Inserts return nothing, so a caller that
 * needs the new code must look the back office up again.
 */
using System;
using System.Data;
using IXTEREN.Cmss.DML;

namespace IXTEREN.Cmss.DAL
{
    internal class DispatcherBackOffice : DispatcherBaseJD
    {
        #region Constantes

        private const string PROC_BACKOFFICE_CONSULTA = "JD_SP_BPOCMSS_BACKOFFICE_CONSULTA";
        private const string PROC_BACKOFFICE_LISTA = "JD_SP_BPOCMSS_BACKOFFICE_LISTA";
        private const string PROC_BACKOFFICE_INCLUIR = "JD_SP_BPOCMSS_BACKOFFICE_INCLUIR";
        private const string PROC_BACKOFFICE_ALTERAR = "JD_SP_BPOCMSS_BACKOFFICE_ALTERAR";

        #endregion

        #region " Contrutores "

        public DispatcherBackOffice()
        {
        }

        #endregion

        #region " Métodos "

        /// <summary>
        /// Consulta um backoffice pelo código; null quando não existe.
        /// </summary>
        public BackOfficeCmss ConsultarBackOffice(int pCodigoBackOffice)
        {
            object[] parameters = new object[] { pCodigoBackOffice };
            DataSet ds = AcessoTabelasCMSS.ObterRegistros(PROC_BACKOFFICE_CONSULTA, ref parameters);
            // Stays null unless ValidaConteudoDataSet accepts the result, and even then only the
            // first row is mapped.
            BackOfficeCmss backOffice = null;

            if (ValidaConteudoDataSet(ds))
            {
                backOffice = PreencherDataSetBackOffice(ds.Tables[0].Rows[0]);
            }
            return backOffice;
        }

        /// <summary>
        /// Consulta a lista de backoffices com o status informado.
        /// </summary>
        public BackOfficesCmss ConsultarListaBackOffice(TiposCmss.Status pStatus)
        {
            object[] parameters = new object[] { TiposCmss.ConverterStatus(pStatus) };
            DataSet ds = AcessoTabelasCMSS.ObterRegistros(PROC_BACKOFFICE_LISTA, ref parameters);
            // Created before the query, so callers get an empty list rather than null when
            // ValidaConteudoDataSet rejects the result.
            BackOfficesCmss backOffices = new BackOfficesCmss();

            if (ValidaConteudoDataSet(ds))
            {
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    backOffices.Add(PreencherDataSetBackOffice(row));
                }
            }
            return backOffices;
        }

        /// <summary>
        /// Inclui um backoffice ativo.
        /// </summary>
        public void IncluirBackOffice(string pNomeBackOffice, TiposCmss.TipoBackOffice pTipoBackOffice)
        {
            // No status is sent. The type goes through ConverterTipoBackOffice, not a plain int
            // cast.
            object[] parameters = new object[] { pNomeBackOffice, TiposCmss.ConverterTipoBackOffice(pTipoBackOffice) };
            AcessoTabelasCMSS.ExecutarRequisicao(PROC_BACKOFFICE_INCLUIR, ref parameters);
        }

        /// <summary>
        /// Altera o nome e o tipo de um backoffice.
        /// </summary>
        public void AlterarBackOffice(int pCodigoBackOffice, string pNomeBackOffice, TiposCmss.TipoBackOffice pTipoBackOffice)
        {
            // pCodigoBackOffice picks the record; status is not among the values sent, so it
            // cannot be changed here.
            object[] parameters = new object[] { pCodigoBackOffice, pNomeBackOffice, TiposCmss.ConverterTipoBackOffice(pTipoBackOffice) };
            AcessoTabelasCMSS.ExecutarRequisicao(PROC_BACKOFFICE_ALTERAR, ref parameters);
        }

        /// <summary>
        /// TipoBackOffice is read with a plain int cast but written through
        /// ConverterTipoBackOffice, so the round trip holds only while that converter yields the
        /// enum's integer. Ativo is true only when the text of BOATIVO equals what ConverterStatus
        /// gives for Status.Ativo; every other value reads as inactive.
        /// </summary>
        private BackOfficeCmss PreencherDataSetBackOffice(DataRow dr)
        {
            return new BackOfficeCmss
            {
                CodigoBackOffice = Convert.ToInt32(dr["BOCODBACK"]),
                NomeBackOffice = Convert.ToString(dr["BONOMEBACK"]),
                TipoBackOffice = (TiposCmss.TipoBackOffice)Convert.ToInt32(dr["BOTPBACK"]),
                Ativo = Convert.ToString(dr["BOATIVO"]) == TiposCmss.ConverterStatus(TiposCmss.Status.Ativo)
            };
        }

        #endregion
    }
}
