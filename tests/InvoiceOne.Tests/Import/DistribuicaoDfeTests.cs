/*
 * Checks the SEFAZ DF-e distribution downloads for NF-e and CT-e. Each download test first sees
 * DownloadDeEventosPorNsu stop with a license error, then drives the later steps by reflection:
 * Passo calls the non-public ObterRequisicaoDaDistribuicaoDfe, AddPorSchema and SalvarUltimoNsu,
 * and Campo reads the private _servicoDeComunicacao that runs ConsultaDFe. Recebedora sets up a
 * separate receiving company with its own certificate and NSU counters at zero. ChaveDoCte, Cte,
 * CteOs and Cancelamento build the CT-e keys and XML placed in SefazDeTeste.PastaDeCte for the
 * query to return.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using InvoiceOne.DI;
using InvoiceOne.DI.Importers;
using InvoiceOne.DI.Importers.DFe;
using InvoiceOne.DI.Importers.Xmls;
using InvoiceOne.Tests.Infra;
using InvoiceOne.Tests.NFe;
using InvoiceOne.Tests.ServidoresExternos;
using TaxOne.DI;
using TaxOne.DI.Entidades;
using TaxOne.Dominio.CTe.ReconhecimentoDeTranspoteEletronico.Auxiliares;
using TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.Sefaz;
using TaxOne.Sefaz;
using Xunit;

namespace InvoiceOne.Tests.Import
{
    // Os downloads de DF-e da SEFAZ (o stand-in stubs/sefaz): o das NF-e (--nsu_nfe_dow, ServicoDistribuicaoDfeNfe) e o dos CT-e
    // (--nsu_cte_dow, ServicoDistribuicaoDfeCte) param na verificação da licença (o stand-in da licença recusa); depois dela, os
    // passos de DownloadDeEventosPorNsu. A ciência do destinatário (--nsu_env_even_nfe) roda como o Program inicia um serviço.
    public class DistribuicaoDfeTests
    {
        [Fact]
        public void ResumosTemUmaCienciaDoServicoEViramAsNfeCompletasDoLoteComOsEventos()
        {
            // Two notes are transmitted first so that the distribution has their keys to offer to
            // the receiving company.
            var chaves = new[] { TransmissaoTests.Enviar(NotaDeTeste.Nova()).KeyNfe, TransmissaoTests.Enviar(NotaDeTeste.Nova()).KeyNfe };
            // o destinatário das notas de teste (o cliente C001) como empresa que recebe da SEFAZ
            var configuracao = Recebedora("33444555000172", "RJ");
            // SefazEnabled, CienciaAposConsultaNsu and VersaoDfeSefaz are saved with Update
            // because Baixar and the service reread the setting from the database.
            configuracao.SefazEnabled = true;
            configuracao.CienciaAposConsultaNsu = true;
            configuracao.VersaoDfeSefaz = 1;
            configuracao.Update();
            var servico = new ServicoDistribuicaoDfeNfe();

            // The full method is expected to stop at the license check with Erro set and a message
            // containing "Licen", which is why the steps after it are called one by one.
            var recusa = servico.DownloadDeEventosPorNsu(configuracao);
            Assert.True(recusa.Erro);
            Assert.Contains("Licen", recusa.Menssagem);

            // The first download brings only summaries: each key is stored as ResNfe400 and waits
            // for a manifest.
            Baixar(servico, configuracao);
            Assert.All(chaves, c => Assert.Equal(XmlTypeEnum.ResNfe400, Recebido(c).XmlTypeEnum));
            Assert.All(chaves, c => Assert.Equal(DocReceivedStatusEnum.PendingManifest, Recebido(c).StatusEnum));

            // "Habilitar Envio De Manifestos Via Serviço" dos parâmetros gerais
            BancoDeTeste.Sql("UPDATE \"DBInvOne\".\"GeneralSetting\" SET \"HabilitarEnvioDeManifestoViaServico\" = TRUE");
            try
            {
                // a ciência dos resumos no primeiro ciclo; nenhum documento com evento a enviar (DocEventoId 0) nos seguintes
                var inicio = DateTime.Now;
                // The service keeps running until both notes are linked to a ciência and more than
                // 20 s have passed, so later cycles run as well; the Single check below then shows
                // they send no second ciência.
                ServidorLocal.ExecutarServico("--nsu_env_even_nfe",
                    () => chaves.All(c => Recebido(c).StatusEnum == DocReceivedStatusEnum.LinkedManifestCiencia) && DateTime.Now - inicio > TimeSpan.FromSeconds(20));
            }
            finally
            {
                // Restored in finally so the setting does not stay on for other tests when the
                // wait fails.
                BancoDeTeste.Sql("UPDATE \"DBInvOne\".\"GeneralSetting\" SET \"HabilitarEnvioDeManifestoViaServico\" = FALSE");
            }

            foreach (var chave in chaves)
            {
                // Keeps only the CienciaDaOperacao entries of the document's history; Single fails
                // on none or on a duplicate.
                var ciencias = DBInvOne.GetAll<DocReceivedEventHist>(new KeyValuePair<string, object>(DocReceivedEventHist.FieldsName.DocReceivedId, Recebido(chave).Id))
                    .Where(h => h.EventIdEnum == DocReceivedEventEnum.CienciaDaOperacao).ToList();
                Assert.Equal("Evento registrado e vinculado a NF-e", ciencias.Single().Hist);
            }

            // A second download after the ciência brings an event lot and the complete procNFe of
            // each key, which turns its XmlType into Nfe400.
            var lote = Baixar(servico, configuracao);
            Assert.Contains(lote.docZip, d => d.schema == "procEventoNFe_v1.00.xsd");
            Assert.All(chaves, c => Assert.Contains(lote.docZip, d => d.schema == "procNFe_v4.00.xsd" && d.ArquivoDescompactado.Contains("NFe" + c)));
            Assert.All(chaves, c => Assert.Equal(XmlTypeEnum.Nfe400, Recebido(c).XmlTypeEnum));
            // The NSU stored in the setting must equal the last NSU of the last lot, the one
            // SalvarUltimoNsu wrote.
            Assert.Equal(lote.ultNSU, DBInvOne.GetByKey<ReceiptSetting>(configuracao.EntityId).CodigoNsu);
        }

        [Fact]
        public void CteDadosASefazParaAEmpresaSaoGuardados()
        {
            SefazDeTeste.Garantir();
            var configuracao = Recebedora("77888999000181", "SP");
            var chaves = new[] { ChaveDoCte(1), ChaveDoCte(2) };
            // Seven files are written: two CT-e 4.00 for this company, one for another CNPJ, a
            // cancellation of chaves[1], a CT-e 3.00 with its 3.00 cancellation, and a CT-e OS of
            // model 67.
            File.WriteAllText(Path.Combine(SefazDeTeste.PastaDeCte, "cte-1.xml"), Cte(chaves[0], "77888999000181"));
            File.WriteAllText(Path.Combine(SefazDeTeste.PastaDeCte, "cte-2.xml"), Cte(ChaveDoCte(9), "11444777000161")); // de outra empresa
            File.WriteAllText(Path.Combine(SefazDeTeste.PastaDeCte, "cte-3.xml"), Cte(chaves[1], "77888999000181"));
            File.WriteAllText(Path.Combine(SefazDeTeste.PastaDeCte, "cte-4.xml"), Cancelamento(chaves[1]));
            var cte300 = ChaveDoCte(3);
            var cteOs = ChaveDoCte(4, "67");
            File.WriteAllText(Path.Combine(SefazDeTeste.PastaDeCte, "cte-5.xml"), Cte(cte300, "77888999000181", "3.00"));
            File.WriteAllText(Path.Combine(SefazDeTeste.PastaDeCte, "cte-6.xml"), Cancelamento(cte300, "3.00"));
            File.WriteAllText(Path.Combine(SefazDeTeste.PastaDeCte, "cte-7.xml"), CteOs(cteOs, "77888999000181"));
            var servico = new ServicoDistribuicaoDfeCte();

            var recusa = servico.DownloadDeEventosPorNsu(configuracao);
            Assert.True(recusa.Erro);
            Assert.Contains("Licen", recusa.Menssagem);

            // The steps run once in the download's order: build the request for the entity, query
            // through the private communicator, store by schema from the current CT-e NSU, then
            // save the last NSU.
            var requisicao = Passo(servico, "ObterRequisicaoDaDistribuicaoDfe", configuracao, DBTaxOne.GetByKey<Entidade>(configuracao.EntityId));
            var retorno = ((IComunicadorDaSefazDoCte)Campo(servico, "_servicoDeComunicacao")).ConsultaDFe((RequisicaoDaDistribuicaoDfe)requisicao);
            Passo(servico, "AddPorSchema", configuracao, retorno, DBTaxOne.GetByKey<Entidade>(configuracao.EntityId), configuracao.CodigoNsuCte);
            Passo(servico, "SalvarUltimoNsu", configuracao, retorno);

            // Seven files were written and the lot is expected to bring six documents.
            Assert.Equal(6, retorno.docZip.Count);
            Assert.Equal(DocReceivedStatusEnum.DocFoundSefaz, Recebido(chaves[0]).StatusEnum);
            // The cancellation events turn both the 4.00 and the 3.00 CT-e to Canceled, although
            // they do not name the tomador.
            Assert.Equal(DocReceivedStatusEnum.Canceled, Recebido(chaves[1]).StatusEnum);
            Assert.Equal(DocReceivedStatusEnum.Canceled, Recebido(cte300).StatusEnum);
            Assert.Equal(XmlTypeEnum.CteOs400, Recebido(cteOs).XmlTypeEnum);
            // The CT-e NSU is stored as fifteen zero-padded digits.
            Assert.Equal("000000000000007", DBInvOne.GetByKey<ReceiptSetting>(configuracao.EntityId).CodigoNsuCte);
        }

        // A mesma chave de CT-e já guardada por outra empresa não impede que a empresa que o recebe guarde o seu.
        [Fact]
        public void CteJaGuardadoPorOutraEmpresaEhGuardadoTambemParaAEmpresa()
        {
            SefazDeTeste.Garantir();
            var configuracao = Recebedora("55666777000181", "SP");
            var chave = ChaveDoCte(8);
            // A row with the same key, model 57 and environment 2 is stored first for the test
            // company, not for the receiving one.
            var deOutra = DBInvOne.CreateObject<DocReceived>();
            deOutra.KeyNfe = chave;
            deOutra.CompanyId = EmpresaDeTeste.Obter().CompanyId;
            deOutra.EnvironmentId = 2;
            deOutra.Modelo = "57";
            deOutra.DateAdd = DateTime.Now;
            deOutra.StatusEnum = DocReceivedStatusEnum.DocFoundSefaz;
            deOutra.Add();
            File.WriteAllText(Path.Combine(SefazDeTeste.PastaDeCte, "cte-8.xml"), Cte(chave, "55666777000181"));
            var servico = new ServicoDistribuicaoDfeCte();
            var entidade = DBTaxOne.GetByKey<Entidade>(configuracao.EntityId);

            var requisicao = Passo(servico, "ObterRequisicaoDaDistribuicaoDfe", configuracao, entidade);
            var retorno = ((IComunicadorDaSefazDoCte)Campo(servico, "_servicoDeComunicacao")).ConsultaDFe((RequisicaoDaDistribuicaoDfe)requisicao);
            Passo(servico, "AddPorSchema", configuracao, retorno, entidade, configuracao.CodigoNsuCte);

            // Two rows now share the key, so Recebido's Single can't be used; Contains checks that
            // one of them belongs to the receiving entity.
            Assert.Contains(DBInvOne.GetAll<DocReceived>(new KeyValuePair<string, object>(DocReceived.FieldsName.KeyNfe, chave)), d => d.CompanyId == entidade.ID);
        }

        // Uma empresa só do teste (cópia da de teste com outro CNPJ), seu certificado e sua configuração de recebimento.
        private static ReceiptSetting Recebedora(string cnpj, string uf)
        {
            var entidade = DBTaxOne.GetByKey<Entidade>(EmpresaDeTeste.Obter().CompanyId);
            // Resetting ID to 0 lets Add store the copy as a new entity; its new ID then links the
            // certificate and the receipt setting.
            entidade.ID = 0;
            entidade.CNPJ = cnpj;
            entidade.UF = uf;
            entidade.Add();
            CertificadoDeTeste.Cadastrar(entidade.ID);
            var configuracao = DBInvOne.CreateObject<ReceiptSetting>();
            configuracao.EntityId = entidade.ID;
            // Both environments are 2 and both NSU counters start at "0", so the first query asks
            // from the beginning.
            configuracao.AmbienteDfeSefaz = 2;
            configuracao.AmbienteCteDaSefaz = 2;
            configuracao.CodigoNsu = "0";
            configuracao.CodigoNsuCte = "0";
            configuracao.Add();
            return configuracao;
        }

        // Os passos de DownloadDeEventosPorNsu das NF-e que seguem a verificação da licença, lote a lote (a SEFAZ dá até 50
        // documentos em cada) até o maior NSU; devolve o último lote com os documentos de todos.
        private static RetornoDistribuicaoDfe Baixar(ServicoDistribuicaoDfeNfe servico, ReceiptSetting configuracao)
        {
            // Collected across lots because retorno is replaced on each pass.
            var documentos = new List<ArquivoZipDaNfe>();
            RetornoDistribuicaoDfe retorno;
            do
            {
                // Reloaded on each pass because SalvarUltimoNsu writes the new NSU to the
                // database, and the next request must start from it.
                configuracao = DBInvOne.GetByKey<ReceiptSetting>(configuracao.EntityId);
                var entidade = DBTaxOne.GetByKey<Entidade>(configuracao.EntityId);
                var requisicao = (RequisicaoDaDistribuicaoDfe)Passo(servico, "ObterRequisicaoDaDistribuicaoDfe", configuracao, entidade);
                retorno = ((IComunicadorDaSefazDaNotaFiscal)Campo(servico, "_servicoDeComunicacao")).ConsultaDFe(requisicao);
                // The NF-e AddPorSchema takes six arguments, the NSU the lot was asked from and a
                // false flag, and Passo picks the method by that count.
                Passo(servico, "AddPorSchema", configuracao, retorno, entidade, configuracao.CodigoNsu, false);
                Passo(servico, "SalvarUltimoNsu", configuracao, retorno);
                documentos.AddRange(retorno.docZip);
            } while (retorno.ultNSU != retorno.maxNSU);
            // The last lot's docZip is replaced by the documents of every lot, while ultNSU and
            // maxNSU stay those of the last lot.
            retorno.docZip = documentos;
            return retorno;
        }

        private static DocReceived Recebido(string chave)
        {
            // Single fails when the key has no row or more than one, so this fits only keys held
            // by a single company.
            return DBInvOne.GetAll<DocReceived>(new KeyValuePair<string, object>(DocReceived.FieldsName.KeyNfe, chave)).Single();
        }

        private static object Passo(object servico, string metodo, params object[] argumentos)
        {
            // Picks the non-public instance method by name and argument count; two overloads with
            // the same count would make Single throw.
            return servico.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic).Single(m => m.Name == metodo && m.GetParameters().Length == argumentos.Length)
                .Invoke(servico, argumentos);
        }

        private static object Campo(object servico, string nome)
        {
            // GetField returns null for an unknown name, and GetValue then throws.
            return servico.GetType().GetField(nome, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(servico);
        }

        // 44 dígitos: UF, AAMM, CNPJ da transportadora, modelo (57, ou 67 o CT-e OS), série, número, tpEmis, código e DV.
        private static string ChaveDoCte(int numero, string modelo = "57")
        {
            // Lengths: 20 fixed digits, model 2, series 3, number 9, tpEmis 1 and code 8 make 43,
            // so the number starts at index 25 and the code at 35, where Cte and CteOs read them
            // back.
            var chave = "35261244555666000181" + modelo + "001" + numero.ToString("D9") + "1" + numero.ToString("D8");
            // Check digit mod 11: the weights run from 2 to 9 starting at the rightmost digit,
            // then restart at 2.
            int soma = 0, peso = 2;
            for (var i = chave.Length - 1; i >= 0; i--, peso = peso == 9 ? 2 : peso + 1)
                soma += (chave[i] - '0') * peso;
            // A remainder of 0 or 1 gives 0, otherwise 11 minus the remainder; a sum of 100 leaves
            // 1 and gives 0, a sum of 105 leaves 6 and gives 5.
            return chave + (soma % 11 < 2 ? 0 : 11 - soma % 11);
        }

        // Um CT-e (4.00 ou 3.00) autorizado, da transportadora de teste, cujo tomador (o destinatário, toma 3) é a empresa de tomador.
        private static string Cte(string chave, string tomador, string versao = "4.00")
        {
            // The ide fields are read back from the key: cCT from the eight digits at index 35,
            // nCT from the nine-digit number without its leading zeros, cDV from the last digit.
            return "<cteProc xmlns=\"http://www.portalfiscal.inf.br/cte\" versao=\"" + versao + "\"><CTe><infCte versao=\"" + versao + "\" Id=\"CTe" + chave + "\">" +
                   "<ide><cUF>35</cUF><cCT>" + chave.Substring(35, 8) + "</cCT><CFOP>5353</CFOP><natOp>FRETE</natOp><mod>57</mod><serie>1</serie><nCT>" +
                   int.Parse(chave.Substring(25, 9)) + "</nCT><dhEmi>2026-12-10T10:00:00-03:00</dhEmi><tpImp>1</tpImp><tpEmis>1</tpEmis><cDV>" + chave.Substring(43) +
                   "</cDV><tpAmb>2</tpAmb><tpCTe>0</tpCTe><toma3><toma>3</toma></toma3></ide>" +
                   "<emit><CNPJ>44555666000181</CNPJ><IE>222222222226</IE><xNome>TRANSPORTADORA DE TESTE</xNome><enderEmit><xLgr>RUA A</xLgr><nro>1</nro><xBairro>CENTRO</xBairro>" +
                   "<cMun>3550308</cMun><xMun>SAO PAULO</xMun><UF>SP</UF></enderEmit></emit>" +
                   "<rem><CNPJ>99888777000166</CNPJ><xNome>REMETENTE</xNome></rem>" +
                   "<dest><CNPJ>" + tomador + "</CNPJ><IE>111111111119</IE><xNome>EMPRESA TOMADORA</xNome><enderDest><xLgr>RUA B</xLgr><nro>2</nro><xBairro>CENTRO</xBairro>" +
                   "<cMun>3550308</cMun><xMun>SAO PAULO</xMun><UF>SP</UF></enderDest></dest>" +
                   "<vPrest><vTPrest>250.00</vTPrest><vRec>250.00</vRec></vPrest></infCte></CTe>" +
                   "<protCTe versao=\"" + versao + "\"><infProt><tpAmb>2</tpAmb><chCTe>" + chave + "</chCTe><dhRecbto>2026-12-10T10:00:05-03:00</dhRecbto><nProt>135260000000001</nProt>" +
                   "<cStat>100</cStat><xMotivo>Autorizado o uso do CT-e</xMotivo></infProt></protCTe></cteProc>";
        }

        // Um CT-e OS 4.00 autorizado, da transportadora de teste, cujo tomador é a empresa de tomador.
        private static string CteOs(string chave, string tomador)
        {
            // Same ide fields taken from the key as in Cte, with model 67 and a toma block in
            // place of rem and dest.
            return "<cteOSProc xmlns=\"http://www.portalfiscal.inf.br/cte\" versao=\"4.00\"><CTeOS versao=\"4.00\"><infCte versao=\"4.00\" Id=\"CTe" + chave + "\">" +
                   "<ide><cUF>35</cUF><cCT>" + chave.Substring(35, 8) + "</cCT><CFOP>5353</CFOP><natOp>TRANSPORTE DE PESSOAS</natOp><mod>67</mod><serie>1</serie><nCT>" +
                   int.Parse(chave.Substring(25, 9)) + "</nCT><dhEmi>2026-12-10T10:00:00-03:00</dhEmi><tpImp>1</tpImp><tpEmis>1</tpEmis><cDV>" + chave.Substring(43) +
                   "</cDV><tpAmb>2</tpAmb><tpCTe>0</tpCTe><modal>01</modal><cMunIni>3550308</cMunIni><cMunFim>3550308</cMunFim></ide>" +
                   "<emit><CNPJ>44555666000181</CNPJ><IE>222222222226</IE><xNome>TRANSPORTADORA DE TESTE</xNome><enderEmit><xLgr>RUA A</xLgr><nro>1</nro><xBairro>CENTRO</xBairro>" +
                   "<cMun>3550308</cMun><xMun>SAO PAULO</xMun><UF>SP</UF></enderEmit></emit>" +
                   "<toma><CNPJ>" + tomador + "</CNPJ><IE>111111111119</IE><xNome>EMPRESA TOMADORA</xNome><enderToma><xLgr>RUA B</xLgr><nro>2</nro><xBairro>CENTRO</xBairro>" +
                   "<cMun>3550308</cMun><xMun>SAO PAULO</xMun><UF>SP</UF></enderToma></toma>" +
                   "<vPrest><vTPrest>400.00</vTPrest><vRec>400.00</vRec></vPrest><imp><ICMS><ICMS45><CST>41</CST></ICMS45></ICMS></imp></infCte></CTeOS>" +
                   "<protCTe versao=\"4.00\"><infProt><tpAmb>2</tpAmb><chCTe>" + chave + "</chCTe><dhRecbto>2026-12-10T10:00:05-03:00</dhRecbto><nProt>135260000000003</nProt>" +
                   "<cStat>100</cStat><xMotivo>Autorizado o uso do CT-e</xMotivo></infProt></protCTe></cteOSProc>";
        }

        // O cancelamento (110111) do CT-e pela transportadora, registrado pela SEFAZ: não cita o tomador.
        private static string Cancelamento(string chave, string versao = "4.00")
        {
            // The event Id joins 110111, the key and a three-digit sequence, and the SEFAZ
            // response in the same XML carries cStat 135.
            return "<procEventoCTe xmlns=\"http://www.portalfiscal.inf.br/cte\" versao=\"" + versao + "\"><eventoCTe versao=\"" + versao + "\"><infEvento Id=\"ID110111" + chave + "001\">" +
                   "<cOrgao>35</cOrgao><tpAmb>2</tpAmb><CNPJ>44555666000181</CNPJ><chCTe>" + chave + "</chCTe><dhEvento>2026-12-10T11:00:00-03:00</dhEvento>" +
                   "<tpEvento>110111</tpEvento><nSeqEvento>1</nSeqEvento><detEvento versaoEvento=\"" + versao + "\"><evCancCTe><descEvento>Cancelamento</descEvento>" +
                   "<nProt>135260000000001</nProt><xJust>Frete contratado em duplicidade</xJust></evCancCTe></detEvento></infEvento></eventoCTe>" +
                   "<retEventoCTe versao=\"" + versao + "\"><infEvento><tpAmb>2</tpAmb><verAplic>SP-CTe</verAplic><cOrgao>35</cOrgao><cStat>135</cStat>" +
                   "<xMotivo>Evento registrado e vinculado a CT-e</xMotivo><chCTe>" + chave + "</chCTe><tpEvento>110111</tpEvento><nSeqEvento>1</nSeqEvento>" +
                   "<dhRegEvento>2026-12-10T11:00:05-03:00</dhRegEvento><nProt>135260000000002</nProt></infEvento></retEventoCTe></procEventoCTe>";
        }
    }
}
