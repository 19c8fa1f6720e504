/*
 * Defines a domain table of transport modes keyed by ViaDeTransporteEnum. The constructor
 * subscribes a handler to OnBeforeLoadValues. Whenever the base class raises that event, the
 * handler replaces InicialValues with thirteen fixed entries, each pairing an enum member with a
 * Portuguese label. The copy constructor chains to the default one, so the handler is attached
 * before CopyBy runs.
 */
using Nampula.DI;
using System.Collections.Generic;

namespace InvoiceOne.DI.Settings
{
    public class ImportTransportVia : TableAdapterDomain<ViaDeTransporteEnum>
    {
        /// <summary>
        /// Because the subscription happens in the constructor, every instance has its own handler,
        /// including the instances created inside the handler's list.
        /// </summary>
        public ImportTransportVia() : base(Definition.TableName) => OnBeforeLoadValues += ImportTransportVia_OnBeforeLoadValues;

        public ImportTransportVia(ImportTransportVia pImportTransportVia) : this() => CopyBy(pImportTransportVia);

        /// <summary>
        /// The list is built anew each time the event fires; nothing is cached. To add a transport
        /// mode you need both a new enum member and a new entry here, otherwise that member has no
        /// row in InicialValues.
        /// </summary>
        private void ImportTransportVia_OnBeforeLoadValues(object sender, TableAdapterEventArgs e)
            => InicialValues = new List<TableAdapter>
            {
                new ImportTransportVia
                {
                    // Each entry is a new instance whose ID and Description are set through an
                    // object initializer. The list keeps the order written here, not the numeric
                    // order of the enum.
                    ID = ViaDeTransporteEnum.Maritima,
                    Description = "Marítima",
                },
                new ImportTransportVia
                {
                    ID = ViaDeTransporteEnum.Fluvial,
                    Description = "Fluvial",
                },
                new ImportTransportVia
                {
                    ID = ViaDeTransporteEnum.Lacustre,
                    Description = "Lacustre",
                },
                new ImportTransportVia
                {
                    ID = ViaDeTransporteEnum.Aerea,
                    Description = "Aérea",
                },
                new ImportTransportVia
                {
                    ID = ViaDeTransporteEnum.Postal,
                    Description = "Postal",
                },
                new ImportTransportVia
                {
                    ID = ViaDeTransporteEnum.Ferroviaria,
                    Description = "Ferroviária",
                },
                new ImportTransportVia
                {
                    ID = ViaDeTransporteEnum.Rodoviaria,
                    Description = "Rodoviária",
                },
                new ImportTransportVia
                {
                    ID = ViaDeTransporteEnum.CondutoRedeTransmissao,
                    Description = "Conduto / Rede Transmissão",
                },
                new ImportTransportVia
                {
                    ID = ViaDeTransporteEnum.MeiosProprios,
                    Description = "Meios Próprios",
                },
                new ImportTransportVia
                {
                    ID = ViaDeTransporteEnum.EntradaSaidaFicta,
                    Description = "Entrada / Saída ficta",
                },
                new ImportTransportVia
                {
                    ID = ViaDeTransporteEnum.Courier,
                    Description = "Courier",
                },
                new ImportTransportVia
                {
                    ID = ViaDeTransporteEnum.Handcarry,
                    Description = "Em Mãos",
                },
                new ImportTransportVia
                {
                    ID = ViaDeTransporteEnum.PorReboque,
                    Description = "Por Reboque",
                },
            };

        public struct Definition
        {
            /// <summary>
            /// This string names the table the base constructor binds to.
            /// </summary>
            public static readonly string TableName = "ImportTransportVia";
        }
    }
}
