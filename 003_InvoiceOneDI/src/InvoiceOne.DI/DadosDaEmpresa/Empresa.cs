/*
 * Plain data classes with no behaviour of their own: an Empresa carries company identity, SMTP
 * mail settings, certificate and document configuration, and a list of Filial branches. Each
 * Filial carries its own time zone, certificate and list of NumeracaoLoteNfse batch-numbering
 * entries. All members are public auto-properties, so code that reads them must check for null
 * wherever a property has no initializer.
 */
using InvoiceOne.DI.ApiRest.DadosDaEmpresa;
using System.Collections.Generic;

namespace InvoiceOne.DI.DadosDaEmpresa
{
    public class Empresa
    {
        public string Id { get; set; }

        public bool ContemLogotipo { get; set; }

        public string NomeFantasia { get; set; }

        public string RazaoSocial { get; set; }

        public string CNPJBase { get; set; }

        public string CNPJ { get; set; }

        public string CSC { get; set; }

        public string Dada_Cadastro { get; set; }

        public string Chave_Ativacao { get; set; }

        public short Situacao { get; set; }

        public string NomeDaLogotipo { get; set; }

        /// <summary>
        /// Unidade has no initializer and stays null until assigned, so callers that iterate
        /// branches must check it first. Filial.NumeracoesLoteNfse, by contrast, starts as an empty
        /// list.
        /// </summary>
        public List<Filial> Unidade { get; set; }

        public bool PadraoSMTP { get; set; }

        public string ServidorSMTP { get; set; }

        public string EnderecoDeEmail { get; set; }

        public string NomeDeUsuario { get; set; }

        public string Senha { get; set; }

        public string Porta { get; set; }

        public string Protocolo { get; set; }

        public bool UsarTemplateDeEmailPadrao { get; set; }

        /// <summary>
        /// Certificado and RecebimentoDeDFe start as new instances, so reading their members on a
        /// freshly built Empresa does not throw. TemplateDeEmail and ConfiguracaoDocumentoAuxiliar
        /// start as null.
        /// </summary>
        public Certificado Certificado { get; set; } = new Certificado();

        public RecebimentoDeDFe RecebimentoDeDFe { get; set; } = new RecebimentoDeDFe();

        public List<TemplateDeEmail> TemplateDeEmail { get; set; }

        public List<ConfiguracaoDocumentoAuxiliar> ConfiguracaoDocumentoAuxiliar { get; set; }

        /// <summary>
        /// Unlike Filial.FusoHorario, this property has no initializer and is null on a new
        /// Empresa.
        /// </summary>
        public FusoHorario FusoHorario { get; set; }

        public string LogotipoEmBase64 { get; set; }

        public string LayoutDanfCustomizada { get; set; }

        public string LayoutDanfcCustomizada { get; set; }

        public string SituacaoReceitaFederal { get; set; }
    }

    public class Filial
    {
        public string Nome { get; set; }

        public string Cnpj { get; set; }

        public string Cidade { get; set; }

        public string Estado { get; set; }

        public short Status { get; set; }

        public string ChaveDeAtivacao { get; set; }

        public string NomeDaLogotipo { get; set; }

        public bool ContemLogotipo { get; set; }

        /// <summary>
        /// Holds the owning Empresa's Id as a string, and nothing here keeps it in step with the
        /// Empresa whose Unidade list contains this branch.
        /// </summary>
        public string IdEmpresa { get; set; }

        public bool HabilitarBuscaGlobalNaSefaz { get; set; }
        public bool HabilitarConsultaApenasParaCNPJBaseDiferente { get; set; }

        public bool HabilitarManifestacaoAutomaticaDeCienciaDaOperacao { get; set; }

        public bool HabilitarParaTodosOsDocumentos { get; set; }

        /// <summary>
        /// The two flags and ValorParaTodosOsDocumentosAcimaDe are independent properties, so
        /// nothing here stops both flags from being true at once.
        /// </summary>
        public bool HabilitarApenasParaDocumentosAcimaDe { get; set; }

        public decimal ValorParaTodosOsDocumentosAcimaDe { get; set; }

        public short IndicadorDeProcessamentoDaNFe { get; set; }

        public FusoHorario FusoHorario { get; set; } = new FusoHorario();

        public bool EnviarCanhotoDigitalParaSefaz { get; set; }

        public string SituacaoReceitaFederal { get; set; }

        public bool EmitenteNfse { get; set; }

        public int AmbienteNfse { get; set; }

        public string IM { get; set; }

        public int CodigoIbge { get; set; }

        public int RegistrosPorLote { get; set; }        

        public bool UsarEmissaoNfseNacional { get; set; }

        /// <summary>
        /// The branch certificate has no initializer and is null by default, unlike
        /// Empresa.Certificado.
        /// </summary>
        public Certificado Certificado { get; set; }

        public string LogotipoEmBase64 { get; set; }

        /// <summary>
        /// Starts as an empty list, so a new Filial can be enumerated without a null check, but a
        /// caller can still assign null to it.
        /// </summary>
        public List<NumeracaoLoteNfse> NumeracoesLoteNfse { get; set; } = new List<NumeracaoLoteNfse>();
    }

    public class FusoHorario
    {
        public string IdZona { get; set; }

        public bool HorarioDeVerao { get; set; }
    }

    public class NumeracaoLoteNfse
    {
        public string Nome { get; set; }

        /// <summary>
        /// PrimeiroNumero and ProximoNumero are independent ints. Nothing here keeps ProximoNumero
        /// at or above PrimeiroNumero, or limits Padrao to one entry per list.
        /// </summary>
        public int PrimeiroNumero { get; set; }
        
        public int ProximoNumero { get; set; }
        
        public bool Padrao { get; set; }
        
        public bool Desativar { get; set; }
    }
}
