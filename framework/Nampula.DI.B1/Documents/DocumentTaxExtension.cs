/*
 * Maps the fiscal extension row of a marketing document. The row holds the carrier and vehicle,
 * the freight mode, the package count, marks and weights, the party's tax identifiers, and two
 * address sets: billing (B suffix) and delivery (S suffix). Each column has three parts: a name in
 * FieldsName, a Portuguese label in FieldsDescription, and a TableAdapterField built from both.
 * Each public property reads its field through a typed getter and writes by assigning the field's
 * Value. The class has no query logic of its own; it only declares columns and typed accessors,
 * and the constructors pass table details to DocumentTableAdapter.
 */
using System;
using System.Data;

namespace Nampula.DI.B1.Documents
{
    // extensão fiscal de um documento de marketing (INV12, ...: sufixo + "12"): transporte, volumes, endereços fiscais
    public class DocumentTaxExtension : DocumentTableAdapter
    {
        /// <summary>
        /// Column names for this table, public so outside code can refer to them. Each string is
        /// also the first argument of the matching TableAdapterField below, so changing a name here
        /// changes the name that field carries.
        /// </summary>
        public struct FieldsName
        {
            /// <summary>
            /// Key of the parent document that this row extends. It is the only field here built
            /// with the longer constructor (DbType.Int32, 11, 0, true), the same shape that
            /// DocEntry and LineNum take in the sibling document classes.
            /// </summary>
            public static readonly String DocEntry = "DocEntry";
            public static readonly String ObjectType = "ObjectType";
            /// <summary>
            /// Kept as text here, while Line.Usage is an Int32 column.
            /// </summary>
            public static readonly String MainUsage = "MainUsage";
            public static readonly String Carrier = "Carrier";
            public static readonly String Vehicle = "Vehicle";
            /// <summary>
            /// Vehicle state code. Its field is sized 2, while the party's State, StateB and StateS
            /// fields are sized 3.
            /// </summary>
            public static readonly String VidState = "VidState";
            /// <summary>
            /// Freight mode, per its label. The field holds a single character.
            /// </summary>
            public static readonly String Incoterms = "Incoterms";
            public static readonly String PackDesc = "PackDesc";
            /// <summary>
            /// Package quantity is kept as text, while NoSU, the package numbering, is an Int32.
            /// That is why the two properties differ in type.
            /// </summary>
            public static readonly String QoP = "QoP";
            public static readonly String NoSU = "NoSU";
            public static readonly String Brand = "Brand";
            public static readonly String GrsWeight = "GrsWeight";
            public static readonly String NetWeight = "NetWeight";
            public static readonly String NfRef = "NfRef";
            public static readonly String State = "State";
            /// <summary>
            /// The labels show which identifier each numbered TaxId holds: 0 is the CNPJ, 1 is the
            /// state registration and 4 is the CPF.
            /// </summary>
            public static readonly String TaxId0 = "TaxId0";
            public static readonly String TaxId1 = "TaxId1";
            public static readonly String TaxId4 = "TaxId4";
            /// <summary>
            /// Billing address block (B suffix, "Cobrança" in the labels): street, number,
            /// district, complement, ZIP, city, county, state, country and street type.
            /// </summary>
            public static readonly String StreetB = "StreetB";
            public static readonly String StreetNoB = "StreetNoB";
            public static readonly String BlockB = "BlockB";
            public static readonly String BuildingB = "BuildingB";
            public static readonly String ZipCodeB = "ZipCodeB";
            public static readonly String CityB = "CityB";
            public static readonly String CountyB = "CountyB";
            public static readonly String StateB = "StateB";
            public static readonly String CountryB = "CountryB";
            public static readonly String AddrTypeB = "AddrTypeB";
            /// <summary>
            /// Delivery address block (S suffix, "Entrega" in the labels). It has no city or
            /// country entries, so those two columns exist here only for billing.
            /// </summary>
            public static readonly String StreetS = "StreetS";
            public static readonly String StreetNoS = "StreetNoS";
            public static readonly String BlockS = "BlockS";
            public static readonly String BuildingS = "BuildingS";
            public static readonly String ZipCodeS = "ZipCodeS";
            public static readonly String CountyS = "CountyS";
            public static readonly String StateS = "StateS";
            public static readonly String AddrTypeS = "AddrTypeS";
        }

        /// <summary>
        /// Display labels passed as the second TableAdapterField argument. The struct is private,
        /// so only this class's field initializers can reach it.
        /// </summary>
        private struct FieldsDescription
        {
            public static readonly String DocEntry = "Nº Interno";
            public static readonly String ObjectType = "Tipo de Objeto";
            public static readonly String MainUsage = "Utilização Principal";
            public static readonly String Carrier = "Transportadora";
            public static readonly String Vehicle = "Veículo";
            public static readonly String VidState = "UF do Veículo";
            public static readonly String Incoterms = "Modalidade do Frete";
            public static readonly String PackDesc = "Espécie";
            public static readonly String QoP = "Quantidade de Volumes";
            public static readonly String NoSU = "Numeração";
            public static readonly String Brand = "Marca";
            public static readonly String GrsWeight = "Peso Bruto";
            public static readonly String NetWeight = "Peso Líquido";
            public static readonly String NfRef = "Referência da Nota Fiscal";
            public static readonly String State = "UF";
            /// <summary>
            /// CNPJ, state registration and CPF all get the same width (32) in their fields below.
            /// </summary>
            public static readonly String TaxId0 = "CNPJ";
            public static readonly String TaxId1 = "Inscrição Estadual";
            public static readonly String TaxId4 = "CPF";
            public static readonly String StreetB = "Rua (Cobrança)";
            public static readonly String StreetNoB = "Número (Cobrança)";
            public static readonly String BlockB = "Bairro (Cobrança)";
            public static readonly String BuildingB = "Complemento (Cobrança)";
            public static readonly String ZipCodeB = "CEP (Cobrança)";
            public static readonly String CityB = "Cidade (Cobrança)";
            public static readonly String CountyB = "Município (Cobrança)";
            public static readonly String StateB = "UF (Cobrança)";
            public static readonly String CountryB = "País (Cobrança)";
            public static readonly String AddrTypeB = "Tipo de Logradouro (Cobrança)";
            public static readonly String StreetS = "Rua (Entrega)";
            public static readonly String StreetNoS = "Número (Entrega)";
            public static readonly String BlockS = "Bairro (Entrega)";
            public static readonly String BuildingS = "Complemento (Entrega)";
            public static readonly String ZipCodeS = "CEP (Entrega)";
            public static readonly String CountyS = "Município (Entrega)";
            public static readonly String StateS = "UF (Entrega)";
            public static readonly String AddrTypeS = "Tipo de Logradouro (Entrega)";
        }

        /// <summary>
        /// Field initializers run before the base constructor, so every one of these fields already
        /// exists when DocumentTableAdapter's constructor executes.
        /// </summary>
        private readonly TableAdapterField m_DocEntry = new TableAdapterField(FieldsName.DocEntry, FieldsDescription.DocEntry, DbType.Int32, 11, 0, true);
        /// <summary>
        /// Text columns pass only a number after the label and are read back with GetString.
        /// Numeric columns pass a DbType instead and are read with GetInt32 or GetDecimal.
        /// </summary>
        private readonly TableAdapterField m_ObjectType = new TableAdapterField(FieldsName.ObjectType, FieldsDescription.ObjectType, 20);
        private readonly TableAdapterField m_MainUsage = new TableAdapterField(FieldsName.MainUsage, FieldsDescription.MainUsage, 20);
        private readonly TableAdapterField m_Carrier = new TableAdapterField(FieldsName.Carrier, FieldsDescription.Carrier, 15);
        private readonly TableAdapterField m_Vehicle = new TableAdapterField(FieldsName.Vehicle, FieldsDescription.Vehicle, 20);
        private readonly TableAdapterField m_VidState = new TableAdapterField(FieldsName.VidState, FieldsDescription.VidState, 2);
        /// <summary>
        /// Single-character freight mode code.
        /// </summary>
        private readonly TableAdapterField m_Incoterms = new TableAdapterField(FieldsName.Incoterms, FieldsDescription.Incoterms, 1);
        private readonly TableAdapterField m_PackDesc = new TableAdapterField(FieldsName.PackDesc, FieldsDescription.PackDesc, 100);
        private readonly TableAdapterField m_QoP = new TableAdapterField(FieldsName.QoP, FieldsDescription.QoP, 20);
        /// <summary>
        /// The only integer column here apart from DocEntry.
        /// </summary>
        private readonly TableAdapterField m_NoSU = new TableAdapterField(FieldsName.NoSU, FieldsDescription.NoSU, DbType.Int32);
        private readonly TableAdapterField m_Brand = new TableAdapterField(FieldsName.Brand, FieldsDescription.Brand, 100);
        /// <summary>
        /// Both weights are decimals and are exposed as Decimal properties.
        /// </summary>
        private readonly TableAdapterField m_GrsWeight = new TableAdapterField(FieldsName.GrsWeight, FieldsDescription.GrsWeight, DbType.Decimal);
        private readonly TableAdapterField m_NetWeight = new TableAdapterField(FieldsName.NetWeight, FieldsDescription.NetWeight, DbType.Decimal);
        /// <summary>
        /// The widest text fields in the class, 254, go to the invoice reference and the two
        /// address complements.
        /// </summary>
        private readonly TableAdapterField m_NfRef = new TableAdapterField(FieldsName.NfRef, FieldsDescription.NfRef, 254);
        private readonly TableAdapterField m_State = new TableAdapterField(FieldsName.State, FieldsDescription.State, 3);
        private readonly TableAdapterField m_TaxId0 = new TableAdapterField(FieldsName.TaxId0, FieldsDescription.TaxId0, 32);
        private readonly TableAdapterField m_TaxId1 = new TableAdapterField(FieldsName.TaxId1, FieldsDescription.TaxId1, 32);
        private readonly TableAdapterField m_TaxId4 = new TableAdapterField(FieldsName.TaxId4, FieldsDescription.TaxId4, 32);
        /// <summary>
        /// The billing and delivery groups use matching widths field for field: 100 for street,
        /// number, district and county, 20 for ZIP, 254 for the complement, 3 for the state, and
        /// 100 for the street type.
        /// </summary>
        private readonly TableAdapterField m_StreetB = new TableAdapterField(FieldsName.StreetB, FieldsDescription.StreetB, 100);
        private readonly TableAdapterField m_StreetNoB = new TableAdapterField(FieldsName.StreetNoB, FieldsDescription.StreetNoB, 100);
        private readonly TableAdapterField m_BlockB = new TableAdapterField(FieldsName.BlockB, FieldsDescription.BlockB, 100);
        private readonly TableAdapterField m_BuildingB = new TableAdapterField(FieldsName.BuildingB, FieldsDescription.BuildingB, 254);
        private readonly TableAdapterField m_ZipCodeB = new TableAdapterField(FieldsName.ZipCodeB, FieldsDescription.ZipCodeB, 20);
        private readonly TableAdapterField m_CityB = new TableAdapterField(FieldsName.CityB, FieldsDescription.CityB, 100);
        private readonly TableAdapterField m_CountyB = new TableAdapterField(FieldsName.CountyB, FieldsDescription.CountyB, 100);
        private readonly TableAdapterField m_StateB = new TableAdapterField(FieldsName.StateB, FieldsDescription.StateB, 3);
        /// <summary>
        /// The country code is sized like the state codes (3).
        /// </summary>
        private readonly TableAdapterField m_CountryB = new TableAdapterField(FieldsName.CountryB, FieldsDescription.CountryB, 3);
        private readonly TableAdapterField m_AddrTypeB = new TableAdapterField(FieldsName.AddrTypeB, FieldsDescription.AddrTypeB, 100);
        private readonly TableAdapterField m_StreetS = new TableAdapterField(FieldsName.StreetS, FieldsDescription.StreetS, 100);
        private readonly TableAdapterField m_StreetNoS = new TableAdapterField(FieldsName.StreetNoS, FieldsDescription.StreetNoS, 100);
        private readonly TableAdapterField m_BlockS = new TableAdapterField(FieldsName.BlockS, FieldsDescription.BlockS, 100);
        private readonly TableAdapterField m_BuildingS = new TableAdapterField(FieldsName.BuildingS, FieldsDescription.BuildingS, 254);
        private readonly TableAdapterField m_ZipCodeS = new TableAdapterField(FieldsName.ZipCodeS, FieldsDescription.ZipCodeS, 20);
        private readonly TableAdapterField m_CountyS = new TableAdapterField(FieldsName.CountyS, FieldsDescription.CountyS, 100);
        private readonly TableAdapterField m_StateS = new TableAdapterField(FieldsName.StateS, FieldsDescription.StateS, 3);
        private readonly TableAdapterField m_AddrTypeS = new TableAdapterField(FieldsName.AddrTypeS, FieldsDescription.AddrTypeS, 100);

        /// <summary>
        /// Gives the base only the fixed table name INV12, with no database name or object type.
        /// </summary>
        public DocumentTaxExtension() : base("INV12")
        { }

        /// <summary>
        /// Gives the base the database, the document type and the suffix "12" instead of a whole
        /// table name. This lets one class serve the extension table of each document type.
        /// </summary>
        public DocumentTaxExtension(string pDBName, eDocumentObjectType pObjType) : base(pDBName, pObjType, "12")
        { }

        /// <summary>
        /// Each property is a thin typed view over its field. The getter converts through GetInt32,
        /// GetString or GetDecimal, and the setter stores the value into Value as given. No
        /// validation or cut to the field's declared width happens in these accessors.
        /// </summary>
        public Int32 DocEntry { get => m_DocEntry.GetInt32(); set => m_DocEntry.Value = value; }
        public String ObjectType { get => m_ObjectType.GetString(); set => m_ObjectType.Value = value; }
        public String MainUsage { get => m_MainUsage.GetString(); set => m_MainUsage.Value = value; }
        public String Carrier { get => m_Carrier.GetString(); set => m_Carrier.Value = value; }
        public String Vehicle { get => m_Vehicle.GetString(); set => m_Vehicle.Value = value; }
        public String VidState { get => m_VidState.GetString(); set => m_VidState.Value = value; }
        public String Incoterms { get => m_Incoterms.GetString(); set => m_Incoterms.Value = value; }
        public String PackDesc { get => m_PackDesc.GetString(); set => m_PackDesc.Value = value; }
        public String QoP { get => m_QoP.GetString(); set => m_QoP.Value = value; }
        /// <summary>
        /// Typed Int32 to match the DbType.Int32 field, unlike QoP, which is a String.
        /// </summary>
        public Int32 NoSU { get => m_NoSU.GetInt32(); set => m_NoSU.Value = value; }
        public String Brand { get => m_Brand.GetString(); set => m_Brand.Value = value; }
        /// <summary>
        /// Decimal, matching the DbType.Decimal fields for both weights.
        /// </summary>
        public Decimal GrsWeight { get => m_GrsWeight.GetDecimal(); set => m_GrsWeight.Value = value; }
        public Decimal NetWeight { get => m_NetWeight.GetDecimal(); set => m_NetWeight.Value = value; }
        public String NfRef { get => m_NfRef.GetString(); set => m_NfRef.Value = value; }
        public String State { get => m_State.GetString(); set => m_State.Value = value; }
        public String TaxId0 { get => m_TaxId0.GetString(); set => m_TaxId0.Value = value; }
        public String TaxId1 { get => m_TaxId1.GetString(); set => m_TaxId1.Value = value; }
        public String TaxId4 { get => m_TaxId4.GetString(); set => m_TaxId4.Value = value; }
        /// <summary>
        /// The billing accessors below mirror the B fields one for one.
        /// </summary>
        public String StreetB { get => m_StreetB.GetString(); set => m_StreetB.Value = value; }
        public String StreetNoB { get => m_StreetNoB.GetString(); set => m_StreetNoB.Value = value; }
        public String BlockB { get => m_BlockB.GetString(); set => m_BlockB.Value = value; }
        public String BuildingB { get => m_BuildingB.GetString(); set => m_BuildingB.Value = value; }
        public String ZipCodeB { get => m_ZipCodeB.GetString(); set => m_ZipCodeB.Value = value; }
        public String CityB { get => m_CityB.GetString(); set => m_CityB.Value = value; }
        public String CountyB { get => m_CountyB.GetString(); set => m_CountyB.Value = value; }
        public String StateB { get => m_StateB.GetString(); set => m_StateB.Value = value; }
        public String CountryB { get => m_CountryB.GetString(); set => m_CountryB.Value = value; }
        public String AddrTypeB { get => m_AddrTypeB.GetString(); set => m_AddrTypeB.Value = value; }
        /// <summary>
        /// The delivery accessors have no CityS or CountryS, matching the fields above.
        /// </summary>
        public String StreetS { get => m_StreetS.GetString(); set => m_StreetS.Value = value; }
        public String StreetNoS { get => m_StreetNoS.GetString(); set => m_StreetNoS.Value = value; }
        public String BlockS { get => m_BlockS.GetString(); set => m_BlockS.Value = value; }
        public String BuildingS { get => m_BuildingS.GetString(); set => m_BuildingS.Value = value; }
        public String ZipCodeS { get => m_ZipCodeS.GetString(); set => m_ZipCodeS.Value = value; }
        public String CountyS { get => m_CountyS.GetString(); set => m_CountyS.Value = value; }
        public String StateS { get => m_StateS.GetString(); set => m_StateS.Value = value; }
        public String AddrTypeS { get => m_AddrTypeS.GetString(); set => m_AddrTypeS.Value = value; }
    }
}
