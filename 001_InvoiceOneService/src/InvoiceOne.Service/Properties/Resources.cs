using System.Drawing;

namespace InvoiceOne.Service.Properties
{
    // Recursos do projeto. A imagem do logotipo não está no primeiro commit: a tela de administração não mostra figura.
    internal static class Resources
    {
        internal static Bitmap logo_service_nfe
        {
            get { return null; }
        }
    }
}
