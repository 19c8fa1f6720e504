/*
 * Adapts one NF-e 4.00 item (det) to the IXmlDet interface, reading product fields from its prod
 * element and tax data from its imposto element. Monetary and quantity values are stored as XML
 * text and converted with ParseDecimalXml each time they are read. Nested groups are wrapped on
 * every access: DI entries, taxes, medicines, traceability batches and fuel details, each in its
 * own Nfe400 wrapper. The collections handle absence differently. DI returns null, while Med,
 * InfRastro and Comb return empty arrays.
 */
using Nfe400;
using System;
using System.Linq;
using TaxOne.Tipos;
namespace InvoiceOne.DI.Importers.Xmls.Nfe400
{
    public class Nfe400DetXml : IXmlDet
    {
        private readonly TNFeInfNFeDet _det;

        public Nfe400DetXml(TNFeInfNFeDet det)
        {
            _det = det;
        }

        public string cProd
        {
            get => _det.prod.cProd;

            set
            {

            }
        }

        public string xProd
        {
            get => _det.prod.xProd;

            set
            {

            }
        }

        public string cBarra
        {
            get => _det.prod.cBarra;

            set
            {

            }
        }

        public string cEAN
        {
            get => _det.prod.cEAN;

            set
            {

            }
        }

        public string cEANTrib
        {
            get => _det.prod.cEANTrib;

            set
            {

            }
        }

        public string NCM
        {
            get => _det.prod.NCM;

            set
            {

            }
        }

        public string CEST
        {
            get => _det.prod.CEST;

            set
            {

            }
        }

        public string EXTIPI
        {
            get => _det.prod.EXTIPI;

            set
            {

            }
        }

        public decimal vDesc
        {
            // The discount is kept as text in the XML model and is parsed to decimal on each read.
            get => _det.prod.vDesc.ParseDecimalXml();

            set
            {

            }
        }

        public decimal vProd
        {
            get => _det.prod.vProd.ParseDecimalXml();

            set
            {

            }
        }

        public string uCom
        {
            get => _det.prod.uCom;

            set
            {

            }
        }

        public decimal qCom
        {
            get => _det.prod.qCom.ParseDecimalXml();

            set
            {

            }
        }

        public string uTrib
        {
            get => _det.prod.uTrib;

            set
            {

            }
        }

        public decimal vUnTrib
        {
            get => _det.prod.vUnTrib.ParseDecimalXml();

            set
            {

            }
        }

        public decimal qTrib
        {
            get => _det.prod.qTrib.ParseDecimalXml();

            set
            {

            }
        }

        public string CFOP
        {
            get => _det.prod.CFOP;

            set
            {

            }
        }

        public decimal vUnCom
        {
            get => _det.prod.vUnCom.ParseDecimalXml();

            set
            {

            }
        }

        public string xPed
        {
            get => _det.prod.xPed;

            set
            {

            }
        }

        public string nItemPed
        {
            get => _det.prod.nItemPed;

            set
            {

            }
        }

        public string infAdProd
        {
            // infAdProd belongs to the item itself, not to prod, so it is read from _det directly.
            get => _det.infAdProd;

            set
            {

            }
        }

        /// <summary>
        /// This is an explicit interface implementation, so DI is reachable only through an IXmlDet
        /// reference, not through Nfe400DetXml.
        /// </summary>
        IXmlDI[] IXmlDet.DI
        {
            get
            {
                var com = _det.prod.DI;

                // A missing DI group yields null rather than an empty array. Callers must check
                // for null before iterating.
                if (com == null)
                {
                    return null;
                }
                else
                {
                    return com.Select(c => new Nfe400DIXml(c)).ToArray<IXmlDI>();
                }
            }

            set
            {

            }
        }

        public IXmlDetImposto Imposto
        {
            // A new tax wrapper is created on every read around the same imposto object.
            get => new Nfe400DetImpostoXml(_det.imposto);

            set
            {

            }
        }

        public IXmlDetMed[] Med
        {
            get
            {
                var com = _det.prod.Items;
                // Items can hold different element types. Only entries whose exact runtime type is
                // TNFeInfNFeDetProdMed are kept, so subclasses would not match. A null Items falls
                // through ?? to an empty array.
                return com?.Where(c => c.GetType() == typeof(TNFeInfNFeDetProdMed))
                            .Select(c => new Nfe400DetMed((TNFeInfNFeDetProdMed)c)).ToArray<IXmlDetMed>()
                            ?? new IXmlDetMed[0];
            }

            set
            {

            }
        }

        public IXmlRastro[] InfRastro
        {
            get
            {
                var com = _det.prod.rastro;
                // A null rastro list gives an empty array. Otherwise each batch becomes one
                // Nfe400Rastro, in order.
                return com?.Select(c => new Nfe400Rastro(c)).ToArray<IXmlRastro>() ??
                        new IXmlRastro[0];
            }

            set
            {

            }
        }

        public IXmlComb[] Comb
        {
            get
            {
                // com starts as an empty array, so the later null check and projection always have
                // a value to work with.
                TNFeInfNFeDetProdComb[] com = new TNFeInfNFeDetProdComb[0];

                try
                {
                    // Cast throws as soon as any entry is not a TNFeInfNFeDetProdComb, and it also
                    // throws when Items is null. For example, an item whose Items holds a medicine
                    // entry reaches the catch and returns no fuel entries at all. Fuel data is
                    // returned only when every entry is a fuel group.
                    com = _det.prod.Items
                              .Cast<TNFeInfNFeDetProdComb>()
                              .ToArray();
                }
                catch (Exception)
                {
                    return new IXmlComb[0];
                }

                if (com == null)
                    return new IXmlComb[0];

                return com.Select(c => new Nfe400CombXml(c)).ToArray<IXmlComb>() ?? new IXmlComb[0];
            }

            set
            {

            }
        }

        public decimal vOutro
        {
            get => _det.prod.vOutro.ParseDecimalXml();

            set
            {

            }
        }

        public decimal vFrete
        {
            get => _det.prod.vFrete.ParseDecimalXml();

            set
            {

            }
        }

        public decimal vSeg
        {
            get => _det.prod.vSeg.ParseDecimalXml();

            set
            {

            }
        }

        public string indEscala
        {
            // indEscala is converted from its enum value to a string through ParseEnumToString.
            get => _det.prod.indEscala.ParseEnumToString();

            set
            {

            }
        }

        public string CNPJFab
        {
            get => _det.prod.CNPJFab;

            set
            {

            }
        }

        public string cBenef
        {
            get => _det.prod.cBenef;

            set
            {

            }
        }
    }
}
