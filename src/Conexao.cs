/*
 * Hands out opened SQL Server connections built from one connection string. The string comes from
 * the PAINEL_CONEXAO environment variable when it is set, and otherwise from a built-in default.
 * When opening fails with a timeout or pool-exhaustion message, the client connection pools are
 * cleared.
 */
using System;
using System.Data.SqlClient;

namespace PainelNovo
{
    public class Conexao
    {
        private readonly string _connectionString;

        public Conexao()
        {
           
            _connectionString = $"Data Source=sqlserver.example,1435;Initial Catalog=vendas_db;User ID=app_user;Password=<PASSWORD>;TrustServerCertificate=True;Encrypt=True;MultipleActiveResultSets=True;";
            // Any value of the variable replaces the built-in string. The built-in one is kept
            // only when the variable is absent.
            _connectionString = Environment.GetEnvironmentVariable("PAINEL_CONEXAO") ?? _connectionString;
        }

        public SqlConnection NovaConexao()
        {
            try
            {
                // The caller receives an already open connection and owns it, so it must dispose
                // it, as each query in MainWindow does with using.
                SqlConnection conn = new SqlConnection(_connectionString);
                conn.Open();
                return conn;
            }
            catch (SqlException ex)
            {
                // Clearing the pools discards pooled connections, so the next call opens new ones.
                // The error is still rethrown as a plain Exception carrying the original message.
                if (ex.Message.Contains("Timeout expired") ||
                    ex.Message.Contains("Max pool size"))
                {
                    SqlConnection.ClearAllPools();
                }
                throw new Exception("Erro ao obter conexão com o banco: " + ex.Message);
            }
        }

        public void ResetarPool()
        {
            SqlConnection.ClearAllPools();
        }
    }
}
