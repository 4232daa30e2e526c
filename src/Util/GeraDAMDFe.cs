/*
 * Produces the DAMDFe PDF from an authorized MDF-e XML file by checking the inputs, adding a
 * default footer to the parameter string and passing the XML text to MDFe_Util.Util.geraPdfDAMDFE,
 * whose return value and message become the result.
 */
using System;
using System.IO;
using MDFe_Util;

namespace MDFeLib.Util
{
    class GeraDAMDFe
    {
        /// <summary>
        /// Gera o documento auxiliar (DAMDF-e) a partir do arquivo XML do MDF-e
        /// </summary>
        /// <param name="arquivoPathXML">Path completo do arquivo XML do MDF-e autorizado para uso</param>
        /// <param name="logo">Path do arquivo da logomarca para ser impressa no DAMDF-e</param>
        /// <param name="parametros">String de parâmetros</param>
        /// <param name="msgResultado">Mensagem de erro ou de resultado da geração</param>
        /// <param name="visualizar">Enviar o documento para a impressora ou somente visualizar</param>
        public int GerarDAMFe(string arquivoPathXML, string logo, string parametros, out string msgResultado, bool visualizar)
        {
            msgResultado = "";
            // The visualizar flag travels to the generator as the text S or N.
            string Visual = "N";
            if (visualizar) Visual = "S";

            // ValidarGerarDAMFe returns true when a check fails; the method then returns 0, with
            // msgResultado holding the reason.
            if (ValidarGerarDAMFe(ref msgResultado, arquivoPathXML, logo))
            {
                return 0;
            }

            // A default [RODAPE=...] entry carrying the current year is appended only when the
            // parameters contain no [RODAPE tag.
            if (!parametros.Contains("[RODAPE")) parametros += "[RODAPE=DAMDFe gerado usando a MDFeLibrary - " +
                "Garlerex Gestao da Informacao - www.garlerex.com.br - (C) " + DateTime.Now.Year.ToString() + "- Todos os direitos reservados.]";

            //Gera o DAMDFE com os dados passados.
            string MDFeXML = File.ReadAllText(arquivoPathXML);
            MDFe_Util.Util util = new MDFe_Util.Util();
            // The generator sets msgResultado again, replacing the empty value from the start.
            return util.geraPdfDAMDFE(MDFeXML, logo, Visual, parametros, out msgResultado);
        }

        /// <summary>
        /// Returns true on failure: an empty or missing XML path, or a logo that is neither blank,
        /// nor the literal [SEM DADOS EMITENTE], nor an existing file.
        /// </summary>
        private bool ValidarGerarDAMFe(ref string msgResultado, string arquivoPathXML, string logo)
        {
            if (string.IsNullOrEmpty(arquivoPathXML) || !File.Exists(arquivoPathXML))
            {
                msgResultado = "GerarDAMFe: Arquivo " + arquivoPathXML + " não localizado!";
                return true;
            }

            if (!string.IsNullOrWhiteSpace(logo))
            {
                if (logo != "[SEM DADOS EMITENTE]" && !File.Exists(logo))
                {
                    msgResultado = "GerarDAMFe: parâmetro sLogo não é válido ou o arquivo não existe (" + logo + ").";
                    return true;
                }
            }

            return false;
        }
    }
}
