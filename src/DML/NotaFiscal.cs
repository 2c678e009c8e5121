/*
 * Plain data for agents' invoices and for entries of an invoice change log, each with a list type.
 */
using System;
using System.Collections.Generic;

namespace IXTEREN.Cmss.DML
{
    /// <summary>
    /// An invoice (nota fiscal) of an agent.
    /// </summary>
    public class NotaFiscal
    {
        /// <summary>
        /// Generated by the insert procedure and returned by IncluirNotaFiscal.
        /// </summary>
        public int Id { get; set; }
        public string NumNota { get; set; }
        public int CodigoComissionado { get; set; }
        /// <summary>
        /// Filled from CMNOMECOM when read; it is not among the values sent on insert or update.
        /// </summary>
        public string NomeComissionado { get; set; }
        /// <summary>
        /// Stored as the enum's integer and cast back on read, like TipoNota.
        /// </summary>
        public TiposCmss.TipoStatusNotaFiscal Status { get; set; }
        public double Valor { get; set; }
        public DateTime DataAgendamento { get; set; }
        public TiposCmss.TipoNotaFiscal TipoNota { get; set; }
        public string Obs { get; set; }
        public string ArquivoNota { get; set; }
        public string Usuario { get; set; }
    }

    public class NotasFiscais : List<NotaFiscal>
    {
    }

    /// <summary>
    /// One entry of the invoice change log.
    /// </summary>
    public class NotaFiscalLog
    {
        public int IdNota { get; set; }
        public DateTime Data { get; set; }
        public string Ip { get; set; }
        public string Usuario { get; set; }
        public string Campo { get; set; }
        public string Anterior { get; set; }
        public string Novo { get; set; }
    }

    public class NotaFiscaisLog : List<NotaFiscalLog>
    {
    }
}
