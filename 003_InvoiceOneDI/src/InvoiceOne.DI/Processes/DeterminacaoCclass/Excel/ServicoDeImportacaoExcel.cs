/*
 * Reads a spreadsheet and turns its rows into rate records, writing one record per row for each
 * TipoDeAliquota found in the database. Both public methods follow the same path: load the sheets
 * through the shared importer, take the first sheet with a non-null TableName, then for each rate
 * type and each sheet row create, fill and Add a record. The outer loop is over rate types, so
 * with 5 types and a 100-row sheet there are 500 Add calls. Cells are read by the target class's
 * FieldsName strings, so the sheet's column headers must match those keys.
 */
using System;
using TaxOne.DI.Excel;
using System.Data;
using System.Linq;

using static TaxOne.Tipos.ConvertExtentions;

namespace InvoiceOne.DI.Processes.DeterminacaoCclass.Excel
{
    public class ServicoDeImportacaoExcel
    {
        /// <summary>
        /// One importer instance serves both methods; it is created with the service and never
        /// replaced.
        /// </summary>
        private readonly ImportadorDeExcel _importadorDeExcel = new ImportadorDeExcel();
    
        public void ImportarNcmPorExcel(string caminoDoArquivo)
        {
            var listaself = _importadorDeExcel.LeituraDeArquivoExcel(caminoDoArquivo, false);
            // If no sheet has a TableName, planilha is null and the first access to its Rows
            // throws; with no TipoDeAliquota rows the inner loop never runs and nothing is
            // written.
            var planilha = listaself.Where(c => c.TableName != null).FirstOrDefault();
            
            // Each rate type walks the same sheet rows again, so every row is written once per
            // type and the copies differ only in TipoAliquotaId.
            foreach(var itemGrid in DBInvOne.GetAll<TipoDeAliquota>())
            {
                foreach (DataRow linhaAtual in planilha.Rows)
                {

                    // A new object per row, so each Add works on its own record instead of one
                    // carrying values left over from the previous row.
                    var aliquotaNcm = DBInvOne.CreateObject<AliquotaNcm>();

                    aliquotaNcm.TipoAliquotaId = itemGrid.Id;
                    aliquotaNcm.NcmCode = To<string>(linhaAtual[AliquotaNcm.FieldsName.NcmCode]);
                    aliquotaNcm.NcmName = To<string>(linhaAtual[AliquotaNcm.FieldsName.NcmName]);
                    // Ativo is read as an int and only then turned into a bool, so the cell is
                    // expected to hold a numeric flag such as 0 or 1.
                    aliquotaNcm.Ativo = To<bool>(To<int>(linhaAtual[AliquotaNcm.FieldsName.Ativo]));
                    aliquotaNcm.VigenciaInicio = To<DateTime>(linhaAtual[AliquotaNcm.FieldsName.VigenciaInicio]);
                    aliquotaNcm.VigenciaFim = To<DateTime>(linhaAtual[AliquotaNcm.FieldsName.VigenciaFim]);
                    aliquotaNcm.AliquotaIS = To<decimal>(linhaAtual[AliquotaNcm.FieldsName.AliquotaIS]);
                    aliquotaNcm.AliquotaCBS = To<decimal>(linhaAtual[AliquotaNcm.FieldsName.AliquotaCBS]);
                    aliquotaNcm.AliquotaIBS = To<decimal>(linhaAtual[AliquotaNcm.FieldsName.AliquotaIBS]);
                    aliquotaNcm.AliquotaIBSUF = To<decimal>(linhaAtual[AliquotaNcm.FieldsName.AliquotaIBSUF]);
                    aliquotaNcm.AliquotaIBSMun = To<decimal>(linhaAtual[AliquotaNcm.FieldsName.AliquotaIBSMun]);
                    aliquotaNcm.PercentualDiferimento = To<decimal>(linhaAtual[AliquotaNcm.FieldsName.PercentualDiferimento]);
                    aliquotaNcm.PercentualCredPresumido = To<decimal>(linhaAtual[AliquotaNcm.FieldsName.PercentualCredPresumido]);

                    // Add runs inside both loops, so a conversion exception on a later row stops
                    // the import after the earlier Add calls have already run.
                    aliquotaNcm.Add();

                }

            }
          

        }


        /// <summary>
        /// Mirrors ImportarNcmPorExcel step for step, but fills AliquotaItem and reads ItemCode and
        /// ItemName where that method reads NcmCode and NcmName.
        /// </summary>
        public void ImportarItemPorExcel(string caminoDoArquivo)
        {
            var listaself = _importadorDeExcel.LeituraDeArquivoExcel(caminoDoArquivo, false);
            // As in the NCM import, a null sheet only fails once the inner loop touches Rows.
            var planilha = listaself.Where(c => c.TableName != null).FirstOrDefault();
           
            foreach (var itemGrid in DBInvOne.GetAll<TipoDeAliquota>())
            {

                foreach (DataRow linhaAtual in planilha.Rows)
                {
                    var aliquotaItem = DBInvOne.CreateObject<AliquotaItem>();

                    aliquotaItem.TipoAliquotaId = itemGrid.Id;
                    aliquotaItem.ItemCode = To<string>(linhaAtual[AliquotaItem.FieldsName.ItemCode]);
                    aliquotaItem.ItemName = To<string>(linhaAtual[AliquotaItem.FieldsName.ItemName]);
                    // Same two-step conversion as the NCM import: the cell must first convert to
                    // an int.
                    aliquotaItem.Ativo = To<bool>(To<int>(linhaAtual[AliquotaItem.FieldsName.Ativo]));
                    aliquotaItem.VigenciaInicio = To<DateTime>(linhaAtual[AliquotaItem.FieldsName.VigenciaInicio]);
                    aliquotaItem.VigenciaFim = To<DateTime>(linhaAtual[AliquotaItem.FieldsName.VigenciaFim]);
                    aliquotaItem.AliquotaIS = To<decimal>(linhaAtual[AliquotaItem.FieldsName.AliquotaIS]);
                    aliquotaItem.AliquotaCBS = To<decimal>(linhaAtual[AliquotaItem.FieldsName.AliquotaCBS]);
                    aliquotaItem.AliquotaIBS = To<decimal>(linhaAtual[AliquotaItem.FieldsName.AliquotaIBS]);
                    aliquotaItem.AliquotaIBSUF = To<decimal>(linhaAtual[AliquotaItem.FieldsName.AliquotaIBSUF]);
                    aliquotaItem.AliquotaIBSMun = To<decimal>(linhaAtual[AliquotaItem.FieldsName.AliquotaIBSMun]);
                    aliquotaItem.PercentualDiferimento = To<decimal>(linhaAtual[AliquotaItem.FieldsName.PercentualDiferimento]);
                    aliquotaItem.PercentualCredPresumido = To<decimal>(linhaAtual[AliquotaItem.FieldsName.PercentualCredPresumido]);

                    aliquotaItem.Add();

                }

            }

        }

    }
}
