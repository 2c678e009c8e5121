using System;
using System.Collections.Generic;

using System.Data;
using IXTEREN.Dados;
using IXTEREN.Padrao.DAL;

namespace IXTEREN.Cmss.DAL
{
    #region "DispatcherBaseJD"

    /// <summary>
    /// Base for dispatchers: the data access object is created on first use and then reused for the
    /// life of the instance.
    /// </summary>
    internal abstract class DispatcherBaseJD : IDispatcherBase
    {

        #region Constructors

        internal DispatcherBaseJD()
        {
        }

        internal DispatcherBaseJD(string pCodInstalacao)
        {
            this.codInstalacao = pCodInstalacao;
        }
        #endregion

        #region Variáveis

        private IDALDados fDALDados;
        private BaseTabelas acessoTabela;
        private string codInstalacao;

        #endregion

        #region Propriedades

        internal string CodigoInstalacao
        {
            get
            {
                return codInstalacao;
            }
            set
            {
                this.codInstalacao = value;
            }
        }

        public IDALDados DALDados
        {
            get
            {
                return this.fDALDados;
            }
            set
            {
                this.fDALDados = value;
            }
        }

        #endregion

        #region Métodos Static

        /// <summary>
        /// Valida valores nulos enviados por parâmetro, substiuindo estes valores 
        /// pelo valor DBNull definido pelo .NET Framework
        /// </summary>
        /// <param name="obj">Parâmetro de qualquer tipo que terá o seu valor verificado</param>
        public static Object TratarValoresNulos(Object obj)
        {
            if (obj != null)  
                return obj;
            else
                return DBNull.Value;
        }

        /// <summary>
        /// Em um loop no array recebido como parâmetro, para cada posição utiliza o método de Tratar valores Nulos.
        /// </summary>
        /// <param name="objects">Parâmetros que algum deles pode conter valores Null</param>
        public static Object[] TratarValoresNulos(Object[] objects)
        {
            List<Object> lstObjects = new List<object>();

            foreach (Object obj in objects)
            {
                lstObjects.Add(TratarValoresNulos(obj));
            }

            return lstObjects.ToArray();
        }

        ///<summary>
        /// Valida se o dataSet está nullo, se as tabelas têm algum valor e se existe dados dentro da tabela
        ///</summary>
        ///<remarks>
        /// var.: dataSet - Objeto que será validado,
        /// indiceTabela - indice que referencia qual posição que está na lista de tabelas a ser validada.
        ///</remarks>
        public static Boolean ValidaConteudoDataSet(DataSet dataSet, int indiceTabela = 0)
        {
            // Checks only the table at indiceTabela; an index past Tables.Count throws instead of
            // returning false.
            return (dataSet != null && dataSet.Tables.Count > 0 && dataSet.Tables[indiceTabela] != null && dataSet.Tables[indiceTabela].Rows.Count > 0);
        }
        #endregion

        #region Propriedade de Acesso

        internal BaseTabelas AcessoTabelasCMSS
        {
            get
            {
                return RetornaAcesso("BPOCMSS");
            }
        }

        /// <summary>
        /// The first call fixes the access object; later changes to DALDados or CodigoInstalacao
        /// are not applied to it.
        /// </summary>
        private BaseTabelas RetornaAcesso(string pAmbiente)
        {
            if (this.acessoTabela == null)
            {
                // An installation code takes priority over the other choices.
                if (!String.IsNullOrEmpty(this.codInstalacao))
                {
                    this.acessoTabela = new BaseTabelas(this.DALDados, pAmbiente, this.codInstalacao);
                }
                else if (pAmbiente == String.Empty)
                {
                    this.acessoTabela = new BaseTabelas(this.DALDados);
                }
                else
                {
                    this.acessoTabela = new BaseTabelas(this.DALDados, pAmbiente);
                }
            }

            return this.acessoTabela;
        }

        #endregion
    }

    #endregion

    #region "DispatcherTransacionalJD"

    /// <summary>
    /// Owns one connection and hands it to other dispatchers so their work runs in the same
    /// transaction.
    /// </summary>
    internal class DispatcherTransacionalJD : DispatcherBaseJD
    {

        #region Constructors

        public DispatcherTransacionalJD()
        {
            this.DALDados = FactoryDados.CreateDALDados("BPOCMSS");
        }
        #endregion

        #region métodos

        /// <summary>
        /// Must run before the target dispatcher's first data call, since that call caches the
        /// access object.
        /// </summary>
        public void AddDispatcher(IDispatcherBase pDsp)
        {
            pDsp.DALDados = this.DALDados;
        }

        public void BeginTrans()
        {
            this.DALDados.BeginTrans();
        }

        public void Commit()
        {
            this.DALDados.Commit();
        }

        public void Rollback()
        {
            this.DALDados.Rollback();
        }

        #endregion
    }
    #endregion
}
