/*
 * Defines a domain table keyed by ScaleRelevanceEnum. On OnBeforeLoadValues it is seeded with
 * three entries: a "none selected" choice, and S and N options for production at relevant and
 * non-relevant scale.
 */
using Nampula.DI;
using System.Collections.Generic;

namespace InvoiceOne.DI.Settings
{
    public class ScaleRelevance : TableAdapterDomain<ScaleRelevanceEnum>
    {
        public ScaleRelevance() : base(Definition.TableName) => OnBeforeLoadValues += ScaleRelevance_OnBeforeLoadValues;

        private void ScaleRelevance_OnBeforeLoadValues(object sender, TableAdapterEventArgs e)
            => InicialValues = new List<TableAdapter>
            {
                new ScaleRelevance {
                    // The S and N prefixes are part of the description text, not separate fields.
                    ID = ScaleRelevanceEnum.NenhumSelecionado,
                    Description = "Nenhum Selecionado",
                },
                new ScaleRelevance
                {
                    ID = ScaleRelevanceEnum.Relevante,
                    Description = "S - Produzido em escala relevante",
                },
                new ScaleRelevance
                {
                    ID = ScaleRelevanceEnum.NaoRelevante,
                    Description = "N - Produzido em escala não relevante",
                },
            };

        public struct Definition
        {
            /// <summary>
            /// This string names the table the base constructor binds to.
            /// </summary>
            public static readonly string TableName = "ScaleRelevance";
        }
    }
}
