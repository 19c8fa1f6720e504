using System.Collections.Generic;
using System.Linq;
using Nampula.DI.B1.Documents;

namespace InvoiceOne.DI.Importers
{
    public class DocTypeBaseService
    {
        readonly Dictionary<eDocumentObjectType, List<eDocumentObjectType>> _relationDocs = new Dictionary<eDocumentObjectType, List<eDocumentObjectType>>();

        public DocTypeBaseService()
        {
            _relationDocs.Add(eDocumentObjectType.NotaFiscalDeEntrada, new List<eDocumentObjectType>() { eDocumentObjectType.PedidoDeCompra, eDocumentObjectType.RecebimentoDeMercadorias });
            _relationDocs.Add(eDocumentObjectType.DevolucaoDeNotaFiscalDeEntrada, new List<eDocumentObjectType>() { eDocumentObjectType.NotaFiscalDeEntrada, eDocumentObjectType.SolicitacaoDeDevolucaoDeMercadorias });
            _relationDocs.Add(eDocumentObjectType.RecebimentoDeMercadorias, new List<eDocumentObjectType>() { eDocumentObjectType.PedidoDeCompra, eDocumentObjectType.DevolucaoDeMercadorias });
            _relationDocs.Add(eDocumentObjectType.DevolucaoDeMercadorias, new List<eDocumentObjectType>() { eDocumentObjectType.RecebimentoDeMercadorias });
            _relationDocs.Add(eDocumentObjectType.PedidoDeCompra, new List<eDocumentObjectType>());
            _relationDocs.Add(eDocumentObjectType.PedidoDeVenda, new List<eDocumentObjectType>());
            _relationDocs.Add(eDocumentObjectType.NotaFiscalDeSaida, new List<eDocumentObjectType>() { eDocumentObjectType.PedidoDeVenda, eDocumentObjectType.Entrega });
            _relationDocs.Add(eDocumentObjectType.DevolucaoDeNotaFiscalDeSaida, new List<eDocumentObjectType>() { eDocumentObjectType.NotaFiscalDeSaida, eDocumentObjectType.SolicitacaoDeDevolucao });
            _relationDocs.Add(eDocumentObjectType.Entrega, new List<eDocumentObjectType>() { eDocumentObjectType.PedidoDeVenda });
            _relationDocs.Add(eDocumentObjectType.Devolucao, new List<eDocumentObjectType>() { eDocumentObjectType.Entrega, eDocumentObjectType.Devolucao });
            _relationDocs.Add((eDocumentObjectType)(-(int)eDocumentObjectType.NotaFiscalDeEntrada), new List<eDocumentObjectType>() { eDocumentObjectType.PedidoDeCompra, eDocumentObjectType.OfertaDeCompra });
            _relationDocs.Add((eDocumentObjectType)(-(int)eDocumentObjectType.NotaFiscalDeSaida), new List<eDocumentObjectType>() { eDocumentObjectType.PedidoDeVenda });
        }

        public List<eDocumentObjectType> GetDocInput()
        {
            return new List<eDocumentObjectType>
            {
                eDocumentObjectType.DevolucaoDeNotaFiscalDeSaida,
                eDocumentObjectType.Devolucao,
                eDocumentObjectType.NotaFiscalDeEntrada,
                eDocumentObjectType.DevolucaoDeNotaFiscalDeEntrada,
                eDocumentObjectType.RecebimentoDeMercadorias,
                eDocumentObjectType.DevolucaoDeMercadorias,
                eDocumentObjectType.PedidoDeCompra,
                (eDocumentObjectType)(-(int)eDocumentObjectType.NotaFiscalDeEntrada)
            };
        }

        public List<eDocumentObjectType> GetDocInputCom()
        {
            return new List<eDocumentObjectType>
            {
                eDocumentObjectType.NotaFiscalDeEntrada,
                eDocumentObjectType.DevolucaoDeNotaFiscalDeEntrada,
                eDocumentObjectType.RecebimentoDeMercadorias,
                eDocumentObjectType.DevolucaoDeMercadorias,
                eDocumentObjectType.PedidoDeCompra,
                (eDocumentObjectType)(-(int)eDocumentObjectType.NotaFiscalDeEntrada)
            };
        }

        public List<eDocumentObjectType> GetDocOutput()
        {
            return new List<eDocumentObjectType>
            {
                eDocumentObjectType.NotaFiscalDeSaida,
                eDocumentObjectType.DevolucaoDeNotaFiscalDeSaida,
                eDocumentObjectType.Entrega,
                eDocumentObjectType.Devolucao,
                eDocumentObjectType.PedidoDeVenda,
                (eDocumentObjectType)(-(int)eDocumentObjectType.NotaFiscalDeSaida)
            };
        }

        public List<eDocumentObjectType> GetTargetDocs()
        {
            return _relationDocs.Keys.ToList();
        }

        public List<eDocumentObjectType> GetBaseDocsBy(eDocumentObjectType targeDocType)
        {
            return _relationDocs[targeDocType];
        }
    }
}
