namespace MDFeLib.br.gov.sefaz.mdfe.RecepcaoSinc {

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9032.0")]
    [System.Web.Services.WebServiceBindingAttribute(Name="MDFeRecepcaoSincSoap12", Namespace="http://www.portalfiscal.inf.br/mdfe/wsdl/MDFeRecepcaoSinc")]
    public partial class MDFeRecepcaoSinc : System.Web.Services.Protocols.SoapHttpClientProtocol {

        /// <remarks/>
        public MDFeRecepcaoSinc() {
            this.SoapVersion = System.Web.Services.Protocols.SoapProtocolVersion.Soap12;
            this.Url = global::MDFeLib.Properties.Settings.Default.MDFeLibrary_br_gov_sefaz_mdfe_RecepcaoSinc_MDFeRecepcaoSinc;
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.portalfiscal.inf.br/mdfe/wsdl/MDFeRecepcaoSinc/mdfeRecepcao", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        [return: System.Xml.Serialization.XmlElementAttribute("mdfeRecepcaoResult", Namespace="http://www.portalfiscal.inf.br/mdfe/wsdl/MDFeRecepcaoSinc")]
        public System.Xml.XmlNode mdfeRecepcao([System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.portalfiscal.inf.br/mdfe/wsdl/MDFeRecepcaoSinc")] string mdfeDadosMsg) {
            object[] results = this.Invoke("mdfeRecepcao", new object[] {
                        mdfeDadosMsg});
            return ((System.Xml.XmlNode)(results[0]));
        }
    }
}
