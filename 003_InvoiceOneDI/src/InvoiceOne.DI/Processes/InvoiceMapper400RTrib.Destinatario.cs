/*
 * Converts parts of a NotaFiscal into the serializable NF-e types of the Nfe_400_RTrib namespace.
 * These are the new-vehicle and medicine detail groups of an item, the parties authorized to get
 * the XML, the pickup and delivery places and the recipient. Domain enums become schema enum items
 * through switch helpers that fall back to a fixed item for unlisted values. Address and identity
 * text is cleaned with NoSimbols, NoAccents, MaxLength and SafeTrim before assignment. Fields tied
 * to the Nt2018005 option are filled only when it is set, and GetDest decides from the note model
 * and the recipient's IE indicator which IE tags appear.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Nfe_400_RTrib;
using InvoiceOne.DI.Models;
using TaxOne.Comum;
using Nampula.DI.B1.Counties;
using System.Globalization;
using Nampula.DI.B1.BusinessPartners;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Processes
{
    public partial class InvoiceMapper400RTrib : IInvoiceMapper
    {
        /// <summary>
        /// Returns a one-element object array holding the vehicle group. Text fields are cut with
        /// MaxLength to the width given in each call, and weights and traction capacity go through
        /// ParseToString with four decimals. The model year, manufacturing year and seating
        /// capacity are turned into invariant-culture text before being cut.
        /// </summary>
        private object[] GetVeicProd(VeiculoNovo veiculoNovo)
        {
            List<TNFeInfNFeDetProdVeicProd> itensVeiculos = new List<TNFeInfNFeDetProdVeicProd>();

            TNFeInfNFeDetProdVeicProd veicProd = new TNFeInfNFeDetProdVeicProd
            {
                tpOp = GetTpOp(veiculoNovo.TipoOperacao),
                chassi = veiculoNovo.Chassi.MaxLength(17),
                cCor = veiculoNovo.Cor.MaxLength(4),
                xCor = veiculoNovo.DescricaoCor.MaxLength(40),
                pot = veiculoNovo.PotenciaMotor.MaxLength(4),
                cilin = veiculoNovo.Cilindradas.MaxLength(4),
                pesoL = veiculoNovo.PesoLiquido.ParseToString(4),
                pesoB = veiculoNovo.PesoBruto.ParseToString(4),
                nSerie = veiculoNovo.Serial.MaxLength(9),
                tpComb = veiculoNovo.TipoCombustivel,
                nMotor = veiculoNovo.NumeroDeMotor.MaxLength(21),
                CMT = veiculoNovo.CapacidadeMaximaTracao.ParseToString(4),
                dist = veiculoNovo.DistanciaEntreEixos.MaxLength(4),
                anoMod = veiculoNovo.AnoModeloFabricacao.ToString(CultureInfo.InvariantCulture).MaxLength(4),
                anoFab = veiculoNovo.AnoFabricacao.ToString(CultureInfo.InvariantCulture).MaxLength(4),
                tpPint = veiculoNovo.TipoPintura,
                tpVeic = veiculoNovo.TipoDeVeiculo,
                espVeic = GetEspVeic(veiculoNovo.EspecieVeiculo),
                VIN = GetVIN(veiculoNovo.CondicaoDoVin),
                condVeic = GetCondVeic(veiculoNovo.CondicaoVeiculo),
                cMod = veiculoNovo.CodigoMarcaModelo.MaxLength(6),
                cCorDENATRAN = veiculoNovo.CodigoDaCorDenatran,
                lota = veiculoNovo.CapacidadeMaximaLotacao.ToString(CultureInfo.InvariantCulture).MaxLength(3),
                tpRest = GetTpRest(veiculoNovo.Restricao)
            };
            itensVeiculos.Add(veicProd);
            return itensVeiculos.ToArray();
        }

        /// <summary>
        /// Maps the six restrictions, from NaoHa to Outras, onto Item0 through Item5. Any value
        /// outside those six maps to Item0, the same as NaoHa.
        /// </summary>
        private TNFeInfNFeDetProdVeicProdTpRest GetTpRest(RestricaoEnum restricao)
        {
            switch (restricao)
            {
                case RestricaoEnum.NaoHa:
                    return TNFeInfNFeDetProdVeicProdTpRest.Item0;
                case RestricaoEnum.AlienacaoFiduciaria:
                    return TNFeInfNFeDetProdVeicProdTpRest.Item1;
                case RestricaoEnum.ArrendamentoMercantil:
                    return TNFeInfNFeDetProdVeicProdTpRest.Item2;
                case RestricaoEnum.ReservaDeDominio:
                    return TNFeInfNFeDetProdVeicProdTpRest.Item3;
                case RestricaoEnum.PenhorDeVeiculos:
                    return TNFeInfNFeDetProdVeicProdTpRest.Item4;
                case RestricaoEnum.Outras:
                    return TNFeInfNFeDetProdVeicProdTpRest.Item5;
                default:
                    return TNFeInfNFeDetProdVeicProdTpRest.Item0;
            }
        }

        /// <summary>
        /// Acabado, Inacabado and Semiacabado map to Item1, Item2 and Item3; unlisted values fall
        /// back to Item1.
        /// </summary>
        private TNFeInfNFeDetProdVeicProdCondVeic GetCondVeic(CondicaoVeiculoEnum condicaoVeiculo)
        {
            switch (condicaoVeiculo)
            {
                case CondicaoVeiculoEnum.Acabado:
                    return TNFeInfNFeDetProdVeicProdCondVeic.Item1;
                case CondicaoVeiculoEnum.Inacabado:
                    return TNFeInfNFeDetProdVeicProdCondVeic.Item2;
                case CondicaoVeiculoEnum.Semiacabado:
                    return TNFeInfNFeDetProdVeicProdCondVeic.Item3;
                default:
                    return TNFeInfNFeDetProdVeicProdCondVeic.Item1;
            }
        }

        /// <summary>
        /// Only "R" yields R; "N", null and any other text yield N. The match is case-sensitive, so
        /// "r" also gives N.
        /// </summary>
        private TNFeInfNFeDetProdVeicProdVIN GetVIN(string condicaoDoVin)
        {
            switch (condicaoDoVin)
            {
                case "R":
                    return TNFeInfNFeDetProdVeicProdVIN.R;
                case "N":
                    return TNFeInfNFeDetProdVeicProdVIN.N;
                default:
                    return TNFeInfNFeDetProdVeicProdVIN.N;
            }
        }

        /// <summary>
        /// The tag holds the text of the value returned by To&lt;int&gt; for the species enum.
        /// </summary>
        private string GetEspVeic(EspecieVeiculoEnum especieVeiculo)
        {
            return especieVeiculo.To<int>().ToString();
        }

        /// <summary>
        /// The mapping is not in declaration order: VendaConcessionaria goes to Item1 and
        /// FaturamentoDiretoConsumidorFinal to Item2. Outros and unlisted values go to Item0.
        /// </summary>
        private TNFeInfNFeDetProdVeicProdTpOp GetTpOp(TipoOperacaoEnum tipoOperacao)
        {
            switch (tipoOperacao)
            {
                case TipoOperacaoEnum.Outros:
                    return TNFeInfNFeDetProdVeicProdTpOp.Item0;
                case TipoOperacaoEnum.FaturamentoDiretoConsumidorFinal:
                    return TNFeInfNFeDetProdVeicProdTpOp.Item2;
                case TipoOperacaoEnum.VendaConcessionaria:
                    return TNFeInfNFeDetProdVeicProdTpOp.Item1;
                case TipoOperacaoEnum.VendaDiretaParaGrandesConsumidores:
                    return TNFeInfNFeDetProdVeicProdTpOp.Item3;
                default:
                    return TNFeInfNFeDetProdVeicProdTpOp.Item0;
            }
        }

        /// <summary>
        /// Builds a one-element array with the medicine group. The ANVISA code and maximum consumer
        /// price are always set, while the exemption reason is set only when non-empty, so with no
        /// reason its tag is absent.
        /// </summary>
        private object[] GetMed(NotaFiscalLinha linha)
        {
            var items = new List<TNFeInfNFeDetProdMed>();
            var med = new TNFeInfNFeDetProdMed
            {
                cProdANVISA = linha.CodigoAnvisa.MaxLength(13),
                vPMC = linha.PrecoMaximoConsumidor.ParseToString(2)
            };

            if (!string.IsNullOrEmpty(linha.MotivoIsencaoAnvisa))
            {
                med.xMotivoIsencao = linha.MotivoIsencaoAnvisa.MaxLength(254);
            }

            items.Add(med);

            return items.ToArray();
        }

        /// <summary>
        /// Returns null when the list IsEmpty, which leaves the group out. Each entry becomes a
        /// CNPJ when its CNPJ has non-blank text and a CPF otherwise, so an entry holding both
        /// carries only the CNPJ.
        /// </summary>
        private TNFeInfNFeAutXML[] GetAutXml(NotaFiscal notaFiscal)
        {
            if (notaFiscal.AutXml.IsEmpty()) return null;

            var items = new List<TNFeInfNFeAutXML>();

            foreach (var autorizacao in notaFiscal.AutXml)
            {
                var autXml = new TNFeInfNFeAutXML();
                if (!string.IsNullOrWhiteSpace(autorizacao.CNPJ))
                {
                    autXml.ItemElementName = ItemChoiceType5.CNPJ;
                    autXml.Item = autorizacao.CNPJ.NoSimbols();
                }
                else
                {
                    autXml.ItemElementName = ItemChoiceType5.CPF;
                    autXml.Item = autorizacao.CPF.NoSimbols();
                }

                items.Add(autXml);
            }

            return items.ToArray();
        }

        /// <summary>
        /// Returns null when pickup-place reporting is off. The identity is a CNPJ when IsCnpj
        /// holds and a CPF otherwise, limited to 14 and 11 characters. UF is parsed into TUf by
        /// ParseEnum, with the County table and state field names passed as context.
        /// </summary>
        private TLocal GetRetirada(NotaFiscal notaFiscal)
        {
            if (!notaFiscal.Opcoes.InformarLocalDeRetirada) return null;

            var retirada = new TLocal();

            if (notaFiscal.Retirada.FiscalIds.IsCnpj())
            {
                retirada.ItemElementName = ItemChoiceType4.CNPJ;
                retirada.Item = notaFiscal.Retirada.FiscalIds.Cnpj.NoSimbols().MaxLength(14);
            }
            else
            {
                retirada.ItemElementName = ItemChoiceType4.CPF;
                retirada.Item = notaFiscal.Retirada.FiscalIds.Cpf.NoSimbols().MaxLength(11);
            }

            retirada.xLgr = FormatarXLgr(notaFiscal.Retirada.Endereco.Street);
            retirada.nro = notaFiscal.Retirada.Endereco.StreetNo.MaxLength(60).SafeTrim();
            // Building is cleaned first, and xCpl is set only when the cleaned text is not empty,
            // so the tag is left out when there is nothing to show.
            string complemento = notaFiscal.Retirada.Endereco.Building.NoAccents().MaxLength(60).SafeTrim();
            if (!string.IsNullOrEmpty(complemento))
            {
                retirada.xCpl = complemento;
            }

            retirada.xBairro = notaFiscal.Retirada.Endereco.Block.NoAccents().NoSimbols().MaxLength(60).SafeTrim();
            retirada.cMun = notaFiscal.Retirada.Endereco.IbgeCode.NoSimbols().MaxLength(7).SafeTrim();
            retirada.xMun = notaFiscal.Retirada.Endereco.CountyName.NoAccents().MaxLength(60).SafeTrim();
            retirada.UF = notaFiscal.Retirada.Endereco.State.ParseEnum<TUf>("UF", County.Definition.TableName, County.FieldsName.State);

            // Name, ZIP, country code, country name, phone, e-mail and IE are added only under the
            // Nt2018005 option. The optional ones stay null when their source text is empty.
            if (notaFiscal.Opcoes.DeveConsiderarNt2018005)
            {
                retirada.xNome = !string.IsNullOrEmpty(notaFiscal.Retirada.RazaoSocial)
                    ? notaFiscal.Retirada.RazaoSocial.MaxLength(60).SafeTrim()
                    : null;

                retirada.CEP = notaFiscal.Retirada.Endereco.ZipCode.NoSimbols().MaxLength(8).SafeTrim();
                retirada.cPais = notaFiscal.Retirada.Endereco.BacenCountry;

                if (!string.IsNullOrEmpty(notaFiscal.Retirada.Endereco.CountryName))
                {
                    retirada.xPais = notaFiscal.Retirada.Endereco.CountryName.NoAccents().NoSimbols().MaxLength(60).SafeTrim();
                }

                if (!string.IsNullOrEmpty(notaFiscal.Retirada.Telefone))
                {
                    retirada.fone = notaFiscal.Retirada.Telefone.NoAccents().NoSimbols().MaxLength(14).SafeTrim();
                }

                if (!string.IsNullOrEmpty(notaFiscal.Retirada.Email))
                {
                    retirada.email = notaFiscal.Retirada.Email.MaxLength(60).SafeTrim();
                }

                if (!string.IsNullOrEmpty(notaFiscal.Retirada.FiscalIds.InscricaoEstadual))
                {
                    // IE is compared after symbol removal, a 14-character cut, trimming and
                    // upper-casing, so "Isento" also counts as exempt and no IE tag is written.
                    if (notaFiscal.Retirada.FiscalIds.InscricaoEstadual.NoSimbols().MaxLength(14).SafeTrim().ToUpper() !=
                        "ISENTO")
                    {
                        retirada.IE = notaFiscal.Retirada.FiscalIds.InscricaoEstadual.NoSimbols().MaxLength(14)
                            .SafeTrim().ToUpper().NoAccents().NoSpaces();
                    }
                }
            }

            return retirada;
        }

        /// <summary>
        /// Always returns a delivery place, unlike GetRetirada, which can return null. Importers
        /// and exporters get an empty CNPJ; other parties get a CNPJ or CPF as in the pickup place.
        /// </summary>
        private TLocal GetEntrega(NotaFiscal notaFiscal)
        {
            TLocal entrega = new TLocal();

            // The non-short-circuit | evaluates both flags, and either one selects the empty CNPJ.
            if (notaFiscal.LocalEntrega.FiscalIds.IsImporter | notaFiscal.LocalEntrega.FiscalIds.IsExporter)
            {
                entrega.ItemElementName = ItemChoiceType4.CNPJ;
                entrega.Item = string.Empty;
            }
            else if (notaFiscal.LocalEntrega.FiscalIds.IsCnpj())
            {
                entrega.ItemElementName = ItemChoiceType4.CNPJ;
                entrega.Item = notaFiscal.LocalEntrega.FiscalIds.Cnpj.NoSimbols().MaxLength(14);
            }
            else
            {
                entrega.ItemElementName = ItemChoiceType4.CPF;
                entrega.Item = notaFiscal.LocalEntrega.FiscalIds.Cpf.NoSimbols().MaxLength(11);
            }

            // Any empty identifier, including a missing CNPJ or CPF, is turned into an empty CNPJ,
            // so the choice element is always CNPJ in that case.
            if (string.IsNullOrEmpty(entrega.Item))
            {
                entrega.ItemElementName = ItemChoiceType4.CNPJ;
                entrega.Item = string.Empty; 
            }

            entrega.xLgr = FormatarXLgr(notaFiscal.LocalEntrega.Endereco.Street);
            entrega.nro = notaFiscal.LocalEntrega.Endereco.StreetNo.MaxLength(60).SafeTrim();
            string complemento = notaFiscal.LocalEntrega.Endereco.Building.NoAccents().MaxLength(60).SafeTrim();
            if (!string.IsNullOrEmpty(complemento))
            {
                entrega.xCpl = complemento;
            }

            entrega.xBairro = notaFiscal.LocalEntrega.Endereco.Block.NoAccents().NoSimbols().MaxLength(60).SafeTrim();
            entrega.cMun = notaFiscal.LocalEntrega.Endereco.IbgeCode.NoSimbols().MaxLength(7);
            entrega.xMun = notaFiscal.LocalEntrega.Endereco.CountyName.NoAccents().MaxLength(60).SafeTrim();
            entrega.UF = notaFiscal.LocalEntrega.Endereco.State.ParseEnum<TUf>("enderDest.UF", County.Definition.TableName, County.FieldsName.State);

            if (notaFiscal.Opcoes.DeveConsiderarNt2018005)
            {
                entrega.xNome = !string.IsNullOrEmpty(notaFiscal.LocalEntrega.RazaoSocial)
                    ? notaFiscal.LocalEntrega.RazaoSocial.NoAccents().MaxLength(60)
                    : null;

                entrega.CEP = notaFiscal.LocalEntrega.Endereco.ZipCode.NoSimbols().MaxLength(8);
                entrega.cPais = notaFiscal.LocalEntrega.Endereco.BacenCountry;

                if (!string.IsNullOrEmpty(notaFiscal.LocalEntrega.Endereco.CountryName))
                {
                    entrega.xPais = notaFiscal.LocalEntrega.Endereco.CountryName.NoAccents().NoSimbols().MaxLength(60)
                        .SafeTrim();
                }

                if (!string.IsNullOrEmpty(notaFiscal.LocalEntrega.Telefone))
                {
                    entrega.fone = notaFiscal.LocalEntrega.Telefone.NoAccents().NoSimbols().MaxLength(14).SafeTrim();
                }

                if (!string.IsNullOrEmpty(notaFiscal.LocalEntrega.Email))
                {
                    entrega.email = notaFiscal.LocalEntrega.Email.MaxLength(60).SafeTrim();
                }

                // As in GetRetirada, an IE that reads ISENTO after normalization is not written.
                if (!string.IsNullOrEmpty(notaFiscal.LocalEntrega.FiscalIds.InscricaoEstadual))
                {
                    if (notaFiscal.LocalEntrega.FiscalIds.InscricaoEstadual.NoSimbols().MaxLength(14).SafeTrim()
                            .ToUpper() !=
                        "ISENTO")
                    {
                        entrega.IE = notaFiscal.LocalEntrega.FiscalIds.InscricaoEstadual.NoSimbols().SafeTrim()
                            .MaxLength(14).ToUpper().NoAccents().NoSpaces();
                    }
                }
            }
            return entrega;
        }

        /// <summary>
        /// Picks the identifier in a fixed order: foreign operation, then CNPJ, then CPF, then the
        /// foreign id as a last resort, cut to 11 characters.
        /// </summary>
        private TNFeInfNFeDest GetDest(NotaFiscal notaFiscal)
        {
            var dest = new TNFeInfNFeDest();
            if (notaFiscal.Destinatario.FiscalIds.IsOperacaoExterior())
            {
                dest.ItemElementName = ItemChoiceType3.idEstrangeiro;
                dest.Item = notaFiscal.Destinatario.FiscalIds.IdEstrangeiro.NoSimbols().MaxLength(20);
            }
            else if (notaFiscal.Destinatario.FiscalIds.IsCnpj())
            {
                dest.ItemElementName = ItemChoiceType3.CNPJ;
                dest.Item = notaFiscal.Destinatario.FiscalIds.Cnpj.NoSimbols().MaxLength(14);
            }
            else if (notaFiscal.Destinatario.FiscalIds.IsCpf())
            {
                dest.ItemElementName = ItemChoiceType3.CPF;
                dest.Item = notaFiscal.Destinatario.FiscalIds.Cpf.NoSimbols().MaxLength(11);
            }
            else
            {
                dest.ItemElementName = ItemChoiceType3.idEstrangeiro;
                dest.Item = notaFiscal.Destinatario.FiscalIds.IdEstrangeiro.NoSimbols().MaxLength(11);
            }

            // The identifier is set before these checks on purpose. An NFC-e without it, or with
            // SetIndFiscalNfce off, returns null, and the recipient group is omitted.
            if (notaFiscal.Opcoes.IsNfce && string.IsNullOrWhiteSpace((string)dest.Item)) return null;
            if (notaFiscal.Opcoes.IsNfce && !notaFiscal.Opcoes.SetIndFiscalNfce) return null;
            dest.xNome = notaFiscal.Destinatario.RazaoSocial.NoAccents().MaxLength(60).SafeTrim();

            // The address is built in full, then discarded for NFC-e when SetEndNfce is off. That
            // NFC-e recipient keeps name, IE data, SUFRAMA and e-mail but no address.
            dest.enderDest = new TEndereco();
            dest.enderDest.xLgr = FormatarXLgr(notaFiscal.Destinatario.Endereco.Street);
            dest.enderDest.nro = notaFiscal.Destinatario.Endereco.StreetNo.MaxLength(60).SafeTrim();
            string complemento = notaFiscal.Destinatario.Endereco.Building.NoAccents().MaxLength(60).SafeTrim();
            if (!string.IsNullOrEmpty(complemento))
            {
                dest.enderDest.xCpl = complemento;
            }

            dest.enderDest.xBairro = notaFiscal.Destinatario.Endereco.Block.NoAccents().NoSimbols().MaxLength(60)
                .SafeTrim();
            dest.enderDest.cMun = notaFiscal.Destinatario.Endereco.IbgeCode.NoSimbols().MaxLength(7);
            dest.enderDest.xMun = notaFiscal.Destinatario.Endereco.CountyName.NoAccents().MaxLength(60).SafeTrim();
            // Unlike the delivery place, where UF is always parsed, the recipient's UF and CEP are
            // set only when the source has text.
            if (!string.IsNullOrEmpty(notaFiscal.Destinatario.Endereco.State))
            {
                dest.enderDest.UF = notaFiscal.Destinatario.Endereco.State.ParseEnum<TUf>("enderDest.UF", County.Definition.TableName, County.FieldsName.State);
            }

            if (!string.IsNullOrEmpty(notaFiscal.Destinatario.Endereco.ZipCode))
            {
                dest.enderDest.CEP = notaFiscal.Destinatario.Endereco.ZipCode.NoSimbols().MaxLength(8);
            }

            dest.enderDest.cPais = notaFiscal.Destinatario.Endereco.BacenCountry;
            dest.enderDest.xPais = notaFiscal.Destinatario.Endereco.CountryName.NoAccents().NoSimbols().MaxLength(60)
                .SafeTrim();
            if (!string.IsNullOrEmpty(notaFiscal.Destinatario.Telefone))
            {
                dest.enderDest.fone = notaFiscal.Destinatario.Telefone.MaxLength(14).SafeTrim();
            }

            if (notaFiscal.Opcoes.IsNfce && !notaFiscal.Opcoes.SetEndNfce)
            {
                dest.enderDest = null;
            }

            // IE is normalized first, then cleared by the branches below whenever it must not
            // appear.
            dest.IE = notaFiscal.Destinatario.FiscalIds.InscricaoEstadual.NoSimbols().MaxLength(14).SafeTrim()
                .ToUpper().NoAccents().NoSpaces();

            // NFC-e or a foreign operation gives Item9 with no IE. Any indicator other than
            // NaoContribuiente goes through GetIndicadorIeDestinatario, and an empty or ISENTO IE
            // is dropped. NaoContribuiente with an empty or ISENTO IE gives Item2 without IE,
            // while NaoContribuiente with a real IE gives Item1 and keeps it. For example,
            // ContribuinteIsento with IE "ISENTO" yields Item2 and no IE.
            if (notaFiscal.Opcoes.IsNfce || notaFiscal.Destinatario.FiscalIds.IsOperacaoExterior())
            {
                dest.indIEDest = TNFeInfNFeDestIndIEDest.Item9;
                dest.IE = null;
            }
            else if (notaFiscal.Destinatario.FiscalIds.IndicadorIeEnum != IndicadorIeEnum.NaoContribuiente)
            {
                dest.indIEDest = GetIndicadorIeDestinatario(notaFiscal);
                if (string.IsNullOrEmpty(dest.IE) || dest.IE == "ISENTO")
                {
                    dest.IE = null; 
                }
            }
            else if (string.IsNullOrEmpty(dest.IE) || dest.IE == "ISENTO")
            {
                dest.indIEDest = TNFeInfNFeDestIndIEDest.Item2;
                dest.IE = null;
            }
            else
            {
                dest.indIEDest = TNFeInfNFeDestIndIEDest.Item1;
            }


            // SUFRAMA and e-mail are written only when present; the e-mail is trimmed but not
            // length-limited here.
            if (!string.IsNullOrEmpty(notaFiscal.Destinatario.FiscalIds.Suframa))
            {
                dest.ISUF = notaFiscal.Destinatario.FiscalIds.Suframa.NoSimbols().MaxLength(9).SafeTrim();
            }

            if (!string.IsNullOrEmpty(notaFiscal.Destinatario.Email))
            {
                dest.email = notaFiscal.Destinatario.Email.SafeTrim();
            }
            return dest;
        }

        /// <summary>
        /// ContribuinteIsento maps to Item2, ContribuinteIcms to Item1 and any other indicator to
        /// Item9.
        /// </summary>
        private static TNFeInfNFeDestIndIEDest GetIndicadorIeDestinatario(NotaFiscal notaFiscal)
        {
            switch (notaFiscal.Destinatario.FiscalIds.IndicadorIeEnum)
            {
                case IndicadorIeEnum.ContribuinteIsento:
                    return TNFeInfNFeDestIndIEDest.Item2;
                case IndicadorIeEnum.ContribuinteIcms:
                    return TNFeInfNFeDestIndIEDest.Item1;
                default:
                    return TNFeInfNFeDestIndIEDest.Item9;
            }
        }
    }
}
