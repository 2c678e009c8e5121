using IXTEREN.Cmss.DML;
using IXTEREN.Padrao.Interfaces;
using IXTEREN.Padrao.Exceptions;
using System;
using System.Collections.Generic;
using System.Data;

namespace IXTEREN.Cmss.BLL
{
    public class BoComissoes
    {
		#region Pagamentos de Comissão
		/// <summary>
		/// Consultar comissões em aberto já fechadas (consulta sintética)
		/// </summary>
		/// <returns></returns>
		public Comissoes ConsultarComissaoSintetica(int pCodigoComissionado, DateTime pDataInicial, DateTime pDataFinal, string pTipoData, TiposCmss.StatusPagamentoComissao pStatusPgto, bool pCarregaDetalhesPgto, bool pPreencheMensagemValidacaoPagamentoComissao = false, Dictionary<string, string> pBancosISPB = null, int pNumeroProposta = 0)
        {
			// Optional arguments keep old callers working; pNumeroProposta 0 and a null bank map
			// are passed through as given.
			DAL.DispatcherComissao dspComissao = new DAL.DispatcherComissao();
			return dspComissao.ConsultarComissaoSintetica(pCodigoComissionado, pDataInicial, pDataFinal, pTipoData, pStatusPgto, pCarregaDetalhesPgto, pPreencheMensagemValidacaoPagamentoComissao, pBancosISPB, pNumeroProposta);
		}

		/// <summary>
		/// Consultar comissões em aberto já fechadas (analítica)
		/// </summary>
		/// <param name="pCodigoComissionado"></param>
		/// <param name="pDataInicial"></param>
		/// <param name="pDataFinal"></param>
		/// <returns></returns>
		public Comissoes ConsultarComissaoAnalitica(int pCodigoComissionado, DateTime pDataInicial, DateTime pDataFinal, string pTipoData, int pIdPGTO)
        {
			DAL.DispatcherComissao dspComissao = new DAL.DispatcherComissao();
			return dspComissao.ConsultarComissaoAnalitica(pCodigoComissionado, pDataInicial, pDataFinal, pTipoData, pIdPGTO);
		}

		/// <summary>
		/// Consultar comissões pagas (dataset simples por enquanto)
		/// </summary>
		/// <param name="pCodigoComissionado"></param>
		/// <param name="pDataInicial"></param>
		/// <param name="pDataFinal"></param>
		/// <returns></returns>
		public System.Data.DataSet ConsultarComissaoPaga(int pCodigoComissionado, DateTime pDataInicial, DateTime pDataFinal)
        {
			// Returns a raw DataSet rather than a typed collection.
			DAL.DispatcherComissao dspComissao = new DAL.DispatcherComissao();
			return dspComissao.ConsultarComissaoPaga(pCodigoComissionado, pDataInicial, pDataFinal);
        }

		#endregion
	}
}
