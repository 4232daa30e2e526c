/*
 * Holds a CNPJ string and a validade DateTime as public fields, with no logic.
 */
using System;

namespace MDFeLib.Util
{
    class CNPJLicenca
    {
        public string cnpj;
        public DateTime validade;
    }
}
