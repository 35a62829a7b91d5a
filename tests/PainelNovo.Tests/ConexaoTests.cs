using System;
using PainelNovo;
using Xunit;

namespace PainelNovo.Tests
{
    public class ConexaoTests
    {
        [Fact]
        public void NovaConexao_SemServidor_LancaErroDeConexao()
        {
            // Port 1 on loopback is closed: the open fails at once with a SqlException.
            Environment.SetEnvironmentVariable("PAINEL_CONEXAO",
                "Data Source=127.0.0.1,1;Initial Catalog=vendas_db;Connect Timeout=3;Encrypt=False;");

            var erro = Assert.Throws<Exception>(() => new Conexao().NovaConexao());

            Assert.StartsWith("Erro ao obter conexão com o banco: ", erro.Message);
        }
    }
}
