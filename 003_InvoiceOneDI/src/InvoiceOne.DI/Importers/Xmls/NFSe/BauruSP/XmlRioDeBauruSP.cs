/*
 * Wraps one Bauru-SP NFS-e, given as XML text or as a tcCompNfse object, and exposes its fields
 * through the IXmlNfse properties. When built from text, Deserializer strips namespaces, finds the
 * CompNfse element, normalizes it when it comes inside a GerarNfseResponse, records the document
 * shape in tipoDoXml and fills _nfse. Most value, tomador and prestador getters switch on
 * tipoDoXml, because the same data sits either directly under InfNfse or under
 * DeclaracaoPrestacaoServico.InfDeclaracaoPrestacaoServico. Every getter reads _nfse, so
 * Deserializer or the tcCompNfse constructor has to run before any property is read.
 */
using InvoiceOne.DI.Extentions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using TaxOne.Sefaz;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;
using XsdBauru;
using static TaxOne.Tipos.ConvertExtentions;
using static TaxOne.Tipos.DateTimeExtentions;
using static TaxOne.Tipos.StringExtentions;
using XmlSerializacao = TaxOne.Sefaz.SerializacaoDeXml;

namespace InvoiceOne.DI.Importers.Xmls.NFSe.BauruSP
{
    public class XmlRioDeBauruSP : IXmlNfse
    {
        #region [############################# LOG ##################################]

        /// <summary>
        /// One static logger shared by every instance; Deserializer and IsValidXml write through
        /// it.
        /// </summary>
        public static readonly ILog Log = LogFactory.GetLog("XmlRioDeBauruSP");

        #endregion

        /// <summary>
        /// Null until the tcCompNfse constructor runs or Deserializer finds a CompNfse element;
        /// most getters dereference it directly and throw NullReferenceException while it is null.
        /// </summary>
        private tcCompNfse _nfse;

        /// <summary>
        /// Leaves _nfse and XmlString unset; the caller sets XmlString and then calls Deserializer
        /// before reading properties.
        /// </summary>
        public XmlRioDeBauruSP() { }
        /// <summary>
        /// Keeps the object and also serializes it into XmlString, so IsValidXml and ObterXml work
        /// on it; tipoDoXml is not set here and stays at its default member.
        /// </summary>
        public XmlRioDeBauruSP(tcCompNfse tcCompNfse)
        {
            _nfse = tcCompNfse;
            XmlString = XmlSerializacao.ClasseParaXmlString(tcCompNfse);
        }

        /// <summary>
        /// The document shapes that decide where the getters look: inside a consult response with
        /// data directly under InfNfse, inside a consult response with a DeclaracaoPrestacaoServico
        /// block, or inside a GerarNfseResposta with a DeclaracaoPrestacaoServico block.
        /// </summary>
        private enum TipoXmlPorTag
        {
            temTagConsultarNfseRespostaEhNaoDeclaracaoServico,
            temTagDeclarcaoServicoEhConsulta,
            temTagGerarNfseRespostaEhDeclaracaoServico
        }

        /// <summary>
        /// Set only by ObterTipoDeXml; until then it holds default(TipoXmlPorTag), which is the
        /// first enum member, so the getters read the paths directly under InfNfse.
        /// </summary>
        private TipoXmlPorTag tipoDoXml { get; set; }


        public XmlTypeEnum XmlType => XmlTypeEnum.NfSe;

        public string RootTag => "CompNfse";
        public string XmlString { get; set; }
        /// <summary>
        /// Properties with an empty setter ignore assignment; their value always comes from _nfse
        /// or from a constant such as string.Empty or decimal.Zero.
        /// </summary>
        public string SubStr { get => string.Empty; set { } }

        /// <summary>
        /// Uses the verification code from InfNfse as the key of the note.
        /// </summary>
        public string ChaveNfse { get => _nfse.Nfse.InfNfse.CodigoVerificacao; set { } }

        /// <summary>
        /// Reads the prestador document number: the Cnpj field for the direct layout and the
        /// default branch, the CpfCnpj choice Item for both declaration layouts.
        /// </summary>
        public string CpfCnpjPrestador
        {
            get
            {
                switch (tipoDoXml)
                {
                    case TipoXmlPorTag.temTagConsultarNfseRespostaEhNaoDeclaracaoServico:
                        return _nfse.Nfse.InfNfse?.PrestadorServico?.IdentificacaoPrestador?.Cnpj;
                    case TipoXmlPorTag.temTagDeclarcaoServicoEhConsulta:
                        return _nfse.Nfse.InfNfse?.PrestadorServico?.IdentificacaoPrestador.CpfCnpj.Item;
                    case TipoXmlPorTag.temTagGerarNfseRespostaEhDeclaracaoServico:
                        return _nfse.Nfse.InfNfse?.PrestadorServico?.IdentificacaoPrestador.CpfCnpj.Item;
                    default:
                        return _nfse.Nfse.InfNfse?.PrestadorServico?.IdentificacaoPrestador?.Cnpj;
                }               
            }
            set { }
        }

        public string IePrestador { get => string.Empty; set { } }

        public string CidadePrestador { get => string.Empty; set { } }

        /// <summary>
        /// NumeroNfse and NumeroOriginal both return InfNfse.Numero, so the two always match.
        /// </summary>
        public string NumeroNfse { get => _nfse.Nfse.InfNfse.Numero; set { } }

        public string NumeroOriginal { get => _nfse.Nfse.InfNfse.Numero; set { } }

        /// <summary>
        /// Fully null-conditional, so it returns an empty string when no IdentificacaoRps or Serie
        /// is present.
        /// </summary>
        public string SerieNfse { get => _nfse?.Nfse?.InfNfse?.IdentificacaoRps?.Serie ?? string.Empty; set { } }

        public DateTime DataNfse { get => _nfse.Nfse.InfNfse.DataEmissao; set { } }

        public string HoraNfse { get => string.Empty; set { } }

        /// <summary>
        /// Sums nothing; it returns ValorServicos from whichever Valores block the tipoDoXml layout
        /// points to, and the default branch repeats the first case.
        /// </summary>
        public decimal ValorTotal
        {
            get
            {
                switch (tipoDoXml)
                {
                    case TipoXmlPorTag.temTagConsultarNfseRespostaEhNaoDeclaracaoServico:
                        return _nfse.Nfse.InfNfse.Servico.Valores.ValorServicos;
                    case TipoXmlPorTag.temTagDeclarcaoServicoEhConsulta:
                        return _nfse.Nfse.InfNfse.DeclaracaoPrestacaoServico.InfDeclaracaoPrestacaoServico.Servico.Valores.ValorServicos;
                    case TipoXmlPorTag.temTagGerarNfseRespostaEhDeclaracaoServico:
                        return _nfse.Nfse.InfNfse.DeclaracaoPrestacaoServico.InfDeclaracaoPrestacaoServico.Servico.Valores.ValorServicos;
                    default:
                        return _nfse.Nfse.InfNfse.Servico.Valores.ValorServicos;
                }
            }
            set { }
        }

        public decimal ValorDesconto { get => decimal.Zero; set { } }

        /// <summary>
        /// Same switch as ValorTotal, so each tax getter reads from the same Valores block as the
        /// total for a given layout.
        /// </summary>
        public decimal ValorIr
        {
            get
            {
                switch (tipoDoXml)
                {
                    case TipoXmlPorTag.temTagConsultarNfseRespostaEhNaoDeclaracaoServico:
                        return _nfse.Nfse.InfNfse.Servico.Valores.ValorIr;
                    case TipoXmlPorTag.temTagDeclarcaoServicoEhConsulta:
                        return _nfse.Nfse.InfNfse.DeclaracaoPrestacaoServico.InfDeclaracaoPrestacaoServico.Servico.Valores.ValorIr;
                    case TipoXmlPorTag.temTagGerarNfseRespostaEhDeclaracaoServico:
                        return _nfse.Nfse.InfNfse.DeclaracaoPrestacaoServico.InfDeclaracaoPrestacaoServico.Servico.Valores.ValorIr;
                    default:
                        return _nfse.Nfse.InfNfse.Servico.Valores.ValorIr;
                }
            }
            set { }
        }

        public decimal ValorInss
        {
            get
            {
                switch (tipoDoXml)
                {
                    case TipoXmlPorTag.temTagConsultarNfseRespostaEhNaoDeclaracaoServico:
                        return _nfse.Nfse.InfNfse.Servico.Valores.ValorInss;
                    case TipoXmlPorTag.temTagDeclarcaoServicoEhConsulta:
                        return _nfse.Nfse.InfNfse.DeclaracaoPrestacaoServico.InfDeclaracaoPrestacaoServico.Servico.Valores.ValorInss;
                    case TipoXmlPorTag.temTagGerarNfseRespostaEhDeclaracaoServico:
                        return _nfse.Nfse.InfNfse.DeclaracaoPrestacaoServico.InfDeclaracaoPrestacaoServico.Servico.Valores.ValorInss;
                    default:
                        return _nfse.Nfse.InfNfse.Servico.Valores.ValorInss;
                }
            }
            set { }
        }

        public decimal ValorCsll
        {
            get
            {
                switch (tipoDoXml)
                {
                    case TipoXmlPorTag.temTagConsultarNfseRespostaEhNaoDeclaracaoServico:
                        return _nfse.Nfse.InfNfse.Servico.Valores.ValorCsll;
                    case TipoXmlPorTag.temTagDeclarcaoServicoEhConsulta:
                        return _nfse.Nfse.InfNfse.DeclaracaoPrestacaoServico.InfDeclaracaoPrestacaoServico.Servico.Valores.ValorCsll;
                    case TipoXmlPorTag.temTagGerarNfseRespostaEhDeclaracaoServico:
                        return _nfse.Nfse.InfNfse.DeclaracaoPrestacaoServico.InfDeclaracaoPrestacaoServico.Servico.Valores.ValorCsll;
                    default:
                        return _nfse.Nfse.InfNfse.Servico.Valores.ValorCsll;
                }
            }
            set { }
        }

        public decimal ValorContribuicaoSocial { get => decimal.Zero; set { } }

        /// <summary>
        /// Returns ValorServicos by the same paths as ValorTotal, so ValorRps and ValorTotal are
        /// always equal.
        /// </summary>
        public decimal ValorRps
        {
            get
            {
                switch (tipoDoXml)
                {
                    case TipoXmlPorTag.temTagConsultarNfseRespostaEhNaoDeclaracaoServico:
                        return _nfse.Nfse.InfNfse.Servico.Valores.ValorServicos;
                    case TipoXmlPorTag.temTagDeclarcaoServicoEhConsulta:
                        return _nfse.Nfse.InfNfse.DeclaracaoPrestacaoServico.InfDeclaracaoPrestacaoServico.Servico.Valores.ValorServicos;
                    case TipoXmlPorTag.temTagGerarNfseRespostaEhDeclaracaoServico:
                        return _nfse.Nfse.InfNfse.DeclaracaoPrestacaoServico.InfDeclaracaoPrestacaoServico.Servico.Valores.ValorServicos;
                    default:
                        return _nfse.Nfse.InfNfse.Servico.Valores.ValorServicos;
                }
            }
            set { }
        }

        public decimal ValorPis
        {
            get
            {
                switch (tipoDoXml)
                {
                    case TipoXmlPorTag.temTagConsultarNfseRespostaEhNaoDeclaracaoServico:
                        return _nfse.Nfse.InfNfse.Servico.Valores.ValorPis;
                    case TipoXmlPorTag.temTagDeclarcaoServicoEhConsulta:
                        return _nfse.Nfse.InfNfse.DeclaracaoPrestacaoServico.InfDeclaracaoPrestacaoServico.Servico.Valores.ValorPis;
                    case TipoXmlPorTag.temTagGerarNfseRespostaEhDeclaracaoServico:
                        return _nfse.Nfse.InfNfse.DeclaracaoPrestacaoServico.InfDeclaracaoPrestacaoServico.Servico.Valores.ValorPis;
                    default:
                        return _nfse.Nfse.InfNfse.Servico.Valores.ValorPis;
                }
            }
            set { }
        }

        public decimal ValorCofins
        {
            get
            {
                switch (tipoDoXml)
                {
                    case TipoXmlPorTag.temTagConsultarNfseRespostaEhNaoDeclaracaoServico:
                        return _nfse.Nfse.InfNfse.Servico.Valores.ValorCofins;
                    case TipoXmlPorTag.temTagDeclarcaoServicoEhConsulta:
                        return _nfse.Nfse.InfNfse.DeclaracaoPrestacaoServico.InfDeclaracaoPrestacaoServico.Servico.Valores.ValorCofins;
                    case TipoXmlPorTag.temTagGerarNfseRespostaEhDeclaracaoServico:
                        return _nfse.Nfse.InfNfse.DeclaracaoPrestacaoServico.InfDeclaracaoPrestacaoServico.Servico.Valores.ValorCofins;
                    default:
                        return _nfse.Nfse.InfNfse.Servico.Valores.ValorCofins;
                }
            }
            set { }
        }

        public string Observacao { get => string.Empty; set { } }

        public string LocalPrestacao { get => string.Empty; set { } }

        /// <summary>
        /// Delegates to ObterTipoIdentificadorTomador, which derives the person type from the
        /// length of the tomador document.
        /// </summary>
        public string TipoIdentificacaoTomador
        {
            get
            {
                return ObterTipoIdentificadorTomador();
            }
            set { }
        }

        /// <summary>
        /// Returns "J" when the tomador CpfCnpj Item has exactly 14 characters and "F" otherwise. A
        /// 14-digit number gives "J" and an 11-digit one gives "F". A missing link handled by ?.
        /// makes the comparison null == 14, which is false, so it also gives "F".
        /// </summary>
        private string ObterTipoIdentificadorTomador()
        {
            switch (tipoDoXml)
            {
                case TipoXmlPorTag.temTagConsultarNfseRespostaEhNaoDeclaracaoServico:
                    // The ?. stops at InfNfse, so a null InfNfse gives "F", but a null
                    // TomadorServico or IdentificacaoTomador throws here.
                    if (_nfse.Nfse?.InfNfse?.TomadorServico.IdentificacaoTomador.CpfCnpj?.Item.Length == 14)
                        return "J";

                    return "F";

                case TipoXmlPorTag.temTagDeclarcaoServicoEhConsulta:
                    if (_nfse.Nfse?.InfNfse?.DeclaracaoPrestacaoServico?.InfDeclaracaoPrestacaoServico?.Tomador?.IdentificacaoTomador?.CpfCnpj?.Item.Length == 14)
                        return "J";

                    return "F";

                case TipoXmlPorTag.temTagGerarNfseRespostaEhDeclaracaoServico:
                    // The Gerar layout reads the tomador from InfNfse.Tomador rather than from
                    // TomadorServico or the declaration block.
                    if (_nfse.Nfse?.InfNfse?.Tomador?.IdentificacaoTomador?.CpfCnpj?.Item.Length == 14)
                        return "J";

                    return "F";

                default:
                    if (_nfse.Nfse?.InfNfse?.TomadorServico.IdentificacaoTomador.CpfCnpj?.Item.Length == 14)
                        return "J";

                    return "F";
            }            
        }

        /// <summary>
        /// The direct layout falls back to "" when Item is null; the declaration layout returns
        /// null when any link is missing; the Gerar and default branches throw on a missing
        /// intermediate node.
        /// </summary>
        public string CpfCnpjTomador
        {
            get
            {
                switch (tipoDoXml)
                {
                    case TipoXmlPorTag.temTagConsultarNfseRespostaEhNaoDeclaracaoServico:
                        return _nfse.Nfse.InfNfse.TomadorServico.IdentificacaoTomador.CpfCnpj.Item ?? "";
                    case TipoXmlPorTag.temTagDeclarcaoServicoEhConsulta:
                        return _nfse?.Nfse?.InfNfse?.DeclaracaoPrestacaoServico?.InfDeclaracaoPrestacaoServico?.Tomador?.IdentificacaoTomador?.CpfCnpj.Item;
                    case TipoXmlPorTag.temTagGerarNfseRespostaEhDeclaracaoServico:
                        return _nfse.Nfse.InfNfse.Tomador.IdentificacaoTomador.CpfCnpj.Item;
                    default:
                        return _nfse.Nfse.InfNfse.TomadorServico.IdentificacaoTomador.CpfCnpj.Item;
                }
            }
            set { }
        }

        public string IeTomador { get => string.Empty; set { } }

        public string RazaoSocialTomador
        {
            get
            {
                switch (tipoDoXml)
                {
                    case TipoXmlPorTag.temTagConsultarNfseRespostaEhNaoDeclaracaoServico:
                        return _nfse.Nfse.InfNfse.TomadorServico.RazaoSocial ?? "";
                    case TipoXmlPorTag.temTagDeclarcaoServicoEhConsulta:
                        return _nfse.Nfse.InfNfse.DeclaracaoPrestacaoServico.InfDeclaracaoPrestacaoServico.Tomador.RazaoSocial;
                    case TipoXmlPorTag.temTagGerarNfseRespostaEhDeclaracaoServico:
                        return _nfse.Nfse.InfNfse.Tomador.RazaoSocial;
                    default:
                        return _nfse.Nfse.InfNfse.TomadorServico.RazaoSocial;
                }
            }
            set { }
        }

        /// <summary>
        /// Every branch returns the tomador's RazaoSocial, so this matches RazaoSocialTomador
        /// except that it has no "" fallback in the first case.
        /// </summary>
        public string NomeFantasiaTomador
        {
            get
            {
                switch (tipoDoXml)
                {
                    case TipoXmlPorTag.temTagConsultarNfseRespostaEhNaoDeclaracaoServico:
                        return _nfse.Nfse.InfNfse.TomadorServico.RazaoSocial;
                    case TipoXmlPorTag.temTagDeclarcaoServicoEhConsulta:
                        return _nfse.Nfse.InfNfse.DeclaracaoPrestacaoServico.InfDeclaracaoPrestacaoServico.Tomador.RazaoSocial;
                    case TipoXmlPorTag.temTagGerarNfseRespostaEhDeclaracaoServico:
                        return _nfse.Nfse.InfNfse.Tomador.RazaoSocial;
                    default:
                        return _nfse.Nfse.InfNfse.TomadorServico.RazaoSocial;
                }
            }
            set { }
        }

        /// <summary>
        /// Only the declaration-consult branch is fully null-conditional and can return null; the
        /// other branches return "" for a null street but throw on a missing Endereco.
        /// </summary>
        public string LogradouroTomador
        {
            get
            {
                switch (tipoDoXml)
                {
                    case TipoXmlPorTag.temTagConsultarNfseRespostaEhNaoDeclaracaoServico:
                        return _nfse.Nfse.InfNfse.TomadorServico.Endereco.Endereco ?? "";
                    case TipoXmlPorTag.temTagDeclarcaoServicoEhConsulta:
                        return _nfse?.Nfse?.InfNfse?.DeclaracaoPrestacaoServico?.InfDeclaracaoPrestacaoServico?.Tomador?.Endereco?.Endereco;                       
                    case TipoXmlPorTag.temTagGerarNfseRespostaEhDeclaracaoServico:
                        return _nfse.Nfse.InfNfse.Tomador.Endereco.Endereco ?? "";
                    default:
                        return _nfse.Nfse.InfNfse.TomadorServico.Endereco.Endereco ?? "";
                }
            }
            set { }
        }

        /// <summary>
        /// Every branch but the default uses ?. throughout and returns null when the contact or
        /// email is absent; the default branch throws when any node is missing.
        /// </summary>
        public string EmailTomador
        {
            get
            {
                switch (tipoDoXml)
                {
                    case TipoXmlPorTag.temTagConsultarNfseRespostaEhNaoDeclaracaoServico:
                        return _nfse?.Nfse?.InfNfse?.TomadorServico?.Contato?.Email;
                    case TipoXmlPorTag.temTagDeclarcaoServicoEhConsulta:
                        return _nfse?.Nfse?.InfNfse?.DeclaracaoPrestacaoServico?.InfDeclaracaoPrestacaoServico?.Tomador?.Contato?.Email;
                    case TipoXmlPorTag.temTagGerarNfseRespostaEhDeclaracaoServico:
                        return _nfse?.Nfse?.InfNfse?.Tomador?.Contato?.Email;
                    default:
                        return _nfse.Nfse.InfNfse.TomadorServico.Contato.Email;
                }
            }
            set { }
        }

        public string ComplementoTomador
        {
            get
            {
                switch (tipoDoXml)
                {
                    case TipoXmlPorTag.temTagConsultarNfseRespostaEhNaoDeclaracaoServico:
                        return _nfse.Nfse.InfNfse.TomadorServico.Endereco.Complemento;
                    case TipoXmlPorTag.temTagDeclarcaoServicoEhConsulta:
                        return _nfse?.Nfse?.InfNfse?.DeclaracaoPrestacaoServico?.InfDeclaracaoPrestacaoServico?.Tomador?.Endereco?.Complemento;
                    case TipoXmlPorTag.temTagGerarNfseRespostaEhDeclaracaoServico:
                        return _nfse.Nfse.InfNfse.Tomador.Endereco.Complemento;
                    default:
                        return _nfse.Nfse.InfNfse.TomadorServico.Endereco.Complemento;
                }
            }
            set { }
        }

        public string PontoReferenciaTomador { get => string.Empty; set { } }

        /// <summary>
        /// The first, Gerar and default branches return "" when any node from InfNfse down is
        /// missing; the declaration branch returns null.
        /// </summary>
        public string BairroTomador
        {
            get
            {
                switch (tipoDoXml)
                {
                    case TipoXmlPorTag.temTagConsultarNfseRespostaEhNaoDeclaracaoServico:
                        return _nfse.Nfse.InfNfse?.TomadorServico?.Endereco?.Bairro ?? "";
                    case TipoXmlPorTag.temTagDeclarcaoServicoEhConsulta:
                        return _nfse?.Nfse?.InfNfse?.DeclaracaoPrestacaoServico?.InfDeclaracaoPrestacaoServico?.Tomador?.Endereco?.Bairro;
                    case TipoXmlPorTag.temTagGerarNfseRespostaEhDeclaracaoServico:
                        return _nfse.Nfse.InfNfse?.Tomador?.Endereco?.Bairro ?? "";
                    default:
                        return _nfse.Nfse.InfNfse?.TomadorServico?.Endereco?.Bairro ?? "";
                }
            }
            set { }
        }

        public string CidadeTomador { get => string.Empty; set { } }

        /// <summary>
        /// Like BairroTomador: "" on a missing node in every branch except the declaration consult,
        /// which returns null.
        /// </summary>
        public string CepTomador
        {
            get
            {
                switch (tipoDoXml)
                {
                    case TipoXmlPorTag.temTagConsultarNfseRespostaEhNaoDeclaracaoServico:
                        return _nfse.Nfse?.InfNfse?.TomadorServico?.Endereco?.Cep ?? "";
                    case TipoXmlPorTag.temTagDeclarcaoServicoEhConsulta:
                        return _nfse?.Nfse?.InfNfse?.DeclaracaoPrestacaoServico?.InfDeclaracaoPrestacaoServico?.Tomador?.Endereco?.Cep;
                    case TipoXmlPorTag.temTagGerarNfseRespostaEhDeclaracaoServico:
                        return _nfse.Nfse?.InfNfse?.Tomador?.Endereco?.Cep ?? "";
                    default:
                        return _nfse.Nfse?.InfNfse?.TomadorServico?.Endereco?.Cep ?? "";
                }
            }
            set { }
        }

        public string DddComercialTomador { get => string.Empty; set { } }

        public string TelefoneComercialTomador { get => string.Empty; set { } }

        public string DddResidencialTomador { get => string.Empty; set { } }

        public string TelefoneResidencialTomador { get => string.Empty; set { } }

        public string DddFaxTomador { get => string.Empty; set { } }

        public string FaxTomador { get => string.Empty; set { } }

        /// <summary>
        /// Only the declaration-consult branch reads the declaration's Prestador; the other three
        /// read InfNfse.PrestadorServico.IdentificacaoPrestador and throw if a node on that path is
        /// null.
        /// </summary>
        public string InscricaoMunicipalPrestador
        {
            get
            {
                switch (tipoDoXml)
                {
                    case TipoXmlPorTag.temTagConsultarNfseRespostaEhNaoDeclaracaoServico:
                        return _nfse.Nfse.InfNfse.PrestadorServico.IdentificacaoPrestador.InscricaoMunicipal;
                    case TipoXmlPorTag.temTagDeclarcaoServicoEhConsulta:
                        return _nfse?.Nfse?.InfNfse?.DeclaracaoPrestacaoServico?.InfDeclaracaoPrestacaoServico?.Prestador?.InscricaoMunicipal;                       
                    case TipoXmlPorTag.temTagGerarNfseRespostaEhDeclaracaoServico:
                        return _nfse.Nfse.InfNfse.PrestadorServico.IdentificacaoPrestador.InscricaoMunicipal;
                    default:
                        return _nfse.Nfse.InfNfse.PrestadorServico.IdentificacaoPrestador.InscricaoMunicipal;
                }
            }
            set { }
        }

        /// <summary>
        /// The prestador getters from here on ignore tipoDoXml and always read
        /// InfNfse.PrestadorServico, returning null when a link is missing.
        /// </summary>
        public string RazaoSocialPrestador
        {
            get
            {
                return _nfse.Nfse?.InfNfse?.PrestadorServico?.RazaoSocial;                
            }
            set { }
        }

        public string NomeFantasiaPrestador
        {
            get
            {
                return _nfse.Nfse?.InfNfse?.PrestadorServico?.NomeFantasia;
            }
            set { }
        }

        public string TelefonePrestador
        {
            get
            {
                return _nfse.Nfse?.InfNfse?.PrestadorServico?.Contato?.Telefone;
            }
            set { }
        }

        public string PaisPrestador
        {
            get
            {
                return string.Empty;
            }
            set { }
        }

        public string UfPrestador
        {
            get
            {
                return _nfse.Nfse?.InfNfse?.PrestadorServico?.Endereco?.Uf;
            }
            set { }
        }

        /// <summary>
        /// CodigoMunicipio goes through the To&lt;string&gt; conversion extension, so the result is
        /// a string even when the field is not one.
        /// </summary>
        public string CodigoIbgePrestador
        {
            get
            {               
                return _nfse.Nfse?.InfNfse?.PrestadorServico?.Endereco?.CodigoMunicipio.To<string>();
            }
            set { }
        }        

        public string BairroPrestador
        {
            get
            {
                return _nfse.Nfse?.InfNfse?.PrestadorServico?.Endereco?.Bairro;
            }
            set { }
        }

        public string CepPrestador
        {
            get
            {
                return _nfse.Nfse?.InfNfse?.PrestadorServico?.Endereco?.Cep.To<string>();
            }
            set { }
        }

        public string ComplementoPrestador
        {
            get
            {
                return _nfse.Nfse?.InfNfse?.PrestadorServico?.Endereco?.Complemento;
            }
            set { }
        }

        public decimal ValorReembolsado { get; set; }

        /// <summary>
        /// Each read builds a new one-element array holding one XmlItem made from the whole _nfse,
        /// so all item data comes from that object.
        /// </summary>
        public IXmlItem[] Items
        {
            get
            {
                return new List<XmlItem>
                {
                    new XmlItem(_nfse)
                }.ToArray<IXmlItem>();
            }
            set { }
        }

        /// <summary>
        /// Explicit implementation that returns the same DataEmissao as the public DataNfse.
        /// </summary>
        DateTime IXmlNfse.DataNfse { get => _nfse.Nfse.InfNfse.DataEmissao; set { } }
        public string SimplesNacionalPrestador { get; set; }
        public string SimplesNacionalTomador { get; set; }

        public string LougradoroNumeroTomador { get => string.Empty; set { } }
        public string UfTomador { get => string.Empty; set { } }

        /// <summary>
        /// Must run after XmlString is set. The order matters: TratarTags edits xDoc before the
        /// CompNfse markup is copied out, and ObterTipoDeXml must set tipoDoXml before any getter
        /// reads _nfse.
        /// </summary>
        public void Deserializer()
        {
            XmlDocument xDoc = new XmlDocument();

            Log.DebugFormat("[INICIO] DESERIALIZANDO {0}", this);

            // Namespaces are removed first so the plain tag names passed to GetElementsByTagName
            // match.
            string xmlString = XmlString.RemoverNameSpaces();
            xDoc.LoadXml(xmlString);

            // With no CompNfse element, nothing is parsed, _nfse keeps its earlier value (null on
            // a new instance), and the getters that dereference it throw.
            if (xDoc.GetElementsByTagName("CompNfse").Count > 0)
            {
                // Only documents wrapped in GerarNfseResposta get their dates reformatted and
                // their empty elements filled with "0".
                if (xDoc.GetElementsByTagName("GerarNfseResposta").Count > 0)
                    TratarTags(xDoc);

                // Takes the inner markup of the first CompNfse only, drops the declarations of the
                // nfse.xsd namespace URI and rewraps the markup in a CompNfse root that declares
                // the ABRASF URI written here.
                string tComp = xDoc.GetElementsByTagName("CompNfse")[0].InnerXml.Replace("xmlns=\"http://www.abrasf.org.br/nfse.xsd\"", "");
                tComp = "<CompNfse xmlns=\"http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd\">" + tComp +
                           "</CompNfse>";

                // Removes Nfse's own declaration of that same URI; it still inherits the root's
                // default namespace.
                tComp = tComp.Replace("<Nfse xmlns=\"http://www.abrasf.org.br/ABRASF/arquivos/nfse.xsd\">", "<Nfse>");

                // Inspects the full document rather than tComp, because wrapper tags such as
                // GerarNfseResposta lie outside CompNfse.
                ObterTipoDeXml(xDoc);

                // Turns the rebuilt CompNfse string into the tcCompNfse object that every getter
                // reads.
                _nfse = tComp.GetObject<tcCompNfse>();
            }

            Log.DebugFormat("[FIM] DESERIALIZANDO {0}", this);
        }

        /// <summary>
        /// Expects at least one DataEmissao and one Competencia element: on an empty list, [0] is
        /// null and reading InnerText throws. Only the first occurrence of each is checked.
        /// </summary>
        private void TratarTags(XmlDocument xDoc)
        {
            // Values of 10 characters or fewer, such as a date with no time part, are converted to
            // DateTime and rewritten through ParseToW3DateFomart; longer values that already carry
            // a time part are left alone.
            if (xDoc.GetElementsByTagName("DataEmissao")[0].InnerText.Length <= 10)
            {
                string dataEmissao = xDoc.GetElementsByTagName("DataEmissao")[0].InnerText;
                string dataRetorno = dataEmissao.To<DateTime>().ParseToW3DateFomart();
                // Rewrites every element whose text is exactly the old value; assigning InnerXml
                // reparses the document, so the Competencia lookup below sees the new tree.
                xDoc.InnerXml = xDoc.InnerXml.Replace("<DataEmissao>" + dataEmissao + "</DataEmissao>", "<DataEmissao>" + dataRetorno + "</DataEmissao>");
            }

            if (xDoc.GetElementsByTagName("Competencia")[0].InnerText.Length <= 10)
            {
                string competencia = xDoc.GetElementsByTagName("Competencia")[0].InnerText;
                string dataRetorno = competencia.To<DateTime>().ParseToW3DateFomart();
                xDoc.InnerXml = xDoc.InnerXml.Replace("<Competencia>" + competencia + "</Competencia>", "<Competencia>" + dataRetorno + "</Competencia>");
            }

            // Runs after the date fixes so the filled zeros are not affected by those string
            // replacements.
            AddZeroToEmptyElements(xDoc.DocumentElement);
        }

        /// <summary>
        /// Walks the tree depth-first from the given node and writes "0" into each element that has
        /// no child nodes, so &lt;X/&gt; becomes &lt;X&gt;0&lt;/X&gt;. Elements that already have
        /// text, or child elements, keep their content.
        /// </summary>
        private static void AddZeroToEmptyElements(XmlNode node)
        {
            if (node.NodeType == XmlNodeType.Element)
            {
                XmlElement element = (XmlElement)node;
                if (!element.HasChildNodes && string.IsNullOrWhiteSpace(element.InnerText))
                {
                    element.InnerText = "0";
                }
            }
            // After an element is filled, its new text node is visited too; it is not an element
            // and has no children, so the recursion ends there.
            foreach (XmlNode child in node.ChildNodes)
            {
                AddZeroToEmptyElements(child);
            }
        }

        /// <summary>
        /// Checks the flags in a fixed order and keeps the first that holds. When none holds,
        /// tipoDoXml keeps its earlier value, which on a new instance is the first enum member.
        /// </summary>
        private void ObterTipoDeXml(XmlDocument xDoc)
        {
            bool hasTagConsultarNfseRespostaEhNaoDeclaracaoServico = xDoc.GetElementsByTagName("DeclaracaoPrestacaoServico").Count < 0 && xDoc.GetElementsByTagName("ConsultarNfseRpsResposta").Count > 0;
            // Requires both a DeclaracaoPrestacaoServico and a ConsultarNfseRpsResposta element
            // anywhere in the document.
            bool hasTagDeclarcaoServicoEhConsulta = xDoc.GetElementsByTagName("DeclaracaoPrestacaoServico").Count > 0 && xDoc.GetElementsByTagName("ConsultarNfseRpsResposta").Count > 0;
            // A GerarNfseResposta that also has DeclaracaoPrestacaoServico matches only if the two
            // consult checks above did not match first.
            bool hasTagGerarNfseRespostaEhDeclaracaoServico = xDoc.GetElementsByTagName("GerarNfseResposta").Count > 0 && xDoc.GetElementsByTagName("DeclaracaoPrestacaoServico").Count > 0;

            if (hasTagConsultarNfseRespostaEhNaoDeclaracaoServico)
            {
                tipoDoXml = TipoXmlPorTag.temTagConsultarNfseRespostaEhNaoDeclaracaoServico;
                return;
            }

            if (hasTagDeclarcaoServicoEhConsulta)
            {
                tipoDoXml = TipoXmlPorTag.temTagDeclarcaoServicoEhConsulta;
                return;
            }

            if (hasTagGerarNfseRespostaEhDeclaracaoServico)
            {
                tipoDoXml = TipoXmlPorTag.temTagGerarNfseRespostaEhDeclaracaoServico;
                return;
            }
        }

        /// <summary>
        /// Parses a copy of XmlString, with namespaces removed, without touching _nfse or
        /// tipoDoXml. It accepts a document that has either a CompNfse or a tcCompNfse element.
        /// </summary>
        public bool IsValidXml()
        {
            XmlDocument xDoc = new XmlDocument();
            try
            {
                Log.DebugFormat("Lendo XML Document : {0}", this);

                string xmlString = XmlString.RemoverNameSpaces();
                xDoc.LoadXml(xmlString);

                return xDoc.GetElementsByTagName("CompNfse").Count > 0
                   || xDoc.GetElementsByTagName("tcCompNfse").Count > 0;
            }
            catch (Exception ex)
            {
                // Any exception while preparing or parsing the text is logged and turned into
                // false rather than passed on to the caller.
                Log.InfoFormat("{0} não é um arquivo Xml", XmlString);
                Log.Fatal("Erro: " + ex.Message, ex);
                return false;
            }
        }

        /// <summary>
        /// Serializes the current _nfse, whatever layout it came from, and wraps it in a
        /// ConsultarNfseResposta root; a null _nfse depends on GetXmlByObject's handling.
        /// </summary>
        public string ObterXml()
        {
            return "<ConsultarNfseResposta>" + _nfse.GetXmlByObject() + "</ConsultarNfseResposta>";
        }
    }
}
