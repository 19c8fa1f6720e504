/*
 * Reads the U_TX_nDI and U_TX_nSeqAdic user fields for one document line straight from the company
 * database, using HANA or SQL Server table syntax as the connection requires.
 */
using Nampula.DI;
using Nampula.DI.B1.Documents;
using System.Data.SqlClient;
using System.Linq;
using TaxOne.DI.Helpers;
using TaxOne.Tipos;
using static SAPbobsCOM.BoObjectTypes;

namespace InvoiceOne.DI.Importers.Infra
{
    public class DuimpService
    {
        /// <summary>
        /// The table name is the object's table suffix followed by 1, and rows are filtered by
        /// DocEntry and LineNum. Returns the first row, or the default when none matches.
        /// </summary>
        public static CamposDuimp ObterValoresPorCamposDeUsuario(Line line, string companyDB)
        {
            var queryFormatted = string.Format(@"Select ""U_TX_nDI"", 
                                                   ""U_TX_nSeqAdic""
                                              From ""{0}"".""{1}1""
                                              where ""DocEntry"" = {2} 
                                                  and ""LineNum"" = {3} ", companyDB, ObjectService.ObterSufixoDaTabela(line.ObjType), line.DocEntry, line.LineNum);

            // The non-HANA form uses the database..table shortcut, which takes the default schema.
            if (!Connection.Instance.IsHana)
            {
                queryFormatted = string.Format(@"Select ""U_TX_nDI"", 
                                                   ""U_TX_nSeqAdic""
                                              From ""{0}""..""{1}1""
                                              where ""DocEntry"" = {2} 
                                                  and ""LineNum"" = {3} ", companyDB, ObjectService.ObterSufixoDaTabela(line.ObjType), line.DocEntry, line.LineNum);
            }
            var data = Connection.Instance.Select<CamposDuimp>(queryFormatted);

            return data.FirstOrDefault();
        }
    }
}
