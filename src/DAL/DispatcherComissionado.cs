using System;
using System.Data;
using IXTEREN.Cmss.DML;
using IXTEREN.Padrao.Interfaces;
using IXTEREN.Util.DAL;
using IXTEREN.Util.DML;
using IXTEREN.Util.Tipos;

namespace IXTEREN.Cmss.DAL
{
    /// <summary>
    /// Data access for recipients and their linked partner firms. It also supplies the CSV export
    /// data set through IExtrairDadosCSV.
    /// </summary>
    internal class DispatcherComissionado : DispatcherBaseJD, IExtrairDadosCSV
    {
        #region Constantes

        private const string PROC_COMISSIONADO_LISTA = "IXTEREN_CMSS_COMISSIONADO_LISTA_V6";
        private const string PROC_COMISSIONADO_LISTA_PAG = "IXTEREN_CMSS_COMISSIONADO_LISTA_PAG_V7";
        private const string PROC_COMISSIONADO_LISTA_PROMOTORA = "IXTEREN_CMSS_COMISSIONADO_LISTA_PROMOTORA_V7";
        private const string PROC_COMISSIONADO_CONSULTA_PROMOTORA = "IXTEREN_CMSS_COMISSIONADO_CONSULTA_PROMOTORA_V6";
        private const string PROC_COMISSIONADO_EXISTE_BACKOFFICE = "IXTEREN_CMSS_COMISSIONADO_EXISTE_BACKOFFICE_V1";
        private const string PROC_COMISSIONADO_CONSULTA = "IXTEREN_CMSS_COMISSIONADO_CONSULTA_V7";
        private const string PROC_COMISSIONADO_INCLUIR = "IXTEREN_CMSS_COMISSIONADO_INCLUIR_V6";
        private const string PROC_COMISSIONADO_ALTERAR = "IXTEREN_CMSS_COMISSIONADO_ALTERAR_V6";
        private const string PROC_COMISSIONADO_ALTERARSTATUS = "IXTEREN_CMSS_COMISSIONADO_ALTERARSTATUS_V1";
        private const string PROC_COMISSIONADO_PROMOTORA_INCLUIR = "IXTEREN_CMSS_COMISSIONADO_PROMOTORA_INCLUIR_V1";
        private const string PROC_COMISSIONADO_PROMOTORA_EXCLUIR = "IXTEREN_CMSS_COMISSIONADO_PROMOTORA_EXCLUIR_V1";
        private const string PROC_COMISSIONADO_PROMOTORA_CONSULTA = "IXTEREN_CMSS_COMISSIONADO_PROMOTORA_CONSULTA_V1";
        private const string PROC_COMISSIONADO_DATASET_CSV = "IXTEREN_CMSS_COMISSIONADO_DATASET_CSV_V2";

        #endregion

        #region " Contrutores "

        public DispatcherComissionado()
        {
        }

        #endregion

        #region " Métodos "
        /// <summary>
        /// Inclui um comissionado
        /// </summary>
        /// <param name="pNomeComissionado">O nome do comissionado (exemplo: João da Silva)</param>
        /// <param name="pCNPJ">Número da inscrição do CNO (exemplo: 99999999999999)</param>
        /// <param name="pNumeroBanco">Número do banco (exemplo: 0291)</param>
        /// <param name="pNumeroAgencia">Número da agência (exemplo:99999)</param>
        /// <param name="pNumeroConta">Número da conta corrente (exemplo: 999999999999999)</param>
        /// <param name="pTaxaIR">Taxa de IR - Imposto de Renda em porcentagem (exemplo: 1.50)</param>
        /// <param name="pTaxaISS">Taxa de ISS - Imposto Sobre Servicos em porcentagem (exemplo: 1.50)</param>
        /// <param name="pTipoComissionado">Tipo do comissionado</param>
        /// <param name="pCodigoComissionadoMaster">Código do comissionado Master (obrigatório se o comissionado for COMISSIONADOPROMOTORA)</param>

        public int IncluirComissionado(string pNomeComissionado, string pCNPJ, string pNumeroBanco, string pNumeroAgencia,
             string pNumeroConta, string pContaDV, double pTaxaIR, double pTaxaISS, TiposCmss.TipoComissionado pTipoComissionado,
             int pCodigoComissionadoMaster, string pLoginUsuario, TiposCmss.TipoChavePix pTipoChavePix, TipoContaBancaria pTipoContaBancaria,
             bool pBloqueiaPagamento, string pObservacao, TiposCmss.TipoFechamentoComissao pTipoFechamento, int pCodigoComissionadoVinculo)
        {

            // Parameter order must match the procedure signature exactly. The trailing 0 is the
            // output slot for the new recipient code, read back after the call.
            object[] parameters = new object[]{
                pNomeComissionado, pCNPJ, pNumeroBanco, pNumeroAgencia, pNumeroConta, pContaDV,
                pTaxaIR, pTaxaISS, TiposCmss.ConverterTipoComissionado(pTipoComissionado), pCodigoComissionadoMaster,
                pLoginUsuario, DateTime.Now, (int)pTipoChavePix, (int)pTipoContaBancaria, pBloqueiaPagamento ? "S" : "N",
                pObservacao, pTipoFechamento.ToDefaultValue(), pCodigoComissionadoVinculo, 0
            };

            // Null arguments are converted before the call so that the procedure receives database
            // nulls.
            parameters = DispatcherBaseJD.TratarValoresNulos(parameters);
            AcessoTabelasCMSS.ExecutarRequisicao(PROC_COMISSIONADO_INCLUIR, ref parameters);
            // Returns the value the procedure wrote into the last parameter, the new code.
            return Convert.ToInt32(parameters[parameters.Length - 1]);
        }

        /// <summary>
        /// Altera um comissionado.
        /// </summary>
        /// <param name="pCodigoComissionado">Código do comissionado</param>
        /// <param name="pNomeComissionado">O nome do comissionado (exemplo: João da Silva)</param>
        /// <param name="pCNPJ">Número da inscrição do CNO (exemplo: 99999999999999)</param>
        /// <param name="pNumeroBanco">Número do banco (exemplo: 0291)</param>
        /// <param name="pNumeroAgencia">Número da agência (exemplo:99999)</param>
        /// <param name="pNumeroConta">Número da conta corrente (exemplo: 999999999999999)</param>
        /// <param name="pTaxaIR">Taxa de IR - Imposto de Renda em porcentagem (exemplo: 15.50)</param>
        /// <param name="pTaxaISS">Taxa de ISS - Imposto Sobre Serviços em porcentagem (exemplo: 1.50)</param>
        /// <param name="pTipoComissionado">Tipo do comissionado</param>
        /// <param name="pCodigoComissionadoMaster">Código do comissionado Master (obrigatório se o comissionado for COMISSIONADOPROMOTORA)</param>

        public void AlterarComissionado(int pCodigoComissionado, string pNomeComissionado, string pCNPJ, string pNumeroBanco, string pNumeroAgencia,
             string pNumeroConta, string pContaDV, double pTaxaIR, double pTaxaISS, TiposCmss.TipoComissionado pTipoComissionado,
             int pCodigoComissionadoMaster, string pLoginUsuario, TiposCmss.TipoChavePix pTipoChavePix, TipoContaBancaria pTipoContaBancaria,
             bool pBloqueiaPagamento, string pObservacao, TiposCmss.TipoFechamentoComissao pTipoFechamento, int pCodigoComissionadoVinculo)
        {

            // Same order as the insert, but it starts with the recipient code and has no output
            // slot, so nothing is read back.
            object[] parameters = new object[]{
                pCodigoComissionado, pNomeComissionado, pCNPJ, pNumeroBanco, pNumeroAgencia, pNumeroConta, pContaDV,
                pTaxaIR, pTaxaISS, TiposCmss.ConverterTipoComissionado(pTipoComissionado), pCodigoComissionadoMaster,
                pLoginUsuario, DateTime.Now, (int)pTipoChavePix, (int)pTipoContaBancaria, pBloqueiaPagamento ? "S" : "N",
                pObservacao, pTipoFechamento.ToDefaultValue(), pCodigoComissionadoVinculo
            };

            parameters = DispatcherBaseJD.TratarValoresNulos(parameters);
            AcessoTabelasCMSS.ExecutarRequisicao(PROC_COMISSIONADO_ALTERAR, ref parameters);
        }

        /// <summary>
        /// Inclui uma promotora na lista de promotoras de um comissionado promotora.
        /// </summary>
        /// <param name="pCodigoComissionado">Código do comissionado ao qual será adicionado o relacionamento</param>
        /// <param name="pCodigoPromotora">Código da promotora</param>
        /// <param name="pNomePromotora">O nome da promotora</param>

        public void IncluirComissionadoPromotora(int pCodigoBackOffice, int pCodigoComissionado, int pCodigoPromotora, string pNomePromotora)
        {
            // The back-office code comes first here, although the method comment does not list it.
            object[] parameters = new object[] { pCodigoBackOffice, pCodigoComissionado, pCodigoPromotora, pNomePromotora };
            AcessoTabelasCMSS.ExecutarRequisicao(PROC_COMISSIONADO_PROMOTORA_INCLUIR, ref parameters);
        }

        /// <summary>
        /// Exclui um comissionado promotora.
        /// </summary>
        /// <param name="pCodigoComissionado">Código do comissionado</param>

        public void ExcluirComissionadoPromotora(int pCodigoComissionado)
        {
            // Takes only the recipient code, so all partner-firm links for that recipient go
            // through this one call.
            object[] parameters = new object[] { pCodigoComissionado };
            AcessoTabelasCMSS.ExecutarRequisicao(PROC_COMISSIONADO_PROMOTORA_EXCLUIR, ref parameters);
        }

        /// <summary>
        /// Altera o status do comissionado para ativo ou inativo
        /// </summary>
        /// <param name="pCodigoComissionado">Código do comissionado</param>
        /// <param name="pStatus">Status do comissionado</param>

        public void AlterarStatus(int pCodigoComissionado, bool pStatus)
        {
            // Active maps to "S" and inactive to "N", matching how CMATIVO is read back.
            object[] parameters = new object[] { pCodigoComissionado, pStatus ? "S" : "N" };
            AcessoTabelasCMSS.ExecutarRequisicao(PROC_COMISSIONADO_ALTERARSTATUS, ref parameters);
        }

        /// <summary>
        /// Consulta um comissionado pelo código do comissionado
        /// </summary>
        /// <param name="pCodigoComissionado">Código do comissionado</param>
        /// <returns>Comissionado</returns>

        public Comissionado ConsultarComissionado(int pCodigoComissionado)
        {
            object[] parameters = new object[] { pCodigoComissionado };
            DataSet ds = AcessoTabelasCMSS.ObterRegistros(PROC_COMISSIONADO_CONSULTA, ref parameters);
            Comissionado comissionado = null;

            // Returns null, not an empty object, when the recipient is not found; callers must
            // check for null.
            if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                comissionado = PreencherDataSetComissionado(ds.Tables[0].Rows[0]);
            }
            return comissionado;
        }

        /// <summary>
        /// Consulta uma lista de Comissionados
        /// </summary>
        /// <param name="pStatus">Status do comissionado</param>
        /// <returns>Coleção de Comissionados</returns>

        public Comissionados ConsultarListaComissionado(TiposCmss.Status pStatus)
        {
            object[] parameters = new object[] { TiposCmss.ConverterStatus(pStatus) };
            DataSet ds = AcessoTabelasCMSS.ObterRegistros(PROC_COMISSIONADO_LISTA, ref parameters);
            Comissionados comissionados = new Comissionados();

            if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {

                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    comissionados.Add(PreencherDataSetComissionado(row));
                }

            }
            return comissionados;
        }


        /// <summary>
        /// Consulta uma lista de Comissionados
        /// </summary>
        /// <param name="pTipoBackOffice">Tipo de BackOffice</param>
        /// <param name="pCodigoPromotora">Código da promotora a ser selecionado</param>
        /// <returns>Coleção de Comissionados</returns>

        public Comissionados ConsultarListaComissionadoPromotora(TiposCmss.TipoBackOffice pTipoBackOffice, int pCodigoPromotora)
        {
            object[] parameters = new object[] { TiposCmss.ConverterTipoBackOffice(pTipoBackOffice), pCodigoPromotora };
            DataSet ds = AcessoTabelasCMSS.ObterRegistros(PROC_COMISSIONADO_LISTA_PROMOTORA, ref parameters);
            Comissionados comissionados = new Comissionados();

            if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {

                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    comissionados.Add(PreencherDataSetComissionado(row));
                }

            }
            return comissionados;
        }

        /// <summary>
        /// Consulta uma lista paginada de Comissioandos
        /// </summary>
        /// <param name="pNomeComissionado">Nome do comissionado</param>
        /// <param name="pCNPJComissionado">CNPJ do comissionado</param>
        /// <param name="pTipoComissionado">Tipo do Comissionado</param>
        /// <param name="pStatus">Status do comissionado</param>
        /// <param name="pStartRow">Linha inicial que será exibida</param>
        /// <param name="pMaxRows">Número máximo de linhas que será exibido por vez</param>

        public Comissionados ConsultarComissionado_ListaPaginada(string pNomeComissionado, string pCNPJComissionado,
            TiposCmss.TipoComissionado pTipoComissionado, TiposCmss.Status pStatus, int pStartRow, int pMaxRows)
        {

            // "N" asks the procedure for the page of rows instead of the count. The trailing 0
            // fills the count output slot, which this call ignores.
            object[] parameters = new object[] {
                pNomeComissionado, pCNPJComissionado, TiposCmss.ConverterTipoComissionado(pTipoComissionado), 
                TiposCmss.ConverterStatus(pStatus), "N", pStartRow, pMaxRows, 0
            };

            DataSet ds = AcessoTabelasCMSS.ObterRegistros(PROC_COMISSIONADO_LISTA_PAG, ref parameters);
            Comissionados comissionados = new Comissionados();
            if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    comissionados.Add(PreencherDataSetComissionado(row));
                }

            }
            return comissionados;
        }

        /// <summary>
        /// Consulta a quantidade de comissionados que há na lista Paginada
        /// </summary>
        /// <param name="pNomeComissionado">Nome do comissionado</param>
        /// <param name="pCNPJComissionado">CNPJ do comissionado</param>
        /// <param name="pTipoComissionado">Tipo do Comissionado</param>
        /// <param name="pStatus">Status do comissionado</param>
        /// <returns>Int contendo a quantidade de comissionados que há na lista paginada</returns>

        public int ConsultarComissionado_QtdListaPaginada(string pNomeComissionado, string pCNPJComissionado,
            TiposCmss.TipoComissionado pTipoComissionado, TiposCmss.Status pStatus)
        {

            // The same procedure with "S" returns only the total in the last parameter. The
            // filters must match the page call, or the count and the pages will disagree.
            object[] parameters = new object[] {
                pNomeComissionado, pCNPJComissionado, TiposCmss.ConverterTipoComissionado(pTipoComissionado),
                TiposCmss.ConverterStatus(pStatus), "S", 0, 0, 0
            };
            AcessoTabelasCMSS.ExecutarRequisicao(PROC_COMISSIONADO_LISTA_PAG, ref parameters);
            // The total is taken from the output slot, not from a result set.
            return Convert.ToInt32(parameters[parameters.Length - 1]);
        }

        /// <summary>
        /// Consulta os comissionados de uma promotora
        /// </summary>
        /// <param name="pCodigoBackOffice">Código do backoffice do comissionado a ser consultado</param>
        /// <param name="pCodigoPromotora">Código da promotora a ser selecionado</param>
        /// <returns>Comissionados</returns>

        public Comissionados ConsultarComissionadoPromotora(int pCodigoBackOffice, int pCodigoPromotora)
        {
            object[] parameters = new object[] { pCodigoBackOffice, pCodigoPromotora };
            DataSet ds = AcessoTabelasCMSS.ObterRegistros(PROC_COMISSIONADO_CONSULTA_PROMOTORA, ref parameters);
            Comissionados comissionados = new Comissionados();

            if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    comissionados.Add(PreencherDataSetComissionado(row));
                }
            }
            return comissionados;
        }

        /// <summary>
        /// Lista de promotoras de um comissionado
        /// </summary>
        /// <param name="pCodigoComissionado">Código do comissionado que está recebendo a comissão</param>
        /// <returns>CmssPromotoras</returns>
        public CmssPromotoras ConsultarPromotorasComissionado(int pCodigoComissionado)
        {
            object[] parameters = new object[] { pCodigoComissionado };
            DataSet ds = AcessoTabelasCMSS.ObterRegistros(PROC_COMISSIONADO_PROMOTORA_CONSULTA, ref parameters);
            CmssPromotoras cmssPromotoras = new CmssPromotoras();

            if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {

                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    cmssPromotoras.Add(PreencherDataSetCmssPromotoras(row));
                }

            }
            return cmssPromotoras;
        }

        /// <summary>
        /// Verifica se Comissionado existe a partir do Código BackOffice
        /// </summary>
        /// <param name="pCodigoBackOffice">Código do comissionado internamente no backoffice</param>
        public bool ExisteComissionadoBackOffice(int pCodigoBackOffice)
        {
            object[] parameters = new object[] { pCodigoBackOffice };
            // True when the procedure finds a record for the back-office code.
            return AcessoTabelasCMSS.VerificarExistenciaDeRegistro(PROC_COMISSIONADO_EXISTE_BACKOFFICE, ref parameters);
        }

        /// <summary>
        /// Maps one recipient row. Required columns throw if they are absent. Pix type, account
        /// type, payment block and link are optional and keep their defaults when missing.
        /// </summary>
        private Comissionado PreencherDataSetComissionado(DataRow dr)
        {
            var comissionado = new Comissionado
            {
                CodigoComissionado = Convert.ToInt32(dr["CMCODCOM"]),
                NomeComissionado = Convert.ToString(dr["CMNOMECOM"]),
                CNPJ = Convert.ToString(dr["CMCNPJ"]),
                NumeroBanco = Convert.ToString(dr["CMNRBCO"]),
                NumeroAgencia = Convert.ToString(dr["CMNRAG"]),
                NumeroConta = Convert.ToString(dr["CMNRCC"]),
                NumeroContaDV = Convert.ToString(dr["CMNRCCDV"]),
                TaxaIR = Convert.ToDouble(dr["CMTXIR"]),
                TaxaISS = Convert.ToDouble(dr["CMTXISS"]),
                Ativo = (Convert.ToString(dr["CMATIVO"]) == "S"),
                Observacoes = Convert.ToString(dr["CMOBS"]),
                TipoFechamento = TiposCmss.ConverterTipoFechamentoComissao(Convert.ToString(dr["CMTPFECHAMENTO"])),
                DataCadastro = Convert.ToDateTime(dr["CMDTCAD"]),
                TipoComissionado = TiposCmss.ConverterTipoComissionado(Convert.ToString(dr["CMTPCOM"])),
                CodigoComissionadoMaster = Convert.ToInt32(dr["CMCODMASTER"]),
            };

            if (dr.ExisteCampo("CMTPCHVPIX"))
                comissionado.TipoChavePix = (TiposCmss.TipoChavePix)Convert.ToInt32(dr["CMTPCHVPIX"]);

            if (dr.ExisteCampo("CMTPCONTA"))
                comissionado.TipoContaBancaria = (TipoContaBancaria)Convert.ToInt32(dr["CMTPCONTA"]);

            if (dr.ExisteCampo("CMBLOQPGTO"))
                comissionado.BloqueiaPagamento = Convert.ToString(dr["CMBLOQPGTO"]) == "S";

            // A missing link column maps to 0, which means no linked recipient.
            comissionado.CodigoComissionadoVinculo = dr.ExisteCampo("CMCODCOMVINC") ? dr.FieldToInt("CMCODCOMVINC") : 0;

            return comissionado;

        }

        private CmssPromotora PreencherDataSetCmssPromotoras(DataRow dr)
        {
            return new CmssPromotora
            {
                CodigoBackOffice = Convert.ToInt32(dr["CPCODBACK"]),
                CodigoComissionado = Convert.ToInt32(dr["CPCODCOM"]),
                CodigoPromotora = Convert.ToInt32(dr["CPCODPROM"]),
                NomePromotora = Convert.ToString(dr["CPNOMEPROM"])
            };
        }

        /// <summary>
        /// Returns the raw data set for CSV export; the login is passed to the procedure.
        /// </summary>
        public System.Data.DataSet GetDataSetToCSV(string pLoginUsuario)
        {
            object[] parameters = new object[] { pLoginUsuario };
            return AcessoTabelasCMSS.ObterRegistros(PROC_COMISSIONADO_DATASET_CSV, ref parameters);
        }

        #endregion

    }
}
