/*
 * Runs each MDFeLibrary job end to end against the local server. Each test builds request XML with
 * Ambiente, calls the library and checks the cStat codes and other values in the returned XML
 * through Ambiente.Valores. The tests treat a return of 1 as success and show _retMensagem as the
 * failure message. xUnit creates a new instance for each test, so no fields are shared. The
 * server, though, is shared, and its state accumulates; fresh keys from Ambiente.Mdfe keep the
 * tests independent of each other.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using MDFeLib.DLL;
using Xunit;

namespace MDFeLib.Tests
{
    /// <summary>
    /// One test a job, through MDFeLibrary as the ERP calls it, against the stand-in server.
    /// </summary>
    public class JobsTests
    {
        private readonly IMDFeLibrary _biblioteca = new MDFeLibrary();
        private string _xmlRetorno, _msgRetorno, _retMensagem;

        [Fact]
        public void StatusServico_responde_107_com_a_UF_do_cabecalho()
        {
            // 43 travels in the SOAP header cUF, which the server copies into its reply, so the
            // last assertion shows the header was sent.
            int resultado = _biblioteca.WSStatusServico(43, Ambiente.Status("2"), out _xmlRetorno, out _retMensagem, "", Ambiente.Pfx);

            Assert.True(resultado == 1, _retMensagem);
            Assert.Equal(new[] { "107" }, Ambiente.Valores(_xmlRetorno, "cStat"));
            Assert.Equal(new[] { "43" }, Ambiente.Valores(_xmlRetorno, "cUF"));
        }

        [Fact]
        public void Consulta_de_chave_desconhecida_responde_217()
        {
            // The key belongs to an MDF-e that was built but never sent, so the server has no
            // record of it.
            int resultado = _biblioteca.WSConsulta(Ambiente.Consulta(Ambiente.Chave(Ambiente.Mdfe())), out _xmlRetorno, out _retMensagem, Ambiente.Pfx);

            Assert.True(resultado == 1, _retMensagem);
            Assert.Equal(new[] { "217" }, Ambiente.Valores(_xmlRetorno, "cStat"));
        }

        [Fact]
        public void RecepcaoSinc_so_gerar_assina_infMDFe_e_o_QR_Code_sem_enviar()
        {
            string xml = Ambiente.Mdfe(tpEmis: "2");

            // With true the call only signs: xml is replaced through ref with the signed document,
            // nothing is sent and the return XML stays empty.
            int resultado = _biblioteca.WSRecepcaoSinc(ref xml, out _xmlRetorno, out _retMensagem, Ambiente.Pfx, true);

            Assert.True(resultado == 1, _retMensagem);
            Assert.Equal("", _xmlRetorno);
            XmlDocument doc = new XmlDocument() { PreserveWhitespace = true };
            doc.LoadXml(xml);
            SignedXml signedXml = new SignedXml(doc);
            signedXml.LoadXml((XmlElement)doc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl)[0]);
            Assert.Equal("#MDFe" + Ambiente.Chave(xml), ((Reference)signedXml.SignedInfo.References[0]).Uri);
            Assert.True(signedXml.CheckSignature());

            string qrCode = doc.GetElementsByTagName("qrCodMDFe")[0].InnerText;
            // InnerText has already turned &amp; back into &, so the Base64 signature is
            // everything after the six characters of &sign=.
            string sign = qrCode.Substring(qrCode.IndexOf("&sign=") + 6);
            RSA chavePublica = new X509Certificate2(Ambiente.ArquivoPfx, "1234").GetRSAPublicKey();
            // The QR code signature must be RSA with SHA-1 and PKCS#1 v1.5 padding over the UTF-8
            // bytes of the 44-digit key, checked here against the public key of the same pfx.
            Assert.True(chavePublica.VerifyData(Encoding.UTF8.GetBytes(Ambiente.Chave(xml)), Convert.FromBase64String(sign), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1));
        }

        [Fact]
        public void RecepcaoSinc_assina_envia_compactado_e_o_MDFe_eh_autorizado()
        {
            string xml = Ambiente.Mdfe();

            int resultado = _biblioteca.WSRecepcaoSinc(ref xml, out _xmlRetorno, out _retMensagem, Ambiente.Pfx, false);

            Assert.True(resultado == 1, _retMensagem);
            Assert.Contains("<Signature", xml);
            // retMDFe's own cStat comes first and the one inside protMDFe second; the 100 appears
            // only because the server verified the infMDFe signature.
            Assert.Equal(new[] { "104", "100" }, Ambiente.Valores(_xmlRetorno, "cStat"));
            Assert.Equal(new[] { Ambiente.Chave(xml) }, Ambiente.Valores(_xmlRetorno, "chMDFe"));
        }

        [Fact]
        public void EnviaXMLSinc_envia_o_MDFe_ja_assinado()
        {
            string xml = Assinado(Ambiente.Mdfe());

            // The MDF-e is signed beforehand; if it were unsigned, the server would find no
            // Signature and answer 297.
            int resultado = _biblioteca.WSEnviaXMLSinc(xml, out _xmlRetorno, out _msgRetorno, out _retMensagem, Ambiente.Pfx);

            Assert.True(resultado == 1, _retMensagem);
            Assert.Equal(new[] { "104", "100" }, Ambiente.Valores(_xmlRetorno, "cStat"));
        }

        [Fact]
        public void EnviaXML_envia_o_lote_e_RetRecepcao_traz_o_protocolo_pelo_nRec()
        {
            string mdfe = Assinado(Ambiente.Mdfe());

            // The server only queues the protocol here and answers 103 with a receipt.
            int resultado = _biblioteca.WSEnviaXML(Ambiente.Lote(mdfe), out _xmlRetorno, out _msgRetorno, out _retMensagem, Ambiente.Pfx);

            Assert.True(resultado == 1, _retMensagem);
            Assert.Equal(new[] { "103" }, Ambiente.Valores(_xmlRetorno, "cStat"));
            string nRec = Ambiente.Valores(_xmlRetorno, "nRec")[0];
            // nRec is the header cUF followed by the server's shared counter in 13 digits; for
            // example, counter 5 gives 430000000000005.
            Assert.Matches("^43[0-9]{13}$", nRec);

            // The reply carries retConsReciMDFe's cStat 104 followed by the queued protMDFe's 100.
            resultado = _biblioteca.WSRetRecepcao(Ambiente.CNPJ, Ambiente.Recibo(nRec), out _xmlRetorno, out _retMensagem, Ambiente.Pfx);

            Assert.True(resultado == 1, _retMensagem);
            Assert.Equal(new[] { "104", "100" }, Ambiente.Valores(_xmlRetorno, "cStat"));
            Assert.Equal(new[] { Ambiente.Chave(mdfe) }, Ambiente.Valores(_xmlRetorno, "chMDFe"));
        }

        [Fact]
        public void Cancelamento_assinado_eh_registrado_e_a_consulta_passa_de_100_a_101()
        {
            string mdfe = Ambiente.Mdfe();
            // These setup calls go unchecked; if one fails, nProt is missing and the [0] below
            // throws.
            _biblioteca.WSRecepcaoSinc(ref mdfe, out _xmlRetorno, out _retMensagem, Ambiente.Pfx, false);
            string nProt = Ambiente.Valores(_xmlRetorno, "nProt")[0];
            string consulta = Ambiente.Consulta(Ambiente.Chave(mdfe));
            _biblioteca.WSConsulta(consulta, out _xmlRetorno, out _retMensagem, Ambiente.Pfx);
            // Before cancellation both the query's own cStat and the protMDFe inside it are 100.
            Assert.Equal(new[] { "100", "100" }, Ambiente.Valores(_xmlRetorno, "cStat"));
            string evento = Ambiente.Evento(Ambiente.Chave(mdfe), nProt);

            // The event is signed in place through ref; the server records the cancellation only
            // when that signature verifies and the key was authorised.
            int resultado = _biblioteca.WSRecepcaoEvento(ref evento, out _xmlRetorno, out _retMensagem, Ambiente.Pfx);

            Assert.True(resultado == 1, _retMensagem);
            Assert.Contains("<Signature", evento);
            Assert.Equal(new[] { "135" }, Ambiente.Valores(_xmlRetorno, "cStat"));
            _biblioteca.WSConsulta(consulta, out _xmlRetorno, out _retMensagem, Ambiente.Pfx);
            // Only the first cStat turns into 101; the attached protMDFe still carries the 100 of
            // the authorisation, so the whole array is not compared.
            Assert.Equal("101", Ambiente.Valores(_xmlRetorno, "cStat")[0]);
        }

        [Fact]
        public void GerarDAMFe_grava_o_PDF_com_os_dados_do_MDFe()
        {
            string mdfe = Ambiente.Mdfe();
            string arquivo = Path.GetTempFileName();
            File.WriteAllText(arquivo, mdfe);

            // On success _retMensagem holds the path of the written PDF, which is read below.
            int resultado = _biblioteca.GerarDAMFe(arquivo, "", "", out _retMensagem, false);

            Assert.Equal(1, resultado);
            // Code page 28591 is ISO-8859-1, which maps every byte to one character, so the binary
            // PDF reads without loss and the text checks can search it.
            string pdf = File.ReadAllText(_retMensagem, Encoding.GetEncoding(28591));
            Assert.StartsWith("%PDF-", pdf);
            Assert.Contains(Ambiente.Chave(mdfe), pdf);
            Assert.Contains("EMPRESA TESTE LTDA", pdf);
            Assert.Contains("DAMDFe gerado usando a MDFeLibrary", pdf);
        }

        /// <summary>The sign-only job gives the signed MDF-e that the raw-XML sends take.</summary>
        private string Assinado(string xml)
        {
            // The return value and _xmlRetorno are ignored here; only the signed xml that comes
            // back through ref is used.
            _biblioteca.WSRecepcaoSinc(ref xml, out _xmlRetorno, out _retMensagem, Ambiente.Pfx, true);
            return xml;
        }
    }
}
