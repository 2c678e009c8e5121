using System;
using System.Data;
using IXTEREN.Cmss.DML;
using IXTEREN.Util.DAL;

namespace IXTEREN.Cmss.DAL
{
    internal class DispatcheNotaFiscalLog : DispatcherBaseJD
    {
        #region Constantes

        private const string PROC_NOTAFISCAL_LOG_LISTA = "JD_SP_BPOCMSS_NOTAFISCAL_LOG_LISTA";
        private const string PROC_NOTAFISCAL_LOG_INCLUIR = "JD_SP_BPOCMSS_NOTAFISCAL_LOG_INCLUIR";

        #endregion

        #region " Contrutores "

        public DispatcheNotaFiscalLog()
        {
        }

        #endregion

        #region " Métodos "
        /// <summary>
        /// Consulta os logs das notas fiscais.
        /// </summary>
        /// <param name="pidNota">Código da nota</param>
        /// <returns>NotaFiscaisLog</returns>

        public NotaFiscaisLog ConsultarLogs(int pidNota)
        {
            object[] parameters = new object[] { pidNota };
            DataSet ds = AcessoTabelasCMSS.ObterRegistros(PROC_NOTAFISCAL_LOG_LISTA, ref parameters);
            NotaFiscaisLog notaFiscaisLog = new NotaFiscaisLog();

            // Assumes a result table exists; an empty table gives an empty collection.
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                notaFiscaisLog.Add(new NotaFiscalLog
                {
                    IdNota = Convert.ToInt32(row["NFLIDNOTA"]),
                    Data = Convert.ToDateTime(row["NFLDATA"]),
                    Ip = Convert.ToString(row["NFLIP"]),
                    Campo = Convert.ToString(row["NFLCAMPO"]),
                    Anterior = Convert.ToString(row["NFLANTERIOR"]),
                    Novo = Convert.ToString(row["NFLNOVO"]),
                    Usuario = Convert.ToString(row["NFLUSUARIO"])

                });
            }

            return notaFiscaisLog;

        }

        /// <summary>
        /// Inclui um log de uma nota fiscal.
        /// </summary>
        /// <param name="pNFLIDNOTA">Código da nota</param>
        /// <param name="pNFLDATA">Data de alteração da nota</param>
        /// <param name="pNFLIP">IP da máquina que alterou a nota</param>
        /// <param name="pNFLUSUARIO">Usuário que alterou a nota</param>
        /// <param name="pNFLCAMPO">Campo alterado o nota</param>
        /// <param name="pNFLANTERIOR">Valor anterior do campo</param>
        /// <param name="pNFLNOVO">Novo valor do campo</param>

        public int IncluirLog(int pNFLIDNOTA, DateTime pNFLDATA, string pNFLIP, string pNFLUSUARIO, string pNFLCAMPO, string pNFLANTERIOR, string pNFLNOVO)
        {
            // The trailing 0 is the output slot for the new log id, which is returned after the
            // call.
            object[] parameters = new object[] { pNFLIDNOTA, pNFLDATA, pNFLIP, pNFLUSUARIO, pNFLCAMPO, pNFLANTERIOR, pNFLNOVO, 0 };
            AcessoTabelasCMSS.ExecutarRequisicao(PROC_NOTAFISCAL_LOG_INCLUIR, ref parameters);
            return Convert.ToInt32(parameters[parameters.Length - 1]);
        }



        #endregion

    }
}
