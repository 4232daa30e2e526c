using System;
using MDFeLib.DLL;

namespace Exemplo
{
    /// <summary>
    /// Queries the service status (homologação) the way an ERP calls the library.
    /// Usage: Exemplo.exe path-of-the-pfx password
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            string xmlEnvio = "<consStatServMDFe versao=\"3.00\" xmlns=\"http://www.portalfiscal.inf.br/mdfe\">"
                + "<tpAmb>2</tpAmb><xServ>STATUS</xServ></consStatServMDFe>";
            string xmlRetorno, retMensagem;

            IMDFeLibrary biblioteca = new MDFeLibrary();
            int resultado = biblioteca.WSStatusServico(43, xmlEnvio, out xmlRetorno, out retMensagem, "", "ARQUIVO|" + args[0] + "|" + args[1]);

            Console.WriteLine("Retorno: " + resultado);
            Console.WriteLine("Mensagem: " + retMensagem);
            Console.WriteLine("XML: " + xmlRetorno);
        }
    }
}
