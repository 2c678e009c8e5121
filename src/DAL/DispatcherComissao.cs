/*
 * Reads commission data through stored procedures and turns the result rows into Comissao and
 * PagamentoComissao objects. The synthetic query can add a validation message from
 * BoPagamentoComissao to each row and load payment details. The analytic query maps rows with
 * PreencherDataSetComissao, which builds the payment detail from columns in the same row. The
 * lookups by payment id and by last QI status share PreencherDataSetPagamento. Each parameter
 * array is positional and its order must match the procedure's parameter list.
 */
using System;
using System.Data;
using System.Linq;
using IXTEREN.Cmss.DML;
using IXTEREN.Util;
using IXTEREN.Util.DAL;
using IXTEREN.Util.Tipos;
using IXTEREN.Cmss.BLL;

namespace IXTEREN.Cmss.DAL
{
    /// <summary>
    /// Data-access class for commissions. Every public method sends one stored-procedure call
    /// through AcessoTabelasCMSS and maps the DataSet it returns. The synthetic query also calls
    /// BoPagamentoComissao, which makes more queries.
    /// </summary>
    internal class DispatcherComissao : DispatcherBaseJD
    {
        #region Constantes

        /// <summary>
        /// The database procedures this class calls. A name here must match the procedure name in
        /// the database exactly.
        /// </summary>
        private const string PROC_CONSULTAR_COMISSAO_SINTETICA = "JD_SP_BPOCMSS_CALCULAR_COMISSAO_SINTETICA_V7";
        private const string PROC_CONSULTAR_COMISSAO_ANALITICA = "IXTEREN_CMSS_CALCULAR_COMISSAO_ANALITICA_V6";
        private const string PROC_BPOCMSS_CALCULAR_COMISSAO_PAGA = "IXTEREN_CMSS_CALCULAR_COMISSAO_PAGA_V1";
        private const string PROC_PAGAMENTO_CONSULTA_ID = "JD_SP_BPOCMSS_PAGAMENTO_CONSULTA_ID";
        private const string PROC_PAGAMENTO_ULTIMO_STATUSQI = "JD_SP_BPOCMSS_PAGAMENTO_ULTIMO_STATUSQI";

        #endregion

        #region " Contrutores "

        public DispatcherComissao()
        {
        }

        #endregion

        #region " Métodos "
        /// <summary>
        /// Lista sintética de comissões de acordo com o comissionado informado
        /// </summary>
        /// <param name="pCodigoComissionado">Código do comissionado que está recebendo a comissão</param>
        /// <param name="pDataInicial">Data inicial do período a ser consultado</param>
        /// <param name="pDataFinal">Data final do período a ser consultado</param>
        /// <param name="pTipoData">Tipo de data a ser considerado na consulta Tabular ou DataSet</param>
        /// <param name="pStatusPgto">Status de pagamento da comissão (previsto, pago)</param>
        /// <returns>Comissoes</returns>

        public Comissoes ConsultarComissaoSintetica(int pCodigoComissionado, DateTime pDataInicial, DateTime pDataFinal, string pTipoData, TiposCmss.StatusPagamentoComissao pStatusPgto, bool pCarregaDetalhesPgto, bool pPreencheMensagemValidacaoPagamentoComissao = false, System.Collections.Generic.Dictionary<string, string> pBancosISPB = null, int pNumeroProposta = 0)
        {
            // Pushes the end date to 23:59:59 so the final day is included. A midnight value such
            // as 00:00 becomes 23:59:59 on the same day. A value that already has a time is
            // shifted too, so 10:00 becomes 09:59:59 on the next day.
            pDataFinal = pDataFinal.AddHours(23).AddMinutes(59).AddSeconds(59);
            // The status goes in as its default value through ToDefaultValue. pNumeroProposta is
            // last, and its default of 0 is sent as is.
            object[] parameters = new object[] { pCodigoComissionado, pDataInicial, pDataFinal, pTipoData, pStatusPgto.ToDefaultValue(), pNumeroProposta };
            DataSet ds = AcessoTabelasCMSS.ObterRegistros(PROC_CONSULTAR_COMISSAO_SINTETICA, ref parameters);
            // A single business object serves the whole loop, so its cache and bank dictionary
            // stay in place for every row.
            BoPagamentoComissao boPagamento = new BoPagamentoComissao();
            // Validation runs only when the caller asks for it and the PagamentoComissaoQI feature
            // is also on. If either is false, rows keep no validation message.
            bool precisaValidar = pPreencheMensagemValidacaoPagamentoComissao && Funcionalidades.PagamentoComissaoQI;
            System.Collections.Generic.Dictionary<int, string> observacaoQIPorComissionado = null;

            if (precisaValidar)
            {
                // Cleared once before the loop, so the validations in this call use a fresh
                // comissionado cache.
                boPagamento.LimparCacheComissionado();
                observacaoQIPorComissionado = new System.Collections.Generic.Dictionary<int, string>();
                // The ISPB dictionary is optional. When it is null, no bank dictionary is loaded
                // before validation.
                if (pBancosISPB != null)
                {
                    boPagamento.CarregarDicionarioBancoISPB(pBancosISPB);
                }
            }

            Comissoes comissoes = new Comissoes();

            // Tables[0] is read without checking for null or count, unlike the analytic query.
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                Comissao comissao = new Comissao
                {
                    CodigoComissionado = Convert.ToInt32(row["CCCODCOM"]),
                    NomeComissionado = Convert.ToString(row["CMNOMECOM"]),
                    DataDeFechamento = Convert.ToDateTime(row["CCDTFECH"]),
                    TaxaIR = Convert.ToDouble(row["CMTXIR"]),
                    TaxaISS = Convert.ToDouble(row["CMTXISS"]),
                    ValorComissao = Convert.ToDouble(row["CCVLRCMSS"]),
                    DataPagamento = Convert.ToDateTime(row["CCDTPGTO"]),
                    IdPagamento = Convert.ToInt32(row["CCIDPGTO"])
                };

                if (precisaValidar)
                {
                    string mensagem;
                    // The message is non-blank when the commission fails validation, and that
                    // message is kept as the row's result.
                    boPagamento.ValidaPagamentoComissao(comissao, out mensagem, true);
                    comissao.MensagemValidacaoPagamento = mensagem;
                    if (string.IsNullOrWhiteSpace(comissao.MensagemValidacaoPagamento))
                    {
                        string observacao;
                        // Caches the last QI rejection per comissionado, so
                        // ConsultarUltimaRejeicaoQI runs at most once per code in a call. An empty
                        // string is cached too, so a comissionado with no rejection is not queried
                        // again.
                        if (!observacaoQIPorComissionado.TryGetValue(comissao.CodigoComissionado, out observacao))
                        {
                            var ultimoPagamento = boPagamento.ConsultarUltimaRejeicaoQI(comissao.CodigoComissionado);
                            // A missing payment or a blank observation both become string.Empty.
                            observacao = string.IsNullOrWhiteSpace(ultimoPagamento?.Observacao) ? string.Empty : ultimoPagamento.Observacao;
                            observacaoQIPorComissionado[comissao.CodigoComissionado] = observacao;
                        }

                        // A row that passes validation shows the last QI rejection observation
                        // when there is one. Otherwise it shows the fixed ready-for-payment text.
                        comissao.MensagemValidacaoPagamento = string.IsNullOrWhiteSpace(observacao)
                            ? "Comissão apta ao pagamento."
                            : observacao;
                    }
                }

                // Details are loaded only for rows with a real payment date, because
                // DataIndeterminada marks an unpaid commission. This is one extra query per paid
                // row, and only the first payment returned is kept.
                if (pCarregaDetalhesPgto && comissao.DataPagamento != Constantes.DataIndeterminada)
                {
                    var detalhes = boPagamento.ConsultarPagamentosComissionadoPorID(comissao.CodigoComissionado, comissao.IdPagamento);
                    comissao.DetalhePagamento = detalhes?.FirstOrDefault();
                }

                comissoes.Add(comissao);
            }
            return comissoes;
        }

        /// <summary>
        /// Lista analitica das comissões de um comissionado.
        /// </summary>
        /// <param name="pCodigoComissionado">Código do comissionado que está recebendo a comissão</param>
        /// <param name="pDataInicial">Data inicial do período a ser consultado</param>
        /// <param name="pDataFinal">Data final do período a ser consultado</param>
        /// <param name="pTipoData">Tipo de data a ser considerado na consulta Tabular ou DataSet</param>
        /// <param name="pIdPGTO">Indica o grupo de contratos que foram pagos juntos para um determinado comissionado</param>
        /// <returns>Comissões</returns>

        public Comissoes ConsultarComissaoAnalitica(int pCodigoComissionado, DateTime pDataInicial, DateTime pDataFinal, string pTipoData, int pIdPGTO)
        {
            // Same end-of-day widening as the synthetic query. A midnight end date becomes
            // 23:59:59 on the same day.
            pDataFinal = pDataFinal.AddHours(23).AddMinutes(59).AddSeconds(59);
            object[] parameters = new object[] { pCodigoComissionado, pDataInicial, pDataFinal, pTipoData, pIdPGTO };
            DataSet ds = AcessoTabelasCMSS.ObterRegistros(PROC_CONSULTAR_COMISSAO_ANALITICA, ref parameters);
            Comissoes comissoes = new Comissoes();

            // Returns an empty collection, not null, when the DataSet is null, has no tables, or
            // has no rows.
            if (ds?.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow row in ds.Tables[0].Rows)
                {

                    var comissao = PreencherDataSetComissao(row);
                    comissoes.Add(comissao);

                }
            }

            return comissoes;
        }

        /// <summary>
        /// Lista das comissões pagas de um comissionado.
        /// </summary>
        /// <param name="pCodigoComissionado">Código do comissionado que está recebendo a comissão</param>
        /// <param name="pDataInicial">Data inicial do período a ser consultado</param>
        /// <param name="pDataFinal">Data final do período a ser consultado</param>
        /// <returns>Comissões</returns>

        public DataSet ConsultarComissaoPaga(int pCodigoComissionado, DateTime pDataInicial, DateTime pDataFinal)
        {
            // Uses a different end-of-day rule. It drops any time of day, then moves to the last
            // tick of that day, so 10:00 and 00:00 both become 23:59:59.9999999 on the same date.
            pDataFinal = pDataFinal.Date.AddDays(1).AddTicks(-1);
            object[] parameters = new object[] { pCodigoComissionado, pDataInicial, pDataFinal };

            // The raw DataSet goes straight to the caller, who must know the procedure's column
            // names.
            return AcessoTabelasCMSS.ObterRegistros(PROC_BPOCMSS_CALCULAR_COMISSAO_PAGA, ref parameters);
        }
        /// <summary>
        /// Pagamentos do comissionado com o id informado.
        /// </summary>
        public System.Collections.Generic.List<PagamentoComissao> ConsultarPagamentosComissionadoPorID(int pCodigoComissionado, int pIdPagamento)
        {
            object[] parameters = new object[] { pCodigoComissionado, pIdPagamento };
            DataSet ds = AcessoTabelasCMSS.ObterRegistros(PROC_PAGAMENTO_CONSULTA_ID, ref parameters);
            System.Collections.Generic.List<PagamentoComissao> pagamentos = new System.Collections.Generic.List<PagamentoComissao>();

            // Each row becomes one PagamentoComissao. With no rows the list is empty.
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                pagamentos.Add(PreencherDataSetPagamento(row));
            }
            return pagamentos;
        }

        /// <summary>
        /// Último pagamento do comissionado, quando tem o status QI informado; null quando não há ou tem outro status.
        /// </summary>
        public PagamentoComissao ConsultarUltimoPagamentoStatusQI(int pCodigoComissionado, TiposCmss.StatusPixQI pStatusQI)
        {
            object[] parameters = new object[] { pCodigoComissionado, (int)pStatusQI };
            DataSet ds = AcessoTabelasCMSS.ObterRegistros(PROC_PAGAMENTO_ULTIMO_STATUSQI, ref parameters);
            // Only the first row is mapped, and only when ValidaConteudoDataSet accepts the
            // DataSet. Otherwise the result is null.
            return ValidaConteudoDataSet(ds) ? PreencherDataSetPagamento(ds.Tables[0].Rows[0]) : null;
        }

        /// <summary>
        /// Maps a payment row with the FieldTo* helpers. The StatusQI integer is cast to the enum
        /// without a range check.
        /// </summary>
        private PagamentoComissao PreencherDataSetPagamento(DataRow dr)
        {
            return new PagamentoComissao
            {
                IdPagamento = dr.FieldToInt("PCIDPGTO"),
                ValorPagamento = dr.FieldToDouble("PCVLRPGTO"),
                DataPagamento = dr.FieldToDateTime("PCDTPGTO"),
                StatusQI = (TiposCmss.StatusPixQI)dr.FieldToInt("PCSTATUSQI"),
                Observacao = dr.FieldToString("PCOBSERVACAO"),
                UsuarioResponsavel = dr.FieldToString("PCCUSUPGTO"),
                ChavePix = string.IsNullOrWhiteSpace(dr.FieldToString("PCCHAVEPIX")) ? Guid.Empty : Guid.Parse(dr.FieldToString("PCCHAVEPIX")),
                ChaveQI = string.IsNullOrWhiteSpace(dr.FieldToString("PCCHAVEQI")) ? Guid.Empty : Guid.Parse(dr.FieldToString("PCCHAVEQI"))
            };
        }

        /// <summary>
        /// Maps an analytic row. IdOriginador and NumeroProposta fall back to an empty string and 0
        /// when the procedure does not return those columns.
        /// </summary>
        private Comissao PreencherDataSetComissao(DataRow dr)
        {
            var comissao = new Comissao
            {

                CodigoBackOffice = Convert.ToInt32(dr["CCCODBACK"]),
                CodigoComissionado = Convert.ToInt32(dr["CCCODCOM"]),
                NomeComissionado = Convert.ToString(dr["CMNOMECOM"]),
                DataDeCalculo = Convert.ToDateTime(dr["CCDTCALC"]),
                DataDeFechamento = Convert.ToDateTime(dr["CCDTFECH"]),
                NumeroContrato = Convert.ToString(dr["CCNROPER"]),
                NomeRegra = Convert.ToString(dr["RCNOMEREGRA"]),
                Porcentagem = Convert.ToDouble(dr["CCPRCCMSS"]),
                TipoDeCalculo = TiposCmss.ConverterTipoCalculoComissao(Convert.ToInt32(dr["CCTPCALC"])),
                ValorBaseCalculo = Convert.ToDouble(dr["CCBASECALC"]),
                ValorComissao = Convert.ToDouble(dr["CCVLRCMSS"]),
                DataPagamento = Convert.ToDateTime(dr["CCDTPGTO"]),
                IdPagamento = Convert.ToInt32(dr["CCIDPGTO"]),
                IdOriginador = dr.ExisteCampo("CCIDORIGINADOR") ? dr.FieldToString("CCIDORIGINADOR") : string.Empty,
                NumeroProposta = dr.ExisteCampo("CCNRPROP") ? dr.FieldToInt("CCNRPROP") : 0
            };


            // The payment detail is built only for paid rows, from payment columns in the same
            // row. Each missing column gets a fallback: the value is 0, the date is the
            // commission's DataPagamento, StatusQI is 0, and the text fields are null.
            if (comissao.DataPagamento != Constantes.DataIndeterminada)
            {
                var detalhe = new PagamentoComissao
                {
                    IdPagamento = Convert.ToInt32(dr["CCIDPGTO"]),
                    ValorPagamento = dr.ExisteCampo("PCVLRPGTO") ? Convert.ToDouble(dr["PCVLRPGTO"]) : 0,
                    DataPagamento = dr.ExisteCampo("PCDTPGTO") ? Convert.ToDateTime(dr["PCDTPGTO"]) : comissao.DataPagamento,
                    StatusQI = (TiposCmss.StatusPixQI)(dr.ExisteCampo("PCSTATUSQI") ? Convert.ToInt32(dr["PCSTATUSQI"]) : 0),
                    Observacao = dr.ExisteCampo("PCOBSERVACAO") ? Convert.ToString(dr["PCOBSERVACAO"]) : null,
                    UsuarioResponsavel = dr.ExisteCampo("PCCUSUPGTO") ? Convert.ToString(dr["PCCUSUPGTO"]) : null
                };

                // The PIX key is set only when the column exists and is not blank. Otherwise it
                // keeps its default value. A malformed value still throws in Guid.Parse.
                if (dr.ExisteCampo("PCCHAVEPIX"))
                {
                    string chavePix = Convert.ToString(dr["PCCHAVEPIX"]);
                    if (!string.IsNullOrWhiteSpace(chavePix))
                    {
                        detalhe.ChavePix = Guid.Parse(chavePix);
                    }
                }

                if (dr.ExisteCampo("PCCHAVEQI"))
                {
                    string chaveQI = Convert.ToString(dr["PCCHAVEQI"]);
                    if (!string.IsNullOrWhiteSpace(chaveQI))
                    {
                        detalhe.ChaveQI = Guid.Parse(chaveQI);
                    }
                }

                comissao.DetalhePagamento = detalhe;
            }

            return comissao;
        }

        #endregion

    }
}
