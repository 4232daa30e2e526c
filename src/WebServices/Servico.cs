/*
 * A template for calling the MDF-e SOAP services, where ConsumirWS drives the steps and each
 * subclass supplies the service-specific hooks. In order, ConsumirWS sets the proxy and parses
 * XmlEnvio into the shared _docEnvio. It reads the layout version, obtains a certificate (from a
 * .pfx argument, otherwise from the subclass), signs unless asked only to send, and validates
 * against the subclass schema. It then builds the header, picks the URL from tpAmb, checks the
 * licence in production, and sends unless told not to. The hooks read _docEnvio, so they only work
 * after ConsumirWS has loaded it.
 */
using System;
using System.Xml;
using System.Net;
using System.Web.Services.Protocols;
using System.Security.Cryptography.X509Certificates;
using MDFeLib.Util;

namespace MDFeLib.WebServices
{
    abstract class Servico
    {
        /// <summary>
        /// The generated SOAP client, created by each subclass constructor; ConsumirWS sets its
        /// proxy, URL and client certificate, and Processa casts it back to the concrete type.
        /// </summary>
        protected SoapHttpClientProtocol _ws;

        protected X509Certificate2 _certificado = null;
        /// <summary>
        /// Whitespace is kept as parsed, so OuterXml after signing reproduces the input's layout
        /// instead of reformatting it.
        /// </summary>
        protected XmlDocument _docEnvio = new XmlDocument() { PreserveWhitespace = true };

        private string _xmlEnvio = "";
        private string _xmlRetorno = "";

        protected string _proxyEndereco = "";
        protected string _proxyUsuario = "";
        protected string _proxySenha = "";

        protected abstract string EnderecoHomologacao();

        protected abstract string EnderecoProducao();

        protected abstract void CarregaCertificadoDigital();

        protected abstract void CarregaCabecalhoMsg(string versao);

        protected abstract XmlNode Processa(XmlDocument xmlEnvio);

        protected abstract string ArquivoSCHEMA(string versao);

        /// <summary>
        /// Xml contendo o documento de envio do serviço
        /// </summary>
        public string XmlEnvio
        {
            get
            {
                return _xmlEnvio;
            }
            set
            {
                _xmlEnvio = value;
            }
        }

        /// <summary>
        /// Xml contendo o retorno do documento de envio
        /// </summary>
        public string XmlRetorno
        {
            get
            {
                return _xmlRetorno;
            }
        }

        /// <summary>
        /// Only stores the settings; they take effect when ConsumirWS calls the parameterless
        /// Proxy() overload.
        /// </summary>
        public void Proxy(string endereço, string usuario, string senha)
        {
            this._proxyEndereco = endereço;
            this._proxyUsuario = usuario;
            this._proxySenha = senha;
        }

        /// <summary>
        /// Builds the proxy for the SOAP client: with an address it carries the stored user and
        /// password, and without one it is an empty WebProxy that uses the default credentials.
        /// </summary>
        public WebProxy Proxy()
        {

            WebProxy proxy = null;
            if ( !string.IsNullOrEmpty(_proxyEndereco) )
            {
                // ok, veio endereco para o proxy, 
                //  então retorna obj de proxy com as demais propriedades preenchidas
                proxy = new WebProxy(_proxyEndereco, !string.IsNullOrEmpty(_proxyUsuario) );
                proxy.Credentials = new NetworkCredential(_proxyUsuario, _proxySenha);
            }
            else
            {
                // se não veio endereco para o proxy, deixa obj de proxy com as credenciais padrao 
                proxy = new WebProxy();
                proxy.UseDefaultCredentials = true;
            }
            return proxy;
        }
        protected virtual void AssinaDocEnvio(XmlDocument docEnvio) 
        {
        }

        /// <summary>
        /// The default accepts every document and reports an empty CNPJ/CPF, so subclasses that do
        /// not override it are never blocked by the licence check.
        /// </summary>
        protected virtual bool validaLicenca(out string cnpj_cpf)
        {
          cnpj_cpf = "";
          return true;
        }

        /// <summary>
        /// Looks up the certificate serial stored for this CNPJ and loads that certificate. If
        /// nothing is loaded and the CNPJ is not empty, it searches the store by CNPJ and stores
        /// the serial it finds, so the next call goes straight to the serial lookup. _certificado
        /// is left null when neither lookup succeeds.
        /// </summary>
        protected void CertificadoDoCNPJ(string cnpj)
        {
          string serie = Configuracao.Instance.SerieCertificadoDoCNPJ(cnpj);
          if ( !string.IsNullOrEmpty(serie) )
            _certificado = ManipulaCertificado.RetornaPelaSerie(serie);

          if (_certificado == null && !string.IsNullOrEmpty(cnpj))
          {
              _certificado = ManipulaCertificado.RetornaPeloCNPJ(cnpj);
              if (_certificado != null)
              {
                serie = _certificado.SerialNumber;
                Configuracao.Instance.AdicionaCertificadoDoCNPJ(cnpj, serie);
              }
          }
        }

        protected void CertificadoDoPfx(string infArquivoPfx)
        {
          infArquivoPfx = infArquivoPfx.Trim();
          infArquivoPfx = infArquivoPfx.Replace("ARQUIVO|", "");
          // The expected text is "ARQUIVO|path|password": after the prefix is removed, everything
          // before the first "|" is the path and everything after it is the password, e.g.
          // "ARQUIVO|C:\a.pfx|x" gives path "C:\a.pfx" and password "x".
          int iTamanho = infArquivoPfx.IndexOf("|");

          string caminho = infArquivoPfx.Substring(0, iTamanho);
          string senha = infArquivoPfx.Substring(iTamanho + 1);
          try
          {
            _certificado = ManipulaCertificado.RetornaPeloNomeFisico(caminho, senha);
          }
          catch (System.Security.Cryptography.CryptographicException)
          {
            // A file that cannot be opened, for example because of a wrong password, falls back to
            // the subclass's own certificate lookup instead of failing.
            CarregaCertificadoDigital();
          }
        }

        /// <summary>
        /// Runs the whole request. It returns 1 when it completes and throws on any failure.
        /// naoEnviar stops after validation and the licence check, and soEnvia skips signing so the
        /// XmlEnvio text is validated and sent as given. Afterwards, XmlEnvio holds the signed text
        /// and XmlRetorno holds the response.
        /// </summary>
        public int ConsumirWS(string infArquivoPfx = "", bool naoEnviar = false, bool soEnvia = false)
        {
            _ws.Proxy = Proxy();

            _docEnvio.LoadXml(_xmlEnvio);            
            XmlNamespaceManager manager = null;
            manager = new XmlNamespaceManager(_docEnvio.NameTable);
            manager.AddNamespace("ns", _docEnvio.DocumentElement.NamespaceURI);
            
            // se informado a versao do xml no atributo "versao' do elemento raiz
            string versao = _docEnvio.DocumentElement.GetAttribute("versao");
            // senão, pegar a versão no atributo "versao" do elemento infMDFe
            if ( String.IsNullOrEmpty(versao) )
            {
              XmlNode node = _docEnvio.DocumentElement.SelectSingleNode("ns:infMDFe", manager);
              // The null-conditional chain turns a missing infMDFe or a missing attribute into
              // null, which the check below reports as a missing version.
              versao = node?.Attributes.GetNamedItem("versao")?.Value;
            }
            
            if ( String.IsNullOrEmpty(versao) )
              throw new Exception("Versão do leiaute não encontrada");
            
            // A file argument without ".pfx" in it (any case) is discarded, and the certificate
            // then comes from the subclass lookup.
            if (!string.IsNullOrEmpty(infArquivoPfx))
              if (!infArquivoPfx.ToLower().Contains(".pfx"))
                infArquivoPfx = "";

            if (!string.IsNullOrEmpty(infArquivoPfx))
            {
                CertificadoDoPfx(infArquivoPfx);
            }

            // certificado digital obtido no banco ou no arquivo passado como parâmetro
            if (_certificado == null)
            {
                // Also reached when CertificadoDoPfx already fell back to this hook without
                // success, so the lookup may run twice.
                CarregaCertificadoDigital();
            }

            if (_certificado == null)
              throw new Exception("Certificado Digital não encontrado");

            if (!soEnvia)
            {
              AssinaDocEnvio(_docEnvio);
              // The signed text replaces _xmlEnvio here; it is what gets sent later and what the
              // XmlEnvio property returns afterwards.
              _xmlEnvio = _docEnvio.OuterXml;
            }
            
            // validar o arquivo XML contra o arquivo XSD
            string arqSchema = Configuracao.Instance.DiretorioSchemas + ArquivoSCHEMA(versao);
            ValidacaoSchema validacao = new ValidacaoSchema();
            // The schema is registered under the root's namespace, so the document's namespace
            // must match the schema's target namespace for validation to apply.
            _docEnvio.Schemas.Add(_docEnvio.DocumentElement.NamespaceURI, arqSchema);
            _docEnvio.Validate(new System.Xml.Schema.ValidationEventHandler(validacao.ValidationEventHandler));
            // All schema errors are collected before throwing, each as "line-message" on its own
            // line.
            if (validacao.QuantidadeErros() > 0)            
            {
              string erros = "";
              foreach (ErroValidacaoSchema it in validacao.Lista_Erros())
              {
                erros += String.Format("{0}-{1}\r\n", it.Linha, it.Mensagem);
              }

              throw new Exception(String.Format("Erro ao validar arquivo XML contra SCHEMA: {0}", erros));
            }

            // Called after validation and before the URL is chosen; subclasses that read header
            // data from the document rely on it being loaded at this point.
            CarregaCabecalhoMsg(versao);

            bool ambientelProducao = false;
            XmlNode nodeAmbiente = _docEnvio.SelectSingleNode("//ns:tpAmb", manager);
            if (nodeAmbiente == null)
                throw new Exception("Identificação do ambiente não encontrada");
            // tpAmb "1" selects the production address and enables the licence check, "2" selects
            // the homologation address, and any other value leaves the URL empty.
            if (nodeAmbiente.FirstChild.Value.Equals("1"))
            {
                _ws.Url = EnderecoProducao();
                ambientelProducao = true;
            }
            else if (nodeAmbiente.FirstChild.Value.Equals("2"))
                _ws.Url = EnderecoHomologacao();
            else
                _ws.Url = "";

            if (ambientelProducao)
            {
                string cnpj;
                if (!validaLicenca(out cnpj))
                {
                  // Formats the number for the error message; leading zeros lost by the conversion
                  // come back from the mask, e.g. "01234567890" becomes "012.345.678-90" and
                  // "12345678000190" becomes "12.345.678/0001-90". Other lengths are shown
                  // unformatted.
                  if (cnpj.Length == 11)
                  {
                    cnpj = Convert.ToUInt64(cnpj).ToString(@"000\.000\.000\-00");
                  }
                  else if (cnpj.Length == 14)
                  {
                    cnpj = Convert.ToUInt64(cnpj).ToString(@"00\.000\.000\/0000\-00");
                  }

                  throw new Exception("A licença da MDFeLibrary.dll para o CNPJ/CPF: " + cnpj + " está vencida");
                }
            }

            if ( !naoEnviar )
            {
              // The document is reparsed from the signed _xmlEnvio, so the request carries that
              // text rather than the document instance that went through schema validation.
              _docEnvio.LoadXml(_xmlEnvio);

              // The certificate that signed the document is also the TLS client certificate for
              // the call.
              _ws.ClientCertificates.Add(_certificado);

              XmlNode ret = Processa(_docEnvio);

              // Only a completed call sets XmlRetorno; with naoEnviar it keeps its earlier value.
              _xmlRetorno = ret.OuterXml;
            }
            
            return 1;
        }
    }
}
