/*
 * Produces commission entries for a proposal and manages recorded ones. CalcularComissao works in
 * memory: it loads the promotora's agents and rules through the agent and rule dispatchers,
 * matches each rule's table and detail against the proposal, and returns CalculoComissao objects
 * without writing them. The other methods pass positional value arrays to stored procedures to
 * record a commission, settle or reverse PMT commissions, or cancel one.
 * ConsultarComissoesProposta reads a proposal's records back through
 * PreencherDataSetCalculoComissao.
 */
using System;
using System.Data;
using System.Linq;
using IXTEREN.Cmss.DML;
using IXTEREN.Util;
using IXTEREN.Util.DAL;
using static IXTEREN.Cmss.DML.TiposCmss;

namespace IXTEREN.Cmss.DAL
{
    internal class DispatcherCalculoComissao : DispatcherBaseJD
    {
        #region Constantes

        private const string PROC_COMISSAO_INCLUIR = "JD_SP_BPOCMSS_COMISSAO_INCLUIR";
        private const string PROC_COMISSAO_CONSULTA_PROPOSTA = "JD_SP_BPOCMSS_COMISSAO_CONSULTA_PROPOSTA";
        private const string PROC_COMISSAO_BAIXAR_PMT = "JD_SP_BPOCMSS_COMISSAO_BAIXAR_PMT";
        private const string PROC_COMISSAO_ESTORNAR = "JD_SP_BPOCMSS_COMISSAO_ESTORNAR";
        private const string PROC_COMISSAO_CANCELAR = "JD_SP_BPOCMSS_COMISSAO_CANCELAR";

        #endregion

        #region " Contrutores "

        public DispatcherCalculoComissao()
        {
        }

        #endregion

        #region " Métodos "

        /// <summary>
        /// Calcula, sem gravar, as comissões de uma proposta: para cada comissionado ativo ligado ao
        /// backoffice e à promotora, cada regra ativa e vigente no dia da proposta cuja tabela
        /// corresponde à proposta, e cada detalhe cujas faixas de prazo e taxa contêm os da proposta.
        /// </summary>
        public CalculosComissao CalcularComissao(int pCodigoBackOffice, int pCodigoPromotora, int pCodigoEmpregador, int pTipoProposta,
            int pNumeroProposta, DateTime pDataDeCadastroProp, string pCodigoTabela, double pValorFinanciado, double pValorLiquido, int pPrazo,
            double pTaxaAP)
        {
            Comissionados comissionados = new DispatcherComissionado().ConsultarComissionadoPromotora(pCodigoBackOffice, pCodigoPromotora);
            // Each rule entry holds exactly one table and one detail.
            RegrasComissao regras = new DispatcherRegraComissao().ConsultarRegrasComissaoPromotora(pCodigoBackOffice, pCodigoPromotora, pDataDeCadastroProp);
            CalculosComissao calculos = new CalculosComissao();

            // Every active agent is paired with every rule. For example, 2 active agents and 3
            // matching rules give 6 entries; inactive agents give none.
            foreach (Comissionado comissionado in comissionados.Where(x => x.Ativo))
            {
                foreach (RegraComissao regra in regras)
                {
                    // Only the first table and the first detail are read; an entry whose list is
                    // empty throws ArgumentOutOfRangeException here.
                    RegraComissaoTabela tabela = regra.Tabelas[0];
                    RegraComissaoDetalhe detalhe = regra.Detalhes[0];

                    // All seven conditions must hold. Employer, type and table code must match
                    // exactly, and the table code comparison is case-sensitive. The term and rate
                    // ranges include both ends, so a 24-month proposal at 1.8 matches a detail of
                    // 12 to 24 months and 1.5 to 1.8.
                    if (tabela.CodigoEmpregador != pCodigoEmpregador || tabela.TipoProposta != pTipoProposta || tabela.CodigoTabela != pCodigoTabela
                        || pPrazo < detalhe.PrazoInicial || pPrazo > detalhe.PrazoFinal || pTaxaAP < detalhe.TaxaInicial || pTaxaAP > detalhe.TaxaFinal)
                    {
                        continue;
                    }

                    // The net value is the base only for ValorLiquido; every other calculation
                    // type uses the financed value.
                    double valorBase = detalhe.TipoCalculo == TipoCalculoComissao.ValorLiquido ? pValorLiquido : pValorFinanciado;
                    // Decides whether ValorRegraComissao is a percentage of the base or a fixed
                    // amount.
                    bool percentual = detalhe.TipoValorRegraComissao == TipoValorRegraComissao.Percentual;

                    // For a percentage rule of 2.5 on a base of 10000, Porcentagem is 2.5 and
                    // ValorComissao is 10000 × 2.5 / 100 = 250. For a fixed rule of 50,
                    // Porcentagem is 0 and ValorComissao is 50. The calculation date is today, the
                    // scheduled date is the proposal date, and the closing date is left
                    // indeterminate. NumeroContrato and NumeroParcela keep their defaults of null
                    // and 0.
                    calculos.Add(new CalculoComissao
                    {
                        CodigoComissionado = comissionado.CodigoComissionado,
                        NumeroProposta = pNumeroProposta,
                        CodigoRegra = regra.CodigoRegra,
                        Sequencial = regra.Sequencial,
                        CodigoBackOffice = pCodigoBackOffice,
                        IdRegraDetalhe = detalhe.IdRegraDetalhe,
                        IdRegraTabela = tabela.Id,
                        TipoCalculoComissao = detalhe.TipoCalculo,
                        Porcentagem = percentual ? detalhe.ValorRegraComissao : 0,
                        ValorBaseCalculo = valorBase,
                        ValorComissao = percentual ? valorBase * detalhe.ValorRegraComissao / 100 : detalhe.ValorRegraComissao,
                        DataCalculo = DateTime.Today,
                        DataAgendamento = pDataDeCadastroProp,
                        DataFechamento = Constantes.DataIndeterminada,
                        TipoValorComissao = detalhe.TipoOperacaoComissao == TipoOperacaoComissao.PMT ? TipoValorComissao.PMT : TipoValorComissao.Unico,
                        TipoLancamento = TipoLancamento.Credito
                    });
                }
            }

            return calculos;
        }

        /// <summary>
        /// Consulta as comissões gravadas para uma proposta.
        /// </summary>
        public CalculosComissao ConsultarComissoesProposta(int pNumeroProposta)
        {
            object[] parameters = new object[] { pNumeroProposta };
            DataSet ds = AcessoTabelasCMSS.ObterRegistros(PROC_COMISSAO_CONSULTA_PROPOSTA, ref parameters);
            CalculosComissao calculos = new CalculosComissao();

            // One CalculoComissao per row of the first result table, in the order returned.
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                calculos.Add(PreencherDataSetCalculoComissao(row));
            }
            return calculos;
        }

        /// <summary>
        /// Grava uma comissão, ainda não paga. Uma comissão única fica devida já na data de cálculo;
        /// uma PMT, quando BaixarComissoesPMT a baixar.
        /// </summary>
        public void IncluirComissao(int pCodigoComissionado, int pNumeroProposta, string pNumeroContrato, int pNumeroParcela, int pCodigoRegra, int pSequencial,
            int pCodigoBackOffice, int pIDRegraDetalhe, int pIDRegraTabela, TipoCalculoComissao pTipoCalculoComissao, double pPorcentagem, double pValorBaseCalculo,
            double pValorComissao, DateTime pDataCalculo, DateTime pDataAgendamento, DateTime pDataFechamento, TipoValorComissao pTipoValorComissao,
            TipoLancamento pTipoLancamento, string pObs, string pNomeCliente, string pCpfCliente, string pIdOriginador)
        {
            // The calculation type goes through ConverterTipoCalculoComissao, while the value and
            // entry types go as plain ints. The final value is computed: a Unico entry calculated
            // today sends today, and a PMT entry sends Constantes.DataIndeterminada whatever
            // pDataCalculo is.
            object[] parameters = new object[] {
                pCodigoComissionado, pNumeroProposta, pNumeroContrato, pNumeroParcela, pCodigoRegra, pSequencial, pCodigoBackOffice, pIDRegraDetalhe, pIDRegraTabela,
                TiposCmss.ConverterTipoCalculoComissao(pTipoCalculoComissao), pPorcentagem, pValorBaseCalculo, pValorComissao, pDataCalculo, pDataAgendamento,
                pDataFechamento, (int)pTipoValorComissao, (int)pTipoLancamento, pObs, pNomeCliente, pCpfCliente, pIdOriginador,
                pTipoValorComissao == TipoValorComissao.PMT ? Constantes.DataIndeterminada : pDataCalculo
            };
            // This is the only call in the file whose values pass through TratarValoresNulos
            // first; the array it returns replaces the original.
            parameters = DispatcherBaseJD.TratarValoresNulos(parameters);
            AcessoTabelasCMSS.ExecutarRequisicao(PROC_COMISSAO_INCLUIR, ref parameters);
        }

        /// <summary>
        /// Baixa as comissões PMT do backoffice agendadas até o dia de pDataRefBaixa e ainda não baixadas,
        /// marcando-as com pDataCalculo.
        /// </summary>
        public void BaixarComissoesPMT(int pCodigoBackOffice, DateTime pDataRefBaixa, DateTime pDataCalculo)
        {
            object[] parameters = new object[] { pCodigoBackOffice, pDataRefBaixa, pDataCalculo, (int)TipoValorComissao.PMT };
            AcessoTabelasCMSS.ExecutarRequisicao(PROC_COMISSAO_BAIXAR_PMT, ref parameters);
        }

        /// <summary>
        /// Desfaz a baixa feita com as mesmas datas, nas comissões ainda não fechadas.
        /// </summary>
        public void EstornarComissoes(int pCodigoBackOffice, DateTime pDataRefBaixa, DateTime pDataCalculo)
        {
            // Takes the same four values, in the same order, as BaixarComissoesPMT, so a reversal
            // reuses the exact arguments of the settlement it undoes.
            object[] parameters = new object[] { pCodigoBackOffice, pDataRefBaixa, pDataCalculo, (int)TipoValorComissao.PMT };
            AcessoTabelasCMSS.ExecutarRequisicao(PROC_COMISSAO_ESTORNAR, ref parameters);
        }

        /// <summary>
        /// Cancela, na data informada, a comissão do comissionado, regra, contrato e parcela.
        /// </summary>
        public void CancelarComissoes(int pCodigoBackOffice, int pCodigoComissionado, int pCodigoRegra, DateTime pDataCancelamento, string pNrOper, int pNrParc)
        {
            // pNrOper is the contract number and pNrParc the parcel, the values IncluirComissao
            // records as pNumeroContrato and pNumeroParcela.
            object[] parameters = new object[] { pCodigoBackOffice, pCodigoComissionado, pCodigoRegra, pDataCancelamento, pNrOper, pNrParc };
            AcessoTabelasCMSS.ExecutarRequisicao(PROC_COMISSAO_CANCELAR, ref parameters);
        }

        /// <summary>
        /// Reads through the FieldTo* helpers rather than Convert. CCTPCALC is turned back with
        /// ConverterTipoCalculoComissao, mirroring how IncluirComissao writes it. The value and
        /// entry types are plain casts, so any stored integer becomes an enum value even if it has
        /// no name.
        /// </summary>
        private CalculoComissao PreencherDataSetCalculoComissao(DataRow dr)
        {
            return new CalculoComissao
            {
                CodigoComissionado = dr.FieldToInt("CCCODCOM"),
                NumeroProposta = dr.FieldToInt("CCNRPROP"),
                NumeroContrato = dr.FieldToString("CCNROPER"),
                NumeroParcela = dr.FieldToInt("CCNRPARC"),
                CodigoRegra = dr.FieldToInt("CCCODREGRA"),
                Sequencial = dr.FieldToInt("CCNRSEQ"),
                CodigoBackOffice = dr.FieldToInt("CCCODBACK"),
                IdRegraDetalhe = dr.FieldToInt("CCIDREGDET"),
                IdRegraTabela = dr.FieldToInt("CCIDREGTAB"),
                TipoCalculoComissao = TiposCmss.ConverterTipoCalculoComissao(dr.FieldToInt("CCTPCALC")),
                Porcentagem = dr.FieldToDouble("CCPRCCMSS"),
                ValorBaseCalculo = dr.FieldToDouble("CCBASECALC"),
                ValorComissao = dr.FieldToDouble("CCVLRCMSS"),
                DataCalculo = dr.FieldToDateTime("CCDTCALC"),
                DataAgendamento = dr.FieldToDateTime("CCDTAGEND"),
                DataFechamento = dr.FieldToDateTime("CCDTFECH"),
                TipoValorComissao = (TipoValorComissao)dr.FieldToInt("CCTPVLR"),
                TipoLancamento = (TipoLancamento)dr.FieldToInt("CCTPLANC"),
                Observacao = dr.FieldToString("CCOBS"),
                NomeCliente = dr.FieldToString("CCNOMECLI"),
                CpfCliente = dr.FieldToString("CCCPFCLI"),
                IdOriginador = dr.FieldToString("CCIDORIGINADOR")
            };
        }

        #endregion
    }
}
