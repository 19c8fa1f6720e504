using System;
using Nampula.DI;
using SAPbobsCOM;
using TaxOne.DI.Entidades;

namespace TaxOne.DI.Sbo
{
    public static class CompanyExtentions
    {
        // A empresa SAP de uma entidade (id da Entidade do TaxOne), conectada no primeiro uso.
        public static Company Connect(this int pEntidadeId)
        {
            var entidade = DBTaxOne.GetByKey<Entidade>(pEntidadeId, "Entidade");
            SboCompanyService.Instance.AddCompany(entidade);
            return SboCompanyService.Instance[entidade.CompanyDb];
        }

        // Um documento de marketing do tipo de objeto (um esboço dele quando pIsDraft), lido quando pDocEntry é informado.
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

        // O item do código (lido), ou um novo a incluir quando nenhum código é informado.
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

        // Uma consulta sobre as tabelas da empresa (o SQL as nomeia por completo), na conexão do programa.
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
