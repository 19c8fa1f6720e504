/*
 * Converts a service invoice (Nota) into an NF-e 4.00 processed-document object (TNfeProc),
 * serializes it to XML and returns it with the note's id, source link and cancelled flag.
 * ConverterJson fills the header, issuer, recipient, totals and protocol from the first service.
 * It delegates the item list to ObterItens, which builds one item per service and, when the
 * receipt setting asks for it, appends a reimbursement item through AdicionarItemDeReembolso.
 * State codes are mapped by ObterUfEmit and ObterUfDest. Money is mostly written as en-US strings
 * with two decimals, and one static serializer is shared by all instances.
 */
using InvoiceOne.DI.Processes;
using Nfe400;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TaxOne.Tipos;


namespace InvoiceOne.DI.Importers.Modelo
{
    /// <summary>
    /// Holds no instance state; the only field is the static serializer, so each call to
    /// ConverterJson works purely from its arguments.
    /// </summary>
    public class ServicoDeConversorDeXml
    {
        /// <summary>
        /// Created once for the type and shared by every call to ConverterJson.
        /// </summary>
        private static readonly XmlSerializer<TNfeProc> _xmlSerializer = new XmlSerializer<TNfeProc>();
        /// <summary>
        /// Needs at least one entry in nota.Servicos, otherwise it throws. Prestador, Tomador and
        /// their cpfCnpj are read without null checks, so they must be set. setting may be null, in
        /// which case no reimbursement items are added.
        /// </summary>
        public XmlNfse ConverterJson(Nota nota, ReceiptSetting setting = null)
        {
            // Value of iss.retido that marks the ISS as withheld; only then does vISSRet carry the
            // ISS amount, otherwise it is "0.00".
            const int atiro = 1;

            // Header, protocol and the ISS totals all come from this first service only, even when
            // the note lists several.
            var serv = nota.Servicos.FirstOrDefault() ?? throw new Exception("Serviço não encontrado!");

            // Id and chNFe both take the NFS-e verification code, and cNF and nNF both take its
            // number. The parties are tagged CPF when the document has exactly 11 characters and
            // CNPJ otherwise, so "12345678901" gives CPF. Retention amounts use "0.00" with en-US
            // culture, so 1.5 becomes "1.50"; if Retencao is null the ?. chain leaves those fields
            // null. dhRecbto is the local clock at conversion time.
            var notaXml = new TNfeProc
            {
                versao = "4.00",
                NFe = new TNFe
                {
                    infNFe = new TNFeInfNFe()
                    {
                        versao = "4.00",
                        Id = serv.nfse.codigoVerificacao,
                        ide = new TNFeInfNFeIde
                        {
                            cNF = serv.nfse.numero,
                            natOp = "1",
                            mod = ObterModelo(nota),
                            serie = string.Empty,
                            nNF = serv.nfse.numero,
                            dhEmi = serv.nfse.dataAutorizacao,
                            tpNF = TNFeInfNFeIdeTpNF.Item0,
                            idDest = TNFeInfNFeIdeIdDest.Item1,
                            cMunFG = string.Empty,
                            tpImp = TNFeInfNFeIdeTpImp.Item0,
                            tpEmis = TNFeInfNFeIdeTpEmis.Item1,
                            cDV = string.Empty,
                            tpAmb = TAmb.Item1,
                            finNFe = TFinNFe.Item1,
                            indFinal = "0",
                            indPres = TNFeInfNFeIdeIndPres.Item0,
                            procEmi = TProcEmi.Item0,
                            verProc = "0.0.0.0"
                        },
                        emit = new TNFeInfNFeEmit
                        {
                            ItemElementName = nota.Prestador.cpfCnpj.Length == 11 ? ItemChoiceType2.CPF : ItemChoiceType2.CNPJ,
                            Item = nota.Prestador.cpfCnpj,
                            xNome = nota.Prestador.razaoSocial,
                            xFant = nota.Prestador.nomeFantasia,
                            enderEmit = new TEnderEmi
                            {
                                xLgr = nota?.Prestador?.endereco?.endereco,
                                nro = nota?.Prestador?.endereco?.numero,
                                xCpl = nota?.Prestador?.endereco?.complemento,
                                xBairro = nota?.Prestador?.endereco?.bairro,
                                cMun = nota?.Prestador?.endereco?.codigoCidade,
                                CEP = nota?.Prestador?.endereco?.cep,
                                UF = ObterUfEmit(nota?.Prestador?.endereco?.uf)
                            },
                            IM = nota?.Prestador?.inscricaoMunicipal
                        },
                        dest = new TNFeInfNFeDest
                        {
                            ItemElementName = nota.Tomador.cpfCnpj.Length == 11 ? ItemChoiceType3.CPF : ItemChoiceType3.CNPJ,
                            Item = nota.Tomador.cpfCnpj,
                            xNome = nota.Tomador.razaoSocial,
                            enderDest = new TEndereco
                            {
                                xLgr = nota?.Tomador?.endereco?.endereco,
                                nro = nota?.Tomador?.endereco?.numero,
                                xCpl = nota?.Tomador?.endereco?.complemento,
                                xBairro = nota?.Tomador?.endereco?.bairro,
                                cMun = nota?.Tomador?.endereco?.codigoCidade,
                                CEP = nota?.Tomador?.endereco?.cep,
                                UF = ObterUfDest(nota?.Tomador?.endereco?.uf),
                            },
                            IM = nota?.Tomador?.inscricaoMunicipal
                        },
                        det = ObterItens(nota, setting),
                        total = new TNFeInfNFeTotal
                        {
                            ICMSTot = new TNFeInfNFeTotalICMSTot
                            {
                                vPIS = nota?.Retencao?.pis.ToString("0.00", CultureInfo.CreateSpecificCulture("en-US")),
                                vCOFINS = nota?.Retencao?.cofins.ToString("0.00", CultureInfo.CreateSpecificCulture("en-US")),
                                vOutro = "0.00",
                                vNF = nota.ValorServicos,
                                vTotTrib = "0.00"
                            },
                            ISSQNtot = new TNFeInfNFeTotalISSQNtot
                            {
                                vServ = nota.ValorServicos,
                                vBC = nota.ValorServicos,
                                vISS = serv?.iss?.valor.ToString("0.00", CultureInfo.CreateSpecificCulture("en-US")),
                                vISSRet = serv?.iss?.retido == atiro ? serv?.iss?.valor.ToString("0.00", CultureInfo.CreateSpecificCulture("en-US")) : "0.00",
                                vPIS = "0.00",
                                vCOFINS = "0.00"
                            },
                            retTrib = new TNFeInfNFeTotalRetTrib
                            {
                                vRetPIS = nota?.Retencao?.pis.ToString("0.00", CultureInfo.CreateSpecificCulture("en-US")),
                                vRetCOFINS = nota?.Retencao?.cofins.ToString("0.00", CultureInfo.CreateSpecificCulture("en-US")),
                                vRetPrev = nota?.Retencao?.inss.ToString("0.00", CultureInfo.CreateSpecificCulture("en-US")),
                                vIRRF = nota?.Retencao?.ir.ToString("0.00", CultureInfo.CreateSpecificCulture("en-US")),
                                vRetCSLL = nota?.Retencao?.csll.ToString("0.00", CultureInfo.CreateSpecificCulture("en-US")),
                            },
                        }
                    }
                },
                protNFe = new TProtNFe
                {
                    infProt = new TProtNFeInfProt
                    {
                        Id = serv.nfse.codigoVerificacao,
                        tpAmb = TAmb.Item1,
                        verAplic = "0.0.0.0",
                        chNFe = serv.nfse.codigoVerificacao,
                        dhRecbto = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
                    }
                }
            };

            // det was already filled by ObterItens while the initializer ran, so any reimbursement
            // items are part of this XML.
            string notaProcessada = _xmlSerializer.Serialize(notaXml);

            // NotaCancelada is true for any status other than exactly "AUTORIZADA", including null
            // or a different casing, because the comparison is ordinal. LinkXml passes nota.Xml
            // through unchanged.
            return new XmlNfse()
            {
                Xml = notaProcessada,
                Identificador = nota.Id,
                LinkXml = nota.Xml,
                NotaCancelada = serv.situacao != "AUTORIZADA"
            };

        }

        /// <summary>
        /// Returns TMod.Item99 whether or not Modelo is set.
        /// </summary>
        private TMod ObterModelo(Nota nota)
        {
            if (string.IsNullOrEmpty(nota.Modelo))
                return TMod.Item99; //OUTROS
            return TMod.Item99;
        }
        /// <summary>
        /// Item numbers come from the running list size, not from the service index, so
        /// reimbursement items slot in right after their service. With two services that both get
        /// one, the numbers are service 1, reimbursement 2, service 3, reimbursement 4. Every
        /// service item repeats the note's total ValorServicos and the note-level PIS and COFINS
        /// retentions; only cProd, xProd and the ISSQN group differ per service.
        /// </summary>
        private TNFeInfNFeDet[] ObterItens(Nota nota, ReceiptSetting setting)
        {
            var itens = new List<TNFeInfNFeDet>();
            var i = 1;
            foreach (var serv in nota.Servicos)
            {
                var det = new TNFeInfNFeDet
                {
                    nItem = $"{itens.Count + 1}",
                    prod = new TNFeInfNFeDetProd()
                    {
                        cProd = serv.itemListaServico,
                        xProd = serv.discriminacaoServico,
                        NCM = "00000000",
                        CFOP = "00000000",
                        uCom = "UN",
                        qCom = "1",
                        vUnCom = nota.ValorServicos,
                        vProd = nota.ValorServicos,
                        uTrib = "UN",
                        qTrib = "1",
                        vUnTrib = nota.ValorServicos,
                        indTot = TNFeInfNFeDetProdIndTot.Item0,
                        xPed = "0000"
                    },
                    imposto = new TNFeInfNFeDetImposto()
                    {
                        PIS = new TNFeInfNFeDetImpostoPIS()
                        {
                            Item = new TNFeInfNFeDetImpostoPISPISAliq()
                            {
                                CST = TNFeInfNFeDetImpostoPISPISAliqCST.Item01,
                                vBC = nota.ValorServicos,
                                pPIS = "0.00",
                                vPIS = nota?.Retencao?.pis.ToString("0.00", CultureInfo.CreateSpecificCulture("en-US"))
                            }
                        },
                        COFINS = new TNFeInfNFeDetImpostoCOFINS()
                        {
                            Item = new TNFeInfNFeDetImpostoCOFINSCOFINSAliq()
                            {
                                CST = TNFeInfNFeDetImpostoCOFINSCOFINSAliqCST.Item01,
                                vBC = nota.ValorServicos,
                                pCOFINS = "0.00",
                                vCOFINS = nota?.Retencao?.cofins.ToString("0.00", CultureInfo.CreateSpecificCulture("en-US"))
                            }
                        }
                    }
                };

                // The ISSQN group is attached after construction as a one-element array in
                // imposto.Items. If this service has no iss, rate and amount become null and
                // vISSRet falls to "0.00", since null never equals 1.
                var imposto = det.imposto;
                var imp = new List<TNFeInfNFeDetImpostoISSQN>();
                imp.Add(new TNFeInfNFeDetImpostoISSQN
                {
                    vBC = nota?.ValorServicos,
                    vAliq = serv?.iss?.aliquota.ToString("0.00", CultureInfo.CreateSpecificCulture("en-US")),
                    vISSQN = serv?.iss?.valor.ToString("0.00", CultureInfo.CreateSpecificCulture("en-US")),
                    vISSRet = serv?.iss?.retido == 1 ? serv?.iss?.valor.ToString("0.00", CultureInfo.CreateSpecificCulture("en-US")) : "0.00"
                });
                imposto.Items = imp.ToArray();

                itens.Add(det);
                // Reimbursement is only considered when a setting is passed and its ReembolsoNfse
                // flag is on. The item is appended directly after the service just added, which
                // keeps the numbering in order.
                if (setting != null && setting.ReembolsoNfse)
                {
                    AdicionarItemDeReembolso(nota, setting, i, serv, itens);
                }
                i++;
            }
            return itens.ToArray();
        }

        /// <summary>
        /// Adds nothing when ValorReembolso is zero or null, or when the issuer's state does not
        /// map to SP. An empty state maps to AC in ObterUfEmit, so it also skips. The item value is
        /// the reimbursement minus the parsed service value: ValorReembolso 150 and ValorServicos
        /// "100.00" put 50 into vUnCom, vProd and vUnTrib. The PIS and COFINS base is the full 150,
        /// and no PIS or COFINS amount is set.
        /// </summary>
        private void AdicionarItemDeReembolso(Nota nota, ReceiptSetting setting, int cont, Servico servico, List<TNFeInfNFeDet> dets)
        {
            if (nota.ValorReembolso.IsZeroOrNull() || ObterUfEmit(nota?.Prestador?.endereco?.uf) != TUfEmi.SP) return;

            var det = new TNFeInfNFeDet
            {
                nItem = $"{dets.Count + 1}",
                prod = new TNFeInfNFeDetProd()
                {
                    cProd = setting.ItemCodeReembolsoNfse,
                    xProd = setting.ItemNameReembolsoNfse,
                    NCM = "00000000",
                    CFOP = "00000000",
                    uCom = "UN",
                    qCom = "1",
                    vUnCom = (nota.ValorReembolso - nota.ValorServicos.ParseDecimalXml()).ParseDecimalToStringF2(),
                    vProd = (nota.ValorReembolso - nota.ValorServicos.ParseDecimalXml()).ParseDecimalToStringF2(),
                    uTrib = "UN",
                    qTrib = "1",
                    vUnTrib = (nota.ValorReembolso - nota.ValorServicos.ParseDecimalXml()).ParseDecimalToStringF2(),
                    indTot = TNFeInfNFeDetProdIndTot.Item0,
                    xPed = "0000"
                },
                imposto = new TNFeInfNFeDetImposto()
                {
                    PIS = new TNFeInfNFeDetImpostoPIS()
                    {
                        Item = new TNFeInfNFeDetImpostoPISPISAliq()
                        {
                            CST = TNFeInfNFeDetImpostoPISPISAliqCST.Item01,
                            vBC = nota.ValorReembolso.ParseDecimalToStringF2(),
                            pPIS = "0.00",
                        }
                    },
                    COFINS = new TNFeInfNFeDetImpostoCOFINS()
                    {
                        Item = new TNFeInfNFeDetImpostoCOFINSCOFINSAliq()
                        {
                            CST = TNFeInfNFeDetImpostoCOFINSCOFINSAliqCST.Item01,
                            vBC = nota.ValorReembolso.ParseDecimalToStringF2(),
                            pCOFINS = "0.00",
                        }
                    }
                }
            };

            // The ISSQN group reuses this service's rate and ISS amount with the note's
            // ValorServicos as base, so the same ISS figures appear on both the service item and
            // its reimbursement item. vISSRet is formatted with en-US culture like the service
            // item.
            var imposto = det.imposto;
            var imp = new List<TNFeInfNFeDetImpostoISSQN>();
            imp.Add(new TNFeInfNFeDetImpostoISSQN
            {
                vBC = nota?.ValorServicos,
                vAliq = servico?.iss?.aliquota.ParseDecimalToStringF2(),
                vISSQN = servico?.iss?.valor.ParseDecimalToStringF2(),
                vISSRet = servico?.iss?.retido == 1 ? servico?.iss?.valor.ToString("0.00", CultureInfo.CreateSpecificCulture("en-US")) : "0.00"
            });
            imposto.Items = imp.ToArray();

            dets.Add(det);

        }

        /// <summary>
        /// A null or empty state falls back to TUfEmi.AC; any other text is parsed into the enum by
        /// ParseEnum.
        /// </summary>
        private TUfEmi ObterUfEmit(string uf)
        {
            if (!string.IsNullOrEmpty(uf))
            {
                return uf.ParseEnum<TUfEmi>("Uf");
            }
            return TUfEmi.AC;
        }

        /// <summary>
        /// Same rule as ObterUfEmit but for the recipient's TUf; a null or empty state gives
        /// TUf.AC.
        /// </summary>
        private TUf ObterUfDest(string uf)
        {
            if (!string.IsNullOrEmpty(uf))
            {
                return uf.ParseEnum<Nfe400.TUf>("Uf");
            }
            return TUf.AC;
        }

    }


    /// <summary>
    /// Result of ConverterJson: the serialized XML, the note's Id, its source Xml link, and whether
    /// the first service's status was anything but AUTORIZADA.
    /// </summary>
    public class XmlNfse
    {
        public string Xml { get; set; }
        public string Identificador { get; set; }
        public bool NotaCancelada { get; set; }
        public string LinkXml { get; set; }
    }
}
