/*
 * Plain data for a back office, with a list type; DispatcherBackOffice sets Ativo by comparing the
 * stored status text.
 */
using System.Collections.Generic;

namespace IXTEREN.Cmss.DML
{
    /// <summary>
    /// A back office or broker.
    /// </summary>
    public class BackOfficeCmss
    {
        public int CodigoBackOffice { get; set; }
        public string NomeBackOffice { get; set; }
        public TiposCmss.TipoBackOffice TipoBackOffice { get; set; }
        public bool Ativo { get; set; }
    }

    public class BackOfficesCmss : List<BackOfficeCmss>
    {
    }
}
