using System.Xml.Serialization;

// Tipos simples do leiaute da NFS-e nacional (tiposSimples_v1.00.xsd), nomes do xsd.exe.
namespace InvoiceOne.DI.Importers.Xmls.NFSe.Nacional
{
    public enum TSTipoAmbiente
    {
        [XmlEnum("1")]
        Item1,
        [XmlEnum("2")]
        Item2
    }

    public enum TSUF
    {
        AC, AL, AM, AP, BA, CE, DF, ES, GO, MA, MG, MS, MT, PA, PB, PE, PI, PR, RJ, RN, RO, RR, RS, SC, SE, SP, TO
    }

    // 1: não optante; 2: MEI; 3: ME/EPP.
    public enum TSOpSimpNac
    {
        [XmlEnum("1")]
        Item1,
        [XmlEnum("2")]
        Item2,
        [XmlEnum("3")]
        Item3
    }

    // 1: operação tributável; 2: imunidade; 3: exportação de serviço; 4: não incidência.
    public enum TSTribISSQN
    {
        [XmlEnum("1")]
        Item1,
        [XmlEnum("2")]
        Item2,
        [XmlEnum("3")]
        Item3,
        [XmlEnum("4")]
        Item4
    }

    // 1: não retido; 2: retido pelo tomador; 3: retido pelo intermediário.
    public enum TSTipoRetISSQN
    {
        [XmlEnum("1")]
        Item1,
        [XmlEnum("2")]
        Item2,
        [XmlEnum("3")]
        Item3,
        [XmlEnum("4")]
        Item4
    }

    // 1: PIS/COFINS retidos; 2: não retidos.
    public enum TSTipoRetPISCofins
    {
        [XmlEnum("1")]
        Item1,
        [XmlEnum("2")]
        Item2
    }

    // Motivo da rejeição pelo tomador (evento e203206).
    public enum TSCodMotivoRejeicao
    {
        [XmlEnum("1")]
        Item1,
        [XmlEnum("2")]
        Item2,
        [XmlEnum("3")]
        Item3,
        [XmlEnum("4")]
        Item4,
        [XmlEnum("5")]
        Item5,
        [XmlEnum("9")]
        Item9
    }

    [XmlType(Namespace = "http://www.sped.fazenda.gov.br/nfse", IncludeInSchema = false)]
    public enum ItemChoiceType
    {
        CNPJ,
        CPF
    }

    [XmlType(Namespace = "http://www.sped.fazenda.gov.br/nfse", IncludeInSchema = false)]
    public enum ItemChoiceType1
    {
        cLocPrestacao,
        cPaisPrestacao
    }

    [XmlType(Namespace = "http://www.sped.fazenda.gov.br/nfse", IncludeInSchema = false)]
    public enum ItemChoiceType2
    {
        pDR,
        vDR
    }

    [XmlType(IncludeInSchema = false)]
    public enum ItemChoiceType9
    {
        CNPJAutor,
        CPFAutor
    }
}
