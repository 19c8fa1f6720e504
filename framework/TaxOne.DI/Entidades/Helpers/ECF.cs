/*
 * Maps one row of the ECF table to typed properties over TableAdapterFields: the owning Entidade
 * id, the flag ImportarViaServico and two path strings, CaminhoCat52 and CaminhoNfceSat. Each
 * property reads through GetInt32, GetBoolean or GetString and writes by assigning Value.
 */
using System;
using System.Data;
using Nampula.DI;

namespace TaxOne.DI.Entidades.Helpers
{
    public class ECF : TableAdapter
    {
        public struct Definition
        {
            public static readonly String TableName = "ECF";
        }

        public struct FieldsName
        {
            /// <summary>
            /// The key column here is spelled Id, not ID, so code that builds column names for this
            /// table must use this constant.
            /// </summary>
            public static readonly String Id = "Id";
            public static readonly String Entidade = "Entidade";
            public static readonly String ImportarViaServico = "ImportarViaServico";
            public static readonly String CaminhoCat52 = "CaminhoCat52";
            public static readonly String CaminhoNfceSat = "CaminhoNfceSat";
        }

        private TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, "Código", DbType.Int32, 11, 0, true, true);
        private TableAdapterField m_Entidade = new TableAdapterField(FieldsName.Entidade, "Entidade", DbType.Int32);
        private TableAdapterField m_ImportarViaServico = new TableAdapterField(FieldsName.ImportarViaServico, "Importar via Serviço", DbType.Boolean);
        private TableAdapterField m_CaminhoCat52 = new TableAdapterField(FieldsName.CaminhoCat52, "Caminho dos Arquivos CAT 52", 254);
        private TableAdapterField m_CaminhoNfceSat = new TableAdapterField(FieldsName.CaminhoNfceSat, "Caminho dos Arquivos NFC-e/SAT", 254);

        public ECF() : base(Definition.TableName, false)
        {
        }

        public Int32 Id { get => m_Id.GetInt32(); set => m_Id.Value = value; }
        public Int32 Entidade { get => m_Entidade.GetInt32(); set => m_Entidade.Value = value; }
        public Boolean ImportarViaServico { get => m_ImportarViaServico.GetBoolean(); set => m_ImportarViaServico.Value = value; }
        public String CaminhoCat52 { get => m_CaminhoCat52.GetString(); set => m_CaminhoCat52.Value = value; }
        public String CaminhoNfceSat { get => m_CaminhoNfceSat.GetString(); set => m_CaminhoNfceSat.Value = value; }
    }
}
