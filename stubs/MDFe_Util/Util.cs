// Stand-in for MDFe_Util, the DAMDFE generator that MDFeLibrary calls and that cannot be had here.
// It renders no real DAMDFE: it writes a plain one-page PDF (standard Helvetica) with the MDF-e's
// key, issuer, serie and number, emission date, start and end UF and the RODAPE text, to the temp
// folder. There is no printer, so "visual" S and N both only write the file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace MDFe_Util
{
    public class Util
    {
        public int geraPdfDAMDFE(string xml, string logo, string visual, string parametros, out string msgResultado)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            XmlElement inf = (XmlElement)doc.GetElementsByTagName("infMDFe")[0];
            if (inf == null)
            {
                msgResultado = "geraPdfDAMDFE: o XML não contém infMDFe.";
                return 0;
            }
            XmlElement emit = (XmlElement)inf.GetElementsByTagName("emit")[0];
            string chave = inf.GetAttribute("Id").Replace("MDFe", "");

            string rodape = "";
            int inicio = parametros.IndexOf("[RODAPE=");
            if (inicio >= 0)
                rodape = parametros.Substring(inicio + 8, parametros.IndexOf(']', inicio) - inicio - 8);

            string[] linhas = {
                "DAMDFE - Documento Auxiliar do Manifesto Eletrônico de Documentos Fiscais",
                "Chave de acesso: " + chave,
                "Emitente: " + Texto(emit, "xNome") + "   CNPJ/CPF: " + Texto(emit, "CNPJ") + Texto(emit, "CPF"),
                "Série: " + Texto(inf, "serie") + "   Número: " + Texto(inf, "nMDF"),
                "Emissão: " + Texto(inf, "dhEmi"),
                "UF início: " + Texto(inf, "UFIni") + "   UF fim: " + Texto(inf, "UFFim") };

            StringBuilder conteudo = new StringBuilder("BT /F1 10 Tf 40 800 Td 16 TL\n");
            foreach (string linha in linhas)
                conteudo.Append("(" + Escapa(linha) + ") '\n");
            conteudo.Append("ET\nBT /F1 7 Tf 40 30 Td (" + Escapa(rodape) + ") Tj ET\n");

            msgResultado = Path.Combine(Path.GetTempPath(), chave + ".pdf");
            GravaPdf(msgResultado, conteudo.ToString());
            return 1;
        }

        private static string Texto(XmlElement pai, string nome)
        {
            XmlNode node = pai == null ? null : pai.GetElementsByTagName(nome)[0];
            return node == null ? "" : node.InnerText;
        }

        private static string Escapa(string texto)
        {
            return texto.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
        }

        // Objects: catalog, pages, page, font, content stream; then the xref table of their offsets.
        private static void GravaPdf(string arquivo, string conteudo)
        {
            string[] objetos = {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
                "<< /Length " + conteudo.Length + " >>\nstream\n" + conteudo + "endstream" };

            StringBuilder pdf = new StringBuilder("%PDF-1.4\n");
            List<int> posicoes = new List<int>();
            for (int i = 0; i < objetos.Length; i++)
            {
                posicoes.Add(pdf.Length);
                pdf.Append((i + 1) + " 0 obj\n" + objetos[i] + "\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append("xref\n0 " + (objetos.Length + 1) + "\n0000000000 65535 f \n");
            foreach (int posicao in posicoes)
                pdf.Append(posicao.ToString("D10") + " 00000 n \n");
            pdf.Append("trailer\n<< /Size " + (objetos.Length + 1) + " /Root 1 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");

            // One byte per character (Latin-1, which WinAnsiEncoding matches for Portuguese letters).
            File.WriteAllBytes(arquivo, Encoding.GetEncoding(28591).GetBytes(pdf.ToString()));
        }
    }
}
