using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TaxOne.DI;
using TaxOne.DI.Entidades;
using InvoiceOne.DI.Arquivos;
using InvoiceOne.DI.Processes;

namespace InvoiceOne.DI.Settings
{
    // Pastas dos arquivos da empresa (XML da SEFAZ, DANFE) e as verificações da sua linha de parâmetros.
    public partial class SettingCompany
    {
        private Entidade ObtenhaEntidade()
        {
            return DBTaxOne.GetByKey<Entidade>(CompanyId, "Entidade");
        }

        // Pasta padrão de um tipo de arquivo ("xml", "danfe") da empresa: <pasta do programa>\Arquivos\<CompanyDb>\<tipo>.
        private static string ObtenhCaminhoPara(Entidade entidade, string tipo)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Arquivos", entidade.CompanyDb ?? string.Empty, tipo);
        }

        private static void CriarDiretorioCasoNaoExistir(string diretorio)
        {
            if (!string.IsNullOrWhiteSpace(diretorio) && !Directory.Exists(diretorio))
            {
                Directory.CreateDirectory(diretorio);
            }
        }

        // Uma empresa que já tem documentos mantém seu parâmetro.
        public void CheckIfExistsRecord()
        {
            var processos = DBInvOne.GetAll<Process>(new KeyValuePair<string, object>(Process.FieldsName.CompanyId, CompanyId));
            if (processos != null && processos.Any())
            {
                throw new Exception("Existem documentos para esta empresa. A configuração não pode ser removida.");
            }
        }

        public string ObterCaminhoDoXmlSefaz(string nomeDoArquivo, DateTime dataDeAutorizacao, bool paraGravacao = false)
        {
            return DiretorioPorPeriodo.ObterCaminhoDoArquivo(PathToSefazXml, dataDeAutorizacao, CriarSubpastasPorPeriodo, nomeDoArquivo, paraGravacao);
        }

        public string ObterCaminhoDoDanfe(string nomeDoArquivo, DateTime dataDeAutorizacao, bool paraGravacao = false)
        {
            return DiretorioPorPeriodo.ObterCaminhoDoArquivo(PathToDanfe, dataDeAutorizacao, CriarSubpastasPorPeriodo, nomeDoArquivo, paraGravacao);
        }

        public string ObterDiretorioDoDanfe(DateTime dataDeAutorizacao, string nomeDoArquivo, bool paraGravacao = false)
        {
            return DiretorioPorPeriodo.ObterDiretorio(PathToDanfe, dataDeAutorizacao, CriarSubpastasPorPeriodo, nomeDoArquivo, paraGravacao);
        }

        // A DANFE simplificada vai para sua própria pasta, ou para a pasta da DANFE quando nenhuma é definida.
        public string ObterDiretorioDoDanfeSimplificado(DateTime dataDeAutorizacao, string nomeDoArquivo, bool paraGravacao = false)
        {
            var diretorio = string.IsNullOrWhiteSpace(DiretorioDanfeSimplificado) ? PathToDanfe : DiretorioDanfeSimplificado;
            return DiretorioPorPeriodo.ObterDiretorio(diretorio, dataDeAutorizacao, CriarSubpastasPorPeriodo, nomeDoArquivo, paraGravacao);
        }
    }
}
