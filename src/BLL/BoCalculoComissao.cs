/*
 * Business-layer entry points for commission calculation, lookup, recording, write-off, reversal
 * and cancellation. Each public method builds its own DAL.DispatcherCalculoComissao and passes its
 * arguments through unchanged. Where the dispatcher returns a result, the method returns it.
 * Nothing is shared between calls, so this layer requires no call order and does no validation.
 */
using IXTEREN.Cmss.DML;
using System;

namespace IXTEREN.Cmss.BLL
{
	public class BoCalculoComissao
	{
		/// <summary>
		/// Nothing is checked or rounded here: the proposal data reaches the dispatcher in the same
		/// order, and its CalculosComissao is returned as is.
		/// </summary>
		public CalculosComissao CalcularComissao(int pCodigoBackOffice, int pCodigoPromotora, int pCodigoEmpregador, int pTipoProposta,
											  int pNumeroProposta, DateTime pDataDeCadastroProp, string pCodigoTabela, double pValorFinanciado, double pValorLiquido, int pPrazo,
											  double pTaxaAP)
		{
			DAL.DispatcherCalculoComissao dspCalculoComissao = new DAL.DispatcherCalculoComissao();
			return dspCalculoComissao.CalcularComissao(pCodigoBackOffice, pCodigoPromotora, pCodigoEmpregador, pTipoProposta, pNumeroProposta, pDataDeCadastroProp, 
				pCodigoTabela, pValorFinanciado, pValorLiquido, pPrazo, pTaxaAP);
		}

		/// <summary>
		/// Reads the commissions recorded for one proposal number; whatever the dispatcher returns,
		/// including for an unknown number, is handed back unchanged.
		/// </summary>
		public CalculosComissao ConsultarComissoesProposta(int pNumeroProposta)
		{
			DAL.DispatcherCalculoComissao dspCalculoComissao = new DAL.DispatcherCalculoComissao();
			return dspCalculoComissao.ConsultarComissoesProposta(pNumeroProposta);
		}

		/// <summary>
		/// Overload for callers without an originator: it delegates to the full overload with
		/// string.Empty as pIdOriginador, so the dispatcher then receives an empty string, never
		/// null.
		/// </summary>
		public void IncluirComissao(int pCodigoComissionado, int pNumeroProposta,
			string pNumeroContrato, int pNumeroParcela, int pCodigoRegra, int pSequencial, int pCodigoBackOffice, int pIDRegraDetalhe, int pIDRegraTabela, 
			TiposCmss.TipoCalculoComissao pTipoCalculoComissao, double pPorcentagem, double pValorBaseCalculo, double pValorComissao, DateTime pDataCalculo, DateTime pDataAgendamento, 
			DateTime pDataFechamento, TiposCmss.TipoValorComissao pTipoValorComissao, TiposCmss.TipoLancamento pTipoLancamento, string obs, string pNomeCliente, string pCpfCliente)
		{
			IncluirComissao(pCodigoComissionado, pNumeroProposta, pNumeroContrato, pNumeroParcela, pCodigoRegra, pSequencial, pCodigoBackOffice, pIDRegraDetalhe, 
				pIDRegraTabela, pTipoCalculoComissao, pPorcentagem, pValorBaseCalculo, pValorComissao, pDataCalculo, pDataAgendamento, pDataFechamento, 
				pTipoValorComissao, pTipoLancamento, obs, pNomeCliente, pCpfCliente, string.Empty);
		}

		public void IncluirComissao(int pCodigoComissionado, int pNumeroProposta,
			string pNumeroContrato, int pNumeroParcela, int pCodigoRegra, int pSequencial, int pCodigoBackOffice, int pIDRegraDetalhe, int pIDRegraTabela, 
			TiposCmss.TipoCalculoComissao pTipoCalculoComissao, double pPorcentagem, double pValorBaseCalculo, double pValorComissao, DateTime pDataCalculo, DateTime pDataAgendamento, 
			DateTime pDataFechamento, TiposCmss.TipoValorComissao pTipoValorComissao, TiposCmss.TipoLancamento pTipoLancamento, string obs, string pNomeCliente, string pCpfCliente, string pIdOriginador)
        {
			// Unlike the inclusion methods in BoComissionado, no DispatcherTransacionalJD wraps
			// this write, so each call stands on its own.
			DAL.DispatcherCalculoComissao dspCalculoComissao = new();

			dspCalculoComissao.IncluirComissao(pCodigoComissionado, pNumeroProposta, pNumeroContrato, pNumeroParcela, pCodigoRegra, pSequencial, pCodigoBackOffice, pIDRegraDetalhe, 
				pIDRegraTabela, pTipoCalculoComissao, pPorcentagem, pValorBaseCalculo, pValorComissao, pDataCalculo, pDataAgendamento, pDataFechamento,
				pTipoValorComissao, pTipoLancamento, obs, pNomeCliente, pCpfCliente, pIdOriginador);
        }

		/// <summary>
		/// Write-off and the reversal below take the same back-office code and two dates; this
		/// class enforces no order between them.
		/// </summary>
		public void BaixarComissoesPMT(int pCodigoBackOffice, DateTime pDataRefBaixa, DateTime pDataCalculo)
		{
			DAL.DispatcherCalculoComissao dspCalculoComissao = new DAL.DispatcherCalculoComissao();
			dspCalculoComissao.BaixarComissoesPMT(pCodigoBackOffice, pDataRefBaixa, pDataCalculo);
		}

		public void EstornarComissoes(int pCodigoBackOffice, DateTime pDataRefBaixa, DateTime pDataCalculo)
		{
			DAL.DispatcherCalculoComissao dspCalculoComissao = new DAL.DispatcherCalculoComissao();
			dspCalculoComissao.EstornarComissoes(pCodigoBackOffice, pDataRefBaixa, pDataCalculo);
		}

        /// <summary>
        /// Cancellation is narrowed by comissionado, rule, operation number and installment number,
        /// all forwarded unchanged.
        /// </summary>
        public void CancelarComissoes(int pCodigoBackOffice, int pCodigoComissionado, int pCodigoRegra, DateTime pDataCancelamento, string pNrOper, int pNrParc)
        {
            DAL.DispatcherCalculoComissao dspCalculoComissao = new DAL.DispatcherCalculoComissao();
            dspCalculoComissao.CancelarComissoes(pCodigoBackOffice, pCodigoComissionado, pCodigoRegra, pDataCancelamento, pNrOper, pNrParc);
        }

    }
}
