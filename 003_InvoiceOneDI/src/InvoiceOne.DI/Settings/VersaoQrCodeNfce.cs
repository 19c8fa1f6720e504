/*
 * Supplies the two NFC-e QR code versions for the VersaoQrCodeNfce domain table and can copy an
 * existing instance.
 */
using Nampula.DI;
using System.Collections.Generic;

namespace InvoiceOne.DI.Settings
{
    public class VersaoQrCodeNfce : TableAdapterDomain<QrCodeNfceEnum>
    {
        public struct Definition
        {
            public static readonly string TableName = "VersaoQrCodeNfce";
        }

        public VersaoQrCodeNfce() : base(Definition.TableName)
        {
            OnBeforeLoadValues += VersaoQrCodeNfce_OnBeforeLoadValues;
        }

        private void VersaoQrCodeNfce_OnBeforeLoadValues(object Sender, TableAdapterEventArgs e)
        {
            // Lists version 3.0 before 2.0, and the base receives the values in this list order.
            InicialValues = new List<TableAdapter>
            {
                new VersaoQrCodeNfce { ID = QrCodeNfceEnum.QrCode3, Description = "QrCode 3.0"},
                new VersaoQrCodeNfce { ID = QrCodeNfceEnum.QrCode2, Description = "QrCode 2.0"}
            };
        }

        /// <summary>
        /// Chains to the parameterless constructor so the handler is subscribed before CopyBy
        /// copies the source.
        /// </summary>
        public VersaoQrCodeNfce(VersaoQrCodeNfce pVersaoQrCodeNfce) : this()
        {
            CopyBy(pVersaoQrCodeNfce);
        }
    }
}
