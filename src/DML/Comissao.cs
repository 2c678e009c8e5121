/*
 * Plain data types for commissions, each with a list type: Comissao for summary and detail reads,
 * PagamentoComissao for payments, and CalculoComissao for entries that are calculated or recorded.
 * They hold no logic; the dispatchers fill and read them.
 */
using System;
using System.Collections.Generic;

namespace IXTEREN.Cmss.DML
{
    /// <summary>
    /// A commission entry as the summary and the details read it.
    /// </summary>
    public class Comissao
    {
        public int CodigoBackOffice { get; set; }
        public int CodigoComissionado { get; set; }
        public string NomeComissionado { get; set; }
        public int NumeroProposta { get; set; }
        public string NumeroContrato { get; set; }
        public string NomeRegra { get; set; }
        public TiposCmss.TipoCalculoComissao TipoDeCalculo { get; set; }
        public double Porcentagem { get; set; }
        public double ValorBaseCalculo { get; set; }
        public double ValorComissao { get; set; }
        public double TaxaIR { get; set; }
        public double TaxaISS { get; set; }
        public DateTime DataDeCalculo { get; set; }
        public DateTime DataDeFechamento { get; set; }
        public DateTime DataPagamento { get; set; }
        public int IdPagamento { get; set; }
        public string IdOriginador { get; set; }
        public PagamentoComissao DetalhePagamento { get; set; }
        public string MensagemValidacaoPagamento { get; set; }
    }

    public class Comissoes : List<Comissao>
    {
    }

    /// <summary>
    /// A payment made to an agent.
    /// </summary>
    public class PagamentoComissao
    {
        public int IdPagamento { get; set; }
        public double ValorPagamento { get; set; }
        public DateTime DataPagamento { get; set; }
        /// <summary>
        /// A Rejeitado value here is what ConsultarUltimaRejeicaoQI looks for.
        /// </summary>
        public TiposCmss.StatusPixQI StatusQI { get; set; }
        public string Observacao { get; set; }
        public string UsuarioResponsavel { get; set; }
        public Guid ChavePix { get; set; }
        public Guid ChaveQI { get; set; }
    }

    /// <summary>
    /// A calculated or recorded commission, holding what BoCalculoComissao.IncluirComissao takes.
    /// </summary>
    public class CalculoComissao
    {
        public int CodigoComissionado { get; set; }
        public int NumeroProposta { get; set; }
        public string NumeroContrato { get; set; }
        public int NumeroParcela { get; set; }
        public int CodigoRegra { get; set; }
        public int Sequencial { get; set; }
        public int CodigoBackOffice { get; set; }
        public int IdRegraDetalhe { get; set; }
        public int IdRegraTabela { get; set; }
        public TiposCmss.TipoCalculoComissao TipoCalculoComissao { get; set; }
        /// <summary>
        /// Zero for fixed-value rules. For percentage rules it is the rate ValorComissao came from,
        /// e.g. 2.5 giving 250 on a base of 10000.
        /// </summary>
        public double Porcentagem { get; set; }
        public double ValorBaseCalculo { get; set; }
        public double ValorComissao { get; set; }
        public DateTime DataCalculo { get; set; }
        public DateTime DataAgendamento { get; set; }
        /// <summary>
        /// CalcularComissao sets this to Constantes.DataIndeterminada, the same value the example
        /// passes when recording an entry.
        /// </summary>
        public DateTime DataFechamento { get; set; }
        /// <summary>
        /// PMT here makes IncluirComissao send Constantes.DataIndeterminada instead of the
        /// calculation date as its last value; Unico sends the calculation date.
        /// </summary>
        public TiposCmss.TipoValorComissao TipoValorComissao { get; set; }
        public TiposCmss.TipoLancamento TipoLancamento { get; set; }
        public string Observacao { get; set; }
        public string NomeCliente { get; set; }
        public string CpfCliente { get; set; }
        public string IdOriginador { get; set; }
    }

    public class CalculosComissao : List<CalculoComissao>
    {
    }
}
