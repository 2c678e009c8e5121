using IXTEREN.Cmss.DML;
using System.Collections.Generic;

namespace IXTEREN.Cmss.BLL
{
    /// <summary>
    /// Checks whether a commission's agent can be paid and reads the agent's payments. Agent
    /// look-ups are cached per instance.
    /// </summary>
    public class BoPagamentoComissao
    {
        private readonly Dictionary<int, Comissionado> cacheComissionado = new Dictionary<int, Comissionado>();
        private Dictionary<string, string> bancosISPB;

        public void LimparCacheComissionado()
        {
            cacheComissionado.Clear();
        }

        /// <summary>
        /// Loads the map of bank numbers to ISPB codes; once loaded, an agent's bank must be in it.
        /// </summary>
        public void CarregarDicionarioBancoISPB(Dictionary<string, string> pBancosISPB)
        {
            bancosISPB = pBancosISPB;
        }

        /// <summary>
        /// True, with an empty message, when the commission's agent can be paid; otherwise the
        /// message says why not. With pUsarCache an agent already looked up is not read again.
        /// </summary>
        public bool ValidaPagamentoComissao(Comissao pComissao, out string pMensagem, bool pUsarCache)
        {
            if (!pUsarCache || !cacheComissionado.TryGetValue(pComissao.CodigoComissionado, out Comissionado comissionado))
            {
                DAL.DispatcherComissionado dspComissionado = new DAL.DispatcherComissionado();
                comissionado = dspComissionado.ConsultarComissionado(pComissao.CodigoComissionado);
                cacheComissionado[pComissao.CodigoComissionado] = comissionado;
            }

            if (comissionado == null)
            {
                pMensagem = "Comissionado não encontrado.";
            }
            else if (!comissionado.Ativo)
            {
                pMensagem = "Comissionado inativo.";
            }
            else if (comissionado.BloqueiaPagamento)
            {
                pMensagem = "Pagamento bloqueado para o comissionado.";
            }
            else if (string.IsNullOrWhiteSpace(comissionado.NumeroBanco) || string.IsNullOrWhiteSpace(comissionado.NumeroAgencia) || string.IsNullOrWhiteSpace(comissionado.NumeroConta))
            {
                pMensagem = "Comissionado sem conta bancária cadastrada.";
            }
            else if (bancosISPB != null && !bancosISPB.ContainsKey(comissionado.NumeroBanco))
            {
                pMensagem = string.Format("Banco {0} do comissionado sem código ISPB.", comissionado.NumeroBanco);
            }
            else
            {
                pMensagem = string.Empty;
            }

            return pMensagem.Length == 0;
        }

        /// <summary>
        /// The agent's last payment when QI rejected it; null when there is none or QI did not reject it.
        /// </summary>
        public PagamentoComissao ConsultarUltimaRejeicaoQI(int pCodigoComissionado)
        {
            DAL.DispatcherComissao dspComissao = new DAL.DispatcherComissao();
            return dspComissao.ConsultarUltimoPagamentoStatusQI(pCodigoComissionado, TiposCmss.StatusPixQI.Rejeitado);
        }

        /// <summary>
        /// The agent's payments with the given id.
        /// </summary>
        public List<PagamentoComissao> ConsultarPagamentosComissionadoPorID(int pCodigoComissionado, int pIdPagamento)
        {
            DAL.DispatcherComissao dspComissao = new DAL.DispatcherComissao();
            return dspComissao.ConsultarPagamentosComissionadoPorID(pCodigoComissionado, pIdPagamento);
        }
    }
}
