/*
 * Creates, in an SAP Business One DI API company, the user fields for vehicle data on serial
 * numbers, one DI metadata call per field. AddFieldsSerialNumbers holds the fixed list of table,
 * name, description, type and size, and AddField turns each entry into a UserFieldsMD object and
 * adds it. A field that already exists is accepted, so the whole list can be run again on a
 * company that has some or all of the fields. The first other failure throws and stops the list,
 * so the fields after it are not created.
 */
using System;
using SAPbobsCOM;

namespace InvoiceOne.UI.Settings
{
    // Cria numa empresa SAP os campos de usuário que o add-on lê: os dados de veículo novo (grupo veicProd da NF-e)
    // guardados no número de série do veículo (OSRN, lido por VeiculosNovos).
    public class UserFieldsCreateProxy
    {
        /// <summary>
        /// Return code from Add that is accepted as success alongside 0; as the name says, it marks
        /// a field that is already there.
        /// </summary>
        private const int CampoJaExiste = -2035;

        /// <summary>
        /// Connection passed in by the caller; every metadata object below is created from it and
        /// its last error text is used in failures.
        /// </summary>
        private readonly Company _company;

        public UserFieldsCreateProxy(Company pCompany)
        {
            _company = pCompany;
        }

        /// <summary>
        /// Float fields pass size 0, so AddField leaves their edit size at the DI default; the U_
        /// prefix is not part of these names.
        /// </summary>
        public void AddFieldsSerialNumbers()
        {
            AddField("OSRN", "TX_tpOp", "Tipo da Operação", BoFieldTypes.db_Alpha, 1);
            AddField("OSRN", "TX_cCor", "Código da Cor", BoFieldTypes.db_Alpha, 4);
            AddField("OSRN", "TX_xCor", "Descrição da Cor", BoFieldTypes.db_Alpha, 40);
            AddField("OSRN", "TX_Pot", "Potência do Motor", BoFieldTypes.db_Alpha, 4);
            AddField("OSRN", "TX_Cilin", "Cilindradas", BoFieldTypes.db_Alpha, 4);
            AddField("OSRN", "TX_pesoL", "Peso Líquido", BoFieldTypes.db_Float, 0);
            AddField("OSRN", "TX_pesoB", "Peso Bruto", BoFieldTypes.db_Float, 0);
            AddField("OSRN", "TX_tpComb", "Tipo de Combustível", BoFieldTypes.db_Alpha, 2);
            AddField("OSRN", "TX_nMotor", "Número do Motor", BoFieldTypes.db_Alpha, 21);
            AddField("OSRN", "TX_CMT", "Capacidade Máxima de Tração", BoFieldTypes.db_Float, 0);
            AddField("OSRN", "TX_dist", "Distância entre Eixos", BoFieldTypes.db_Alpha, 4);
            AddField("OSRN", "TX_anoMod", "Ano Modelo", BoFieldTypes.db_Numeric, 4);
            AddField("OSRN", "TX_anoFab", "Ano de Fabricação", BoFieldTypes.db_Numeric, 4);
            AddField("OSRN", "TX_tpPint", "Tipo de Pintura", BoFieldTypes.db_Alpha, 1);
            AddField("OSRN", "TX_tpVeic", "Tipo de Veículo", BoFieldTypes.db_Alpha, 2);
            AddField("OSRN", "TX_espVeic", "Espécie de Veículo", BoFieldTypes.db_Alpha, 1);
            AddField("OSRN", "TX_VIN", "Condição do VIN", BoFieldTypes.db_Alpha, 1);
            AddField("OSRN", "TX_condVeic", "Condição do Veículo", BoFieldTypes.db_Alpha, 1);
            AddField("OSRN", "TX_cMod", "Código Marca Modelo", BoFieldTypes.db_Alpha, 6);
            AddField("OSRN", "TX_cCorDENATRAN", "Código da Cor DENATRAN", BoFieldTypes.db_Alpha, 2);
            AddField("OSRN", "TX_lota", "Lotação", BoFieldTypes.db_Alpha, 3);
            AddField("OSRN", "TX_tpRest", "Restrição", BoFieldTypes.db_Alpha, 1);
            AddField("OSRN", "TX_Placa", "Placa", BoFieldTypes.db_Alpha, 8);
        }

        private void AddField(string pTable, string pName, string pDescription, BoFieldTypes pType, int pSize)
        {
            // A new metadata object is taken for every field and released in finally before the
            // next call creates another.
            var field = (UserFieldsMD)_company.GetBusinessObject(BoObjectTypes.oUserFields);
            try
            {
                field.TableName = pTable;
                field.Name = pName;
                field.Description = pDescription;
                field.Type = pType;
                // Float fields get the quantity subtype; other types keep the default subtype.
                if (pType == BoFieldTypes.db_Float)
                    field.SubType = BoFldSubTypes.st_Quantity;
                // A size of 0 or less leaves EditSize unset.
                if (pSize > 0)
                    field.EditSize = pSize;

                var retorno = field.Add();
                // The error names the field with the U_ prefix the DI API puts on user fields and
                // adds the company's last error text.
                if (retorno != 0 && retorno != CampoJaExiste)
                    throw new Exception($"Erro ao criar o campo [U_{pName}] na tabela [{pTable}]: {_company.GetLastErrorDescription()}");
            }
            finally
            {
                // fora do Windows (Mono) o objeto da DI não é COM
                if (System.Runtime.InteropServices.Marshal.IsComObject(field))
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(field);
            }
        }
    }
}
