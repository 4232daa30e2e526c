/*
 * Holds the process-wide settings: SEFAZ RS web service addresses for homologation and production,
 * license validity per CNPJ and certificate serial per CNPJ. The single instance starts from
 * built-in addresses, then either writes them to MDFeLib.cfg beside the assembly or overrides them
 * from that file, and finally loads licenses and certificates from the current user's registry.
 * ValidaCNPJ answers from that cache and, when it does not cover the date, asks the license web
 * service and persists a positive answer. Certificate serials given to AdicionaCertificadoDoCNPJ
 * are kept in memory and written to the registry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using Microsoft.Win32;

namespace MDFeLib.Util
{
    class Configuracao
    {
        /// <summary>
        /// Appended to every CNPJ and value before Base64 encoding in the registry; on read, an
        /// entry counts only if its name and value both contain it, so changing it makes existing
        /// entries unreadable.
        /// </summary>
        private const string hashRegistroWindows = "Ad2b@";
        /// <summary>
        /// Built lazily by Instance; construction reads or writes the configuration file and reads
        /// the registry.
        /// </summary>
        static private Configuracao _instance = null;
        /// <summary>
        /// May hold several entries for one CNPJ, since ValidaCNPJ appends without removing;
        /// ValidadeCNPJ returns the first one.
        /// </summary>
        private List<CNPJLicenca> _licencas = null;
        /// <summary>
        /// Kept at one entry per CNPJ when filled through AdicionaCertificadoDoCNPJ.
        /// </summary>
        private List<CNPJCertificado> _certificados = null;
        private EnderecosServicos _endHomologacao = null;
        private EnderecosServicos _endProducao = null;
        /// <summary>
        /// The loaded or newly built MDFeLib.cfg document; the XML helpers create and query nodes
        /// through it, so it must be set before they run.
        /// </summary>
        private XmlDocument _docXML = null;
        /// <summary>
        /// Namespace of every element written to the file.
        /// </summary>
        private const string C_Namespace = "http://www.garlerex.com.br/";

        /// <summary>
        /// The built-in addresses must be assigned before CarregaConfiguracao runs, because a new
        /// file is written from them and a loaded file replaces only the elements it contains.
        /// </summary>
        private Configuracao()
        {
            _licencas = new List<CNPJLicenca>();
            _certificados = new List<CNPJCertificado>();

            //Carrega endereços dos webservices da SEFAZ RS (Homologação)
            _endHomologacao = new EnderecosServicos()
            {
                recepcao = @"https://mdfe-homologacao.svrs.rs.gov.br/ws/MDFeRecepcao/MDFeRecepcao.asmx",
                retRecepcao = @"https://mdfe-homologacao.svrs.rs.gov.br/ws/MDFeRetRecepcao/MDFeRetRecepcao.asmx",
                recepcaoEvento = @"https://mdfe-homologacao.svrs.rs.gov.br/ws/MDFeRecepcaoEvento/MDFeRecepcaoEvento.asmx",
                consulta = @"https://mdfe-homologacao.svrs.rs.gov.br/ws/MDFeConsulta/MDFeConsulta.asmx",
                statusServico = @"https://mdfe-homologacao.svrs.rs.gov.br/ws/MDFeStatusServico/MDFeStatusServico.asmx",
                recepcaoSinc = @"https://mdfe-homologacao.svrs.rs.gov.br/ws/MDFeRecepcaoSinc/MDFeRecepcaoSinc.asmx"
            };
            //Carrega endereços dos webservices da SEFAZ RS (Produção)
            _endProducao = new EnderecosServicos()
            {
                recepcao = @"https://mdfe.svrs.rs.gov.br/ws/MDFeRecepcao/MDFeRecepcao.asmx",
                retRecepcao = @"https://mdfe.svrs.rs.gov.br/ws/MDFeRetRecepcao/MDFeRetRecepcao.asmx",
                recepcaoEvento = @"https://mdfe.svrs.rs.gov.br/ws/MDFeRecepcaoEvento/MDFeRecepcaoEvento.asmx",
                consulta = @"https://mdfe.svrs.rs.gov.br/ws/MDFeConsulta/MDFeConsulta.asmx",
                statusServico = @"https://mdfe.svrs.rs.gov.br/ws/MDFeStatusServico/MDFeStatusServico.asmx",
                recepcaoSinc = @"https://mdfe.svrs.rs.gov.br/ws/MDFeRecepcaoSinc/MDFeRecepcaoSinc.asmx"
            };

            CarregaConfiguracao();
        }

        static public Configuracao Instance
        {
            get
            {
                // The first access builds the instance; later accesses reuse it, so the file and
                // the registry are read once by this path.
                if (_instance == null)
                {
                    _instance = new Configuracao();
                }
                return _instance;
            }
        }

        public string Diretorio
        {
            get
            {
                // Based on the executing assembly's location, so the folder follows where the DLL
                // is loaded from, not the working directory.
                FileInfo fi = new FileInfo(Assembly.GetExecutingAssembly().Location);
                string retorno = fi.DirectoryName + @"\MDFeLibrary\";
                // Created on every access if absent, so callers of NomeArquivo and the other path
                // properties can rely on the folder existing.
                if (!Directory.Exists(retorno)) Directory.CreateDirectory(retorno);
                return retorno;
            }
        }

        public string NomeArquivo
        {
            get { return Diretorio + "MDFeLib.cfg"; }
        }

        public string DiretorioSchemas
        {
            get { return Diretorio + @"Schemas\"; }
        }

        public string ArquivoCertificadoDigital
        {
            get { return Diretorio + "MDFeLibrary.pfx"; }
        }

        private void CarregaConfiguracao()
        {
            _docXML = new XmlDocument();
            // With no file, the built-in addresses are saved as the file's contents; with a file,
            // its values replace the built-in ones.
            if (!File.Exists(NomeArquivo))
            {
                XmlElement elemRaiz = _docXML.CreateElement("MDFeConfig", C_Namespace);
                elemRaiz.AppendChild(CriaXmlEnderecos());
                _docXML.AppendChild(elemRaiz);
                _docXML.Save(NomeArquivo);
            }
            else
            {
                _docXML.Load(NomeArquivo);
                CarregaEnderecos();
            }
            // Runs in both branches, after the addresses are settled.
            LerRegistroWindows();
        }

        private DateTime RecuperaValidadeCNPJ(string cnpj)
        {
            br.com.garlerex.Licenca.ControleLicencasWS ws = new br.com.garlerex.Licenca.ControleLicencasWS();
            // The service is called with a fixed code and the CNPJ; a null or empty reply means no
            // license and yields DateTime.MinValue.
            string vlrRetorno = ws.GetValidadeLicenca(14, cnpj);
            if (string.IsNullOrEmpty(vlrRetorno)) return DateTime.MinValue;
            // The reply is read by position: year from characters 0–3, month from 5–6 and day from
            // 8–9, so text shaped like yyyy-MM-dd parses, the separators at 4 and 7 are not
            // checked, and shorter text throws.
            return new DateTime(Convert.ToInt32(vlrRetorno.Substring(0, 4)), Convert.ToInt32(vlrRetorno.Substring(5, 2)), Convert.ToInt32(vlrRetorno.Substring(8, 2)));
        }

        /// <summary>
        /// Exact, case-sensitive match on the CNPJ text; DateTime.MinValue when no entry exists.
        /// </summary>
        public DateTime ValidadeCNPJ(string cnpj)
        {
            foreach (CNPJLicenca l in _licencas)
            {
                if (l.cnpj.Equals(cnpj))
                    return l.validade;
            }
            return DateTime.MinValue;
        }

        /// <summary>
        /// Returns true when dtRef is on or before the CNPJ's validity, using the cached value
        /// while it covers dtRef and the web service otherwise.
        /// </summary>
        public bool ValidaCNPJ(string cnpj, DateTime dtRef)
        {
            DateTime dtVal = ValidadeCNPJ(cnpj);
            // DateTime.MinValue here means no cached license.
            if (dtVal == DateTime.MinValue || dtRef > dtVal)
            {
                dtVal = RecuperaValidadeCNPJ(cnpj);
                // Only a reply covering dtRef is cached; otherwise dtVal keeps the service date or
                // DateTime.MinValue and the final comparison returns false.
                if (dtVal != DateTime.MinValue && dtRef <= dtVal)
                {
                    // The cached validity is capped at three months after dtRef: if the service
                    // reports a validity one year after dtRef, the date stored and compared is
                    // dtRef plus three months, so the service is asked again once that passes.
                    if (dtRef.AddMonths(3) < dtVal)
                    {
                        dtVal = dtRef.AddMonths(3);
                    }
                    CNPJLicenca l = new CNPJLicenca() {cnpj = cnpj, validade = dtVal };
                    _licencas.Add(l);
                    AddLicencaNoRegWindows(l);
                }
            }
            // After a capped refresh this is still true, because the cap is never earlier than
            // dtRef.
            return (dtRef <= dtVal);
        }

        /// <summary>
        /// Each value under the library's MDFeLibrary key is decoded from Base64 with the system
        /// default encoding and has the marker stripped; subkey Licenca fills _licencas,
        /// Certificado fills _certificados, and other subkeys are read and ignored.
        /// </summary>
        public void LerRegistroWindows()
        {
            RegistryKey regKey = Registry.CurrentUser;
            try
            {
                regKey = regKey.OpenSubKey("Software");
                // Each level opens read-only and only if the previous one exists, so a missing
                // path leaves nothing to load.
                if (regKey != null) regKey = regKey.OpenSubKey("Garlerex");
                if (regKey != null) regKey = regKey.OpenSubKey("MDFeLibrary");
            }
            catch (Exception)
            {
                throw new Exception("Erro lendo as chaves do registro do Windows!");
            }
            if (regKey != null)
            {
                foreach (string sk in regKey.GetSubKeyNames())
                {
                    using (RegistryKey skey = regKey.OpenSubKey(sk))
                    {
                        try
                        {
                            foreach (string s in skey.GetValueNames())
                            {
                                string cnpj;
                                string vlr;
                                bool rs;
                                try
                                {
                                    cnpj = Encoding.Default.GetString(Convert.FromBase64String(s));
                                    // rs carries the marker check from the name through to the
                                    // value.
                                    rs = cnpj.Contains(hashRegistroWindows);
                                    if (rs)
                                    {
                                        cnpj = cnpj.Replace(hashRegistroWindows, "");
                                    }
                                    vlr = Encoding.Default.GetString(Convert.FromBase64String(skey.GetValue(s).ToString()));
                                    if (rs)
                                    {
                                        rs = vlr.Contains(hashRegistroWindows);
                                    }
                                    if (rs)
                                    {
                                        vlr = vlr.Replace(hashRegistroWindows, "");
                                    }
                                }
                                catch (Exception)
                                {
                                    // A malformed Base64 name or value aborts the whole load, not
                                    // only that entry.
                                    throw new Exception("Erro lendo os campos do registro da MDFeLibrary!");
                                }
                                if (rs)
                                {
                                    if (sk == "Licenca")
                                    {
                                        // Parsed with the current culture, matching the
                                        // DateTime.ToString used by AddLicencaNoRegWindows.
                                        _licencas.Add(new CNPJLicenca() { cnpj=cnpj, validade = Convert.ToDateTime(vlr)});

                                    }
                                    else if (sk == "Certificado")
                                    {
                                        _certificados.Add(new CNPJCertificado() { cnpj = cnpj, certificado = vlr });
                                    }
                                }
                            }
                        }
                        finally { if (skey != null) skey.Dispose(); }
                    }
                }
                regKey.Close();
            }
        }
        /// <summary>
        /// Writes the pair under the Certificado subkey in the Base64-plus-marker form
        /// LerRegistroWindows decodes; the encoded CNPJ is the value name, so a second write for
        /// the same CNPJ replaces the first.
        /// </summary>
        public void AddCertCNPJNoRegWindows(CNPJCertificado cnpjCert)
        {
            string cnpj = Convert.ToBase64String(Encoding.Default.GetBytes(cnpjCert.cnpj + hashRegistroWindows));
            string cert = Convert.ToBase64String(Encoding.Default.GetBytes(cnpjCert.certificado + hashRegistroWindows));
            RegistryKey regKey = Registry.CurrentUser;
            try
            {
                // Software is opened writable so the subkeys below can be created; CreateSubKey
                // opens them when they already exist.
                regKey = regKey.OpenSubKey("Software", true);
                regKey = regKey.CreateSubKey("Garlerex");
                regKey = regKey.CreateSubKey("MDFeLibrary");
                regKey = regKey.CreateSubKey("Certificado");
                regKey.SetValue(cnpj, cert);
            }
            catch (Exception)
            {
                throw new Exception("Erro ao tentar criar as chave do certificado digital no registro do Windows!");
            }
            regKey.Close();
        }
        /// <summary>
        /// Same scheme as the certificate writer, under Licenca; the validity is written with
        /// DateTime.ToString in the current culture.
        /// </summary>
        public void AddLicencaNoRegWindows(CNPJLicenca cnpjLic)
        {
            string cnpj = Convert.ToBase64String(Encoding.Default.GetBytes(cnpjLic.cnpj + hashRegistroWindows));
            string validade = Convert.ToBase64String(Encoding.Default.GetBytes(cnpjLic.validade.ToString() + hashRegistroWindows));
            RegistryKey regKey = Registry.CurrentUser;
            try
            {
                regKey = regKey.OpenSubKey("Software", true);
                regKey = regKey.CreateSubKey("Garlerex");
                regKey = regKey.CreateSubKey("MDFeLibrary");
                regKey = regKey.CreateSubKey("Licenca");
                regKey.SetValue(cnpj, validade);
            }
            catch (Exception)
            {
                throw new Exception("Erro ao tentar criar as chave da licença da MDFeLibrary no registro do Windows!");
            }
            regKey.Close();
        }

        /// <summary>
        /// Exact match on the CNPJ text; returns an empty string when no serial is held.
        /// </summary>
        public string SerieCertificadoDoCNPJ(string cnpj)
        {
            foreach (CNPJCertificado cp in _certificados)
            {
                if (cp.cnpj.Equals(cnpj))
                    return cp.certificado;
            }
            return string.Empty;
        }

        /// <summary>
        /// Replaces any serial already held for the CNPJ in memory, then persists the new pair to
        /// the registry.
        /// </summary>
        public void AdicionaCertificadoDoCNPJ(string cnpj, string serie)
        {
            foreach (CNPJCertificado cp in _certificados)
            {
                if (cp.cnpj.Equals(cnpj))
                {
                    _certificados.Remove(cp);
                    // Leaving the loop right after Remove is required, because continuing a
                    // foreach over a list changed inside it throws InvalidOperationException.
                    break;
                }
            }
            CNPJCertificado certificado = new CNPJCertificado();
            certificado.cnpj = cnpj;
            certificado.certificado = serie;
            _certificados.Add(certificado);
            AddCertCNPJNoRegWindows(certificado);
        }

        /// <summary>
        /// Builds one address group with one child per service; each child's name must match the
        /// name CarregaEnderecosGrupo looks up.
        /// </summary>
        private XmlElement CriaGrupoEnderecos(EnderecosServicos enderecos, string nomeGrupo)
        {
            XmlText txtValue;
            XmlElement elem;

            XmlElement elemGrupo = _docXML.CreateElement(nomeGrupo, C_Namespace);

            txtValue = _docXML.CreateTextNode(enderecos.recepcao);
            elem = _docXML.CreateElement("recepcao", C_Namespace);
            elem.AppendChild(txtValue);
            elemGrupo.AppendChild(elem);

            txtValue = _docXML.CreateTextNode(enderecos.retRecepcao);
            elem = _docXML.CreateElement("retRecepcao", C_Namespace);
            elem.AppendChild(txtValue);
            elemGrupo.AppendChild(elem);

            txtValue = _docXML.CreateTextNode(enderecos.recepcaoEvento);
            elem = _docXML.CreateElement("recepcaoEvento", C_Namespace);
            elem.AppendChild(txtValue);
            elemGrupo.AppendChild(elem);

            txtValue = _docXML.CreateTextNode(enderecos.consulta);
            elem = _docXML.CreateElement("consulta", C_Namespace);
            elem.AppendChild(txtValue);
            elemGrupo.AppendChild(elem);

            txtValue = _docXML.CreateTextNode(enderecos.statusServico);
            elem = _docXML.CreateElement("statusServico", C_Namespace);
            elem.AppendChild(txtValue);
            elemGrupo.AppendChild(elem);

            txtValue = _docXML.CreateTextNode(enderecos.recepcaoSinc);
            elem = _docXML.CreateElement("recepcaoSinc", C_Namespace);
            elem.AppendChild(txtValue);
            elemGrupo.AppendChild(elem);

            return elemGrupo;
        }

        private XmlElement CriaXmlEnderecos()
        {
            XmlElement elemEnderecos = _docXML.CreateElement("enderecos", C_Namespace);

            //Atributo com data da última atualização dos endereços dos serviços
            XmlAttribute attribute = _docXML.CreateAttribute("dtAtualizacao");
            // Records the write day in dd/MM/yyyy form.
            attribute.Value = DateTime.Now.ToString("dd/MM/yyyy");
            elemEnderecos.Attributes.Append(attribute);

            //Grupo de endereços em Homologação
            elemEnderecos.AppendChild(CriaGrupoEnderecos(_endHomologacao, "homologacao"));
            //Grupo de endereços em Produção
            elemEnderecos.AppendChild(CriaGrupoEnderecos(_endProducao, "producao"));

            return elemEnderecos;
        }

        /// <summary>
        /// Overwrites only fields whose element exists in the group, so a file lacking an element
        /// keeps the built-in address; an element that exists must have a text child, because
        /// FirstChild is read without a check.
        /// </summary>
        private void CarregaEnderecosGrupo(XmlNode elemEnd, EnderecosServicos enderecos, string nomeGrupo)
        {
            XmlNode nodeSef;
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(_docXML.NameTable);
            // XPath needs a prefix for namespaced elements; binding ns to the root element's
            // namespace means the file's own namespace decides what matches.
            nsmgr.AddNamespace("ns", _docXML.DocumentElement.NamespaceURI);
            XmlNode nodeGrupo = elemEnd.SelectSingleNode(string.Format("ns:{0}", nomeGrupo), nsmgr);
            if (nodeGrupo != null)
            {
                nodeSef = nodeGrupo.SelectSingleNode("ns:recepcao", nsmgr);
                if (nodeSef != null) enderecos.recepcao = nodeSef.FirstChild.Value;
                nodeSef = nodeGrupo.SelectSingleNode("ns:retRecepcao", nsmgr);
                if (nodeSef != null) enderecos.retRecepcao = nodeSef.FirstChild.Value;
                nodeSef = nodeGrupo.SelectSingleNode("ns:recepcaoEvento", nsmgr);
                if (nodeSef != null) enderecos.recepcaoEvento = nodeSef.FirstChild.Value;
                nodeSef = nodeGrupo.SelectSingleNode("ns:consulta", nsmgr);
                if (nodeSef != null) enderecos.consulta = nodeSef.FirstChild.Value;
                nodeSef = nodeGrupo.SelectSingleNode("ns:statusServico", nsmgr);
                if (nodeSef != null) enderecos.statusServico = nodeSef.FirstChild.Value;
                nodeSef = nodeGrupo.SelectSingleNode("ns:recepcaoSinc", nsmgr);
                if (nodeSef != null) enderecos.recepcaoSinc = nodeSef.FirstChild.Value;
            }
        }

        /// <summary>
        /// A file without an enderecos element leaves every built-in address in place.
        /// </summary>
        private void CarregaEnderecos()
        {
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(_docXML.NameTable);
            nsmgr.AddNamespace("ns", _docXML.DocumentElement.NamespaceURI);
            XmlNode node = _docXML.DocumentElement.SelectSingleNode("ns:enderecos", nsmgr);
            if (node != null)
            {
                CarregaEnderecosGrupo(node, _endHomologacao, "homologacao");
                CarregaEnderecosGrupo(node, _endProducao, "producao");
            }

        }

        #region Propriedades de endereços dos webservices da SEFAZ RS

        /// <summary>
        /// Each accessor returns the address currently held: the file's value when present,
        /// otherwise the built-in one.
        /// </summary>
        public string endHomRecepcao
        {
            get { return _endHomologacao.recepcao; }
        }

        public string endProdRecepcao
        {
            get { return _endProducao.recepcao; }
        }

        public string endHomRetRecepcao
        {
            get { return _endHomologacao.retRecepcao; }
        }

        public string endProdRetRecepcao
        {
            get { return _endProducao.retRecepcao; }
        }

        public string endHomRecepcaoEvento
        {
            get { return _endHomologacao.recepcaoEvento; }
        }

        public string endProdRecepcaoEvento
        {
            get { return _endProducao.recepcaoEvento; }
        }

        public string endHomConsulta
        {
            get { return _endHomologacao.consulta; }
        }

        public string endProdConsulta
        {
            get { return _endProducao.consulta; }
        }

        public string endHomStatusServico
        {
            get { return _endHomologacao.statusServico; }
        }

        public string endProdStatusServico
        {
            get { return _endProducao.statusServico; }
        }

        public string endHomRecepcaoSinc
        {
            get { return _endHomologacao.recepcaoSinc; }
        }

        public string endProdRecepcaoSinc
        {
            get { return _endProducao.recepcaoSinc; }
        }

        #endregion

    }
}
