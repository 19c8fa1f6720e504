using System;
using System.Linq;
using TaxOne.DI.Entidades;

namespace TaxOne.DI.DeclaracaoExportacoes
{
    public class DeclaracaoExportacaoServico
    {
        // Uma declaração usada numa NF-e deve ser da entidade emissora, e cada uma das suas linhas que informa
        // uma exportação (chave de NF-e ou registro de exportação) deve dizer a quantidade exportada.
        public void ValidarCampos(DeclaracaoExportacao pDeclaracao, Entidade pEntidade)
        {
            if (pDeclaracao == null || pDeclaracao.Id == 0)
                return;

            if (pEntidade != null && pDeclaracao.EntidadeId != pEntidade.ID)
                throw new Exception($"A declaração de exportação [{pDeclaracao.Id}] não pertence à entidade [{pEntidade.ID}].");

            var semQuantidade = pDeclaracao.Itens.FirstOrDefault(c =>
                (!string.IsNullOrEmpty(c.chNFe) || !string.IsNullOrEmpty(c.nRE)) && c.qExport <= 0);
            if (semQuantidade != null)
                throw new Exception($"Informe a quantidade exportada do item [{semQuantidade.ItemCode}] linha [{semQuantidade.LineNum}] na declaração de exportação.");
        }
    }
}
