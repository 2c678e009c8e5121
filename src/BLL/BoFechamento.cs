/*
 * Closes commissions for a given date by handing it to a new DAL.DispatcherFechamento.
 */
using IXTEREN.Cmss.DML;
using System;

namespace IXTEREN.Cmss.BLL
{
	public class BoFechamento
	{
		/// <summary>
		/// Fechar Comissao
		/// </summary>
		/// <param name="pDataFechamento"></param>
		public void FecharComissao(DateTime pDataFechamento)
		{
			DAL.DispatcherFechamento dspFechamento = new DAL.DispatcherFechamento();
			dspFechamento.FecharComissao(pDataFechamento);
				
		}
	}
}
