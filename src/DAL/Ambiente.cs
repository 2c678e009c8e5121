/*
 * Holds the system name; BaseTabelas and DispatcherBaseJD repeat the same literal.
 */
namespace IXTEREN.Cmss.DAL
{
    internal class Ambiente
    {
        public const string SISTEMA_BPO_COMISSAO = "BPOCMSS";
    }
}
