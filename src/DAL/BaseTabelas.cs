/*
 * Wraps one IDALDados instance and exposes stored-procedure calls over it. Each constructor either
 * keeps a supplied IDALDados or asks FactoryDados for a new one from a UDL name, an installation
 * code or system settings, falling back to "BPOCMSS" when nothing else is given. A supplied
 * instance lets several dispatchers share one IDALDados, and with it the BeginTrans, Commit and
 * Rollback of DispatcherTransacionalJD. The call methods pass the parameter array by ref, and
 * callers such as DispatcherRegraComissao read output values back from that array.
 */
using System;

using System.Data;
using IXTEREN.Padrao.DAL;
using IXTEREN.Dados;

namespace IXTEREN.Cmss.DAL
{
    #region "BaseTabelas"

    internal class BaseTabelas
    {
        /// <summary>
        /// Assigned by every constructor; every call method below goes through it.
        /// </summary>
        internal IDALDados dados;

        public BaseTabelas()
        {
            this.dados = FactoryDados.CreateDALDados("BPOCMSS");
        }

        public BaseTabelas(string pNomeUDL)
        {
            this.dados = FactoryDados.CreateDALDados(pNomeUDL);
        }

        /// <summary>
        /// A null pDados falls back to the same factory call as the parameterless constructor.
        /// </summary>
        public BaseTabelas(IDALDados pDados)
        {
            if (pDados != null)
            {
                this.dados = pDados;
            }
            else
            {
                this.dados = FactoryDados.CreateDALDados("BPOCMSS");
            }

        }

        public BaseTabelas(IDALDados pDados, string pNomeUDL)
        {
            if (pDados != null)
            {
                this.dados = pDados;
            }
            else
            {
                this.dados = FactoryDados.CreateDALDados(pNomeUDL);
            }

        }

        /// <summary>
        /// DispatcherBaseJD uses this overload when an installation code is set; the code reaches
        /// the factory only when pDados is null and is ignored otherwise.
        /// </summary>
        public BaseTabelas(IDALDados pDados, string uDL, string pCodInstalacao)
        {
            if (pDados != null)
            {
                this.dados = pDados;
            }
            else
            {
                this.dados = FactoryDados.CreateDALDados(uDL, pCodInstalacao);
            }
        }

        public BaseTabelas(IDALDados pDados, string pNomeSistema, string pTipoDeRecuperacaoUsuarioSenhaBase, string pCodigoBackOffice, tpBaseConexao pTpBase)
        {
            if (pDados != null)
            {
                this.dados = pDados;
            }
            else
            {
                this.dados = FactoryDados.CreateDALDados(pNomeSistema, pTipoDeRecuperacaoUsuarioSenhaBase, pCodigoBackOffice, pTpBase);
            }
        }

        /// <summary>
        /// Returns true for any nonzero ExecuteCmd result, negative values included; only zero
        /// gives false.
        /// </summary>
        public Boolean GravarRegistro(String pRequisicao, ref object[] pChave)
        {
            Boolean sucesso = false;
            if (this.dados.ExecuteCmd(pRequisicao, ref pChave) != 0)
                sucesso = true;
            return sucesso;
        }

        public DataSet ObterRegistros(String pRequisicao, ref object[] pChave)
        {
            return dados.GetDataSet(pRequisicao, ref pChave);
        }

        public int ExecutarRequisicao(String pRequisicao, ref object[] pChave)
        {
            return dados.ExecuteCmd(pRequisicao, ref pChave);
        }

        /// <summary>
        /// Existence is judged only by a nonzero ExecuteCmd result, the same test as
        /// GravarRegistro; no rows are read.
        /// </summary>
        public Boolean VerificarExistenciaDeRegistro(String pRequisicao, ref object[] pChave)
        {
            Boolean resultado = false;
            if (dados.ExecuteCmd(pRequisicao, ref pChave) != 0)
                resultado = true;
            return resultado;
        }

        /// <summary>
        /// pChave is taken by value here, so if ExecuteCmd replaces the array the caller keeps its
        /// old one, while writes into the existing array's elements are still visible to the
        /// caller.
        /// </summary>
        public Boolean ExcluirRegistro(String pRequisicao, object[] pChave)
        {
            Boolean sucesso = false;
            if (this.dados.ExecuteCmd(pRequisicao, ref pChave) != 0)
                sucesso = true;
            return sucesso;
        }

        /// <summary>
        /// Returns the raw ExecuteCmd result, the same as ExecutarRequisicao.
        /// </summary>
        public int AlterarRegistro(String pRequisicao, ref object[] pChave)
        {
            return dados.ExecuteCmd(pRequisicao, ref pChave);
        }
    }

    #endregion
}
