/*
 * Carries an installation code and a transactional dispatcher as plain settable properties with no
 * validation. Both stay null until assigned, and nothing here opens a transaction or hands the
 * dispatcher on to others.
 */
using IXTEREN.Cmss.DML;

namespace IXTEREN.Cmss.DAL
{
    internal class BaseBo
    {
        #region Variaveis

        private string codInstalacao;
        private DispatcherTransacionalJD dspTransacional;

        #endregion

        #region Propriedades

        public string CodigoInstalacao
        {
            get
            {
                return this.codInstalacao;
            }
            set
            {
                this.codInstalacao = value;
            }
        }

        public DispatcherTransacionalJD DSPTransacional
        {
            get
            {
                return this.dspTransacional;
            }
            set
            {
                this.dspTransacional = value;
            }
        }

        #endregion
    }
}
