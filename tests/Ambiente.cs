/*
 * Shared setup for the tests. The static constructor runs once, on first use of any member: it
 * copies the test assembly's application settings into the library's Settings and starts the
 * server on port 8058. The builders return request XML as strings. The server keeps authorised and
 * cancelled keys for the whole run, so Mdfe numbers each MDF-e afresh to keep keys from repeating.
 * Chave and Valores read results back with regular expressions.
 */
using System;
using System.IO;
using System.Configuration;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using MDFeLib.DLL;
using SefazStub;

namespace MDFeLib.Tests
{
    /// <summary>
    /// Starts the stand-in server once, on the port that MDFeLib.cfg names, and builds the
    /// requests of the tests (homologação unless said otherwise).
    /// </summary>
    static class Ambiente
    {
        public const string NS = "http://www.portalfiscal.inf.br/mdfe";
        public const string CNPJ = "11222333000181";
        public static readonly string ArquivoPfx = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "certificado.pfx");
        /// <summary>
        /// The tests pass this string as the certificate argument of every call: ARQUIVO, the pfx
        /// path under the output folder's data directory and the password, joined by pipes.
        /// </summary>
        public static readonly string Pfx = "ARQUIVO|" + ArquivoPfx + "|1234";
        private static int _nMDF;

        static Ambiente()
        {
            // Under the test host Mono reads application settings from System.dll's config, not
            // from this assembly's: apply the entries of MDFeLib.Tests.dll.config by hand.
            ApplicationSettingsBase settings = (ApplicationSettingsBase)typeof(MDFeLibrary).Assembly
                .GetType("MDFeLib.Properties.Settings").GetProperty("Default").GetValue(null);
            // If this section is absent, GetSection gives null and the loop throws, so every test
            // fails at its first use of Ambiente.
            ClientSettingsSection secao = (ClientSettingsSection)ConfigurationManager.GetSection("applicationSettings/MDFeLib.Properties.Settings");
            foreach (SettingElement setting in secao.Settings)
                settings[setting.Name] = setting.Value.ValueXml.InnerText;

            new Servidor().Iniciar(8058);
        }

        public static string Status(string tpAmb)
        {
            return "<consStatServMDFe versao=\"3.00\" xmlns=\"" + NS + "\"><tpAmb>" + tpAmb + "</tpAmb><xServ>STATUS</xServ></consStatServMDFe>";
        }

        public static string Consulta(string chave)
        {
            return "<consSitMDFe versao=\"3.00\" xmlns=\"" + NS + "\"><tpAmb>2</tpAmb><xServ>CONSULTAR</xServ><chMDFe>" + chave + "</chMDFe></consSitMDFe>";
        }

        public static string Recibo(string nRec)
        {
            return "<consReciMDFe versao=\"3.00\" xmlns=\"" + NS + "\"><tpAmb>2</tpAmb><nRec>" + nRec + "</nRec></consReciMDFe>";
        }

        public static string Lote(string mdfeAssinado)
        {
            return "<enviMDFe versao=\"3.00\" xmlns=\"" + NS + "\"><idLote>1</idLote>" + mdfeAssinado + "</enviMDFe>";
        }

        /// <summary>An unsigned MDF-e with a key of its own: cUF AAMM CNPJ mod serie nMDF tpEmis cMDF cDV.</summary>
        public static string Mdfe(string tpEmis = "1", string tpAmb = "2")
        {
            // Interlocked keeps the numbers distinct under concurrent calls; the first call gets
            // 1.
            int nMDF = Interlocked.Increment(ref _nMDF);
            // For the third call with defaults the key is 43 2612 11222333000181 58 001 000000003
            // 1 12345678 0, which is 44 digits, the length Chave matches.
            string chave = "432612" + CNPJ + "58001" + nMDF.ToString("D9") + tpEmis + "123456780";
            return "<MDFe xmlns=\"" + NS + "\"><infMDFe versao=\"3.00\" Id=\"MDFe" + chave + "\"><ide><cUF>43</cUF><tpAmb>" + tpAmb
                + "</tpAmb><tpEmit>2</tpEmit><mod>58</mod><serie>1</serie><nMDF>" + nMDF + "</nMDF><cMDF>12345678</cMDF><cDV>0</cDV><modal>1</modal>"
                + "<dhEmi>2026-12-14T10:00:00-03:00</dhEmi><tpEmis>" + tpEmis + "</tpEmis><procEmi>0</procEmi><verProc>ERP 1.0</verProc><UFIni>RS</UFIni><UFFim>SC</UFFim>"
                + "<infMunCarrega><cMunCarrega>4314902</cMunCarrega><xMunCarrega>Porto Alegre</xMunCarrega></infMunCarrega></ide>"
                + "<emit><CNPJ>" + CNPJ + "</CNPJ><IE>0100000000</IE><xNome>EMPRESA TESTE LTDA</xNome></emit></infMDFe>"
                + "<infMDFeSupl><qrCodMDFe>https://mdfe.exemplo/qrCode?chMDFe=" + chave + "&amp;tpAmb=" + tpAmb + "</qrCodMDFe></infMDFeSupl></MDFe>";
        }

        public static string Evento(string chave, string nProt)
        {
            // The Id is ID, then 110111, the key and 01, matching tpEvento and nSeqEvento; the
            // server cancels only for tpEvento 110111, and only when the signature references this
            // Id.
            return "<eventoMDFe versao=\"3.00\" xmlns=\"" + NS + "\"><infEvento Id=\"ID110111" + chave + "01\"><cOrgao>43</cOrgao><tpAmb>2</tpAmb><CNPJ>" + CNPJ
                + "</CNPJ><chMDFe>" + chave + "</chMDFe><dhEvento>2026-12-14T11:00:00-03:00</dhEvento><tpEvento>110111</tpEvento><nSeqEvento>1</nSeqEvento>"
                + "<detEvento versaoEvento=\"3.00\"><evCancMDFe><descEvento>Cancelamento</descEvento><nProt>" + nProt
                + "</nProt><xJust>Cancelamento de teste do MDF-e</xJust></evCancMDFe></detEvento></infEvento></eventoMDFe>";
        }

        public static string Chave(string mdfe)
        {
            // Returns the 44 digits after Id="MDFe, or an empty string when the text has no such
            // attribute.
            return Regex.Match(mdfe, "Id=\"MDFe([0-9]{44})\"").Groups[1].Value;
        }

        /// <summary>The text of every element of that name, in document order.</summary>
        public static string[] Valores(string xml, string elemento)
        {
            // Matches only elements with no attributes, prefix or children, and the name goes into
            // the pattern unescaped; a retMDFe holding cStat 104 and then a protMDFe with cStat
            // 100 gives {"104", "100"}.
            return Regex.Matches(xml, "<" + elemento + ">([^<]*)</" + elemento + ">").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
        }
    }
}
