using System.Drawing;

namespace InvoiceOne.Service.Properties
{
    // The project's resources. The logo image itself is not in the first commit: the admin screen shows no picture.
    internal static class Resources
    {
        internal static Bitmap logo_service_nfe
        {
            get { return null; }
        }
    }
}
