/*
 * Names which element, CNPJ or CPF, carries Item in TEventoInfEvento; not emitted in generated
 * schema.
 */
using System.Xml.Serialization;

namespace InvoiceOne.DI.Events.Schemes
{
    public partial class EventoImportacaoAlcZfm
    {
        [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe", IncludeInSchema = false)]
        public enum ItemChoiceType
        {
            CNPJ,
            CPF
        }
    }
}
