/*
 * Validates, saves and loads Importer records tied to one document line. Save runs Validate over
 * the whole list before handing it to DBInvOne, so one invalid record stops the entire batch from
 * being written. Both lookups filter DBInvOne by company, object type, document entry and line
 * number, then call GetByKey on each match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nampula.DI;
using Nampula.DI.B1.Documents;
using TaxOne.Comum;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Settings
{
    public class ImporterService
    {
        /// <summary>
        /// Records and additions marked Remove are skipped. Checks run in order and the first
        /// failure throws a plain Exception, so later records are never examined.
        /// </summary>
        public void Validate(List<Importer> pImps)
        {
            foreach (var item in pImps.Where(c => c.StateRecord != eState.Remove))
            {
                if (item.CompanyId == 0)
                    throw new Exception("Não encontrada empresa para esse documento.");

                if (string.IsNullOrEmpty(item.DocNum))
                    throw new Exception("Numero da DI é obrigatório.");

                if (item.ObjTypeEnum == eDocumentObjectType.None)
                    throw new Exception("Número do objeto não foi definido.");

                if (string.IsNullOrEmpty(item.Place))
                    throw new Exception("Local é obrigatório.");

                if (string.IsNullOrEmpty(item.PlaceState))
                    throw new Exception("Estado do local é obrigatório.");

                if (string.IsNullOrEmpty(item.ExporterCode))
                    throw new Exception("Código do exportador é obrigatório.");

                // This Where query is lazy, so IsEmpty and the loop below each evaluate it again.
                var adds = item.Additions.Where(c => c.StateRecord != eState.Remove);

                if (adds.IsEmpty())
                    throw new Exception("Deve haver ao menos uma adição.");

                foreach (var add in adds)
                {
                    // Zero and negative sequence numbers are both rejected, e.g. NumberSeq 0
                    // fails.
                    if (add.NumberSeq <= 0)
                        throw new Exception($"Número da sequência da adição é inválido.");

                    if (string.IsNullOrEmpty(add.SuppCode))
                        throw new Exception("Código do Fabricante Estrangeiro é obrigatório.");
                }
            }
        }

        public void Save(List<Importer> pImps)
        {
            // Must come first: if any record fails, nothing in the list is saved.
            Validate(pImps);

            DBInvOne.Save(pImps);
        }

        public List<Importer> GetByLine(eDocumentObjectType pObjId, int pDocEntry, int pLineNum, int pCompanyid)
        {
            var Imps = DBInvOne.GetAll<Importer>(
                new KeyValuePair<string, object>(Importer.FieldsName.CompanyId, pCompanyid),
                new KeyValuePair<string, object>(Importer.FieldsName.ObjType, pObjId.ToInt32()),
                new KeyValuePair<string, object>(Importer.FieldsName.DocEntry, pDocEntry),
                new KeyValuePair<string, object>(Importer.FieldsName.LineNum, pLineNum));

            // GetByKey runs on every record returned. When no record matches, the list is empty
            // and is returned as is.
            Imps.ForEach(c => c.GetByKey());

            return Imps;
        }

        /// <summary>
        /// Same query as GetByLine, but the company id comes from company, so a null company throws
        /// before any query runs.
        /// </summary>
        public List<Importer> GetByLineBySbo(eDocumentObjectType pObjId, int pDocEntry, int pLineNum, SettingCompany company)
        {
            var Imps = DBInvOne.GetAll<Importer>(
                new KeyValuePair<string, object>(Importer.FieldsName.CompanyId, company.CompanyId),
                new KeyValuePair<string, object>(Importer.FieldsName.ObjType, pObjId.ToInt32()),
                new KeyValuePair<string, object>(Importer.FieldsName.DocEntry, pDocEntry),
                new KeyValuePair<string, object>(Importer.FieldsName.LineNum, pLineNum));

            Imps.ForEach(c => c.GetByKey());

            return Imps;
        }
    }
}
