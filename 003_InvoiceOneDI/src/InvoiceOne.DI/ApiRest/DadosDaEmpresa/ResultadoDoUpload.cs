/*
 * Records which steps of a company upload succeeded or failed as boolean flags, and turns them
 * into one readable summary. ObterMensagem checks the flags in a fixed order and appends a
 * Portuguese phrase for each flag that is set. It joins the phrases with commas through
 * ObterVirgula. The summary is prefixed with the given CNPJ, and a default phrase is used when
 * none of the flags it reads is set.
 */
using System.Text;

namespace InvoiceOne.DI.ApiRest.DadosDaEmpresa
{
  public class ResultadoDoUpload
  {
    public bool EmpresaAtualizada { get; set; }
    public bool FilialCadastrada { get; set; }
    public bool EmpresaCadastrada { get; set; }
    public bool FilialAtualizada { get; set; }
    public bool CertificadoAtualizado { get; set; }
    public bool CertificadoNaoEncontradoNoBanco { get; set; }
    public bool EmpresaNaoEncontrada { get; set; }
    public bool ArquivoDoCertificadoNaoEncontrado { get; set; }
    public bool ArquivoDaLogotipoNaoEncontradoNoBanco { get; set; }
    public bool ArquivoDaLogotipoNaoEncontrado { get; set; }
    public bool LogotipoEnviado { get; set; }
    public bool UploadDeEntidadeRealizado { get; set; }
    public bool UploadDasConfiguracoesDoEmitenteRealizado { get; set; }

    /// <summary>
    /// Phrases appear in the order of the checks below, not the order in which the steps ran. For
    /// example, with EmpresaCadastrada and FilialAtualizada set and cnpj X, the result is
    /// "Resultado do Upload da empresa X: \n Empresa Cadastrada, Filial Atualizada".
    /// </summary>
    public string ObterMensagem(string cnpj)
    {
      StringBuilder mensagens = new StringBuilder();
      var virgula = ",";

      if (UploadDeEntidadeRealizado)
        mensagens.Append(ObterVirgula(mensagens, virgula) + " Entidade importada com sucesso");

      if (EmpresaCadastrada)
        mensagens.Append(ObterVirgula(mensagens, virgula) + " Empresa Cadastrada");

      if (EmpresaAtualizada)
        mensagens.Append(ObterVirgula(mensagens, virgula) + " Empresa Atualizada");

      if (FilialCadastrada)
        mensagens.Append(ObterVirgula(mensagens, virgula) + " Filial Cadastrada");

      if (FilialAtualizada)
        mensagens.Append(ObterVirgula(mensagens, virgula) + " Filial Atualizada");

      if (CertificadoAtualizado)
        mensagens.Append(ObterVirgula(mensagens, virgula) + " Certificado Atualizado");

      if (CertificadoNaoEncontradoNoBanco)
        mensagens.Append(ObterVirgula(mensagens, virgula) + " Certificado A1 Não Encontrado no Banco");

      if (EmpresaNaoEncontrada)
        mensagens.Append(ObterVirgula(mensagens, virgula) + " Empresa Não Encontrada");

      if (ArquivoDoCertificadoNaoEncontrado)
        mensagens.Append(ObterVirgula(mensagens, virgula) + " Arquivo do Certificado Não Encontrado");

      if (ArquivoDaLogotipoNaoEncontradoNoBanco)
        mensagens.Append(ObterVirgula(mensagens, virgula) + " Arquivo da Logotipo Não Encontrado no Banco");

      if (ArquivoDaLogotipoNaoEncontrado)
        mensagens.Append(ObterVirgula(mensagens, virgula) + " Arquivo da Logotipo Não Encontrado");

      if (LogotipoEnviado)
        mensagens.Append(ObterVirgula(mensagens, virgula) + " Logotipo Enviado");

      // The builder is empty here only when no checked flag is set, so the header is never
      // returned alone.
      if (mensagens.Length == 0)
        mensagens.Append("Nenhuma operação foi realizada");

      return $"Resultado do Upload da empresa {cnpj}: \n" + mensagens.ToString();
    }
    /// <summary>
    /// Returns the separator only once the builder already has text, so the first phrase gets no
    /// leading comma.
    /// </summary>
    private static string ObterVirgula(StringBuilder mensagems, string virgula)
    {
      if (mensagems.Length != 0) { return virgula; } else { return string.Empty; }

    }
  }
}
