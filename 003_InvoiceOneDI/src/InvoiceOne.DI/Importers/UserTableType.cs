using Nampula.DI;

namespace InvoiceOne.DI.Importers
{
    /// <summary>
    /// Class representing the UserTableType table
    /// </summary>
    public class UserTableType : TableAdapterDomain<UserTableTypeEnum>
    {
        /// <summary>
        /// Field definition for UserTableType table
        /// </summary>
        public struct Definition
        {
            public static readonly string TableName = "UserTableType";
        }

        #region Construction/Destruction

        /// <summary>
        /// Initializes a new instance of the <see cref="UserTableType"/> class.
        /// </summary>
        public UserTableType()
            : base(Definition.TableName)
        {
            this.OnBeforeLoadValues += new TableAdapterEventHandler(UserTableType_OnBeforeLoadValues);
        }
        private void UserTableType_OnBeforeLoadValues(object sender, TableAdapterEventArgs e)
        {
            InicialValues = new System.Collections.Generic.List<TableAdapter>()
            {
                //Documento
                new UserTableType()
                {
                    ID = UserTableTypeEnum.Document,
                    Description = "Documento"
                },
                //Linha do documento
                new UserTableType()
                {
                    ID = UserTableTypeEnum.LineOfDocument,
                    Description = "Linha do Documento"
                }
            };
        }
        #endregion Construction/Destruction
    }
}
