/*
 * Builds the lookup of DF-e integration models as a table adapter keyed by ModeloIntegracaoDfeEnum
 * and tied to the table name in Definition. The constructor attaches a handler to the base class's
 * before-load event, and that handler sets InicialValues to one entry per model with its display
 * text.
 */
using Nampula.DI;
using System.Collections.Generic;

namespace InvoiceOne.DI.Importers
{
    public class ModeloIntegracaoDfe : TableAdapterDomain<ModeloIntegracaoDfeEnum>
    {
        public ModeloIntegracaoDfe() : base(Definition.TableName)
        {
            OnBeforeLoadValues += ModeloDocIntegracao_OnBeforeLoadValues;
        }

        private void ModeloDocIntegracao_OnBeforeLoadValues(object sender, TableAdapterEventArgs e)
        {
            // The list is rebuilt each time the event fires. Each entry is itself a new
            // ModeloIntegracaoDfe, so its constructor also attaches a handler to that instance.
            InicialValues = new List<TableAdapter>
            {
                //INFORMAR AQUI OS MODELOS
                new ModeloIntegracaoDfe { ID = ModeloIntegracaoDfeEnum.Nenhum, Description = "Não Informado" },
                new ModeloIntegracaoDfe { ID = ModeloIntegracaoDfeEnum.NFe, Description = "NF-e" },
                new ModeloIntegracaoDfe { ID = ModeloIntegracaoDfeEnum.NFCe, Description = "NFC-e" },
                new ModeloIntegracaoDfe { ID = ModeloIntegracaoDfeEnum.NFSe, Description = "NFS-e" },
                new ModeloIntegracaoDfe { ID = ModeloIntegracaoDfeEnum.CTe, Description = "CT-e" },
                new ModeloIntegracaoDfe { ID = ModeloIntegracaoDfeEnum.CTeOs, Description = "CT-e OS" },
                new ModeloIntegracaoDfe { ID = ModeloIntegracaoDfeEnum.NFCom, Description = "NFCom" },
            };
        }

        public new struct Definition
        {
            public static readonly string TableName = "ModeloIntegracaoDfe";
        }
    }
}
