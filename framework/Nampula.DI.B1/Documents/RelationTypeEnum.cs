namespace Nampula.DI.B1.Documents
{
    // a que se refere uma linha de imposto (INV4.RelateType): 1 a linha do documento; 11 o ISS do documento
    public enum RelationTypeEnum
    {
        RatePerLine = 1,
        Iss = 11,
    }
}
