/*
 * Exposes MDFe web service calls and DAMDFe generation to COM clients through one class. Each WS
 * method builds a service object from MDFeLib.WebServices, sets its XmlEnvio to the request XML,
 * calls ConsumirWS with the certificate info, then copies XmlRetorno to the caller and returns
 * ConsumirWS's integer result. Any exception inside those methods becomes a return of 0, with the
 * exception message in retMensagem. GerarDAMFe passes its work to GeraDAMDFe without that
 * wrapping.
 */
using System;
using System.Runtime.InteropServices;
using MDFeLib.Util;
using MDFeLib.WebServices;

namespace MDFeLib.DLL
{
    /// <summary>
    /// With ClassInterfaceType.None, COM clients see only the IMDFeLibrary members. Late-bound
    /// clients create the object by the ProgId "MDFeLibrary".
    /// </summary>
    [Guid("51A8F451-D8B0-4B77-A25E-FC049B7633C3")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("MDFeLibrary")]
    public class MDFeLibrary : IMDFeLibrary
    {      
        public MDFeLibrary()
        {
            // ServicePointManager is process-wide, so this limits every later HTTPS call in the
            // process to TLS 1.2, not just calls made by this object.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
        }

        public int WSStatusServico(int uf, string xmlEnvio, out string xmlRetorno, out string retMensagem, string cnpj, string infArquivoPfx)
        {
            // An out parameter must be assigned on every path, including the catch path, so it is
            // set to "" before the try. A failed call hands the caller an empty string.
            xmlRetorno = "";
            
            try
            {
                // The numeric state code becomes its decimal text, so 35 becomes "35".
                StatusServico statusServico = new StatusServico
                {
                    UF = uf.ToString(),
                    CNPJEmitente = cnpj
                };
                statusServico.XmlEnvio = xmlEnvio;
                // The integer from ConsumirWS is returned to the COM caller unchanged.
                int result = statusServico.ConsumirWS(infArquivoPfx, false, false);
                xmlRetorno = statusServico.XmlRetorno;
                retMensagem = "Consulta ao webservice realizada com sucesso.";
                return result;
            }
            catch (Exception ex)
            {
                // Only the message text reaches the caller; the exception type and stack are
                // dropped. The return value is 0.
                retMensagem = ex.Message;
                return 0;
            }             
        }

        public int WSConsulta(string xmlEnvio, out string xmlRetorno, out string retMensagem, string infArquivoPfx)
        {
            xmlRetorno = "";
            
            try
            {
                Consulta consulta = new Consulta();
                consulta.XmlEnvio = xmlEnvio;
                int result = consulta.ConsumirWS(infArquivoPfx, false, false);
                xmlEnvio = consulta.XmlEnvio;
                xmlRetorno = consulta.XmlRetorno;
                retMensagem = "Consulta ao webservice realizada com sucesso.";
                return result;
            }
            catch (Exception ex)
            {
                retMensagem = ex.Message;
                return 0;
            }
        }

        public int WSRetRecepcao(string cnpjEmitente, string xmlEnvio, out string xmlRetorno, out string retMensagem, string infArquivoPfx)
        {
            xmlRetorno = "";
            
            try
            {
                RetRecepcao retRecepcao = new RetRecepcao
                {
                    CNPJEmitente = cnpjEmitente
                };
                retRecepcao.XmlEnvio = xmlEnvio;
                int result = retRecepcao.ConsumirWS(infArquivoPfx, false, false);
                xmlEnvio = retRecepcao.XmlEnvio;
                xmlRetorno =  retRecepcao.XmlRetorno;
                retMensagem = "Consulta ao webservice realizada com sucesso.";
                return result;
            }
            catch (Exception ex)
            {
                retMensagem = ex.Message;
                return 0;
            }
        }

        /// <summary>
        /// Because xmlEnvio is ref, the caller's string is replaced after ConsumirWS with the
        /// service object's XmlEnvio, so any change made to the request comes back. If an exception
        /// is thrown, the string stays as passed.
        /// </summary>
        public int WSRecepcaoEvento(ref string xmlEnvio, out string xmlRetorno, out string retMensagem, string infArquivoPfx)
        {
            xmlRetorno = "";
            
            try
            {
                RecepcaoEvento recepcaoEvento = new RecepcaoEvento();
                recepcaoEvento.XmlEnvio = xmlEnvio;
                int result = recepcaoEvento.ConsumirWS(infArquivoPfx, false, false);
                xmlEnvio = recepcaoEvento.XmlEnvio;
                xmlRetorno =  recepcaoEvento.XmlRetorno;
                retMensagem = "Consulta ao webservice realizada com sucesso.";
                return result;
            }
            catch (Exception ex)
            {
                retMensagem = ex.Message;
                return 0;
            }
        }

        public int WSRecepcaoSinc(
            ref string xmlEnvio,
            out string xmlRetorno,
            out string retMensagem,
            string infArquivoPfx = "",
            bool naoEnviar = false)
        {
            xmlRetorno = "";
            
            try
            {
                RecepcaoSinc recepcaoSinc = new RecepcaoSinc();
                recepcaoSinc.XmlEnvio = xmlEnvio;
                // This is the only WS method where the caller supplies the second ConsumirWS
                // argument; it receives naoEnviar.
                int result = recepcaoSinc.ConsumirWS(infArquivoPfx, naoEnviar, false);
                xmlEnvio = recepcaoSinc.XmlEnvio;
                xmlRetorno =  recepcaoSinc.XmlRetorno;
                retMensagem = "Consulta ao webservice realizada com sucesso.";
                return result;
            }
            catch (Exception ex)
            {
                retMensagem = ex.Message;
                return 0;
            }
        }

        public int WSEnviaXML(String XMLEnvio, out string xmlRetorno, out string msgRetorno, out string retMensagem, String infArquivoPfx = "")
        {
            xmlRetorno = "";
            msgRetorno = "";

            try
            {
                Recepcao recepcao = new Recepcao();

                // Trim removes surrounding whitespace. A null XMLEnvio throws here, which ends in
                // a return of 0 with the exception message.
                recepcao.XmlEnvio = XMLEnvio.Trim();
                // The third ConsumirWS argument is true only in the two WSEnviaXML methods and
                // false everywhere else.
                int result = recepcao.ConsumirWS(infArquivoPfx, false, true);

                xmlRetorno = recepcao.XmlRetorno;

                retMensagem = "Consulta ao webservice realizada com sucesso.";
                return result;
            }
            catch (Exception ex)
            {
                retMensagem = ex.Message;
                return 0;
            }
        }

        public int WSEnviaXMLSinc(String XMLEnvio, out string xmlRetorno, out string msgRetorno, out string retMensagem, String infArquivoPfx = "")
        {
            xmlRetorno = "";
            msgRetorno = "";

            try
            {
                RecepcaoSinc recepcaoSinc = new RecepcaoSinc();

                recepcaoSinc.XmlEnvio = XMLEnvio.Trim();
                Int32 result = recepcaoSinc.ConsumirWS(infArquivoPfx, false, true);

                xmlRetorno = recepcaoSinc.XmlRetorno;

                retMensagem = "Consulta ao webservice realizada com sucesso.";
                return result;
            }
            catch (Exception ex)
            {
                retMensagem = ex.Message;
                return 0;
            }
        }

        /// <summary>
        /// There is no try/catch here, so exceptions reach the caller. msgResultado is filled by
        /// GeraDAMDFe.
        /// </summary>
        public int GerarDAMFe(String arquivoPathXML, String logo, string parametros, out String msgResultado, bool visualizar)
        {
            GeraDAMDFe Gera_DAMDFe = new GeraDAMDFe();
            return Gera_DAMDFe.GerarDAMFe(arquivoPathXML, logo, parametros, out msgResultado, visualizar);            
        }
    }
}
