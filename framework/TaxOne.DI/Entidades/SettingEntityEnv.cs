/*
 * Maps one row of SettingEntityEnv to typed properties: EntityId, the integer EnvironmentNfse with
 * an enum view over it, and the flag UsarPadraoNacional. Each property reads its TableAdapterField
 * and writes by assigning Value. EnvironmentInvEnum below defines the numbers that EnvironmentNfse
 * is read against.
 */
using System;
using System.Data;
using Nampula.DI;

namespace TaxOne.DI.Entidades
{
    // Parâmetros de ambiente de uma entidade (banco do TaxOne): o ambiente da NFS-e e se ela emite pelo padrão nacional.
    public class SettingEntityEnv : TableAdapter
    {
        public struct Definition
        {
            public static readonly String TableName = "SettingEntityEnv";
        }

        public struct FieldsName
        {
            public static readonly String ID = "ID";
            public static readonly String EntityId = "EntityId";
            public static readonly String EnvironmentNfse = "EnvironmentNfse";
            public static readonly String UsarPadraoNacional = "UsarPadraoNacional";
        }

        private TableAdapterField m_ID = new TableAdapterField(FieldsName.ID, "Código", DbType.Int32, 11, 0, true, true);
        private TableAdapterField m_EntityId = new TableAdapterField(FieldsName.EntityId, "Entidade", DbType.Int32);
        private TableAdapterField m_EnvironmentNfse = new TableAdapterField(FieldsName.EnvironmentNfse, "Ambiente da NFS-e", DbType.Int32);
        private TableAdapterField m_UsarPadraoNacional = new TableAdapterField(FieldsName.UsarPadraoNacional, "Usar o padrão nacional da NFS-e", DbType.Boolean);

        public SettingEntityEnv() : base(Definition.TableName, false)
        {
        }

        public Int32 ID { get => m_ID.GetInt32(); set => m_ID.Value = value; }
        public Int32 EntityId { get => m_EntityId.GetInt32(); set => m_EntityId.Value = value; }
        public Int32 EnvironmentNfse { get => m_EnvironmentNfse.GetInt32(); set => m_EnvironmentNfse.Value = value; }
        /// <summary>
        /// Unchecked cast over EnvironmentNfse: a stored 1 reads as Producao and 2 as Homologacao,
        /// while any other number, such as 0, reads as an unnamed enum value rather than failing.
        /// </summary>
        public EnvironmentInvEnum EnvironmentNfseEnum { get => (EnvironmentInvEnum)EnvironmentNfse; set => EnvironmentNfse = (int)value; }
        public Boolean UsarPadraoNacional { get => m_UsarPadraoNacional.GetBoolean(); set => m_UsarPadraoNacional.Value = value; }
    }

    // Ambiente dos documentos de uma entidade (1 produção, 2 homologação, como o tpAmb).
    public enum EnvironmentInvEnum
    {
        /// <summary>
        /// These numbers are what EnvironmentNfse stores, so changing them changes how existing
        /// rows are read.
        /// </summary>
        Producao = 1,
        Homologacao = 2
    }
}
