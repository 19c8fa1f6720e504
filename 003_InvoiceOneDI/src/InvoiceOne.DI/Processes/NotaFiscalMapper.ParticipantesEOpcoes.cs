/*
 * Builds the participant parts of the fiscal note (issuer, recipient with contacts, carrier), the
 * option flags on _notaFiscal.Opcoes and the filtered list of document lines. The sources are the
 * SAP document _doc, the company settings _settingCompany, the entity _entidade and
 * _companySource. The participant methods read flags that PreencheOpcoes writes: IsNfce,
 * IsSendMailToContact, UseDocForPartner, IsNfeConjugada and IsStateIsDf. FillNotaFiscal therefore
 * calls PreencheOpcoes first. Inside PreencheOpcoes, later flags depend on earlier ones. Examples
 * are ConsiderarNtRefTributaria before HablitarDeterminacaoCst, and DeveConsiderarNt2018005 before
 * ConsiderarIcmsEfetivoDaLinha.
 */
namespace InvoiceOne.DI.Processes
{
    using ApiRest;
    using Companies;
    using Models;
    using Nampula.DI;
    using Nampula.DI.B1;
    using Nampula.DI.B1.BusinessPartners;
    using Nampula.DI.B1.Documents;
    using Nampula.DI.B1.Helpers;
    using Nampula.DI.SqlDialects;
    using Settings;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using TaxOne.Cte.Sefaz;
    using TaxOne.Dominio;
    using TaxOne.DI.Entidades;
    using TaxOne.Tipos;
    using TaxOne.Tipos.Log;

    /// <summary>
    ///     <see cref="NotaFiscalMapper" />
    /// </summary>
    public partial class NotaFiscalMapper
    {
        /// <summary>
        ///     Preenche as informações do destinatário
        /// </summary>
        /// <remarks></remarks>
        private void PreencheDestinatario()
        {
            // ReceiverService reads the recipient's names, tax ids, address and contact data from
            // the document, shaped by the options built in GetReceiverOptionsDestinatario.
            var receiverService = new ReceiverService(_doc, GetReceiverOptionsDestinatario());
            var recei = receiverService.Create();

            // When ConsiderarDadosFiscais is false, both e-mail fields stay null. Otherwise Email
            // gets the masked form from OcultarEmail and EmailEnv keeps the raw address.
            var pessoaDest = new Partner
            {
                RazaoSocial = recei.CardName,
                NomeFantasia = recei.CardFName,
                Email = recei.ConsiderarDadosFiscais ? OcultarEmail(recei.EMail) : null,
                EmailEnv = recei.ConsiderarDadosFiscais ? recei.EMail : null,
                Telefone = GetTelefoneDestinatario(recei.Phone1, recei.Phone2)
            };

            // An empty phone passes. A non-empty phone shorter than 6 characters throws with the
            // "Destinatário" label.
            CheckFoneIsValid(pessoaDest.Telefone);

            var destFiscalIds = new PartnerFiscalIds
            {
                Cnpj = recei.TaxId0.SafeTrim(),
                Cpf = recei.TaxId4.SafeTrim(),
                InscricaoEstadual = recei.TaxId1.SafeTrim(),
                Suframa = recei.TaxId8.SafeTrim(),
                IdEstrangeiro = recei.TaxId5.SafeTrim(),
                State = recei.State.SafeTrim(),
                IndicadorIeEnum = GetIndicadorIeDestinatario(_doc),
                IndicadorFinalEnum = GetIndicadorFinal(_doc)
            };

            // This must run before CheckFiscalIds, because that check reads the IsImporter and
            // IsExporter flags set here.
            SetInternationalOperation(recei.BacenCode, _doc.ObjType, destFiscalIds);
            // Fiscal-id checks are skipped for NFC-e, so a consumer note may have no CNPJ or CPF.
            if (_notaFiscal.Opcoes.IsNfce == false)
            {
                CheckFiscalIds(destFiscalIds, "Destinatário");
            }

            // The street line is the address type and the street joined by one space. The other
            // parts are trimmed with SafeTrim.
            var endDest = new PartnerAddress
            {
                Street = $"{recei.AddrType} {recei.Street}",
                StreetNo = recei.StreetNo.SafeTrim(),
                Building = recei.Building.SafeTrim(),
                Block = recei.Block.SafeTrim(),
                IbgeCode = recei.IbgeCode.SafeTrim(),
                CountyName = recei.CountyName.SafeTrim(),
                ZipCode = recei.ZipCode.SafeTrim(),
                BacenCountry = recei.BacenCode.SafeTrim(),
                CountryName = recei.CountryName.SafeTrim(),
                State = recei.State.SafeTrim()
            };

            /*Enviar Email para Contato*/

            if (_notaFiscal.Opcoes.IsSendMailToContact && recei.ConsiderarDadosFiscais)
            {
                // Loads every contact registered under the document's CardCode. The active-status
                // filtering happens in the next step.
                var contacts = B1Helper.GetAll<BusinessPartnerContact>(_doc.DBName,
                    new KeyValuePair<string, object>(BusinessPartnerContact.FieldsName.CardCode, _doc.CardCode));

                // When OCPR has the NFeRcpn column, SendToContact also filters each active
                // contact, which means one database query per contact. Without the column, every
                // active contact is kept.
                var partnersContact = ExistColumnInSboTable("OCPR", "NFeRcpn") ?
                    contacts.Where(c => c.IsActive() && SendToContact(c, _partner.CardType)) : contacts.Where(c => c.IsActive());

                var contatos = new List<PartnerContact>();
                foreach (var c in partnersContact)
                {
                    var contact = new PartnerContact
                    {
                        Nome = c.Name,
                        EMail = OcultarEmail(c.E_MailL),
                        EmailEnv = c.E_MailL
                    };
                    contatos.Add(contact);
                }

                // Contatos is only assigned on this branch. Otherwise the property keeps whatever
                // Partner gives it by default.
                pessoaDest.Contatos = contatos;
            }

            pessoaDest.FiscalIds = destFiscalIds;
            pessoaDest.Endereco = endDest;
            _notaFiscal.Destinatario = pessoaDest;

            // This setting blanks only the recipient's own two e-mail fields. Contact e-mails
            // collected above are not affected.
            if (_settingCompany.DesconsiderarEmailsCadastrados)
            {
                pessoaDest.Email = string.Empty;
                pessoaDest.EmailEnv = string.Empty;
            }
        }

        /// <summary>
        /// UseUserFieldsAdressPn and the three user-field names are set only when
        /// PermitirInformarTelefoneEmailEndereco is on. Otherwise they keep their ReceiverOptions
        /// defaults.
        /// </summary>
        private ReceiverOptions GetReceiverOptionsDestinatario()
        {
            var optRecei = new ReceiverOptions
            {
                UseDocForPartner = _notaFiscal.Opcoes.UseDocForPartner,
                IsConsumidor = _notaFiscal.Opcoes.IsNfce,
                UseBacenCodeForSap = _entidade.ConsiderarCodigoBacemDoSap
            };

            if (_settingCompany.PermitirInformarTelefoneEmailEndereco == true)
            {
                optRecei.UseUserFieldsAdressPn = true;
                optRecei.UserFieldNameAdressDdd = _settingCompany.DddEnderecoFieldName;
                optRecei.UserFieldNameAdressTelefone = _settingCompany.TelefoneEnderecoFieldName;
                optRecei.UserFieldNameAdressEmail = _settingCompany.EmailEnderecoFieldName;
            }

            return optRecei;
        }

        /// <summary>
        /// With PermitirInformarTelefoneEmailEndereco on, the raw phones are concatenated and then
        /// cleaned. Otherwise each phone is cleaned on its own, and PartnerTelEnum picks the order
        /// or a single phone. Example with phone1 "11" and phone2 "33334444": Telefone2Telefone1
        /// gives "3333444411", and the default case gives "33334444".
        /// </summary>
        private string GetTelefoneDestinatario(string phone1, string phone2)
        {
            string fone;

            if (_settingCompany.PermitirInformarTelefoneEmailEndereco)
            {
                fone = phone1 + phone2;
                return fone.NoSimbols().NoSpaces();
            }

            // The null-coalescing keeps a null result from NoSimbols/NoSpaces out of the
            // concatenation and the IsNullOrEmpty choice below.
            phone1 = phone1.NoSimbols().NoSpaces() ?? string.Empty;
            phone2 = phone2.NoSimbols().NoSpaces() ?? string.Empty;

            switch (_entidade.PartnerTelEnum)
            {
                case PartnerTelephoneEnum.TelefoneOrigin1Telefone2:
                    fone = phone1 + phone2;
                    break;
                case PartnerTelephoneEnum.Telefone2Telefone1:
                    fone = phone2 + phone1;
                    break;
                default:
                    // Default case: phone2 wins when it is non-empty, otherwise phone1 is used.
                    fone = string.IsNullOrEmpty(phone2) ? phone1 : phone2;
                    break;
            }

            return fone;
        }

        /// <summary>
        /// Selects the contact's code from OCPR. For suppliers, the row also has to have NFeRcpn =
        /// 'Y', so a supplier contact without that flag returns false. For other card types, the
        /// contact only needs to exist.
        /// </summary>
        private bool SendToContact(BusinessPartnerContact partnerContact, eCardType cardType)
        {
            var query = $"Select {"CntctCode".Quote()} From {_companySource.CompanyDb.TblFullName("OCPR")} " +
                        $"Where {"CntctCode".Quote()} = '{partnerContact.CntctCode}' ";

            if (cardType == eCardType.cSupplier)
            {
                query += $" And {"NFeRcpn".Quote()} = 'Y'";
            }

            // A non-empty scalar means a matching row was found.
            return string.IsNullOrEmpty(Connection.Instance.
                       SqlExecuteScalar<string>(query)) == false;
        }

        /// <summary>
        /// Checks the column on the company database given by _companySource.CompanyDb.
        /// </summary>
        private bool ExistColumnInSboTable(string tableName, string columnName)
        {
            return Connection.Instance.ExistsColumn(_companySource.CompanyDb, tableName, columnName);
        }

        /// <summary>
        /// Preencher informações da transportadora
        /// </summary>
        private void PreencheTransportadora()
        {
            // ICMS-ST refund notes never carry a carrier. Without the client-as-carrier setting, a
            // document with no Carrier code clears Transportadora.
            if (_notaFiscal.Opcoes.IsRessarcimentoIcmsSt ||
                (_settingCompany.UseClientAsTransporter == false && string.IsNullOrEmpty(_doc.TaxExtension.Carrier)))
            {
                _notaFiscal.Transportadora = null;
                return;
            }

            // With UseClientAsTransporter on and no Carrier code, the method returns without
            // touching Transportadora, so any earlier value stays.
            if (_settingCompany.UseClientAsTransporter && string.IsNullOrEmpty(_doc.TaxExtension.Carrier))
            {
                return;
            }

            // The client is used as carrier only when the document's Carrier equals the configured
            // TransporterCardCode. Any other carrier code is read as an ordinary partner.
            var useClientAsTransporter = _settingCompany.UseClientAsTransporter &&
                                         _settingCompany.TransporterCardCode == _doc.TaxExtension.Carrier;

            var optRecei = new ReceiverOptions
            {
                IsTransporter = true,
                UseClientAsTransporter = useClientAsTransporter,
                UseBacenCodeForSap = _entidade.ConsiderarCodigoBacemDoSap,
                UseDocForPartner = _settingCompany.UseDocForPartner
            };

            var receiverService = new ReceiverService(_doc, optRecei);
            var recei = receiverService.Create();

            // Validates the carrier's fiscal ids with the "Transportador" label.
            recei.CheckFiescalIds(false, false, "Transportador");

            var transporter = new Partner
            {
                RazaoSocial = recei.CardName,
                NomeFantasia = recei.CardFName
            };

            // Carrier e-mail is filled only when IsSendMailToCarrier is set. Email is masked and
            // EmailEnv is raw, as for the recipient.
            if (_settingCompany.IsSendMailToCarrier)
            {
                transporter.Email = OcultarEmail(recei.EMail);
                transporter.EmailEnv = recei.EMail;
            }

            // Cnpj and Cpf are copied as read, and only the state registration is trimmed.
            var transportFiscalIds = new PartnerFiscalIds
            {
                Cnpj = recei.TaxId0,
                Cpf = recei.TaxId4,
                InscricaoEstadual = recei.TaxId1.Trim()
            };

            // Street packs type, street, number, building and block into one trimmed line, while
            // the same parts are also sent separately below.
            var transpEndereco = new PartnerAddress
            {
                Street = (recei.AddrType + " " +
                          recei.Street + " " +
                          recei.StreetNo + " " +
                          recei.Building + " " +
                          recei.Block).Trim(),
                StreetNo = recei.StreetNo.Trim(),
                Building = recei.Building.Trim(),
                Block = recei.Block.Trim(),
                IbgeCode = recei.IbgeCode,
                CountyName = recei.CountyName.Trim(),
                ZipCode = recei.ZipCode.Trim(),
                BacenCountry = recei.BacenCode.Trim(),
                CountryName = recei.CountryName.Trim(),
                State = recei.State.Trim()
            };

            transporter.FiscalIds = transportFiscalIds;
            transporter.Endereco = transpEndereco;
            _notaFiscal.Transportadora = transporter;
        }

        /// <summary>
        ///     Verifica se o e-mail deve ser ocultado
        /// </summary>
        /// <param name="email"></param>
        private string OcultarEmail(string email)
        {
            // Addresses are returned unchanged when masking is turned off, when the value is
            // empty, or when the SEFAZ provider is CloudFiori or ApiRestPersonalizado.
            try
            {
                var isProvedorSefazHomologacaoOrPersonalizado =
                    _settingCompany.ProvedorSefazIdEnum == ProvedorSefazEnum.CloudFiori ||
                    _settingCompany.ProvedorSefazIdEnum == ProvedorSefazEnum.ApiRestPersonalizado;

                if (_settingCompany.NaoOcultarEmailDoPn || string.IsNullOrEmpty(email) || isProvedorSefazHomologacaoOrPersonalizado)
                {
                    return email;
                }

                var emailParts = email.Split('@');
                var newEmail = emailParts[0].MaxLength(1);
                newEmail = $"{newEmail}*{emailParts[0].MaxLengthRight(1)}";
                var length = emailParts[1].IndexOf('.');
                var newDomainEmail = emailParts[1].MaxLength(1);
                var partDomain = emailParts[1].MaxLength(length);
                var partDomain2 = partDomain.MaxLengthRight(1);
                var domain = emailParts[1].Replace(partDomain, "");

                return $"{newEmail}@{newDomainEmail}*{partDomain2}*{domain}";
            }
            catch (Exception e)
            {
                // Any failure, such as an address with no '@', which makes emailParts[1] throw, is
                // logged, and the original unmasked address is returned.
                LOG.Error($"Erro ao ocultar e-mail. Erro: {e.Message}");
                return email;
            }
        }

        /// <summary>
        ///     Verificar campos do destinatário
        /// </summary>
        /// <param name="fiscalIds"></param>
        /// <param name="pSource"></param>
        /// <remarks></remarks>
        private void CheckFiscalIds(PartnerFiscalIds fiscalIds, string pSource)
        {
            // A CNPJ is required when the ids say CNPJ and the operation is neither import nor
            // export.
            if (!fiscalIds.IsImporter && !fiscalIds.IsExporter && fiscalIds.IsCnpj() && string.IsNullOrEmpty(fiscalIds.Cnpj))
            {
                throw new Exception(
                    "Dados de Identificação Fiscal (CNPJ/CPF) do parceiro, não informado. Origem [" + pSource + "]");
            }

            // Outside foreign operations, at least one of CNPJ, CPF or foreign id must be
            // non-empty. Concatenating them is empty only when all three are null or empty.
            if (!fiscalIds.IsOperacaoExterior() &&
                string.IsNullOrEmpty(fiscalIds.Cnpj + fiscalIds.Cpf + fiscalIds.IdEstrangeiro))
            {
                throw new Exception(
                    "É necessario que o parceiro possua ao menos um CPF, ou CNPJ ou Id Estrangeiro!");
            }
        }

        /// <summary>
        ///     Caso informe código Bacem diferente de BR, seta com true, a flag para tratamento de operação internacional.
        /// </summary>
        /// <param name="bacenCode"></param>
        /// <param name="pObjectType"></param>
        /// <param name="fiscalIds"></param>
        /// <remarks></remarks>
        private void SetInternationalOperation(string bacenCode, eDocumentObjectType pObjectType,
            PartnerFiscalIds fiscalIds)
        {
            // "1058" is treated as domestic, and a null or empty code is also domestic. Any other
            // code with a Payment transaction marks an importer. With a Receipt transaction it
            // marks an exporter. Other transaction types set neither flag.
            var txType = DocumentObjectType.GetDocTransactionType(pObjectType);

            var isInternational = bacenCode != "1058";

            if (string.IsNullOrEmpty(bacenCode))
            {
                isInternational = false;
            }

            fiscalIds.IsImporter = isInternational && txType == eTransactionType.Payment;
            fiscalIds.IsExporter = isInternational && txType == eTransactionType.Receipt;
        }

        /// <summary>
        ///     Preenche as informações do emitente
        /// </summary>
        /// <remarks></remarks>
        private void PreencheEmitente()
        {
            // Issuer data comes from _companySource rather than from the document, except the
            // SUFRAMA id, which comes from _entidade.
            var pessoaEmit = new Partner
            {
                RazaoSocial = _companySource.FiscalName,
                NomeFantasia = _companySource.Name,
                DddTelefone = _companySource.FoneDDD,
                Telefone = _companySource.Fone
            };

            // DDD and number are cleaned and joined before the length check, and the "Emitente"
            // label is used on failure.
            CheckFoneIsValid(pessoaEmit.DddTelefone.NoSpaces().NoSimbols() + pessoaEmit.Telefone.NoSpaces().NoSimbols(), true);

            var emitFiscalIds = new PartnerFiscalIds
            {
                Cnpj = _companySource.TaxId1,
                Cpf = _companySource.TaxIdCpf,
                InscricaoEstadual = _companySource.TaxId2,
                Suframa = _entidade.Suframa.SafeTrim()
            };

            // Municipal registration and CNAE are sent only for a conjugated NF-e or an issuer in
            // DF.
            if (_notaFiscal.Opcoes.IsNfeConjugada || _notaFiscal.Opcoes.IsStateIsDf)
            {
                emitFiscalIds.InscricaoMunicipal = _companySource.TaxIdIM;
                emitFiscalIds.Cnae = _companySource.CNAECode;
            }

            // For a tax-substitute entity, the ST state registration is looked up by the company,
            // the document's state and the first line's CFOP. An empty CFOP is used when there are
            // no lines.
            if (_entidade.SubstitutoTributario)
            {
                var cfop = _doc.Lines?.FirstOrDefault()?.CFOPCode ?? string.Empty;
                emitFiscalIds.InscricaoEstatualST = _compService.GetIebyUf(_companySource.Id, _doc.TaxExtension.State, cfop);
            }

            emitFiscalIds.CodigoRegimeTributario = _settingCompany.TaxRegimeIdEnum;
            emitFiscalIds.CodigoRegimeTributarioIss = _settingCompany.TaxRegimeIdIssEnum;

            // The issuer's country is fixed to "1058", the same code SetInternationalOperation
            // treats as domestic.
            var endEmit = new PartnerAddress
            {
                ZipCode = _companySource.ZipCode.Trim(),
                State = _companySource.State.Trim(),
                BacenCountry = "1058",
                StreetNo = _companySource.StreetNo.Trim(),
                Block = _companySource.Block.Trim(),
                Building = _companySource.Building.Trim(),
                Street = _companySource.Street.Trim(),
                IbgeCode = _companySource.IbgeCode.Trim(),
                CountyName = _companySource.CountyName.Trim()
            };

            pessoaEmit.PessoaFisica = _companySource.PessoaFisica;

            pessoaEmit.FiscalIds = emitFiscalIds;
            pessoaEmit.Endereco = endEmit;
            _notaFiscal.Emitente = pessoaEmit;
        }

        /// <summary>
        /// Null or empty phones are accepted. Only a length under 6 characters is rejected here.
        /// </summary>
        private void CheckFoneIsValid(string fone, bool emit = false)
        {
            if (string.IsNullOrEmpty(fone))
                return;

            var source = emit ? "Emitente" : "Destinatário";

            if (fone.Length < 6)
            {
                throw new Exception($"Telefone [" + fone + "] do " + source + " fora do padrão esperado!\n" +
                                    "Telefone deve conter entre 6 e 14 caracteres.");
            }
        }

        /// <summary>
        ///     Preenche Opcões
        /// </summary>
        /// <remarks></remarks>
        private void PreencheOpcoes()
        {
            // Most flags are copied straight from the company settings. The derived ones below mix
            // document data with flags already set on Opcoes, so their order matters.
            _notaFiscal.Opcoes.CreateDateOutTag = _settingCompany.CreateDateOutTag;
            _notaFiscal.Opcoes.GerarTagCobrEmDevol = _settingCompany.GerarTagCobrEmDevol;
            _notaFiscal.Opcoes.NaoEnviarDataNfce = _settingCompany.NaoEnviarDataNfce;
            // The note counts as a reserve note when the document's isIns is Yes.
            _notaFiscal.Opcoes.IsNotaFiscalReserva = _doc.isIns == eYesNo.cYes;
            _notaFiscal.Opcoes.IsDescUtilizacaoNatOp = _settingCompany.UseDescUsageForNatOp;
            _notaFiscal.Opcoes.CreateDateOutTag = _settingCompany.CreateDateOutTag;
            _notaFiscal.Opcoes.IsChargeBack = _process.IsSendChargeBack();
            _notaFiscal.Opcoes.IsSendMailToContact = _settingCompany.IsSendMailToContact;
            _notaFiscal.Opcoes.UseDecimalFromSbo = _settingCompany.UseDecimalFromSbo;
            // IsStateIsDf, compared case-insensitively, decides whether PreencheEmitente adds the
            // municipal registration and CNAE.
            _notaFiscal.Opcoes.IsStateIsDf = _companySource.State.ToUpper().Equals("DF");
            _notaFiscal.Opcoes.UseDocForPartner = _settingCompany.UseDocForPartner;
            _notaFiscal.Opcoes.NotCreateCobrTag = _settingCompany.NotCreateCobrTag;
            // Becomes true whenever the current local date is on or after the fixed cutoff written
            // here.
            _notaFiscal.Opcoes.IsLeiTransparencia = DateTime.Now.Date >= new DateTime(2013, 6, 1);
            _notaFiscal.Opcoes.HighlightTaxForAllCustomers = _settingCompany.HighlightTaxForAllCustomers;
            _notaFiscal.Opcoes.NaoRealizarEscapeObsItem = _settingCompany.NaoRealizarEscapeObsItem;
            _notaFiscal.Opcoes.NaoGerarTagvTotTrib = _settingCompany.NaoGerarTagvTotTrib;
            _notaFiscal.Opcoes.GerarRastreabilidade = _settingCompany.CreateBatchTagProd;
            _notaFiscal.Opcoes.NaoGerarTpagSemPagamento = _settingCompany.DesabilitarTagSemPagamento;
            _notaFiscal.Opcoes.NaoGerarImpostosNotasDebitoCredito = _settingCompany.NaoGerarImpostosNotasDebitoCredito;
            _notaFiscal.Opcoes.ConsiderarNotaTecnica2026008 = _settingCompany.ConsiderarNotaTecnica2026008;
            _notaFiscal.Opcoes.AtualizacaoSchemaIbsCbsMonofasico = _settingCompany.AtualizacaoSchemaIbsCbsMonofasico;

            // Documents whose object type is in ObjectTypesSemFinanceiro are marked as
            // non-financial.
            _notaFiscal.Opcoes.IsFinancial =
                !Models.Consts.ObjectTypesSemFinanceiro.Exists(pC => pC == _doc.ObjType);

            // devolução de entrada: devolução ou nota de crédito de compra com linha de CFOP de devolução (IsNfDevolucao só é preenchido mais abaixo)
            _notaFiscal.Opcoes.IsNfDevolucaoEntrada = _doc.Lines.Any(l => Models.Consts.CfopsDevolucao.Contains(l.CFOPCode.NoSimbols())) &&
                                                      Models.Consts.ObjectTypesDevolucaoEntrada.Exists(pC => pC == _doc.ObjType);

            SetDecimaisForCompany();
            _notaFiscal.Opcoes.TaxExtensionTableName = _doc.TaxExtension.TableName;

            _notaFiscal.Opcoes.DeveConsiderarNt2018005 = _settingCompany.ConsiderarNotaTecnica2018005;
            _notaFiscal.Opcoes.DeveConsiderarNt2020006 = _settingCompany.ConsiderarNotaTecnica2020006;
            _notaFiscal.Opcoes.DeveConsiderarNt2023004 = _settingCompany.ConsiderarNotaTecnica2023004;
            _notaFiscal.Opcoes.ConsiderarNotaTecnica2025v001 = _settingCompany.ConsiderarNotaTecnica2025001;
            // ConsiderarNtRefTributaria must be assigned before the next line, because
            // DeveHabilitarDeterminacaoPorCst reads it.
            _notaFiscal.Opcoes.ConsiderarNtRefTributaria = DeveConsiderarReformaTributaria();
            _notaFiscal.Opcoes.HablitarDeterminacaoCst = DeveHabilitarDeterminacaoPorCst();
            _notaFiscal.Opcoes.ConsiderarSchemasSefaz = _settingCompany.ConsiderarSchemasSefaz;
            _notaFiscal.Opcoes.ManterCaracteresEspeciaisLogradouroXml = _settingCompany.ManterCaracteresEspeciaisLogradouroXml;
            // Line ICMS is used only when both the entity flag and NT 2018.005, assigned above,
            // are on.
            _notaFiscal.Opcoes.ConsiderarIcmsEfetivoDaLinha = _entidade.ConsiderarIcmsEfetivoDaLinha && _notaFiscal.Opcoes.DeveConsiderarNt2018005;

            if (_notaFiscal.Opcoes.IsNfce)
            {
                _notaFiscal.Opcoes.EnviarRespTecnico = _settingCompany.EnviarRespTecNfce;
            }
            else
            {
                _notaFiscal.Opcoes.EnviarRespTecnico = _settingCompany.EnviarRespTecNfe;
            }

            // The CSRT flag can only be true when the technical-responsible data is being sent.
            _notaFiscal.Opcoes.PreencherCsrtRespTecnico = _notaFiscal.Opcoes.EnviarRespTecnico ? _settingCompany.CsrtResponsavelTec : false;
            _notaFiscal.Opcoes.DestacarImpRetidoComoOutros = _settingCompany.DestacarImpRetidoComoOutros;
            // One line with a return CFOP, after symbols are removed, is enough to mark the whole
            // note as a return.
            _notaFiscal.Opcoes.IsNfDevolucao =
                _doc.Lines.Any(l =>
                    Models.Consts.CfopsDevolucao.Contains(l.CFOPCode.NoSimbols()));

            // With the marketing payment tag for returns enabled, a return exits here and
            // NfeSemPagamento keeps its previous value.
            if (_notaFiscal.Opcoes.IsNfDevolucao && _settingCompany.HabilitarTagPagMarketingDevolucao)
            {
                return;
            }

            // Reads flags set earlier on Opcoes: IsChargeBack above, and the usage-based ones from
            // SetTaxCompl. Those must already be set for this to count them.
            _notaFiscal.Opcoes.NfeSemPagamento = _notaFiscal.Opcoes.IsNfDevolucao ||
                                                _notaFiscal.Opcoes.IsNfeEstornoAvulso ||
                                                _notaFiscal.Opcoes.IsNfeAjuste ||
                                                _notaFiscal.Opcoes.IsNfeAjusteSimbolico ||
                                                _notaFiscal.Opcoes.IsNfeAjusteCiapOuDifal ||
                                                _notaFiscal.Opcoes.IsRessarcimentoIcmsSt ||
                                                _notaFiscal.Opcoes.IsChargeBack ||
                                                _notaFiscal.Opcoes.IsDiferencialIcms ||
                                                _notaFiscal.Opcoes.IsTaxTransf ||
                                                _notaFiscal.Opcoes.IsNfeTransferenciaCreditoAculumado;

            // A note with payment keeps it only as a sales invoice, or as a purchase invoice when
            // GenerateTagPagPurchases is on. For example, a credit note that is not a return
            // becomes without payment here.
            if (_notaFiscal.Opcoes.NfeSemPagamento == false)
            {
                if (_settingCompany.GenerateTagPagPurchases &&
                    _doc.ObjType == eDocumentObjectType.oPurchaseInvoices)
                {
                    return;
                }

                if (_doc.ObjType != eDocumentObjectType.oInvoices)
                {
                    _notaFiscal.Opcoes.NfeSemPagamento = true;
                }
            }
        }

        /// <summary>
        ///  Utilizado para habilitar ou não o parâmetro de "Determinação por CST.
        /// </summary>
        /// <returns></returns>
        private bool DeveHabilitarDeterminacaoPorCst()
        {
            // Returns false without a license check when the tax reform or the CST setting is off.
            if (_notaFiscal.Opcoes.ConsiderarNtRefTributaria == false ||
                _settingCompany.HablitarDeterminacaoCst == false)
            {
                return false;
            }


            // When the license is missing, a historic entry is added to the current batch, and
            // false is returned so the CST determination stays off.
            var r = LicenciamentoExtentions.VerificarLicenciamentoReformaFast(_settingCompany, true);

            if (r == false)
            {
                var str = $"Licenciamento do Reforma Fast não encontrado para a empresa {_settingCompany.CompanyName}";

                _processService.AddHistoric(_settingCompany, _process.BatchId, ProcessStatusEnum.None, str, false);
            }

            return r;
        }

        /// <summary>
        /// Verifica permissão de geração dos campos de reforma tributária 2026
        /// COFINS, PIS e ICMS.
        /// </summary>
        /// <returns></returns>
        private bool DeveConsiderarReformaTributaria()
        {
            // The server date is used, not the local clock. With no VigenciaReformaTributaria, the
            // lifted comparison against null gives false.
            var dtServ = DataBaseAdapter.GetServerDate();
            var b = dtServ.Date >= _settingCompany.VigenciaReformaTributaria?.Date;

            // All four conditions must hold: the setting, the Sefaz provider, the Normal tax
            // regime, and the start date already reached.
            return _settingCompany.ConsiderarNtRefTributaria &&
                   _settingCompany.ProvedorSefazIdEnum == ProvedorSefazEnum.Sefaz &&
                   _settingCompany.TaxRegimeIdEnum == TaxRegimeEnum.Normal &&
                   b;
        }

        /// <summary>
        ///     Obtém as linhas do documento
        /// </summary>
        /// <returns></returns>
        /// <remarks></remarks>
        private List<Line> GetLines()
        {
            // Ordinary lines are kept. Kit parents ("S") and kit children ("I") are kept only with
            // a price above zero. For example, a parent at 0 with a child at 10 yields the child
            // but not the parent.
            bool diferenteDeKitPaiEFilho(Line line) => line.TreeType != "S" && line.TreeType != "I";

            bool kitPaiComPreco(Line line) => line.TreeType == "S" && line.Price > decimal.Zero;

            bool kitFilhoComPreco(Line line) => line.TreeType == "I" && line.Price > decimal.Zero;
            /*
              * TreeType
              * I = Item de Kit (filho)
              * S = Kit Pai
              * T = Modelo de Kit
              */
            var linhasDoc = _doc.Lines.Where(line =>
                diferenteDeKitPaiEFilho(line) ||
                kitPaiComPreco(line) ||
                kitFilhoComPreco(line)).OrderBy(c => c.LineNum).ToList();

            // Kit model lines ("T") pass the first filter, since they are neither "S" nor "I", and
            // are dropped only by this setting.
            if (_settingCompany.DesconsiderarKitModeloNfe)
            {
                linhasDoc.RemoveAll(l => l.TreeType == "T");
            }

            // Lines matching an entry of _notaFiscalItemKit by ItemCode and LineNum are removed,
            // so that list must be filled before this runs.
            if (_notaFiscalItemKit.Any())
            {
                _notaFiscalItemKit.ForEach(k => { linhasDoc.RemoveAll(l => l.ItemCode == k.ItemCode && l.LineNum == k.LineNum); });
            }

            return linhasDoc;
        }
    }
}
