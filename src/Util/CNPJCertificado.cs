/*
 * Holds a CNPJ string and a certificate string as public fields, with no logic.
 */
namespace MDFeLib.Util
{
    class CNPJCertificado
    {
        public string cnpj;
        public string certificado;
    }
}
