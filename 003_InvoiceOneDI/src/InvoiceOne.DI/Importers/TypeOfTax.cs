/*
 * Describes the "TypeOfTax" lookup table, keyed by withholding tax type, with seed rows filled in
 * by a handler attached to OnBeforeLoadValues. The copy constructor builds a fresh instance and
 * then copies another's values into it.
 */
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
            // Attached in the parameterless constructor, so every instance gets this handler,
            // including the seed rows and copies.
            OnBeforeLoadValues += ProcessStatus_OnBeforeLoadValues;
        }

        void ProcessStatus_OnBeforeLoadValues(object Sender, TableAdapterEventArgs e)
        {
            // Each raise of the event builds a new list of seven rows, one short label per enum
            // value.
            InicialValues = new List<TableAdapter>
                                    {
                                        new TypeOfTax {ID = WtTypeEnum.Pis, Description = "PIS"},
                                        new TypeOfTax {ID = WtTypeEnum.Cofins, Description = "COFINS"},
                                        new TypeOfTax { ID = WtTypeEnum.Irrf, Description = "IR"},
                                        new TypeOfTax { ID = WtTypeEnum.Csll, Description = "CSLL"},
                                        new TypeOfTax { ID = WtTypeEnum.Inss, Description = "INSS"},
                                        new TypeOfTax { ID = WtTypeEnum.Iss, Description = "ISS"},
                                        new TypeOfTax { ID = WtTypeEnum.Csrf, Description = "CSRF"}
                                    };
        }

        public TypeOfTax(TypeOfTax pProcessStatus)
            : this()
        {
            // Runs after this(), so the table name and handler are already set.
            CopyBy(pProcessStatus);
        }
    }
}
