// Stands in for the maker's libraries IXTEREN.Padrao.DAL, IXTEREN.Padrao.Interfaces and
// IXTEREN.Padrao.Exceptions.
using System;
using System.Data;
using IXTEREN.Dados;

namespace IXTEREN.Padrao.DAL
{
    /// <summary>
    /// Kind of database connection; no member is called here.
    /// </summary>
    public enum tpBaseConexao
    {
    }

    public interface IDispatcherBase
    {
        IDALDados DALDados { get; set; }
    }
}

namespace IXTEREN.Padrao.Interfaces
{
    public interface IExtrairDadosCSV
    {
        DataSet GetDataSetToCSV(string pLoginUsuario);
    }
}

namespace IXTEREN.Padrao.Exceptions
{
    /// <summary>
    /// An error whose message is meant to be shown to the user.
    /// </summary>
    public class MsgErroException : Exception
    {
        public MsgErroException(string pMensagem)
            : base(pMensagem)
        {
        }
    }
}
