using System;

namespace IXTEREN.Cmss.DAL
{
    internal class DispatcherFechamento : DispatcherBaseJD
    {
        #region Constantes

        private const string PROC_FECHAMENTO_COMISSAO = "JD_SP_BPOCMSS_FECHAMENTO_COMISSAO_V5";

        #endregion

        #region " Contrutores "

        public DispatcherFechamento()
        {
        }

        #endregion

        #region " Métodos "
        /// <summary>
        /// Apura os valores de comissão a serem pagos de acordo com a data passada
        /// por parametro e as regras.
        /// </summary>
        /// <param name="pDataFechamento">Data utilizada no fechamento</param>

        public void FecharComissao(DateTime pDataFechamento)
        {
            object[] parameters = new object[] { pDataFechamento };
            // A return code of 1 means the date was already closed, and that is turned into an
            // error. Any other code is treated as success.
            int codRetorno = AcessoTabelasCMSS.ExecutarRequisicao(PROC_FECHAMENTO_COMISSAO, ref parameters);

            if (codRetorno == 1)
                throw new Exception(string.Format("Fechamento não executado. Sistema já está fechado para a data {0}!", pDataFechamento.ToString("dd/MM/yyyy")));

        }

        #endregion

    }
}
