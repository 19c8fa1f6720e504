/*
 * Stores, per company and per outgoing document (DocEntry plus DocType), which emission type is
 * used for NF-e and for NFC-e, and enforces contingency data before saving. Integer columns hold
 * the two emission types, with enum-typed properties on top that cast to and from EmissionTypeEnum
 * and EmissionTypeNfceEnum. A handler attached to both insert and update clears the justification
 * when both types are Normal. Otherwise it demands a contingency date and a justification of at
 * least 15 characters. GetTypeEmession looks up the row for a given company, document entry and
 * document type.
 */
using Nampula.DI;
using System;
using System.Collections.Generic;
using System.Linq;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Settings
{
    public class SettingTypeOfEmission : TableAdapter
    {
        #region Table Definition
        public struct Definition
        {
            public static readonly string TableName = "SettingTypeOfEmission";
        }
        #endregion

        #region Field Definitions
        public struct FieldsName
        {
            public static readonly string Id = "Id";
            public static readonly string CompanyId = "CompanyId";
            public static readonly string DocEntry = "DocEntry";
            public static readonly string DocType = "DocType";
            public static readonly string EmissionTypeIdNfe = "EmissionTypeIdNfe";
            public static readonly string EmissionTypeNfceId = "EmissionTypeNfceId";
            public static readonly string DataHoraContingencia = "DataHoraContingencia";
            public static readonly string JustificativaContingencia = "JustificativaContingencia";
        }

        public struct FieldsDescription
        {
            public static readonly string Id = "Id";
            public static readonly string CompanyId = "Empresa";
            public static readonly string DocEntry = "Doc. Saida";
            public static readonly string DocType = "Documento";
            public static readonly string EmissionTypeIdNfe = "Tipo de Emissão NF-e";
            public static readonly string EmissionTypeNfceId = "Tipo de Emissão NFC-e";
            public static readonly string DataHoraContingencia = "Data/Hora da entrada em contingência";
            public static readonly string JustificativaContingencia = "Justificativa da entrada em contingência";
        }
        #endregion

        #region Fields
        TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, FieldsDescription.Id, System.Data.DbType.Int32, 11, 0, true, true);
        TableAdapterField m_CompanyId = new TableAdapterField(FieldsName.CompanyId, FieldsDescription.CompanyId, System.Data.DbType.Int32);
        TableAdapterField m_DocEntry = new TableAdapterField(FieldsName.DocEntry, FieldsDescription.DocEntry, System.Data.DbType.Int32);
        TableAdapterField m_DocType = new TableAdapterField(FieldsName.DocType, FieldsDescription.DocType, System.Data.DbType.Int32);
        TableAdapterField m_EmissionTypeIdNfe = new TableAdapterField(FieldsName.EmissionTypeIdNfe, FieldsDescription.EmissionTypeIdNfe, System.Data.DbType.Int32);
        TableAdapterField m_EmissionTypeNfceId = new TableAdapterField(FieldsName.EmissionTypeNfceId, FieldsDescription.EmissionTypeNfceId, System.Data.DbType.Int32);
        TableAdapterField m_DataHoraContingencia = new TableAdapterField(FieldsName.DataHoraContingencia, FieldsDescription.DataHoraContingencia, System.Data.DbType.DateTime);
        /// <summary>
        /// Justification text, built with 240 as its numeric argument; the save check adds a lower
        /// bound of 15 characters.
        /// </summary>
        TableAdapterField m_JustificativaContingencia = new TableAdapterField(FieldsName.JustificativaContingencia, FieldsDescription.JustificativaContingencia, 240);
        #endregion

        #region Constructors
        /// <summary>
        /// Attaches one validator to both insert and update, so either kind of save goes through
        /// the same contingency rules.
        /// </summary>
        public SettingTypeOfEmission() : base(Definition.TableName, false)
        {
            OnBeforeAdd += SettingTypeOfEmission_OnBeforeSave;
            OnBeforeUpdate += SettingTypeOfEmission_OnBeforeSave;
        }

        /// <summary>
        /// Chains to this() so the hooks exist before CopyBy fills values from
        /// pSettingTypeOfEmission.
        /// </summary>
        public SettingTypeOfEmission(SettingTypeOfEmission pSettingTypeOfEmission) : this() { CopyBy(pSettingTypeOfEmission); }

        private void SettingTypeOfEmission_OnBeforeSave(object sender, TableAdapterEventArgs e)
        {
            // When both emission types are Normal, the justification is wiped before saving, so a
            // row set back to Normal keeps no justification text. This branch and the next one are
            // mutually exclusive.
            if (EmissionIdEnum == EmissionTypeEnum.Normal &&
                EmissionNfceIdEnum == EmissionTypeNfceEnum.Normal)
            {
                JustificativaContingencia = string.Empty;
            }

            // A non-Normal type on either document kind triggers all three checks, in order: date,
            // non-blank justification, then length. Example: NF-e in contingency, NFC-e Normal,
            // justification "queda de rede" (13 characters). It passes the blank test and fails
            // the length test.
            if (EmissionIdEnum != EmissionTypeEnum.Normal ||
                EmissionNfceIdEnum != EmissionTypeNfceEnum.Normal)
            {
                // Only DateTime.MinValue can satisfy <=, so any later date passes, however far in
                // the past or future.
                if (DataHoraContingencia <= DateTime.MinValue)
                    throw new Exception("Favor informar a data/hora da entrada em contingência.");

                if (string.IsNullOrWhiteSpace(JustificativaContingencia))
                    throw new Exception("Favor informar a Justificativa da entrada em contingência.");

                // Length counts every character, spaces included. An all-space string never
                // reaches this check, because the previous check rejects it.
                if (JustificativaContingencia.Length < 15)
                    throw new Exception("Favor informar a Justificativa da entrada em contingência com pelo menos 15 caracteres.");
            }
        }
        #endregion

        #region Properties
        public int Id
        {
            get { return m_Id.GetInt32(); }
            set { m_Id.Value = value; }
        }

        public int CompanyId
        {
            get { return m_CompanyId.GetInt32(); }
            set { m_CompanyId.Value = value; }
        }

        public int DocEntry
        {
            get { return m_DocEntry.GetInt32(); }
            set { m_DocEntry.Value = value; }
        }

        public int DocType
        {
            get { return m_DocType.GetInt32(); }
            set { m_DocType.Value = value; }
        }

        public int EmissionTypeIdNfe
        {
            get { return m_EmissionTypeIdNfe.GetInt32(); }
            set { m_EmissionTypeIdNfe.Value = value; }
        }

        public EmissionTypeEnum EmissionIdEnum
        {
            // A plain cast: an integer with no matching enum member still converts without error,
            // and the save check then treats it as non-Normal.
            get { return (EmissionTypeEnum)EmissionTypeIdNfe; }
            set { EmissionTypeIdNfe = value.To<int>(); }
        }

        public int EmissionTypeNfceId
        {
            get { return m_EmissionTypeNfceId.GetInt32(); }
            set { m_EmissionTypeNfceId.Value = value; }
        }

        public EmissionTypeNfceEnum EmissionNfceIdEnum
        {
            get { return (EmissionTypeNfceEnum)EmissionTypeNfceId; }
            set { EmissionTypeNfceId = value.To<int>(); }
        }

        public DateTime DataHoraContingencia
        {
            get { return m_DataHoraContingencia.GetDateTime(); }
            set { m_DataHoraContingencia.Value = value; }
        }

        public string JustificativaContingencia
        {
            get { return m_JustificativaContingencia.GetString(); }
            set { m_JustificativaContingencia.Value = value; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Ignores the current instance's values. It builds a fresh object through
        /// DBInvOne.CreateObject, adds one QueryParam each for CompanyId, DocEntry and DocType, and
        /// loads matching rows with FillCollection. It returns null when nothing matches; with
        /// several matches, the first in the returned list wins.
        /// </summary>
        public SettingTypeOfEmission GetTypeEmession(int companyId, int docEntry, int docType)
        {
            var settingTypeOfEmission = DBInvOne.CreateObject<SettingTypeOfEmission>();
            var whereParam = new TableQuery(settingTypeOfEmission, false);

            whereParam.Where.Add(new QueryParam(settingTypeOfEmission.Collumns[SettingTypeOfEmission.FieldsName.CompanyId], companyId));
            whereParam.Where.Add(new QueryParam(settingTypeOfEmission.Collumns[SettingTypeOfEmission.FieldsName.DocEntry], docEntry));
            whereParam.Where.Add(new QueryParam(settingTypeOfEmission.Collumns[SettingTypeOfEmission.FieldsName.DocType], docType));

            List<SettingTypeOfEmission> listSettingTypeOfEmission = settingTypeOfEmission.FillCollection<SettingTypeOfEmission>(whereParam);

            if (listSettingTypeOfEmission.Count() == 0)
                return null;
            else
                return listSettingTypeOfEmission.FirstOrDefault();
        }
        #endregion
    }
}
