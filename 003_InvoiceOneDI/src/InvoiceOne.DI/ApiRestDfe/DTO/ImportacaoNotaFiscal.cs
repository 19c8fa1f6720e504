/*
 * Describes an import record for one document line, with clearance data, fees and buyer details,
 * plus a list of ImportacaoItens.
 */
using System;
using System.Collections.Generic;


namespace InvoiceOne.DI.ApiRestDfe
{
    public class Importacao
    {
        public int companyId { get; set; }
        public bool isDraft { get; set; }
        public int objType { get; set; }
        public int docEntry { get; set; }
        public int lineNum { get; set; }
        public string docNum { get; set; }
        public DateTime dateRecord { get; set; }
        public string place { get; set; }
        public string placeState { get; set; }
        /// <summary>
        /// Like dateRecord, this is a non-nullable DateTime, so an unset value reads as
        /// DateTime.MinValue.
        /// </summary>
        public DateTime dateClearance { get; set; }
        public string exporterCode { get; set; }
        public decimal iofValue { get; set; }
        public int transportVia { get; set; }
        public decimal afrmmValue { get; set; }
        public int intermediationType { get; set; }
        public string cnpjBuyer { get; set; }
        public string stateBuyer { get; set; }
        public int tipoImportacao { get; set; }
        public int possuiDire { get; set; }
        public bool entradaDfe { get; set; }
        /// <summary>
        /// Not initialized here, so it is null until a caller assigns a list.
        /// </summary>
        public List<ImportacaoItens> importacaoItens { get; set; }
    }

    /// <summary>
    /// Per-item details: importer and sequence numbers, supplier code, discount as a decimal, and
    /// purchase and item ids as strings.
    /// </summary>
    public class ImportacaoItens
    {
        public int importerId { get; set; }
        public int number { get; set; }
        public int numberSeq { get; set; }
        public string suppCode { get; set; }
        public decimal discount { get; set; }
        public string purchaseId { get; set; }
        public string itemId { get; set; }
        public string nDraw { get; set; }
    }
}
