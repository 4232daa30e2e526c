using System.IO;
using MDFeLib.DLL;
using Xunit;

namespace MDFeLib.Tests
{
    /// <summary>
    /// The rules and error paths the jobs rest on: certificate lookup, schema validation, the
    /// tpAmb branch with the licence check, and the DAMDFE's own checks.
    /// </summary>
    public class RegrasTests
    {
        private readonly IMDFeLibrary _biblioteca = new MDFeLibrary();
        private string _xmlRetorno, _retMensagem;

        [Fact]
        public void Sem_certificado_o_servico_para_antes_de_enviar()
        {
            // No PFX and no CNPJ: RetRecepcao has no other lookup.
            Assert.Equal(0, _biblioteca.WSRetRecepcao("", Ambiente.Recibo("431234567890123"), out _xmlRetorno, out _retMensagem, ""));
            Assert.Equal("Certificado Digital não encontrado", _retMensagem);

            // A PFX that does not open falls back to the store search by the issuer's CNPJ.
            string mdfe = Ambiente.Mdfe();
            Assert.Equal(0, _biblioteca.WSRecepcaoSinc(ref mdfe, out _xmlRetorno, out _retMensagem, "ARQUIVO|" + Ambiente.ArquivoPfx + "|errada", true));
            Assert.Equal("Certificado Digital não encontrado", _retMensagem);

            // Without CNPJ or CPF there is nothing to search the store by.
            mdfe = mdfe.Replace("<CNPJ>" + Ambiente.CNPJ + "</CNPJ>", "");
            Assert.Equal(0, _biblioteca.WSRecepcaoSinc(ref mdfe, out _xmlRetorno, out _retMensagem, "", true));
            Assert.Equal("CNPJ/CPF não encontrado", _retMensagem);
        }

        [Fact]
        public void Pedido_fora_do_schema_eh_recusado()
        {
            string[] pedidos = {
                Ambiente.Status("2").Replace("<tpAmb>2</tpAmb>", ""),
                Ambiente.Consulta(Ambiente.Chave(Ambiente.Mdfe()).Substring(1)),
                Ambiente.Recibo("43123456789012") };
            foreach (string pedido in pedidos)
            {
                int resultado = pedido.StartsWith("<consReci")
                    ? _biblioteca.WSRetRecepcao(Ambiente.CNPJ, pedido, out _xmlRetorno, out _retMensagem, Ambiente.Pfx)
                    : _biblioteca.WSConsulta(pedido, out _xmlRetorno, out _retMensagem, Ambiente.Pfx);
                Assert.Equal(0, resultado);
                Assert.StartsWith("Erro ao validar arquivo XML contra SCHEMA: ", _retMensagem);
            }
        }

        [Fact]
        public void Producao_verifica_a_licenca_que_o_servidor_recusa()
        {
            // Status in production checks no licence and goes to the production address.
            Assert.Equal(1, _biblioteca.WSStatusServico(43, Ambiente.Status("1"), out _xmlRetorno, out _retMensagem, "", Ambiente.Pfx));
            Assert.Equal(new[] { "1" }, Ambiente.Valores(_xmlRetorno, "tpAmb"));

            string mdfe = Ambiente.Mdfe(tpAmb: "1");
            Assert.Equal(0, _biblioteca.WSRecepcaoSinc(ref mdfe, out _xmlRetorno, out _retMensagem, Ambiente.Pfx, false));
            Assert.Equal("A licença da MDFeLibrary.dll para o CNPJ/CPF: 11.222.333/0001-81 está vencida", _retMensagem);
            _biblioteca.WSConsulta(Ambiente.Consulta(Ambiente.Chave(mdfe)), out _xmlRetorno, out _retMensagem, Ambiente.Pfx);
            Assert.Equal(new[] { "217" }, Ambiente.Valores(_xmlRetorno, "cStat"));
        }

        [Fact]
        public void GerarDAMFe_recusa_arquivo_ou_logo_inexistente()
        {
            Assert.Equal(0, _biblioteca.GerarDAMFe("/nao/existe.xml", "", "", out _retMensagem, true));
            Assert.Equal("GerarDAMFe: Arquivo /nao/existe.xml não localizado!", _retMensagem);

            string arquivo = Path.GetTempFileName();
            File.WriteAllText(arquivo, Ambiente.Mdfe());
            Assert.Equal(0, _biblioteca.GerarDAMFe(arquivo, "/nao/existe.png", "", out _retMensagem, true));
            Assert.StartsWith("GerarDAMFe: parâmetro sLogo não é válido", _retMensagem);
        }
    }
}
