namespace MDFeLib.br.com.garlerex.Licenca {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9032.0")]
    public delegate void GetValidadeLicencaCompletedEventHandler(object sender, GetValidadeLicencaCompletedEventArgs e);
}
