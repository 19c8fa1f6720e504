namespace Nampula.DI.B1.Helpers
{
    // The fiscal model code (mod) of a document's model (ONFM entry of the Model column).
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
