using System;
using System.ComponentModel;
using System.Linq;
using IXTEREN.Util.Tipos;

namespace IXTEREN.Cmss.DML
{
    /// <summary>
    /// Enumerations of the commission system. A member's stored code is either its DefaultValue
    /// attribute (read by ToDefaultValue and by the converters below) or its number; the database
    /// script uses the same codes.
    /// </summary>
    public static class TiposCmss
    {
        #region Enumerações

        public enum Status
        {
            [DefaultValue("S")] Ativo,
            [DefaultValue("N")] Inativo
        }

        public enum TipoBackOffice
        {
            BackOffice = 1,
            Broker = 2
        }

        public enum TipoComissionado
        {
            [DefaultValue("C")] Comissionado,
            [DefaultValue("P")] ComissionadoPromotora
        }

        public enum TipoChavePix
        {
            Nenhuma,
            CpfCnpj,
            Email,
            Telefone,
            Aleatoria
        }

        public enum TipoFechamentoComissao
        {
            [DefaultValue("M")] Mensal,
            [DefaultValue("Q")] Quinzenal,
            [DefaultValue("S")] Semanal
        }

        /// <summary>
        /// Previsto: not paid yet; Pago: paid; Todos: both.
        /// </summary>
        public enum StatusPagamentoComissao
        {
            [DefaultValue("N")] Previsto,
            [DefaultValue("S")] Pago,
            [DefaultValue("T")] Todos
        }

        /// <summary>
        /// Which proposal value is the base of the commission.
        /// </summary>
        public enum TipoCalculoComissao
        {
            Nenhum = 0,
            ValorFinanciado = 1,
            ValorLiquido = 2
        }

        public enum TipoValorRegraComissao
        {
            [DefaultValue("P")] Percentual,
            [DefaultValue("F")] Fixo
        }

        /// <summary>
        /// Unico: paid once; PMT: paid on each installment.
        /// </summary>
        public enum TipoOperacaoComissao
        {
            [DefaultValue("U")] Unico,
            [DefaultValue("P")] PMT
        }

        public enum StatusPixQI
        {
            Nenhum = 0,
            Enviado = 1,
            Confirmado = 2,
            Rejeitado = 3
        }

        /// <summary>
        /// Unico entries are due when recorded; PMT entries when BaixarComissoesPMT settles them.
        /// </summary>
        public enum TipoValorComissao
        {
            Unico = 1,
            PMT = 2
        }

        public enum TipoLancamento
        {
            Credito = 1,
            Debito = 2
        }

        public enum TipoStatusNotaFiscal
        {
            Pendente = 1,
            Aprovada = 2,
            Rejeitada = 3
        }

        public enum TipoNotaFiscal
        {
            Servico = 1,
            Produto = 2
        }

        #endregion

        #region Conversões

        public static string ConverterStatus(Status pStatus)
        {
            return pStatus.ToDefaultValue();
        }

        public static int ConverterTipoBackOffice(TipoBackOffice pTipoBackOffice)
        {
            return (int)pTipoBackOffice;
        }

        public static string ConverterTipoComissionado(TipoComissionado pTipoComissionado)
        {
            return pTipoComissionado.ToDefaultValue();
        }

        public static TipoComissionado ConverterTipoComissionado(string pCodigo)
        {
            return ConverterCodigo<TipoComissionado>(pCodigo);
        }

        public static TipoFechamentoComissao ConverterTipoFechamentoComissao(string pCodigo)
        {
            return ConverterCodigo<TipoFechamentoComissao>(pCodigo);
        }

        public static TipoCalculoComissao ConverterTipoCalculoComissao(int pCodigo)
        {
            return (TipoCalculoComissao)pCodigo;
        }

        public static int ConverterTipoCalculoComissao(TipoCalculoComissao pTipoCalculo)
        {
            return (int)pTipoCalculo;
        }

        public static TipoValorRegraComissao ConverterTipoValorRegraComissao(string pCodigo)
        {
            return ConverterCodigo<TipoValorRegraComissao>(pCodigo);
        }

        public static string ConverterTipoValorRegraComissao(TipoValorRegraComissao pTipoValor)
        {
            return pTipoValor.ToDefaultValue();
        }

        public static TipoOperacaoComissao ConverterTipoOperacaoComissao(string pCodigo)
        {
            return ConverterCodigo<TipoOperacaoComissao>(pCodigo);
        }

        public static string ConverterTipoOperacaoComissao(TipoOperacaoComissao pTipoOperacao)
        {
            return pTipoOperacao.ToDefaultValue();
        }

        /// <summary>
        /// The member whose stored code is pCodigo; an unknown code throws.
        /// </summary>
        private static T ConverterCodigo<T>(string pCodigo) where T : struct, Enum
        {
            return Enum.GetValues<T>().First(x => x.ToDefaultValue() == pCodigo);
        }

        #endregion
    }
}
