/*
 * Certificate model (A1 or A3) and usage mode, both numbered from 1.
 */
namespace TaxOne.DI.Base
{
    public enum ModeloCertificadoEnum
    {
        CertificadoA1 = 1,
        CertificadoA3 = 2
    }

    public enum ModoDeUsoDoCertificadoEnum
    {
        Online = 1,
        Offline = 2
    }
}
