using System;
using Nampula.DI;
using SAPbobsCOM;
using TaxOne.DI.Entidades;

namespace TaxOne.DI.Sbo
{
    public static class CompanyExtentions
    {
        // The SAP company of an entity (TaxOne's Entidade id), connected on first use.
        public static Company Connect(this int pEntidadeId)
        {
            var entidade = DBTaxOne.GetByKey<Entidade>(pEntidadeId, "Entidade");
            SboCompanyService.Instance.AddCompany(entidade);
            return SboCompanyService.Instance[entidade.CompanyDb];
        }

        // A marketing document of the object type (a draft of it when pIsDraft), read when pDocEntry is given.
        public static Documents GetSboDoc(this Company pCompany, int pObjType, bool pIsDraft, int pDocEntry = 0)
        {
            var doc = (Documents)pCompany.GetBusinessObject(pIsDraft ? BoObjectTypes.oDrafts : (BoObjectTypes)pObjType);
            if (pIsDraft)
                doc.DocObjectCode = (BoObjectTypes)pObjType;

            if (pDocEntry > 0 && !doc.GetByKey(pDocEntry))
                throw new Exception($"Documento [{pDocEntry}] do tipo [{pObjType}] não encontrado na empresa [{pCompany.CompanyDB}].");

            return doc;
        }

        public static BusinessPartners GetSboPartner(this Company pCompany, string pCardCode)
        {
            var partner = (BusinessPartners)pCompany.GetBusinessObject(BoObjectTypes.oBusinessPartners);
            if (!partner.GetByKey(pCardCode))
                throw new Exception($"Parceiro de negócio [{pCardCode}] não encontrado na empresa [{pCompany.CompanyDB}].");
            return partner;
        }

        // The item of the code (read), or a new one to add when no code is given.
        public static Items GetSboItem(this Company pCompany, string pItemCode = null)
        {
            var item = (Items)pCompany.GetBusinessObject(BoObjectTypes.oItems);
            if (pItemCode != null && !item.GetByKey(pItemCode))
                throw new Exception($"Item [{pItemCode}] não encontrado na empresa [{pCompany.CompanyDB}].");
            return item;
        }

        public static AlternateCatNum CreateSboAlternateCatNum(this Company pCompany)
        {
            return (AlternateCatNum)pCompany.GetBusinessObject(BoObjectTypes.oAlternateCatNum);
        }

        // A query over the company's tables (the SQL names them fully), on the program's connection.
        public static T SqlExecuteScalar<T>(this Company pCompany, string pSql)
        {
            return Connection.Instance.SqlExecuteScalar<T>(pSql);
        }

        public static void ThrowLastError(this Company pCompany, string pMessage)
        {
            throw new Exception($"{pMessage}\n[{pCompany.GetLastErrorCode()}]-[{pCompany.GetLastErrorDescription()}]");
        }
    }
}
