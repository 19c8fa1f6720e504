/*
 * Maps one row of the EventProcessLetterCorrectionNfe table onto typed properties backed by
 * Nampula.DI.TableAdapterField members, built from the name and description constants declared in
 * the class. The parameterless constructor binds the table name and registers an OnBeforeAdd check
 * requiring a nonzero BatchId and a Reason of 15 to 1000 characters. The copying constructor
 * chains to it before calling CopyBy with another record of the same type.
 */
namespace InvoiceOne.DI.Events
{
    public class EventProcessLetterCorrectionNfe : Nampula.DI.TableAdapter
    {
        public struct Definition
        {
            public static readonly string TableName = "EventProcessLetterCorrectionNfe";
        }

        public struct FieldsName
        {
            public static readonly string Id = "Id";
            public static readonly string EventId = "EventId";
            public static readonly string BatchId = "BatchId";
            public static readonly string Reason = "Reason";
        }
        public struct FieldsDescription
        {
            public static readonly string Id = "Código";
            public static readonly string EventId = "Código Evento";
            public static readonly string BatchId = "Nº do Lote";
            public static readonly string Reason = "Justificativa";

        }
        private readonly Nampula.DI.TableAdapterField m_Id = new Nampula.DI.TableAdapterField(FieldsName.Id, FieldsDescription.Id, System.Data.DbType.Int64, 11, 0, true, true);
        private readonly Nampula.DI.TableAdapterField m_EventId = new Nampula.DI.TableAdapterField(FieldsName.EventId, FieldsDescription.EventId, System.Data.DbType.Int32);
        private readonly Nampula.DI.TableAdapterField m_BatchId = new Nampula.DI.TableAdapterField(FieldsName.BatchId, FieldsDescription.BatchId, System.Data.DbType.Int64);
        /// <summary>
        /// The 1000 given here equals the upper bound that the OnBeforeAdd check enforces on
        /// Reason.
        /// </summary>
        private readonly Nampula.DI.TableAdapterField m_Reason = new Nampula.DI.TableAdapterField(FieldsName.Reason, FieldsDescription.Reason, 1000);

        public EventProcessLetterCorrectionNfe() : base(Definition.TableName)
        {
            this.OnBeforeAdd += EventProcessLetterCorrection_OnBeforeAdd;
        }

        /// <summary>
        /// BatchId is tested before Reason, so a record that fails both checks gets only the
        /// invoice message.
        /// </summary>
        private void EventProcessLetterCorrection_OnBeforeAdd(object sender, Nampula.DI.TableAdapterEventArgs e)
        {
            if (BatchId == 0)
                throw new System.Exception("Selecione uma Nota Fiscal válida.");

            // Both bounds are inclusive: a 14-character reason throws, 15 or 1000 characters pass,
            // and 1001 throws.
            if (Reason.Length < 15 || Reason.Length > 1000)
                throw new System.Exception("A justificativa deve conter no mínimo 15 e no máximo 1000 caracteres.");
        }

        /// <summary>
        /// Chaining to this() registers the same validation on the copy.
        /// </summary>
        public EventProcessLetterCorrectionNfe(EventProcessLetterCorrectionNfe pEventLetterCorrection) : this()
        {
            CopyBy(pEventLetterCorrection);
        }
        public long Id
        {
            get { return m_Id.GetInt64(); }
            set { m_Id.Value = value; }
        }
        public int EventId
        {
            get { return m_EventId.GetInt32(); }
            set { m_EventId.Value = value; }
        }

        public long BatchId
        {
            get { return m_BatchId.GetInt64(); }
            set { m_BatchId.Value = value; }
        }
        public string Reason
        {
            get { return m_Reason.GetString(); }
            set { m_Reason.Value = value; }
        }
    }
}
