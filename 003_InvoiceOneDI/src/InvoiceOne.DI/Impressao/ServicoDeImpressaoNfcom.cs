/*
 * Turns an authorized NFCom processing XML into a printed invoice through FastReport.
 * ObterNfComProc deserializes the XML into the generated nfcomProc schema classes and rebuilds it,
 * group by group, as the NfcomProc print model. Along the way numbers, dates, documents and
 * addresses become display strings. Most absent optional groups become empty strings, zeros or the
 * "0,00" placeholder, but a few become null (imposto on gRessarc items, FUNTTEL, FUST, gFat,
 * gFatCentral). ObterParametrosImpressao wraps the model with a layout stream. ObterReport loads
 * that layout, registers the model as the report's single data row and prepares the report, and
 * GerarPdf exports the prepared report into a new memory stream.
 */
using FastReport;
using FastReport.Data;
using FastReport.Export.Pdf;
using InvoiceOne.DI.Importers.Xmls.NFCom;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TaxOne.Dominio.Nfcom.Impressoes;
using TaxOne.Dominio.Nfcom.Sefaz;
using TaxOne.Sefaz;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Impressao
{
    /// <summary>
    /// No method writes to any field, so each call builds its result only from its arguments and
    /// one instance can print several invoices in turn.
    /// </summary>
    public class ServicoDeImpressaoNfcom
    {
        private readonly IConversoresDeXmlDaNfcom _conversorDeXml;
        /// <summary>
        /// Date text used for both contract dates when the XML has no assinante group. It is
        /// DateTime.MinValue written day/month/year.
        /// </summary>
        private const string DATA_PADRAO_VAZIA = "01/01/0001";
        /// <summary>
        /// Zero in decimal-comma form. Absent amount and rate fields get this value so the layout
        /// prints "0,00" rather than a blank.
        /// </summary>
        private const string VALOR_PADRAO_ZERADO_DANFE = "0,00";
        /// <summary>
        /// Name of the data source that holds the print model. RegisterData and GetDataSource below
        /// both use it, and the layout's data bindings must refer to the same name.
        /// </summary>
        private const string NOME_DA_FONT_DE_DADOS_NO_RELATORIO = "NfcomProc";

        /// <summary>
        /// Builds the input that ObterReport and GerarPdf need. Cancelada is always false here.
        /// VersaoSchema copies the version attribute of the processing document, and the layout
        /// stream is stored as given, without copying or rewinding.
        /// </summary>
        public ParametrosDeImpressao ObterParametrosImpressao(string xmlProc, MemoryStream layout)
        {
            var nfcomProc = ObterNfComProc(xmlProc);

            return new ParametrosDeImpressao
            {
                Cancelada = false,
                VersaoSchema = nfcomProc.versao,
                Layout = layout,
                NfcomProc = nfcomProc
            };
        }

        /// <summary>
        /// Deserializes the XML and maps the three parts the layout reads: the invoice body, the
        /// supplementary QR code group and the authorization protocol. NFCom, infNFCom and
        /// protNFCom are dereferenced without checks, so the input must be a complete processing
        /// document that includes the protocol.
        /// </summary>
        public NfcomProc ObterNfComProc(string procXml)
        {
            // The result is the generated schema type, whose members mirror the XML element names.
            // Everything below reads from it and never writes back.
            var nfcomProcImportado = SerializacaoDeXml.XmlStringParaClasse<nfcomProc>(procXml);
            // Only the infNFCom body is taken here. infNFComSupl is read separately from the same
            // NFCom element a few lines below.
            var nfcom = nfcomProcImportado.NFCom.infNFCom;

            return new NfcomProc
            {
                NFCom = new Nfcom
                {
                    infNFCom = ObterInfNFCom(nfcom),
                    infNFComSupl = ObterInfNFComSupl(nfcomProcImportado.NFCom.infNFComSupl)
                },
                protNFCom = ObterProtNFCom(nfcomProcImportado.protNFCom),
                versao = nfcomProcImportado.versao
            };
        }

        /// <summary>
        /// Returns a new MemoryStream with the exported PDF. The caller owns the stream and is
        /// responsible for disposing it. The layout actually loaded is the one carried in
        /// parametrosDeImpressao (see ObterReport).
        /// </summary>
        public MemoryStream GerarPdf(MemoryStream arquivoDeLayout, ParametrosDeImpressao parametrosDeImpressao)
        {
            var relatorio = ObterReport(arquivoDeLayout, parametrosDeImpressao);
            var pdfStream = new MemoryStream();

            // Export runs on the already prepared pages, so this call only renders pages and does
            // not evaluate data again.
            relatorio.Export(new PDFExport(), pdfStream);

            return pdfStream;
        }

        /// <summary>
        /// Returns a prepared report, so a caller can preview it or export it to a format other
        /// than PDF. The steps run in a fixed order: load the layout, then register the data, then
        /// Prepare. Prepare evaluates the layout against the registered source, so the data must be
        /// in place before it runs. Prepare(false) builds fresh prepared pages instead of appending
        /// to earlier ones.
        /// </summary>
        public Report ObterReport(MemoryStream arquivoDeLayout, ParametrosDeImpressao parametrosDeImpressao)
        {
            var relatorio = new Report();

            // The layout is read from parametrosDeImpressao.Layout, starting at the stream's
            // current position.
            relatorio.Load(parametrosDeImpressao.Layout);
            PreencherReportParaNfcom(relatorio, parametrosDeImpressao);

            relatorio.Prepare(false);
            return relatorio;
        }

        /// <summary>
        /// Wraps the single NfcomProc in a one-element list, so a data band bound to the source
        /// iterates exactly once. BrowsableOnly limits the exposed members to browsable properties.
        /// The value 20 is the maximum nesting depth FastReport walks. That depth is enough for
        /// paths such as NFCom.infNFCom.det.imposto.ICMS00.vICMS, which is six levels below the
        /// root.
        /// </summary>
        private void PreencherReportParaNfcom(Report relatorio, ParametrosDeImpressao parametrosDeImpressao)
        {
            relatorio.RegisterData
            (
                new List<NfcomProc>
                {
                    parametrosDeImpressao.NfcomProc
                },
                NOME_DA_FONT_DE_DADOS_NO_RELATORIO,
                BOConverterFlags.BrowsableOnly,
                20
            );

            // Registered sources are not enabled by default. Without this line the prepared report
            // would not take rows from the model.
            relatorio.GetDataSource(NOME_DA_FONT_DE_DADOS_NO_RELATORIO).Enabled = true;
            // Passes the Cancelada flag to the layout as a report parameter of the same name.
            relatorio.SetParameterValue("Cancelada", parametrosDeImpressao.Cancelada);
        }

        /// <summary>
        /// Maps the authorization protocol. infFisco is optional and handled in its own method;
        /// versao is copied unchanged.
        /// </summary>
        private ProtNFCom ObterProtNFCom(TProtNFCom protNFCom)
        {
            return new ProtNFCom
            {
                infFisco = ObterInfFisco(protNFCom),
                infProt = ObterInfProt(protNFCom),
                versao = protNFCom.versao
            };
        }

        /// <summary>
        /// Copies the protocol details as display text. The access key goes through
        /// FormataChaveAcesso with a space as separator. The receipt timestamp goes through
        /// ToDateTimePtBr, tpAmb is converted to an int through its enum, and xMotivo goes through
        /// ToStringEmpty. infProt itself is dereferenced without a check, so it must be present.
        /// </summary>
        private InfProt ObterInfProt(TProtNFCom protNFCom)
        {
            var protNFComInfProt = protNFCom.infProt;

            return new InfProt
            {
                chNFCom = protNFComInfProt.chNFCom.FormataChaveAcesso(" "),
                cStat = protNFComInfProt.cStat,
                dhRecbto = protNFComInfProt.dhRecbto.ToDateTimePtBr(),
                digVal = Convert.ToString(protNFComInfProt.digVal),
                Id = protNFComInfProt.Id,
                nProt = protNFComInfProt.nProt,
                tpAmb = protNFComInfProt.tpAmb.ParseEnumTo<int>(),
                verAplic = protNFComInfProt.verAplic,
                xMotivo = protNFComInfProt.xMotivo.ToStringEmpty()
            };
        }

        /// <summary>
        /// The fiscal message group is optional. When it is missing, both fields are empty strings,
        /// so the layout never binds to null here. When it is present, the two values are copied
        /// unchanged.
        /// </summary>
        private InfFisco ObterInfFisco(TProtNFCom protNFCom)
        {
            if (protNFCom.infFisco == null)
            {
                return new InfFisco
                {
                    cMsg = string.Empty,
                    xMsg = string.Empty
                };
            }
            else
            {
                return new InfFisco
                {
                    cMsg = protNFCom.infFisco.cMsg,
                    xMsg = protNFCom.infFisco.xMsg
                };
            }
        }

        /// <summary>
        /// Returns an empty QR code text when the group is null or its qrCodNFCom is null or empty.
        /// Otherwise every occurrence of "?p=" is removed before printing, so "abc?p=123" prints as
        /// "abc123".
        /// </summary>
        private InfNFComSupl ObterInfNFComSupl(TNFComInfNFComSupl infNFComSupl)
        {
            if (string.IsNullOrEmpty(infNFComSupl?.qrCodNFCom))
            {
                return new InfNFComSupl
                {
                    qrCodNFCom = string.Empty
                };
            }
            else
            {
                // Replace removes all occurrences, not just the first. ToStringEmpty then runs on
                // the result.
                return new InfNFComSupl
                {
                    qrCodNFCom = infNFComSupl.qrCodNFCom.Replace("?p=", "").ToStringEmpty()
                };
            }
        }

        /// <summary>
        /// Builds the invoice body by handing each group to its own mapper, which reads infNFCom
        /// directly; infNFCom must therefore be non-null. Logo is always null from this path. gFat
        /// and gFatCentral both inspect the same Item choice, and each returns null unless Item
        /// holds its own type.
        /// </summary>
        private InfNFCom ObterInfNFCom(TNFComInfNFCom infNFCom)
        {
            return new InfNFCom
            {
                assinante = ObterAssinante(infNFCom),
                autXML = ObterAutXml(infNFCom),
                dest = ObterDest(infNFCom),
                det = ObterDet(infNFCom),
                emit = ObterEmit(infNFCom),
                gCofat = ObterGCofat(infNFCom),
                gFat = ObterGFat(infNFCom),
                gFatCentral = ObterGFatCentral(infNFCom),
                gFidelidade = ObterGFidelidade(infNFCom),
                gRespTec = ObterGRespTec(infNFCom),
                gSub = ObterGSub(infNFCom),
                Id = infNFCom.Id,
                ide = ObterIde(infNFCom),
                infAdic = ObterInfAdic(infNFCom),
                Logo = null,
                total = ObterTotal(infNFCom),
                versao = infNFCom.versao
            };
        }

        /// <summary>
        /// Maps the subscriber group. When the XML has none, it returns a placeholder with zero
        /// codes, empty strings and DATA_PADRAO_VAZIA dates, so every subscriber field in the
        /// layout still has a value.
        /// </summary>
        private Assinante ObterAssinante(TNFComInfNFCom infNFCom)
        {
            if (infNFCom.assinante != null)
            {
                var assinante = new Assinante();

                // The additional UF code is converted only when it is present and non-empty.
                // Otherwise cUFAdic keeps the Assinante default.
                if (infNFCom.assinante.cUFAdic != null && infNFCom.assinante.cUFAdic.Any())
                {
                    assinante.cUFAdic = infNFCom.assinante.cUFAdic.To<int>();
                }

                // The principal UF is required once the group exists. It and the contract dates
                // are converted without null checks.
                assinante.cUFPrinc = infNFCom.assinante.cUFPrinc.To<int>();
                assinante.dContratoFim = infNFCom.assinante.dContratoFim.ToDateTimePtBr();
                assinante.dContratoIni = infNFCom.assinante.dContratoIni.ToDateTimePtBr();
                assinante.iCodAssinante = infNFCom.assinante.iCodAssinante;
                assinante.nContrato = infNFCom.assinante.nContrato;

                // NroTermAdic is turned into text through interpolation. When it is null, the
                // property keeps its default.
                if (infNFCom.assinante.NroTermAdic != null)
                {
                    assinante.NroTermAdic = $"{infNFCom.assinante.NroTermAdic}";
                }

                assinante.NroTermPrinc = infNFCom.assinante.NroTermPrinc;
                // Both type fields go through their enums to ints, the same treatment the rest of
                // the file gives to coded values.
                assinante.tpAssinante = infNFCom.assinante.tpAssinante.ParseEnumTo<int>();
                assinante.tpServUtil = infNFCom.assinante.tpServUtil.ParseEnumTo<int>();

                return assinante;
            }

            return new Assinante
            {
                cUFAdic = 0,
                cUFPrinc = 0,
                dContratoFim = DATA_PADRAO_VAZIA,
                dContratoIni = DATA_PADRAO_VAZIA,
                iCodAssinante = string.Empty,
                nContrato = string.Empty,
                NroTermAdic = string.Empty,
                NroTermPrinc = string.Empty,
                tpAssinante = 0,
                tpServUtil = 0
            };
        }

        /// <summary>
        /// Only the first authorized-download entry is printed. A CPF choice fills CPF and any
        /// other choice fills CNPJ, leaving the other field empty. A null list gives two empty
        /// strings.
        /// </summary>
        private AutXML ObterAutXml(TNFComInfNFCom infNFCom)
        {
            if (infNFCom.autXML == null)
            {
                return new AutXML
                {
                    CNPJ = string.Empty,
                    CPF = string.Empty
                };
            }

            var cnpj = string.Empty;
            var cpf = string.Empty;

            // Index 0 assumes the list has at least one element. The null case has already
            // returned above.
            if (infNFCom.autXML?[0].ItemElementName == ItemChoiceType3.CPF)
            {
                cpf = infNFCom.autXML?[0].Item;
            }
            else
            {
                cnpj = infNFCom.autXML?[0].Item;
            }

            return new AutXML
            {
                CNPJ = cnpj.ToStringEmpty(),
                CPF = cpf.ToStringEmpty()
            };
        }

        /// <summary>
        /// Sorts the destination identifier by its choice element. idOutros is kept raw, while CPF
        /// and CNPJ go through FormataCpfCnpj. The other two fields stay empty, and a choice
        /// matching none of the cases leaves all three empty. dest and dest.enderDest are
        /// dereferenced directly, so both are required.
        /// </summary>
        private Dest ObterDest(TNFComInfNFCom infNFCom)
        {
            string cnpj = string.Empty;
            string cpf = string.Empty;
            string outros = string.Empty;

            switch (infNFCom.dest.ItemElementName)
            {
                case ItemChoiceType.idOutros:
                    outros = infNFCom.dest.Item;
                    break;
                case ItemChoiceType.CPF:
                    // CPF and CNPJ share one formatter, which receives the raw digits from the
                    // XML.
                    cpf = infNFCom.dest.Item.FormataCpfCnpj();
                    break;
                case ItemChoiceType.CNPJ:
                    cnpj = infNFCom.dest.Item.FormataCpfCnpj();
                    break;
            }

            // The IE is formatted with FormatarInscricaoEstadual using the UF of the destination
            // address, so that address's UF must be available.
            return new Dest
            {
                CNPJ = cnpj.ToStringEmpty(),
                CPF = cpf.ToStringEmpty(),
                enderDest = ObterEnderDest(infNFCom),
                idOutros = outros.ToStringEmpty(),
                IE = infNFCom.dest.IE.FormatarInscricaoEstadual(infNFCom.dest.enderDest.UF).ToStringEmpty(),
                IM = infNFCom.dest.IM.ToStringEmpty(),
                indIEDest = infNFCom.dest.indIEDest.ParseEnumTo<int>(),
                xNome = infNFCom.dest.xNome.ToStringEmpty()
            };
        }

        /// <summary>
        /// Copies the destination address. The CEP is formatted with FormatarCep, and the remaining
        /// fields, including country code and name, pass through ToStringEmpty.
        /// </summary>
        private EnderDest ObterEnderDest(TNFComInfNFCom infNFCom)
        {
            var endeDest = infNFCom.dest.enderDest;

            return new EnderDest
            {
                CEP = endeDest.CEP.FormatarCep(),
                cMun = endeDest.cMun.ToStringEmpty(),
                cPais = endeDest.cPais.ToStringEmpty(),
                email = endeDest.email.ToStringEmpty(),
                fone = endeDest.fone.ToStringEmpty(),
                nro = endeDest.nro.ToStringEmpty(),
                UF = endeDest.UF.ToStringEmpty(),
                xBairro = endeDest.xBairro.ToStringEmpty(),
                xCpl = endeDest.xCpl.ToStringEmpty(),
                xLgr = endeDest.xLgr.ToStringEmpty(),
                xMun = endeDest.xMun.ToStringEmpty(),
                xPais = endeDest.xPais.ToStringEmpty()
            };
        }

        /// <summary>
        /// Builds one Det per XML item, in document order. det must be non-null; an empty array
        /// yields an empty list. indNFComAntPapelFatCentral is always empty from this mapping.
        /// </summary>
        private List<Det> ObterDet(TNFComInfNFCom infNFCom)
        {
            var det = new List<Det>();

            // Each item is mapped independently, so the presence of gRessarc changes the imposto
            // and prod output of that item only.
            foreach (var infNFComDet in infNFCom.det)
            {
                det.Add(new Det
                {
                    chNFComAnt = infNFComDet.chNFComAnt.ToStringEmpty(),
                    gProcRef = ObterGProcRef(infNFComDet),
                    gRessarc = ObterGRessarc(infNFComDet),
                    imposto = ObterImposto(infNFComDet),
                    indNFComAntPapelFatCentral = string.Empty,
                    infAdProd = infNFComDet.infAdProd.ToStringEmpty(),
                    nItem = infNFComDet.nItem.ToStringEmpty(),
                    nItemAnt = infNFComDet.nItemAnt.ToStringEmpty(),
                    prod = ObterProd(infNFComDet)
                });
            }

            return det;
        }

        /// <summary>
        /// Maps an item's process reference. When it is absent, the process is empty and every
        /// amount and rate is "0,00". When it is present, each value goes through FormatValorNFCom,
        /// and the process comes from the first gProc entry via ObterGproc.
        /// </summary>
        private GProcRef ObterGProcRef(TNFComInfNFComDet det)
        {
            if (det.gProcRef == null)
            {
                return new GProcRef
                {
                    gProc = new GProc
                    {
                        nProcesso = string.Empty,
                        tpProc = 0
                    },
                    indDevolucao = 0,
                    pICMS = VALOR_PADRAO_ZERADO_DANFE,
                    qFaturada = VALOR_PADRAO_ZERADO_DANFE,
                    vBC = VALOR_PADRAO_ZERADO_DANFE,
                    vCOFINS = VALOR_PADRAO_ZERADO_DANFE,
                    vDesc = VALOR_PADRAO_ZERADO_DANFE,
                    vFCP = VALOR_PADRAO_ZERADO_DANFE,
                    vICMS = VALOR_PADRAO_ZERADO_DANFE,
                    vItem = VALOR_PADRAO_ZERADO_DANFE,
                    vOutro = VALOR_PADRAO_ZERADO_DANFE,
                    vPIS = VALOR_PADRAO_ZERADO_DANFE,
                    vProd = VALOR_PADRAO_ZERADO_DANFE
                };
            }
            else
            {
                return new GProcRef
                {
                    gProc = ObterGproc(det),
                    indDevolucao = det.gProcRef.indDevolucao.ParseEnumTo<int>(),
                    pICMS = det.gProcRef.pICMS.FormatValorNFCom(),
                    qFaturada = det.gProcRef.qFaturada.FormatValorNFCom(),
                    vBC = det.gProcRef.vBC.FormatValorNFCom(),
                    vCOFINS = det.gProcRef.vCOFINS.FormatValorNFCom(),
                    vDesc = det.gProcRef.vDesc.FormatValorNFCom(),
                    vFCP = det.gProcRef.vFCP.FormatValorNFCom(),
                    vICMS = det.gProcRef.vICMS.FormatValorNFCom(),
                    vItem = det.gProcRef.vItem.FormatValorNFCom(),
                    vOutro = det.gProcRef.vOutro.FormatValorNFCom(),
                    vPIS = det.gProcRef.vPIS.FormatValorNFCom(),
                    vProd = det.gProcRef.vProd.FormatValorNFCom()
                };
            }
        }

        /// <summary>
        /// Uses only the first process entry. When gProcRef, its gProc list, or that list's
        /// contents are missing, it returns an empty process number with type 0. The gProcRef null
        /// test repeats the caller's guard, so the method also works when called on its own.
        /// </summary>
        private GProc ObterGproc(TNFComInfNFComDet det)
        {
            if (det.gProcRef != null && det.gProcRef.gProc != null && det.gProcRef.gProc.Any())
            {
                return new GProc
                {
                    nProcesso = det.gProcRef.gProc[0].nProcesso,
                    tpProc = det.gProcRef.gProc[0].tpProc.ParseEnumTo<int>()
                };
            }

            return new GProc
            {
                nProcesso = string.Empty,
                tpProc = 0
            };
        }

        /// <summary>
        /// Maps the gRessarc group, or empty strings and type 0 when it is absent. Whether this
        /// group is present also decides how ObterImposto and ObterProd treat the same item.
        /// </summary>
        private GRessarc ObterGRessarc(TNFComInfNFComDet det)
        {
            if (det.gRessarc == null)
            {
                return new GRessarc
                {
                    dRef = string.Empty,
                    nProcesso = string.Empty,
                    nProtReclama = string.Empty,
                    tpRessarc = 0,
                    xObs = string.Empty
                };
            }

            return new GRessarc
            {
                dRef = det.gRessarc.dRef.ToStringEmpty(),
                nProcesso = det.gRessarc.nProcesso.ToStringEmpty(),
                nProtReclama = det.gRessarc.nProtReclama.ToStringEmpty(),
                tpRessarc = det.gRessarc.tpRessarc.ParseEnumTo<int>(),
                xObs = det.gRessarc.xObs.ToStringEmpty()
            };
        }

        /// <summary>
        /// An item with gRessarc gets a null tax block, so layout rows for such items must tolerate
        /// a null imposto. Otherwise every ICMS variant slot is filled: variants found in Items
        /// carry their values and the rest get zero placeholders. FUNTTEL and FUST become null when
        /// absent.
        /// </summary>
        private Imposto ObterImposto(TNFComInfNFComDet det)
        {
            if (det.gRessarc != null)
            {
                return null;
            }

            return new Imposto
            {
                COFINS = ObterCofins(det),
                FUNTTEL = ObterFunttel(det),
                FUST = ObterFust(det),
                ICMS00 = ObterIcms00(det),
                ICMS20 = ObterIcms20(det),
                ICMS40 = ObterIcms40(det),
                ICMS51 = ObterIcms51(det),
                ICMS90 = ObterIcms90(det),
                ICMSSN = ObterIcmsSn(det),
                ICMSUFDest = ObterIcmsUfDest(det),
                indSemCST = ObterIndSemCst(det),
                PIS = ObterPis(det),
                retTrib = ObterRetTrib(det)
            };
        }

        /// <summary>
        /// COFINS has no null check, so every item without gRessarc must carry a COFINS group. CST
        /// goes through its enum to an int, and the three amounts are formatted.
        /// </summary>
        private Cofins ObterCofins(TNFComInfNFComDet det)
        {
            return new Cofins
            {
                CST = det.imposto.COFINS.CST.ParseEnumTo<int>(),
                pCOFINS = det.imposto.COFINS.pCOFINS.FormatValorNFCom(),
                vBC = det.imposto.COFINS.vBC.FormatValorNFCom(),
                vCOFINS = det.imposto.COFINS.vCOFINS.FormatValorNFCom()
            };
        }

        /// <summary>
        /// Unlike most groups in this file, FUNTTEL yields null rather than zeros when absent.
        /// </summary>
        private Funtel ObterFunttel(TNFComInfNFComDet det)
        {
            if (det.imposto.FUNTTEL == null)
            {
                return null;
            }

            return new Funtel
            {
                pFUNTTEL = det.imposto.FUNTTEL.pFUNTTEL.FormatValorNFCom(),
                vBC = det.imposto.FUNTTEL.vBC.FormatValorNFCom(),
                vFUNTTEL = det.imposto.FUNTTEL.vFUNTTEL.FormatValorNFCom()
            };
        }

        /// <summary>
        /// Same null-when-absent rule as FUNTTEL.
        /// </summary>
        private Fust ObterFust(TNFComInfNFComDet det)
        {
            if (det.imposto.FUST == null)
            {
                return null;
            }

            return new Fust
            {
                pFUST = det.imposto.FUST.pFUST.FormatValorNFCom(),
                vBC = det.imposto.FUST.vBC.FormatValorNFCom(),
                vFUST = det.imposto.FUST.vFUST.FormatValorNFCom()
            };
        }

        /// <summary>
        /// Finds an ICMS00 entry in the Items choice array by exact runtime type and uses the first
        /// match. The printed vICMS is vICMS plus vFCP, and the printed pICMS is pICMS plus pFCP,
        /// while vFCP and pFCP are still printed separately. For example, vICMS "100.00" with vFCP
        /// "2.00" gives "102.00", and pICMS "18.00" with pFCP "2.00" gives "20.00"; both then pass
        /// through FormatValorNFCom.
        /// </summary>
        private Icms00 ObterIcms00(TNFComInfNFComDet det)
        {
            // The comparison uses GetType() ==, so a subclass of the ICMS00 type would not match.
            var informacoesIcms = from c in det.imposto.Items
                                  where c.GetType() == typeof(TNFComInfNFComDetImpostoICMS00)
                                  select c;

            if (informacoesIcms.Any())
            {
                var icms00 = informacoesIcms.First() as TNFComInfNFComDetImpostoICMS00;

                decimal valorIcms = ObterValorICMS00(icms00);
                decimal valorFcp = ObterValorFCP00(icms00);
                // Invariant culture keeps "." as the decimal point, so FormatValorNFCom receives
                // the same notation the XML values use.
                string total = (valorIcms + valorFcp).ToString(System.Globalization.CultureInfo.InvariantCulture);

                decimal aliquotaIcms = ObterAliquotaICMS00(icms00);
                decimal aliquotaFcp = ObterAliquotaFCP00(icms00);
                string totalAliquota = (aliquotaIcms + aliquotaFcp).ToString(System.Globalization.CultureInfo.InvariantCulture);

                return new Icms00
                {
                    CST = icms00.CST.ParseEnumTo<int>(),
                    pFCP = icms00.pFCP.FormatValorNFCom(),
                    pICMS = totalAliquota.FormatValorNFCom(),
                    vBC = icms00.vBC.FormatValorNFCom(),
                    vFCP = icms00.vFCP.FormatValorNFCom(),
                    vICMS = total.FormatValorNFCom()
                };
            }

            // No ICMS00 in this item: CST 0 and every value "0,00".
            return new Icms00
            {
                CST = 0,
                pFCP = VALOR_PADRAO_ZERADO_DANFE,
                pICMS = VALOR_PADRAO_ZERADO_DANFE,
                vBC = VALOR_PADRAO_ZERADO_DANFE,
                vFCP = VALOR_PADRAO_ZERADO_DANFE,
                vICMS = VALOR_PADRAO_ZERADO_DANFE
            };
        }

        /// <summary>
        /// Parses with invariant culture and currency style, which accepts a "." decimal point,
        /// thousands separators and a sign. A null, empty or unparseable value counts as 0, so the
        /// ICMS+FCP sum still works when FCP is missing. Every parsing helper below follows this
        /// same rule.
        /// </summary>
        private decimal ObterValorICMS00(TNFComInfNFComDetImpostoICMS00 icms00Type)
        {
            if (!decimal.TryParse(icms00Type.vICMS, System.Globalization.NumberStyles.Currency, System.Globalization.CultureInfo.InvariantCulture, out decimal valorIcms))
            {
                valorIcms = 0;
            }
            return valorIcms;
        }

        /// <summary>
        /// Reads vFCP under the same rule; a missing FCP value adds nothing to the total.
        /// </summary>
        private decimal ObterValorFCP00(TNFComInfNFComDetImpostoICMS00 icms00Type)
        {
            if (!decimal.TryParse(icms00Type.vFCP, System.Globalization.NumberStyles.Currency, System.Globalization.CultureInfo.InvariantCulture, out decimal valorFcp))
            {
                valorFcp = 0;
            }
            return valorFcp;
        }

        private decimal ObterAliquotaICMS00(TNFComInfNFComDetImpostoICMS00 icms00Type)
        {
            if (!decimal.TryParse(icms00Type.pICMS, System.Globalization.NumberStyles.Currency, System.Globalization.CultureInfo.InvariantCulture, out decimal aliquotaIcms))
            {
                aliquotaIcms = 0;
            }
            return aliquotaIcms;
        }

        /// <summary>
        /// Reads pFCP; with no FCP rate, the printed pICMS equals the plain ICMS rate.
        /// </summary>
        private decimal ObterAliquotaFCP00(TNFComInfNFComDetImpostoICMS00 icms00Type)
        {
            if (!decimal.TryParse(icms00Type.pFCP, System.Globalization.NumberStyles.Currency, System.Globalization.CultureInfo.InvariantCulture, out decimal aliquotaFcp))
            {
                aliquotaFcp = 0;
            }
            return aliquotaFcp;
        }

        /// <summary>
        /// Same summing as ICMS00: the printed vICMS and pICMS are ICMS-plus-FCP sums. pRedBC,
        /// vICMSDeson and cBenef are copied through their formatters.
        /// </summary>
        private Icms20 ObterIcms20(TNFComInfNFComDet det)
        {
            var informacoesIcms = from c in det.imposto.Items
                                  where c.GetType() == typeof(TNFComInfNFComDetImpostoICMS20)
                                  select c;

            if (informacoesIcms.Any())
            {
                var icms20 = informacoesIcms.First() as TNFComInfNFComDetImpostoICMS20;

                decimal valorIcms = ObterValorICMS20(icms20);
                decimal valorFcp = ObterValorFCP20(icms20);
                string total = (valorIcms + valorFcp).ToString(System.Globalization.CultureInfo.InvariantCulture);

                decimal aliquotaIcms = ObterAliquotaICMS20(icms20);
                decimal aliquotaFcp = ObterAliquotaFCP20(icms20);
                string totalAliquota = (aliquotaIcms + aliquotaFcp).ToString(System.Globalization.CultureInfo.InvariantCulture);

                return new Icms20
                {
                    cBenef = icms20.cBenef.ToStringEmpty(),
                    CST = icms20.CST.ParseEnumTo<int>(),
                    pFCP = icms20.pFCP.FormatValorNFCom(),
                    pICMS = totalAliquota.FormatValorNFCom(),
                    pRedBC = icms20.pRedBC.FormatValorNFCom(),
                    vBC = icms20.vBC.FormatValorNFCom(),
                    vFCP = icms20.vFCP.FormatValorNFCom(),
                    vICMS = total.FormatValorNFCom(),
                    vICMSDeson = icms20.vICMSDeson.FormatValorNFCom()
                };
            }

            // No ICMS20 in this item: empty benefit code, CST 0 and "0,00" everywhere else.
            return new Icms20
            {
                cBenef = string.Empty,
                CST = 0,
                pFCP = VALOR_PADRAO_ZERADO_DANFE,
                pICMS = VALOR_PADRAO_ZERADO_DANFE,
                pRedBC = VALOR_PADRAO_ZERADO_DANFE,
                vBC = VALOR_PADRAO_ZERADO_DANFE,
                vFCP = VALOR_PADRAO_ZERADO_DANFE,
                vICMS = VALOR_PADRAO_ZERADO_DANFE,
                vICMSDeson = VALOR_PADRAO_ZERADO_DANFE
            };
        }

        /// <summary>
        /// The four ICMS20 parsers mirror the ICMS00 ones, with 0 on any parse failure.
        /// </summary>
        private decimal ObterValorICMS20(TNFComInfNFComDetImpostoICMS20 icms20Type)
        {
            if (!decimal.TryParse(icms20Type.vICMS, System.Globalization.NumberStyles.Currency, System.Globalization.CultureInfo.InvariantCulture, out decimal valorIcms))
            {
                valorIcms = 0;
            }
            return valorIcms;
        }

        private decimal ObterValorFCP20(TNFComInfNFComDetImpostoICMS20 icms20Type)
        {
            if (!decimal.TryParse(icms20Type.vFCP, System.Globalization.NumberStyles.Currency, System.Globalization.CultureInfo.InvariantCulture, out decimal valorFcp))
            {
                valorFcp = 0;
            }
            return valorFcp;
        }

        private decimal ObterAliquotaICMS20(TNFComInfNFComDetImpostoICMS20 icms20Type)
        {
            if (!decimal.TryParse(icms20Type.pICMS, System.Globalization.NumberStyles.Currency, System.Globalization.CultureInfo.InvariantCulture, out decimal aliquotaIcms))
            {
                aliquotaIcms = 0;
            }
            return aliquotaIcms;
        }

        private decimal ObterAliquotaFCP20(TNFComInfNFComDetImpostoICMS20 icms20Type)
        {
            if (!decimal.TryParse(icms20Type.pFCP, System.Globalization.NumberStyles.Currency, System.Globalization.CultureInfo.InvariantCulture, out decimal aliquotaFcp))
            {
                aliquotaFcp = 0;
            }
            return aliquotaFcp;
        }

        /// <summary>
        /// ICMS40 is printed with only its benefit code, CST and vICMSDeson. With no ICMS40 entry,
        /// these are empty, 0 and "0,00".
        /// </summary>
        private Icms40 ObterIcms40(TNFComInfNFComDet det)
        {
            var informacoesIcms = from c in det.imposto.Items
                                  where c.GetType() == typeof(TNFComInfNFComDetImpostoICMS40)
                                  select c;

            if (informacoesIcms.Any())
            {
                var icms40 = informacoesIcms.First() as TNFComInfNFComDetImpostoICMS40;

                return new Icms40
                {
                    cBenef = icms40.cBenef.ToStringEmpty(),
                    CST = icms40.CST.ParseEnumTo<int>(),
                    vICMSDeson = icms40.vICMSDeson.FormatValorNFCom()
                };
            }

            return new Icms40
            {
                cBenef = string.Empty,
                CST = 0,
                vICMSDeson = VALOR_PADRAO_ZERADO_DANFE
            };
        }

        /// <summary>
        /// ICMS51 has the same printed shape as ICMS40: cBenef, CST and vICMSDeson only.
        /// </summary>
        private Icms51 ObterIcms51(TNFComInfNFComDet det)
        {
            var informacoesIcms = from c in det.imposto.Items
                                  where c.GetType() == typeof(TNFComInfNFComDetImpostoICMS51)
                                  select c;

            if (informacoesIcms.Any())
            {
                var informacoesIcms51 = informacoesIcms.First() as TNFComInfNFComDetImpostoICMS51;

                return new Icms51
                {
                    cBenef = informacoesIcms51.cBenef.ToStringEmpty(),
                    CST = informacoesIcms51.CST.ParseEnumTo<int>(),
                    vICMSDeson = informacoesIcms51.vICMSDeson.FormatValorNFCom()
                };
            }

            return new Icms51
            {
                cBenef = string.Empty,
                CST = 0,
                vICMSDeson = VALOR_PADRAO_ZERADO_DANFE
            };
        }

        /// <summary>
        /// ICMS90 gets the same ICMS-plus-FCP sums for vICMS and pICMS as ICMS00. It also copies
        /// cBenef and vICMSDeson.
        /// </summary>
        private Icms90 ObterIcms90(TNFComInfNFComDet det)
        {
            var informacoesIcms = from c in det.imposto.Items
                                  where c.GetType() == typeof(TNFComInfNFComDetImpostoICMS90)
                                  select c;

            if (informacoesIcms.Any())
            {
                var icms90 = informacoesIcms.First() as TNFComInfNFComDetImpostoICMS90;

                decimal valorIcms = ObterValorICMS90(icms90);
                decimal valorFcp = ObterValorFCP90(icms90);
                string total = (valorIcms + valorFcp).ToString(System.Globalization.CultureInfo.InvariantCulture);

                decimal aliquotaIcms = ObterAliquotaICMS90(icms90);
                decimal aliquotaFcp = ObterAliquotaFCP90(icms90);
                string totalAliquota = (aliquotaIcms + aliquotaFcp).ToString(System.Globalization.CultureInfo.InvariantCulture);

                return new Icms90
                {
                    cBenef = icms90.cBenef.ToStringEmpty(),
                    CST = icms90.CST.ParseEnumTo<int>(),
                    pFCP = icms90.pFCP.FormatValorNFCom(),
                    pICMS = totalAliquota.FormatValorNFCom(),
                    vBC = icms90.vBC.FormatValorNFCom(),
                    vFCP = icms90.vFCP.FormatValorNFCom(),
                    vICMS = total.FormatValorNFCom(),
                    vICMSDeson = icms90.vICMSDeson.FormatValorNFCom()
                };
            }

            return new Icms90
            {
                cBenef = string.Empty,
                CST = 0,
                pFCP = VALOR_PADRAO_ZERADO_DANFE,
                pICMS = VALOR_PADRAO_ZERADO_DANFE,
                vBC = VALOR_PADRAO_ZERADO_DANFE,
                vFCP = VALOR_PADRAO_ZERADO_DANFE,
                vICMS = VALOR_PADRAO_ZERADO_DANFE,
                vICMSDeson = VALOR_PADRAO_ZERADO_DANFE
            };
        }

        /// <summary>
        /// The four ICMS90 parsers follow the shared lenient rule.
        /// </summary>
        private decimal ObterValorICMS90(TNFComInfNFComDetImpostoICMS90 icms90Type)
        {
            if (!decimal.TryParse(icms90Type.vICMS, System.Globalization.NumberStyles.Currency, System.Globalization.CultureInfo.InvariantCulture, out decimal valorIcms))
            {
                valorIcms = 0;
            }
            return valorIcms;
        }

        private decimal ObterValorFCP90(TNFComInfNFComDetImpostoICMS90 icms90Type)
        {
            if (!decimal.TryParse(icms90Type.vFCP, System.Globalization.NumberStyles.Currency, System.Globalization.CultureInfo.InvariantCulture, out decimal valorFcp))
            {
                valorFcp = 0;
            }
            return valorFcp;
        }

        private decimal ObterAliquotaICMS90(TNFComInfNFComDetImpostoICMS90 icms90Type)
        {
            if (!decimal.TryParse(icms90Type.pICMS, System.Globalization.NumberStyles.Currency, System.Globalization.CultureInfo.InvariantCulture, out decimal aliquotaIcms))
            {
                aliquotaIcms = 0;
            }
            return aliquotaIcms;
        }

        private decimal ObterAliquotaFCP90(TNFComInfNFComDetImpostoICMS90 icms90Type)
        {
            if (!decimal.TryParse(icms90Type.pFCP, System.Globalization.NumberStyles.Currency, System.Globalization.CultureInfo.InvariantCulture, out decimal aliquotaFcp))
            {
                aliquotaFcp = 0;
            }
            return aliquotaFcp;
        }

        /// <summary>
        /// For ICMSSN, the CST text passes through FiltrarNumeros before To&lt;int&gt;, and indSN
        /// goes through its enum. With no entry, both are 0.
        /// </summary>
        private IcmsSN ObterIcmsSn(TNFComInfNFComDet det)
        {
            var informacoesIcms = from c in det.imposto.Items
                                  where c.GetType() == typeof(TNFComInfNFComDetImpostoICMSSN)
                                  select c;

            if (informacoesIcms.Any())
            {
                var icmsn = informacoesIcms.First() as TNFComInfNFComDetImpostoICMSSN;

                return new IcmsSN
                {
                    CST = icmsn.CST.FiltrarNumeros().To<int>(),
                    indSN = icmsn.indSN.ParseEnumTo<int>()
                };
            }

            return new IcmsSN
            {
                CST = 0,
                indSN = 0
            };
        }

        /// <summary>
        /// In ICMSUFDest the printed vICMSUFDest is vICMSUFDest plus vFCPUFDest, and the printed
        /// pICMSUFDest is pICMSUFDest plus pFCPUFDest. vICMSUFEmi and the FCP fields are copied.
        /// For example, "10.50" and "1.00" print from "11.50".
        /// </summary>
        private IcmsUFDest ObterIcmsUfDest(TNFComInfNFComDet det)
        {
            var informacoesIcms = from c in det.imposto.Items
                                  where c.GetType() == typeof(TNFComInfNFComDetImpostoICMSUFDest)
                                  select c;

            if (informacoesIcms.Any())
            {
                var icmsUFDest = informacoesIcms.First() as TNFComInfNFComDetImpostoICMSUFDest;

                decimal valorIcms = ObterValorICMSUFDest(icmsUFDest);
                decimal valorFcp = ObterValorFCPUFDest(icmsUFDest);
                string total = (valorIcms + valorFcp).ToString(System.Globalization.CultureInfo.InvariantCulture);

                // This reads pFCPUFDest, the FCP rate of the group, which is added to the ICMS
                // rate on the next line.
                decimal aliquotaUFFcp = ObterAliquotaFCPUFAliq(icmsUFDest);

                decimal aliquotaIcms = ObterAliquotaICMSUFDest(icmsUFDest);
                string totalAliquota = (aliquotaUFFcp + aliquotaIcms).ToString(System.Globalization.CultureInfo.InvariantCulture);

                return new IcmsUFDest
                {
                    cBenefUFDest = icmsUFDest.cBenefUFDest.ToStringEmpty(),
                    cUFDest = icmsUFDest.cUFDest.To<int>(),
                    pFCPUFDest = icmsUFDest.pFCPUFDest.FormatValorNFCom(),
                    pICMSUFDest = totalAliquota.FormatValorNFCom(),
                    vBCUFDest = icmsUFDest.vBCUFDest.FormatValorNFCom(),
                    vFCPUFDest = icmsUFDest.vFCPUFDest.FormatValorNFCom(),
                    vICMSUFDest = total.FormatValorNFCom(),
                    vICMSUFEmi = icmsUFDest.vICMSUFEmi.FormatValorNFCom()
                };
            }

            return new IcmsUFDest
            {
                cBenefUFDest = string.Empty,
                cUFDest = 0,
                pFCPUFDest = VALOR_PADRAO_ZERADO_DANFE,
                pICMSUFDest = VALOR_PADRAO_ZERADO_DANFE,
                vBCUFDest = VALOR_PADRAO_ZERADO_DANFE,
                vFCPUFDest = VALOR_PADRAO_ZERADO_DANFE,
                vICMSUFDest = VALOR_PADRAO_ZERADO_DANFE,
                vICMSUFEmi = VALOR_PADRAO_ZERADO_DANFE
            };
        }

        private decimal ObterValorICMSUFDest(TNFComInfNFComDetImpostoICMSUFDest icmsUFDestType)
        {
            if (!decimal.TryParse(icmsUFDestType.vICMSUFDest, System.Globalization.NumberStyles.Currency, System.Globalization.CultureInfo.InvariantCulture, out decimal valorIcms))
            {
                valorIcms = 0;
            }
            return valorIcms;
        }

        private decimal ObterValorFCPUFDest(TNFComInfNFComDetImpostoICMSUFDest icmsUFDestType)
        {
            if (!decimal.TryParse(icmsUFDestType.vFCPUFDest, System.Globalization.NumberStyles.Currency, System.Globalization.CultureInfo.InvariantCulture, out decimal valorFcp))
            {
                valorFcp = 0;
            }
            return valorFcp;
        }

        private decimal ObterAliquotaICMSUFDest(TNFComInfNFComDetImpostoICMSUFDest icmsUFDestType)
        {
            if (!decimal.TryParse(icmsUFDestType.pICMSUFDest, System.Globalization.NumberStyles.Currency, System.Globalization.CultureInfo.InvariantCulture, out decimal aliquotaIcms))
            {
                aliquotaIcms = 0;
            }
            return aliquotaIcms;
        }

        /// <summary>
        /// Parses pFCPUFDest under the shared rule.
        /// </summary>
        private decimal ObterAliquotaFCPUFAliq(TNFComInfNFComDetImpostoICMSUFDest icmsUFDestType)
        {
            if (!decimal.TryParse(icmsUFDestType.pFCPUFDest, System.Globalization.NumberStyles.Currency, System.Globalization.CultureInfo.InvariantCulture, out decimal aliquotaFcp))
            {
                aliquotaFcp = 0;
            }
            return aliquotaFcp;
        }

        /// <summary>
        /// Returns 1 when Items contains an IndSemCST entry and 0 otherwise. The entry's contents
        /// are never read.
        /// </summary>
        private int ObterIndSemCst(TNFComInfNFComDet det)
        {
            var informacoesIcms = from c in det.imposto.Items
                                  where c.GetType() == typeof(TNFComInfNFComDetImpostoIndSemCST)
                                  select c;

            return (informacoesIcms.Any()) ? 1 : 0;
        }

        /// <summary>
        /// PIS has no null check, like COFINS, so it is required for every item without gRessarc.
        /// </summary>
        private Pis ObterPis(TNFComInfNFComDet det)
        {
            return new Pis
            {
                CST = det.imposto.PIS.CST.ParseEnumTo<int>(),
                pPIS = det.imposto.PIS.pPIS.FormatValorNFCom(),
                vBC = det.imposto.PIS.vBC.FormatValorNFCom(),
                vPIS = det.imposto.PIS.vPIS.FormatValorNFCom()
            };
        }

        /// <summary>
        /// Maps the retTrib group of an item. When it is absent, all five amounts print as "0,00".
        /// </summary>
        private RetTrib ObterRetTrib(TNFComInfNFComDet det)
        {
            if (det.imposto.retTrib == null)
            {
                return new RetTrib
                {
                    vBCIRRF = VALOR_PADRAO_ZERADO_DANFE,
                    vIRRF = VALOR_PADRAO_ZERADO_DANFE,
                    vRetCofins = VALOR_PADRAO_ZERADO_DANFE,
                    vRetCSLL = VALOR_PADRAO_ZERADO_DANFE,
                    vRetPIS = VALOR_PADRAO_ZERADO_DANFE
                };
            }

            return new RetTrib
            {
                vBCIRRF = det.imposto.retTrib.vBCIRRF.FormatValorNFCom(),
                vIRRF = det.imposto.retTrib.vIRRF.FormatValorNFCom(),
                vRetCofins = det.imposto.retTrib.vRetCofins.FormatValorNFCom(),
                vRetCSLL = det.imposto.retTrib.vRetCSLL.FormatValorNFCom(),
                vRetPIS = det.imposto.retTrib.vRetPIS.FormatValorNFCom()
            };
        }

        /// <summary>
        /// Maps the item's product data. vItem and vProd are parsed with invariant culture before
        /// the gRessarc test, so both must be valid decimals for every item. For gRessarc items the
        /// parsed values are negated, passed through ParseTo_TDec_1204Opc, then formatted; vItem
        /// "25.00" is printed from -25.00. Other items format the original XML text.
        /// </summary>
        private Prod ObterProd(TNFComInfNFComDet det)
        {
            // decimal.Parse throws on invalid text, unlike the TryParse helpers used for the ICMS
            // fields.
            var temporarioValor = new Nullable<decimal>(decimal.Parse(det.prod.vItem, System.Globalization.CultureInfo.InvariantCulture) * -1);
            var valor = det.gRessarc == null ? det.prod.vItem.FormatValorNFCom() : ExtensoesParaDecimais.ParseTo_TDec_1204Opc(temporarioValor).FormatValorNFCom();

            var temporarioProd = new Nullable<decimal>(decimal.Parse(det.prod.vProd, System.Globalization.CultureInfo.InvariantCulture) * -1);
            var prod = det.gRessarc == null ? det.prod.vProd.FormatValorNFCom() : ExtensoesParaDecimais.ParseTo_TDec_1204Opc(temporarioProd).FormatValorNFCom();

            return new Prod
            {
                cClass = det.prod.cClass.ToStringEmpty(),
                CFOP = det.prod.CFOP.ToStringEmpty(),
                CNPJLD = det.prod.CNPJLD.ToStringEmpty(),
                cProd = det.prod.cProd.ToStringEmpty(),
                dExpiracao = det.prod.dExpiracao.ToStringEmpty(),
                indDevolucao = det.prod.indDevolucao.To<int>(),
                qFaturada = det.prod.qFaturada.FormatValorNFCom(),
                uMed = det.prod.uMed.ParseEnumTo<int>(),
                vDesc = det.prod.vDesc.FormatValorNFCom(),
                vItem = valor,
                vOutro = det.prod.vOutro.FormatValorNFCom(),
                vProd = prod,
                xProd = det.prod.xProd.ToStringEmpty()
            };
        }

        /// <summary>
        /// Maps the issuer. emit and emit.enderEmit are required. The CNPJ goes through
        /// FormataCpfCnpj, and the IE is formatted using the UF of the issuer address.
        /// </summary>
        private Emit ObterEmit(TNFComInfNFCom infNFCom)
        {
            return new Emit
            {
                CNPJ = infNFCom.emit.CNPJ.FormataCpfCnpj(),
                CRT = infNFCom.emit.CRT.ParseEnumTo<int>(),
                enderEmit = ObterEnderEmit(infNFCom),
                IE = infNFCom.emit.IE.FormatarInscricaoEstadual(infNFCom.emit.enderEmit.UF).ToStringEmpty(),
                IEUFDest = infNFCom.emit.IEUFDest.ToStringEmpty(),
                xFant = infNFCom.emit.xFant.ToStringEmpty(),
                xNome = infNFCom.emit.xNome.ToStringEmpty()
            };
        }

        /// <summary>
        /// Issuer address, treated like the destination address but without country fields.
        /// </summary>
        private EnderEmit ObterEnderEmit(TNFComInfNFCom infNFCom)
        {
            var endeEmit = infNFCom.emit.enderEmit;

            return new EnderEmit
            {
                CEP = endeEmit.CEP.FormatarCep(),
                cMun = endeEmit.cMun.ToStringEmpty(),
                email = endeEmit.email.ToStringEmpty(),
                fone = endeEmit.fone.ToStringEmpty(),
                nro = endeEmit.nro.ToStringEmpty(),
                UF = endeEmit.UF.ToStringEmpty(),
                xBairro = endeEmit.xBairro.ToStringEmpty(),
                xCpl = endeEmit.xCpl.ToStringEmpty(),
                xLgr = endeEmit.xLgr.ToStringEmpty(),
                xMun = endeEmit.xMun.ToStringEmpty()
            };
        }

        /// <summary>
        /// Reads the gCofat choice. A string Item fills chNFComLocal and a TNFComInfNFComGCofatGNF
        /// Item fills gNF. A missing group, a null Item or any other type gives the all-empty
        /// placeholder. gNF is non-null on every path, so layout expressions can dereference it.
        /// </summary>
        private GCofat ObterGCofat(TNFComInfNFCom infNFCom)
        {
            if ((infNFCom == null) || (infNFCom?.gCofat?.Item == null))
            {
                return new GCofat
                {
                    chNFComLocal = string.Empty,
                    gNF = new Gnf
                    {
                        CNPJ = string.Empty,
                        CompetEmis = string.Empty,
                        hash115 = string.Empty,
                        mod = 0,
                        nNF = string.Empty,
                        serie = string.Empty
                    }
                };
            }

            // The string test comes first. Because Item holds a single object, a string can never
            // also match the GNF branch below.
            if ((infNFCom?.gCofat?.Item as string) != null)
            {
                var chNFComLocal = infNFCom?.gCofat?.Item as string;

                return new GCofat
                {
                    chNFComLocal = chNFComLocal.ToStringEmpty(),
                    gNF = new Gnf
                    {
                        CNPJ = string.Empty,
                        CompetEmis = string.Empty,
                        hash115 = string.Empty,
                        mod = 0,
                        nNF = string.Empty,
                        serie = string.Empty
                    }
                };
            }

            // The GNF CNPJ is copied as text here, while mod goes through its enum.
            if ((infNFCom?.gCofat?.Item as TNFComInfNFComGCofatGNF) != null)
            {
                var gNF = infNFCom?.gCofat?.Item as TNFComInfNFComGCofatGNF;

                return new GCofat
                {
                    chNFComLocal = string.Empty,
                    gNF = new Gnf
                    {
                        CNPJ = gNF.CNPJ.ToStringEmpty(),
                        CompetEmis = gNF.CompetEmis.ToStringEmpty(),
                        hash115 = gNF.hash115.ToStringEmpty(),
                        mod = gNF.mod.ParseEnumTo<int>(),
                        nNF = gNF.nNF.ToStringEmpty(),
                        serie = gNF.serie.ToStringEmpty()
                    }
                };
            }

            // Reached only when Item is neither a string nor a GNF object.
            return new GCofat
            {
                chNFComLocal = string.Empty,
                gNF = new Gnf
                {
                    CNPJ = string.Empty,
                    CompetEmis = string.Empty,
                    hash115 = string.Empty,
                    mod = 0,
                    nNF = string.Empty,
                    serie = string.Empty
                }
            };
        }

        /// <summary>
        /// Returns null unless the Item choice holds a gFat group, so layout parts bound to gFat
        /// must tolerate null. The three dates go through ToDatePtBr, CompetFat through
        /// ObterCompetFat, and the address and PIX data through their own mappers.
        /// </summary>
        private GFat ObterGFat(TNFComInfNFCom infNFCom)
        {
            if (infNFCom.Item is TNFComInfNFComGFat gFatObj)
            {
                return new GFat
                {
                    codAgencia = gFatObj.codAgencia.ToStringEmpty(),
                    codBanco = gFatObj.codBanco.ToStringEmpty(),
                    codBarras = gFatObj.codBarras.ToStringEmpty(),
                    codDebAuto = gFatObj.codDebAuto.ToStringEmpty(),
                    CompetFat = ObterCompetFat(gFatObj.CompetFat),
                    dPerUsoFim = gFatObj.dPerUsoFim.ToDatePtBr(),
                    dPerUsoIni = gFatObj.dPerUsoIni.ToDatePtBr(),
                    dVencFat = gFatObj.dVencFat.ToDatePtBr(),
                    enderCorresp = ObterEnderCorresp(gFatObj),
                    gPIX = ObterGPix(gFatObj)
                };
            }

            return null;
        }

        /// <summary>
        /// Turns a competence stored as year then month into "MM/yyyy" text. Null or empty input
        /// gives empty text. Anything that makes the conversions or the DateTime constructor throw
        /// gives DateTime.MinValue, printed as "01/0001"; a month of 13 or a string shorter than
        /// four characters are examples. The "/" in the format becomes the current culture's date
        /// separator.
        /// </summary>
        private string ObterCompetFat(string competFat)
        {
            try
            {
                if (string.IsNullOrEmpty(competFat))
                {
                    return string.Empty;
                }

                // Everything after the fourth character is taken as the month. With "202403" this
                // yields 3, and together with year 2024 the method returns "03/2024". With
                // "2024031" it tries month 31 and ends in the catch.
                var month = competFat.Substring(4).To<int>();
                var year = competFat.SubStringInicioAte(4).To<int>();

                return new DateTime(year, month, 1).ToString("MM/yyyy");
            }
            catch
            {
                // Any failure in the try block lands here, including a year outside DateTime's
                // range.
                return DateTime.MinValue.ToString("MM/yyyy");
            }
        }

        /// <summary>
        /// Every field uses null-conditional access. When gFat or its enderCorresp is missing, each
        /// field is null rather than empty text.
        /// </summary>
        private EnderCorresp ObterEnderCorresp(TNFComInfNFComGFat gFat)
        {
            return new EnderCorresp
            {
                CEP = gFat?.enderCorresp?.CEP?.FormatarCep(),
                cMun = gFat?.enderCorresp?.cMun?.ToStringEmpty(),
                email = gFat?.enderCorresp?.email?.ToStringEmpty(),
                fone = gFat?.enderCorresp?.fone?.ToStringEmpty(),
                nro = gFat?.enderCorresp?.nro?.ToStringEmpty(),
                UF = gFat?.enderCorresp?.UF?.ToStringEmpty(),
                xBairro = gFat?.enderCorresp?.xBairro?.ToStringEmpty(),
                xCpl = gFat?.enderCorresp?.xCpl?.ToStringEmpty(),
                xLgr = gFat?.enderCorresp?.xLgr?.ToStringEmpty(),
                xMun = gFat?.enderCorresp?.xMun?.ToStringEmpty()
            };
        }

        /// <summary>
        /// gFat must be non-null here. A missing PIX group gives an empty URL, and a present one
        /// copies urlQRCodePIX as it is.
        /// </summary>
        private GPIX ObterGPix(TNFComInfNFComGFat gFat)
        {
            if (gFat.gPIX == null)
            {
                return new GPIX()
                {
                    urlQRCodePIX = string.Empty
                };
            }

            return new GPIX
            {
                urlQRCodePIX = gFat.gPIX.urlQRCodePIX
            };
        }

        /// <summary>
        /// Returns null unless Item holds a gFatCentral group. The CNPJ passes through NoSimbols
        /// and then MaxLengthOrNull(14), and cUF goes through its enum.
        /// </summary>
        private GFatCentral ObterGFatCentral(TNFComInfNFCom infNFCom)
        {
            var gFatCentralObj = infNFCom.Item as TNFComInfNFComGFatCentral;

            if (gFatCentralObj != null)
            {
                return new GFatCentral
                {
                    CNPJ = gFatCentralObj.CNPJ.NoSimbols().MaxLengthOrNull(14),
                    cUF = gFatCentralObj.cUF.ParseEnumTo<int>()
                };
            }

            return null;
        }

        /// <summary>
        /// An absent gFidelidade group gives four empty strings. Otherwise the dates and quantities
        /// are copied as text.
        /// </summary>
        private GFidelidade ObterGFidelidade(TNFComInfNFCom infNFCom)
        {
            if (infNFCom.gFidelidade == null)
            {
                return new GFidelidade
                {
                    dRefResgPts = string.Empty,
                    dRefSaldoPts = string.Empty,
                    qtdPtsResg = string.Empty,
                    qtdSaldoPts = string.Empty
                };
            }

            return new GFidelidade
            {
                dRefResgPts = infNFCom.gFidelidade.dRefResgPts.ToStringEmpty(),
                dRefSaldoPts = infNFCom.gFidelidade.dRefSaldoPts.ToStringEmpty(),
                qtdPtsResg = infNFCom.gFidelidade.qtdPtsResg.ToStringEmpty(),
                qtdSaldoPts = infNFCom.gFidelidade.qtdSaldoPts.ToStringEmpty()
            };
        }

        /// <summary>
        /// gRespTec is dereferenced without a check, so the XML must carry it. hashCSRT is
        /// converted with Convert.ToString, and the other fields go through ToStringEmpty.
        /// </summary>
        private GRespTec ObterGRespTec(TNFComInfNFCom infNFCom)
        {
            return new GRespTec
            {
                CNPJ = infNFCom.gRespTec.CNPJ.FormataCpfCnpj(),
                email = infNFCom.gRespTec.email.ToStringEmpty(),
                fone = infNFCom.gRespTec.fone.ToStringEmpty(),
                hashCSRT = Convert.ToString(infNFCom.gRespTec.hashCSRT),
                idCSRT = infNFCom.gRespTec.idCSRT.ToStringEmpty(),
                xContato = infNFCom.gRespTec.xContato.ToStringEmpty()
            };
        }

        /// <summary>
        /// Apart from the empty placeholder there are three outcomes. A string Item sets chNFCom
        /// and motSub, a GNF Item sets gNF and motSub, and any other Item gives a default GSub. In
        /// the two populated cases the unused member is never assigned, so it keeps the default
        /// GSub gives it.
        /// </summary>
        private GSub ObterGSub(TNFComInfNFCom infNFCom)
        {
            if (infNFCom.gSub == null)
            {
                return new GSub
                {
                    chNFCom = string.Empty,
                    gNF = new Gnf
                    {
                        CNPJ = string.Empty,
                        CompetEmis = string.Empty,
                        hash115 = string.Empty,
                        mod = 0,
                        nNF = string.Empty,
                        serie = string.Empty
                    },
                    motSub = 0
                };
            }

            var itemTemp = infNFCom.gSub.Item;
            var chaveAcesso = itemTemp as string;

            if (chaveAcesso != null)
            {
                return new GSub
                {
                    chNFCom = chaveAcesso,
                    motSub = infNFCom.gSub.motSub.ParseEnumTo<int>()
                };
            }

            // Reached only when Item is not a string. The as cast returns null for any other type,
            // which leads to the default GSub.
            var gSubObj = itemTemp as TNFComInfNFComGSubGNF;

            if (gSubObj != null)
            {
                return new GSub
                {
                    gNF = ObterGNf(gSubObj),
                    motSub = infNFCom.gSub.motSub.ParseEnumTo<int>()
                };
            }

            return new GSub();
        }

        /// <summary>
        /// Maps a gSub GNF group. Here the CNPJ goes through FormataCpfCnpj and mod is converted
        /// with To&lt;int&gt;, while the gCofat GNF path copies the CNPJ as text and converts mod
        /// through its enum.
        /// </summary>
        private Gnf ObterGNf(TNFComInfNFComGSubGNF gSubObj)
        {
            return new Gnf
            {
                CNPJ = gSubObj.CNPJ.FormataCpfCnpj(),
                CompetEmis = gSubObj.CompetEmis.ToStringEmpty(),
                hash115 = gSubObj.hash115.ToStringEmpty(),
                mod = gSubObj.mod.To<int>(),
                nNF = gSubObj.nNF.ToStringEmpty(),
                serie = gSubObj.serie.ToStringEmpty()
            };
        }

        /// <summary>
        /// Maps the identification block. Coded fields go through their enums to ints, dhEmi is
        /// rendered by ToDatePtBr, and dhCont is copied as text. ide must be present.
        /// </summary>
        private Ide ObterIde(TNFComInfNFCom infNFCom)
        {
            return new Ide
            {
                cDV = infNFCom.ide.cDV.ToStringEmpty(),
                cMunFG = infNFCom.ide.cMunFG.ToStringEmpty(),
                cNF = infNFCom.ide.cNF.ToStringEmpty(),
                cUF = infNFCom.ide.cUF.ParseEnumTo<int>(),
                dhCont = infNFCom.ide.dhCont.ToStringEmpty(),
                dhEmi = infNFCom.ide.dhEmi.ToDatePtBr(),
                finNFCom = infNFCom.ide.finNFCom.ParseEnumTo<int>(),
                indCessaoMeiosRede = infNFCom.ide.indCessaoMeiosRede.ParseEnumTo<int>(),
                indNotaEntrada = infNFCom.ide.indNotaEntrada.ParseEnumTo<int>(),
                indPrePago = infNFCom.ide.indPrePago.ParseEnumTo<int>(),
                mod = infNFCom.ide.mod.ParseEnumTo<int>(),
                nNF = infNFCom.ide.nNF.ToStringEmpty(),
                nSiteAutoriz = infNFCom.ide.nSiteAutoriz.ToStringEmpty(),
                serie = infNFCom.ide.serie.ToStringEmpty(),
                tpAmb = infNFCom.ide.tpAmb.ParseEnumTo<int>(),
                tpEmis = infNFCom.ide.tpEmis.ParseEnumTo<int>(),
                tpFat = infNFCom.ide.tpFat.ParseEnumTo<int>(),
                verProc = infNFCom.ide.verProc.ToStringEmpty(),
                xJust = infNFCom.ide.xJust.ToStringEmpty()
            };
        }

        /// <summary>
        /// Turns each two-character backslash-n sequence in infAdFisco into a real line break, so
        /// the layout breaks the line there. A missing infAdic or infAdFisco gives null.
        /// </summary>
        private InfAdic ObterInfAdic(TNFComInfNFCom infNFCom)
        {
            return new InfAdic
            {
                infAdFisco = infNFCom?.infAdic?.infAdFisco?.Replace("\\n", "\n")
            };
        }

        /// <summary>
        /// Maps the invoice totals. total, ICMSTot and vRetTribTot are all dereferenced without
        /// checks, so all three are required.
        /// </summary>
        private Total ObterTotal(TNFComInfNFCom infNFCom)
        {
            return new Total
            {
                ICMSTot = ObterIcmsTot(infNFCom),
                vCOFINS = infNFCom.total.vCOFINS.FormatValorNFCom(),
                vDesc = infNFCom.total.vDesc.FormatValorNFCom(),
                vFUNTTEL = infNFCom.total.vFUNTTEL.FormatValorNFCom(),
                vFUST = infNFCom.total.vFUST.FormatValorNFCom(),
                vNF = infNFCom.total.vNF.FormatValorNFCom(),
                vOutro = infNFCom.total.vOutro.FormatValorNFCom(),
                vPIS = infNFCom.total.vPIS.FormatValorNFCom(),
                vProd = infNFCom.total.vProd.FormatValorNFCom(),
                vRetTribTot = ObterVRetTribTot(infNFCom)
            };
        }

        /// <summary>
        /// The printed vICMS is ICMSTot's vICMS plus vFCP, summed the same way as the per-item ICMS
        /// values, while vFCP is still printed on its own. For example, "250.00" and "5.00" give
        /// "255.00".
        /// </summary>
        private IcmsTot ObterIcmsTot(TNFComInfNFCom infNFCom)
        {
            var icmsTot = infNFCom.total.ICMSTot;

            decimal valorIcms = ObterValorTotalICMS(icmsTot);
            decimal valorFcp = ObterValorTotalFCP(icmsTot);
            string total = (valorIcms + valorFcp).ToString(System.Globalization.CultureInfo.InvariantCulture);

            return new IcmsTot
            {
                vBC = icmsTot.vBC.FormatValorNFCom(),
                vFCP = icmsTot.vFCP.FormatValorNFCom(),
                vICMS = total.FormatValorNFCom(),
                vICMSDeson = icmsTot.vICMSDeson.FormatValorNFCom()
            };
        }

        /// <summary>
        /// Missing or unparseable totals count as 0, like the per-item parsers.
        /// </summary>
        private decimal ObterValorTotalICMS(TNFComInfNFComTotalICMSTot icmsTot)
        {
            if (!decimal.TryParse(icmsTot.vICMS, System.Globalization.NumberStyles.Currency, System.Globalization.CultureInfo.InvariantCulture, out decimal valorIcms))
            {
                valorIcms = 0;
            }
            return valorIcms;
        }

        private decimal ObterValorTotalFCP(TNFComInfNFComTotalICMSTot icmsTot)
        {
            if (!decimal.TryParse(icmsTot.vFCP, System.Globalization.NumberStyles.Currency, System.Globalization.CultureInfo.InvariantCulture, out decimal valorFcp))
            {
                valorFcp = 0;
            }
            return valorFcp;
        }

        /// <summary>
        /// Formats the four totals of the vRetTribTot group.
        /// </summary>
        private VRetTribTot ObterVRetTribTot(TNFComInfNFCom infNFCom)
        {
            var vRetTribTot = infNFCom.total.vRetTribTot;

            return new VRetTribTot
            {
                vIRRF = vRetTribTot.vIRRF.FormatValorNFCom(),
                vRetCofins = vRetTribTot.vRetCofins.FormatValorNFCom(),
                vRetCSLL = vRetTribTot.vRetCSLL.FormatValorNFCom(),
                vRetPIS = vRetTribTot.vRetPIS.FormatValorNFCom()
            };
        }
    }
}
