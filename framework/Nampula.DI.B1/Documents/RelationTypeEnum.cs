namespace Nampula.DI.B1.Documents
{
    // what a tax amount row (INV4.RelateType) relates to: 1 the document line; 11 the ISS of the document
    public enum RelationTypeEnum
    {
        RatePerLine = 1,
        Iss = 11,
    }
}
