/*
 * Sends an MDF-e batch to the reception service, implementing the Servico hooks from the emit and
 * ide elements of the shared _docEnvio. The issuer's CNPJ, or its CPF when no CNPJ is present,
 * selects both the certificate and the licence. The licence is checked against the emission date
 * in dhEmi, and ide/cUF fills the SOAP header. Before schema validation against
 * enviMDFe_v{versao}.xsd, the document is signed over infMDFe by its Id attribute, with an extra
 * QR code signature when tpEmis is 2.
 */
using System;
using System.Xml;
using System.Security.Cryptography.X509Certificates;
using MDFeLib.Util;

namespace MDFeLib.WebServices
{
  class Recepcao : Servico
  {
    public Recepcao() 
    {
        _ws = new br.gov.sefaz.mdfe.Recepcao.MDFeRecepcao();
    }

    protected override string EnderecoHomologacao()
    {
        return Util.Configuracao.Instance.endHomRecepcao;
    }

    protected override string EnderecoProducao()
    {
        return Util.Configuracao.Instance.endProdRecepcao;
    }

    protected override bool validaLicenca(out string cnpj)
    {
        DateTime agora;
        string texto;
        XmlNamespaceManager manager = null;
        manager = new XmlNamespaceManager(_docEnvio.NameTable);
        manager.AddNamespace("ns", _docEnvio.DocumentElement.NamespaceURI);

        XmlNode node = _docEnvio.SelectSingleNode("//ns:emit/ns:CNPJ", manager);
        if (node == null)
        {
            // The CPF is looked up only when emit has no CNPJ element, so a document carrying both
            // uses the CNPJ.
            node = _docEnvio.SelectSingleNode("//ns:emit/ns:CPF", manager);
        }

        if (node == null)
            throw new Exception("CNPJ/CPF não encontrado");

        cnpj = node.FirstChild.Value;

        node = _docEnvio.SelectSingleNode("//ns:ide/ns:dhEmi", manager);
        if (node == null)
            throw new Exception("Data de Emissão não encontrada");

        texto = node.FirstChild.Value;
        // Only the date part of dhEmi is kept: characters 0-3 are the year, 5-6 the month and 8-9
        // the day, so anything after the tenth character (time, offset) is ignored, and a
        // non-numeric slice makes Convert.ToInt32 throw.
        agora = new DateTime(Convert.ToInt32(texto.Substring(0, 4)), Convert.ToInt32(texto.Substring(5, 2)), Convert.ToInt32(texto.Substring(8, 2)));

        return Configuracao.Instance.ValidaCNPJ(cnpj, agora);
    }

    protected override void CarregaCertificadoDigital()
    {
        XmlNamespaceManager manager = null;
        manager = new XmlNamespaceManager(_docEnvio.NameTable);
        manager.AddNamespace("ns", _docEnvio.DocumentElement.NamespaceURI);

        XmlNode node = _docEnvio.SelectSingleNode("//ns:emit/ns:CNPJ", manager);
      if (node == null)
      {
        node = _docEnvio.SelectSingleNode("//ns:emit/ns:CPF", manager);
      }

      if (node == null)
        throw new Exception("CNPJ/CPF não encontrado");

        // There is no fallback to the first valid certificate here, so if nothing matches this
        // CNPJ/CPF, ConsumirWS throws "Certificado Digital não encontrado".
        CertificadoDoCNPJ(node.FirstChild.Value);
    }

    protected override void CarregaCabecalhoMsg(string versao)
    {
        XmlNamespaceManager manager = null;
        manager = new XmlNamespaceManager(_docEnvio.NameTable);
        manager.AddNamespace("ns", _docEnvio.DocumentElement.NamespaceURI);

        XmlNode node = _docEnvio.SelectSingleNode("//ns:ide/ns:cUF", manager);
        if (node == null)
            throw new Exception("UF não encontrada");

        br.gov.sefaz.mdfe.Recepcao.mdfeCabecMsg cabecalho = new br.gov.sefaz.mdfe.Recepcao.mdfeCabecMsg();
        cabecalho.cUF = node.FirstChild.Value;
        cabecalho.versaoDados = versao;
        ((br.gov.sefaz.mdfe.Recepcao.MDFeRecepcao)_ws).mdfeCabecMsgValue = cabecalho;
    }

    protected override string ArquivoSCHEMA(string versao)
    {
        return String.Format("enviMDFe_v{0}.xsd", versao);
    }

    protected override void AssinaDocEnvio(XmlDocument docEnvio)
    {
        // infMDFe is signed first, and the QR code step below runs on the already signed document.
        AssinaXML.AssinaElementos(docEnvio, _certificado, "infMDFe", "Id");
        XmlNamespaceManager manager = null;
        manager = new XmlNamespaceManager(docEnvio.NameTable);
        manager.AddNamespace("ns", docEnvio.DocumentElement.NamespaceURI);

        // tpEmis is read from _docEnvio, which is the same object ConsumirWS passes in as
        // docEnvio.
        XmlNode node = _docEnvio.SelectSingleNode("//ns:ide/ns:tpEmis", manager);
        string tpEmis = node.InnerText;
        // Only the exact text "2" adds the qrCodMDFe signature; any other value leaves the
        // document with the infMDFe signature alone.
        if (tpEmis == "2")
          AssinaQrCode.AssinaChMDFe(docEnvio, _certificado, "qrCodMDFe");
    }

    protected override XmlNode Processa(XmlDocument docEnvio)
    {
        // Sends the document ConsumirWS reparsed from the signed _xmlEnvio, using the header set
        // by CarregaCabecalhoMsg.
        return ((br.gov.sefaz.mdfe.Recepcao.MDFeRecepcao)_ws).mdfeRecepcaoLote(docEnvio);
    }
  }
}
