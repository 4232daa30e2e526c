/*
 * Asks whether the MDF-e service for a state is up. The request is not signed, so the state and
 * the certificate come from the public fields UF and CNPJEmitente, which must be set before
 * ConsumirWS. When no certificate matches the CNPJ, the first valid one is used.
 */
using System;
using System.Xml;
using System.Security.Cryptography.X509Certificates;
using MDFeLib.Util;

namespace MDFeLib.WebServices
{
  class StatusServico : Servico
  {
    /// <summary>
    /// Sent as the header's cUF; it is required, because CarregaCabecalhoMsg throws when it is
    /// empty.
    /// </summary>
    public string UF = "";
    public string CNPJEmitente = "";

    public StatusServico() 
    {
        _ws = new br.gov.sefaz.mdfe.StatusServico.MDFeStatusServico();
    }

    protected override string EnderecoHomologacao()
    {
        return Util.Configuracao.Instance.endHomStatusServico;
    }

    protected override string EnderecoProducao()
    {
        return Util.Configuracao.Instance.endProdStatusServico;
    }

    protected override void CarregaCertificadoDigital()
    {
      CertificadoDoCNPJ(CNPJEmitente);
      // Fallback so the status query can still run when CNPJEmitente is empty or has no matching
      // certificate.
      if ( _certificado == null )
        _certificado = Util.ManipulaCertificado.PrimeiroCertificadoValido();
    }

    protected override void CarregaCabecalhoMsg(string versao)
    {
        if (String.IsNullOrEmpty(UF))
            throw new Exception("UF não informada");

        br.gov.sefaz.mdfe.StatusServico.mdfeCabecMsg cabecalho = new br.gov.sefaz.mdfe.StatusServico.mdfeCabecMsg();
        cabecalho.cUF = UF;
        cabecalho.versaoDados = versao;
        ((br.gov.sefaz.mdfe.StatusServico.MDFeStatusServico)_ws).mdfeCabecMsgValue = cabecalho;
    }

    protected override string ArquivoSCHEMA(string versao)
    {
        return String.Format("consStatServMDFe_v{0}.xsd", versao);
    }

    protected override XmlNode Processa(XmlDocument docEnvio)
    {
        return ((br.gov.sefaz.mdfe.StatusServico.MDFeStatusServico)_ws).mdfeStatusServicoMDF(docEnvio);
    }
  }
}
