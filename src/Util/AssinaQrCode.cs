using System;
using System.Text;
using System.Xml;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace MDFeLib.Util
{
    /// <summary>
    /// In contingency (tpEmis 2) the QR code gets "&amp;sign=" and the Base64 RSA-SHA1 signature of
    /// the 44-digit key, taken from the infMDFe Id.
    /// </summary>
    class AssinaQrCode
    {
        public static void AssinaChMDFe(XmlDocument doc, X509Certificate2 certificado, string elemento)
        {
            string chMDFe = ((XmlElement)doc.GetElementsByTagName("infMDFe")[0]).GetAttribute("Id").Substring(4);
            byte[] assinatura = certificado.GetRSAPrivateKey().SignData(Encoding.UTF8.GetBytes(chMDFe), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1);

            XmlNode qrCode = doc.GetElementsByTagName(elemento)[0];
            qrCode.InnerText = qrCode.InnerText + "&sign=" + Convert.ToBase64String(assinatura);
        }
    }
}
