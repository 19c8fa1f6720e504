/*
 * Exercises the national NFS-e download in ServicoDistribuicaoDfeNfse against a local HTTP server
 * on port 18391, which serves three XML files from a temporary folder. The first test creates an
 * entity of its own with a certificate and a receipt setting, and sees the public
 * DownloadDeEventosNfse refuse at the licence check. It then calls the private steps after that
 * check through reflection, in the order the service runs them: build the request, query, save the
 * XML, add the documents, save the last NSU. The second test converts a single NFS-e for printing,
 * once with a local and once with a foreign place of service.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using InvoiceOne.DI;
using InvoiceOne.DI.Importers;
using InvoiceOne.DI.Importers.DFe;
using InvoiceOne.DI.Importers.DFe.NFSe;
using InvoiceOne.DI.Importers.DFe.NFSe.Modelo;
using InvoiceOne.DI.Importers.Xmls.NFSe.Nacional;
using InvoiceOne.Tests.Infra;
using TaxOne.DI;
using TaxOne.DI.Entidades;
using Xunit;

namespace InvoiceOne.Tests.ServidoresExternos
{
    // The NFS-e download from the national ADN (--nsu_nfse_adn_dow, ServicoDistribuicaoDfeNfse) against the ADN stand-in
    // (stubs/adn): the licence check stops it (the licence stand-in refuses); behind the check, the service's own steps
    // download the company's NFS-e after its last NSU, keep their XML on disk and in the received documents, and the last NSU.
    public class DownloadNfseAdnTests
    {
        [Fact]
        public void BaixaEGuardaAsNfseDoTomadorEOUltimoNsuSoDepoisDaLicenca()
        {
            // The folder is both the directory the server serves and CaminhoXmlNsu, where the
            // service writes the XML it downloads.
            var adn = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "adn-" + Guid.NewGuid().ToString("N"))).FullName;
            var chaves = new[] { Chave(1), Chave(2), Chave(3) };
            File.WriteAllText(Path.Combine(adn, "1.xml"), Nfse(chaves[0], Tomador));
            File.WriteAllText(Path.Combine(adn, "2.xml"), Nfse(chaves[1], "33444555000172")); // another company's
            File.WriteAllText(Path.Combine(adn, "3.xml"), Nfse(chaves[2], Tomador));
            ServidorLocal.Garantir(typeof(AdnLocal.Program).Assembly, 18391, $"--dir \"{adn}\"");
            ServidorLocal.Configurar("InvoiceOne_DI_AdnProducaoRestrita_Contribuintes", "http://127.0.0.1:18391/producaorestrita/contribuintes");
            var entidade = DBTaxOne.GetByKey<Entidade>(EmpresaDeTeste.Obter().CompanyId);
            entidade.ID = 0; // uma empresa só deste teste: a configuração de recebimento (chave: a empresa) é só dela
            entidade.CNPJ = Tomador;
            // With ID set to 0, Add creates a new entity row; the ID it gets is then used for the
            // certificate and as the receipt setting's key.
            entidade.Add();
            CertificadoDeTeste.Cadastrar(entidade.ID);
            var configuracao = DBInvOne.CreateObject<ReceiptSetting>();
            configuracao.EntityId = entidade.ID;
            configuracao.HabilitarNftsAdn = true;
            configuracao.AmbienteAdnNfse = 2;
            // Starting at NSU 0 puts all three files after the last one read.
            configuracao.UltimoNsuAdn = "0";
            configuracao.CaminhoXmlNsu = adn;
            configuracao.Add();
            var servico = new ServicoDistribuicaoDfeNfse();

            var recusa = servico.DownloadDeEventosNfse(configuracao);
            Assert.True(recusa.Erro);
            Assert.Contains("Licen", recusa.Menssagem);
            // The NSU is read again from the database: it is still 0, so the refusal came before
            // anything was saved.
            Assert.Equal(0, int.Parse(DBInvOne.GetByKey<ReceiptSetting>(entidade.ID).UltimoNsuAdn));

            // behind the licence check: the steps of DownloadDeEventosNfse that follow it
            var requisicao = (RequisicaoDfe)Passo(servico, "ObterRequisicaoDaDistribuicaoDfe", configuracao, entidade);
            // The query is made directly with the request the private step built, since the
            // service's own path never gets past the licence check here.
            var retorno = new ServicoComunicacaoAdn().ConsultaDFe(requisicao);
            Passo(servico, "SalvarXmlNoDisco", configuracao, retorno, entidade);
            var recebidos = (List<DocReceived>)Passo(servico, "AddPorSchema", configuracao, retorno, entidade);
            Passo(servico, "SalvarUltimoNsu", configuracao, retorno);

            // Only the first and third notes come back: the second names another taker, not the
            // entity's CNPJ.
            Assert.Equal(new[] { chaves[0], chaves[2] }, recebidos.Select(r => r.KeyNfe));
            foreach (var chave in new[] { chaves[0], chaves[2] })
            {
                var recebido = DBInvOne.GetAll<DocReceived>(new KeyValuePair<string, object>(DocReceived.FieldsName.KeyNfe, chave)).Single();
                Assert.Equal(DocReceivedStatusEnum.DocFoundSefaz, recebido.StatusEnum);
                Assert.Equal(ImportSourceEnum.ADN, recebido.ImportSource);
                // 150 is the vLiq and vServ of every note that Nfse builds.
                Assert.Equal(150m, recebido.DocTotal);
                // Saved as ENTIDADE_<id>/NFSE/NFSE<key>.xml under CaminhoXmlNsu.
                Assert.True(File.Exists(Path.Combine(adn, "ENTIDADE_" + entidade.ID, "NFSE", "NFSE" + chave + ".xml")));
            }
            // The last NSU is 3 although the second note was dropped, so it moves past every
            // document returned, not only those kept.
            Assert.Equal(3, int.Parse(DBInvOne.GetByKey<ReceiptSetting>(entidade.ID).UltimoNsuAdn));
        }

        // A NFS-e nacional convertida para a impressão (ConversorParaNotaDeServicoNacional): o serviço prestado num município
        // (cLocPrestacao) tem esse local e o país Brasil; o prestado no exterior (cPaisPrestacao) tem o país informado.
        [Fact]
        public void ConversaoDaNfseDaOLocalEOPaisDaPrestacao()
        {
            var recebido = DBInvOne.CreateObject<DocReceived>();
            recebido.CompanyId = EmpresaDeTeste.Obter().CompanyId;
            recebido.KeyNfe = Chave(4);
            // The Replace calls add a provider tax regime and an ISSQN block, then swap the
            // cLocPrestacao element for the one given; with the same element, as in the Brazil
            // case, that last Replace changes nothing.
            Func<string, TaxOne.Dominio.Nfse.Impressao.DadosServico> servico = local => new ConversorParaNotaDeServicoNacional().ConverterPara(
                Nfse(recebido.KeyNfe, Tomador).Replace("<toma>", "<prest><regTrib><opSimpNac>1</opSimpNac></regTrib></prest><toma>")
                    .Replace("</vServPrest>", "</vServPrest><trib><tribMun><tribISSQN>1</tribISSQN><tpRetISSQN>1</tpRetISSQN></tribMun></trib>")
                    .Replace("<cLocPrestacao>3106200</cLocPrestacao>", local), recebido).DadosServico;

            var noBrasil = servico("<cLocPrestacao>3106200</cLocPrestacao>");
            var noExterior = servico("<cPaisPrestacao>US</cPaisPrestacao>");

            Assert.Equal(new[] { "3106200", "Brasil" }, new[] { noBrasil.LocalPrestacao, noBrasil.PaisPrestacao });
            // With only cPaisPrestacao, no local is set and the country is the code given.
            Assert.Equal(new[] { null, "US" }, new[] { noExterior.LocalPrestacao, noExterior.PaisPrestacao });
        }

        /// <summary>
        /// The CNPJ both of the test's entity and of the taker in the first and third notes.
        /// </summary>
        private const string Tomador = "66777888000181";

        /// <summary>
        /// Invokes a non-public instance method by name and returns its result, which is null for a
        /// void method.
        /// </summary>
        private static object Passo(ServicoDistribuicaoDfeNfse servico, string metodo, params object[] argumentos)
        {
            return typeof(ServicoDistribuicaoDfeNfse).GetMethod(metodo, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(servico, argumentos);
        }

        // 50 digits: municipality, environment, issuer's CNPJ, number, ...
        internal static string Chave(int numero)
        {
            // The 13-digit number fills positions 33 to 45, e.g. Chave(3) ends in
            // 00000000000031234, which gives 50 characters in all.
            return "310620021122233300018100000000000" + numero.ToString("D13") + "1234";
        }

        // A national NFS-e (NFSe_v1.00) of a Belo Horizonte provider to the given taker.
        internal static string Nfse(string chave, string tomador)
        {
            // The NFS-e number is taken back out of the key: Substring(33, 13) with the zeros
            // trimmed turns Chave(3) into 3, and the DPS Id takes the first 42 characters.
            return "<NFSe xmlns=\"http://www.sped.fazenda.gov.br/nfse\" versao=\"1.00\"><infNFSe Id=\"NFS" + chave + "\">" +
                   "<xLocEmi>Belo Horizonte</xLocEmi><nNFSe>" + chave.Substring(33, 13).TrimStart('0') + "</nNFSe><cLocIncid>3106200</cLocIncid><dhProc>2026-12-10T10:00:00-03:00</dhProc>" +
                   "<emit><CNPJ>99888777000166</CNPJ><xNome>PRESTADOR DE SERVICOS LTDA</xNome><enderNac><xLgr>Rua da Bahia</xLgr><nro>10</nro><xBairro>Centro</xBairro><cMun>3106200</cMun><UF>MG</UF><CEP>30160010</CEP></enderNac></emit>" +
                   "<valores><vBC>150.00</vBC><pAliqAplic>2.00</pAliqAplic><vISSQN>3.00</vISSQN><vLiq>150.00</vLiq></valores>" +
                   "<DPS versao=\"1.00\"><infDPS Id=\"DPS" + chave.Substring(0, 42) + "\"><tpAmb>2</tpAmb><dhEmi>2026-12-10T09:00:00-03:00</dhEmi><serie>1</serie><nDPS>1</nDPS><dCompet>2026-12-10</dCompet>" +
                   "<toma><CNPJ>" + tomador + "</CNPJ><xNome>TOMADOR</xNome></toma>" +
                   "<serv><locPrest><cLocPrestacao>3106200</cLocPrestacao></locPrest><cServ><cTribNac>010101</cTribNac><xDescServ>Consultoria em sistemas</xDescServ></cServ></serv>" +
                   "<valores><vServPrest><vServ>150.00</vServ></vServPrest></valores></infDPS></DPS></infNFSe></NFSe>";
        }
    }
}
