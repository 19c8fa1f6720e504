/*
 * Holds CST codes for ICMS, each with a text description. The constructor attaches a handler to
 * OnAfterCreate. When the base class raises that event, the handler inserts fifteen fixed code and
 * description pairs through one SettingCst instance obtained from DBInvOne.CreateObject. The copy
 * constructor chains to the default constructor, so copies get the handler too.
 */
using Nampula.DI;
using System.Data;

namespace InvoiceOne.DI.Settings
{
    public class SettingCst : TableAdapter
    {
        #region Fields

        /// <summary>
        /// Id passes its settings positionally: Int32, size 11, default 0, primary key true and
        /// allows nulls true. This is the same argument order that DocTaxComp spells out by name.
        /// </summary>
        readonly TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, FieldsDescription.Id, DbType.Int32, 11, 0, true, true);
        /// <summary>
        /// Code and Situation take one numeric argument each, 10 and 200, and no DbType.
        /// </summary>
        TableAdapterField m_Code = new TableAdapterField(FieldsName.Code, FieldsDescription.Code, 10);
        TableAdapterField m_Situation = new TableAdapterField(FieldsName.Situation, FieldsDescription.Situation, 200);
        #endregion

        public SettingCst() : base(Definition.TableName, false)
        {
            // Seeding is tied to OnAfterCreate rather than to construction, so the rows are
            // written when that event fires, not each time a SettingCst is created.
            OnAfterCreate += SettingCst_OnAfterCreate;
        }

        /// <summary>
        /// The handler makes its own instance and does not use sender. That one object is reused,
        /// with Code and Situation overwritten before each Add. Each Add writes whatever pair is
        /// set at that moment, so each pair of assignments must stay directly above its Add; moving
        /// an Add up would store the previous pair again.
        /// </summary>
        private void SettingCst_OnAfterCreate(object sender, TableAdapterEventArgs e)
        {
            var settingCst = DBInvOne.CreateObject<SettingCst>();

            // Codes are two-character, zero-padded strings, for example "02" rather than "2". Any
            // lookup by Code must use the same form.
            settingCst.Code = "00";
            settingCst.Situation = "Nacional Tributado Integralmente";
            settingCst.Add();

            settingCst.Code = "02";
            settingCst.Situation = "Nacional Tributação monofásica própria sobre combustíveis";
            settingCst.Add();

            settingCst.Code = "10";
            settingCst.Situation = "Nacional Tributada e com cobrança do ICMS por substituição tributária";
            settingCst.Add();

            settingCst.Code = "15";
            settingCst.Situation = "Nacional Tributação monofásica própria e com responsabilidade pela retenção sobre combustíveis";
            settingCst.Add();

            settingCst.Code = "20";
            settingCst.Situation = "Nacional Com redução de base de cálculo";
            settingCst.Add();

            settingCst.Code = "30";
            settingCst.Situation = "Nacional Isenta ou não-tributada e com cobrança do ICMS por substituição tributária";
            settingCst.Add();

            settingCst.Code = "40";
            settingCst.Situation = "Nacional Isenta";
            settingCst.Add();

            settingCst.Code = "41";
            settingCst.Situation = "Nacional Não-tributada";
            settingCst.Add();

            settingCst.Code = "50";
            settingCst.Situation = "Nacional Suspensão";
            settingCst.Add();

            settingCst.Code = "51";
            settingCst.Situation = "Nacional Diferimento";
            settingCst.Add();

            settingCst.Code = "53";
            settingCst.Situation = "Nacional Tributação monofásica sobre combustíveis com recolhimento diferido";
            settingCst.Add();

            settingCst.Code = "60";
            settingCst.Situation = "Nacional ICMS cobrado anteriormente por substituição tributária";
            settingCst.Add();

            settingCst.Code = "61";
            settingCst.Situation = "Nacional Tributação monofásica sobre combustíveis cobrada anteriormente";
            settingCst.Add();

            settingCst.Code = "70";
            settingCst.Situation = "Nacional Com redução de base de cálculo e cobrança do ICMS por substituição tributária";
            settingCst.Add();

            settingCst.Code = "90";
            settingCst.Situation = "Nacional Outras";
            settingCst.Add();
        }

        /// <summary>
        /// The default constructor runs first, so the handler is attached before CopyBy copies the
        /// values.
        /// </summary>
        public SettingCst(SettingCst pSettingCst) : this() => CopyBy(pSettingCst);

        public int Id
        {
            get => m_Id.GetInt32();
            set => m_Id.Value = value;
        }

        public string Code
        {
            get => m_Code.GetString();
            set => m_Code.Value = value;
        }

        public string Situation
        {
            get => m_Situation.GetString();
            set => m_Situation.Value = value;
        }

        public struct Definition
        {
            /// <summary>
            /// This string names the table the base constructor binds to.
            /// </summary>
            public static readonly string TableName = "SettingCst";
        }

        public struct FieldsName
        {
            public static readonly string Id = "Id";
            public static readonly string Code = "Code";
            public static readonly string Situation = "Situation";
        }

        public struct FieldsDescription
        {
            public static readonly string Id = "Id";
            public static readonly string Code = "Código";
            public static readonly string Situation = "Descrição";
        }
    }
}
