/*
 * Sets up a Belo Horizonte company, with the city added to the SAP company's OCNT table if
 * missing. Its receipt settings enable the services-rendered query, write output to a folder, and
 * start from the first note's number. The service then runs as Program runs it until the last
 * consulted number changes. The local BH server offers four notes; only the two after the start
 * number from this company's registration should be saved, and the last number should become the
 * third's. Last, a direct query for another municipality must fail with the not-available message.
 */
using System;
using System.IO;
using System.Linq;
using InvoiceOne.DI;
using InvoiceOne.DI.Importers;
using InvoiceOne.DI.Importers.NfseWeb;
using InvoiceOne.DI.Importers.NfseWeb.Infra;
using InvoiceOne.Service.Configuration;
using InvoiceOne.Tests.Infra;
using TaxOne.DI;
using TaxOne.DI.Entidades;
using Xunit;

namespace InvoiceOne.Tests.ServidoresExternos
{
    // The services-rendered query (--nfse_servprestados) started as Program starts a service: for a Belo Horizonte company,
    // the NFS-e it issued after the last number consulted are asked of the city's web service (stubs/bhnfse) and kept in its
    // folder, with the last number; the city hall of any other municipality offers no such query.
    public class ServicosPrestadosTests
    {
        [Fact]
        public void ServicoGuardaAsNfseEmitidasEmBeloHorizonte()
        {
            var bh = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "bh-" + Guid.NewGuid().ToString("N"))).FullName;
            // The server reads notes from the top folder, and the service writes into saida, so
            // the two sets of files never mix.
            var saida = Directory.CreateDirectory(Path.Combine(bh, "saida")).FullName;
            for (var numero = 1; numero <= 3; numero++)
                File.WriteAllText(Path.Combine(bh, numero + ".xml"), Nota(numero, "1234567"));
            File.WriteAllText(Path.Combine(bh, "4.xml"), Nota(4, "7654321")); // another provider's
            ServidorLocal.Garantir(typeof(BhNfseLocal.Program).Assembly, 18401, $"--dir \"{bh}\"");
            ServidorLocal.Configurar("InvoiceOne_DI_BeloHorizonteMg_NfseWSService", "http://127.0.0.1:18401/bhiss-ws/nfse");
            var sap = "\"" + BancoDeTeste.CompanyDb + "\".";
            var entidade = DBTaxOne.GetByKey<Entidade>(EmpresaDeTeste.Obter().CompanyId);
            // The insert runs only when AbsId 3106200 is absent, so repeated runs don't add the
            // row twice.
            BancoDeTeste.Sql($"INSERT INTO {sap}\"OCNT\" (\"AbsId\",\"Code\",\"Name\",\"State\",\"Country\",\"IbgeCode\") SELECT 3106200,'3106200','Belo Horizonte','MG','BR','3106200' WHERE NOT EXISTS (SELECT 1 FROM {sap}\"OCNT\" WHERE \"AbsId\" = 3106200)");
            entidade.ID = 0;
            entidade.CNPJ = "44555666000181";
            // Must equal the InscricaoMunicipal of notes 1 to 3 for them to count as issued by
            // this company.
            entidade.IM = "1234567";
            entidade.UF = "MG";
            entidade.Municipio = 3106200;
            entidade.Add();
            CertificadoDeTeste.Cadastrar(entidade.ID);
            var configuracao = DBInvOne.CreateObject<ReceiptSetting>();
            configuracao.EntityId = entidade.ID;
            configuracao.DocNfseOutputEnabled = true;
            configuracao.DocOutputDocTypeNfseId = 13; // A/R invoice
            configuracao.HabilitarConsultaSevPrestados = true;
            // This is note 1's number ("2026" plus 1 padded to 11 digits), so only notes 2 and 3
            // lie after it.
            configuracao.UltimoNumeroConsultado = "202600000000001";
            configuracao.FolderXmlNfsePathOutPut = saida;
            configuracao.Add();
            ServiceConfig.LimiteDeConsumo = "100000";

            // Runs until the stored last number differs from its start value, for at most a
            // minute, then stops the service.
            ServidorLocal.ExecutarServico("--nfse_servprestados", () => DBInvOne.GetByKey<ReceiptSetting>(entidade.ID).UltimoNumeroConsultado != "202600000000001");

            // Note 1 is excluded by the start number and note 4 by the registration, leaving two
            // files.
            Assert.Equal(new[] { "NFSeBH000002.xml", "NFSeBH000003.xml" }, Directory.GetFiles(saida).Select(Path.GetFileName).OrderBy(n => n));
            Assert.Contains("<Numero>202600000000003</Numero>", File.ReadAllText(Path.Combine(saida, "NFSeBH000003.xml")));
            // The last number saved is note 3's: "2026" plus 3 padded to 11 digits.
            Assert.Equal("202600000000003", DBInvOne.GetByKey<ReceiptSetting>(entidade.ID).UltimoNumeroConsultado);

            // Called directly with a different city code for the same company; only the Belo
            // Horizonte query is expected to exist.
            var fora = new ServicoDeNotasFiscaisPrestadas().ConsultarDocumentos(new ParametosDeConsultaNfsp { Entidade = entidade, CodigoIbge = 3550308, Configuracoes = configuracao });
            Assert.True(fora.Erro);
            Assert.Contains("Consulta de notas fiscais de serviço prestadas não disponível para o município [3550308].", fora.Menssagem);
        }

        // An NFS-e of Belo Horizonte (ABRASF 1.00 CompNfse) issued by the provider with that municipal registration.
        private static string Nota(int numero, string inscricao)
        {
            // Numero is "2026" followed by the number in 11 digits (3 gives 202600000000003), and
            // the verification code is "BH" followed by the number in 6 digits.
            return "<CompNfse xmlns=\"http://www.abrasf.org.br/nfse.xsd\"><Nfse versao=\"1.00\"><InfNfse Id=\"nfse" + numero + "\">" +
                   "<Numero>2026" + numero.ToString("D11") + "</Numero><CodigoVerificacao>BH" + numero.ToString("D6") + "</CodigoVerificacao><DataEmissao>2026-12-10T10:00:00</DataEmissao>" +
                   "<Servico><Valores><ValorServicos>200.00</ValorServicos></Valores><ItemListaServico>01.07</ItemListaServico><Discriminacao>Suporte técnico</Discriminacao><CodigoMunicipio>3106200</CodigoMunicipio></Servico>" +
                   "<PrestadorServico><IdentificacaoPrestador><Cnpj>44555666000181</Cnpj><InscricaoMunicipal>" + inscricao + "</InscricaoMunicipal></IdentificacaoPrestador><RazaoSocial>EMPRESA TESTE LTDA</RazaoSocial></PrestadorServico>" +
                   "<TomadorServico><IdentificacaoTomador><CpfCnpj><Cnpj>33444555000172</Cnpj></CpfCnpj></IdentificacaoTomador><RazaoSocial>CLIENTE TESTE LTDA</RazaoSocial></TomadorServico>" +
                   "</InfNfse></Nfse></CompNfse>";
        }
    }
}
