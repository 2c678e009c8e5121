/*
 * Maps commission rules between stored procedures and the DML types RegraComissao,
 * RegraComissaoTabela and RegraComissaoDetalhe. Every call goes through AcessoTabelasCMSS, which
 * builds and caches a BaseTabelas from the current DALDados on first use. A shared IDALDados set
 * by DispatcherTransacionalJD.AddDispatcher therefore has to be assigned before the first call to
 * take effect. A rule is keyed by its code and sequential number: the single-rule lookup reads the
 * header row and then makes two more calls with that pair for its tables and details. Output
 * values such as new codes and counts come back in placeholder slots of the parameter array.
 */
using System;

using System.Data;
using IXTEREN.Cmss.DML;
using static IXTEREN.Cmss.DML.TiposCmss;
using IXTEREN.Util.DAL;

namespace IXTEREN.Cmss.DAL
{
    internal class DispatcherRegraComissao : DispatcherBaseJD
    {
        #region "PROCEDURES"

        /// <summary>
        /// Procedure names sent to BaseTabelas; PROC_REGRACOMISSAO_LISTA_PAG serves both the paged
        /// list and its total count.
        /// </summary>
        private const string PROC_REGRACOMISSAO_OBTER_CODIGO = "JD_SP_BPOCMSS_REGRACOMISSAO_OBTER_CODIGO";

        private const string PROC_REGRACOMISSAO_LISTA = "JD_SP_BPOCMSS_REGRACOMISSAO_LISTA";

        private const string PROC_REGRACOMISSAO_LISTA_PAG = "JD_SP_BPOCMSS_REGRACOMISSAO_LISTA_PAG";

        private const string PROC_REGRACOMISSAO_CONSULTA = "JD_SP_BPOCMSS_REGRACOMISSAO_CONSULTA";

        private const string PROC_REGRACOMISSAO_INCLUIR = "JD_SP_BPOCMSS_REGRACOMISSAO_INCLUIR";

        private const string PROC_REGRACOMISSAO_TABELAS_INCLUIR = "JD_SP_BPOCMSS_REGRACOMISSAO_TABELAS_INCLUIR";

        private const string PROC_REGRACOMISSAO_TABELAS_CONSULTA = "JD_SP_BPOCMSS_REGRACOMISSAO_TABELAS_CONSULTA";

        private const string PROC_REGRACOMISSAO_DETALHES_INCLUIR = "JD_SP_BPOCMSS_REGRACOMISSAO_DETALHES_INCLUIR_V3";

        private const string PROC_REGRACOMISSAO_DETALHES_CONSULTA = "JD_SP_BPOCMSS_REGRACOMISSAO_DETALHES_CONSULTA_V4";

        private const string PROC_REGRACOMISSAO_EXISTE_BACKOFFICE = "JD_SP_BPOCMSS_REGRACOMISSAO_EXISTE_BACKOFFICE";

        private const string PROC_REGRACOMISSAO_CMSS_ALTERAR_STATUS = "JD_SP_BPOCMSS_REGRACOMISSAO_ALTERAR_STATUS_V1";

        private const string PROC_REGRACOMISSAO_PROMOTORA = "JD_SP_BPOCMSS_REGRACOMISSAO_PROMOTORA";

        #endregion

        /// <summary>
        /// Leaves the installation code empty, so AcessoTabelasCMSS builds its BaseTabelas with the
        /// "BPOCMSS" name and the inherited DALDados. If DALDados is still null, BaseTabelas
        /// creates its own instance.
        /// </summary>
        public DispatcherRegraComissao()
            : base()
        {
        }

        public int ObterProximoCodigoRegra()
        {
            // The single 0 is a placeholder; the method returns whatever sits in slot 0 after the
            // call, so it returns 0 if the procedure writes nothing there.
            object[] parametros = { 0 };
            this.AcessoTabelasCMSS.ExecutarRequisicao(PROC_REGRACOMISSAO_OBTER_CODIGO, ref parametros);
            return Convert.ToInt32(parametros[0]);
        }

        public RegraComissao ConsultarRegraComissao(int pCodigoRegra)
        {
            object[] parametros = { pCodigoRegra };
            DataSet tabelaBanco = this.AcessoTabelasCMSS.ObterRegistros(PROC_REGRACOMISSAO_CONSULTA, ref parametros);

            RegraComissao regraComissao = null;

            // With no table or no rows the method returns null rather than an empty rule, so
            // callers must check for null.
            if (tabelaBanco.Tables.Count > 0 && tabelaBanco.Tables[0].Rows.Count > 0)
            {
                regraComissao = PreencherDataSetRegraComissao(tabelaBanco.Tables[0].Rows[0]);

                // The follow-up lookups use the code and sequential read from the row, not
                // pCodigoRegra; if either column is absent it becomes 0 and both lookups run with
                // 0.
                regraComissao.Detalhes = this.ConsultarRegraComissaoDetalhes(regraComissao.CodigoRegra, regraComissao.Sequencial);
                regraComissao.Tabelas = this.ConsultarRegraComissaoTabelas(regraComissao.CodigoRegra, regraComissao.Sequencial);
            }

            return regraComissao;
        }

        /// <summary>
        /// Only header fields are filled here; Detalhes and Tabelas are not loaded per rule, unlike
        /// ConsultarRegraComissao. An empty result gives an empty collection, not null.
        /// </summary>
        public RegrasComissao ConsultarListaRegraComissao()
        {
            object[] parametros = { };
            DataSet tabelaBanco = this.AcessoTabelasCMSS.ObterRegistros(PROC_REGRACOMISSAO_LISTA, ref parametros);

            RegrasComissao regrasComissao = new RegrasComissao();

            if (tabelaBanco.Tables.Count > 0 && tabelaBanco.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow dr in tabelaBanco.Tables[0].Rows)
                {
                    regrasComissao.Add(PreencherDataSetRegraComissao(dr));
                }
            }

            return regrasComissao;
        }

        public RegrasComissao ConsultarRegraComissao_ListaPaginada(string pNomeRegra, char pVigencia, int pStartRow, int pMaxRows)
        {
            // The third slot is "N" here and "S" in ConsultarRegraComissao_QtdListaPaginada; the
            // trailing 0 is the slot the count variant reads back. pStartRow and pMaxRows are
            // passed through unchecked.
            object[] parametros = { pNomeRegra, pVigencia, "N", pStartRow, pMaxRows, 0 };
            DataSet tabelaBanco = this.AcessoTabelasCMSS.ObterRegistros(PROC_REGRACOMISSAO_LISTA_PAG, ref parametros);

            RegrasComissao regrasComissao = new RegrasComissao();

            if (tabelaBanco.Tables.Count > 0 && tabelaBanco.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow dr in tabelaBanco.Tables[0].Rows)
                {
                    regrasComissao.Add(PreencherDataSetRegraComissao(dr));
                }
            }

            return regrasComissao;
        }

        public int ConsultarRegraComissao_QtdListaPaginada(string pNomeRegra, char pVigencia)
        {
            // Both paging slots go as 0 and the result is read from the last slot; for example, if
            // the procedure writes 37 there, the method returns 37.
            object[] parametros = { pNomeRegra, pVigencia, "S", 0, 0, 0 };
            this.AcessoTabelasCMSS.ExecutarRequisicao(PROC_REGRACOMISSAO_LISTA_PAG, ref parametros);
            return Convert.ToInt32(parametros[parametros.Length - 1]);
        }

        /// <summary>
        /// Returns an empty collection when the procedure yields no rows, so ConsultarRegraComissao
        /// always gets a non-null Tabelas.
        /// </summary>
        public RegraComissaoTabelas ConsultarRegraComissaoTabelas(int pCodigoRegra, int pSequencial)
        {
            object[] parametros = { pCodigoRegra, pSequencial };
            DataSet tabelaBanco = this.AcessoTabelasCMSS.ObterRegistros(PROC_REGRACOMISSAO_TABELAS_CONSULTA, ref parametros);

            RegraComissaoTabelas regraComissaoTabelas = new RegraComissaoTabelas();

            if (tabelaBanco.Tables.Count > 0 && tabelaBanco.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow dr in tabelaBanco.Tables[0].Rows)
                {
                    regraComissaoTabelas.Add(PreencherDataSetRegraComissaoTabela(dr));
                }
            }

            return regraComissaoTabelas;
        }

        /// <summary>
        /// Each row becomes one detail, in the order the procedure returns them; an empty result
        /// gives an empty collection.
        /// </summary>
        public RegraComissaoDetalhes ConsultarRegraComissaoDetalhes(int pCodigoRegra, int pSequencial)
        {
            object[] parametros = { pCodigoRegra, pSequencial };
            DataSet tabelaBanco = this.AcessoTabelasCMSS.ObterRegistros(PROC_REGRACOMISSAO_DETALHES_CONSULTA, ref parametros);

            RegraComissaoDetalhes regraComissaoDetalhes = new RegraComissaoDetalhes();

            if (tabelaBanco.Tables.Count > 0 && tabelaBanco.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow dr in tabelaBanco.Tables[0].Rows)
                {
                    regraComissaoDetalhes.Add(PreencherDataSetRegraComissaoDetalhe(dr));
                }
            }

            return regraComissaoDetalhes;
        }

        public int IncluirRegraComissao(int pCodigoRegra, int pCodigoBackOffice, string pNomeRegra, DateTime pDataInicio, DateTime pDataFim, string pLoginUsuario)
        {
            // DateTime.Now is read from the application clock at call time and sent between
            // pDataFim and pLoginUsuario. The trailing 0 is the slot whose value the method
            // returns.
            object[] parametros = { pCodigoRegra, pCodigoBackOffice, pNomeRegra, pDataInicio, pDataFim, DateTime.Now, pLoginUsuario, 0 };
            this.AcessoTabelasCMSS.ExecutarRequisicao(PROC_REGRACOMISSAO_INCLUIR, ref parametros);
            return Convert.ToInt32(parametros[parametros.Length - 1]);
        }

        public void IncluirRegraComissaoTabelas(int pCodigoRegra, int pSequencial, int pCodigoBackOffice, int pCodigoPromotora, string pNomePromotora, int pCodigoEmpregador, string pNomeEmpregador, int pTipoProposta, string pCodigoTabela, string pNomeTabela)
        {
            // All ten arguments are sent in signature order with no conversion; pTipoProposta goes
            // as a plain int, whereas the detail insert converts its enums first.
            object[] parametros = { pCodigoRegra, pSequencial, pCodigoBackOffice, pCodigoPromotora, pNomePromotora, pCodigoEmpregador, pNomeEmpregador, pTipoProposta, pCodigoTabela, pNomeTabela };
            this.AcessoTabelasCMSS.ExecutarRequisicao(PROC_REGRACOMISSAO_TABELAS_INCLUIR, ref parametros);
        }

        public void IncluirRegraComissaoDetalhes(int pCodigoRegra, int pSequencial, TipoCalculoComissao pTipoCalculo, int pPrazo, int pPrazoFim, double pFaixaTaxaIni, double pFaixaTaxaFim, double pValorRegraComissao, TipoValorRegraComissao pTipoValorRegraComissao, TipoOperacaoComissao ptipoOperacaoComissao)
        {
            // The three enums go through TiposCmss converters so the stored form matches what
            // PreencherDataSetRegraComissaoDetalhe converts back on read. The order of the ten
            // slots must match the procedure's parameter list.
            object[] parametros = { 
                                      pCodigoRegra, 
                                      pSequencial,
                                      TiposCmss.ConverterTipoCalculoComissao(pTipoCalculo),
                                      pPrazo,
                                      pPrazoFim,
                                      pFaixaTaxaIni,
                                      pFaixaTaxaFim,
                                      pValorRegraComissao,
                                      TiposCmss.ConverterTipoValorRegraComissao(pTipoValorRegraComissao),
                                      TiposCmss.ConverterTipoOperacaoComissao(ptipoOperacaoComissao)
                                  };
            this.AcessoTabelasCMSS.ExecutarRequisicao(PROC_REGRACOMISSAO_DETALHES_INCLUIR, ref parametros);
        }

        public bool ExisteRegraComissaoBackOffice(int pCodigoBackOffice)
        {
            object[] parametros = { pCodigoBackOffice };
            // True only when ExecuteCmd returns nonzero; no result rows are inspected.
            return this.AcessoTabelasCMSS.VerificarExistenciaDeRegistro(PROC_REGRACOMISSAO_EXISTE_BACKOFFICE, ref parametros);
        }

        public RegrasComissao ConsultarRegrasComissaoPromotora(int pCodigoBackOffice, int pCodigoPromotora, System.DateTime pDataReferencia)
        {
            RegrasComissao lstRegrasComissao = new RegrasComissao();

            object[] parametros = { pCodigoBackOffice, pCodigoPromotora, pDataReferencia };
            DataSet tabelaBanco = this.AcessoTabelasCMSS.ObterRegistros(PROC_REGRACOMISSAO_PROMOTORA, ref parametros);
            // ValidaConteudoDataSet checks for a null DataSet as well as a missing or empty first
            // table.
            if (ValidaConteudoDataSet(tabelaBanco))
            {
                // Each row carries header, table and detail columns together, so every row yields
                // its own RegraComissao with exactly one table and one detail. A rule that appears
                // in two rows is returned twice, not merged.
                foreach (DataRow dr in tabelaBanco.Tables[0].Rows)
                {
                    RegraComissao regraComissao = PreencherDataSetRegraComissao(dr);

                    regraComissao.Tabelas = new RegraComissaoTabelas();
                    regraComissao.Tabelas.Add(PreencherDataSetRegraComissaoTabela(dr));

                    regraComissao.Detalhes = new RegraComissaoDetalhes();
                    regraComissao.Detalhes.Add(PreencherDataSetRegraComissaoDetalhe(dr));

                    lstRegrasComissao.Add(regraComissao);
                }
            }

            return lstRegrasComissao;
        }

        #region "PRIVATES"

        /// <summary>
        /// Each column is read only when present and otherwise gets a default of 0, an empty string
        /// or DateTime.MinValue. This lets one mapper serve procedures that return different column
        /// sets.
        /// </summary>
        private static RegraComissao PreencherDataSetRegraComissao(DataRow dr)
        {
            RegraComissao regraComissao = new RegraComissao();

            regraComissao.CodigoRegra = dr.ExisteCampo("RCCODREGRA") ? dr.FieldToInt("RCCODREGRA") : 0;
            regraComissao.Sequencial = dr.ExisteCampo("RCNRSEQ") ? dr.FieldToInt("RCNRSEQ") : 0;
            regraComissao.CodigoBackOffice = dr.ExisteCampo("RCCODBACK") ? dr.FieldToInt("RCCODBACK") : 0;
            regraComissao.NomeRegra = dr.ExisteCampo("RCNOMEREGRA") ? dr.FieldToString("RCNOMEREGRA") : string.Empty;
            regraComissao.DataInicio = dr.ExisteCampo("RCDTINI") ? dr.FieldToDateTime("RCDTINI") : DateTime.MinValue;
            regraComissao.DataFim = dr.ExisteCampo("RCDTFIM") ? dr.FieldToDateTime("RCDTFIM") : DateTime.MinValue;
            // Ativo is true only when RCATIVO exists and FieldToString returns exactly "S"; any
            // other value, another letter case or a missing column gives false.
            regraComissao.Ativo = dr.ExisteCampo("RCATIVO") && dr.FieldToString("RCATIVO") == "S";
            regraComissao.DataDeCadastro = dr.ExisteCampo("RCDTCAD") ? dr.FieldToDateTime("RCDTCAD") : DateTime.MinValue;
            regraComissao.LoginCadastro = dr.ExisteCampo("RCUSUCAD") ? dr.FieldToString("RCUSUCAD") : string.Empty;

            return regraComissao;
        }

        private static RegraComissaoDetalhe PreencherDataSetRegraComissaoDetalhe(DataRow dr)
        {
            RegraComissaoDetalhe regraComissaoDetalhe = new RegraComissaoDetalhe();

            regraComissaoDetalhe.IdRegraDetalhe = dr.ExisteCampo("RDID") ? dr.FieldToInt("RDID") : 0;
            regraComissaoDetalhe.CodigoRegra = dr.ExisteCampo("RDCODREGRA") ? dr.FieldToInt("RDCODREGRA") : 0;
            regraComissaoDetalhe.Sequencial = dr.ExisteCampo("RDNRSEQ") ? dr.FieldToInt("RDNRSEQ") : 0;
            // Missing columns give the defaults Nenhum, Percentual and Unico. RDTPCALC is read as
            // an int before conversion, while the other two are read as strings.
            regraComissaoDetalhe.TipoCalculo = dr.ExisteCampo("RDTPCALC") ? TiposCmss.ConverterTipoCalculoComissao(dr.FieldToInt("RDTPCALC")) : TipoCalculoComissao.Nenhum;
            regraComissaoDetalhe.PrazoInicial = dr.ExisteCampo("RDPRAZO") ? dr.FieldToInt("RDPRAZO") : 0;
            regraComissaoDetalhe.PrazoFinal = dr.ExisteCampo("RDPRAZOFIM") ? dr.FieldToInt("RDPRAZOFIM") : 0;
            regraComissaoDetalhe.TaxaInicial = dr.ExisteCampo("RDFXTXINI") ? dr.FieldToDouble("RDFXTXINI") : 0;
            regraComissaoDetalhe.TaxaFinal = dr.ExisteCampo("RDFXTXFIM") ? dr.FieldToDouble("RDFXTXFIM") : 0;
            regraComissaoDetalhe.ValorRegraComissao = dr.ExisteCampo("RDVLRCMSS") ? dr.FieldToDouble("RDVLRCMSS") : 0;
            regraComissaoDetalhe.TipoValorRegraComissao = dr.ExisteCampo("RDTPVLRCMSS") ? TiposCmss.ConverterTipoValorRegraComissao(dr.FieldToString("RDTPVLRCMSS")) : TipoValorRegraComissao.Percentual;
            regraComissaoDetalhe.TipoOperacaoComissao = dr.ExisteCampo("RDTPOPCMSS") ? TiposCmss.ConverterTipoOperacaoComissao(dr.FieldToString("RDTPOPCMSS")) : TipoOperacaoComissao.Unico;

            return regraComissaoDetalhe;
        }

        private static RegraComissaoTabela PreencherDataSetRegraComissaoTabela(DataRow dr)
        {
            RegraComissaoTabela regraComissaoTabela = new RegraComissaoTabela();

            // Absent columns default to 0 or an empty string, the same way as in the other two
            // mappers.
            regraComissaoTabela.Id = dr.ExisteCampo("RTID") ? dr.FieldToInt("RTID") : 0;
            regraComissaoTabela.CodigoBackOffice = dr.ExisteCampo("RTCODBACK") ? dr.FieldToInt("RTCODBACK") : 0;
            regraComissaoTabela.CodigoPromotora = dr.ExisteCampo("RTCODPROM") ? dr.FieldToInt("RTCODPROM") : 0;
            regraComissaoTabela.NomePromotora = dr.ExisteCampo("RTNOMEPROM") ? dr.FieldToString("RTNOMEPROM") : string.Empty;
            regraComissaoTabela.CodigoEmpregador = dr.ExisteCampo("RTCODEMPR") ? dr.FieldToInt("RTCODEMPR") : 0;
            regraComissaoTabela.NomeEmpregador = dr.ExisteCampo("RTNOMEEMPR") ? dr.FieldToString("RTNOMEEMPR") : string.Empty;
            regraComissaoTabela.TipoProposta = dr.ExisteCampo("RTTPPROP") ? dr.FieldToInt("RTTPPROP") : 0;
            regraComissaoTabela.CodigoTabela = dr.ExisteCampo("RTCODTAB") ? dr.FieldToString("RTCODTAB") : string.Empty;
            regraComissaoTabela.NomeTabela = dr.ExisteCampo("RTNOMETAB") ? dr.FieldToString("RTNOMETAB") : string.Empty;

            return regraComissaoTabela;
        }

        #endregion

        internal void AlterarStatus(int pCodigoRegra, Status pStatus)
        {
            // Status is converted with TiposCmss.ConverterStatus before sending; nothing is
            // returned or checked.
            object[] parametros = { pCodigoRegra, TiposCmss.ConverterStatus(pStatus) };
            this.AcessoTabelasCMSS.ExecutarRequisicao(PROC_REGRACOMISSAO_CMSS_ALTERAR_STATUS, ref parametros);
        }
    }
}
