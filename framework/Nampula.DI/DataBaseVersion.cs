using System;
using System.Data;

namespace Nampula.DI
{
    /// <summary>Onde um DataBaseAdapter guarda a versão do assembly que por último criou ou atualizou o seu banco.</summary>
    internal sealed class DataBaseVersion : TableAdapter
    {
        private TableAdapterField m_Id = new TableAdapterField("Id", "Código", DbType.Int32, 11, 0, true, true);
        private TableAdapterField m_Version = new TableAdapterField("Version", "Versão", 50);
        private TableAdapterField m_UpdateDate = new TableAdapterField("UpdateDate", "Data", DbType.DateTime);

        public DataBaseVersion() : base("DataBaseVersion", false)
        { }

        public string Version { get => m_Version.GetString(); set => m_Version.Value = value; }
        public DateTime UpdateDate { get => m_UpdateDate.GetDateTime(); set => m_UpdateDate.Value = value; }
    }
}
