// Stands in for the maker's library IXTEREN.Dados: data access through stored procedures.
using System;
using System.Data;
using IXTEREN.Padrao.DAL;
using MySqlConnector;

namespace IXTEREN.Dados
{
    public interface IDALDados
    {
        int ExecuteCmd(string pProcedure, ref object[] pParametros);
        DataSet GetDataSet(string pProcedure, ref object[] pParametros);
        void BeginTrans();
        void Commit();
        void Rollback();
    }

    /// <summary>
    /// The connection string is read from the environment variable named after the system (for
    /// example BPOCMSS).
    /// </summary>
    public static class FactoryDados
    {
        public static IDALDados CreateDALDados(string pNomeSistema)
        {
            string conexao = Environment.GetEnvironmentVariable(pNomeSistema);
            if (string.IsNullOrEmpty(conexao))
                throw new InvalidOperationException("Variável de ambiente " + pNomeSistema + " (conexão com o banco) não definida.");
            return new DALDadosMySql(conexao);
        }

        public static IDALDados CreateDALDados(string pNomeSistema, string pCodInstalacao)
        {
            return CreateDALDados(pNomeSistema + "_" + pCodInstalacao);
        }

        public static IDALDados CreateDALDados(string pNomeSistema, string pTipoDeRecuperacaoUsuarioSenhaBase, string pCodigoBackOffice, tpBaseConexao pTpBase)
        {
            return CreateDALDados(pNomeSistema);
        }
    }

    /// <summary>
    /// Calls the named stored procedure on MariaDB/MySQL. Parameters are filled by position from
    /// the procedure's own parameter list, and OUT/INOUT values are copied back into the array.
    /// Between BeginTrans and Commit/Rollback one connection and transaction serve every call;
    /// outside them each call opens and closes its own connection.
    /// </summary>
    internal class DALDadosMySql : IDALDados
    {
        private readonly string conexao;
        private MySqlConnection conexaoTransacao;
        private MySqlTransaction transacao;

        public DALDadosMySql(string pConexao)
        {
            this.conexao = pConexao;
        }

        /// <summary>
        /// Returns the procedure's return code: the one value it selects, or 0 when it selects none.
        /// </summary>
        public int ExecuteCmd(string pProcedure, ref object[] pParametros)
        {
            object retorno = Executar(pProcedure, ref pParametros, cmd => cmd.ExecuteScalar());
            return retorno == null || retorno == DBNull.Value ? 0 : Convert.ToInt32(retorno);
        }

        /// <summary>
        /// Returns every result set the procedure selects, one table each.
        /// </summary>
        public DataSet GetDataSet(string pProcedure, ref object[] pParametros)
        {
            return Executar(pProcedure, ref pParametros, cmd =>
            {
                DataSet ds = new DataSet();
                new MySqlDataAdapter(cmd).Fill(ds);
                return ds;
            });
        }

        public void BeginTrans()
        {
            this.conexaoTransacao = new MySqlConnection(this.conexao);
            this.conexaoTransacao.Open();
            this.transacao = this.conexaoTransacao.BeginTransaction();
        }

        public void Commit()
        {
            this.transacao.Commit();
            FecharTransacao();
        }

        public void Rollback()
        {
            this.transacao.Rollback();
            FecharTransacao();
        }

        private void FecharTransacao()
        {
            this.conexaoTransacao.Dispose();
            this.conexaoTransacao = null;
            this.transacao = null;
        }

        private T Executar<T>(string pProcedure, ref object[] pParametros, Func<MySqlCommand, T> pExecucao)
        {
            MySqlConnection conn = this.conexaoTransacao ?? new MySqlConnection(this.conexao);
            try
            {
                if (conn.State != ConnectionState.Open)
                    conn.Open();

                using MySqlCommand cmd = new MySqlCommand(pProcedure, conn, this.transacao);
                cmd.CommandType = CommandType.StoredProcedure;
                MySqlCommandBuilder.DeriveParameters(cmd);

                for (int i = 0; i < pParametros.Length && i < cmd.Parameters.Count; i++)
                    cmd.Parameters[i].Value = pParametros[i] ?? DBNull.Value;

                T resultado = pExecucao(cmd);

                for (int i = 0; i < pParametros.Length && i < cmd.Parameters.Count; i++)
                {
                    if (cmd.Parameters[i].Direction == ParameterDirection.Output || cmd.Parameters[i].Direction == ParameterDirection.InputOutput)
                        pParametros[i] = cmd.Parameters[i].Value;
                }

                return resultado;
            }
            finally
            {
                if (this.conexaoTransacao == null)
                    conn.Dispose();
            }
        }
    }
}
