using System;

namespace IXTEREN.Cmss.DML
{
    /// <summary>
    /// Feature switches, read from settings (environment variables) on each use.
    /// </summary>
    public static class Funcionalidades
    {
        /// <summary>
        /// Payment through QI: on when the setting CMSS_PAGAMENTO_COMISSAO_QI is "true"; off
        /// unless set.
        /// </summary>
        public static bool PagamentoComissaoQI
        {
            get { return bool.TryParse(Environment.GetEnvironmentVariable("CMSS_PAGAMENTO_COMISSAO_QI"), out bool ativo) && ativo; }
        }
    }
}
