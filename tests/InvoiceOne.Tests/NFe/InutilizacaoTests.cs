using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using InvoiceOne.DI;
using InvoiceOne.DI.ApiRest;
using InvoiceOne.DI.Disabling;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using InvoiceOne.Tests.Infra;
using InvoiceOne.Tests.Service;
using Xunit;

namespace InvoiceOne.Tests.NFe
{
    // Disabling (inutilização) of a number at the SEFAZ (the local stand-in): asked for as the document screen does it
    // (ProcessService.SendToDisabling), then handed to the SEFAZ communication service as the send queues do.
    public class InutilizacaoTests
    {
        private static ProcessStatusEnum Inutilizar(Process process)
        {
            SefazDeTeste.Garantir();
            new ProcessService().SendToDisabling(new List<Process> { process }, "Numero pulado por erro de digitacao no SAP");
            var empresa = new SettingService().GetSettingByCompanyId(process.CompanyId);
            empresa.EnvioViaServico = true;
            new FabricaDeServicosDaSefaz().ObterServicoDeComunicacaoDaSefaz(empresa).EnvioParaSefaz(process.BatchId, empresa);
            return DBInvOne.GetByKey<Process>(process.BatchId).StatusIdEnum;
        }

        [Fact]
        public void NumeroNaoEnviadoEhInutilizado()
        {
            Assert.Equal(ProcessStatusEnum.Disabled, Inutilizar(NotaDeTeste.Nova()));
        }

        [Fact]
        public void NumeroJaInutilizadoTemAInutilizacaoRejeitada()
        {
            var primeira = NotaDeTeste.Nova();
            Inutilizar(primeira);

            // cStat 256 (a number of the range already disabled), whose status comes from the MessageReturn seed
            Assert.Equal(ProcessStatusEnum.Rejected, Inutilizar(NotaDeTeste.Nova(primeira.DocEntry)));
        }

        // Faixas incluídas como a tela de inutilização (FollowUpDisablingForm) as inclui, enviadas pelo serviço --send_disabling:
        // a linha da lista guarda o protocolo e a mesma faixa incluída de novo é recusada pela tela.
        [Fact]
        public void ServicoInutilizaAsFaixasDaTelaERecusaAFaixaRepetida()
        {
            var inicio = (int)DateTime.Now.TimeOfDay.TotalSeconds * 100 + 50;
            var faixas = new List<DisablingProcess> { Faixa(inicio, inicio + 2), Faixa(inicio + 3, inicio + 3) };
            try
            {
                Enviar(faixas.ToArray());
                Assert.All(faixas, f => Assert.Equal((ProcessStatusEnum.Disabled, 102), Situacao(f)));
                Assert.All(faixas, f => Assert.Matches("^[0-9]{15}$", DBInvOne.GetByKey<DisablingProcess>(f.Id).ProtocolNumber));

                Assert.Equal("Inutilização já foi homologada.", Assert.Throws<Exception>(() => Faixa(inicio, inicio + 2)).Message);
            }
            finally
            {
                // a lista da tela de inutilização (outros testes) fica como estava
                var ids = string.Join(",", faixas.Select(f => f.Id));
                BancoDeTeste.Sql($"DELETE FROM \"DBInvOne\".\"DisablingProcessHist\" WHERE \"DisablingId\" IN ({ids}); DELETE FROM \"DBInvOne\".\"DisablingProcess\" WHERE \"Id\" IN ({ids})");
            }
        }

        // A justificativa vai para o xJust do pedido (no máximo 255 caracteres): uma mais longa é recusada ao incluir.
        [Fact]
        public void JustificativaMaiorQueOXJustEhRecusadaAoIncluir()
        {
            var inicio = (int)DateTime.Now.TimeOfDay.TotalSeconds * 100 + 60;
            var justificativa = string.Concat(Enumerable.Repeat("Numeracao pulada por erro no SAP. ", 9));
            Assert.Equal("A justificativa deve conter no mínimo 15 e no máximo 255 caracteres.",
                Assert.Throws<Exception>(() => Faixa(inicio, inicio, justificativa)).Message);
        }

        // Uma faixa da sequência de NF-e do SAP (NFN1, modelo 39), salva como a tela a salva.
        internal static DisablingProcess Faixa(int de, int ate, string justificativa = "Numeracao pulada por erro no SAP")
        {
            var empresa = EmpresaDeTeste.Obter();
            BancoDeTeste.Sql($"INSERT INTO \"{BancoDeTeste.CompanyDb}\".\"NFN1\" SELECT 8, 'NF-e série 2', 39 WHERE NOT EXISTS (SELECT 1 FROM \"{BancoDeTeste.CompanyDb}\".\"NFN1\" WHERE \"SeqCode\" = 8)");
            var faixa = DBInvOne.CreateObject<DisablingProcess>();
            faixa.CompanyId = empresa.CompanyId;
            faixa.ModelId = 8;
            faixa.Year = DateTime.Today.Year;
            faixa.SerieStr = "2";
            faixa.SerialFrom = de;
            faixa.SerialTo = ate;
            faixa.Reason = justificativa;
            faixa.UserName = "testes";
            faixa.CheckIfDisabliginIsDuplicate();
            faixa.StatusEnum = ProcessStatusEnum.SendDisabling;
            faixa.Add();
            faixa.UpdateStatus(ProcessStatusEnum.SendDisabling, "Inutilização incluída manualmente");
            return faixa;
        }

        // O serviço --send_disabling, até as faixas saírem da fila.
        private static void Enviar(params DisablingProcess[] faixas)
        {
            SefazDeTeste.Garantir();
            EnvioDeEmailTests.Rodar("--send_disabling", () => faixas.All(f => DBInvOne.GetByKey<DisablingProcess>(f.Id).StatusEnum != ProcessStatusEnum.SendDisabling));
        }

        // Empresa que envia de forma assíncrona: a resposta da SEFAZ à inutilização do número de uma NF-e, guardada na pasta da
        // SEFAZ (respInut-<lote>.xml), é aplicada pelo serviço --return_disabling.
        [Fact]
        public void RetornoDaInutilizacaoAplicaARespostaGuardadaNaPasta()
        {
            var empresa = EmpresaDeTeste.Obter();
            empresa.IndSinc = true;
            empresa.PathToSefazXml = Path.Combine(Path.GetTempPath(), "invoiceone-sefaz-" + Guid.NewGuid().ToString("N"));
            empresa.Update();
            Directory.CreateDirectory(empresa.PathToSefazXml);
            try
            {
                var nota = NotaDeTeste.Nova();
                new ProcessService().SendToDisabling(new List<Process> { nota }, "Numero pulado por erro de digitacao no SAP");
                File.WriteAllText(new DisablingMapperReturn().ObterArquivosRetornoInut(nota.BatchId),
                    "<retInutNFe versao=\"4.00\" xmlns=\"http://www.portalfiscal.inf.br/nfe\"><infInut><tpAmb>2</tpAmb><cStat>102</cStat>" +
                    "<xMotivo>Inutilização de número homologado</xMotivo><nProt>135260000000001</nProt></infInut></retInutNFe>");

                EnvioDeEmailTests.Rodar("--return_disabling", () => DBInvOne.GetByKey<Process>(nota.BatchId).StatusIdEnum == ProcessStatusEnum.Disabled);

                Assert.Equal(ProcessStatusEnum.Disabled, DBInvOne.GetByKey<Process>(nota.BatchId).StatusIdEnum);
            }
            finally
            {
                empresa.IndSinc = false;
                empresa.PathToSefazXml = null;
                empresa.Update();
            }
        }

        private static DisablingProcessHist Historico(DisablingProcess faixa)
        {
            return DBInvOne.GetAll<DisablingProcessHist>(new KeyValuePair<string, object>(DisablingProcessHist.FieldsName.DisablingId, faixa.Id))
                .OrderBy(h => h.Id).Last();
        }

        private static (ProcessStatusEnum, int) Situacao(DisablingProcess faixa)
        {
            return (DBInvOne.GetByKey<DisablingProcess>(faixa.Id).StatusEnum, Historico(faixa).ReturnId);
        }
    }
}
