using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using InvoiceOne.DI;
using InvoiceOne.DI.Importers;
using InvoiceOne.DI.Importers.NfseWeb.Infra;
using InvoiceOne.Service.Configuration;
using InvoiceOne.Tests.Infra;
using TaxOne.DI;
using TaxOne.DI.Entidades;
using TaxOne.DI.Nfse.NFST;
using Xunit;

namespace InvoiceOne.Tests.ServidoresExternos
{
    // The return service of the services taken (--servicotomado_ret_api) started as Program starts a service: a new
    // query of a company's notes taken (as --servicotomado_api makes it) is registered at the NFS-e API (stubs/nfst),
    // then its return is read and the note it brings joins the received documents.
    public class NotasTomadasTests
    {
        // A empresa tomadora (cnpj) com a consulta de ontem das notas tomadas em processamento, e a API (na porta) com as notas dadas.
        private static IntegracaoNfst ConsultaEmProcessamento(string cnpj, int porta, params string[] notas)
        {
            var api = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "nfst-" + Guid.NewGuid().ToString("N"))).FullName;
            for (var i = 0; i < notas.Length; i++)
                File.WriteAllText(Path.Combine(api, (i + 1) + ".json"), notas[i]);
            ServidorLocal.Garantir(typeof(NfstLocal.Program).Assembly, porta, $"--dir \"{api}\"");
            ServidorLocal.Configurar("InvoiceOne_DI_Tecnospeed_ApiNfse", "http://127.0.0.1:" + porta);
            var ontem = DateTime.Today.AddDays(-1);
            var entidade = DBTaxOne.GetByKey<Entidade>(EmpresaDeTeste.Obter().CompanyId);
            entidade.ID = 0;
            entidade.CNPJ = cnpj;
            entidade.IM = "12345678";
            entidade.Add();
            CertificadoDeTeste.Cadastrar(entidade.ID);
            var configuracao = DBInvOne.CreateObject<ReceiptSetting>();
            configuracao.EntityId = entidade.ID;
            configuracao.HabilitarNfts = true;
            configuracao.TokenNfts = "token-da-software-house";
            configuracao.Add();
            var integracao = DBInvOne.CreateObject<IntegracaoNfst>(); // as NovaIntegracao makes it for a municipality without provider
            integracao.EntidadeId = entidade.ID;
            integracao.StatusIdEnum = IntegracaoNfstStatusEnum.EmProcessamento;
            integracao.PeriodoInicio = ontem;
            integracao.PeriodoFim = ontem;
            integracao.DateAdd = DateTime.Today;
            integracao.CodigoIbge = 3550308;
            integracao.ImTomador = entidade.IM;
            DBInvOne.Save(integracao);
            ServiceConfig.LimiteDeConsumo = "100000";
            return integracao;
        }

        [Fact]
        public void ServicoRegistraAConsultaELeANotaDoRetorno()
        {
            var ontem = DateTime.Today.AddDays(-1);
            var integracao = ConsultaEmProcessamento("55666777000123", 18411,
                Nota("NFST0001", "55666777000123", ontem), Nota("NFST0002", "33444555000172", ontem)); // the second is another taker's

            ServidorLocal.ExecutarServico("--servicotomado_ret_api", () => Status(integracao) == IntegracaoNfstStatusEnum.Processado);

            Assert.Equal(IntegracaoNfstStatusEnum.Processado, Status(integracao));
            var recebidos = DBInvOne.GetAll<DocReceived>(new KeyValuePair<string, object>(DocReceived.FieldsName.CompanyId, integracao.EntidadeId));
            Assert.Equal(new[] { "NFST0001" }, recebidos.Select(r => r.KeyNfe));
        }

        // O retorno traz duas notas e a primeira, de um prestador do exterior (UF EX), não se converte: a segunda ainda entra
        // nos documentos recebidos e a consulta fica com erro.
        [Fact]
        public void NotaQueNaoSeConverteNaoImpedeAsOutrasDoRetorno()
        {
            var ontem = DateTime.Today.AddDays(-1);
            var integracao = ConsultaEmProcessamento("55666777000204", 18412,
                Nota("NFST0003", "55666777000204", ontem).Replace("\"uf\":\"SP\"}},\"Tomador\"", "\"uf\":\"EX\"}},\"Tomador\""), Nota("NFST0004", "55666777000204", ontem));

            ServidorLocal.ExecutarServico("--servicotomado_ret_api", () => Status(integracao) == IntegracaoNfstStatusEnum.ErroInterno);

            var recebidos = DBInvOne.GetAll<DocReceived>(new KeyValuePair<string, object>(DocReceived.FieldsName.CompanyId, integracao.EntidadeId));
            Assert.Equal(new[] { "NFST0004" }, recebidos.Select(r => r.KeyNfe));
            Assert.Equal(IntegracaoNfstStatusEnum.ErroInterno, Status(integracao));
        }

        // --servicotomado_api started as Program starts it: the previous day's query of a company's notes taken is made for
        // each municipality of the company, after reading the providers among the SAP company's partners (TaxOne's OCRD.U_TX_PrestServ).
        [Fact]
        public void ServicoCriaAConsultaDoDiaAnteriorDoMunicipio()
        {
            var entidade = DBTaxOne.GetByKey<Entidade>(EmpresaDeTeste.Obter().CompanyId);
            entidade.ID = 0;
            entidade.CNPJ = "44555666000181";
            entidade.Add();
            var municipio = DBTaxOne.CreateObject<MunicipioEntidade>();
            municipio.EntidadeId = entidade.ID;
            municipio.CodigoIbge = 3550308;
            municipio.Municipio = "São Paulo";
            municipio.UF = "SP";
            municipio.Add();
            var configuracao = DBInvOne.CreateObject<ReceiptSetting>();
            configuracao.EntityId = entidade.ID;
            configuracao.HabilitarNfts = true;
            configuracao.TokenNfts = "token-da-software-house";
            configuracao.Add();
            ServiceConfig.LimiteDeConsumo = "100000";
            var consultas = new Func<List<IntegracaoNfst>>(() => DBInvOne.GetAll<IntegracaoNfst>(new KeyValuePair<string, object>(IntegracaoNfst.FieldsName.EntidadeId, entidade.ID)));

            ServidorLocal.ExecutarServico("--servicotomado_api", () => consultas().Any());

            var consulta = consultas().Single();
            Assert.Equal(3550308, consulta.CodigoIbge);
            Assert.Equal(DateTime.Today.AddDays(-1), consulta.PeriodoInicio.Date);
        }

        private static IntegracaoNfstStatusEnum Status(IntegracaoNfst integracao)
        {
            return DBInvOne.GetByKey<IntegracaoNfst>(integracao.Id).StatusIdEnum;
        }

        // A note taken as the NFS-e API lists it: a São Paulo provider's service to the taker, authorised that day.
        private static string Nota(string codigoVerificacao, string tomador, DateTime data)
        {
            return "{\"Id\":\"" + codigoVerificacao + "\",\"Modelo\":\"NFSE\",\"ValorServicos\":\"100.00\",\"ValorReembolso\":0,\"ValorDeducoes\":\"0\",\"Xml\":\"\"," +
                   "\"Prestador\":{\"cpfCnpj\":\"99888777000166\",\"razaoSocial\":\"PRESTADOR LTDA\",\"nomeFantasia\":\"PRESTADOR\",\"inscricaoMunicipal\":\"87654321\"," +
                   "\"endereco\":{\"endereco\":\"Rua Direita\",\"numero\":\"1\",\"bairro\":\"Sé\",\"codigoCidade\":\"3550308\",\"cep\":\"01002000\",\"uf\":\"SP\"}}," +
                   "\"Tomador\":{\"cpfCnpj\":\"" + tomador + "\",\"razaoSocial\":\"TOMADOR LTDA\",\"inscricaoMunicipal\":\"12345678\"," +
                   "\"endereco\":{\"endereco\":\"Praça da Sé\",\"numero\":\"2\",\"bairro\":\"Sé\",\"codigoCidade\":\"3550308\",\"cep\":\"01001000\",\"uf\":\"SP\"}}," +
                   "\"Retencao\":{\"pis\":0,\"cofins\":0,\"inss\":0,\"ir\":0,\"csll\":0}," +
                   "\"Servicos\":[{\"situacao\":\"AUTORIZADA\",\"discriminacaoServico\":\"Manutenção de sistemas\",\"itemListaServico\":\"1.07\"," +
                   "\"nfse\":{\"numero\":\"" + codigoVerificacao.Substring(4) + "\",\"dataAutorizacao\":\"" + data.ToString("yyyy-MM-dd") + "T10:00:00\",\"codigoVerificacao\":\"" + codigoVerificacao + "\"}," +
                   "\"iss\":{\"aliquota\":2,\"retido\":0,\"valor\":2}}]}";
        }
    }
}
