// Stand-in for the SEFAZ RS MDF-e web services and for the licence web service (ControleLicencasWS),
// neither of which can be reached here. A console program: HttpListener on 127.0.0.1, port from its
// argument, answering the library's SOAP calls. Every answer is computed from the request and the
// server's in-memory state (batches by nRec, authorised and cancelled keys). Signatures are verified
// with the certificate in KeyInfo. The licence service always refuses: its answer is empty.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;

namespace SefazStub
{
    public class Servidor
    {
        const string NS = "http://www.portalfiscal.inf.br/mdfe";

        private readonly HttpListener _listener = new HttpListener();
        private readonly Dictionary<string, List<string>> _lotes = new Dictionary<string, List<string>>();
        private readonly Dictionary<string, string> _autorizados = new Dictionary<string, string>();
        private readonly HashSet<string> _cancelados = new HashSet<string>();
        private long _sequencia;

        public static void Main(string[] args)
        {
            new Servidor().Iniciar(Convert.ToInt32(args[0]));
            Console.WriteLine("SefazStub ouvindo em http://127.0.0.1:" + args[0] + "/");
            Thread.Sleep(Timeout.Infinite);
        }

        public void Iniciar(int porta)
        {
            // This stub serves plain HTTP on the loopback address, unlike the SEFAZ services,
            // which accept only HTTPS with a client certificate.
            _listener.Prefixes.Add("http://127.0.0.1:" + porta + "/");
            _listener.Start();
            new Thread(() =>
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext ctx;
                    try { ctx = _listener.GetContext(); }
                    catch (HttpListenerException) { return; }
                    Atende(ctx);
                }
            }) { IsBackground = true }.Start();
        }

        public void Parar()
        {
            _listener.Close();
        }

        private void Atende(HttpListenerContext ctx)
        {
            string resposta;
            try
            {
                XmlDocument envelope = new XmlDocument() { PreserveWhitespace = true };
                // This stub processes any well-formed envelope, unlike SEFAZ, which also validates
                // the message against its XML schema and rejects it with a cStat when it does not
                // conform.
                envelope.Load(ctx.Request.InputStream);
                XmlNode body = envelope.DocumentElement.SelectSingleNode("*[local-name()='Body']/*");
                string conteudo;
                if (body.LocalName == "GetValidadeLicenca")
                {
                    // The licence service always refuses: an empty validity date.
                    conteudo = "<GetValidadeLicencaResponse xmlns=\"" + body.NamespaceURI + "\"><GetValidadeLicencaResult /></GetValidadeLicencaResponse>";
                }
                else
                {
                    // SOAP 1.2 names the operation in the Content-Type's action.
                    string operacao = Regex.Match(ctx.Request.ContentType, "action=\"[^\"]*/([^/\"]+)\"").Groups[1].Value;
                    XmlNode cUF = envelope.DocumentElement.SelectSingleNode("*[local-name()='Header']/*/*[local-name()='cUF']");
                    conteudo = string.Format("<{0}Result xmlns=\"{1}\">{2}</{0}Result>", operacao, body.NamespaceURI,
                        Processa(Pedido(body), cUF == null ? null : cUF.InnerText));
                }
                resposta = "<soap:Envelope xmlns:soap=\"" + envelope.DocumentElement.NamespaceURI + "\"><soap:Body>" + conteudo + "</soap:Body></soap:Envelope>";
                ctx.Response.ContentType = ctx.Request.ContentType.Split(';')[0] + "; charset=utf-8";
            }
            catch (Exception ex)
            {
                ctx.Response.StatusCode = 500;
                resposta = ex.Message;
            }
            byte[] dados = Encoding.UTF8.GetBytes(resposta);
            ctx.Response.OutputStream.Write(dados, 0, dados.Length);
            ctx.Response.Close();
        }

        /// <summary>
        /// The request as its own document, as the signer had it: the element inside mdfeDadosMsg,
        /// or, for MDFeRecepcaoSinc, the Base64 text un-gzipped.
        /// </summary>
        private static XmlDocument Pedido(XmlNode dadosMsg)
        {
            XmlDocument pedido = new XmlDocument() { PreserveWhitespace = true };
            XmlElement elem = dadosMsg.SelectSingleNode("*") as XmlElement;
            if (elem != null)
            {
                pedido.AppendChild(pedido.ImportNode(elem, true));
                return pedido;
            }
            using (GZipStream gzip = new GZipStream(new MemoryStream(Convert.FromBase64String(dadosMsg.InnerText)), CompressionMode.Decompress))
                pedido.Load(gzip);
            return pedido;
        }

        private string Processa(XmlDocument pedido, string cUF)
        {
            XmlElement raiz = pedido.DocumentElement;
            string tpAmb = Texto(raiz, "tpAmb");
            string agora = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzz");
            string comum = "<tpAmb>" + tpAmb + "</tpAmb><verAplic>SefazStub</verAplic>";
            lock (this)
            {
                switch (raiz.LocalName)
                {
                    case "consStatServMDFe":
                        return Ret("retConsStatServMDFe", comum + Status("107", "Servico em Operacao") + "<cUF>" + cUF + "</cUF><dhRecbto>" + agora + "</dhRecbto><tMed>1</tMed>");

                    case "enviMDFe":
                        string nRec = cUF + (++_sequencia).ToString("D13");
                        List<string> protocolos = new List<string>();
                        foreach (XmlElement mdfe in raiz.GetElementsByTagName("MDFe", NS))
                            protocolos.Add(Protocolo(mdfe, tpAmb, agora));
                        _lotes[nRec] = protocolos;
                        return Ret("retEnviMDFe", "<tpAmb>" + tpAmb + "</tpAmb><cUF>" + cUF + "</cUF><verAplic>SefazStub</verAplic>" + Status("103", "Lote recebido com sucesso")
                            + "<infRec><nRec>" + nRec + "</nRec><dhRecbto>" + agora + "</dhRecbto><tMed>1</tMed></infRec>");

                    case "consReciMDFe":
                        string recibo = Texto(raiz, "nRec");
                        if (!_lotes.ContainsKey(recibo))
                            return Ret("retConsReciMDFe", comum + "<nRec>" + recibo + "</nRec>" + Status("106", "Rejeicao: Recibo nao encontrado") + "<cUF>" + cUF + "</cUF>");
                        return Ret("retConsReciMDFe", comum + "<nRec>" + recibo + "</nRec>" + Status("104", "Lote processado") + "<cUF>" + cUF + "</cUF>" + string.Concat(_lotes[recibo]));

                    case "MDFe":
                        return Ret("retMDFe", "<tpAmb>" + tpAmb + "</tpAmb><cUF>" + Texto(raiz, "cUF") + "</cUF><verAplic>SefazStub</verAplic>" + Status("104", "Arquivo processado") + Protocolo(raiz, tpAmb, agora));

                    case "consSitMDFe":
                        string chave = Texto(raiz, "chMDFe");
                        if (!_autorizados.ContainsKey(chave))
                            return Ret("retConsSitMDFe", comum + Status("217", "Rejeicao: MDF-e nao consta na base de dados da SEFAZ") + "<cUF>" + cUF + "</cUF>");
                        string autorizado = Status("100", "Autorizado o uso do MDF-e");
                        string status = _cancelados.Contains(chave) ? Status("101", "Cancelamento de MDF-e homologado") : autorizado;
                        return Ret("retConsSitMDFe", comum + status + "<cUF>" + cUF + "</cUF>" + Prot(tpAmb, chave, agora, _autorizados[chave], "", autorizado));

                    case "eventoMDFe":
                        XmlElement infEvento = (XmlElement)raiz.GetElementsByTagName("infEvento", NS)[0];
                        string chEvento = Texto(raiz, "chMDFe");
                        string tpEvento = Texto(raiz, "tpEvento");
                        string nProt = "";
                        if (!AssinaturaConfere(infEvento))
                            status = Status("297", "Rejeicao: Assinatura difere do calculado");
                        else if (!_autorizados.ContainsKey(chEvento))
                            status = Status("217", "Rejeicao: MDF-e nao consta na base de dados da SEFAZ");
                        else
                        {
                            status = Status("135", "Evento registrado e vinculado a MDF-e");
                            nProt = (++_sequencia).ToString("D15");
                            if (tpEvento == "110111")
                                _cancelados.Add(chEvento);
                        }
                        return Ret("retEventoMDFe", "<infEvento>" + comum + "<cOrgao>" + Texto(raiz, "cOrgao") + "</cOrgao>" + status + "<chMDFe>" + chEvento + "</chMDFe><tpEvento>" + tpEvento
                            + "</tpEvento><xEvento>" + Texto(raiz, "descEvento") + "</xEvento><nSeqEvento>" + Texto(raiz, "nSeqEvento") + "</nSeqEvento><dhRegEvento>" + agora + "</dhRegEvento>"
                            + (nProt == "" ? "" : "<nProt>" + nProt + "</nProt>") + "</infEvento>");
                }
            }
            throw new Exception("Pedido desconhecido: " + raiz.LocalName);
        }

        /// <summary>
        /// protMDFe for one MDFe: 100 with a new nProt when the infMDFe signature verifies, else 297.
        /// </summary>
        private string Protocolo(XmlElement mdfe, string tpAmb, string agora)
        {
            XmlElement infMDFe = (XmlElement)mdfe.GetElementsByTagName("infMDFe", NS)[0];
            string chave = infMDFe.GetAttribute("Id").Substring(4);
            XmlNode digVal = mdfe.SelectSingleNode("*[local-name()='Signature']//*[local-name()='DigestValue']");
            if (!AssinaturaConfere(infMDFe))
                return Prot(tpAmb, chave, agora, "", digVal == null ? "" : digVal.InnerText, Status("297", "Rejeicao: Assinatura difere do calculado"));
            string nProt = (++_sequencia).ToString("D15");
            _autorizados[chave] = nProt;
            return Prot(tpAmb, chave, agora, nProt, digVal.InnerText, Status("100", "Autorizado o uso do MDF-e"));
        }

        /// <summary>
        /// True when the Signature beside the element verifies with its KeyInfo certificate and
        /// references that element's Id.
        /// </summary>
        private static bool AssinaturaConfere(XmlElement assinado)
        {
            XmlElement assinatura = assinado.ParentNode.SelectSingleNode("*[local-name()='Signature']") as XmlElement;
            if (assinatura == null)
                return false;
            SignedXml signedXml = new SignedXml(assinado.OwnerDocument);
            signedXml.LoadXml(assinatura);
            // This stub checks only that the signature verifies with the KeyInfo certificate and
            // references the Id, unlike SEFAZ, which also validates that certificate's chain and
            // validity.
            return ((Reference)signedXml.SignedInfo.References[0]).Uri == "#" + assinado.GetAttribute("Id") && signedXml.CheckSignature();
        }

        private static string Prot(string tpAmb, string chave, string agora, string nProt, string digVal, string status)
        {
            return "<protMDFe versao=\"3.00\"><infProt><tpAmb>" + tpAmb + "</tpAmb><verAplic>SefazStub</verAplic><chMDFe>" + chave + "</chMDFe><dhRecbto>" + agora
                + "</dhRecbto>" + (nProt == "" ? "" : "<nProt>" + nProt + "</nProt>") + (digVal == "" ? "" : "<digVal>" + digVal + "</digVal>") + status + "</infProt></protMDFe>";
        }

        private static string Status(string cStat, string xMotivo)
        {
            return "<cStat>" + cStat + "</cStat><xMotivo>" + xMotivo + "</xMotivo>";
        }

        private static string Ret(string nome, string conteudo)
        {
            return "<" + nome + " versao=\"3.00\" xmlns=\"" + NS + "\">" + conteudo + "</" + nome + ">";
        }

        private static string Texto(XmlElement raiz, string nome)
        {
            XmlNode node = raiz.GetElementsByTagName(nome, NS)[0];
            return node == null ? "" : node.InnerText;
        }
    }
}
