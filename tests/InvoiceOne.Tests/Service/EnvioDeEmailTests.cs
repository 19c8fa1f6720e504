using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using System.Text;
using InvoiceOne.DI;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Settings;
using InvoiceOne.Service.Configuration;
using InvoiceOne.Tests.Import;
using InvoiceOne.Tests.Infra;
using MimeKit;
using TaxOne.Tipos;
using Xunit;

namespace InvoiceOne.Tests.Service
{
    // The e-mail service (--send_email_nfe) started as Program starts a service: its worker finds the authorised NF-e
    // waiting for its e-mail and mails it (XML + DANFE) through the SMTP server of the company's settings.
    public class EnvioDeEmailTests
    {
        [Fact]
        public void ServicoEnviaANfeAutorizadaComXmlEDanfe()
        {
            using (var smtp = new SmtpDeTeste())
            {
                var batchId = EnviarPeloServico(smtp);

                Assert.Contains("RCPT TO:<cliente@teste.com.br>", smtp.Conversa);
                var anexos = smtp.Mensagens.SelectMany(m => MimeMessage.Load(new MemoryStream(Encoding.UTF8.GetBytes(m))).Attachments.OfType<MimePart>()).ToList();
                Assert.Contains(anexos, a => a.FileName.StartsWith("procNFe") && Texto(a).Contains("<chNFe>" + NfeDeTeste.Chave + "</chNFe>"));
                Assert.Contains(anexos, a => a.FileName.EndsWith(".pdf") && Texto(a) == "%PDF-1.4 DANFE");
                Assert.Equal(EnvioDeEmailStatusEnum.EnviadoAutorizacao, DBInvOne.GetByKey<Process>(batchId).EmailStatusIdEnum);
            }
        }

        [Fact]
        public void SmtpQueRecusaDeixaOEmailComErro()
        {
            using (var smtp = new SmtpDeTeste(recusar: true))
            {
                var batchId = EnviarPeloServico(smtp);

                Assert.DoesNotContain("DATA", smtp.Conversa);
                Assert.Equal(EnvioDeEmailStatusEnum.Erro, DBInvOne.GetByKey<Process>(batchId).EmailStatusIdEnum);
            }
        }

        // Duas NF-e autorizadas no envio síncrono (o padrão) pelo serviço --send1_nfe, com o e-mail da empresa ligado: o retorno
        // da fila (--return1_nfe) grava o procNFe e a DANFE das marcadas para gerar arquivos e o --send_email_nfe manda cada uma.
        [Fact]
        public void NotasAutorizadasNoEnvioSincronoSaoEnviadasComXmlEDanfe()
        {
            using (var smtp = new SmtpDeTeste())
            {
                var empresa = ConfigurarEmail(smtp);
                empresa.MailEnabled = true;
                empresa.PathToSefazXml = empresa.PathToDanfe;
                empresa.Update();
                try
                {
                    SefazDeTeste.Garantir();
                    // as notas que outros testes autorizaram sem o retorno não têm os seus arquivos e e-mails gerados antes destas
                    BancoDeTeste.Sql("UPDATE \"DBInvOne\".\"Process\" SET \"GerarArquivos\" = false");
                    var notas = new[] { NotaDeTeste.Nova(), NotaDeTeste.Nova() };
                    Process Lote(Process n) => DBInvOne.GetByKey<Process>(n.BatchId);
                    Rodar("--send1_nfe", () => notas.All(n => Lote(n).StatusIdEnum == ProcessStatusEnum.Authorized));
                    Rodar("--return1_nfe", () => notas.All(n => Lote(n).EmailStatusIdEnum == EnvioDeEmailStatusEnum.AguardandoEnvioDeAutorizacao));
                    Rodar("--send_email_nfe", () => notas.All(n => Lote(n).EmailStatusIdEnum == EnvioDeEmailStatusEnum.EnviadoAutorizacao));

                    var mensagens = smtp.Mensagens.Select(m => MimeMessage.Load(new MemoryStream(Encoding.UTF8.GetBytes(m))).Attachments.OfType<MimePart>().ToList()).ToList();
                    foreach (var nota in notas.Select(Lote))
                    {
                        var anexos = mensagens.Single(a => a.Any(x => x.FileName.StartsWith("procNFe") && Texto(x).Contains("<chNFe>" + nota.KeyNfe + "</chNFe>")));
                        Assert.Contains(anexos, a => a.FileName.StartsWith("procNFe") && Texto(a).Contains("<nProt>" + nota.ProtocolNumber + "</nProt>"));
                        Assert.Contains(anexos, a => a.FileName.EndsWith(".pdf") && Texto(a).StartsWith("%PDF"));
                    }
                }
                finally
                {
                    empresa.MailEnabled = false;
                    empresa.PathToSefazXml = null;
                    empresa.Update();
                }
            }
        }

        // Um serviço, como o Program o inicia, até a condição valer (ou o tempo acabar).
        internal static void Rodar(string comando, Func<bool> pronto, int milissegundos = 30000)
        {
            ServiceConfig.LimiteDeConsumo = "100000";
            var servico = ApiDeRecebimentoTests.IniciarServico(comando);
            for (var i = 0; i < milissegundos / 100 && !pronto(); i++)
                System.Threading.Thread.Sleep(100);
            typeof(ServiceBase).GetMethod("OnStop", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(servico, null);
        }

        internal static string Texto(MimePart anexo)
        {
            var conteudo = new MemoryStream();
            anexo.Content.DecodeTo(conteudo);
            return Encoding.UTF8.GetString(conteudo.ToArray());
        }

        // An authorised NF-e waiting for its e-mail, the company's SMTP at smtp, then one pass of the service.
        private static long EnviarPeloServico(SmtpDeTeste smtp)
        {
            var processo = NotaDeTeste.Nova();
            processo.KeyNfe = NfeDeTeste.Chave;
            processo.XmlSefaz = NfeDeTeste.NfeProc().ZipStr();
            processo.DataDeAutorizacao = DateTime.Now;
            processo.StatusIdEnum = ProcessStatusEnum.Authorized;
            processo.EmailStatusIdEnum = EnvioDeEmailStatusEnum.AguardandoEnvioDeAutorizacao;
            processo.Update();
            var empresa = ConfigurarEmail(smtp);
            File.WriteAllText(Path.Combine(empresa.PathToDanfe, NfeDeTeste.Chave + ".pdf"), "%PDF-1.4 DANFE");
            // até a vez da nota deste teste: notas autorizadas de outros testes podem aguardar o e-mail antes dela
            Rodar("--send_email_nfe", () => DBInvOne.GetByKey<Process>(processo.BatchId).EmailStatusIdEnum != EnvioDeEmailStatusEnum.AguardandoEnvioDeAutorizacao);
            return processo.BatchId;
        }

        // The company's SMTP at smtp and its DANFE folder.
        private static SettingCompany ConfigurarEmail(SmtpDeTeste smtp)
        {
            var empresa = EmpresaDeTeste.Obter();
            empresa.ProvedorDeEmailIdEnum = TaxOne.Comum.Email.Modelo.ProvedorDeEmailEnum.Smtp;
            empresa.MailSmtpAddress = "127.0.0.1";
            empresa.MailSmtpPort = smtp.Porta;
            empresa.MailSmtpMail = "nfe@empresateste.com.br";
            empresa.MailSmtpUser = "nfe";
            empresa.MailSmtpPassword = "senha";
            empresa.PathToDanfe = Path.Combine(Path.GetTempPath(), "invoiceone-danfe");
            empresa.Update();
            Directory.CreateDirectory(empresa.PathToDanfe);
            return empresa;
        }
    }
}
