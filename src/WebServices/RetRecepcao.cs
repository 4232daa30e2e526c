/*
 * Asks for the result of an earlier batch by its receipt number. The caller must set CNPJEmitente
 * before calling ConsumirWS, because it alone selects the certificate. validaLicenca is not
 * overridden, so the base class default always passes. The header's cUF comes from the first two
 * characters of the 15-character nRec.
 */
using System;
using System.Xml;
using System.Security.Cryptography.X509Certificates;

namespace MDFeLib.WebServices
{
  class RetRecepcao : Servico
  {
    public RetRecepcao() 
    {
      _ws = new br.gov.sefaz.mdfe.RetRecepcao.MDFeRetRecepcao();
    }

    /// <summary>
    /// Must be set by the caller before ConsumirWS; it is the only input for the certificate
    /// lookup.
    /// </summary>
    public string CNPJEmitente = "";
    
    protected override string EnderecoHomologacao()
    {
        return Util.Configuracao.Instance.endHomRetRecepcao;
    }

    protected override string EnderecoProducao()
    {
        return Util.Configuracao.Instance.endProdRetRecepcao;
    }

    protected override void CarregaCertificadoDigital()
    {
      // There is no fallback to the first valid certificate, so an unmatched CNPJEmitente makes
      // ConsumirWS throw.
      CertificadoDoCNPJ(CNPJEmitente);     
    }

    protected override void CarregaCabecalhoMsg(string versao)
    {
        XmlNamespaceManager manager = null;
        manager = new XmlNamespaceManager(_docEnvio.NameTable);
        manager.AddNamespace("ns", _docEnvio.DocumentElement.NamespaceURI);

        XmlNode node = _docEnvio.SelectSingleNode("//ns:nRec", manager);
        if (node == null)
            throw new Exception("UF não encontrada");

        string nRec = node.FirstChild.Value;
        // nRec must be exactly 15 characters; its first two are sent as cUF, e.g. a receipt
        // beginning with 41 gives "41".
        if (nRec.Length != 15)
          throw new Exception("Número do Recibo não tem 15 caracteres");

        br.gov.sefaz.mdfe.RetRecepcao.mdfeCabecMsg cabecalho = new br.gov.sefaz.mdfe.RetRecepcao.mdfeCabecMsg();
        cabecalho.cUF = nRec.Substring(0, 2);
        cabecalho.versaoDados = versao;
        ((br.gov.sefaz.mdfe.RetRecepcao.MDFeRetRecepcao)_ws).mdfeCabecMsgValue = cabecalho;

    }

    protected override string ArquivoSCHEMA(string versao)
    {
        return String.Format("consReciMdfe_v{0}.xsd", versao);
    }

    protected override XmlNode Processa(XmlDocument docEnvio)
    {
        return ((br.gov.sefaz.mdfe.RetRecepcao.MDFeRetRecepcao)_ws).mdfeRetRecepcao(docEnvio);
    }
  }
}
