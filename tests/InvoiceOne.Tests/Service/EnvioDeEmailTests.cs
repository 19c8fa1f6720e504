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

        private static string Texto(MimePart anexo)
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
            File.WriteAllText(Path.Combine(empresa.PathToDanfe, NfeDeTeste.Chave + ".pdf"), "%PDF-1.4 DANFE");
            ServiceConfig.LimiteDeConsumo = "100000";

            var servico = ApiDeRecebimentoTests.IniciarServico("--send_email_nfe");
            Assert.NotEmpty(smtp.Conversa);
            typeof(ServiceBase).GetMethod("OnStop", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(servico, null); // waits for the pass to end
            return processo.BatchId;
        }
    }
}
