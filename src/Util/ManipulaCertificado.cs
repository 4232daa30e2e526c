/*
 * Finds X.509 signing certificates in the Windows personal store. Candidates have a private key,
 * are inside their validity period and carry a Subject Alternative Name mentioning one of two
 * specific OIDs; the public methods pick one through a dialog, by position, by serial number or by
 * CNPJ, or load one from a PFX file instead.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace MDFeLib.Util
{
    class ManipulaCertificado
    {
        /// <summary>
        /// Appends matching certificates from the My store at sloc to lcerts; the store is closed
        /// in finally even if enumeration throws.
        /// </summary>
        private static void CarregaListaCertificados(X509Certificate2Collection lcerts, StoreLocation sloc)
        {
            X509Store store = new X509Store(StoreName.My, sloc);
            store.Open(OpenFlags.ReadOnly);
            try
            {
                X509Certificate2Enumerator e = store.Certificates.GetEnumerator();
                while (e.MoveNext())
                {
                    X509Certificate2 c = e.Current;
                    // Validity is checked against the local clock at call time.
                    if (c.HasPrivateKey && c.NotAfter > DateTime.Now && c.NotBefore < DateTime.Now)
                    {
                        X509ExtensionEnumerator ee = c.Extensions.GetEnumerator();
                        while (ee.MoveNext())
                        {
                            X509Extension ext = ee.Current;
                            string extVal = ext.Format(true).Replace(" ", "");
                            if (ext.Oid.Value.Equals("2.5.29.17") && (extVal.Contains("2.16.76.1.3.3") || extVal.Contains("2.16.76.1.3.1")))
                            {
                                lcerts.Add(c);
                            }
                        }
                    }
                }
            }
            finally
            {
                store.Close();
            }
        }

        /// <summary>
        /// Every caller in this class uses the default, so only the CurrentUser store is searched.
        /// </summary>
        private static X509Certificate2Collection CertificadosValidos(bool localMachine = false)
        {
            X509Certificate2Collection lcert = new X509Certificate2Collection();
            CarregaListaCertificados(lcert, StoreLocation.CurrentUser);
            if (localMachine)
                CarregaListaCertificados(lcert, StoreLocation.LocalMachine);
            return lcert;
        }

        public static X509Certificate2 SelecionaCertificado()
        {
            X509Certificate2Collection certificados = CertificadosValidos();
            // Single-selection dialog; cancelling leaves an empty collection and null is returned.
            certificados = X509Certificate2UI.SelectFromCollection(certificados, "Certificados", "Por favor, selecione o certificado para assinatura da Nota Fiscal Eletrônica.", X509SelectionFlag.SingleSelection);
            if (certificados.Count == 1)
                return certificados[0];
            else
                return null;
        }

        public static X509Certificate2 PrimeiroCertificadoValido()
        {
            X509Certificate2Collection certificados = CertificadosValidos();
            // Takes the first candidate in store enumeration order; null when there is none.
            if (certificados.Count > 0)
                return certificados[0];
            else
                return null;
        }

        /// <summary>
        /// A null or empty serial throws; otherwise the search is an exact, case-sensitive
        /// comparison with SerialNumber, returning null when nothing matches.
        /// </summary>
        public static X509Certificate2 RetornaPelaSerie(string serie)
        {
            if (string.IsNullOrEmpty(serie))
                throw new ArgumentNullException(string.Format("Série do Certificado inválida: {0}", serie));
            X509Certificate2Collection certificados = CertificadosValidos();
            X509Certificate2Enumerator e = certificados.GetEnumerator();
            while (e.MoveNext())
            {
                X509Certificate2 cert = e.Current;
                if (cert.SerialNumber.Equals(serie))
                    return cert;
            }
            return null;
        }

        public static X509Certificate2 RetornaPeloCNPJ(string cnpj)
        {
            if (string.IsNullOrEmpty(cnpj))
                throw new ArgumentNullException(string.Format("CNPJ/CPF informado é inválido: {0}", cnpj));
            //...2.16.76.1.3.3=030000000000000002{VALOR DO CNPJ(14)}...

            string codHex = "";
            string codHexRaiz = "";
            // Each character becomes its code in lowercase hex without padding: for "12", '1'
            // (0x31) and '2' (0x32) give codHex "3132"; codHexRaiz keeps the first 16 hex digits,
            // which are the first 8 characters of an ASCII CNPJ.
            foreach (char c in cnpj.ToCharArray())
            {
                codHex += ((int)c).ToString("x");
                if (codHexRaiz.Length < 16)
                    codHexRaiz += ((int)c).ToString("x");
            }
            X509Certificate2 certRetorno = null;

            X509Certificate2Collection certificados = CertificadosValidos();
            X509Certificate2Enumerator e = certificados.GetEnumerator();
            while (e.MoveNext())
            {
                X509Certificate2 cert = e.Current;
                X509ExtensionEnumerator ee = cert.Extensions.GetEnumerator();
                while (ee.MoveNext())
                {
                    X509Extension ext = ee.Current;
                    if (ext.Oid.Value.Equals("2.5.29.17"))
                    {
                        string[] linhas = ext.Format(true).Replace(" ", "").Split('\r');
                        foreach (string linha in linhas)
                        {
                            if (linha.Contains("2.16.76.1.3.3=") || linha.Contains("2.16.76.1.3.1="))
                            {
                                // A full match returns at once; a root-only match is remembered
                                // and returned after every certificate is scanned, with the last
                                // such certificate winning.
                                if (linha.Contains(codHex))
                                {
                                    return cert;
                                }
                                if (linha.Contains(codHexRaiz))
                                {
                                    certRetorno = cert;
                                }
                            }
                        }
                    }
                }
            }
            return certRetorno;
        }

        /// <summary>
        /// Loads the certificate from a password-protected PFX file, so none of the store filters
        /// (private key, dates, OIDs) apply.
        /// </summary>
        public static X509Certificate2 RetornaPeloNomeFisico(string arquivo, string senha)
        {
            return new X509Certificate2(arquivo, senha);
        }

    }
}
