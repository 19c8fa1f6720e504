/*
 * Each overload signs in place and hands back the same document. The string overload parses the
 * XML and returns the result as text. The document overload checks the certificate, finds every
 * parent element, and locates the child to be signed under each one. It then drops any earlier
 * Signature on that parent and appends a new one built over the child's Id. A failure on a later
 * parent leaves the parents before it already signed.
 */
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;

namespace TaxOne.Sefaz
{
    public interface IAssinador
    {
        /// <summary>
        /// Returns the signed XML as a string.
        /// </summary>
        string Assinar(X509Certificate2 certificado, string xml, string elemento, string elementoAssinado);
        /// <summary>
        /// Changes documento itself and returns that same instance.
        /// </summary>
        XmlDocument Assinar(X509Certificate2 certificado, XmlDocument documento, string elemento, string elementoAssinado);
    }

    // Assinatura XML como os leiautes da SEFAZ exigem: envelopada, C14N, RSA-SHA1, uma Reference ao Id do
    // elemento assinado (infNFe, infEvento, infInut, ...), o certificado em KeyInfo/X509Data; a Signature é
    // o último filho do seu elemento pai (NFe, evento, inutNFe, ...).
    public class Assinador : IAssinador
    {
        public string Assinar(X509Certificate2 certificado, string xml, string elemento, string elementoAssinado)
        {
            // Whitespace-only text nodes are dropped on load, so both the digest and the returned
            // string use the compact form.
            var documento = new XmlDocument { PreserveWhitespace = false };
            documento.LoadXml(xml);
            return Assinar(certificado, documento, elemento, elementoAssinado).OuterXml;
        }

        public XmlDocument Assinar(X509Certificate2 certificado, XmlDocument documento, string elemento, string elementoAssinado)
        {
            if (certificado == null)
                throw new ArgumentNullException(nameof(certificado), "Certificado digital não informado para a assinatura do XML.");
            if (!certificado.HasPrivateKey)
                throw new InvalidOperationException("O certificado [" + certificado.Subject + "] não possui a chave privada.");

            // GetElementsByTagName matches the qualified name. The list is copied first, so the
            // loop's changes to the document cannot affect the iteration.
            var pais = documento.GetElementsByTagName(elemento).Cast<XmlElement>().ToList();
            // Both this check and the certificate checks throw before anything in the document has
            // been changed.
            if (pais.Count == 0)
                throw new InvalidOperationException("Elemento [" + elemento + "] não encontrado no XML para assinatura.");

            foreach (var pai in pais)
            {
                // A direct child is tried first, by local name, and after that the first
                // descendant with that tag name anywhere below the parent.
                var alvo = pai.ChildNodes.OfType<XmlElement>().FirstOrDefault(c => c.LocalName == elementoAssinado)
                    ?? pai.GetElementsByTagName(elementoAssinado).OfType<XmlElement>().FirstOrDefault();
                if (alvo == null)
                    throw new InvalidOperationException("Elemento [" + elementoAssinado + "] não encontrado em [" + elemento + "].");

                // GetAttribute gives an empty string when there is no Id, and the Reference URI
                // then becomes "", which in XMLDSig refers to the whole document.
                var id = alvo.GetAttribute("Id");
                // Only direct Signature children are removed, so re-signing leaves one signature
                // per parent. The list is copied before the removals.
                foreach (var antiga in pai.ChildNodes.OfType<XmlElement>().Where(c => c.LocalName == "Signature").ToList())
                {
                    pai.RemoveChild(antiga);
                }

                var assinatura = new SignedXml(documento) { SigningKey = certificado.GetRSAPrivateKey() };
                assinatura.SignedInfo.CanonicalizationMethod = SignedXml.XmlDsigC14NTransformUrl;
                assinatura.SignedInfo.SignatureMethod = SignedXml.XmlDsigRSASHA1Url;

                // For example, Id "NFe123" becomes the URI "#NFe123", which SignedXml resolves
                // inside documento.
                var referencia = new Reference(string.IsNullOrEmpty(id) ? "" : "#" + id) { DigestMethod = SignedXml.XmlDsigSHA1Url };
                // The enveloped transform runs first and C14N second, so the signature being
                // created is left out of the canonicalized digest input.
                referencia.AddTransform(new XmlDsigEnvelopedSignatureTransform());
                referencia.AddTransform(new XmlDsigC14NTransform());
                assinatura.AddReference(referencia);

                var keyInfo = new KeyInfo();
                keyInfo.AddClause(new KeyInfoX509Data(certificado));
                assinatura.KeyInfo = keyInfo;

                assinatura.ComputeSignature();
                // GetXml is only valid after ComputeSignature. Its element is imported because it
                // belongs to another document, and AppendChild places it as the parent's last
                // child.
                pai.AppendChild(documento.ImportNode(assinatura.GetXml(), true));
            }

            return documento;
        }
    }
}
