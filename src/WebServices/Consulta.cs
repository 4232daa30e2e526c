/*
 * Asks for the current situation of one MDF-e, identified by the chMDFe element of the request, by
 * filling in the hooks that Servico.ConsumirWS calls in turn. Each hook reads the same key from
 * the shared _docEnvio. The certificate and licence lookups take 14 characters starting at
 * position 6. The SOAP header takes the state code from the first two characters, once the key is
 * confirmed to be 44 long. AssinaDocEnvio is not overridden, so the request is validated against
 * consSitMdfe_v{versao}.xsd and sent as given.
 */
using System;
using System.Xml;
using System.Security.Cryptography.X509Certificates;
using MDFeLib.Util;

namespace MDFeLib.WebServices
{
  class Consulta : Servico
  {
    public Consulta() 
    {
        _ws = new br.gov.sefaz.mdfe.Consulta.MDFeConsulta();
    }

    protected override string EnderecoHomologacao()
    {
        return Util.Configuracao.Instance.endHomConsulta;
    }

    protected override string EnderecoProducao()
    {
        return Util.Configuracao.Instance.endProdConsulta;
    }

    protected override bool validaLicenca(out string cnpj)
    {
        DateTime agora;
        XmlNamespaceManager manager = null;
        manager = new XmlNamespaceManager(_docEnvio.NameTable);
        manager.AddNamespace("ns", _docEnvio.DocumentElement.NamespaceURI);

        XmlNode node = _docEnvio.SelectSingleNode("//ns:chMDFe", manager);
        if (node == null)
            throw new Exception("Chave do MDF-e não encontrado");

        string chNFe = node.FirstChild.Value;
        // Characters 6 to 19 (zero-based) of the key are used as the CNPJ; a key shorter than 20
        // characters makes Substring throw here, because the 44-character check only runs later,
        // in CarregaCabecalhoMsg.
        cnpj = chNFe.Substring(6, 14);
        agora = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);

        // The licence is checked against the current date and time, not against a date read from
        // the document.
        return Configuracao.Instance.ValidaCNPJ(cnpj, DateTime.Now);
    }

    protected override void CarregaCertificadoDigital()
    {
        XmlNamespaceManager manager = null;
        manager = new XmlNamespaceManager(_docEnvio.NameTable);
        manager.AddNamespace("ns", _docEnvio.DocumentElement.NamespaceURI);

        XmlNode node = _docEnvio.SelectSingleNode("//ns:chMDFe", manager);
        if (node == null)
            throw new Exception("Chave do MDF-e não encontrado");

        string chMDFe = node.FirstChild.Value;
        // First tries the certificate whose serial is stored for this CNPJ, or one found in the
        // store by that CNPJ.
        CertificadoDoCNPJ(chMDFe.Substring(6, 14));
        // A second lookup takes the CPF, the last 11 characters of the same 14-character field.
        if (_certificado == null)
        {
            CertificadoDoCNPJ(chMDFe.Substring(9, 11));
        }
      // pega o primeiro da lista
      if (_certificado == null)
        _certificado = Util.ManipulaCertificado.PrimeiroCertificadoValido();
    }

    protected override void CarregaCabecalhoMsg(string versao)
    {
        XmlNamespaceManager manager = null;
        manager = new XmlNamespaceManager(_docEnvio.NameTable);
        manager.AddNamespace("ns", _docEnvio.DocumentElement.NamespaceURI);

        XmlNode node = _docEnvio.SelectSingleNode("//ns:chMDFe", manager);
        if (node == null)
            throw new Exception("Chave do MDF-e não encontrada");

        string chMDFe = node.FirstChild.Value;
        // The length check sits here because ConsumirWS calls this hook after certificate lookup
        // and schema validation.
        if (chMDFe.Length != 44)
          throw new Exception("Chave do MDF-e não tem 44 caracteres");

        br.gov.sefaz.mdfe.Consulta.mdfeCabecMsg cabecalho = new br.gov.sefaz.mdfe.Consulta.mdfeCabecMsg();
        // The state code is the key's first two characters, e.g. a key beginning with 35 gives cUF
        // "35".
        cabecalho.cUF = chMDFe.Substring(0, 2);
        cabecalho.versaoDados = versao;
        ((br.gov.sefaz.mdfe.Consulta.MDFeConsulta)_ws).mdfeCabecMsgValue = cabecalho;
    }

    protected override string ArquivoSCHEMA(string versao)
    {
        return String.Format("consSitMdfe_v{0}.xsd", versao);
    }

    protected override XmlNode Processa(XmlDocument docEnvio)
    {
        return ((br.gov.sefaz.mdfe.Consulta.MDFeConsulta)_ws).mdfeConsultaMDF(docEnvio);
    }
  }
}
