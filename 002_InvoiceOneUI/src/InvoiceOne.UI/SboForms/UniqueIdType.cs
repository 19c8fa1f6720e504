/*
 * Holds string ids for buttons, menus and a combo box as constants.
 */
namespace InvoiceOne.UI.SboForms
{
    public struct UniqueIdType
    {
        /// <summary>
        /// Consts are copied into callers at compile time, so changed values need callers rebuilt.
        /// </summary>
        public const string OkButton = "1";
        public const string CancelButton = "2";

        public const string FindMenu = "1281";
        public const string AddMenu = "1282";

        public const string MoveFirstMenu = "1290";
        public const string MoveNextMenu = "1288";
        public const string MovePreviousMenu = "1289";
        public const string MoveLastMenu = "1291";

        public const string ModelComboBox = "2062";
    }
}
