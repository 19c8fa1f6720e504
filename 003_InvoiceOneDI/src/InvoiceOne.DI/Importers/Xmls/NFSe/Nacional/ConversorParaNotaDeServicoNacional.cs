/*
 * Turns a national-standard NFS-e XML and its received-document record into an NfseImpressao print
 * model. ConverterPara stores the DocReceived in a field and deserializes the XML into TCNFSe.
 * ObterNotaFiscalServico then loads the company Entidade and fills each section of the model. The
 * provider data and all service and tax values come from the XML, while the taker data comes from
 * the Entidade. Small helpers turn enum codes into Portuguese labels, build addresses and phones,
 * and sum retained taxes.
 */
using System.Linq;
using Nampula.DI;
using Nampula.DI.B1.BusinessPartners;
using Nampula.DI.B1.Helpers;
using TaxOne.DI;
using TaxOne.DI.Entidades;
using TaxOne.DI.Impostos;
using TaxOne.DI.Servicos;
using TaxOne.Dominio.Nfse.Impressao;
using TaxOne.Sefaz;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Importers.Xmls.NFSe.Nacional
{
    public class ConversorParaNotaDeServicoNacional
    {     
        /// <summary>
        /// Holds the document from the latest ConverterPara call and is overwritten on each call.
        /// ObterNotaFiscalServico reads CompanyId, KeyNfe and Serial from it, so it must be set
        /// before that method runs.
        /// </summary>
        private DocReceived _docReceived;
        /// <summary>
        /// Entry point, and the only public member. It assigns _docReceived before anything else,
        /// because the conversion below reads the company id and the access key from it.
        /// </summary>
        public NfseImpressao ConverterPara(string conteudoDoXml, DocReceived docReceived)
        {
            _docReceived = docReceived;
            // Deserializes the whole XML into the TCNFSe tree that every helper below navigates.
            var nfeProc = SerializacaoDeXml.XmlStringParaClasse<TCNFSe>(conteudoDoXml);

            return ObterNotaFiscalServico(nfeProc);
        }

        private NfseImpressao ObterNotaFiscalServico(TCNFSe nfeProc)
        {
            // Loads the company Entidade by the document's CompanyId from "Entidades". It supplies
            // all Tomador fields and scopes the service-code lookup.
            var entidade = DBTaxOne.GetByKey<Entidade>(_docReceived.CompanyId, "Entidades");
            var codigoServico = ObterCodigoDeServico(entidade, nfeProc);
            // Formatted once and reused for ValoresTotais.ValorServico.
            var valorServico = nfeProc.infNFSe.DPS.infDPS.valores.vServPrest.vServ.To<string>().FormatValor();
            var totalAliquotaTributos= nfeProc.infNFSe.valores.vBC.To<string>().FormatValor();
            // True when tpRetISSQN is Item1, the code that ObterRetencaoDoIssqn labels "Não
            // Retido".
            var ehSemRetISSQNMun = nfeProc.infNFSe.DPS.infDPS.valores.trib.tribMun.tpRetISSQN == TSTipoRetISSQN.Item1;
            // The access key and the NFS-e number come from DocReceived rather than the XML.
            // TipoAmbiente converts the enum to its string form and then to int.
            var nfse = new NfseImpressao()
            {
                DadosNfse = new DadosNfse
                {
                    ChaveAcesso = _docReceived.KeyNfe,
                    DataHoraEmissaoDps = nfeProc.infNFSe.DPS.infDPS.dhEmi,
                    SerieDps = nfeProc.infNFSe.DPS.infDPS.serie,
                    NumeroDps = nfeProc.infNFSe.DPS.infDPS.nDPS.To<string>(),
                    DataHoraEmissaoNfse = nfeProc.infNFSe.dhProc,
                    CompetenciaNfse = nfeProc.infNFSe.DPS.infDPS.dCompet,
                    NumeroNfse = _docReceived.Serial,
                    QrCode = GetQrCode(_docReceived),
                    TipoAmbiente = nfeProc.infNFSe.DPS.infDPS.tpAmb.ParseEnumToString().To<int>()
                }
            };
            // The issuer identifier is emit.Item, taken unformatted. Municipio, Uf and Cep use ?.
            // on enderNac, so a missing national address gives nulls instead of throwing.
            nfse.Emitente = new Emitente
            {
                CnpjCpfNif = GetCpfCnpjNifTomador(nfeProc),
                InscricaoMunicipal = string.Empty,
                EmitenteNfse = "Prestador do Serviço",
                SimplesNacional = nfeProc.infNFSe.DPS.infDPS.prest.regTrib.opSimpNac.ParseEnumToString(),
                NomeRazaoSocial = nfeProc.infNFSe.emit.xNome,
                Email = nfeProc.infNFSe.emit?.email,
                Telefone = nfeProc.infNFSe.emit?.fone,
                Endereco = GetEndereco(nfeProc),
                Municipio = nfeProc.infNFSe.emit.enderNac?.cMun,
                Uf = nfeProc.infNFSe.emit.enderNac?.UF.ParseEnumToString(),
                Cep = nfeProc.infNFSe.emit.enderNac?.CEP.FormatarCep()
            };
            // Taker data comes entirely from the registered Entidade. The CNPJ and CEP are
            // formatted, and the email is lower-cased.
            nfse.Tomador = new Tomador
            {
                CnpjCpfNif = entidade.CNPJ.FormataCpfCnpj(),
                InscricaoMunicipal = entidade.IM,
                NomeRazaoSocial = entidade.RazaoSocial,
                Email = entidade.Email.SafeToLower(),
                Telefone = GetTelefoneEntidade(entidade),
                Endereco = GetEnderecoEntidade(entidade),
                Municipio = entidade.MunicipioDescricao,
                Uf = entidade.UF,
                Cep = entidade.CEP.FormatarCep()
            };
            // No intermediary is read from the XML, so every field is set to an empty string.
            nfse.Intermediario = new Intermediario
            {
                CnpjCpfNif = string.Empty,
                InscricaoMunicipal = string.Empty,
                NomeRazaoSocial = string.Empty,
                Email = string.Empty
            };
            // locPrest is an XML choice, and ItemElementName tells whether Item holds a
            // municipality code or a country code. With a municipality code, PaisPrestacao becomes
            // "Brasil"; with a country code, LocalPrestacao is null. The municipal description
            // comes from the local CodigoServico lookup, which may be an empty object.
            nfse.DadosServico = new DadosServico
            {
                LocalPrestacao = nfeProc.infNFSe.DPS.infDPS?.serv?.locPrest?.ItemElementName == ItemChoiceType1.cLocPrestacao ? nfeProc.infNFSe.DPS.infDPS.serv.locPrest.Item : null,
                PaisPrestacao = nfeProc.infNFSe.DPS.infDPS?.serv?.locPrest?.ItemElementName == ItemChoiceType1.cPaisPrestacao ? nfeProc.infNFSe.DPS.infDPS.serv.locPrest.Item : "Brasil",
                DescricaoCodigoTributacaoNacional = string.Empty,
                DescricaoCodigoTributacaoMunicipal = codigoServico.DescricaoServico,
                DescricaoDoServico = nfeProc.infNFSe.DPS?.infDPS?.serv?.cServ?.xDescServ,
            };
            // The ISSQN taxation and retention codes become text labels through the mapping
            // helpers. The base, rate and ISSQN amount come from the NFS-e level values, not from
            // the DPS.
            nfse.TributacaoMunicipal = new TributacaoMunicipal()
            {
                TributacaoDoIssqn = ObterTributacaoIssqn(nfeProc.infNFSe.DPS.infDPS.valores.trib.tribMun.tribISSQN),
                MunicipioIncidenciaIssqn = nfeProc.infNFSe.cLocIncid,
                RegimeEspecialDeTributacao = string.Empty,
                SuspensaoDaExigibilidadeDoIssqn = string.Empty,
                ValorServico = nfeProc.infNFSe.DPS.infDPS.valores?.vServPrest?.vServ.To<string>().FormatValor(),
                DescontoIncondicionado = nfeProc.infNFSe.DPS.infDPS.valores?.vDescCondIncond?.vDescIncond.To<string>().FormatValor(),
                TotalDeducoes = nfeProc.infNFSe.DPS.infDPS.valores?.vDedRed?.Item.To<string>().FormatValor(),
                BaseCalculoIssqn = nfeProc.infNFSe.valores?.vBC.To<string>()?.FormatValor(),
                AliquotaAplicada = nfeProc.infNFSe.valores?.pAliqAplic.To<string>()?.FormatValor(),
                IssqnApurado = nfeProc.infNFSe.valores?.vISSQN.To<string>()?.FormatValor(),
                RetencaoDoIssqn = ObterRetencaoDoIssqn(nfeProc.infNFSe.DPS.infDPS.valores.trib.tribMun.tpRetISSQN)
            };
            // Each federal value goes through a null-conditional chain, so a missing tribFed or
            // piscofins group yields null for that field.
            nfse.TributacaoFederal = new TributacaoFederal
            {
                Irrf = nfeProc.infNFSe.DPS?.infDPS?.valores?.trib?.tribFed?.vRetIRRF.To<string>()?.FormatValor(),
                Csll = nfeProc.infNFSe.DPS?.infDPS?.valores?.trib?.tribFed?.vRetCSLL.To<string>()?.FormatValor(),
                Pis = nfeProc.infNFSe.DPS?.infDPS?.valores?.trib?.tribFed?.piscofins?.vPis.To<string>()?.FormatValor(),
                Cofins = nfeProc.infNFSe.DPS?.infDPS?.valores?.trib?.tribFed?.piscofins?.vCofins.To<string>()?.FormatValor()
            };
            // The combined retention fields are computed by helpers. Each helper returns a dash,
            // "0.00" or null on its own terms when data is absent.
            nfse.ValoresTotais = new ValoresTotais
            {
                ValorServico = valorServico,
                DescontoCondicionado = nfeProc.infNFSe.DPS?.infDPS?.valores?.vDescCondIncond?.vDescCond.To<string>()?.FormatValor(),
                DescontoIncondicionado = nfeProc.infNFSe.DPS?.infDPS?.valores?.vDescCondIncond?.vDescIncond.To<string>()?.FormatValor(),
                IssqnRetido = ObterIssqnRetido(nfeProc, ehSemRetISSQNMun),
                IrrfCsllRetidos = ObterIrrfCsllRetidos(nfeProc),
                PisCofinsRetidos = ObterPisConfisRetidos(nfeProc),
                ValorLiquidoNfse = nfeProc?.infNFSe?.valores?.vLiq.To<string>()?.FormatValor()
            };

            return nfse;
        }

        /// <summary>
        /// Maps the four known retention codes to labels. Any other value falls back to "Não
        /// Retido", the same as Item1.
        /// </summary>
        private string ObterRetencaoDoIssqn(TSTipoRetISSQN tpRetISSQN)
        {
            switch (tpRetISSQN)
            {
                case TSTipoRetISSQN.Item1:
                    return "Não Retido";
                case TSTipoRetISSQN.Item2:
                    return "Retido pelo Tomador";
                case TSTipoRetISSQN.Item3:
                    return "Retido por intermediário";
                case TSTipoRetISSQN.Item4:
                    return "Retenção vinculada a regime especial";
                default:
                    return "Não Retido";
            }
        }

        /// <summary>
        /// Item1 (not retained) shows "-". Item2 shows the computed vISSQN, formatted without the
        /// To&lt;string&gt; step. Item3 and every other code show vTotalRet, the total retained
        /// amount.
        /// </summary>
        private static string ObterIssqnRetido(TCNFSe nfeProc, bool ehSemRetISSQNMun)
        {
            switch (nfeProc.infNFSe.DPS.infDPS.valores.trib.tribMun.tpRetISSQN)
            {
                case TSTipoRetISSQN.Item1:
                    return "-";
                case TSTipoRetISSQN.Item2:
                    return nfeProc.infNFSe.valores.vISSQN.FormatValor();
                case TSTipoRetISSQN.Item3:
                    return nfeProc.infNFSe?.valores?.vTotalRet.To<string>().FormatValor();
                default:
                    return nfeProc.infNFSe?.valores?.vTotalRet.To<string>().FormatValor();
            }
        }

        /// <summary>
        /// Returns null when the federal group is absent. If one of IRRF or CSLL is empty, only the
        /// other is formatted. Otherwise both are parsed and summed, e.g. IRRF 10.00 and CSLL 5.00
        /// give 15.00 before formatting.
        /// </summary>
        private static string ObterIrrfCsllRetidos(TCNFSe nfeProc)
        {
            var tribFed = nfeProc.infNFSe?.DPS?.infDPS?.valores?.trib?.tribFed;
            if (tribFed is null) return null;

            var irrf = tribFed.vRetIRRF.To<string>();
            var csll = tribFed.vRetCSLL.To<string>();
            if (string.IsNullOrEmpty(irrf)) return csll?.FormatValor();
            if (string.IsNullOrEmpty(csll)) return irrf.FormatValor();

            return (irrf.ParseDecimalXml() + csll.ParseDecimalXml()).To<string>().FormatValor();
        }

        /// <summary>
        /// Returns "0.00" when there is no PIS/COFINS group, or when tpRetPisCofins does not parse
        /// to 1. Otherwise PIS and COFINS are summed, e.g. 6.50 + 30.00 gives 36.50 before
        /// formatting.
        /// </summary>
        private static string ObterPisConfisRetidos(TCNFSe nfeProc)
        {
            var retencao = nfeProc.infNFSe?.DPS?.infDPS?.valores?.trib?.tribFed?.piscofins;
            if (retencao is null) return "0.00";

            var deveRetemPisConfis = retencao.tpRetPisCofins.ParseEnumTo<int>() == 1;
            if (!deveRetemPisConfis) return "0.00";

            var pis = retencao.vPis.ParseDecimalXml();
            var cofins = retencao.vCofins.ParseDecimalXml();

            return (pis + cofins).To<string>().FormatValor();
        }

        /// <summary>
        /// Appends street, number, district and complement, skipping empty parts, then upper-cases
        /// the result. Each part after the street carries its own leading ", ". If the street is
        /// empty but the number is present, the result starts with ", Nº".
        /// </summary>
        private string GetEnderecoEntidade(Entidade entidade)
        {
            string endereco = string.Empty;
            if (!string.IsNullOrEmpty(entidade.Endereco))
            {
                endereco += entidade.Endereco;
            }
            if (!string.IsNullOrEmpty(entidade.Numero))
            {
                endereco += $", Nº {entidade.Numero}";
            }
            if (!string.IsNullOrEmpty(entidade.Bairro))
            {
                endereco += $", {entidade.Bairro}";
            }
            if (!string.IsNullOrEmpty(entidade.Complemento))
            {
                endereco += $", {entidade.Complemento}";
            }

            return endereco.SafeToUpper();
        }

        /// <summary>
        /// Maps the four ISSQN taxation codes to labels. Unknown values fall back to "Não
        /// Incidência", the same as Item4.
        /// </summary>
        private string ObterTributacaoIssqn(TSTribISSQN tribISSQN)
        {
            switch (tribISSQN)
            {
                case TSTribISSQN.Item1:
                    return "Operação tributável";
                case TSTribISSQN.Item2:
                    return "Imunidade";
                case TSTribISSQN.Item3:
                    return "Exportação de serviço";
                case TSTribISSQN.Item4:
                    return "Não Incidência";
                default:
                    return "Não Incidência";
            }
        }

        /// <summary>
        /// With an area code the result is "(DDD) number". Without one, only Fone is returned,
        /// which may be null.
        /// </summary>
        private string GetTelefoneEntidade(Entidade entidade)
        {
            if (!string.IsNullOrEmpty(entidade.FoneDDD))
            {
                return $"({entidade.FoneDDD}) {entidade.Fone}";
            }
            return entidade.Fone;
        }

        /// <summary>
        /// String interpolation turns null parts into empty strings, which the Where filter then
        /// drops. The remaining parts are joined with ", ". UF is interpolated directly, so it
        /// shows the enum member's name, unlike the ParseEnumToString call used for Emitente.Uf.
        /// </summary>
        private string GetEndereco(TCNFSe nfeProc)
        {
            var endereco = string.Empty;
            endereco += string.Join(", ", new[]
                        {
                            $"{nfeProc.infNFSe.emit.enderNac?.xLgr}",
                            $"{nfeProc.infNFSe.emit.enderNac?.nro}",
                            $"{nfeProc.infNFSe.emit.enderNac?.xBairro}",
                            $"{nfeProc.infNFSe.emit.enderNac?.CEP}",
                            $"{nfeProc.infNFSe.emit.enderNac?.UF}"
                        }.Where(parte => !string.IsNullOrEmpty(parte)));
            return endereco;
        }

        private string GetTelefone(BusinessPartner tomador)
        {
            if (!string.IsNullOrEmpty(tomador.Phone1))
            {
                return $"({tomador.Phone1}) {tomador.Phone2}";
            }

            return tomador.Phone2;
        }

        /// <summary>
        /// Returns the issuer's identifier choice element as is. It is used for
        /// Emitente.CnpjCpfNif, not for the Tomador.
        /// </summary>
        private string GetCpfCnpjNifTomador(TCNFSe nfeProc)
        {
            return nfeProc.infNFSe.emit.Item;
        }

        /// <summary>
        /// Builds only the query-string part of the QR code, with no host. For a key K it yields
        /// "?tpc=1&amp;chave=K".
        /// </summary>
        private string GetQrCode(DocReceived docReceived)
        {
            var chave = docReceived.KeyNfe;
            
            var url = @"?tpc=1&chave=" + chave;
            return url;
        }
        
        private object ObterCategoriaImposto(Entidade entidade, TipoImpostoEnum tipoImposto)
        {
            var categoriaImpostos = DBTaxOne.CreateObject<EntidadeCategoriaImposto>();
            var query = new TableQuery(categoriaImpostos);
            query.Where.Add(new QueryParam(categoriaImpostos.Collumns[EntidadeCategoriaImposto.FieldsName.TipoImpostoId], tipoImposto.To<int>()));
            query.Where.Add(new QueryParam(categoriaImpostos.Collumns[EntidadeCategoriaImposto.FieldsName.EntidadeId], entidade.ID));

            var categoriaImposto = categoriaImpostos.FillCollection<EntidadeCategoriaImposto>(query);

            return categoriaImposto.IsEmpty() ? 0 : categoriaImposto.First().CategoriaImpostoId;
        }

        /// <summary>
        /// Looks up CodigoServico rows whose ItemCode equals the XML's cTribNac for this Entidade
        /// and takes the first match. When nothing matches, it returns a new empty CodigoServico,
        /// so the caller's DescricaoServico read does not hit a null reference.
        /// </summary>
        private CodigoServico ObterCodigoDeServico(Entidade entidade, TCNFSe nfeProc)
        {
            var codigoServico = DBTaxOne.CreateObject<CodigoServico>();
            var query = new TableQuery(codigoServico);

            var cItemListaServ = nfeProc.infNFSe.DPS.infDPS.serv.cServ.cTribNac;

            query.Where.Add(new QueryParam(codigoServico.Collumns[CodigoServico.FieldsName.ItemCode], cItemListaServ));
            query.Where.Add(new QueryParam(codigoServico.Collumns[CodigoServico.FieldsName.EntidadeId], entidade.ID));

            var codigosServico = codigoServico.FillCollection<CodigoServico>(query);
            var codigoServicoObj = codigosServico.FirstOrDefault();

            if (codigoServicoObj is null) return new CodigoServico();

            return codigoServicoObj;
        }

        private BusinessPartnerAddress ObterEnderecoTomador(BusinessPartner tomador, Entidade entidade)
        {
            var enderecosTomador = B1Helper.GetBusinessPartnerAddress(tomador.CardCode,
                eAdresType.atBillTo, entidade.CompanyDb);
            if (enderecosTomador.Any())
            {
                return enderecosTomador
                    .FirstOrDefault(c => c.Address == tomador.BillToDef) ?? enderecosTomador.First();
            }

            return new BusinessPartnerAddress();
        }

        private BusinessPartnerFiscalID ObterInformacoesFiscaisTomador(BusinessPartner tomador, Entidade entidade)
        {
            return B1Helper.GetBusinessPartnerFiscalId(tomador.CardCode, entidade.CompanyDb);
        }

        private BusinessPartner ObterTomador(Entidade entidade)
        {
            if (string.IsNullOrEmpty(_docReceived.CardCode)) return new BusinessPartner();

            return B1Helper.GetBusinessPartner(_docReceived.CardCode, entidade.CompanyDb);
        }
    }
}
