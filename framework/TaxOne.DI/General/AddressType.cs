/*
 * Holds the street types in its Name column and supplies the default rows for a new table. The
 * constructor turns on the TableAdapter's initial-value mode. Whenever OnBeforeLoadValues fires,
 * it builds one AddressType per entry of s_tipos into InicialValues.
 */
using System;
using System.Data;
using System.Linq;
using Nampula.DI;

namespace TaxOne.DI.General
{
    public class AddressType : TableAdapter
    {
        public struct Definition
        {
            public static readonly String TableName = "AddressType";
        }

        public struct FieldsName
        {
            public static readonly String Id = "Id";
            public static readonly String Name = "Name";
        }

        private TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, "Código", DbType.Int32, 11, 0, true, true);
        private TableAdapterField m_Name = new TableAdapterField(FieldsName.Name, "Tipo de Logradouro", 50);

        // Tipos de logradouro com que a tabela nasce (os que faltarem entram quando o banco é atualizado).
        private static readonly string[] s_tipos =
        {
            "Rua", "Avenida", "Alameda", "Travessa", "Praça", "Largo", "Rodovia", "Estrada", "Via", "Viela", "Beco",
            "Ladeira", "Passagem", "Quadra", "Conjunto", "Condomínio", "Residencial", "Loteamento", "Vila", "Jardim",
            "Parque", "Setor", "Núcleo", "Distrito", "Chácara", "Sítio", "Fazenda", "Área", "Acesso", "Marginal"
        };

        public AddressType() : base(Definition.TableName, false)
        {
            InicialValue = true;
            // Name is the column given as InicialFieldName, and it is the only column the default
            // rows fill.
            InicialFieldName = FieldsName.Name;
            // A fresh list of 30 entries, each with only Name set and Id left unset, is rebuilt on
            // every firing, so editing s_tipos changes the defaults without touching this line.
            OnBeforeLoadValues += (s, e) => InicialValues = s_tipos.Select(t => (TableAdapter)new AddressType { Name = t }).ToList();
        }

        public Int32 Id { get => m_Id.GetInt32(); set => m_Id.Value = value; }
        public String Name { get => m_Name.GetString(); set => m_Name.Value = value; }
    }
}
