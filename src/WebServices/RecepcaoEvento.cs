/*
 * Registers an event against an MDF-e, using the same hook layout as reception but reading event
 * elements. The first CNPJ anywhere in the request picks the certificate and the licence, which is
 * checked against the date in dhEvento. cOrgao supplies the header's cUF. Only infEvento is
 * signed, by its Id attribute, and the request is validated against eventoMDFe_v{versao}.xsd
 * before mdfeRecepcaoEvento sends it.
 */
using System;
using System.Xml;
using System.Security.Cryptography.X509Certificates;
using MDFeLib.Util;

namespace MDFeLib.WebServices
{
  class RecepcaoEvento : Servico
  {
    public RecepcaoEvento() 
    {
        _ws = new br.gov.sefaz.mdfe.RecepcaoEvento.MDFeRecepcaoEvento();
    }

    protected override string EnderecoHomologacao()
    {
        return Util.Configuracao.Instance.endHomRecepcaoEvento;
    }

    protected override string EnderecoProducao()
    {
        return Util.Configuracao.Instance.endProdRecepcaoEvento;
    }

    protected override bool validaLicenca(out string cnpj)
    {
        DateTime agora;
        string texto;
        XmlNamespaceManager manager = null;
        manager = new XmlNamespaceManager(_docEnvio.NameTable);
        manager.AddNamespace("ns", _docEnvio.DocumentElement.NamespaceURI);

        // //ns:CNPJ matches the first CNPJ at any depth, so when the event carries more than one,
        // document order decides which is used for licence and certificate.
        XmlNode node = _docEnvio.SelectSingleNode("//ns:CNPJ", manager);
        if (node == null)
        {
            node = _docEnvio.SelectSingleNode("//ns:emit/ns:CPF", manager);
        }

        if (node == null)
            throw new Exception("CNPJ/CPF não encontrado");

        cnpj = node.FirstChild.Value;

        node = _docEnvio.SelectSingleNode("//ns:dhEvento", manager);
        if (node == null)
            throw new Exception("Data do Evento não encontrada");

        texto = node.FirstChild.Value;
        // Keeps only the date part of dhEvento (year at 0-3, month at 5-6, day at 8-9); the time
        // and any offset after the tenth character are ignored.
        agora = new DateTime(Convert.ToInt32(texto.Substring(0, 4)), Convert.ToInt32(texto.Substring(5, 2)), Convert.ToInt32(texto.Substring(8, 2)));

        return Configuracao.Instance.ValidaCNPJ(cnpj, agora);
    }

    protected override void CarregaCertificadoDigital()
    {
        XmlNamespaceManager manager = null;
        manager = new XmlNamespaceManager(_docEnvio.NameTable);
        manager.AddNamespace("ns", _docEnvio.DocumentElement.NamespaceURI);

        XmlNode node = _docEnvio.SelectSingleNode("//ns:CNPJ", manager);
        if (node == null)
        {
            node = _docEnvio.SelectSingleNode("//ns:emit/ns:CPF", manager);
        }

        if (node == null)
            throw new Exception("CNPJ/CPF não encontrado");

        // Uses the same CNPJ/CPF choice as validaLicenca, so the certificate and the licence refer
        // to the same party.
        CertificadoDoCNPJ(node.FirstChild.Value);
    }

    protected override void CarregaCabecalhoMsg(string versao)
    {
        XmlNamespaceManager manager = null;
        manager = new XmlNamespaceManager(_docEnvio.NameTable);
        manager.AddNamespace("ns", _docEnvio.DocumentElement.NamespaceURI);

        // The event's cOrgao value is passed as the header's cUF; a missing cOrgao stops the call
        // before any request is sent.
        XmlNode node = _docEnvio.SelectSingleNode("//ns:cOrgao", manager);
        if (node == null)
            throw new Exception("UF não encontrada");

        br.gov.sefaz.mdfe.RecepcaoEvento.mdfeCabecMsg cabecalho = new br.gov.sefaz.mdfe.RecepcaoEvento.mdfeCabecMsg();
        cabecalho.cUF = node.FirstChild.Value;
        cabecalho.versaoDados = versao;
        ((br.gov.sefaz.mdfe.RecepcaoEvento.MDFeRecepcaoEvento)_ws).mdfeCabecMsgValue = cabecalho;
    }

    protected override string ArquivoSCHEMA(string versao)
    {
        return String.Format("eventoMDFe_v{0}.xsd", versao);
    }

    protected override void AssinaDocEnvio(XmlDocument docEnvio)
    {
        // Only the infEvento element, referenced by its Id attribute, is signed; there is no QR
        // code step for events.
        AssinaXML.AssinaElementos(docEnvio, _certificado, "infEvento", "Id");
    }

    protected override XmlNode Processa(XmlDocument docEnvio)
    {
        return ((br.gov.sefaz.mdfe.RecepcaoEvento.MDFeRecepcaoEvento)_ws).mdfeRecepcaoEvento(docEnvio);
    }
  }
}
