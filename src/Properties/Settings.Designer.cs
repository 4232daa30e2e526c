namespace MDFeLib.Properties {
    /// <summary>
    ///Classe de configuração que controla as configurações da aplicação
    /// </summary>
    /// <exclude/>
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.11.0.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
				return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("https://mdfe-hml.sefaz.rs.gov.br/ws/MDFerecepcao/MDFeRecepcao.asmx")]
        public string MDFeLibrary_br_gov_sefaz_mdfe_Recepcao_MDFeRecepcao {
            get {
                return ((string)(this["MDFeLibrary_br_gov_sefaz_mdfe_Recepcao_MDFeRecepcao"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("https://mdfe-hml.sefaz.rs.gov.br/ws/MDFeRetRecepcao/MDFeRetRecepcao.asmx")]
        public string MDFeLibrary_br_gov_sefaz_mdfe_RetRecepcao_MDFeRetRecepcao {
            get {
                return ((string)(this["MDFeLibrary_br_gov_sefaz_mdfe_RetRecepcao_MDFeRetRecepcao"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("https://mdfe-hml.sefaz.rs.gov.br/ws/MDFeRecepcaoEvento/MDFeRecepcaoEvento.asmx")]
        public string MDFeLibrary_br_gov_sefaz_mdfe_RecepcaoEvento_MDFeRecepcaoEvento {
            get {
                return ((string)(this["MDFeLibrary_br_gov_sefaz_mdfe_RecepcaoEvento_MDFeRecepcaoEvento"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("https://mdfe-hml.sefaz.rs.gov.br/ws/MDFeConsulta/MDFeConsulta.asmx")]
        public string MDFeLibrary_br_gov_sefaz_mdfe_Consulta_MDFeConsulta {
            get {
                return ((string)(this["MDFeLibrary_br_gov_sefaz_mdfe_Consulta_MDFeConsulta"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("https://mdfe-hml.sefaz.rs.gov.br/ws/MDFeStatusServico/MDFeStatusServico.asmx")]
        public string MDFeLibrary_br_gov_sefaz_mdfe_StatusServico_MDFeStatusServico {
            get {
                return ((string)(this["MDFeLibrary_br_gov_sefaz_mdfe_StatusServico_MDFeStatusServico"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("http://www.garlerex.com/WS/ControleLicencasWS.wso")]
        public string MDFeLibrary_br_com_garlerex_Licenca_ControleLicencasWS {
            get {
                return ((string)(this["MDFeLibrary_br_com_garlerex_Licenca_ControleLicencasWS"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("https://mdfe.svrs.rs.gov.br/ws/MDFeRecepcaoSinc/MDFeRecepcaoSinc.asmx")]
        public string MDFeLibrary_br_gov_sefaz_mdfe_RecepcaoSinc1_MDFeRecepcaoSinc {
            get {
                return ((string)(this["MDFeLibrary_br_gov_sefaz_mdfe_RecepcaoSinc1_MDFeRecepcaoSinc"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("https://mdfe.svrs.rs.gov.br/ws/MDFeRecepcaoSinc/MDFeRecepcaoSinc.asmx")]
        public string MDFeLibrary_br_gov_sefaz_mdfe_RecepcaoSinc_MDFeRecepcaoSinc {
            get {
                return ((string)(this["MDFeLibrary_br_gov_sefaz_mdfe_RecepcaoSinc_MDFeRecepcaoSinc"]));
            }
        }
    }
}
