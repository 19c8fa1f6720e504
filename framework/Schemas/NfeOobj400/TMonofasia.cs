/*
 * Holds one item's Mono figures in two families of nested groups, all string amounts written in
 * declaration order and skipped when null. The first four properties use combined groups (suffix
 * 1) that carry IBS and CBS values side by side. The next four split IBS and CBS apart, each into
 * an AdRem and an AdValorem variant with its own gMonoPadrao, gMonoReten, gMonoRet and
 * gpBioDiferenca subgroups. The two item totals come last and are plain strings: nothing here adds
 * up the groups, so the caller must keep them consistent.
 */
using System.Xml.Serialization;

namespace NfeOobj400
{
    [XmlType(Namespace = "http://www.oobj.com.br/nfe")]
    public class TMonofasia
    {
        /// <summary>
        /// The gMonoPadrao element here and the ones inside the AdRem and AdValorem groups share a
        /// name but are distinct anonymous types with different fields, so each must be built with
        /// the type its parent property declares.
        /// </summary>
        public TMonofasiaGMonoPadrao1 gMonoPadrao { get; set; }
        public TMonofasiaGMonoReten1 gMonoReten { get; set; }
        public TMonofasiaGMonoRet1 gMonoRet { get; set; }
        public TMonofasiaGMonoDif1 gMonoDif { get; set; }
        public TMonofasiaGIBSMonoAdRem gIBSMonoAdRem { get; set; }
        public TMonofasiaGIBSMonoAdValorem gIBSMonoAdValorem { get; set; }
        public TMonofasiaGCBSMonoAdRem gCBSMonoAdRem { get; set; }
        public TMonofasiaGCBSMonoAdValorem gCBSMonoAdValorem { get; set; }
        /// <summary>
        /// Written after all eight groups because element order follows property order; moving
        /// these properties changes the output order.
        /// </summary>
        public string vTotIBSMonoItem { get; set; }
        public string vTotCBSMonoItem { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TMonofasiaGMonoPadrao1
    {
        /// <summary>
        /// Puts both rates before both values (adRemIBS, adRemCBS, vIBSMono, vCBSMono), while the
        /// Reten and Ret groups below interleave rate and value per tax; reordering properties in
        /// either style changes element order.
        /// </summary>
        public string qBCMono { get; set; }
        public string adRemIBS { get; set; }
        public string adRemCBS { get; set; }
        public string vIBSMono { get; set; }
        public string vCBSMono { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TMonofasiaGMonoReten1
    {
        public string qBCMonoReten { get; set; }
        public string adRemIBSReten { get; set; }
        public string vIBSMonoReten { get; set; }
        public string adRemCBSReten { get; set; }
        public string vCBSMonoReten { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TMonofasiaGMonoRet1
    {
        /// <summary>
        /// Same five-field layout as TMonofasiaGMonoReten1, with Ret in place of Reten.
        /// </summary>
        public string qBCMonoRet { get; set; }
        public string adRemIBSRet { get; set; }
        public string vIBSMonoRet { get; set; }
        public string adRemCBSRet { get; set; }
        public string vCBSMonoRet { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TMonofasiaGMonoDif1
    {
        /// <summary>
        /// Interleaves one rate-value pair per tax: pDifIBS, vIBSMonoDif, pDifCBS, vCBSMonoDif.
        /// </summary>
        public string pDifIBS { get; set; }
        public string vIBSMonoDif { get; set; }
        public string pDifCBS { get; set; }
        public string vCBSMonoDif { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TMonofasiaGIBSMonoAdRemGMonoPadrao
    {
        /// <summary>
        /// The AdRem groups use q-named bases (qBCMono, qBCMonoReten) and adRem rates, while the
        /// matching AdValorem groups below use vBC-named bases and pAliq rates.
        /// </summary>
        public string qBCMono { get; set; }
        public string adRemIBS { get; set; }
        public string vIBSMono { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TMonofasiaGIBSMonoAdRemGMonoReten
    {
        public string qBCMonoReten { get; set; }
        public string adRemIBSReten { get; set; }
        public string vIBSMonoReten { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TMonofasiaGIBSMonoAdRemGMonoRet
    {
        /// <summary>
        /// The Ret subgroups under both AdRem and AdValorem carry only the resulting value, with no
        /// base or rate.
        /// </summary>
        public string vIBSMonoRet { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TMonofasiaGIBSMonoAdRemGpBioDiferenca
    {
        /// <summary>
        /// Each gpBioDiferenca pairs qBCBioComb with a Diferenca value; the AdRem and AdValorem
        /// versions have the same fields but are separate types.
        /// </summary>
        public string qBCBioComb { get; set; }
        public string vIBSDiferenca { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TMonofasiaGIBSMonoAdRem
    {
        public TMonofasiaGIBSMonoAdRemGMonoPadrao gMonoPadrao { get; set; }
        public TMonofasiaGIBSMonoAdRemGMonoReten gMonoReten { get; set; }
        public TMonofasiaGIBSMonoAdRemGMonoRet gMonoRet { get; set; }
        public TMonofasiaGIBSMonoAdRemGpBioDiferenca gpBioDiferenca { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TMonofasiaGIBSMonoAdValoremGMonoPadrao
    {
        /// <summary>
        /// Unlike its CBS counterpart, which has one pAliqMonoCBS rate and one value, this IBS
        /// group splits rate and value into UF and Mun parts and then adds vIBSMono; nothing here
        /// checks that vIBSMono equals vIBSMonoUF plus vIBSMonoMun.
        /// </summary>
        public string vBCMono { get; set; }
        public string pAliqMonoUF { get; set; }
        public string vIBSMonoUF { get; set; }
        public string pAliqMonoMun { get; set; }
        public string vIBSMonoMun { get; set; }
        public string vIBSMono { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TMonofasiaGIBSMonoAdValoremGMonoReten
    {
        /// <summary>
        /// Has a single pAliqMonoReten rate, where the AdRem Reten groups use adRemIBSReten or
        /// adRemCBSReten.
        /// </summary>
        public string vBCMonoReten { get; set; }
        public string pAliqMonoReten { get; set; }
        public string vIBSMonoReten { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TMonofasiaGIBSMonoAdValoremGMonoRet
    {
        public string vIBSMonoRet { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TMonofasiaGIBSMonoAdValoremGpBioDiferenca
    {
        public string qBCBioComb { get; set; }
        public string vIBSDiferenca { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TMonofasiaGIBSMonoAdValorem
    {
        public TMonofasiaGIBSMonoAdValoremGMonoPadrao gMonoPadrao { get; set; }
        public TMonofasiaGIBSMonoAdValoremGMonoReten gMonoReten { get; set; }
        public TMonofasiaGIBSMonoAdValoremGMonoRet gMonoRet { get; set; }
        public TMonofasiaGIBSMonoAdValoremGpBioDiferenca gpBioDiferenca { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TMonofasiaGCBSMonoAdRemGMonoPadrao
    {
        /// <summary>
        /// The CBS AdRem groups mirror the IBS ones field for field, with CBS in each name.
        /// </summary>
        public string qBCMono { get; set; }
        public string adRemCBS { get; set; }
        public string vCBSMono { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TMonofasiaGCBSMonoAdRemGMonoReten
    {
        public string qBCMonoReten { get; set; }
        public string adRemCBSReten { get; set; }
        public string vCBSMonoReten { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TMonofasiaGCBSMonoAdRemGMonoRet
    {
        public string vCBSMonoRet { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TMonofasiaGCBSMonoAdRemGpBioDiferenca
    {
        public string qBCBioComb { get; set; }
        public string vCBSDiferenca { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TMonofasiaGCBSMonoAdRem
    {
        public TMonofasiaGCBSMonoAdRemGMonoPadrao gMonoPadrao { get; set; }
        public TMonofasiaGCBSMonoAdRemGMonoReten gMonoReten { get; set; }
        public TMonofasiaGCBSMonoAdRemGMonoRet gMonoRet { get; set; }
        public TMonofasiaGCBSMonoAdRemGpBioDiferenca gpBioDiferenca { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TMonofasiaGCBSMonoAdValoremGMonoPadrao
    {
        public string vBCMono { get; set; }
        public string pAliqMonoCBS { get; set; }
        public string vCBSMono { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TMonofasiaGCBSMonoAdValoremGMonoReten
    {
        public string vBCMonoReten { get; set; }
        public string pAliqMonoReten { get; set; }
        public string vCBSMonoReten { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TMonofasiaGCBSMonoAdValoremGMonoRet
    {
        public string vCBSMonoRet { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TMonofasiaGCBSMonoAdValoremGpBioDiferenca
    {
        public string qBCBioComb { get; set; }
        public string vCBSDiferenca { get; set; }
    }

    /// <summary>
    /// Nests the same four subgroup kinds as the IBS AdValorem group; a null subgroup is simply not
    /// written.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://www.oobj.com.br/nfe")]
    public class TMonofasiaGCBSMonoAdValorem
    {
        public TMonofasiaGCBSMonoAdValoremGMonoPadrao gMonoPadrao { get; set; }
        public TMonofasiaGCBSMonoAdValoremGMonoReten gMonoReten { get; set; }
        public TMonofasiaGCBSMonoAdValoremGMonoRet gMonoRet { get; set; }
        public TMonofasiaGCBSMonoAdValoremGpBioDiferenca gpBioDiferenca { get; set; }
    }
}
