namespace Nampula.DI.B1.WithholdingTaxes
{
    // how the ISS is due (indicador de exigibilidade do ISS of the NFS-e)
    public enum EnumIndExigIss
    {
        Exigivel = 1,
        NaoIncidencia = 2,
        Isencao = 3,
        Exportacao = 4,
        Imunidade = 5,
        ExigibilidadeSuspensaDecisaoJudicial = 6,
        ExigibilidadeSuspensaDecisaoProcessoAdministrativo = 7,
    }
}
