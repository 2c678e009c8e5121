/*
 * Moves invoice records between the caller and stored procedures. Each public method packs its
 * arguments into a positional object array and hands it to AcessoTabelasCMSS under one of the
 * procedure-name constants. The result is then ignored, read back from the array, or turned into
 * NotaFiscal objects by PreencherDataSetNotaFiscal. The list read and the single-note read share
 * that mapper, so both procedures must return the same columns.
 */
using System;
using System.Data;
using IXTEREN.Cmss.DML;

namespace IXTEREN.Cmss.DAL
{
    internal class DispatcheNotaFiscal : DispatcherBaseJD
    {
        #region Constantes

        /// <summary>
        /// Each of these procedure names is used by exactly one method below.
        /// </summary>
        private const string PROC_NOTAFISCAL_LISTA = "JD_SP_BPOCMSS_NOTAFISCAL_LISTA";
        private const string PROC_NOTAFISCAL_CONSULTA = "JD_SP_BPOCMSS_NOTAFISCAL_CONSULTA";
        private const string PROC_NOTAFISCAL_EXISTE_NUMNOTA = "JD_SP_BPOCMSS_NOTAFISCAL_EXISTE_NUMNOTA";
        private const string PROC_NOTAFISCAL_INCLUIR = "JD_SP_BPOCMSS_NOTAFISCAL_INCLUIR";
        private const string PROC_NOTAFISCAL_ALTERAR = "JD_SP_BPOCMSS_NOTAFISCAL_ALTERAR";
        private const string PROC_NOTAFISCAL_EXCLUIR = "JD_SP_BPOCMSS_NOTAFISCAL_EXCLUIR";

        #endregion

        #region " Contrutores "

        public DispatcheNotaFiscal()
        {
        }

        #endregion

        #region " Métodos "

        /// <summary>
        /// Consulta todas as notas fiscais, com o nome do comissionado.
        /// </summary>
        public NotasFiscais ConsultarNotasFiscais()
        {
            object[] parameters = new object[] { };
            DataSet ds = AcessoTabelasCMSS.ObterRegistros(PROC_NOTAFISCAL_LISTA, ref parameters);
            NotasFiscais notasFiscais = new NotasFiscais();

            // Every row of the first result table becomes one NotaFiscal, in the order the
            // procedure returns them.
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                notasFiscais.Add(PreencherDataSetNotaFiscal(row));
            }
            return notasFiscais;
        }

        /// <summary>
        /// Consulta uma nota fiscal pelo id; null quando não existe.
        /// </summary>
        public NotaFiscal SelecionaNotasFiscal(int pId)
        {
            object[] parameters = new object[] { pId };
            DataSet ds = AcessoTabelasCMSS.ObterRegistros(PROC_NOTAFISCAL_CONSULTA, ref parameters);
            // Only the first row is mapped, and only when ValidaConteudoDataSet accepts the
            // result; any further rows are ignored.
            return ValidaConteudoDataSet(ds) ? PreencherDataSetNotaFiscal(ds.Tables[0].Rows[0]) : null;
        }

        /// <summary>
        /// Verdadeiro quando outra nota do comissionado, que não a de id pId, tem o número informado.
        /// </summary>
        public bool ExisteNumNota(string pNumNota, int pCodigoComissionado, int pId)
        {
            // Passing the id of the note being edited keeps its own number from counting as a
            // duplicate.
            object[] parameters = new object[] { pNumNota, pCodigoComissionado, pId };
            return AcessoTabelasCMSS.VerificarExistenciaDeRegistro(PROC_NOTAFISCAL_EXISTE_NUMNOTA, ref parameters);
        }

        /// <summary>
        /// Inclui uma nota fiscal e retorna o id gerado, devolvido no último parâmetro.
        /// </summary>
        public int IncluirNotaFiscal(string pNumNota, int pCodigoComissionado, TiposCmss.TipoStatusNotaFiscal pStatus, DateTime pDataAgendamento, double pValor,
            TiposCmss.TipoNotaFiscal pTipoNota, string pObs, string pArquivo, string pUsuario)
        {
            // The trailing 0 reserves the slot for the new id. Enums go in as their integer
            // values, which the casts in PreencherDataSetNotaFiscal turn back.
            object[] parameters = new object[] { pNumNota, pCodigoComissionado, (int)pStatus, pDataAgendamento, pValor, (int)pTipoNota, pObs, pArquivo, pUsuario, 0 };
            AcessoTabelasCMSS.ExecutarRequisicao(PROC_NOTAFISCAL_INCLUIR, ref parameters);
            // parameters is passed by ref, so the id is read from the last slot after the call,
            // whether the array was updated in place or replaced.
            return Convert.ToInt32(parameters[parameters.Length - 1]);
        }

        /// <summary>
        /// Takes the same values as IncluirNotaFiscal, in the same order, with the note's id in
        /// front and no trailing output slot.
        /// </summary>
        public void AlterarNotaFiscal(int pId, string pNumNota, int pCodigoComissionado, TiposCmss.TipoStatusNotaFiscal pStatus, DateTime pDataAgendamento, double pValor,
            TiposCmss.TipoNotaFiscal pTipoNota, string pObs, string pArquivo, string pUsuario)
        {
            object[] parameters = new object[] { pId, pNumNota, pCodigoComissionado, (int)pStatus, pDataAgendamento, pValor, (int)pTipoNota, pObs, pArquivo, pUsuario };
            AcessoTabelasCMSS.ExecutarRequisicao(PROC_NOTAFISCAL_ALTERAR, ref parameters);
        }

        public void ExcluirNotaFiscal(int pId, string pUsuario)
        {
            object[] parameters = new object[] { pId, pUsuario };
            AcessoTabelasCMSS.ExecutarRequisicao(PROC_NOTAFISCAL_EXCLUIR, ref parameters);
        }

        /// <summary>
        /// Convert.ToString turns a null column into an empty string, but the int, double and
        /// DateTime conversions throw on DBNull, so NFID, NFCODCOM, NFSTATUS, NFVALOR, NFDTAGEND
        /// and NFTIPO must not be null. An integer outside the enum still casts without error.
        /// </summary>
        private NotaFiscal PreencherDataSetNotaFiscal(DataRow dr)
        {
            return new NotaFiscal
            {
                Id = Convert.ToInt32(dr["NFID"]),
                NumNota = Convert.ToString(dr["NFNUMNOTA"]),
                CodigoComissionado = Convert.ToInt32(dr["NFCODCOM"]),
                NomeComissionado = Convert.ToString(dr["CMNOMECOM"]),
                Status = (TiposCmss.TipoStatusNotaFiscal)Convert.ToInt32(dr["NFSTATUS"]),
                Valor = Convert.ToDouble(dr["NFVALOR"]),
                DataAgendamento = Convert.ToDateTime(dr["NFDTAGEND"]),
                TipoNota = (TiposCmss.TipoNotaFiscal)Convert.ToInt32(dr["NFTIPO"]),
                Obs = Convert.ToString(dr["NFOBS"]),
                ArquivoNota = Convert.ToString(dr["NFARQUIVO"]),
                Usuario = Convert.ToString(dr["NFUSUARIO"])
            };
        }

        #endregion
    }
}
