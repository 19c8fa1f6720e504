/*
 * Fixed domain table of NF-e freight modes. The constructor hooks OnBeforeLoadValues, and the
 * handler supplies the six seed rows, each a TipoFreteEnum value with its description.
 */
using InvoiceOne.DI.Models;
using Nampula.DI;
using System.Collections.Generic;

namespace InvoiceOne.DI.Importers
{
    // Modalidades de frete da NF-e (modFrete) com suas descrições, mostradas com o frete de um documento recebido.
    public class TipoFrete : TableAdapterDomain<TipoFreteEnum>
    {
        public TipoFrete() : base(Definition.TableName)
        {
            OnBeforeLoadValues += TipoFrete_OnBeforeLoadValues;
        }

        /// <summary>
        /// Rebuilds InicialValues on each raise of the event. Each entry is a new TipoFrete whose
        /// ID is the enum value and whose Description is the text stored with it, so a new
        /// TipoFreteEnum member needs a row added here to be seeded.
        /// </summary>
        void TipoFrete_OnBeforeLoadValues(object sender, TableAdapterEventArgs e)
        {
            InicialValues = new List<TableAdapter>()
                            {
                                new TipoFrete { ID = TipoFreteEnum.PorContaEmitente, Description = "Contratação do Frete por conta do Remetente (CIF)" },
                                new TipoFrete { ID = TipoFreteEnum.PorContaDestinatario, Description = "Contratação do Frete por conta do Destinatário (FOB)" },
                                new TipoFrete { ID = TipoFreteEnum.PorContaTerceiros, Description = "Contratação do Frete por conta de Terceiros" },
                                new TipoFrete { ID = TipoFreteEnum.TransporteProprioPorContaDoRemetente, Description = "Transporte Próprio por conta do Remetente" },
                                new TipoFrete { ID = TipoFreteEnum.TransporteProprioPorContaDoDestinatario, Description = "Transporte Próprio por conta do Destinatário" },
                                new TipoFrete { ID = TipoFreteEnum.SemFrete, Description = "Sem Ocorrência de Transporte" },
                            };
        }

        public partial struct Definition
        {
            /// <summary>
            /// Table name passed to the base constructor.
            /// </summary>
            public static readonly string TableName = "TipoFrete";
        }
    }
}
