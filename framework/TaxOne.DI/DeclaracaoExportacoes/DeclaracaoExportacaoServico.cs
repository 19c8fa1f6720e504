using System;
using System.Linq;
using TaxOne.DI.Entidades;

namespace TaxOne.DI.DeclaracaoExportacoes
{
    public class DeclaracaoExportacaoServico
    {
        // A declaration used in an NF-e must be the issuing entity's, and each of its lines that informs
        // an export (NF-e key or export registry) must say the quantity exported.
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
