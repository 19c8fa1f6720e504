/*
 * Reads a semicolon-delimited CSV file into a DataTable. The first record supplies the names of
 * nullable string columns, and each later record becomes one row, with quoted fields honoured.
 */
using InvoiceOne.DI.Settings;
using Microsoft.VisualBasic.FileIO;
using System;
using System.Data;
using System.Linq;
using DataTable = System.Data.DataTable;

namespace InvoiceOne.UI.Settings.Excel
{
    public class ImportadorCargaTribIbpt
    {
        public DataTable LerArquivoCsvCargaIbpt(string diretorio)
        {
            var dataTable = new DataTable();

            try
            {
                // The parser opens the file at the given path and closes it when the using block
                // ends.
                using (var csvReader = new TextFieldParser(diretorio))
                {
                    csvReader.SetDelimiters(new string[] { ";" });
                    csvReader.HasFieldsEnclosedInQuotes = true;

                    //Read columns from CSV file
                    string[] colFields = csvReader.ReadFields();
                    // Header names become column names, so a repeated header makes Columns.Add
                    // throw.
                    foreach (var column in colFields)
                    {
                        var dataColumn = new DataColumn(column);
                        dataColumn.AllowDBNull = true;
                        dataTable.Columns.Add(dataColumn);
                    }

                    // A record with more fields than there are columns makes Rows.Add throw.
                    while (!csvReader.EndOfData)
                    {
                        string[] fieldData = csvReader.ReadFields();
                        //Making empty value as null
                        for (int i = 0; i < fieldData.Length; i++)
                        {
                            // Empty fields become null, which the table stores as DBNull.
                            if (fieldData[i] == "")
                            {
                                fieldData[i] = null;
                            }
                        }
                        dataTable.Rows.Add(fieldData);
                    }
                }
            }
            catch (Exception)
            {
                // Rethrows the parser or table exception unchanged to the caller.
                throw;
            }


            return dataTable;
        }

    }
}
