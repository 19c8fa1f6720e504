/*
 * Adds an enveloped XML digital signature to each element named tagAtributoId that is a direct
 * child of a tagAssinatura element, using the certificate's private key, and returns the whole
 * document as a string. The Signature element is appended as the last child of the tagAssinatura
 * element. Children whose next sibling is already a Signature are left alone. Any failure,
 * including a missing tag, is rethrown as a new exception carrying a message about reinserting the
 * certificate and the PIN, followed by the original exception text.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using System.Xml.Serialization;

namespace InvoiceOne.DI.Importers.NfseWeb.ApiInvent
{
    public class Assinador
    {
        internal string Assinar(X509Certificate2 certificado, string xmlFile, string tagAssinatura, string tagAtributoId)
        {
            try
            {
                // Cria o documento a ser assinado                
                var xmlDocument = new XmlDocument
                {
                    PreserveWhitespace = false
                };

                xmlDocument.LoadXml(xmlFile);

                // Both tag names must occur at least once in the document. These checks throw
                // inside the try, so their messages reach the caller wrapped.
                if (xmlDocument.GetElementsByTagName(tagAssinatura).Count == 0)
                {
                    throw new Exception("A tag de assinatura " + tagAssinatura.Trim() + " não existe no XML. (Código do Erro: 5)");
                }

                if (xmlDocument.GetElementsByTagName(tagAtributoId).Count == 0)
                {
                    throw new Exception("A tag de assinatura " + tagAtributoId.Trim() + " não existe no XML. (Código do Erro: 4)");
                }

                // Assinando o documento
                foreach (XmlNode itemNode in xmlDocument.GetElementsByTagName(tagAssinatura))
                {
                    foreach (XmlNode node in itemNode.ChildNodes)
                    {
                        if (node.Name.Equals(tagAtributoId))
                        {
                            if (node.NextSibling == null || !node.NextSibling.Name.Equals("Signature"))
                            {
                                var reference = new Reference();

                                // The reference URI starts empty, which per XML-DSig covers the
                                // whole document being signed. It becomes "#" plus the Id
                                // attribute when there is one, trying "Id" before "id".
                                reference.Uri = "";

                                var elemento = (XmlElement)node;

                                // Pega o uri que deve ser assinada
                                if (elemento.GetAttributeNode("Id") != null)
                                {
                                    reference.Uri = "#" + elemento.GetAttributeNode("Id").Value;
                                }
                                else if (elemento.GetAttributeNode("id") != null)
                                {
                                    reference.Uri = "#" + elemento.GetAttributeNode("id").Value;
                                }

                                //Pega o certificado para assinar o xml
                                var xmlDocument1 = new XmlDocument();
                                // The signature is computed over a separate document that holds
                                // only this tagAssinatura element, so an empty URI covers that
                                // element rather than the full original document.
                                xmlDocument1.LoadXml(itemNode.OuterXml);

                                var signedXml = new SignedXml(xmlDocument1);

                                // sinalizando a chave a ser utilizada na assinatura
                                signedXml.SigningKey = certificado.PrivateKey;

                                // Adicionando a nossa transformação da assinatura                                                        
                                var env = new XmlDsigEnvelopedSignatureTransform();
                                // Transforms apply in the order they are added: the enveloped
                                // transform leaves the Signature element out of the digest, and
                                // C14N canonicalization follows.
                                reference.AddTransform(env);

                                var c14 = new XmlDsigC14NTransform();
                                reference.AddTransform(c14);

                                signedXml.AddReference(reference);

                                // Carregando o Certificado
                                var keyInfo = new KeyInfo();

                                // The X509 data in KeyInfo carries the certificate inside the
                                // Signature element.
                                keyInfo.AddClause(new KeyInfoX509Data(certificado));

                                signedXml.KeyInfo = keyInfo;
                                signedXml.ComputeSignature();

                                // Recuperando a representação do XML
                                var xmlDigitalSignature = signedXml.GetXml();

                                // Adicionando a tag de Signature no XmlElement do documento
                                itemNode.AppendChild(xmlDocument.ImportNode(xmlDigitalSignature, true));
                            }
                        }
                    }
                }

                var retorno = xmlDocument.OuterXml;
                return retorno;

            }
            catch (Exception ex)
            {
                string mensagem = "O certificado deverá ser reiniciado.\r\n Retire o certificado.\r\nAguarde o LED terminar de piscar.\r\n Recoloque o certificado e informe o PIN novamente.\r\n";
                throw new Exception(mensagem + ex);
            }
        }

    }
}
