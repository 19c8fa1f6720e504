// Stand-in for the SAP Business One DI API (SAPbobsCOM): business partners (OCRD, addresses CRD1,
// payment methods CRD2, fiscal ids CRD7). Without a CardCode, Add numbers the partner (C/F + number).
using System.Globalization;
using System.Linq;
using NpgsqlConnection = Npgsql.NpgsqlConnection;

namespace SAPbobsCOM
{
    public class BusinessPartners : BusinessObjectBase
    {
        internal BusinessPartners(Company company) : base(company, (int)BoObjectTypes.oBusinessPartners, "OCRD", "CardCode")
        {
            Addresses = new BPAddresses();
            BPPaymentMethods = new BPPaymentMethods();
            FiscalTaxID = new BPFiscalTaxID();
            Children.Add(Addresses);
            Children.Add(BPPaymentMethods);
            Children.Add(FiscalTaxID);
        }

        public string CardCode { get => Header.S("CardCode"); set => Header["CardCode"] = value; }
        public string CardName { get => Header.S("CardName"); set => Header["CardName"] = value; }
        public string CardForeignName { get => Header.S("CardFName"); set => Header["CardFName"] = value; }

        public BoCardTypes CardType
        {
            get => Header.S("CardType") == "S" ? BoCardTypes.cSupplier : Header.S("CardType") == "L" ? BoCardTypes.cLid : BoCardTypes.cCustomer;
            set => Header["CardType"] = value == BoCardTypes.cSupplier ? "S" : value == BoCardTypes.cLid ? "L" : "C";
        }

        public string EmailAddress { get => Header.S("E_Mail"); set => Header["E_Mail"] = value; }
        public string Phone1 { get => Header.S("Phone1"); set => Header["Phone1"] = value; }
        public string Phone2 { get => Header.S("Phone2"); set => Header["Phone2"] = value; }
        public int Series { get => Header.I("Series"); set => Header["Series"] = value; }
        public string HouseBank { get => Header.S("HouseBank"); set => Header["HouseBank"] = value; }
        public string HouseBankCountry { get => Header.S("HousBnkCry"); set => Header["HousBnkCry"] = value; }
        public BoYesNoEnum HierarchicalDeduction { get => Header.YN("DednHierar"); set => Header["DednHierar"] = SboRow.YN(value); }

        public BPAddresses Addresses { get; }
        public BPPaymentMethods BPPaymentMethods { get; }
        public BPFiscalTaxID FiscalTaxID { get; }

        public bool GetByKey(string CardCode)
        {
            return Load(CardCode);
        }

        // O que o SAP preenche ao incluir o parceiro: ativo, e os identificadores fiscais do parceiro (não de um endereço)
        // com endereço vazio
        internal override void Adding(NpgsqlConnection connection)
        {
            if (Header.S("validFor").Length == 0)
            {
                Header["validFor"] = "Y";
            }

            foreach (var row in FiscalTaxID.Rows.Where(r => r.Count > 0 && !r.Has("Address")))
            {
                row["Address"] = string.Empty;
            }
        }

        internal override object NewKey(NpgsqlConnection connection)
        {
            // The code is C or F plus six digits counted from the OCRD numbering, and Series is
            // ignored, unlike SAP Business One, which draws an automatic partner code from the
            // numbering series given in Series.
            var prefix = CardType == BoCardTypes.cSupplier ? "F" : "C";
            for (var number = Company.Database.NextNumber(connection, "OCRD", "DocEntry"); ; number++)
            {
                var code = prefix + number.ToString("D6", CultureInfo.InvariantCulture);
                if (Company.Database.Select(connection, "OCRD", "\"CardCode\" = @p0", code).Count == 0)
                {
                    return code;
                }
            }
        }
    }

    public class BPAddresses : SboLines
    {
        internal BPAddresses() : base("CRD1")
        {
        }

        public string AddressName { get => Row.S("Address"); set => Row["Address"] = value; }

        public BoAddressType AddressType
        {
            get => Row.S("AdresType") == "B" ? BoAddressType.bo_BillTo : BoAddressType.bo_ShipTo;
            set => Row["AdresType"] = value == BoAddressType.bo_BillTo ? "B" : "S";
        }

        public string TypeOfAddress { get => Row.S("AddrType"); set => Row["AddrType"] = value; }
        public string Street { get => Row.S("Street"); set => Row["Street"] = value; }
        public string StreetNo { get => Row.S("StreetNo"); set => Row["StreetNo"] = value; }
        public string BuildingFloorRoom { get => Row.S("Building"); set => Row["Building"] = value; }
        public string Block { get => Row.S("Block"); set => Row["Block"] = value; }
        public string ZipCode { get => Row.S("ZipCode"); set => Row["ZipCode"] = value; }
        public string City { get => Row.S("City"); set => Row["City"] = value; }
        public string County { get => Row.S("County"); set => Row["County"] = value; }
        public string State { get => Row.S("State"); set => Row["State"] = value; }
        public string Country { get => Row.S("Country"); set => Row["Country"] = value; }
    }

    public class BPPaymentMethods : SboLines
    {
        internal BPPaymentMethods() : base("CRD2")
        {
        }

        public string PaymentMethodCode { get => Row.S("PymCode"); set => Row["PymCode"] = value; }
    }

    public class BPFiscalTaxID : SboLines
    {
        internal BPFiscalTaxID() : base("CRD7")
        {
        }

        public string TaxId0 { get => Row.S("TaxId0"); set => Row["TaxId0"] = value; }
        public string TaxId1 { get => Row.S("TaxId1"); set => Row["TaxId1"] = value; }
        public string TaxId2 { get => Row.S("TaxId2"); set => Row["TaxId2"] = value; }
        public string TaxId3 { get => Row.S("TaxId3"); set => Row["TaxId3"] = value; }
        public string TaxId4 { get => Row.S("TaxId4"); set => Row["TaxId4"] = value; }
        public int CNAECode { get => Row.I("CNAEId"); set => Row["CNAEId"] = value; }
    }
}
