using System.Resources;

namespace InvoiceOne.UI.Language
{
    public static class TradutorFactory
    {
        /// <summary>O tradutor de uma tela: InvoiceOne.UI.Language.{formulario}.Strings em português, .en.Strings nos demais idiomas.</summary>
        public static Tradutor Criar(string formulario, bool isPt)
        {
            var nome = "InvoiceOne.UI.Language." + formulario + (isPt ? "" : ".en") + ".Strings";
            return new Tradutor(new ResourceManager(nome, typeof(Tradutor).Assembly));
        }
    }
}
