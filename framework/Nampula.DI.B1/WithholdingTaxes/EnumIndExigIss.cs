namespace Nampula.DI.B1.WithholdingTaxes
{
    // como o ISS é exigível (indicador de exigibilidade do ISS da NFS-e)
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
