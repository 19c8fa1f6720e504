/*
 * Reads an NFS-e spreadsheet into an in-memory lot. An external Excel reader returns the workbook
 * as data tables, and every row of every named table becomes one NotaFiscalExcel whose properties
 * are copied as strings from the columns of the same name. That list is wrapped in
 * NfseLoteExcelMapper and returned as the IXmlNfseLote, and ObterNotasDoExcel runs the same load
 * but keeps only the lot's notes. CarregarColunasExcel lists the expected column names as an
 * identity map, so it and the row mapping must change together. No number or date parsing happens
 * here: values stay as raw cell text.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using InvoiceOne.DI.Companies;
using InvoiceOne.DI.Importers.Xmls.NFSe;
using TaxOne.DI.Excel;
using TaxOne.Tipos.Log;

namespace InvoiceOne.DI.Importers
{
    /// <summary>
    /// Holds no per-call state: each method re-reads or rebuilds what it returns, so the methods
    /// can be called in any order.
    /// </summary>
    public class ImportServiceNfseExcel
    {
        /// <summary>
        /// Each instance builds its own CompanySourceService when it is constructed.
        /// </summary>
        private readonly CompanySourceService _companyService = new CompanySourceService();
        /// <summary>
        /// Shared by all instances; the logger is requested for the NfseImporterService type rather
        /// than for this class.
        /// </summary>
        private static readonly ILog Log = LogFactory.GetLog<NfseImporterService>();
        /// <summary>
        /// Builds the lot for one workbook, and rows are mapped the same way whatever inOrOut
        /// holds. Errors from reading the file reach the caller unchanged. Errors from mapping rows
        /// or building the mapper reach the caller as a plain Exception through the catch below.
        /// </summary>
        public IXmlNfseLote CarregarInformaçõesExcel(string fileName, InOrOutEnum inOrOut)
        {
            // Written at debug level before the file is opened, so the file name is logged even
            // when reading fails.
            Log.DebugFormat("Buscando  a empresa do Arquivo Excel: [{0}]", fileName);
            // Collects notes across all sheets, in sheet order and then row order within each
            // sheet; this order is what the mapper receives.
            var listaNotasFiscais = new List<NotaFiscalExcel>();
            // Sits outside the try block, so an exception from opening or parsing the workbook
            // reaches the caller with its own type and stack trace, not rewrapped.
            var files = new ImportadorDeExcel().LeituraDeArquivoExcel(fileName, false);
            // Where is deferred, so this filter runs lazily during the foreach inside the try.
            // Tables whose TableName is null are skipped entirely, and none of their rows become
            // notes.
            var listaDeDataTable = files.Where(c => c.TableName != null).AsEnumerable();

            // Covers both the row mapping and the mapper construction; an exception in either is
            // converted by the catch below.
            try
            {
                // Tables are visited in the order the reader returned them.
                foreach (var dataTable in listaDeDataTable)
                {
                    // Every row the reader returns is mapped, with no filtering: a row whose cells
                    // are all empty still becomes a NotaFiscalExcel whose properties are all null.
                    foreach (DataRow row in dataTable.Rows)
                    {
                        // Each property comes from the column of exactly the same name via
                        // Field<string>. A DBNull cell yields null, a column absent from the table
                        // throws ArgumentException, and a column the reader typed as something
                        // other than string, such as a double, throws InvalidCastException. A
                        // sheet must therefore carry every one of these columns as string columns.
                        // Example: a sheet with the right headers and two data rows adds two
                        // notes, while the same sheet without the NumeroParcelas column throws on
                        // its first row and no lot is returned.
                        listaNotasFiscais.Add(new NotaFiscalExcel
                        {
                            Numero = row.Field<string>("Numero"),
                            Serie = row.Field<string>("Serie"),
                            ChaveNfse = row.Field<string>("ChaveNfse"),
                            DataDeEmissao = row.Field<string>("DataDeEmissao"),
                            Competencia = row.Field<string>("Competencia"),
                            CodigoTributacao = row.Field<string>("CodigoTributacao"),
                            RegimeTributacao = row.Field<string>("RegimeTributacao"),
                            CodigoServico = row.Field<string>("CodigoServico"),
                            CodigoAtividade = row.Field<string>("CodigoAtividade"),
                            CodigoCnae = row.Field<string>("CodigoCnae"),
                            CodigoCtIss = row.Field<string>("CodigoCtIss"),
                            NaturezaDaOperacao = row.Field<string>("NaturezaDaOperacao"),
                            MunicipioIncidenciaIbge = row.Field<string>("MunicipioIncidenciaIbge"),
                            NomeMunicipioPrestacao =       row.Field<string>("NomeMunicipioPrestacao"),
                            ValorDosServicos = row.Field<string>("ValorDosServicos"),
                            ValorTotalRecebido = row.Field<string>("ValorTotalRecebido"),
                            ValorDasDeducoes =       row.Field<string>("ValorDasDeducoes"),
                            ValorDoIss = row.Field<string>("ValorDoIss"),
                            AliquotaDoIss = row.Field<string>("AliquotaDoIss"),
                            ValorDoPis =       row.Field<string>("ValorDoPis"),
                            AliquotaDoPis = row.Field<string>("AliquotaDoPis"),
                            ValorDoCofins =       row.Field<string>("ValorDoCofins"),
                            AliquotaDoCofins = row.Field<string>("AliquotaDoCofins"),
                            ValorDoInss =  row.Field<string>("ValorDoInss"),
                            AliquotaDoInss = row.Field<string>("AliquotaDoInss"),
                            ValorDoCsll = row.Field<string>("ValorDoCsll"),
                            AliquotaDoCsll = row.Field<string>("AliquotaDoCsll"),
                            ValorDoIr = row.Field<string>("ValorDoIr"),
                            AliquotaDoIr = row.Field<string>("AliquotaDoIr"),
                            OutrasRetencoes = row.Field<string>("OutrasRetencoes"),
                            DescontoCondicionado = row.Field<string>("DescontoCondicionado"),
                            DescontoInCondicionado = row.Field<string>("DescontoInCondicionado"),
                            ValorTotalRetencoes = row.Field<string>("ValorTotalRetencoes"),
                            CodigoIbgePaisPrestacao = row.Field<string>("CodigoIbgePaisPrestacao"),
                            DescricaoDosServicos = row.Field<string>("DescricaoDosServicos"),
                            OutrasInformacoes = row.Field<string>("OutrasInformacoes"),
                            FormaDePagamento = row.Field<string>("FormaDePagamento"),
                            NumeroParcelas = row.Field<string>("NumeroParcelas"),


                            #region Valores do Prestador
                            CpfCnpjPrestador = row.Field<string>("CpfCnpjPrestador"),
                            InscricaoMunicipalPrestador =
                                row.Field<string>("InscricaoMunicipalPrestador"),
                            SimplesNacionalPrestador = row.Field<string>("SimplesNacionalPrestador"),
                            RazaoSocialPrestador = row.Field<string>("RazaoSocialPrestador"),
                            NomeFantasiaPrestador = row.Field<string>("NomeFantasiaPrestador"),
                            TelefonePrestador = row.Field<string>("TelefonePrestador"),
                            PaisPrestador = row.Field<string>("PaisPrestador"),
                            UfPrestador = row.Field<string>("UfPrestador"),
                            CodigoIbgePrestador = row.Field<string>("CodigoIbgePrestador"),
                            CidadePrestador = row.Field<string>("CidadePrestador"),
                            BairroPrestador = row.Field<string>("BairroPrestador"),
                            CepPrestador = row.Field<string>("CepPrestador"),
                            ComplementoPrestador = row.Field<string>("ComplementoPrestador"),
                            #endregion
                            #region Valores do Tomador
                            CpfCnpjTomador = row.Field<string>("CpfCnpjTomador"),
                            InscricaoMunicipalTomador = row.Field<string>("InscricaoMunicipalTomador"),
                            SimplesNacionalTomador = row.Field<string>("SimplesNacionalTomador"),
                            RazaoSocialTomador = row.Field<string>("RazaoSocialTomador"),
                            NomeFantasiaTomador = row.Field<string>("NomeFantasiaTomador"),
                            TelefoneTomador = row.Field<string>("TelefoneTomador"),
                            PaisTomador = row.Field<string>("PaisTomador"),
                            UfTomador = row.Field<string>("UfTomador"),
                            CodigoIbgeTomador = row.Field<string>("CodigoIbgeTomador"),
                            CidadeTomador = row.Field<string>("CidadeTomador"),
                            BairroTomador = row.Field<string>("BairroTomador"),
                            CepTomador = row.Field<string>("CepTomador"),
                            ComplementoTomador = row.Field<string>("ComplementoTomador"),
                            #endregion
                            #region Valores do Local Prestação
                            PaisPrestacao = row.Field<string>("PaisPrestacao"),
                            UfPrestacao = row.Field<string>("UfPrestacao"),
                            IbgePrestacao = row.Field<string>("IbgePrestacao"),
                            CidadePrestacao = row.Field<string>("CidadePrestacao"),
                            TipoLogradouroPrestacao = row.Field<string>("TipoLogradouroPrestacao"),
                            NumeroPrestacao = row.Field<string>("NumeroPrestacao"),
                            ComplementoPrestacao = row.Field<string>("ComplementoPrestacao"),
                            BairroPrestacao = row.Field<string>("BairroPrestacao"),
                            CepPrestacao = row.Field<string>("CepPrestacao"),
                            #endregion
                            #region Valores do Item Serviço
                            CodigoItem = row.Field<string>("CodigoItem"),
                            DescricaoItem = row.Field<string>("DescricaoItem"),
                            CodigoTributacaoItem = row.Field<string>("CodigoTributacaoItem"),
                            QuantidadeItem = row.Field<string>("QuantidadeItem"),
                            ValorUnitarioItem = row.Field<string>("ValorUnitarioItem"),
                            ValorTotalItem = row.Field<string>("ValorTotalItem"),
                            IssValorItem = row.Field<string>("IssValorItem"),
                            AliquotaIssItem = row.Field<string>("AliquotaIssItem"),
                            PisValorItem = row.Field<string>("PisValorItem"),
                            AliquotaPisItem = row.Field<string>("AliquotaPisItem"),
                            CofinsValorItem = row.Field<string>("CofinsValorItem"),
                            AliquotaCofinsItem = row.Field<string>("AliquotaCofinsItem"),
                            CsllValorItem = row.Field<string>("CsllValorItem"),
                            AliquotaCsllItem = row.Field<string>("AliquotaCsllItem"),
                            IrValorItem = row.Field<string>("IrValorItem"),
                            AliquotaIrItem = row.Field<string>("AliquotaIrItem"),
                            InssValorItem = row.Field<string>("InssValorItem"),
                            AliquotaInssItem = row.Field<string>("AliquotaInssItem")
                            #endregion
                        });
                    }
                }
                // With no named tables or no rows, the mapper still receives an empty list rather
                // than null. Example: two named sheets with three and two rows give a lot built
                // from five notes. This construction runs inside the try, so its own failures are
                // rewrapped as well.
                return new NfseLoteExcelMapper(listaNotasFiscais);
            }
            catch (System.Exception e)
            {
                // Only the message survives: the caller gets a base System.Exception without the
                // original type, stack trace or inner exception. As a result, it cannot catch the
                // ArgumentException or InvalidCastException from the row loop by type.
                throw new System.Exception(e.Message);
            }
        }

        /// <summary>
        /// Returns just the notes of the lot and re-reads the workbook on each call; failures
        /// behave exactly as in CarregarInformaçõesExcel.
        /// </summary>
        public IXmlNfse[] ObterNotasDoExcel(string caminhoArquivo, InOrOutEnum inOrOut)
        {
            return CarregarInformaçõesExcel(caminhoArquivo, inOrOut).ListaDeNotas;
        }

        /// <summary>
        /// Returns a fresh dictionary on every call, so a caller may modify it without affecting
        /// later calls. Each key maps to itself, and the keys are exactly the 91 column names that
        /// CarregarInformaçõesExcel reads from each row. A column added to or renamed in the row
        /// mapping needs the same change here to keep the two sets equal.
        /// </summary>
        public Dictionary<string, string> CarregarColunasExcel()
        {
            // Keys use the default case-sensitive ordinal comparer, so "numero" would not match
            // "Numero". A key listed twice in this initializer would make the method throw
            // ArgumentException whenever it is called.
            var mapeamentoColunas = new Dictionary<string, string>
            {
                // NFSe base
                { "Numero", "Numero" },
                { "ChaveNfse", "ChaveNfse" },
                { "Serie", "Serie" },
                { "DataDeEmissao", "DataDeEmissao" },
                { "CodigoServico", "CodigoServico" },
                { "ValorDosServicos", "ValorDosServicos" },
                { "ValorDasDeducoes", "ValorDasDeducoes" },
                { "ValorDoIss", "ValorDoIss" },
                { "ValorDoPis", "ValorDoPis" },
                { "ValorDoCofins", "ValorDoCofins" },
                { "ValorDoInss", "ValorDoInss" },
                { "ValorDoCsll", "ValorDoCsll" },
                { "ValorDoIr", "ValorDoIr" },
                { "OutrasRetencoes", "OutrasRetencoes" },
                { "DescontoCondicionado", "DescontoCondicionado" },
                { "DescricaoDosServicos", "DescricaoDosServicos" },
                // Prestador
                { "CpfCnpjPrestador", "CpfCnpjPrestador" },
                { "InscricaoMunicipalPrestador", "InscricaoMunicipalPrestador" },
                { "SimplesNacionalPrestador", "SimplesNacionalPrestador" },
                { "RazaoSocialPrestador", "RazaoSocialPrestador" },
                { "NomeFantasiaPrestador", "NomeFantasiaPrestador" },
                { "TelefonePrestador", "TelefonePrestador" },
                { "UfPrestador", "UfPrestador" },
                { "CodigoIbgePrestador", "CodigoIbgePrestador" },
                { "CidadePrestador", "CidadePrestador" },
                // Tomador
                { "CpfCnpjTomador", "CpfCnpjTomador" },
                { "InscricaoMunicipalTomador", "InscricaoMunicipalTomador" },
                { "SimplesNacionalTomador", "SimplesNacionalTomador" },
                { "RazaoSocialTomador", "RazaoSocialTomador" },
                { "NomeFantasiaTomador", "NomeFantasiaTomador" },
                { "TelefoneTomador", "TelefoneTomador" },
                { "CidadeTomador", "CidadeTomador" },
                { "BairroTomador", "BairroTomador" },
                { "CepTomador", "CepTomador" },
                { "ComplementoTomador", "ComplementoTomador" }, 
                // Local Prestação
                { "PaisPrestacao", "PaisPrestacao" },
                { "CidadePrestacao", "CidadePrestacao" },
                { "TipoLogradouroPrestacao", "TipoLogradouroPrestacao" },
                { "ComplementoPrestacao", "ComplementoPrestacao" },
                // Item do Serviço
                { "QuantidadeItem", "QuantidadeItem" },
                { "ValorTotalItem", "ValorTotalItem" },
                { "IssValorItem", "IssValorItem" },
                { "AliquotaIssItem", "AliquotaIssItem" },
                // Novos campos NFS-e
                { "Competencia", "Competencia" },
                { "CodigoTributacao", "CodigoTributacao" },
                { "RegimeTributacao", "RegimeTributacao" },
                { "CodigoAtividade", "CodigoAtividade" },
                { "CodigoCnae", "CodigoCnae" },
                { "CodigoCtIss", "CodigoCtIss" },
                { "NaturezaDaOperacao", "NaturezaDaOperacao" },
                { "MunicipioIncidenciaIbge", "MunicipioIncidenciaIbge" },
                { "NomeMunicipioPrestacao", "NomeMunicipioPrestacao" },
                { "ValorTotalRecebido", "ValorTotalRecebido" },
                { "DescontoInCondicionado", "DescontoInCondicionado" },
                { "ValorTotalRetencoes", "ValorTotalRetencoes" },
                { "CodigoIbgePaisPrestacao", "CodigoIbgePaisPrestacao" },
                { "OutrasInformacoes", "OutrasInformacoes" },
                { "FormaDePagamento", "FormaDePagamento" },
                { "NumeroParcelas", "NumeroParcelas" },
                { "BairroPrestador", "BairroPrestador" },
                { "CepPrestador", "CepPrestador" },
                { "ComplementoPrestador", "ComplementoPrestador" },
                { "PaisTomador", "PaisTomador" },
                { "UfTomador", "UfTomador" },
                { "CodigoIbgeTomador", "CodigoIbgeTomador" },
                { "UfPrestacao", "UfPrestacao" },
                { "IbgePrestacao", "IbgePrestacao" },
                { "NumeroPrestacao", "NumeroPrestacao" },
                { "CepPrestacao", "CepPrestacao" },
                // Item do Serviço - campos extras
                { "CodigoItem", "CodigoItem" },
                { "DescricaoItem", "DescricaoItem" },
                { "CodigoTributacaoItem", "CodigoTributacaoItem" },
                { "PisValorItem", "PisValorItem" },
                { "AliquotaPisItem", "AliquotaPisItem" },
                { "CofinsValorItem", "CofinsValorItem" },
                { "AliquotaCofinsItem", "AliquotaCofinsItem" },
                { "CsllValorItem", "CsllValorItem" },
                { "AliquotaCsllItem", "AliquotaCsllItem" },
                { "IrValorItem", "IrValorItem" },
                { "AliquotaIrItem", "AliquotaIrItem" },
                { "InssValorItem", "InssValorItem" },
                { "AliquotaInssItem", "AliquotaInssItem" },
                { "AliquotaDoIss", "AliquotaDoIss" },
                { "AliquotaDoPis", "AliquotaDoPis" },
                { "AliquotaDoCofins", "AliquotaDoCofins" },
                { "AliquotaDoInss", "AliquotaDoInss" },
                { "AliquotaDoCsll", "AliquotaDoCsll" },
                { "AliquotaDoIr", "AliquotaDoIr" },
                { "PaisPrestador", "PaisPrestador" },
                { "BairroPrestacao", "BairroPrestacao" },
                { "ValorUnitarioItem", "ValorUnitarioItem" }
            };
            // The loader never consults this map; the row loop reads column names directly, which
            // is why the two lists must be kept in step by hand.
            return mapeamentoColunas;
        }
    }
}
