/*
 * Choice enum whose member names become the CNPJ or CPF element name for resNFe.Item.
 */
using System.Xml.Serialization;

namespace DistribuicaoDFe
{
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe", IncludeInSchema = false)]
    public enum ItemChoiceType
    {
        CNPJ,
        CPF
    }
}
