/*
 * Pairs the vBCCredPres and cCredPres strings with two TCredPres blocks of the same shape, written
 * as gIBSCredPres and gCBSCredPres. Either block is omitted while it is null.
 */
using System.Xml.Serialization;

namespace Nfe_400_RTrib
{
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public class TCredPresOper
    {
        public string vBCCredPres { get; set; }
        public string cCredPres { get; set; }
        public TCredPres gIBSCredPres { get; set; }
        public TCredPres gCBSCredPres { get; set; }
    }
}
