/*
 * Describes a message table for the Nampula TableAdapter, with an Int32 Id, a Message text up to
 * 300 long and an Int32 StatusId.
 */
namespace InvoiceOne.DI.Processes
{
    public partial class MessageReturn : Nampula.DI.TableAdapter
    {
        #region Fiels


         Nampula.DI.TableAdapterField m_Id = new Nampula.DI.TableAdapterField(FieldsName.Id, FieldsDescription.Id, System.Data.DbType.Int32, 11, 0, true, false);
         Nampula.DI.TableAdapterField m_Message = new Nampula.DI.TableAdapterField(FieldsName.Message, FieldsDescription.Message, 300);
         Nampula.DI.TableAdapterField m_StatusId = new Nampula.DI.TableAdapterField(FieldsName.StatusId, FieldsDescription.StatusId, System.Data.DbType.Int32);
        #endregion


        #region Construtores
        public MessageReturn()
            : base(Definition.TableName, false)
        {
            this.InicialValue = true;
            // The handler is registered per instance in the constructor, so it is in place before
            // the instance is first used.
            this.OnBeforeLoadValues += MessageReturn_OnBeforeLoadValues;
        }
        #endregion
    }
}
