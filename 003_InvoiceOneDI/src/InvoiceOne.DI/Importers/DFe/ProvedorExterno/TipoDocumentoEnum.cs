/*
 * Defines a lookup table of document directions keyed by TipoDocumentoEnumEnum, with three seeded
 * rows (Entrada, Saída, Evento) and their descriptions.
 */
using System.Collections.Generic;
using Nampula.DI;

namespace InvoiceOne.DI.Importers.DFe.ProvedorExterno
{
    public class TipoDocumentoEnum : TableAdapterDomain<TipoDocumentoEnumEnum>
    {
        public struct Definition
        {
            public static readonly string TableName = "TipoDocumentoEnum";
        }

        public TipoDocumentoEnum() :
            base(Definition.TableName)
        {
            // Subscribing in the constructor means every instance has its seed handler attached
            // before the base adapter loads values, including the row instances built inside the
            // handler.
            OnBeforeLoadValues += TipoDocumentoEnum_OnBeforeLoadValues;
        }

        /// <summary>
        /// Each time the event is raised, this assigns a new list, so the seed is exactly these
        /// three rows.
        /// </summary>
        void TipoDocumentoEnum_OnBeforeLoadValues(object sender, TableAdapterEventArgs e)
        {
            (this).InicialValues = new List<TableAdapter>
            {
                new TipoDocumentoEnum()
                {
                    ID = TipoDocumentoEnumEnum.Entrada,
                    Description = "Entrada"
                },
                new TipoDocumentoEnum()
                {
                    ID = TipoDocumentoEnumEnum.Saida,
                    Description = "Saída"
                },
                new TipoDocumentoEnum()
                {
                    ID = TipoDocumentoEnumEnum.Evento,
                    Description = "Evento"
                }
            };
        }        
    }
}    
