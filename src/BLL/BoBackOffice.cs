/*
 * Business-layer facade for back-office records: each method builds a fresh
 * DAL.DispatcherBackOffice and forwards its arguments unchanged, returning whatever that
 * dispatcher returns. The class keeps no fields, so nothing is carried from one call to the next.
 */
using System;
using IXTEREN.Cmss.DML;

namespace IXTEREN.Cmss.BLL
{
    public class BoBackOffice
    {
        public BackOfficeCmss ConsultarBackOffice(int pCodigoBackOffice)
        {
            DAL.DispatcherBackOffice dispatcherBackOffice = new DAL.DispatcherBackOffice();
            return dispatcherBackOffice.ConsultarBackOffice(pCodigoBackOffice);
        }

        public BackOfficesCmss ConsultarListaBackOffice(TiposCmss.Status pStatus)
        {
            DAL.DispatcherBackOffice dispatcherBackOffice = new DAL.DispatcherBackOffice();
            return dispatcherBackOffice.ConsultarListaBackOffice(pStatus);
        }

        /// <summary>
        /// Inclusion takes no code argument, unlike AlterarBackOffice, so the back-office code is
        /// left to the dispatcher.
        /// </summary>
        public void IncluirBackOffice(String pNomeBackOffice, TiposCmss.TipoBackOffice pTipoBackOffice)
        {
            DAL.DispatcherBackOffice dispatcherBackOffice = new DAL.DispatcherBackOffice();
            dispatcherBackOffice.IncluirBackOffice(pNomeBackOffice, pTipoBackOffice);
        }

        public void AlterarBackOffice(int pCodigoBackOffice, String pNomeBackOffice, TiposCmss.TipoBackOffice pTipoBackOffice)
        {
            DAL.DispatcherBackOffice dispatcherBackOffice = new DAL.DispatcherBackOffice();
            dispatcherBackOffice.AlterarBackOffice(pCodigoBackOffice, pNomeBackOffice, pTipoBackOffice);
        }
    }
}
