/*
 * Reads rows from one company database, named by pDBName on every call. Most single-row lookups
 * fill the key properties of a fresh adapter, call GetByKey, and return the adapter on success or
 * null on a miss; GetUserField and the generic GetByKey throw instead. List lookups go through
 * GetAll, which turns column-name/value pairs into TableQuery conditions. They can also go through
 * GetChildren, which filters by a parent key and hands the rows to Fill so that document-table
 * rows carry the name of the table that was queried.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nampula.DI.B1.Administrations;
using Nampula.DI.B1.BusinessPartners;
using Nampula.DI.B1.Counties;
using Nampula.DI.B1.Countries;
using Nampula.DI.B1.Documents;
using Nampula.DI.B1.Itens;
using Nampula.DI.B1.PaymentTerms;

namespace Nampula.DI.B1.Helpers
{
    // lê as tabelas de um banco de empresa do SAP Business One (pDBName / CompanyDb)
    public static class B1Helper
    {
        public static Document GetDocument(int pDocEntry, eDocumentObjectType pObjType, string pDBName)
        {
            var document = new Document(pDBName, pObjType) { DocEntry = pDocEntry };
            return document.GetByKey() ? document : null;
        }

        /// <summary>
        /// Unlike GetDocument, the object type comes first here. Both the document entry and the
        /// line number are set before GetByKey.
        /// </summary>
        public static Line GetLine(eDocumentObjectType pObjType, int pDocEntry, int pLineNum, string pDBName)
        {
            var line = new Line(pDBName, pObjType) { DocEntry = pDocEntry, LineNum = pLineNum };
            return line.GetByKey() ? line : null;
        }

        /// <summary>
        /// An extension on the card code, so "C0001".GetBusinessPartner(db) reads that partner or
        /// yields null.
        /// </summary>
        public static BusinessPartner GetBusinessPartner(this string pCardCode, string pDBName)
        {
            var partner = new BusinessPartner(pDBName) { CardCode = pCardCode };
            return partner.GetByKey() ? partner : null;
        }

        // os identificadores fiscais do próprio parceiro (a linha do CRD7 sem endereço); a primeira linha quando não há
        public static BusinessPartnerFiscalID GetBusinessPartnerFiscalId(this string pCardCode, string pDBName)
        {
            var fiscalIds = GetAll<BusinessPartnerFiscalID>(pDBName, new KeyValuePair<string, object>(BusinessPartnerFiscalID.FieldsName.CardCode, pCardCode));
            // Returns null only when the partner has no fiscal ID rows. With rows whose Address is
            // "ENT" and "" it takes the second; with "COB" and "ENT" it falls back to "COB".
            return fiscalIds.FirstOrDefault(c => string.IsNullOrEmpty(c.Address)) ?? fiscalIds.FirstOrDefault();
        }

        public static BusinessPartnerAddress GetBusinessPartnerAddress(string pCardCode, string pAddress, eAdresType pAdresType, string pDBName)
        {
            // All three properties are set before GetByKey, so card code, address name and address
            // type must all match.
            var address = new BusinessPartnerAddress(pDBName) { CardCode = pCardCode, Address = pAddress, AdresType = pAdresType };
            return address.GetByKey() ? address : null;
        }

        public static List<BusinessPartnerAddress> GetBusinessPartnerAddress(this string pCardCode, eAdresType pAdresType, string pDBName)
        {
            // Returns an empty list rather than null when nothing matches. The address type is
            // filtered in its ToCode form.
            return GetAll<BusinessPartnerAddress>(pDBName,
                new KeyValuePair<string, object>(BusinessPartnerAddress.FieldsName.CardCode, pCardCode),
                new KeyValuePair<string, object>(BusinessPartnerAddress.FieldsName.AdresType, pAdresType.ToCode()));
        }

        public static County GetCounty(int pAbsId, string pDBName)
        {
            var county = new County(pDBName) { AbsId = pAbsId };
            return county.GetByKey() ? county : null;
        }

        public static Country GetCountry(string pCode, string pDBName)
        {
            var country = new Country(pDBName) { Code = pCode };
            return country.GetByKey() ? country : null;
        }

        public static Item GetItem(this string pItemCode, string pDBName)
        {
            var item = new Item(pDBName) { ItemCode = pItemCode };
            return item.GetByKey() ? item : null;
        }

        public static ItemPrice GetItemPrice(string pItemCode, int pPriceList, string pDBName)
        {
            var price = new ItemPrice(pDBName) { ItemCode = pItemCode, PriceList = pPriceList };
            return price.GetByKey() ? price : null;
        }

        public static NCMCode GetNCMCode(int pAbsEntry, string pDBName)
        {
            var ncm = new NCMCode(pDBName) { AbsEntry = pAbsEntry };
            return ncm.GetByKey() ? ncm : null;
        }

        public static CNAE GetCnaeCode(int pAbsId, string pDBName)
        {
            var cnae = new CNAE(pDBName) { AbsId = pAbsId };
            return cnae.GetByKey() ? cnae : null;
        }

        public static Administration GetAdministration(string pDBName)
        {
            var administration = new Administration(pDBName);
            // The table is read with Top = 1 and no conditions, so the first returned row is used,
            // and null comes back only for an empty table.
            return administration.FillCollection<Administration>(new TableQuery(administration) { Top = 1 }).FirstOrDefault();
        }

        public static PaymentTerm GetPaymentTerm(int pGroupNum, string pDBName)
        {
            var term = new PaymentTerm(pDBName) { GroupNum = pGroupNum };
            return term.GetByKey() ? term : null;
        }

        public static List<PaymentTermsLine> GetPaymentTermLines(int pGroupNum, string pDBName)
        {
            // Returns the rows whose CTGCode equals the group number, ordered by IntsNo.
            return GetChildren(new PaymentTermsLine(pDBName), PaymentTermsLine.FieldsName.CTGCode, pGroupNum, PaymentTermsLine.FieldsName.IntsNo);
        }

        // a definição (CUFD) de um campo de usuário (U_xxx) de uma tabela
        public static UserField GetUserField(string pTableName, string pFieldName, string pDBName)
        {
            // Both "U_Status" and "Status" end up searching AliasID for "Status". The prefix check
            // is case-sensitive, so "u_Status" is kept whole.
            var alias = pFieldName.StartsWith("U_") ? pFieldName.Substring(2) : pFieldName;
            var field = GetAll<UserField>(pDBName,
                new KeyValuePair<string, object>(UserField.FieldsName.TableID, pTableName),
                new KeyValuePair<string, object>(UserField.FieldsName.AliasID, alias)).FirstOrDefault();
            // A missing definition throws, unlike the null-returning lookups. When several rows
            // match, the first one returned is kept.
            if (field == null)
                throw new Exception(string.Format("Campo de usuário [{0}] não encontrado na tabela [{1}].", pFieldName, pTableName));
            return field;
        }

        // as linhas de T cujas colunas têm os valores informados (todas as linhas sem filtro)
        public static List<T> GetAll<T>(string pDBName, params KeyValuePair<string, object>[] pFilters) where T : TableAdapter, new()
        {
            // The new() constraint and the settable DBName let one call serve any adapter that has
            // a parameterless constructor.
            var table = new T { DBName = pDBName };
            var query = new TableQuery(table);
            foreach (var filter in pFilters)
                query.Where.Add(new QueryParam(table.Collumns[filter.Key], filter.Value));
            return table.FillCollection<T>(query);
        }

        // a linha de T com a chave informada; pDescription dá o nome da tabela no erro quando não há
        public static T GetByKey<T>(string pDBName, object pKey, string pDescription) where T : TableAdapter, new()
        {
            var table = new T { DBName = pDBName };
            // Only the first entry of KeyFields receives pKey; any further key field keeps the
            // value the new instance starts with.
            table.KeyFields.First().Value = pKey;
            if (!table.GetByKey())
                throw new Exception(string.Format("{0} [{1}] não encontrado(a) na empresa [{2}].", pDescription, pKey, pDBName));
            return table;
        }

        internal static List<T> GetChildren<T>(T pTable, string pKeyField, object pKey, string pOrderField) where T : TableAdapter, new()
        {
            // Works on the caller's instance rather than a new T, so a document adapter built for
            // a given object type keeps its table for the query.
            var query = new TableQuery(pTable);
            query.Where.Add(new QueryParam(pTable.Collumns[pKeyField], pKey));
            query.OrderBy.Add(new OrderBy(new QueryParam(pTable.Collumns[pOrderField])));
            return Fill(pTable, query);
        }

        /// <summary>
        /// Applies two conditions, parent key and line value, and no ordering.
        /// </summary>
        internal static List<T> GetChildren<T>(T pTable, string pKeyField, object pKey, string pLineField, object pLine) where T : TableAdapter, new()
        {
            var query = new TableQuery(pTable);
            query.Where.Add(new QueryParam(pTable.Collumns[pKeyField], pKey));
            query.Where.Add(new QueryParam(pTable.Collumns[pLineField], pLine));
            return Fill(pTable, query);
        }

        // as linhas guardam a tabela de onde foram lidas (as tabelas de documento mudam de nome com o tipo do documento)
        private static List<T> Fill<T>(T pTable, TableQuery pQuery) where T : TableAdapter, new()
        {
            var rows = pTable.FillCollection<T>(pQuery);
            // Only document adapters are patched; rows of other tables are returned exactly as
            // FillCollection produced them.
            var documentTable = pTable as DocumentTableAdapter;
            if (documentTable != null)
                foreach (var row in rows)
                    (row as DocumentTableAdapter).TableName = documentTable.TableName;
            return rows;
        }
    }
}
