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
using InvoiceOne.Tests.Infra;
using MimeKit;
using Xunit;

namespace InvoiceOne.Tests.Service
{
    // O resumo das NF-e do dia (--servicoenvioresumomovimentos): o relatório RelatorioResumoNotas.frx em PDF, mandado aos
    // e-mails configurados pelo SMTP da empresa, com os status que a configuração do resumo do add-on grava.
    public class ResumoDeMovimentoTests
    {
        [Fact]
        public void ResumoChegaAoSmtpComOPdf()
        {
            using (var smtp = new SmtpDeTeste())
            {
                NotaDeTeste.Nova();
                EnviarResumo(smtp, "gerente@empresateste.com.br", ProcessStatusEnum.Process, "Em processamento", DateTime.Today.AddDays(-1));

                var mensagem = string.Join("\n", smtp.Mensagens);
                Assert.Contains("gerente@empresateste.com.br", mensagem);
                Assert.Contains("application/pdf", mensagem);
                // a linha da nota no relatório leva o valor dela (NfeValue, 100)
                var relatorio = smtp.Mensagens.SelectMany(m => MimeMessage.Load(new MemoryStream(Encoding.UTF8.GetBytes(m))).Attachments.OfType<MimePart>()).Single();
                Assert.Contains(" " + string.Format("{0:N}", 100m) + " ", EnvioDeEmailTests.Texto(relatorio));
            }
        }

        // O último resumo de dias atrás (um dia sem envio: o serviço parado, um feriado): o resumo volta a ser mandado.
        [Fact]
        public void ResumoVoltaASerEnviadoDepoisDeDiasSemEnvio()
        {
            using (var smtp = new SmtpDeTeste())
            {
                EnviarResumo(smtp, "financeiro@empresateste.com.br", ProcessStatusEnum.Rejected, "Rejeitada", DateTime.Today.AddDays(-3));

                Assert.Contains("financeiro@empresateste.com.br", string.Join("\n", smtp.Mensagens));
            }
        }

        // O que a tela "Configuração do Resumo" grava (um e-mail e um status) e a empresa com o resumo ligado, o último mandado em
        // `ultimoResumo`; o serviço do resumo (--servicoenvioresumomovimentos) manda o do dia ao SMTP, e o resumo volta a ser desligado.
        private static void EnviarResumo(SmtpDeTeste smtp, string endereco, ProcessStatusEnum statusId, string descricao, DateTime ultimoResumo)
        {
            var empresa = EmpresaDeTeste.Obter();
            var email = DBInvOne.CreateObject<EmailDoResumo>();
            email.CompanyId = empresa.CompanyId;
            email.Email = endereco;
            email.Add();
            var status = DBInvOne.CreateObject<StatusDoResumo>();
            status.CompanyId = empresa.CompanyId;
            status.StatusId = (int)statusId;
            status.Descricao = descricao;
            status.Add();
            empresa.EnviarResumoNfe = true;
            empresa.UltimoResumoNfe = ultimoResumo;
            empresa.MailSmtpAddress = "127.0.0.1";
            empresa.MailSmtpPort = smtp.Porta;
            empresa.MailSmtpMail = "nfe@empresateste.com.br";
            empresa.Update();
            ServiceConfig.LimiteDeConsumo = "100000";
            var servico = ApiDeRecebimentoTests.IniciarServico("--servicoenvioresumomovimentos");
            try
            {
                Assert.NotEmpty(smtp.Conversa);
            }
            finally
            {
                typeof(ServiceBase).GetMethod("OnStop", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(servico, null);
                empresa.EnviarResumoNfe = false;
                empresa.Update();
            }
        }
    }
}
