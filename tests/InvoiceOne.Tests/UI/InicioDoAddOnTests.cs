using System.Linq;
using Nampula.UI;
using Xunit;

namespace InvoiceOne.Tests.UI
{
    // The add-on's start (InvoiceOneStartup.Run, as Program.Main calls it) in the SAP client stand-in under Xvfb: it connects
    // to the company, starts DBInvOne, checks the licence (the licence stand-in refuses: the add-on says so on the status
    // bar and goes on) and adds its menu under Modules with the screens.
    public class InicioDoAddOnTests
    {
        [Fact]
        public void AddOnIniciaNoSapEMostraSeuMenu()
        {
            var menus = AddOnDeTeste.Na(() => ApplicationSAP.GetInstance().SAPApp.Menus.Item("43520").SubMenus.Cast<SAPbouiCOM.MenuItem>()
                .Single(m => m.String == "TaxPlus NF-e / NFC-e").SubMenus.Cast<SAPbouiCOM.MenuItem>().Select(m => m.String).ToList());
            Assert.Contains("Acompanhamento de Documentos (Follow-Up)", menus);
            Assert.Contains("Inutilização de Numeração", menus);
            Assert.Contains("Configuração", menus);
            // o aviso diz o que o programa faz: as NF-e da empresa sem licença continuam sendo transmitidas (e autorizadas, tests/NFe)
            Assert.Contains(Application.GetInstance().Messages, m => m.Contains("Licença não encontrada") && m.EndsWith("As NF-e destas empresas continuam sendo transmitidas."));
        }
    }
}
