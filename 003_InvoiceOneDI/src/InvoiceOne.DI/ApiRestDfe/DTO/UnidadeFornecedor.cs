/*
 * Carries one supplier unit-of-measure record as filled from the request JSON. ServicoApiDfe
 * copies each field onto an UnitMeasureBySupplier row.
 */
namespace InvoiceOne.DI.ApiRestDfe
{
    // Um registro de unidade de medida por fornecedor como a API REST o recebe (ServicoApiDfe.Cadastrar/AtualizarUnidadeFornecedor).
    public class UnidadeFornecedor
    {
        /// <summary>
        /// Read only when updating, to find the stored row. Inserting ignores it and reports the
        /// newly created ID instead.
        /// </summary>
        public int id { get; set; }
        public int entidadeId { get; set; }
        public string codigoFornecedor { get; set; }
        public string nomeFornecedor { get; set; }
        public string catalogoFornecedor { get; set; }
        public string codigoItem { get; set; }
        public string descricaoItem { get; set; }
        public string unidadeDoItem { get; set; }
        public string unidadeDoFornecedor { get; set; }
        public decimal quantidade { get; set; }
        public int unidadeDoGrupoDeUm { get; set; }
        public bool quantidadeTributadaDoXml { get; set; }
        public bool quantidadeCatalogoFornecedor { get; set; }
    }
}
