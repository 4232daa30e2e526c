using System;
using System.Linq;
using System.Xml;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;

namespace MDFeLib.Util
{
    /// <summary>
    /// Enveloped XML-DSig as the MDF-e layout asks: C14N, RSA-SHA1, SHA1 digest and the certificate
    /// in KeyInfo. Each Signature becomes the last child of the signed element's parent.
    /// </summary>
    class AssinaXML
    {
        public static void AssinaElementos(XmlDocument doc, X509Certificate2 certificado, string elemento, string atributoId)
        {
            foreach (XmlElement elem in doc.GetElementsByTagName(elemento).Cast<XmlElement>().ToList())
            {
                SignedXml signedXml = new SignedXml(doc);
                signedXml.SigningKey = certificado.GetRSAPrivateKey();
                signedXml.SignedInfo.SignatureMethod = SignedXml.XmlDsigRSASHA1Url;

                Reference reference = new Reference("#" + elem.GetAttribute(atributoId));
                reference.DigestMethod = SignedXml.XmlDsigSHA1Url;
                reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
                reference.AddTransform(new XmlDsigC14NTransform());
                signedXml.AddReference(reference);

                KeyInfo keyInfo = new KeyInfo();
                keyInfo.AddClause(new KeyInfoX509Data(certificado));
                signedXml.KeyInfo = keyInfo;

                signedXml.ComputeSignature();
                elem.ParentNode.AppendChild(doc.ImportNode(signedXml.GetXml(), true));
            }
        }
    }
}
