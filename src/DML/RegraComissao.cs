using System;
using System.Collections.Generic;

namespace IXTEREN.Cmss.DML
{
    /// <summary>
    /// A commission rule in one of its versions (sequential), with its tables and details.
    /// </summary>
    public class RegraComissao
    {
        public int CodigoRegra { get; set; }
        public int Sequencial { get; set; }
        public int CodigoBackOffice { get; set; }
        public string NomeRegra { get; set; }
        public DateTime DataInicio { get; set; }
        public DateTime DataFim { get; set; }
        public bool Ativo { get; set; }
        public DateTime DataDeCadastro { get; set; }
        public string LoginCadastro { get; set; }
        public RegraComissaoTabelas Tabelas { get; set; }
        public RegraComissaoDetalhes Detalhes { get; set; }
    }

    public class RegrasComissao : List<RegraComissao>
    {
    }

    /// <summary>
    /// The back office, partner firm, employer, proposal type and table a rule applies to.
    /// </summary>
    public class RegraComissaoTabela
    {
        public int Id { get; set; }
        public int CodigoRegra { get; set; }
        public int CodigoBackOffice { get; set; }
        public int CodigoPromotora { get; set; }
        public string NomePromotora { get; set; }
        public int CodigoEmpregador { get; set; }
        public string NomeEmpregador { get; set; }
        public int TipoProposta { get; set; }
        public string CodigoTabela { get; set; }
        public string NomeTabela { get; set; }
    }

    public class RegraComissaoTabelas : List<RegraComissaoTabela>
    {
    }

    /// <summary>
    /// A term and rate range of a rule with the commission it gives.
    /// </summary>
    public class RegraComissaoDetalhe
    {
        public int IdRegraDetalhe { get; set; }
        public int CodigoRegra { get; set; }
        public int Sequencial { get; set; }
        public TiposCmss.TipoCalculoComissao TipoCalculo { get; set; }
        public int PrazoInicial { get; set; }
        public int PrazoFinal { get; set; }
        public double TaxaInicial { get; set; }
        public double TaxaFinal { get; set; }
        public double ValorRegraComissao { get; set; }
        public TiposCmss.TipoValorRegraComissao TipoValorRegraComissao { get; set; }
        public TiposCmss.TipoOperacaoComissao TipoOperacaoComissao { get; set; }
    }

    public class RegraComissaoDetalhes : List<RegraComissaoDetalhe>
    {
    }
}
