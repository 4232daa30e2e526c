/*
 * Writes the whole document as UTF-8 text through OuterXml, gzips it in memory and returns it as
 * Base64; the server's Pedido reverses these steps.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Xml;

namespace MDFeLib.Util
{
    /// <summary>
    /// Body of MDFeRecepcaoSinc: the XML text, gzipped, as Base64.
    /// </summary>
    class compactaDescompactaArquivo
    {
        public static string Compactar(XmlDocument doc)
        {
            byte[] dados = Encoding.UTF8.GetBytes(doc.OuterXml);
            using (MemoryStream saida = new MemoryStream())
            {
                using (GZipStream gzip = new GZipStream(saida, CompressionMode.Compress))
                {
                    gzip.Write(dados, 0, dados.Length);
                }
                // ToArray runs only after the inner using has disposed the GZipStream, which
                // writes the last block and the gzip footer; MemoryStream.ToArray still works once
                // the stream is closed.
                return Convert.ToBase64String(saida.ToArray());
            }
        }
    }
}
