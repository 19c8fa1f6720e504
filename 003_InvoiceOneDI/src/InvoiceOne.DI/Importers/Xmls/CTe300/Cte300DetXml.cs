/*
 * Adapts a CTe to the item-line interface used by invoice imports as a null object, since a
 * transport document has no product lines. Every interface member here returns an empty string,
 * zero, an empty array or a new empty tax object, and its setter discards the value. Code that
 * reads item lines can treat a CTe like other documents without null checks. Only Med and
 * InfRastro store values, and only InfRastro can be set from outside.
 */
namespace InvoiceOne.DI.Importers.Xmls.CTe300
{
    public class Cte300DetXml : IXmlDet
    {
        #region IXmlDet

        public string cProd { get => string.Empty; set { } }
        public string xProd { get => string.Empty; set { } }
        public string cBarra { get => string.Empty; set { } }
        public string cEAN { get => string.Empty; set { } }
        public string cEANTrib { get => string.Empty; set { } }
        public string NCM { get => string.Empty; set { } }
        public string CEST { get => string.Empty; set { } }
        public decimal vDesc { get => decimal.Zero; set { } }
        public decimal vProd { get => decimal.Zero; set { } }
        public string uCom { get => string.Empty; set { } }
        public decimal qCom { get => decimal.Zero; set { } }
        public string CFOP { get => string.Empty; set { } }
        public decimal vUnCom { get => decimal.Zero; set { } }
        public string xPed { get => string.Empty; set { } }
        public string nItemPed { get => string.Empty; set { } }
        public string infAdProd { get => string.Empty; set { } }
        /// <summary>
        /// This is an explicit implementation, so it is reached only through an IXmlDet reference.
        /// The zero-length Cte104DIXml array is returned as IXmlDI[] through array covariance, so
        /// iterating it yields no items.
        /// </summary>
        IXmlDI[] IXmlDet.DI { get { IXmlDI[] xml = new Cte104DIXml[0]; return xml;  } set { } }
        /// <summary>
        /// Each read builds a new Cte300XmlDetImpost, so two reads never return the same instance
        /// and nothing set on one is seen by the next read.
        /// </summary>
        public IXmlDetImposto Imposto { get { return new Cte300XmlDetImpost(); } set { } }
        public IXmlDetMed[] Med { get; private set; }

        /// <summary>
        /// Unlike the constant members, this auto-property keeps whatever is assigned to it and
        /// starts as null.
        /// </summary>
        public IXmlRastro[] InfRastro { get; set; }

        #endregion

        /// <summary>
        /// Não aplicado no CTe
        /// </summary>
        public decimal vOutro { get => decimal.Zero; set { } }

        /// <summary>
        /// Não aplicado no CTe
        /// </summary>
        public decimal vFrete { get => decimal.Zero; set { } }
        /// <summary>
        /// Não aplicado no CTe
        /// </summary>
        public decimal vSeg { get => decimal.Zero; set { } }
        /// <summary>
        /// Não aplicado no CTe
        /// </summary>
        public string uTrib { get => string.Empty; set { } }
        /// <summary>
        /// Não aplicado no CTe
        /// </summary>
        public decimal qTrib { get => decimal.Zero; set { } }
        /// <summary>
        /// Não aplicado no CTe
        /// </summary>
        public string indEscala { get => string.Empty; set { } }
        /// <summary>
        /// Não aplicado no CTe
        /// </summary>
        public string CNPJFab { get => string.Empty; set { } }
        /// <summary>
        /// Não aplicado no CTe
        /// </summary>
        public string cBenef { get => string.Empty; set { } }

        /// <summary>
        /// A new empty array is returned on each read, so enumerating it yields nothing and changes
        /// to it are lost.
        /// </summary>
        public IXmlComb[] Comb { get => new IXmlComb[] { }; set { } }

        public string EXTIPI { get => string.Empty; set { } }

        public decimal vUnTrib { get => decimal.Zero; set { } }
    }
}
