using IXTEREN.Cmss.BLL;
using IXTEREN.Cmss.DAL;
using IXTEREN.Cmss.DML;
using System;

namespace IXTEREN.Cmss.BLL
{
	/// <summary>
	/// Read and write access to the invoice change log.
	/// </summary>
	public class BoNotaFiscalLog
	{
		/// <summary>
		/// Consultar logs de uma nota fiscal
		/// </summary>
		/// <returns></returns>
		public NotaFiscaisLog ListarLogs(int pIdNota)
		{
			DAL.DispatcheNotaFiscalLog dispatchLogNota = new DAL.DispatcheNotaFiscalLog();
			return dispatchLogNota.ConsultarLogs(pIdNota);
		}

		/// <summary>
		/// Incluir um log de nota fiscal
		/// </summary>
		public void IncluirLog(int pNFLIDNOTA, DateTime pNFLDATA, string pNFLIP, string pNFLUSUARIO, string pNFLCAMPO, string pNFLANTERIOR, string pNFLNOVO)
		{
			DAL.DispatcheNotaFiscalLog dspNotaLog = new DAL.DispatcheNotaFiscalLog();
			dspNotaLog.IncluirLog(pNFLIDNOTA, pNFLDATA, pNFLIP, pNFLUSUARIO, pNFLCAMPO, pNFLANTERIOR, pNFLNOVO);
		}

	}
}
