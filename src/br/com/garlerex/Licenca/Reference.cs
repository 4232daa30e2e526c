namespace MDFeLib.br.com.garlerex.Licenca {

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9032.0")]
    [System.Web.Services.WebServiceBindingAttribute(Name="ControleLicencasWSSoap", Namespace="http://www.garlerex.com.br/")]
    public partial class ControleLicencasWS : System.Web.Services.Protocols.SoapHttpClientProtocol {

        /// <remarks/>
        public ControleLicencasWS() {
            this.Url = global::MDFeLib.Properties.Settings.Default.MDFeLibrary_br_com_garlerex_Licenca_ControleLicencasWS;
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.garlerex.com.br/GetValidadeLicenca", RequestNamespace="http://www.garlerex.com.br/", ResponseNamespace="http://www.garlerex.com.br/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetValidadeLicenca(int codigo, string cnpj) {
            object[] results = this.Invoke("GetValidadeLicenca", new object[] {
                        codigo,
                        cnpj});
            return ((string)(results[0]));
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9032.0")]
    public delegate void GetValidadeLicencaCompletedEventHandler(object sender, GetValidadeLicencaCompletedEventArgs e);

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9032.0")]
    public partial class GetValidadeLicencaCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

        private object[] results;

        internal GetValidadeLicencaCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
}
