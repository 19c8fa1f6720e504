using System.Collections.Generic;
using Nampula.DI;
using Nampula.DI.B1.WithholdingTaxes;
using TaxOne.DI.Nfse;

namespace InvoiceOne.DI.Importers
{
    public class TypeOfTax : TableAdapterDomain<WtTypeEnum>
    {
        public struct Definition
        {
            public static readonly string TableName = "TypeOfTax";
        }

        public TypeOfTax()
            : base(Definition.TableName)
        {
            OnBeforeLoadValues += ProcessStatus_OnBeforeLoadValues;
        }

        void ProcessStatus_OnBeforeLoadValues(object Sender, TableAdapterEventArgs e)
        {
            InicialValues = new List<TableAdapter>
                                    {
                                        new TypeOfTax {ID = WtTypeEnum.PIS, Description = "PIS"},
                                        new TypeOfTax {ID = WtTypeEnum.COFINS, Description = "COFINS"},
                                        new TypeOfTax { ID = WtTypeEnum.IR, Description = "IR"},
                                        new TypeOfTax { ID = WtTypeEnum.CSLL, Description = "CSLL"},
                                        new TypeOfTax { ID = WtTypeEnum.INSS, Description = "INSS"},
                                        new TypeOfTax { ID = WtTypeEnum.ISS, Description = "ISS"},
                                        new TypeOfTax { ID = WtTypeEnum.CSRF, Description = "CSRF"}
                                    };
        }

        public TypeOfTax(DocStatus pProcessStatus)
            : this()
        {
            CopyBy(pProcessStatus);
        }
    }
}
