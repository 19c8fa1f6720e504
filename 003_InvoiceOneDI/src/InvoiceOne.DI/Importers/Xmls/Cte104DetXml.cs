
/*
 * Supplies placeholder item-detail, import-declaration and volume objects for the Cte104 import
 * path, so code written against IXmlDet, IXmlDI and IXmlVol can run without real line data. Nearly
 * every getter returns a fixed empty string, zero, an empty array or a fresh empty object, and
 * each of those setters discards its value, so assigned data is not kept. The detail object's DI,
 * reached only through IXmlDet, yields an empty Cte104DIXml array, and Imposto yields a new
 * Cte104XmlDetImpost.
 */
namespace InvoiceOne.DI.Importers.Xmls
{
    public class Cte104DetXml : IXmlDet
    {
        public Cte104DetXml() { }

        public string cProd { get => string.Empty; set { } }
        public string xProd { get => string.Empty; set { } }
        public string cEAN { get => string.Empty; set { } }
        public string cEANTrib { get => string.Empty; set { } }
        public string NCM { get => string.Empty; set { } }
        public string CEST { get => string.Empty; set { } }
        public decimal vDesc { get => decimal.Zero; set { } }
        public decimal vProd { get => decimal.Zero; set { } }
        public string uCom { get => string.Empty; set { } }
        public decimal qCom { get => decimal.Zero; set { } }
        public string cBarra { get => string.Empty; set { } }
        public string CFOP { get => string.Empty; set { } }
        public decimal vUnCom { get => decimal.Zero; set { } }
        public string xPed { get => string.Empty; set { } }
        public string nItemPed { get => string.Empty; set { } }
        public string infAdProd { get => string.Empty; set { } }
        /// <summary>
        /// DI is visible only through an IXmlDet reference. The array is created as Cte104DIXml[]
        /// and returned as IXmlDI[] through array covariance, so storing a different IXmlDI
        /// implementation into it throws ArrayTypeMismatchException.
        /// </summary>
        IXmlDI[] IXmlDet.DI { get { IXmlDI[] dis = new Cte104DIXml[] { }; return dis; } set { } }
        /// <summary>
        /// Each read builds a new object, so two reads never return the same instance.
        /// </summary>
        public IXmlDetImposto Imposto { get => new Cte104XmlDetImpost(); set { } }
        public IXmlDetMed[] Med { get; private set; }
        /// <summary>
        /// Unlike most of the surrounding properties, this one keeps what is assigned, and it
        /// starts as null.
        /// </summary>
        public IXmlRastro[] InfRastro { get; set; }
        public decimal vOutro { get => decimal.Zero; set { } }
        public decimal vFrete { get => decimal.Zero; set { } }
        public decimal vSeg { get => decimal.Zero; set { } }
        public string uTrib { get => string.Empty; set { } }
        public decimal qTrib { get => decimal.Zero; set { } }
        public string indEscala { get => string.Empty; set { } }
        public string CNPJFab { get => string.Empty; set { } }
        public string cBenef { get => string.Empty; set { } }
        public IXmlComb[] Comb { get => new IXmlComb[] { }; set { } }
        public string EXTIPI { get => string.Empty; set { } }
        public decimal vUnTrib { get => decimal.Zero; set { } }
    }

    public class Cte104DIXml : IXmlDI
    {
        public string nDI { get => string.Empty; set { } }
        public string dDI { get => string.Empty; set { } }
        public string xLocDesemb { get => string.Empty; set { } }
        public string UFDesemb { get => string.Empty; set { } }
        public string dDesemb { get => string.Empty; set { } }
        public string cExportador { get => string.Empty; set { } }
        public IXmlAdi[] adi { get => new IXmlAdi[] { }; set { } }
        public int tpIntermedio { get => 0; set { } }
        public int tpViaTransp { get => 0; set { } }
    }

    public class Cte104VolXml: IXmlVol
    {
        public Cte104VolXml() { }

        public string qVol { get => string.Empty; set { } }
        public string esp { get => string.Empty; set { } }
        public string marca { get => string.Empty; set { } }
        public string nVol { get => string.Empty; set { } }
        public decimal PesoL { get => decimal.Zero; set { } }
        public decimal PesoB { get => decimal.Zero; set { } }
        public string[] lacres { get => new string[] { }; set { } }
    }
}
