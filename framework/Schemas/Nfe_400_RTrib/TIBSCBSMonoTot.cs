/*
 * Defines a totals group: a vBCIBSCBS string followed by the gIBS, gCBS, gMono and gEstornoCred
 * sub-groups, in that order. Nothing here adds up item values; every total is a string the caller
 * fills in, and a null one is simply omitted. gIBS splits into gIBSUF and gIBSMun, each holding
 * vDif, vDevTrib and its own value. gCBS holds those three fields directly, plus the two credit
 * strings.
 */
using System.Xml.Serialization;

namespace Nfe_400_RTrib
{
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public class TIBSCBSMonoTot
    {
        public string vBCIBSCBS { get; set; }
        public TIBSCBSMonoTotGIBS gIBS { get; set; }
        public TIBSCBSMonoTotGCBS gCBS { get; set; }
        public TIBSCBSMonoTotGMono gMono { get; set; }
        public TEstornoCred gEstornoCred { get; set; }
    }

    /// <summary>
    /// vIBS follows the two sub-groups and comes before vCredPres and vCredPresCondSus, and
    /// XmlSerializer writes them in exactly this declared order.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TIBSCBSMonoTotGIBS
    {
        public TIBSCBSMonoTotGIBSGIBSUF gIBSUF { get; set; }
        public TIBSCBSMonoTotGIBSGIBSMun gIBSMun { get; set; }
        public string vIBS { get; set; }
        public string vCredPres { get; set; }
        public string vCredPresCondSus { get; set; }
    }

    /// <summary>
    /// The UF class and the Mun class differ only in the name of their last element, vIBSUF versus
    /// vIBSMun.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TIBSCBSMonoTotGIBSGIBSUF
    {
        public string vDif { get; set; }
        public string vDevTrib { get; set; }
        public string vIBSUF { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TIBSCBSMonoTotGIBSGIBSMun
    {
        public string vDif { get; set; }
        public string vDevTrib { get; set; }
        public string vIBSMun { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TIBSCBSMonoTotGCBS
    {
        public string vDif { get; set; }
        public string vDevTrib { get; set; }
        public string vCBS { get; set; }
        public string vCredPres { get; set; }
        public string vCredPresCondSus { get; set; }
    }

    /// <summary>
    /// Six independent strings in IBS/CBS pairs: plain, Reten and Ret. The pairing exists in the
    /// names only, and nothing checks that both members of a pair are set.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TIBSCBSMonoTotGMono
    {
        public string vIBSMono { get; set; }
        public string vCBSMono { get; set; }
        public string vIBSMonoReten { get; set; }
        public string vCBSMonoReten { get; set; }
        public string vIBSMonoRet { get; set; }
        public string vCBSMonoRet { get; set; }
    }
}
