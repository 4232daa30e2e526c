/*
 * Sends a single MDF-e to the synchronous reception service. Certificate choice, the licence check
 * on dhEmi, and signing (including the QR code when tpEmis is 2) follow the same emit/ide rules as
 * Recepcao. No SOAP header is built. After validation against mdfe_v{versao}.xsd, the signed
 * document is turned into a string by compactaDescompactaArquivo.Compactar, and that string is
 * what mdfeRecepcao receives.
 */
using System;
using System.Xml;
using MDFeLib.Util;

namespace MDFeLib.WebServices
{
  class RecepcaoSinc : Servico
  {
	public RecepcaoSinc() 
	{
	    _ws = new br.gov.sefaz.mdfe.RecepcaoSinc.MDFeRecepcaoSinc();
	}

	protected override string EnderecoHomologacao()
	{
	    return Util.Configuracao.Instance.endHomRecepcaoSinc;
	}

	protected override string EnderecoProducao()
	{
	    return Util.Configuracao.Instance.endProdRecepcaoSinc;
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
		node = _docEnvio.SelectSingleNode("//ns:emit/ns:CPF", manager);
	    }

	    if (node == null)
		    throw new Exception("CNPJ/CPF não encontrado");

	    cnpj = node.FirstChild.Value;

	    node = _docEnvio.SelectSingleNode("//ns:ide/ns:dhEmi", manager);
	    if (node == null)
		throw new Exception("Data de Emissão não encontrada");

	    texto = node.FirstChild.Value;
	    // Year, month and day come from fixed offsets 0-3, 5-6 and 8-9 of dhEmi; everything after
	    // the tenth character is dropped.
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

	    CertificadoDoCNPJ(node.FirstChild.Value);
	}

	/// <summary>
	/// Left empty: this client is given no mdfeCabecMsg, so versao has no use here.
	/// </summary>
	protected override void CarregaCabecalhoMsg(string versao)
	{
	}

	protected override string ArquivoSCHEMA(string versao)
	{
	    // For example, versao "3.00" makes this "mdfe_v3.00.xsd", which ConsumirWS prefixes with
	    // Configuracao.Instance.DiretorioSchemas.
	    return string.Format("mdfe_v{0}.xsd", versao);
	}

	protected override void AssinaDocEnvio(XmlDocument docEnvio)
	{
	    AssinaXML.AssinaElementos(docEnvio, _certificado, "infMDFe", "Id");
	    XmlNamespaceManager manager = null;
	    manager = new XmlNamespaceManager(docEnvio.NameTable);
	    manager.AddNamespace("ns", docEnvio.DocumentElement.NamespaceURI);

	    XmlNode node = _docEnvio.SelectSingleNode("//ns:ide/ns:tpEmis", manager);
	    string tpEmis = node.InnerText;
	    // A QR code signature is added only when tpEmis is exactly "2".
	    if (tpEmis == "2")
		AssinaQrCode.AssinaChMDFe(docEnvio, _certificado, "qrCodMDFe");
	}

	protected override XmlNode Processa(XmlDocument docEnvio)
	{
	    // The service takes the string produced by Compactar rather than the XmlDocument, so the
	    // content goes through this conversion after signing and validation.
	    string compactado = Util.compactaDescompactaArquivo.Compactar(docEnvio);
	    return ((br.gov.sefaz.mdfe.RecepcaoSinc.MDFeRecepcaoSinc)_ws).mdfeRecepcao(compactado);
	}
  }
}
