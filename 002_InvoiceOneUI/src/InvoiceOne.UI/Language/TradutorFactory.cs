using System.Resources;

namespace InvoiceOne.UI.Language
{
    public static class TradutorFactory
    {
        /// <summary>The translator of a screen: InvoiceOne.UI.Language.{formulario}.Strings in Portuguese, .en.Strings otherwise.</summary>
        public static Tradutor Criar(string formulario, bool isPt)
        {
            var nome = "InvoiceOne.UI.Language." + formulario + (isPt ? "" : ".en") + ".Strings";
            return new Tradutor(new ResourceManager(nome, typeof(Tradutor).Assembly));
        }
    }
}
