/*
 * Builds a Receiver for one SAP document's partner: the customer, the carrier, or a delivery
 * location. Create picks the card code, then takes the name, tax ids and address either from the
 * document's tax extension or from the partner's bill-to address in CRD1, with its fiscal-ID row
 * and optional user-field phone and e-mail. GetByDeliveryAdddress does the same from a ship-to
 * address. Both end in FillAddress, which resolves the county, the country name and the BACEN
 * code. The BACEN source flag lives in the shared options object, and GetByDeliveryAdddress
 * overwrites it, so it changes how later calls on the same options fill addresses.
 */
using System;
using System.Linq;
using Nampula.DI;
using Nampula.DI.B1.BusinessPartners;
using Nampula.DI.B1.Documents;
using Nampula.DI.B1.Helpers;
using Nampula.DI.SqlDialects;
using TaxOne.DI;
using TaxOne.DI.Entidades;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Processes
{
    // O que o NotaFiscalMapper pede ao ReceiverService para um parceiro da nota (destinatário, transportador, local de entrega);
    // a resposta é um Receiver.
    public class ReceiverOptions
    {
        /// <summary>
        /// UseDocForPartner takes the partner data from the document's tax extension, and only for
        /// non-transporters. IsConsumidor only affects ConsiderarDadosFiscais. The three field
        /// names are CRD1 columns that FillUserFieldsOfAddress reads when UseUserFieldsAdressPn is
        /// set.
        /// </summary>
        public bool UseDocForPartner { get; set; }
        public bool IsConsumidor { get; set; }
        public bool UseBacenCodeForSap { get; set; }
        public bool IsTransporter { get; set; }
        public bool UseClientAsTransporter { get; set; }
        public bool UseUserFieldsAdressPn { get; set; }
        public string UserFieldNameAdressDdd { get; set; }
        public string UserFieldNameAdressTelefone { get; set; }
        public string UserFieldNameAdressEmail { get; set; }
    }

    // Lê do SAP o parceiro de um documento: seus dados, identificadores fiscais (CRD7) e endereço (CRD1, ou a
    // extensão fiscal do próprio documento quando a empresa usa os dados do documento).
    public class ReceiverService
    {
        /// <summary>
        /// Returned by ObterBaceCode when the SAP country is blank, so an address with no country
        /// counts as Brazil.
        /// </summary>
        private const string BACEN_BRASIL = "1058";

        private readonly Document _doc;
        private readonly ReceiverOptions _options;

        public ReceiverService(Document doc, ReceiverOptions options)
        {
            _doc = doc;
            // A null options object becomes the defaults: every flag false and no user-field
            // names. That means the partner's bill-to address and the SAP-to-BACEN table lookup.
            _options = options ?? new ReceiverOptions();
        }

        public Receiver Create()
        {
            // The carrier code from the tax extension is used only for a transporter when
            // UseClientAsTransporter is false. Otherwise, including a transporter with
            // UseClientAsTransporter set, the document's own customer code is used.
            var cardCode = _options.IsTransporter && !_options.UseClientAsTransporter ? _doc.TaxExtension.Carrier : _doc.CardCode;
            var partner = B1Helper.GetBusinessPartner(cardCode, _doc.DBName);
            var receiver = NewReceiver(partner);

            if (_options.UseDocForPartner && !_options.IsTransporter)
            {
                var tax = _doc.TaxExtension;
                // The partner's name is kept when the document has none. Tax ids 2, 3, 5 and 8
                // stay empty on this path.
                receiver.CardName = string.IsNullOrEmpty(_doc.CardName) ? receiver.CardName : _doc.CardName;
                receiver.TaxId0 = tax.TaxId0 ?? string.Empty;
                receiver.TaxId1 = tax.TaxId1 ?? string.Empty;
                receiver.TaxId4 = tax.TaxId4 ?? string.Empty;
                FillAddress(receiver, tax.AddrTypeB, tax.StreetB, tax.StreetNoB, tax.BuildingB, tax.BlockB, tax.ZipCodeB, tax.CountyB, tax.StateB, tax.CountryB);
            }
            else
            {
                // For a transporter this is the partner's default bill-to address. If the partner
                // wasn't found this is null, and GetAddress falls back to the first bill-to
                // address.
                var addressName = _options.IsTransporter ? partner?.BillToDef : _doc.PayToCode;
                var address = GetAddress(cardCode, addressName, eAdresType.atBillTo);
                // This runs even without an address. With a null name it matches a fiscal row
                // whose Address is null, or else the partner-level row.
                FillFiscalIds(receiver, cardCode, address?.Address);
                if (address != null)
                {
                    receiver.AddressName = address.Address;
                    FillAddress(receiver, address.AddrType, address.Street, address.StreetNo, address.Building, address.Block, address.ZipCode, address.County, address.State, address.Country);
                    FillUserFieldsOfAddress(receiver, cardCode, address.Address);
                }
            }

            // Always true for non-consumers. For a consumer with empty TaxId0 and TaxId4 it is
            // false, and true once either holds a value.
            receiver.ConsiderarDadosFiscais = !_options.IsConsumidor || !string.IsNullOrWhiteSpace(receiver.TaxId0) || !string.IsNullOrWhiteSpace(receiver.TaxId4);
            return receiver;
        }

        /// <summary>
        /// Without a partner, the document's customer is used. Unlike Create, no user fields are
        /// read, and the name always comes from the partner.
        /// </summary>
        public Receiver GetByDeliveryAdddress(BusinessPartner partner, string addressName, bool considerarCodigoBacenDoSap, string descricao)
        {
            var cardCode = partner?.CardCode ?? _doc.CardCode;
            var address = GetAddress(cardCode, addressName, eAdresType.atShipTo);
            if (address == null)
            {
                // Thrown only when the partner has no ship-to address at all, because GetAddress
                // already falls back to the first one.
                throw new Exception($"Endereço de {descricao} [{addressName}] não encontrado no parceiro [{cardCode}].");
            }

            var receiver = NewReceiver(partner ?? B1Helper.GetBusinessPartner(cardCode, _doc.DBName));
            FillFiscalIds(receiver, cardCode, address.Address);
            // This writes into the options object shared with the caller, so every later
            // FillAddress on these options uses this value.
            _options.UseBacenCodeForSap = considerarCodigoBacenDoSap;
            FillAddress(receiver, address.AddrType, address.Street, address.StreetNo, address.Building, address.Block, address.ZipCode, address.County, address.State, address.Country);
            return receiver;
        }

        // Código BACEN de um país do SAP: o próprio código do SAP quando a empresa cadastra os países pelo código BACEN,
        // senão a tabela BacenCountry.
        public string ObterBaceCode(string countryCode, bool considerarCodigoBacenDoSap)
        {
            if (string.IsNullOrWhiteSpace(countryCode))
            {
                return BACEN_BRASIL;
            }

            if (considerarCodigoBacenDoSap)
            {
                // When the company keeps SAP country codes as BACEN codes, the trimmed SAP code is
                // returned unchanged.
                return countryCode.Trim();
            }

            var pais = DBTaxOne.CreateObject<BacenCountry>();
            pais.Id = countryCode.Trim();
            // A country missing from BacenCountry yields an empty code, not the Brazil default.
            return pais.GetByKey() ? pais.BacenCode : string.Empty;
        }

        private static Receiver NewReceiver(BusinessPartner partner)
        {
            // Every string starts empty, so later steps and consumers never see null.
            // ConsiderarDadosFiscais starts true and only Create recomputes it.
            var e = string.Empty;
            return new Receiver
            {
                CardCode = partner?.CardCode ?? e,
                CardName = partner?.CardName ?? e,
                CardFName = partner?.CardFName ?? e,
                EMail = partner?.E_Mail ?? e,
                Phone1 = partner?.Phone1 ?? e,
                Phone2 = partner?.Phone2 ?? e,
                TaxId0 = e, TaxId1 = e, TaxId2 = e, TaxId3 = e, TaxId4 = e, TaxId5 = e, TaxId8 = e,
                AddrType = e, Street = e, StreetNo = e, Building = e, Block = e, ZipCode = e, County = e,
                IbgeCode = e, CountyName = e, State = e, BacenCode = e, CountryName = e, CountryId = e, AddressName = e,
                ConsiderarDadosFiscais = true
            };
        }

        private BusinessPartnerAddress GetAddress(string cardCode, string addressName, eAdresType type)
        {
            // The named address of the given type comes first. When the name is empty or not
            // found, the partner's first address of that type is used. The result is null if the
            // partner has none.
            if (!string.IsNullOrEmpty(addressName))
            {
                var address = B1Helper.GetBusinessPartnerAddress(cardCode, addressName, type, _doc.DBName);
                if (address != null)
                {
                    return address;
                }
            }

            return cardCode.GetBusinessPartnerAddress(type, _doc.DBName)?.FirstOrDefault();
        }

        private void FillFiscalIds(Receiver receiver, string cardCode, string addressName)
        {
            var fiscais = B1Helper.GetAll<BusinessPartnerFiscalID>(_doc.DBName,
                new System.Collections.Generic.KeyValuePair<string, object>(BusinessPartnerFiscalID.FieldsName.CardCode, cardCode));
            // The fiscal row tied to this address wins, then the row with no address. With
            // neither, the receiver keeps its current tax ids. Only ids 0, 1, 4 and 5 are copied.
            var fiscal = fiscais.FirstOrDefault(c => c.Address == addressName) ?? fiscais.FirstOrDefault(c => string.IsNullOrEmpty(c.Address));
            if (fiscal == null)
            {
                return;
            }

            receiver.TaxId0 = fiscal.TaxId0 ?? string.Empty;
            receiver.TaxId1 = fiscal.TaxId1 ?? string.Empty;
            receiver.TaxId4 = fiscal.TaxId4 ?? string.Empty;
            receiver.TaxId5 = fiscal.TaxId5 ?? string.Empty;
        }

        private void FillAddress(Receiver receiver, string addrType, string street, string streetNo, string building, string block,
            string zipCode, string county, string state, string country)
        {
            receiver.AddrType = addrType ?? string.Empty;
            receiver.Street = street ?? string.Empty;
            receiver.StreetNo = streetNo ?? string.Empty;
            receiver.Building = building ?? string.Empty;
            receiver.Block = block ?? string.Empty;
            receiver.ZipCode = zipCode ?? string.Empty;
            receiver.State = state ?? string.Empty;
            receiver.County = county ?? string.Empty;
            receiver.CountryId = country ?? string.Empty;

            // County holds the SAP county AbsId as text, and only a positive number triggers the
            // lookup. Otherwise CountyId, IbgeCode and CountyName keep their previous values.
            if (int.TryParse(county, out var absId) && absId > 0)
            {
                receiver.CountyId = absId;
                var municipio = B1Helper.GetCounty(absId, _doc.DBName);
                receiver.IbgeCode = municipio?.IbgeCode ?? string.Empty;
                receiver.CountyName = municipio?.Name ?? string.Empty;
            }

            // An empty country skips the name lookup, but ObterBaceCode still runs and returns the
            // Brazil code.
            var pais = string.IsNullOrEmpty(country) ? null : B1Helper.GetCountry(country, _doc.DBName);
            receiver.CountryName = pais?.Name ?? string.Empty;
            receiver.BacenCode = ObterBaceCode(country, _options.UseBacenCodeForSap);
        }

        // Telefone e e-mail guardados em campos de usuário do endereço do parceiro (CRD1), quando a empresa assim define.
        private void FillUserFieldsOfAddress(Receiver receiver, string cardCode, string addressName)
        {
            if (!_options.UseUserFieldsAdressPn)
            {
                return;
            }

            var ddd = LerCampoDoEndereco(cardCode, addressName, _options.UserFieldNameAdressDdd);
            var telefone = LerCampoDoEndereco(cardCode, addressName, _options.UserFieldNameAdressTelefone);
            var email = LerCampoDoEndereco(cardCode, addressName, _options.UserFieldNameAdressEmail);

            // The phone is replaced only when the number field has a value. The DDD goes to Phone1
            // and the number to Phone2, even if the DDD is empty.
            if (!string.IsNullOrEmpty(telefone))
            {
                receiver.Phone1 = ddd;
                receiver.Phone2 = telefone;
            }

            if (!string.IsNullOrEmpty(email))
            {
                receiver.EMail = email;
            }
        }

        private string LerCampoDoEndereco(string cardCode, string addressName, string campo)
        {
            // A blank field name means no query, so unconfigured fields come back empty.
            if (string.IsNullOrWhiteSpace(campo))
            {
                return string.Empty;
            }

            var dialect = SqlDialectFactory.Generator;
            // Single quotes in the card code and address name are doubled inside the literals. The
            // row read is always the bill-to address ('B'), matching the address Create passes in.
            var sql = $"Select {dialect.SetQuote(campo)} From {dialect.MakeFullTableName(_doc.DBName, "CRD1")} " +
                      $"Where {dialect.SetQuote("CardCode")} = '{cardCode.Replace("'", "''")}' And {dialect.SetQuote("Address")} = '{(addressName ?? string.Empty).Replace("'", "''")}' " +
                      $"And {dialect.SetQuote("AdresType")} = 'B'";
            return Connection.Instance.SqlExecuteScalar<string>(sql).SafeTrim();
        }
    }
}
