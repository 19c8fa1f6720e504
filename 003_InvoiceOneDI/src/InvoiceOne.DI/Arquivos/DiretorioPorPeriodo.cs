using System;
using System.IO;

namespace InvoiceOne.DI.Arquivos
{
    /// <summary>
    /// Resolve o diretório efetivo do XML de um documento fiscal, considerando
    /// a feature de subpastas por período (<yyyy>/<mm>) sem mover nada no disco.
    ///
    /// Estratégia "read-and-fallback": se a feature estiver ligada e a data de
    /// autorização (dhRecbto) for conhecida, primeiro tenta o subdiretório
    /// <yyyy>/<mm>; se o arquivo não existir lá, cai para o diretório original
    /// (backlog anterior à ativação).
    /// </summary>
    public static class DiretorioPorPeriodo
    {
        /// <summary>Ano mínimo considerado válido (filtra datas corrompidas).</summary>
        private const int PRIMEIRO_ANO_VALIDO = 2000;

        /// <summary>
        /// Retorna o diretório efetivo para o leitor de arquivo, ou o diretório
        /// original quando a feature está desligada / data indisponível / fallback
        /// necessário.
        /// </summary>
        /// <remarks>
        /// Quando <paramref name="paraGravacao"/> é true, cria o subdiretório
        /// <yyyy>\<mm> caso ele ainda não exista — útil para o código que
        /// está gravando o XML pela primeira vez e não tem nada no backlog.
        /// </remarks>
        public static string ObterDiretorio(string diretorioBase, DateTime dataDeAutorizacao, bool criarSubpastasPorPeriodo, string nomeDoArquivo = null, bool paraGravacao = false)
        {
            if (!criarSubpastasPorPeriodo || string.IsNullOrWhiteSpace(diretorioBase))
            {
                return diretorioBase;
            }

            string subpasta = ObterSubpastaDoPeriodo(diretorioBase, dataDeAutorizacao);
            if (string.IsNullOrWhiteSpace(subpasta))
            {
                return diretorioBase;
            }

            // Para leitura, tenta subpasta primeiro e cai para a base se não achar
            // (backlog anterior à ativação). Para gravação, escreve direto na
            // subpasta (criando se preciso).
            if (!string.IsNullOrWhiteSpace(nomeDoArquivo))
            {
                if (ArquivoExiste(subpasta, nomeDoArquivo))
                {
                    return subpasta;
                }

                if (ArquivoExiste(diretorioBase, nomeDoArquivo))
                {
                    return diretorioBase;
                }
            }

            if (paraGravacao)
            {
                CriarDiretorioCasoNaoExistir(subpasta);
            }

            return subpasta;
        }

        /// <summary>
        /// Junta o diretório retornado pelo <see cref="ObterDiretorio"/> com o
        /// nome do arquivo. Quando o diretório volta vazio, retorna o nome do
        /// arquivo direto — mantendo o comportamento legado.
        /// </summary>
        public static string ObterCaminhoDoArquivo(string diretorioBase, DateTime dataDeAutorizacao, bool criarSubpastasPorPeriodo, string nomeDoArquivo, bool paraGravacao = false)
        {
            string diretorio = ObterDiretorio(diretorioBase, dataDeAutorizacao, criarSubpastasPorPeriodo, nomeDoArquivo, paraGravacao);
            return string.IsNullOrWhiteSpace(diretorio) ? nomeDoArquivo : Path.Combine(diretorio, nomeDoArquivo);
        }

        /// <summary>
        /// Monta o caminho de período <diretorioBase>\<yyyy>\<mm>. Retorna
        /// <c>null</c> quando o diretório base ou o ano da data forem
        /// inválidos (fallback limpo).
        /// </summary>
        public static string ObterSubpastaDoPeriodo(string diretorioBase, DateTime dataDeAutorizacao)
        {
            if (string.IsNullOrWhiteSpace(diretorioBase) || dataDeAutorizacao.Year < PRIMEIRO_ANO_VALIDO)
            {
                return null;
            }

            string subpasta = Path.Combine(dataDeAutorizacao.Year.ToString(), dataDeAutorizacao.Month.ToString("00"));
            return TerminaCom(diretorioBase, subpasta) ? diretorioBase : Path.Combine(diretorioBase, subpasta);
        }

        /// <summary>
        /// Compara o diretório base com a subpasta usando ambos os separadores.
        /// Evita "diretorio vira diretorio\yyyy\mm\yyyy\mm" quando a configuração
        /// já aponta direto para a subpasta.
        /// </summary>
        private static bool TerminaCom(string diretorio, string subpasta)
        {
            string baseTrimmed = diretorio.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            return baseTrimmed.EndsWith(Path.DirectorySeparatorChar + subpasta, StringComparison.OrdinalIgnoreCase)
                || baseTrimmed.EndsWith(Path.AltDirectorySeparatorChar + subpasta.Replace(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar), StringComparison.OrdinalIgnoreCase);
        }

        private static bool ArquivoExiste(string diretorio, string nomeDoArquivo)
        {
            try
            {
                return File.Exists(Path.Combine(diretorio, nomeDoArquivo));
            }
            catch (Exception)
            {
                // Diretório inválido/inacessível — trata como arquivo inexistente
                // para não quebrar a leitura; o chamador decide o fallback.
                return false;
            }
        }

        private static void CriarDiretorioCasoNaoExistir(string diretorio)
        {
            if (!Directory.Exists(diretorio))
            {
                Directory.CreateDirectory(diretorio);
            }
        }
    }
}
