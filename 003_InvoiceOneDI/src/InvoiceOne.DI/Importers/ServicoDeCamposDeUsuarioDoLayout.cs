/*
 * Turns the user-field entries of an import layout into ReceiptSettingUserField objects for one
 * company. Each entry's field name, XML path and table become one object, tagged as NF-e 4.00.
 */
using InvoiceOne.DI.Importers.Xmls;
using InvoiceOne.DI.Importers.LayoutDeImportacao;
using System.Collections.Generic;
using System.Linq;

namespace InvoiceOne.DI.Importers
{
    public class ServicoDeCamposDeUsuarioDoLayout
    {
        private readonly ServicoDoLayoutDeImportacaoInfra _servicoDoLayout = new ServicoDoLayoutDeImportacaoInfra();

        /// <summary>
        /// Returns a new list on every call. An empty layout gives an empty list.
        /// </summary>
        public List<ReceiptSettingUserField> ObterCamposDeUsuariosDoLayout(string codigoLayout, int companyId)
        {
            // The false argument is passed to the layout service as it stands. Its meaning is
            // defined there.
            var layoutCamposDeUsuario = _servicoDoLayout.ObterCamposDeUsuarios(codigoLayout, false);

            if (!layoutCamposDeUsuario.Any())
            {
                return new List<ReceiptSettingUserField>();
            }

            var camposDeUsuario = new List<ReceiptSettingUserField>();

            foreach (var layoutDeImportacaoCampoDeUsuario in layoutCamposDeUsuario)
            {
                var campoUsuario = DBInvOne.CreateObject<ReceiptSettingUserField>();
                campoUsuario.EntityId = companyId;
                // Every field built here is fixed to the Nfe400 XML type, whatever the layout.
                campoUsuario.XmlTypeIdEnum = XmlTypeEnum.Nfe400;
                campoUsuario.UserFieldName = layoutDeImportacaoCampoDeUsuario.NomeCampo;
                campoUsuario.XPath = layoutDeImportacaoCampoDeUsuario.CaminhoXml;
                campoUsuario.UserFieldTableId = layoutDeImportacaoCampoDeUsuario.Tabela;
                camposDeUsuario.Add(campoUsuario);
            }

            return camposDeUsuario;
        }
    }
}
