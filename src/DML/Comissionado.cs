/*
 * Plain data for agents and for the partner firms linked to them, each with a list type. The
 * payment check reads Ativo, BloqueiaPagamento and the bank fields, and CalcularComissao keeps
 * only agents whose Ativo is true.
 */
using System;
using System.Collections.Generic;
using IXTEREN.Util.DML;

namespace IXTEREN.Cmss.DML
{
    /// <summary>
    /// A commissioned agent.
    /// </summary>
    public class Comissionado
    {
        public int CodigoComissionado { get; set; }
        public string NomeComissionado { get; set; }
        public string CNPJ { get; set; }
        /// <summary>
        /// Bank, branch and account must all be non-blank for ValidaPagamentoComissao to accept the
        /// agent. Once an ISPB map is loaded, the bank must also be in it.
        /// </summary>
        public string NumeroBanco { get; set; }
        public string NumeroAgencia { get; set; }
        public string NumeroConta { get; set; }
        public string NumeroContaDV { get; set; }
        public double TaxaIR { get; set; }
        public double TaxaISS { get; set; }
        public bool Ativo { get; set; }
        public string Observacoes { get; set; }
        public TiposCmss.TipoFechamentoComissao TipoFechamento { get; set; }
        public DateTime DataCadastro { get; set; }
        public TiposCmss.TipoComissionado TipoComissionado { get; set; }
        public int CodigoComissionadoMaster { get; set; }
        public TiposCmss.TipoChavePix TipoChavePix { get; set; }
        public TipoContaBancaria TipoContaBancaria { get; set; }
        /// <summary>
        /// True makes ValidaPagamentoComissao refuse payment, even for an active agent with a
        /// complete account.
        /// </summary>
        public bool BloqueiaPagamento { get; set; }
        public int CodigoComissionadoVinculo { get; set; }
    }

    public class Comissionados : List<Comissionado>
    {
    }

    /// <summary>
    /// A partner firm (promotora) linked to an agent in a back office.
    /// </summary>
    public class CmssPromotora
    {
        public int CodigoBackOffice { get; set; }
        public int CodigoComissionado { get; set; }
        public int CodigoPromotora { get; set; }
        public string NomePromotora { get; set; }
    }

    public class CmssPromotoras : List<CmssPromotora>
    {
    }
}
