/*
 * Builds the recipient, pickup location, delivery location, authorized-reader, medicine and
 * new-vehicle parts of the NfeOobj400 invoice document from the invoice model, as private helpers
 * of the partial InvoiceMapper400 class. Each Get method reads one area of NotaFiscal or
 * NotaFiscalLinha and cleans strings through chains of NoAccents, NoSimbols, MaxLength and
 * SafeTrim. It then fills a generated schema object. Optional XML groups are left null or skipped
 * when their source is empty or an Opcoes flag is off, so the serializer leaves them out. The
 * small switch helpers turn domain enums into schema ItemN values and fall back to a fixed member
 * for unmatched input.
 */
#pragma warning disable 1591

namespace InvoiceOne.DI.Processes {
    using InvoiceOne.DI.Models;
    using NfeOobj400;
    using Nampula.DI.B1.Counties;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using TaxOne.Tipos;

    public partial class InvoiceMapper400 : IInvoiceMapper {
        #region Private Methods

        /// <summary>
        /// Maps one VeiculoNovo into a single vehicle group and returns it in a one-element object
        /// array. String fields go through MaxLength with the widths shown, such as 17 for chassi
        /// and 21 for the engine number. Weights and traction capacity go through ParseToString
        /// with 4. The integer years and capacity are formatted with InvariantCulture before
        /// MaxLength, so the text does not depend on the thread culture.
        /// </summary>
        private object[] GetVeicProd(VeiculoNovo veiculoNovo) {
            var veicprod = new List<TNFeInfNFeDetProdVeicProd>();

            var veiculo = new TNFeInfNFeDetProdVeicProd();

            // Enum-valued fields are translated by the switch helpers below. Each helper has a
            // fallback, so an unexpected enum value still yields a schema value rather than an
            // exception.
            veiculo.tpOp = GetTpOp(veiculoNovo.TipoOperacao);
            veiculo.chassi = veiculoNovo.Chassi.MaxLength(17);
            veiculo.cCor = veiculoNovo.Cor.MaxLength(4);
            veiculo.xCor = veiculoNovo.DescricaoCor.MaxLength(40);
            veiculo.pot = veiculoNovo.PotenciaMotor.MaxLength(4);
            veiculo.cilin = veiculoNovo.Cilindradas.MaxLength(4);
            veiculo.pesoL = veiculoNovo.PesoLiquido.ParseToString(4);
            veiculo.pesoB = veiculoNovo.PesoBruto.ParseToString(4);
            veiculo.nSerie = veiculoNovo.Serial.MaxLength(9);
            veiculo.tpComb = veiculoNovo.TipoCombustivel;
            veiculo.nMotor = veiculoNovo.NumeroDeMotor.MaxLength(21);
            veiculo.CMT = veiculoNovo.CapacidadeMaximaTracao.ParseToString(4);
            veiculo.dist = veiculoNovo.DistanciaEntreEixos.MaxLength(4);
            veiculo.anoMod = veiculoNovo.AnoModeloFabricacao.ToString(CultureInfo.InvariantCulture).MaxLength(4);
            veiculo.anoFab = veiculoNovo.AnoFabricacao.ToString(CultureInfo.InvariantCulture).MaxLength(4);
            veiculo.tpPint = veiculoNovo.TipoPintura;
            veiculo.tpVeic = veiculoNovo.TipoDeVeiculo;
            veiculo.espVeic = GetEspVeic(veiculoNovo.EspecieVeiculo);
            veiculo.VIN = GetVIN(veiculoNovo.CondicaoDoVin);
            veiculo.condVeic = GetCondVeic(veiculoNovo.CondicaoVeiculo);
            veiculo.cMod = veiculoNovo.CodigoMarcaModelo.MaxLength(6);
            veiculo.cCorDENATRAN = veiculoNovo.CodigoDaCorDenatran;
            veiculo.lota = veiculoNovo.CapacidadeMaximaLotacao.ToString(CultureInfo.InvariantCulture).MaxLength(3);
            veiculo.tpRest = GetTpRest(veiculoNovo.Restricao);

            veicprod.Add(veiculo);

            return veicprod.ToArray();
        }

        /// <summary>
        /// NaoHa maps to Item0, the four named restrictions map to Item1 through Item4 in the order
        /// listed, and Outras maps to Item9. Any other value falls through to Item0, the same
        /// result as NaoHa.
        /// </summary>
        private TNFeInfNFeDetProdVeicProdTpRest GetTpRest(RestricaoEnum restricao) {
            switch (restricao) {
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
                    return TNFeInfNFeDetProdVeicProdTpRest.Item9;
            }
            return TNFeInfNFeDetProdVeicProdTpRest.Item0;
        }

        /// <summary>
        /// Acabado, Inacabado and Semiacabado map to Item1, Item2 and Item3. An unmatched value
        /// falls back to Item1, the same result as Acabado.
        /// </summary>
        private TNFeInfNFeDetProdVeicProdCondVeic GetCondVeic(CondicaoVeiculoEnum condicaoVeiculo) {
            switch (condicaoVeiculo) {
                case CondicaoVeiculoEnum.Acabado:
                    return TNFeInfNFeDetProdVeicProdCondVeic.Item1;
                case CondicaoVeiculoEnum.Inacabado:
                    return TNFeInfNFeDetProdVeicProdCondVeic.Item2;
                case CondicaoVeiculoEnum.Semiacabado:
                    return TNFeInfNFeDetProdVeicProdCondVeic.Item3;
            }

            return TNFeInfNFeDetProdVeicProdCondVeic.Item1;
        }

        /// <summary>
        /// Only the exact, case-sensitive string "R" yields VIN R. "N", null, an empty string or a
        /// lowercase "r" all yield N.
        /// </summary>
        private TNFeInfNFeDetProdVeicProdVIN GetVIN(string condicaoDoVin) {
            switch (condicaoDoVin) {
                case "R":
                    return TNFeInfNFeDetProdVeicProdVIN.R;
                case "N":
                    return TNFeInfNFeDetProdVeicProdVIN.N;
            }

            return TNFeInfNFeDetProdVeicProdVIN.N;
        }

        /// <summary>
        /// Writes the species as its underlying integer, obtained through To&lt;int&gt; and
        /// formatted with ToString. For example, a member whose value is 2 becomes "2".
        /// </summary>
        private string GetEspVeic(EspecieVeiculoEnum especieVeiculo) {
            return especieVeiculo.To<int>().ToString();
        }

        /// <summary>
        /// The enum order does not follow the schema order: VendaConcessionaria maps to Item1 and
        /// FaturamentoDiretoConsumidorFinal maps to Item2. Outros and any unmatched value give
        /// Item0.
        /// </summary>
        private TNFeInfNFeDetProdVeicProdTpOp GetTpOp(TipoOperacaoEnum tipoOperacao) {
            switch (tipoOperacao) {
                case TipoOperacaoEnum.Outros:
                    return TNFeInfNFeDetProdVeicProdTpOp.Item0;
                case TipoOperacaoEnum.FaturamentoDiretoConsumidorFinal:
                    return TNFeInfNFeDetProdVeicProdTpOp.Item2;
                case TipoOperacaoEnum.VendaConcessionaria:
                    return TNFeInfNFeDetProdVeicProdTpOp.Item1;
                case TipoOperacaoEnum.VendaDiretaParaGrandesConsumidores:
                    return TNFeInfNFeDetProdVeicProdTpOp.Item3;
            }

            return TNFeInfNFeDetProdVeicProdTpOp.Item0;
        }

        /// <summary>
        /// Builds one medicine group per call and returns it as a one-element array. The ANVISA
        /// code goes through MaxLength(13) and the maximum consumer price goes through
        /// ParseToString(2).
        /// </summary>
        private object[] GetMed(NotaFiscalLinha linha) {
            var med = new List<TNFeInfNFeDetProdMed>();

            TNFeInfNFeDetProdMed medicao = new TNFeInfNFeDetProdMed {
                cProdANVISA = linha.CodigoAnvisa.MaxLength(13),
                vPMC = linha.PrecoMaximoConsumidor.ParseToString(2)
            };

            // The exemption reason stays null, and is therefore left out, when the line has none.
            if (!string.IsNullOrEmpty(linha.MotivoIsencaoAnvisa)) {
                medicao.xMotivoIsencao = linha.MotivoIsencaoAnvisa.MaxLength(254);
            }

            med.Add(medicao);

            return med.ToArray();
        }

        /// <summary>
        /// Returns null instead of an empty array when there are no entries, so the whole group is
        /// omitted. Each entry becomes one element: a non-blank CNPJ wins, and otherwise the CPF is
        /// used even if it is blank.
        /// </summary>
        private TNFeInfNFeAutXML[] GetAutXml(NotaFiscal notaFiscal) {
            if (notaFiscal.AutXml.IsEmpty()) {
                return null;
            }

            var autxmls = new List<TNFeInfNFeAutXML>();
            foreach (var autxml in notaFiscal.AutXml) {
                var auto = new TNFeInfNFeAutXML();

                if (!string.IsNullOrWhiteSpace(autxml.CNPJ)) {
                    // ItemElementName tells the serializer which choice element Item is written
                    // as, so the two are always set together.
                    auto.ItemElementName = ItemChoiceType5.CNPJ;
                    auto.Item = autxml.CNPJ.NoSimbols();
                } else {
                    auto.ItemElementName = ItemChoiceType5.CPF;
                    auto.Item = autxml.CPF.NoSimbols();
                }

                autxmls.Add(auto);
            }

            return autxmls.ToArray();
        }

        /// <summary>
        /// Returns null unless Opcoes.InformarLocalDeRetirada is set, which leaves the pickup group
        /// out. The base address fields are always filled. Name, ZIP, country, phone, e-mail and IE
        /// are added only when DeveConsiderarNt2018005 is on.
        /// </summary>
        private TLocal GetRetirada(NotaFiscal notaFiscal) {
            if (!notaFiscal.Opcoes.InformarLocalDeRetirada) {
                return null;
            }

            var local = new TLocal();

            // IsCnpj decides the document choice. The CNPJ goes through MaxLength(14) and the CPF
            // through MaxLength(11).
            if (notaFiscal.Retirada.FiscalIds.IsCnpj()) {
                local.ItemElementName = ItemChoiceType4.CNPJ;
                local.Item = notaFiscal.Retirada.FiscalIds.Cnpj.NoSimbols().MaxLength(14);
            } else {
                local.ItemElementName = ItemChoiceType4.CPF;
                local.Item = notaFiscal.Retirada.FiscalIds.Cpf.NoSimbols().MaxLength(11);
            }

            local.xLgr = this.FormatarXLgr(notaFiscal.Retirada.Endereco.Street);
            local.nro = notaFiscal.Retirada.Endereco.StreetNo.MaxLength(60).SafeTrim();

            // Tratamento para retirar as strings vazias do campo
            var cpl = notaFiscal.Retirada.Endereco.Building.NoAccents().MaxLength(60).SafeTrim();
            if (!string.IsNullOrEmpty(cpl)) {
                local.xCpl = cpl;
            }

            local.xBairro = notaFiscal.Retirada.Endereco.Block.NoAccents().NoSimbols().MaxLength(60).SafeTrim();
            local.cMun = notaFiscal.Retirada.Endereco.IbgeCode.NoSimbols().MaxLength(7).SafeTrim();
            local.xMun = notaFiscal.Retirada.Endereco.CountyName.NoAccents().MaxLength(60).SafeTrim();
            local.UF = notaFiscal.Retirada.Endereco.State.ParseEnum<TUf>("UF", County.Definition.TableName, County.FieldsName.State);

            if (notaFiscal.Opcoes.DeveConsiderarNt2018005) {
                // An empty company name leaves xNome null.
                local.xNome = !string.IsNullOrEmpty(notaFiscal.Retirada.RazaoSocial) ? notaFiscal.Retirada.RazaoSocial.MaxLength(60).SafeTrim() : null;

                local.CEP = notaFiscal.Retirada.Endereco.ZipCode.NoSimbols().MaxLength(8).SafeTrim();
                local.cPais = notaFiscal.Retirada.Endereco.BacenCountry;

                if (!string.IsNullOrEmpty(notaFiscal.Retirada.Endereco.CountryName)) {
                    local.xPais = notaFiscal.Retirada.Endereco.CountryName.NoAccents().NoSimbols().MaxLength(60).SafeTrim();
                }

                if (!string.IsNullOrEmpty(notaFiscal.Retirada.Telefone)) {
                    local.fone = notaFiscal.Retirada.Telefone.NoAccents().NoSimbols().MaxLength(14).SafeTrim();
                }

                if (!string.IsNullOrEmpty(notaFiscal.Retirada.Email)) {
                    local.email = notaFiscal.Retirada.Email.MaxLength(60).SafeTrim();
                }

                // The IE is emitted only when it is non-empty and is not the word ISENTO after
                // cleaning and upper-casing. For example, "isento" is dropped, while a numeric IE
                // is kept and then also stripped of accents and spaces.
                if (!string.IsNullOrEmpty(notaFiscal.Retirada.FiscalIds.InscricaoEstadual) && notaFiscal.Retirada.FiscalIds.InscricaoEstadual.NoSimbols().MaxLength(14).SafeTrim().ToUpper() != "ISENTO") {
                    local.IE = notaFiscal
                               .Retirada
                               .FiscalIds
                               .InscricaoEstadual
                               .NoSimbols()
                               .MaxLength(14)
                               .SafeTrim()
                               .ToUpper()
                               .NoAccents()
                               .NoSpaces();
                }
            }

            return local;
        }

        /// <summary>
        /// Unlike GetRetirada, this method has no option check of its own and always returns a
        /// location. Importer or exporter parties get a CNPJ choice with an empty value instead of
        /// a document number.
        /// </summary>
        private TLocal GetEntrega(NotaFiscal notaFiscal) {
            var local = new TLocal();
            if (notaFiscal.LocalEntrega.FiscalIds.IsImporter || notaFiscal.LocalEntrega.FiscalIds.IsExporter) {
                local.ItemElementName = ItemChoiceType4.CNPJ;
                local.Item = string.Empty;
            } else if (notaFiscal.LocalEntrega.FiscalIds.IsCnpj()) {
                local.ItemElementName = ItemChoiceType4.CNPJ;
                local.Item = notaFiscal.LocalEntrega.FiscalIds.Cnpj.NoSimbols().MaxLength(14);
            } else {
                local.ItemElementName = ItemChoiceType4.CPF;
                local.Item = notaFiscal.LocalEntrega.FiscalIds.Cpf.NoSimbols().MaxLength(11);
            }

            // Covers a CNPJ or CPF that ends up null or empty after cleaning. The choice is reset
            // to CNPJ with an empty value, so Item is never left null.
            if (string.IsNullOrEmpty(local.Item)) {
                local.ItemElementName = ItemChoiceType4.CNPJ;
                local.Item = string.Empty;
            }

            local.xLgr = this.FormatarXLgr(notaFiscal.LocalEntrega.Endereco.Street);
            local.nro = notaFiscal.LocalEntrega.Endereco.StreetNo.MaxLength(60).SafeTrim();

            // Tratamento para retirar as strings vazias do campo
            var cpl = notaFiscal.LocalEntrega.Endereco.Building.NoAccents().MaxLength(60).SafeTrim();
            if (!string.IsNullOrEmpty(cpl)) {
                local.xCpl = cpl;
            }

            local.xBairro = notaFiscal.LocalEntrega.Endereco.Block.NoAccents().NoSimbols().MaxLength(60).SafeTrim();
            local.cMun = notaFiscal.LocalEntrega.Endereco.IbgeCode.NoSimbols().MaxLength(7);
            local.xMun = notaFiscal.LocalEntrega.Endereco.CountyName.NoAccents().MaxLength(60).SafeTrim();
            local.UF = notaFiscal.LocalEntrega.Endereco.State.ParseEnum<TUf>("enderDest.UF", County.Definition.TableName, County.FieldsName.State);

            // These are the same optional fields as in GetRetirada, under the same flag. Here the
            // name is also stripped of accents, and the ZIP and IBGE code are not trimmed.
            if (notaFiscal.Opcoes.DeveConsiderarNt2018005) {
                local.xNome = !string.IsNullOrEmpty(notaFiscal.LocalEntrega.RazaoSocial) ? notaFiscal.LocalEntrega.RazaoSocial.NoAccents().MaxLength(60) : null;
                local.CEP = notaFiscal.LocalEntrega.Endereco.ZipCode.NoSimbols().MaxLength(8);
                local.cPais = notaFiscal.LocalEntrega.Endereco.BacenCountry;

                if (!string.IsNullOrEmpty(notaFiscal.LocalEntrega.Endereco.CountryName)) {
                    local.xPais = notaFiscal.LocalEntrega.Endereco.CountryName.NoAccents().NoSimbols().MaxLength(60).SafeTrim();
                }

                if (!string.IsNullOrEmpty(notaFiscal.LocalEntrega.Telefone)) {
                    local.fone = notaFiscal.LocalEntrega.Telefone.NoAccents().NoSimbols().MaxLength(14).SafeTrim();
                }

                if (!string.IsNullOrEmpty(notaFiscal.LocalEntrega.Email)) {
                    local.email = notaFiscal.LocalEntrega.Email.MaxLength(60).SafeTrim();
                }

                // As in GetRetirada, the IE is kept only when it is present and not ISENTO after
                // cleaning.
                if (!string.IsNullOrEmpty(notaFiscal.LocalEntrega.FiscalIds.InscricaoEstadual) && (notaFiscal.LocalEntrega.FiscalIds.InscricaoEstadual).NoSimbols().MaxLength(14).SafeTrim().ToUpper() != "ISENTO") {
                    local.IE = notaFiscal
                               .LocalEntrega
                               .FiscalIds
                               .InscricaoEstadual
                               .NoSimbols()
                               .SafeTrim()
                               .MaxLength(14)
                               .ToUpper()
                               .NoAccents()
                               .NoSpaces();
                }
            }

            return local;
        }

        /// <summary>
        /// The identifier choice is tried in this order: foreign-operation id, CNPJ, CPF, and
        /// otherwise the foreign id again under a shorter MaxLength. For NFC-e the method returns
        /// null, leaving the recipient out, when that identifier is blank or SetIndFiscalNfce is
        /// off.
        /// </summary>
        private TNFeInfNFeDest GetDest(NotaFiscal notaFiscal) {
            var dest = new TNFeInfNFeDest();

            if (notaFiscal.Destinatario.FiscalIds.IsOperacaoExterior()) {
                dest.ItemElementName = ItemChoiceType3.idEstrangeiro;
                dest.Item = notaFiscal.Destinatario.FiscalIds.IdEstrangeiro.NoSimbols().MaxLength(20);
            } else if (notaFiscal.Destinatario.FiscalIds.IsCnpj()) {
                dest.ItemElementName = ItemChoiceType3.CNPJ;
                dest.Item = notaFiscal.Destinatario.FiscalIds.Cnpj.NoSimbols().MaxLength(14);
            } else if (notaFiscal.Destinatario.FiscalIds.IsCpf()) {
                dest.ItemElementName = ItemChoiceType3.CPF;
                dest.Item = notaFiscal.Destinatario.FiscalIds.Cpf.NoSimbols().MaxLength(11);
            } else {
                dest.ItemElementName = ItemChoiceType3.idEstrangeiro;
                dest.Item = notaFiscal.Destinatario.FiscalIds.IdEstrangeiro.NoSimbols().MaxLength(11);
            }

            if (notaFiscal.Opcoes.IsNfce && string.IsNullOrWhiteSpace(dest.Item)) {
                return null;
            }

            if (notaFiscal.Opcoes.IsNfce && !notaFiscal.Opcoes.SetIndFiscalNfce) {
                return null;
            }

            dest.xNome = notaFiscal.Destinatario.RazaoSocial.NoAccents().MaxLength(60).SafeTrim();

            // The address is built even for NFC-e without SetEndNfce. In that case the finished
            // address is discarded further down.
            dest.enderDest = new TEndereco();
            dest.enderDest.xLgr = this.FormatarXLgr(notaFiscal.Destinatario.Endereco.Street);
            dest.enderDest.nro = notaFiscal.Destinatario.Endereco.StreetNo.MaxLength(60).SafeTrim();

            var cpl = notaFiscal.Destinatario.Endereco.Building.NoAccents().MaxLength(60).SafeTrim();
            if (!string.IsNullOrEmpty(cpl)) {
                dest.enderDest.xCpl = cpl;
            }

            dest.enderDest.xBairro = notaFiscal.Destinatario.Endereco.Block.NoAccents().NoSimbols().MaxLength(60).SafeTrim();
            dest.enderDest.cMun = notaFiscal.Destinatario.Endereco.IbgeCode.NoSimbols().MaxLength(7);

            dest.enderDest.xMun = notaFiscal.Destinatario.Endereco.CountyName.NoAccents().MaxLength(60).SafeTrim();

            // State and ZIP are set only when present, so an empty state never reaches ParseEnum.
            if (!string.IsNullOrEmpty(notaFiscal.Destinatario.Endereco.State)) {
                dest.enderDest.UF = notaFiscal.Destinatario.Endereco.State.ParseEnum<TUf>("enderDest.UF", County.Definition.TableName, County.FieldsName.State);
            }

            if (!string.IsNullOrEmpty(notaFiscal.Destinatario.Endereco.ZipCode)) {
                dest.enderDest.CEP = notaFiscal.Destinatario.Endereco.ZipCode.NoSimbols().MaxLength(8);
            }

            dest.enderDest.cPais = notaFiscal.Destinatario.Endereco.BacenCountry;
            dest.enderDest.xPais = notaFiscal.Destinatario.Endereco.CountryName.NoAccents().NoSimbols().MaxLength(60).SafeTrim();

            if (!string.IsNullOrEmpty(notaFiscal.Destinatario.Telefone)) {
                dest.enderDest.fone = notaFiscal.Destinatario.Telefone.MaxLength(14).SafeTrim();
            }

            // For NFC-e the address is dropped unless SetEndNfce is on, but the recipient itself
            // is still returned.
            if (notaFiscal.Opcoes.IsNfce && !notaFiscal.Opcoes.SetEndNfce) {
                dest.enderDest = null;
            }

            // The IE is cleaned first. The indIEDest decision below then keeps it or clears it.
            dest.IE = notaFiscal
                      .Destinatario
                      .FiscalIds
                      .InscricaoEstadual
                      .NoSimbols()
                      .MaxLength(14)
                      .SafeTrim()
                      .ToUpper()
                      .NoAccents()
                      .NoSpaces();

            // indIEDest is always written. NFC-e or a foreign operation gives Item9 with no IE. A
            // non-NaoContribuiente indicator is mapped by GetIndicadorIeDestinatario, and an empty
            // or ISENTO IE is cleared. A NaoContribuiente with an empty or ISENTO IE gives Item2
            // and no IE. A NaoContribuiente with any other IE gives Item1 and keeps it. For
            // example, ContribuinteIsento with IE "ISENTO" yields Item2 and IE null.
            dest.indIEDestSpecified = true;

            if (notaFiscal.Opcoes.IsNfce || notaFiscal.Destinatario.FiscalIds.IsOperacaoExterior()) {
                dest.indIEDest = TNFeInfNFeDestIndIEDest.Item9;
                dest.IE = null;
            } else if (notaFiscal.Destinatario.FiscalIds.IndicadorIeEnum != IndicadorIeEnum.NaoContribuiente) {
                dest.indIEDest = GetIndicadorIeDestinatario(notaFiscal);
                if (string.IsNullOrEmpty(dest.IE) || dest.IE == "ISENTO") {
                    dest.IE = null;
                }
            } else if (string.IsNullOrEmpty(dest.IE) || dest.IE == "ISENTO") {
                dest.indIEDest = TNFeInfNFeDestIndIEDest.Item2;
                dest.IE = null;
            } else {
                dest.indIEDest = TNFeInfNFeDestIndIEDest.Item1;
            }

            // SUFRAMA and e-mail are set only when present. The e-mail is only trimmed, with no
            // MaxLength applied here.
            if (!string.IsNullOrEmpty(notaFiscal.Destinatario.FiscalIds.Suframa)) {
                dest.ISUF = notaFiscal.Destinatario.FiscalIds.Suframa.NoSimbols().MaxLength(9).SafeTrim();
            }

            if (!string.IsNullOrEmpty(notaFiscal.Destinatario.Email)) {
                dest.email = notaFiscal.Destinatario.Email.SafeTrim();
            }

            return dest;
        }

        /// <summary>
        /// ContribuinteIsento gives Item2 and ContribuinteIcms gives Item1. Every other indicator
        /// gives Item9.
        /// </summary>
        private static TNFeInfNFeDestIndIEDest GetIndicadorIeDestinatario(NotaFiscal notaFiscal) {
            switch (notaFiscal.Destinatario.FiscalIds.IndicadorIeEnum) {
                case IndicadorIeEnum.ContribuinteIsento:
                return TNFeInfNFeDestIndIEDest.Item2;

                case IndicadorIeEnum.ContribuinteIcms:
                return TNFeInfNFeDestIndIEDest.Item1;

                default:
                return TNFeInfNFeDestIndIEDest.Item9;
            }
        }
        #endregion Private Methods

    }
}
#pragma warning restore 1591
