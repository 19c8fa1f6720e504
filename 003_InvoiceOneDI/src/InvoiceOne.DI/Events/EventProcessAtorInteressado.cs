/*
 * Maps one row of the EventProcessAtorInteressado table onto typed properties, each reading or
 * writing a Nampula.DI.TableAdapterField built from the name and description constants declared in
 * the class. The parameterless constructor binds the adapter to the table name and registers an
 * OnBeforeAdd handler that throws when BatchId is 0. The constructor that takes a
 * letter-correction record chains to the parameterless one and then calls CopyBy.
 */
namespace InvoiceOne.DI.Events
{
    public class EventProcessAtorInteressado : Nampula.DI.TableAdapter
    {
        public struct Definition
        {
            public static readonly string TableName = "EventProcessAtorInteressado";
        }

        /// <summary>
        /// Each field declaration below takes one of these strings as its name, so changing a value
        /// here changes the name that field is created with.
        /// </summary>
        public struct FieldsName
        {
            public static readonly string Id = "Id";
            public static readonly string EventId = "EventId";
            public static readonly string BatchId = "BatchId";
            public static readonly string CpfCnpjAtorInteressado = "CpfCnpjAtorInteressado";
            public static readonly string PermitirCpfCnpjCompatilharNfe = "PermitirCpfCnpjCompatilharNfe";
            public static readonly string CardCode = "CardCode";
        }
        /// <summary>
        /// These are passed as the second argument of each field, and several simply repeat the
        /// column name.
        /// </summary>
        public struct FieldsDescription
        {
            public static readonly string Id = "Código";
            public static readonly string EventId = "Código Evento";
            public static readonly string BatchId = "BatchId";
            public static readonly string CpfCnpjAtorInteressado = "CpfCnpjAtorInteressado";
            public static readonly string PermitirCpfCnpjCompatilharNfe = "PermitirCpfCnpjCompatilharNfe";
            public static readonly string CardCode = "CardCode";
        }
        private readonly Nampula.DI.TableAdapterField m_Id = new Nampula.DI.TableAdapterField(FieldsName.Id, FieldsDescription.Id, System.Data.DbType.Int64, 11, 0, true, true);
        private readonly Nampula.DI.TableAdapterField m_EventId = new Nampula.DI.TableAdapterField(FieldsName.EventId, FieldsDescription.EventId, System.Data.DbType.Int32);
        private readonly Nampula.DI.TableAdapterField m_BatchId = new Nampula.DI.TableAdapterField(FieldsName.BatchId, FieldsDescription.BatchId, System.Data.DbType.Int64);

        /// <summary>
        /// Text fields pass a number instead of a DbType: 30 for this one and 100 for CardCode.
        /// </summary>
        private readonly Nampula.DI.TableAdapterField m_CpfCnpjAtorInteressado = new Nampula.DI.TableAdapterField(FieldsName.CpfCnpjAtorInteressado, FieldsDescription.CpfCnpjAtorInteressado, 30);
        private readonly Nampula.DI.TableAdapterField m_PermitirCpfCnpjCompatilharNfe = new Nampula.DI.TableAdapterField(FieldsName.PermitirCpfCnpjCompatilharNfe, FieldsDescription.PermitirCpfCnpjCompatilharNfe, System.Data.DbType.Boolean);
        private readonly Nampula.DI.TableAdapterField m_CardCode = new Nampula.DI.TableAdapterField(FieldsName.CardCode, FieldsDescription.CardCode, 100);

        public EventProcessAtorInteressado() : base(Definition.TableName)
        {
            // Registering the handler here is enough for both constructors, because the copying
            // constructor chains to this one through this().
            this.OnBeforeAdd += EventProcessLetterCorrection_OnBeforeAdd;
        }

        /// <summary>
        /// An exception thrown here propagates to whatever code raised OnBeforeAdd. Only BatchId is
        /// checked, so EventId, CardCode and CpfCnpjAtorInteressado may still be empty.
        /// </summary>
        private void EventProcessLetterCorrection_OnBeforeAdd(object sender, Nampula.DI.TableAdapterEventArgs e)
        {
            if (BatchId == 0)
                throw new System.Exception("Selecione uma Nota Fiscal válida.");
        }

        /// <summary>
        /// Running this() first means the table name and the BatchId check are in place before
        /// CopyBy receives the record.
        /// </summary>
        public EventProcessAtorInteressado(Events.EventProcessLetterCorrectionNfe pEventLetterCorrection) : this()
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

        public string CpfCnpjAtorInteressado
        {
            get { return m_CpfCnpjAtorInteressado.GetString(); }
            set { m_CpfCnpjAtorInteressado.Value = value; }
        }

        public bool PermitirCpfCnpjCompatilharNfe
        {
            get { return m_PermitirCpfCnpjCompatilharNfe.GetBool(); }
            set { m_PermitirCpfCnpjCompatilharNfe.Value = value; }
        }
        public string CardCode
        {
            get { return m_CardCode.GetString(); }
            set { m_CardCode.Value = value; }
        }
    }
}
