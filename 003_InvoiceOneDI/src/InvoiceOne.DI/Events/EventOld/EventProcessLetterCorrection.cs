/*
 * Maps the EventProcessLetterCorrection table to a batch number and a reason text, and refuses to
 * add a row unless the batch number is nonzero and the reason has between 15 and 1000 characters.
 * The check runs in a handler for the base class's OnBeforeAdd event, which the parameterless
 * constructor subscribes.
 */
using Nampula.DI;
using System;
using System.Data;

namespace InvoiceOne.DI.Events.EventOld
{
    /// <summary>
    /// <para>Classe para a tabela EventProcessLetterCorrection</para>
    /// <para>Class for the EventProcessLetterCorrection table</para>
    /// </summary>
    public class EventProcessLetterCorrection : TableAdapter
    {
        public struct Definition
        {
            public static readonly string TableName = "EventProcessLetterCorrection";
        }

        public struct FieldsName
        {
            public static readonly string BatchId = "BatchId";
            public static readonly string Reason = "Reason";
        }

        public struct FieldsDescription
        {
            public static readonly string BatchId = "Nº do Lote";
            public static readonly string Reason = "Justificativa";
        }

        private readonly TableAdapterField m_BatchId = new TableAdapterField(FieldsName.BatchId, FieldsDescription.BatchId, DbType.Int64);
        private readonly TableAdapterField m_Reason = new TableAdapterField(FieldsName.Reason, FieldsDescription.Reason, 1000);

        /// <summary>
        /// Construtor da classe
        /// </summary>
        public EventProcessLetterCorrection() : base(Definition.TableName, false)
        {
            // Subscribing here means the copy constructor, which chains to this one, also carries
            // the validation.
            OnBeforeAdd += EventProcessLetterCorrection_OnBeforeAdd;
        }

        private void EventProcessLetterCorrection_OnBeforeAdd(object sender, TableAdapterEventArgs e)
        {
            // A BatchId of 0 is taken as no invoice selected and is rejected with an exception.
            if (BatchId == 0)
            {
                throw new Exception("Selecione uma Nota Fiscal válida.");
            }
            // The bounds are inclusive: a 14-character reason throws, 15 and 1000 pass, and 1001
            // throws. The upper bound matches the 1000 size given to m_Reason.
            if (Reason.Length < 15 || Reason.Length > 1000)
            {
                throw new Exception("A justificativa deve conter no mínimo 15 e no máximo 1000 caracteres.");
            }
        }

        /// <summary>
        /// Runs the parameterless constructor first, so the table name is set and the handler is
        /// attached before CopyBy copies the values.
        /// </summary>
        public EventProcessLetterCorrection(EventProcessLetterCorrection pEventLetterCorrection) : this() { CopyBy(pEventLetterCorrection); }

        /// <summary>
        /// <para>Nº do Lote</para>
        /// <para>Nº of Lot</para>
        /// <para>Nº do Lote</para>
        /// </summary>
        public long BatchId
        {
            get { return m_BatchId.GetInt64(); }
            set { m_BatchId.Value = value; }
        }

        /// <summary>
        /// <para>Justificativa</para>
        /// <para>Justification</para>
        /// <para>Justificación</para>
        /// </summary>
        public string Reason
        {
            get { return m_Reason.GetString(); }
            set { m_Reason.Value = value; }
        }
    }
}
