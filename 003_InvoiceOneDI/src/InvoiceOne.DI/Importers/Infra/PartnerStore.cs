/*
 * Finds, creates and updates business partners in an SAP Business One company database for the
 * importer. Tax-id lookups build raw SQL in a SQL Server or HANA form, chosen by
 * Connection.Instance.IsHana, over CRD7 joined to OCRD. They strip punctuation from both the input
 * and the stored TaxId0/TaxId4 values, then load the matched partner through B1Helper. Updates and
 * inserts use the DI API BusinessPartners object inside a ConnTrans, and commit only when the DI
 * call returns zero. Creation runs only when the receipt setting enables automatic registration,
 * and fills series, type, phones, addresses, tax ids, payment methods and user fields before Add.
 */
using Nampula.DI;
using Nampula.DI.B1.BusinessPartners;
using Nampula.DI.B1.Helpers;
using SAPbobsCOM;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TaxOne.DI.Helpers;
using TaxOne.DI.Sbo;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;

namespace InvoiceOne.DI.Importers.Infra
{
    /// <summary>
    /// Keeps no instance state; every method works from its arguments, the shared
    /// Connection.Instance and the static logger.
    /// </summary>
    internal class PartnerStore {

        static readonly ILog Log = LogFactory.GetLog<PartnerStore>();

        /// <summary>
        /// Returns null for a blank tax id before any query runs. Otherwise it normalises the id,
        /// runs an exact-match query, picks one CardCode and loads the full partner. If no code is
        /// chosen it returns null. The start log shows the id as received, before normalisation.
        /// </summary>
        public BusinessPartner GetPartnerBy(string pCompanyDb, eCardType pCardType, string taxId, bool desconsiderarPnInativo = false) {
            Log.DebugFormat("[INICIO] Buscando o parceiro de negócio [{0}] com o CNPJ ou o CPF [{1}]", pCardType, taxId);

            if (string.IsNullOrWhiteSpace(taxId))
            {
                return null;
            }

            // Removing these characters lets a formatted input such as "12.345.678/0001-90" become
            // "12345678000190", so it compares equal to stored ids that the SQL Replace chain
            // strips the same way.
            taxId = taxId.RemoveCharacter(@"-.,/\()[]”", "");

            var strQuery = this.GetPartnerQuery(pCompanyDb, pCardType, taxId);
            var result = Connection.Instance.SqlServerQuery(strQuery);

            // The query orders rows by CardCode, so the "first row" chosen here is the lowest
            // matching code.
            var cardCode = this.ObterCardCode(result, desconsiderarPnInativo);

            var bp = !string.IsNullOrWhiteSpace(cardCode)
                            ? B1Helper.GetBusinessPartner(cardCode, pCompanyDb)
                            : null;

            Log.DebugFormat("[FIM] Parceiro de negócio encontrado foi [{0}]", cardCode);

            return bp;
        }

        /// <summary>
        /// Returns an empty string when the table has no rows. With desconsiderarPnInativo it
        /// prefers the first row whose Status is "Y"; otherwise, or when no row is "Y", it takes
        /// the first row. Example: rows C002 (N) and C005 (Y) give C005 with the flag set and C002
        /// without it.
        /// </summary>
        private string ObterCardCode(DataTable cardCodes, bool desconsiderarPnInativo)
        {
            var cardCode = string.Empty;

            if (cardCodes != null && cardCodes.Rows.Count == 0)
            {
                return cardCode;
            }

            if (desconsiderarPnInativo)
            {
                // The ?. operator yields null when no row has status "Y", and the IsNullOrEmpty
                // check below then falls back to the first row.
                cardCode = cardCodes.Select().FirstOrDefault(c => c["Status"].To<string>() == "Y")?["CardCode"].To<string>();
            }

            if (string.IsNullOrEmpty(cardCode))
            {
                cardCode = cardCodes.Select().FirstOrDefault()["CardCode"].To<string>();
            }

            return cardCode;
        }

        /// <summary>
        /// Returns the matching card codes, not a number. The list is filled only when more than
        /// one row matches, so zero or one match both give an empty list. Example: three partners
        /// whose ids start with the given digits give a list of three codes and a log line joining
        /// them.
        /// </summary>
        public List<string> GetPartnerListCount(string pCompanyDb, eCardType pCardType, string taxId) {
            Log.DebugFormat("[INICIO] Buscando quantidade de parceiro(s) de negócio [{0}] com o CNPJ ou o CPF [{1}]", pCardType, taxId);

            // This line has no blank check, unlike GetPartnerBy, so a null tax id goes straight
            // into RemoveCharacter.
            taxId = taxId.RemoveCharacter(@"-.,/\()[]”", "");

            var strQuery = this.GetPartnerQueryCount(pCompanyDb, pCardType, taxId);
            var result = Connection.Instance.SqlServerQuery(strQuery);

            var cardCodesList = new List<string>();
            if (result.Rows.Count > 1) {

                for (int i = 0; i < result.Rows.Count; i++)
                {
                    cardCodesList.Add(result.Rows[i][0].ToString());
                }


                var listOfCardCodes = string.Join(", ", cardCodesList.Select(x => x));

                Log.DebugFormat("[FIM] Quantidade de Parceiro(s) de negócio encontrado foi [{0}] CNPJ: {1} | Codigos: [{2}]", result.Rows.Count, taxId, listOfCardCodes);
            }

            return cardCodesList;
        }

        /// <summary>
        /// Doubles single quotes so the value stays inside a SQL string literal; for example
        /// O'Brien becomes O''Brien. A null input returns null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Builds the exact-match lookup. It keeps only CRD7 rows with an empty Address, filters on
        /// card type, and accepts a match on either TaxId0 or TaxId4 after punctuation is stripped.
        /// pCompanyDb is formatted into the identifiers as given. OCRD.validFor is returned as
        /// Status for ObterCardCode.
        /// </summary>
        private string GetPartnerQuery(string pCompanyDb, eCardType pCardType, string taxId) {


            if (!Connection.Instance.IsHana)
            {
                // SQL Server form: bracketed names, the database..table prefix, and with(nolock)
                // so the read does not take shared locks.
                return string.Format(@"Select T0.CardCode, T1.ValidFor as Status From [{0}]..[CRD7] T0 with(nolock) Inner Join [{0}]..OCRD T1 with(nolock) On T0.CardCode = T1.CardCode Where T0.Address = '' And T1.CardType = '{1}' AND (
	Replace(Replace(Replace(Replace(Replace(Replace(Replace(Replace(Replace(Replace(Replace(T0.TaxId0,
        '@',''), '-',''),'.',''),',',''),'/',''),'\',''),'(',''),')',''),'[',''),']',''),'”','') = '{2}'
     or
	Replace(Replace(Replace(Replace(Replace(Replace(Replace(Replace(Replace(Replace(Replace(T0.TaxId4,
        '@',''),'-',''),'.',''),',',''),'/',''),'\',''),'(',''),')',''),'[',''),']',''),'”','') = '{2}') ORDER BY CardCode",
                                pCompanyDb,
                                pCardType.ToStringEnum(),
                                EscapeSql(taxId));
            }

            // HANA form of the same query, with double-quoted identifiers and "schema".table
            // naming in place of brackets and nolock.
            return string.Format(@"Select T0.""CardCode"", T1.""validFor"" as ""Status"" From ""{0}"".""CRD7"" T0 
                        Inner Join ""{0}"".OCRD T1 On T0.""CardCode"" = T1.""CardCode"" Where T0.""Address"" = '' 
                        And T1.""CardType"" = '{1}' AND (
                        Replace(Replace(Replace(Replace(Replace(Replace(Replace(Replace(Replace(Replace(Replace(T0.""TaxId0"",
                        '@',''), '-',''),'.',''),',',''),'/',''),'',''),'(',''),')',''),'[',''),']',''),'”','') = '{2}'
                        or
                        Replace(Replace(Replace(Replace(Replace(Replace(Replace(Replace(Replace(Replace(Replace(T0.""TaxId4"",
                        '@',''),'-',''),'.',''),',',''),'/',''),'',''),'(',''),')',''),'[',''),']',''),'”','') = '{2}') ORDER BY ""CardCode""",
                                pCompanyDb,
                                pCardType.ToStringEnum(),
                                EscapeSql(taxId));
        }

        /// <summary>
        /// Same joins and filters as GetPartnerQuery, but each id is compared with LIKE '{2}%'.
        /// This makes it a prefix match: "12345678" matches any stored id that starts with those
        /// digits once stripped. It has no ORDER BY and no status column.
        /// </summary>
        private string GetPartnerQueryCount(string pCompanyDb, eCardType pCardType, string taxId)
        {


            if (!Connection.Instance.IsHana)
            {
                return string.Format(@"Select T0.CardCode From [{0}]..[CRD7] T0 with(nolock) Inner Join [{0}]..OCRD T1 with(nolock) On T0.CardCode = T1.CardCode Where T0.Address = '' And T1.CardType = '{1}' AND (
	Replace(Replace(Replace(Replace(Replace(Replace(Replace(Replace(Replace(Replace(Replace(T0.TaxId0,
        '@',''), '-',''),'.',''),',',''),'/',''),'\',''),'(',''),')',''),'[',''),']',''),'”','') Like '{2}%'
     or
	Replace(Replace(Replace(Replace(Replace(Replace(Replace(Replace(Replace(Replace(Replace(T0.TaxId4,
        '@',''),'-',''),'.',''),',',''),'/',''),'\',''),'(',''),')',''),'[',''),']',''),'”','') Like '{2}%') ",
                                pCompanyDb,
                                pCardType.ToStringEnum(),
                                EscapeSql(taxId));
            }

            return string.Format(@"Select T0.""CardCode"" From ""{0}"".""CRD7"" T0 
                        Inner Join ""{0}"".OCRD T1 On T0.""CardCode"" = T1.""CardCode"" Where T0.""Address"" = '' 
                        And T1.""CardType"" = '{1}' AND (
                        Replace(Replace(Replace(Replace(Replace(Replace(Replace(Replace(Replace(Replace(Replace(T0.""TaxId0"",
                        '@',''), '-',''),'.',''),',',''),'/',''),'',''),'(',''),')',''),'[',''),']',''),'”','') Like '{2}%'
                        or
                        Replace(Replace(Replace(Replace(Replace(Replace(Replace(Replace(Replace(Replace(Replace(T0.""TaxId4"",
                        '@',''),'-',''),'.',''),',',''),'/',''),'',''),'(',''),')',''),'[',''),']',''),'”','') Like '{2}%') ",
                                pCompanyDb,
                                pCardType.ToStringEnum(),
                                EscapeSql(taxId));
        }

        /// <summary>
        /// Returns null for a blank name. Otherwise it queries through the TableQuery layer with
        /// equality filters on card type and exact CardName, and returns the first hit or null.
        /// </summary>
        public BusinessPartner GetPartnerByName(string pCompanyDb, eCardType pCardType, string cardName)
        {
            Log.DebugFormat("[INICIO] Buscando o parceiro de negócio [{0}] com o nome [{1}]", pCardType, cardName);

            if (string.IsNullOrWhiteSpace(cardName))
            {
                return null;
            }

            var bp = new BusinessPartner(pCompanyDb);
            var query = new TableQuery(bp);

            query.Where.Add(new QueryParam(bp.Collumns[BusinessPartner.FieldsName.CardType], pCardType.ToStringEnum()));
            query.Where.Add(new QueryParam(bp.Collumns[BusinessPartner.FieldsName.CardName], cardName));

            var bpRetorno = bp.FillCollection<BusinessPartner>(query).FirstOrDefault();

            // A throwaway BusinessPartner stands in when nothing is found, so the log line can
            // read CardCode without dereferencing null.
            Log.DebugFormat("[FIM] Parceiro de negócio encontrado foi [{0}]", (bpRetorno ?? new BusinessPartner()).CardCode);

            return bpRetorno;
        }

        /// <summary>
        /// Has no blank check, so an empty code is passed to the query as is. Returns the first
        /// partner with that CardCode, or null.
        /// </summary>
        public BusinessPartner GetPartnerByCardCode(string pCompanyDb, string cardCode)
        {
            var bp = new BusinessPartner(pCompanyDb);
            var query = new TableQuery(bp);

            query.Where.Add(new QueryParam(bp.Collumns[BusinessPartner.FieldsName.CardCode], cardCode));

            return bp.FillCollection<BusinessPartner>(query).FirstOrDefault();
        }

        internal void UpdateOrAddShipToAddress(int companyId, Processes.Receiver businessPartner)
        {
            this.Update(companyId, businessPartner, FillAddress);
        }

        internal void UpdateFiscalIds(int companyId, Processes.Receiver receiver)
        {
            Update(companyId, receiver, FillFiscalIds);
        }

        internal void UpdateNameAndPhone(int companyId, Processes.Receiver receiver)
        {
            Update(companyId, receiver, FillNameAndPhone);
        }

        /// <summary>
        /// Runs all three fillers on one DI object in the order fiscal ids, name/phone, address, so
        /// a single Update call and one commit cover every change.
        /// </summary>
        internal void UpdateAll(int companyId, Processes.Receiver receiver)
        {
            Update(companyId, receiver, FillFiscalIds, FillNameAndPhone, FillAddress);
        }

        /// <summary>
        /// Loads the partner by receiver.CardCode and applies each fill delegate in array order to
        /// that same object before one Update call. A non-zero result goes to ThrowLastError, and
        /// Commit is reached only after a zero result. With no delegates, Update still runs with no
        /// changes.
        /// </summary>
        private void Update(int companyId, Processes.Receiver receiver, params Action<BusinessPartners, Processes.Receiver, int>[] fill)
        {
            using (var conn = new ConnTrans())
            {
                var c = CompanyExtentions.Connect(companyId);

                // The receiver must carry the CardCode of an existing partner, because the partner
                // is loaded by that code before any filler runs.
                var partners = CompanyExtentions.GetSboPartner(c, receiver.CardCode);

                foreach (var f in fill)
                {
                    f.Invoke(partners, receiver, companyId);
                }

                var result = partners.Update();

                if (result != 0)
                {
                    CompanyExtentions.ThrowLastError(c, "Erro ao atualizar dados do parceiro");
                }

                conn.Commit();
            }
        }

        /// <summary>
        /// Treats a CnaeId of -1 as "not informed" and leaves the CNAE code unchanged. A blank tax
        /// id is skipped, so an update never clears a stored value.
        /// </summary>
        private void FillFiscalIds(BusinessPartners partners, Processes.Receiver receiver, int companyId)
        {
            if (receiver.CnaeId != -1)
            {
                partners.FiscalTaxID.CNAECode = receiver.CnaeId;
            }

            if (!string.IsNullOrWhiteSpace(receiver.TaxId0)) 
                partners.FiscalTaxID.TaxId0 = receiver.TaxId0;

            if (!string.IsNullOrWhiteSpace(receiver.TaxId1))
                partners.FiscalTaxID.TaxId1 = receiver.TaxId1;

            if (!string.IsNullOrWhiteSpace(receiver.TaxId2))
                partners.FiscalTaxID.TaxId2 = receiver.TaxId2;

            if (!string.IsNullOrWhiteSpace(receiver.TaxId3))
                partners.FiscalTaxID.TaxId3 = receiver.TaxId3;

            if (!string.IsNullOrWhiteSpace(receiver.TaxId4))
                partners.FiscalTaxID.TaxId4 = receiver.TaxId4;
        }

        /// <summary>
        /// Suppliers get their billing address updated; every other card type gets its shipping
        /// address updated.
        /// </summary>
        private void FillAddress(BusinessPartners partner, Processes.Receiver businessPartner, int companyId)
        {
            var rs = DBInvOne.GetByKey<ReceiptSetting>(companyId, "Configuração de Recebimento");
            var addrType = BoAddressType.bo_ShipTo;

            if (partner.CardType == BoCardTypes.cSupplier)
            {
                addrType = BoAddressType.bo_BillTo;
            }

            FillAddress(partner, businessPartner, addrType, companyId);
        }

        /// <summary>
        /// Looks for an address line that has both the same type and the same name, and edits it in
        /// place when found. If none matches, a new line is added only when there are several lines
        /// or the single line already has a name. A lone unnamed line is reused. Example: one line
        /// named "ENTREGA" while the receiver says "COBRANCA" leads to Add.
        /// </summary>
        private void FillAddress(BusinessPartners partner, Processes.Receiver businessPartner, BoAddressType addressType, int companyId)
        {
            var index = -1;

            for (var i = 0; i < partner.Addresses.Count; i++)
            {
                partner.Addresses.SetCurrentLine(i);

                if (partner.Addresses.AddressType == addressType &&
                    partner.Addresses.AddressName == businessPartner.AddressName)
                {
                    index = i;
                    break;
                }
            }

            if (index == -1)
            {
                if (partner.Addresses.Count > 1 ||
                    (partner.Addresses.Count == 1 && !string.IsNullOrEmpty(partner.Addresses.AddressName)))
                {
                    partner.Addresses.Add();
                }
            }
            else
            {
                partner.Addresses.SetCurrentLine(index);
            }

            // Writing type and name on a new or reused line lets the next update find this line by
            // the same pair.
            partner.Addresses.AddressType = addressType;
            partner.Addresses.AddressName = businessPartner.AddressName;
            partner.Addresses.Block = businessPartner.Block;
            partner.Addresses.BuildingFloorRoom = businessPartner.Building;
            partner.Addresses.City = businessPartner.CountyName;

            // Pega a lista de países para colocar a descrição.
            var countries = CountryMapper.LoadCountriesFromOcry(companyId);

            // Não altera o País, caso o ERP não encontre o País
            var bacenCode = businessPartner.BacenCode?.Trim();
            // Country codes are trimmed before the lookup, so a padded code still matches its key
            // in the OCRY map.
            if (!string.IsNullOrWhiteSpace(bacenCode) && countries.TryGetValue(bacenCode, out var countryName))
            {
                partner.Addresses.Country = countryName;
            }

            // A CountyId of 0 counts as not informed and keeps the stored county.
            if (businessPartner.CountyId != 0)
            {
                partner.Addresses.County = businessPartner.CountyId.ToString();
            }

            if (!string.IsNullOrWhiteSpace(businessPartner.State))
            {
                partner.Addresses.State = businessPartner.State;
            }

            // Unlike county, state and country, these fields are always overwritten, even when the
            // receiver value is empty.
            partner.Addresses.Street = businessPartner.Street;
            partner.Addresses.StreetNo = businessPartner.StreetNo;
            partner.Addresses.TypeOfAddress = businessPartner.AddrType;
            partner.Addresses.ZipCode = businessPartner.ZipCode;
        }

        /// <summary>
        /// Only non-blank values overwrite, so missing name or phone data keeps what the partner
        /// already has.
        /// </summary>
        private void FillNameAndPhone(BusinessPartners partner, Processes.Receiver businessPartner, int companyId)
        {
            if (!string.IsNullOrWhiteSpace(businessPartner.CardName))
                partner.CardName = businessPartner.CardName;

            if (!string.IsNullOrWhiteSpace(businessPartner.CardFName))
                partner.CardForeignName = businessPartner.CardFName;

            if (!string.IsNullOrWhiteSpace(businessPartner.Phone1))
                partner.Phone1 = businessPartner.Phone1;

            if (!string.IsNullOrWhiteSpace(businessPartner.Phone2))
                partner.Phone2 = businessPartner.Phone2;
        }

        public void AddPatnerBussiness(Companies.CompanySource company, Processes.Receiver receiver, InOrOutEnum isOutPut, List<ReceiptSettingUserField> campos)
        {
            this.FillPartnerToAdd(company, receiver, isOutPut, campos);
        }

        /// <summary>
        /// Loads the receipt setting, connects and creates an empty BusinessPartners object. It
        /// then returns without adding anything when CadastrarPnXmlAutomatico is off. Series must
        /// be set before the other fields and before Add.
        /// </summary>
        public void FillPartnerToAdd(Companies.CompanySource company, Processes.Receiver receiver, InOrOutEnum isOutPut, List<ReceiptSettingUserField> campos)
        {
            // Pega as Configurações do XML - Receipt
            var setting = DBInvOne.GetByKey<ReceiptSetting>(company.Id, "Configuração de Recebiemnto");

            var CompanySource = CompanyExtentions.Connect(company.Id);
            var parcerio = (BusinessPartners)CompanySource.GetBusinessObject(BoObjectTypes.oBusinessPartners);

            if (!setting.CadastrarPnXmlAutomatico)
            {
                return;
            }

            DefinirSeries(parcerio, setting, isOutPut);

            PreencherParceiroNovo(parcerio, company, receiver, setting, isOutPut, campos);

            this.Add(parcerio, company.Id);
        }

        /// <summary>
        /// Entrada makes the partner a supplier and Saida a customer; any other value keeps the
        /// object's default type. TaxId0 and TaxId4 pass through FormataCpfCnpj only when present,
        /// while TaxId1 is copied as is. User fields are written last.
        /// </summary>
        private void PreencherParceiroNovo(BusinessPartners parcerio, Companies.CompanySource company, Processes.Receiver receiver, ReceiptSetting setting, InOrOutEnum isOutPut, List<ReceiptSettingUserField> campos)
        {
            List<MeioDePagamento> meiosDePagamento = ObterMeioDePagamentos(company, isOutPut);

            parcerio.CardName = receiver.CardName;

            if (isOutPut == InOrOutEnum.Entrada)
            {
                parcerio.CardType = BoCardTypes.cSupplier;
            }

            if (isOutPut == InOrOutEnum.Saida)
            {
                parcerio.CardType = BoCardTypes.cCustomer;
            }

            this.DefinirPhones(parcerio, receiver);

            parcerio.EmailAddress = receiver.EMail;
            parcerio.CardForeignName = receiver.CardFName;

            this.DefinirEnderecos(parcerio, receiver, setting);

            if(!string.IsNullOrEmpty(receiver.TaxId0))
            {
                parcerio.FiscalTaxID.TaxId0 = receiver.TaxId0.FormataCpfCnpj();
            }

            if(!string.IsNullOrEmpty(receiver.TaxId4))
            {
                parcerio.FiscalTaxID.TaxId4 = receiver.TaxId4.FormataCpfCnpj();
            }
            
            parcerio.FiscalTaxID.TaxId1 = receiver.TaxId1;
            parcerio.HouseBank = "-1";
            parcerio.HouseBankCountry = string.Empty;
            parcerio.HierarchicalDeduction = BoYesNoEnum.tNO;


            if(setting.IncluirFormasDePagamentoNoPn)
            {
                var primeiraVez = true;
                foreach (var m in meiosDePagamento)
                {
                    if (!primeiraVez)
                    {
                        parcerio.BPPaymentMethods.Add();
                    }

                    parcerio.BPPaymentMethods.PaymentMethodCode = m.Codigo;

                    primeiraVez = false;
                }
            }

            foreach (var campo in campos)
            {
                AddCampoDeUsuario(parcerio.UserFields, campo.UserFieldName, campo.UserFieldValue);
            }
        }

        /// <summary>
        /// Entrada reads OPYM rows of type "O"; any other direction reads type "I". The SQL is
        /// written in SQL Server syntax and passed through ConvertSql. A failing query or no rows
        /// returns an empty list, so the partner gets no payment methods. A null code becomes an
        /// empty string.
        /// </summary>
        private List<MeioDePagamento> ObterMeioDePagamentos(Companies.CompanySource company, InOrOutEnum isOutPut)
        {
            var meiosDePagamento = new List<MeioDePagamento>();
            var tipoPagamento = isOutPut == InOrOutEnum.Entrada ? "O" : "I";
            var sql = ConvertExtension.ConvertSql(@"Select [PayMethCod] From [" + company.CompanyDb + @"]..[OPYM] Where [Type]  = '" + tipoPagamento + "' ");

            var result = new DataTable();

            try
            {
                result = Connection.Instance.SqlServerQuery(sql);
            }
            catch (Exception)
            {
                return meiosDePagamento;
            }

            if (result.Rows.Count <= 0)
            {
                return meiosDePagamento;
            }

            meiosDePagamento = result
                                    .AsEnumerable()
                                    .Select(
                                        item =>
                                            new MeioDePagamento
                                            {
                                                Codigo = (item.IsNull("PayMethCod") ? string.Empty : item.Field<string>("PayMethCod"))
                                            }
                                        )
                                    .ToList();

            return meiosDePagamento;
        }

        /// <summary>
        /// Writes the value into the field named "U_" plus the given name. Null values are skipped.
        /// Any exception, such as a field missing in the company, is swallowed, so one bad field
        /// does not stop the partner from being created.
        /// </summary>
        private static void AddCampoDeUsuario(UserFields userFields, string userField, System.Object value)
        {
            try
            {
                if(value != null)
                {
                    userFields.Fields.Item("U_" + userField).Value = value;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Writes two address lines from the same receiver data. The first uses the setting's
        /// billing name as BillTo, and the second uses its shipping name as ShipTo. Add after each
        /// line moves the cursor to a fresh line for the next pass.
        /// </summary>
        private void DefinirEnderecos(BusinessPartners parceiro, Processes.Receiver receiver, ReceiptSetting setting)
        {
            var addrTypeList = new List<string>();

            addrTypeList.Add(setting.EnderecoCobrancaPN);
            addrTypeList.Add(setting.EnderecoEntregaPN);

            var index = 0;
            // Runs before the loop so receiver.AddrType is filled from the street when it was
            // empty, and both lines then get it.
            receiver.FillAddrTypeByStreetIfNull();
            foreach (var item in addrTypeList)
            {
                parceiro.Addresses.AddressName = item;

                // index is an int here, so this branch covers only the first pass and the index !=
                // 0 branch covers every later pass.
                if (index.IsZeroOrNull())
                {
                    parceiro.Addresses.AddressType = BoAddressType.bo_BillTo;
                }

                if (index != 0)
                {
                    parceiro.Addresses.AddressType = BoAddressType.bo_ShipTo;
                }

                parceiro.Addresses.TypeOfAddress = receiver.AddrType;
                parceiro.Addresses.Street = receiver.Street;
                parceiro.Addresses.StreetNo = receiver.StreetNo;
                parceiro.Addresses.BuildingFloorRoom = receiver.Building;
                parceiro.Addresses.ZipCode = receiver.ZipCode;
                parceiro.Addresses.Block = receiver.Block;
                parceiro.Addresses.City = receiver.CountyName;
                parceiro.Addresses.State = receiver.State;
                parceiro.Addresses.County = receiver.CountyId.To<string>();
                parceiro.Addresses.Country = receiver.CountryId;

                parceiro.Addresses.Add();
                index++;
            }
        }

        /// <summary>
        /// Null phones become empty strings, so the DI object always gets a non-null value.
        /// </summary>
        private void DefinirPhones(BusinessPartners parcerio, Processes.Receiver receiver)
        {
            parcerio.Phone1 = (string.IsNullOrEmpty(receiver.Phone1) ? string.Empty : receiver.Phone1);
            parcerio.Phone2 = (string.IsNullOrEmpty(receiver.Phone2) ? string.Empty : receiver.Phone2);
        }

        /// <summary>
        /// Saida uses the customer series, and every other direction uses the supplier series. Both
        /// are converted from the setting with To&lt;int&gt;.
        /// </summary>
        private static void DefinirSeries(BusinessPartners parcerio, ReceiptSetting setting, InOrOutEnum isOutPut)
        {
            if (isOutPut == InOrOutEnum.Saida)
            {
                parcerio.Series = setting.SerieDoCliente.To<int>();
                return;
            }
            parcerio.Series = setting.SerieDoFornecedor.To<int>();
        }

        /// <summary>
        /// Opens its own ConnTrans and connects by companyId only to report errors. A non-zero
        /// result from Add goes to ThrowLastError, so Commit runs only after a successful insert.
        /// </summary>
        public void Add(BusinessPartners parceiro, int companyId)
        {
            using (var conn = new ConnTrans())
            {
                var c = CompanyExtentions.Connect(companyId);

                var ack = parceiro.Add();

                if (ack != 0)
                {
                    CompanyExtentions.ThrowLastError(c, "Erro ao inserir dados do parceiro");
                }

                conn.Commit();
            }
        }

        /// <summary>
        /// Returns 0 for a blank code and when the query throws, so callers cannot tell "no main
        /// usage" apart from a failed read.
        /// </summary>
        public int ObterUsoPrincipal(string companyDb, string cardCode)
        {
            if (string.IsNullOrWhiteSpace(cardCode))
            {
                return 0;
            }

            var sql = ConvertExtension.ConvertSql(@"Select [MainUsage] From [" + companyDb + @"]..[OCRD] Where [CardCode] = '" + EscapeSql(cardCode) + @"'");

            try
            {
                return Connection.Instance.SqlExecuteScalar<int>(sql);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Reads the partner's CRD5 payment days. The CASE puts days on or after the document day
        /// first, then earlier days, each in ascending order, and TOP 1 keeps the first. Example:
        /// days 5, 15 and 25 give 25 for document day 20, and wrap around to 5 for document day 28.
        /// </summary>
        public int GetDataPagamentoParceiro(string pCompanyDb, string cardCode, int diaDoDocumento)
        {
            var strQuery = string.Format(ConvertExtension.ConvertSql(@"SELECT TOP 1 [PmntDate]
                        FROM [{0}]..[CRD5] T0
                        WHERE [CardCode] = '{1}'
                        ORDER BY 
                     CASE 
                         WHEN [PmntDate] >= {2} THEN 0
                         ELSE 1
                     END,
                     [PmntDate] ASC"), pCompanyDb, EscapeSql(cardCode), diaDoDocumento);
            return Connection.Instance.SqlExecuteScalar<int>(strQuery);
        }
    }
}
