/*
 * Names which element, CNPJ or CPF, holds resNFe.Item; kept out of generated schemas.
 */
using System.Xml.Serialization;

namespace DistribuicaoDFe
{
    [XmlType(Namespace = "", IncludeInSchema = false)]
    public enum ItemChoiceType
    {
        CNPJ,
        CPF
    }
}
