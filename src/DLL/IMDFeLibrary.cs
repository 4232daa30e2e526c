/*
 * Declares the COM-callable contract of the MDF-e library: service status, query, receipt, event
 * and synchronous submission calls to the web services, plus DAMDFe generation. Each member
 * returns an int code and hands back the reply XML and messages through out parameters.
 */
using System;
using System.Runtime.InteropServices;
using MDFeLib.br.gov.sefaz.mdfe.Consulta;
using MDFeLib.br.gov.sefaz.mdfe.Recepcao;
using MDFeLib.br.com.garlerex.Licenca;
using System.Web.Services.Protocols;
using MDFeLib.Util;

namespace MDFeLib.DLL
{
    [Guid("6CD43085-ED91-4344-93A2-61C36736BBCA")]
    public interface IMDFeLibrary
    {
        /// <summary>
        /// Late-bound COM clients bind to these DispId numbers, so renumbering a member breaks
        /// existing callers; 5 is not assigned.
        /// </summary>
        [DispId(1)]
        int WSStatusServico(int uf, string xmlEnvio, out string xmlRetorno, out string retMensagem,
                                    string cnpj, string infAqruivoPfx);

        [DispId(2)]
        int WSConsulta(string xmlEnvio, out string xmlRetorno, out string retMensagem, string infAqruivoPfx);

        [DispId(3)]
        int WSRetRecepcao(string cnpjEmitente, string xmlEnvio, out string xmlRetorno, out string retMensagem, string infAqruivoPfx);

        /// <summary>
        /// Because xmlEnvio is passed by ref, the implementation can hand a changed request XML
        /// back to the caller.
        /// </summary>
        [DispId(4)]
        int WSRecepcaoEvento(ref string xmlEnvio, out string xmlRetorno, out string retMensagem, string infAqruivoPfx);

        [DispId(6)]
        int WSRecepcaoSinc(ref string xmlEnvio, out string xmlRetorno, out string retMensagem, string infAqruivoPfx, bool gera);

        [DispId(7)]
        int WSEnviaXML(string XMLEnvio, out string xmlRetorno, out string msgRetorno, out string retMensagem, string infAqruivoPfx = "");

        [DispId(8)]
        int WSEnviaXMLSinc(string XMLEnvio, out string xmlRetorno, out string msgRetorno, out string retMensagem, string infAqruivoPfx = "");

        [DispId(9)]
        int GerarDAMFe(string arquivoPathXML, string logo, string parametros, out string msgResultado, bool visualizar);

    }
}
