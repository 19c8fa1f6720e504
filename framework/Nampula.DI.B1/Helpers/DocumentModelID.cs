namespace Nampula.DI.B1.Helpers
{
    // O código do modelo fiscal (mod) do modelo de um documento (entrada do ONFM da coluna Model).
    public static class DocumentModelID
    {
        public static string GetName(eDocumentModelID pModel)
        {
            switch (pModel)
            {
                case eDocumentModelID.mod_NotaFiscalEletronica:
                    return "55";
                default:
                    return ((int)pModel).ToString();
            }
        }
    }
}
