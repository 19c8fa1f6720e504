/*
 * Detects which optional user-defined columns exist in the company database and loads the lookup
 * data the invoice mapping needs, keeping the results in mapper fields that the other partial
 * files share. CarregarCamposDeUsuario and the CarregarParametros methods set boolean flags. Later
 * loaders such as CarregarItens read those flags to decide which extra item columns to select and
 * copy, so the flag setters have to run first. Other loaders fetch CFOPs, usages, fiscal benefits
 * and relevance indicators in bulk from the codes on the document lines. A few helpers fill email
 * copies and export references, and one validates the monophasic ICMS setup.
 */
using Nampula.DI;
using Nampula.DI.Extentiosn;
using Nampula.DI.B1.Administrations;
using Nampula.DI.B1.Itens;
using Nampula.DI.B1.Usages;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TaxOne.Tipos;
using InvoiceOne.DI.Settings;
using InvoiceOne.DI.Models;

namespace InvoiceOne.DI.Processes
{
    public partial class NotaFiscalMapper
    {
        /// <summary>
        /// Fills one flag per optional column so the rest of the mapper tests a boolean instead of
        /// querying the schema again. ExisteCampo is given names without the U_ prefix, while
        /// ExistColumnInSboTable receives the full column name. Checks against _doc.TableName look
        /// at the header table of the document being mapped, so the result can differ between
        /// document types.
        /// </summary>
        private void CarregarCamposDeUsuario()
        {
            _temValorPorUnTrib = CarregarCamposIpiPauta();

            _temConfiguracaoMonofasico = CarregarCamposMonofasico();

            _temModalidadeBc = ExisteCampo($"TXModBc", "INV4");
            _temFcpEfetivo = ExisteCampo($"{Consts.ValorFcpEfetivoTx}", "INV4");
            _temFatorExterior = ExisteCampo("TX_UTribEx", "OITM");
            _temTipoArma = ExisteCampo("TX_TpArma", "OITM");
            _existeFieldIndPres = ExisteCampo("TX_IndPres", _doc.TableName);
            _existeFieldIndIntermediador = ExisteCampo("TX_IndInter", _doc.TableName);
            _existeCampoDataEntrega = ExisteCampo("TX_dPreEntrega", _doc.TableName);
            _existeFieldSetEnd = ExisteCampo("TX_SetEndNfce", _doc.TableName);
            _existeFieldSetIndFisc = ExisteCampo("TX_SetIdFisNfce", _doc.TableName);
            _existeFieldNatOperacao = ExisteCampo("TX_NatOp", _doc.TableName);
            _considerarMeioDePagamento = ExisteCampo("TX_MeioPgt", "OPYM");
            _considerarDescDePagamento = ExisteCampo("TX_DescPag", "OPYM");
            // Besides returning the fuel-tag flag, this call also sets
            // _considerarUfConsumidoraLinha, so it must stay in this method even when fuel tags
            // are turned off.
            _considerarTagsDeCombustivel = CarregarCamposCombustivel();
            _existeCampoPcm = ExisteCampo("TX_Pmc", "INV1");
            _existeConfiguracaoCdBarras = ExisteCampo("TX_cBarra", "OITM");
            _existeConfiguracaoNt = ExisteCampo("TX_nProc", _doc.TableName);
            _existeFatorTribNaLinha = ExisteCampo("TX_FatorTrib", "INV1");
            // Presumed credit on the line needs both the column and the process-level
            // authorization; if either one is false, the flag stays false.
            _ExisteConfiguracaoCreditoPresumido = ExisteCampo("TX_cCredPresumido", "INV1") && _process.CreditoPresumidoAutorizado;
            _existeCampoCredPresRTC = ExisteCampo("TX_cCredPresRTC", "INV1");
            _existeCampoIndDoacao = ExisteCampo("TX_IndDoacao", "INV1");
            _existeIndPagmento = ExisteCampo("TX_indPag", _doc.TableName);
            _existeFinalidadeCfop = ExisteCampo("FinCfop", _doc.TableName);
            _existeCampoSigilo = ExisteCampo("TX_SigiloRef", _doc.TableName);
            _existeCampoCompetenciaApuracaoRetroativa = ExisteCampo("TX_DtCompApur", _doc.TableName);
            _existeCampoDespesasAduaneiras = ExisteCampo("TX_vDespAdu", "INV1");
            _existeCampoBaseCalculoQtCst3 = ExisteCampo(Consts.CampoIpiQuantidade.BaseCalculoIpiQtd.Replace("U_", ""), "INV4");
            // When the effective FCP field exists, the rate counts as available without a second
            // lookup; otherwise the presence of the FCP rate field decides.
            _temFcpAliquota = _temFcpEfetivo ? _temFcpEfetivo : ExisteCampo($"{Consts.ValorAliquotaFcpDifTx}", "INV4");
            _existeCampoConsiderarNcmRastro = ExisteCampo("TX_GerarRastreabilidade", "ONCM");
            _existeCampoGerarRastroUtilizacao = ExisteCampo("TX_GerarRastroUtil", "OUSG");
            // When U_TXcclas is present, the class field is replaced by one bound to that name
            // with size 30 and the flag is set directly. Otherwise the flag depends on whatever
            // name _fieldCClasReforma already holds.
            if (ExistColumnInSboTable("INV4", "U_TXcclas"))
            {

                _fieldCClasReforma = new TableAdapterField("U_TXcclas", "U_TXcclas", 30);
                _existeCampoCClasReforma = true;
            }
            else
            {
                _existeCampoCClasReforma = ExistColumnInSboTable("INV4", _fieldCClasReforma.Name);
            }
            // Same pattern as above: if U_Tx_pef is present, it becomes the reduced rate field
            // typed as double; if not, the name _fieldPercentualAliqReduzida already holds is
            // checked.
            if (ExistColumnInSboTable("INV4", "U_Tx_pef"))
            {

                _fieldPercentualAliqReduzida = new TableAdapterField("U_Tx_pef", "% Alíquota Reduzida", DbType.Double);
                _existeCampoAliquotaEfetiva = true;
            }
            else
            {
                _existeCampoAliquotaEfetiva = ExistColumnInSboTable("INV4", _fieldPercentualAliqReduzida.Name);

            }

            // These checks use the Name of mapper fields such as _fieldReducao2, so the column
            // looked for follows whatever name those fields carry.
            _existeCampoReducaoAliquotaGoverno = ExistColumnInSboTable("INV4", _fieldReducaoAliquotaGoverno.Name);
            _existeCampoReducao2 = ExistColumnInSboTable("INV4", _fieldReducao2.Name);
            _existeCampoTipoEnteGovernamental = ExistColumnInSboTable("OCRD", _fieldTipoEnteGovernamental.Name);
            _existeCampoTipoOperacaoGovernamental = ExistColumnInSboTable(_doc.TableName, _fieldTipoOperacaoGovernamental.Name);
            _existeCampoChaveDFeAnteriorCompraGov = ExistColumnInSboTable(_doc.TableName, _fieldChaveDFeAnteriorCompraGov.Name);
            _existeCampoCClassRegular = ExistColumnInSboTable("INV4", _fieldCClasRegular.Name);
            _existeCampoTribRegular = ExistColumnInSboTable("INV4", _fieldTribRegular.Name);
            _existeCampoValorBaseOutras = ExistColumnInSboTable("INV4", _fieldValoBaseOutras.Name);
            // Both item columns, the regular and the non-regular CST, must exist; CarregarItens
            // selects and reads them as a pair, so one without the other yields false.
            _existeCampoUsuarioItemCstCbsIbsIs = ExistColumnInSboTable("OITM", _campoUsuarioItemCstCbsIbsIs.Name) && ExistColumnInSboTable("OITM", _campoUsuarioItemCstCbsIbsIsRegular.Name);

            _existeCamposDebitoCredito = ExistColumnInSboTable(_doc.TableName, "U_TX_finNFe");
            // Debit and credit note types in the usage table are considered only when both columns
            // exist.
            _existeCamposDebitoCreditoNaUtilizacao = ExistColumnInSboTable("OUSG", "U_TX_tpNFDebito") && ExistColumnInSboTable("OUSG", "U_TX_tpNFCredito");
            _existeCamposNfeReferenciada = ExistColumnInSboTable("INV1", "U_TX_chaveacesso");
            _existeCampoNaoReferenciarDocumentoNoXml = ExistColumnInSboTable("INV21", "U_TX_NaoRefXml");

            _existeCampoUsuarioLinhaCstCbsIbsIs = ExistColumnInSboTable("INV1", Consts.CampoUsuarioLinhaCstCbsIbsIs);
            _existeCampoUsuarioLinhaCstCbsIbsIsRegular = ExistColumnInSboTable("INV1", Consts.CampoUsuarioLinhaCstCbsIbsIsRegular);
            _existeCampoPerOpPropria = ExistColumnInSboTable("INV4", _fieldPerOpPropria.Name);
            _existeCampoCodigoCredPresOper = ExistColumnInSboTable("INV4", _fieldCodigoCredPresOper.Name);
            _existeCampoPercentualCredPresOper = ExistColumnInSboTable("INV4", _fieldPercentualCredPresOper.Name);
            _existeCampoCodigoCreditoPresumidoImposto = ExistColumnInSboTable("INV4", _fieldCodigoCreditoPresumidoImposto.Name);
            _existeCampoCodigoBeneficioRbcImposto = ExistColumnInSboTable("INV4", _fieldCodigoBeneficioRbcImposto.Name);
            // If the local-currency column is present, it replaces the default presumed credit
            // field; otherwise the check uses the name the field already holds.
            if (ExistColumnInSboTable("INV4", Consts.ValorCredPresOperMoedaLocal))
            {
                _fieldValorCredPresOper = new TableAdapterField(Consts.ValorCredPresOperMoedaLocal, "Valor Crédito Presumido da Operação", DbType.Double);
                _existeCampoValorCredPresOper = true;
            }
            else
            {
                _existeCampoValorCredPresOper = ExistColumnInSboTable("INV4", _fieldValorCredPresOper.Name);
            }
            _existeCampoValorServico = ExisteCampo("TX_vServ", _doc.TableName);
        }

        /// <summary>
        /// Returns true only when both IPI unit configuration names on the entity are filled,
        /// contain U_ and, once U_ is removed, exist in INV4. For example, a configured name U_Abc
        /// is checked as Abc. An empty or prefix-less name gives false without any schema query.
        /// </summary>
        private bool CarregarCamposIpiPauta()
        {
            if (string.IsNullOrEmpty(_entidade.CampoQtUnPadraoTribIpi) || string.IsNullOrEmpty(_entidade.CampoValorUnTribIpi))
            {
                return false;

            }

            if (!_entidade.CampoQtUnPadraoTribIpi.Contains("U_") || !_entidade.CampoValorUnTribIpi.Contains("U_"))
            {
                return false;
            }

            if (!ExisteCampo(_entidade.CampoQtUnPadraoTribIpi.Replace("U_", ""), "INV4") || !ExisteCampo(_entidade.CampoValorUnTribIpi.Replace("U_", ""), "INV4"))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Throws when a line uses a monophasic CST, from either the plain or the ST list, but
        /// CarregarCamposMonofasico found the base and ad rem rate fields unusable; any other CST
        /// passes. _temConfiguracaoMonofasico must be loaded first. The message shows LineNum + 1,
        /// so the line with LineNum 0 is reported as item 1.
        /// </summary>
        private void ValidarConfiguracaoIcmsMonofasico(NotaFiscalLinha linha)
        {
            // Só avalia operações com CST monofásico de fato aplicável.
            if (!(Consts.CstMonofasicos.Contains(linha.CstSuffix) ||
                  Consts.CstMonofasicosSt.Contains(linha.CstSuffix)))
            {
                return;
            }

            // Cenário permitido: BC + ad rem.
            if (_temConfiguracaoMonofasico)
            {
                return;
            }

            // O CST indica ICMS monofásico aplicável,
            // mas o cálculo por BC + ad rem não está configurado na Entidade.
            throw new Exception(
                $"Item {linha.LineNum + 1} ({linha.CodigoItem}): o CST {linha.CstSuffix} do ICMS monofásico exige os campos " +
                $"\"Base de cálculo ICMS\" e \"Alíquota ad rem\" do ICMS Monofásico Combustível configurados no cadastro " +
                $"da Entidade, apontando para campos de usuário existentes na tabela de impostos da linha (INV4).");
        }

        /// <summary>
        /// Gives true only when the entity enables monophasic ICMS and both configured names are
        /// non-empty, contain U_ and exist in INV4 once the prefix is stripped. Any failed check
        /// returns false, which later makes ValidarConfiguracaoIcmsMonofasico reject monophasic CST
        /// lines.
        /// </summary>
        private bool CarregarCamposMonofasico()
        {
            // Campos do ICMS Monofásico Combustíveis é cálculo por bc e alíquota, se os campos não estiverem preenchidos desconsidera 

            if (!_entidade.ConsiderarIcmsMonofasico)
            {
                return false;
            }

            if (string.IsNullOrEmpty(_entidade.CampoBcIcmsMonofasico) || string.IsNullOrEmpty(_entidade.CampoAliquotaIcmsMonofasico))
            {
                return false;
            }

            if (!_entidade.CampoBcIcmsMonofasico.Contains("U_") || !_entidade.CampoAliquotaIcmsMonofasico.Contains("U_"))
            {
                return false;
            }

            if (!ExisteCampo(_entidade.CampoBcIcmsMonofasico.Replace("U_", ""), "INV4") || !ExisteCampo(_entidade.CampoAliquotaIcmsMonofasico.Replace("U_", ""), "INV4"))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Uses the table name of the first document line for every column check, so a document
        /// without lines returns false and leaves _considerarUfConsumidoraLinha unchanged.
        /// </summary>
        private bool CarregarCamposCombustivel()
        {
            var fistLine = _doc.Lines.FirstOrDefault();
            if (fistLine == null)
            {
                return false;
            }

            // Set before the entity setting is tested, so the consumer state flag is loaded even
            // when fuel tags are disabled.
            _considerarUfConsumidoraLinha = ExisteCampo("TX_UFCons", fistLine.TableName);

            if (!_entidade.GerarTagsCombustivel)
            {
                return false;
            }

            // Every column in ListaCamposCombustivel must exist, and the first missing one returns
            // false; an empty list yields true.
            foreach (var campo in Consts.ListaCamposCombustivel)
            {
                if (!ExisteCampo(campo, fistLine.TableName))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Fills the flag that CarregarRelevanciItens checks, so it has to run before that loader.
        /// </summary>
        private void CarregarParametrosNfe400()
        {
            _deveGerarParametrosNfe400 = _process.LayoutVersion == SettingService.LayoutVersion400;
        }

        private void CarregarParametrosDeExportacao()
        {
            // The item factor needs both the unit and the factor columns on OITM. The NCM unit and
            // factor are tracked separately because either may exist alone.
            _deveConsiderarFatorDoItem = ExisteCampo("TX_UTrib", "OITM") && ExisteCampo("TX_FatorTrib", "OITM");
            _existeFieldUnNcm = ExisteCampo("TX_UTrib", "ONCM");
            _existeFieldFatorNcm = ExisteCampo("TX_FatorTrib", "ONCM");
        }

        /// <summary>
        /// Depends on _deveConsiderarFatorDoItem, so CarregarParametrosDeExportacao must run first;
        /// until it does, the GTIN flag is false whatever the item columns are.
        /// </summary>
        private void CarregarParametrosGtin()
        {
            // The ANVISA exemption reason is used only when the column exists and the company
            // setting for the technical note is on.
            _considerarConfiguracaoIsencaoAnvisa = ExisteCampo("TX_MotAnvi", "OITM") && _settingCompany.ConsiderarNotaTecnica2018005;
            _existeConfiguracaoGtin = _deveConsiderarFatorDoItem && ExisteCampo("TX_PerUnTrib", "OITM") && ExisteCampo("TX_CodEANTrib", "OITM");
        }

        /// <summary>
        /// Adds one referenced invoice per export entry on every line, carrying that entry's access
        /// key. No de-duplication is done: two lines pointing to the same key add two references.
        /// </summary>
        private void PreencheRefExportacao()
        {
            // TAG de exportação nfe 4.0
            if (!_notaFiscal.Linhas.Any(c => c.ExportacaoItem.Any()))
            {
                return;
            }

            foreach (var linha in _notaFiscal.Linhas)
            {
                foreach (var exportacao in linha.ExportacaoItem)
                {
                    var nfRef = new NotaFiscalReferencia()
                    {
                        ChaveAcessoNfe = exportacao.ChaveNfe
                    };

                    _notaFiscal.NotaReferenciaLista.Add(nfRef);
                }
            }
        }

        /// <summary>
        /// The emitter copy is set from the company settings and then cleared if registered emails
        /// are to be ignored. This order lets the ignore setting win over a configured copy
        /// address.
        /// </summary>
        private void AdicionarCopiasParaEmail()
        {
            if (!string.IsNullOrEmpty(_settingCompany.EmailCopiaEmitente))
            {
                _notaFiscal.EmailCopiaParaEmitente = _settingCompany.EmailCopiaEmitente;
            }

            if (_settingCompany.DesconsiderarEmailsCadastrados)
            {
                _notaFiscal.EmailCopiaParaEmitente = string.Empty;
            }

            // Without copy addresses on the process, the sellers' list is left as it was.
            if (_process.EmailCopia.IsEmpty())
            {
                return;
            }

            // Semicolons are turned into commas so either separator works. For example, x;y,z
            // yields the three entries x, y and z, which are appended to any addresses already in
            // the list.
            var listaDeEmails = _process.EmailCopia.Replace(";", ",").Split(',').ToList();
            _notaFiscal.ListaEmailsVendedores.AddRange(listaDeEmails);
        }

        /// <summary>
        /// Loads all group fiscal benefits only when the company enables benefits by group. The
        /// rows are appended to _beneficioFiscalGrup, so a second call would add them again.
        /// </summary>
        private void CarregarBeneficioFiscal()
        {
            if (!_settingCompany.ConsiderarBeneficioPorGrupo)
            {
                return;
            }

            var beneficios = DBInvOne.GetAll<BeneficioFiscalGrupo>().ToList();

            if (beneficios == null || !beneficios.Any())
            {
                return;
            }

            _beneficioFiscalGrup.AddRange(beneficios);
        }

        /// <summary>
        /// Loads the relevance indicator settings filtered by the entity ID, only for the 4.00
        /// layout; a null result adds nothing.
        /// </summary>
        private void CarregarRelevanciItens()
        {
            if (!_deveGerarParametrosNfe400)
            {
                return;
            }

            var relevancias = DBInvOne.GetAll<SettingRelevanceIndicator>
            (
                new KeyValuePair<string, object>(SettingRelevanceIndicator.FieldsName.CompanyId, _entidade.ID)
            );

            if (relevancias != null)
            {
                _relevanciaItems.AddRange(relevancias);
            }

        }

        /// <summary>
        /// Reads in one query every CFOP whose code appears on any line, using an IN filter built
        /// from the line codes. A code repeated on several lines is passed repeatedly, and the
        /// result replaces _cfops.
        /// </summary>
        private void CarregarCfops()
        {
            var cfop = new NotaFiscalCFOP(_doc.DBName);
            var queryCfop = new TableQuery(cfop);
            queryCfop.Where.Add(new QueryParam(cfop.Collumns[NotaFiscalCFOP.FieldsName.Code], eCondition.In, _doc.Lines.Select(c => c.CFOPCode).ToArray()));

            _cfops = cfop.FillCollection(queryCfop);
        }

        /// <summary>
        /// Same bulk approach for usages: the IN filter takes the Usage value of each line, and the
        /// result replaces _usages.
        /// </summary>
        private void CarregarUtilizacoes()
        {
            var usages = new Usage(_doc.DBName);
            var queryUsages = new TableQuery(usages);

            queryUsages.Where.Add
            (
                new QueryParam(usages.Collumns[Usage.FieldsName.ID], eCondition.In, _doc.Lines.Select(c => c.Usage).ToArray())
            );

            _usages = usages.FillCollection(queryUsages);
        }

        /// <summary>
        /// Fetches all items of the document in one query and attaches the optional user columns to
        /// each Item. The same flags decide which columns are selected and which are read back.
        /// They come from CarregarCamposDeUsuario, CarregarParametrosDeExportacao and
        /// CarregarParametrosGtin, so those must run first. A new optional column has to be added
        /// both to the query and to the callback.
        /// </summary>
        private void CarregarItens()
        {
            var item = new Item(_doc.DBName);
            var queryItem = new TableQuery(item);

            // The IPI export and ANVISA code columns are always selected, with no existence check.
            queryItem.Fields.Add(_fieldExpIpi);
            queryItem.Fields.Add(_fieldCodAnvi);

            if (_considerarConfiguracaoIsencaoAnvisa)
            {
                queryItem.Fields.Add(_fieldMotIsencaoAnvisa);
            }

            if (_deveConsiderarFatorDoItem)
            {
                queryItem.Fields.Add(_fieldFatorTrib);
                queryItem.Fields.Add(_fieldUnTrib);
            }

            if (_existeConfiguracaoGtin)
            {
                queryItem.Fields.Add(_fieldPermiteUnTrib);
                queryItem.Fields.Add(_fieldCodEanTrib);
            }

            if (_temFatorExterior)
            {
                queryItem.Fields.Add(_fieldUnTribEx);
                queryItem.Fields.Add(_fieldFatorTribEx);
                queryItem.Fields.Add(_fieldCodEanTribEx);
            }

            if (_existeConfiguracaoCdBarras)
            {
                queryItem.Fields.Add(_fieldCodBarra);
                queryItem.Fields.Add(_fieldCodBarraTrib);
            }

            if (_existeCampoUsuarioItemCstCbsIbsIs)
            {
                queryItem.Fields.Add(_campoUsuarioItemCstCbsIbsIs);
                queryItem.Fields.Add(_campoUsuarioItemCstCbsIbsIsRegular);
            }

            if (_temTipoArma)
            {
                queryItem.Fields.Add(_fieldArmaDeFogo);
                queryItem.Fields.Add(_fieldDescrArmaFogo);
            }

            queryItem.Where.Add(new QueryParam(item.Collumns[Item.FieldsName.ItemCode], eCondition.In, _doc.Lines.Select(c => c.ItemCode).ToArray()));

            // Runs once per row. It builds new field objects from the class-level templates so
            // each Item holds its own values, reads only the columns selected above, and adds them
            // to the Collumns of that item.
            _items = item.FillCollection<Item>(queryItem, (reader, item1) =>
            {
                TableAdapterField fieldExpIpi = new TableAdapterField(_fieldExpIpi);
                TableAdapterField fieldCodAnvi = new TableAdapterField(_fieldCodAnvi);
                TableAdapterField fieldMotIsencaoAnvisa = new TableAdapterField(_fieldMotIsencaoAnvisa);

                TableAdapterField fieldUnTrib = new TableAdapterField(_fieldUnTrib);
                TableAdapterField fieldFatorTrib = new TableAdapterField(_fieldFatorTrib);

                TableAdapterField fieldPermiteUnTrib = new TableAdapterField(_fieldPermiteUnTrib);
                TableAdapterField fieldCodEanTrib = new TableAdapterField(_fieldCodEanTrib);

                TableAdapterField fieldUnTribEx = new TableAdapterField(_fieldUnTribEx);
                TableAdapterField fieldFatorTribEx = new TableAdapterField(_fieldFatorTribEx);
                TableAdapterField fieldCodEanTribEx = new TableAdapterField(_fieldCodEanTribEx);

                TableAdapterField fieldCodBarra = new TableAdapterField(_fieldCodBarra);
                TableAdapterField fieldCodBarraTrib = new TableAdapterField(_fieldCodBarraTrib);

                TableAdapterField fieldArmaDeFogo = new TableAdapterField(_fieldArmaDeFogo);
                TableAdapterField fieldDescrArmaFogo = new TableAdapterField(_fieldDescrArmaFogo);

                TableAdapterField fieldUsuItemcstCbsIbsIs = new TableAdapterField(_campoUsuarioItemCstCbsIbsIs);
                TableAdapterField fieldUsuItemcstCbsIbsIsRegular = new TableAdapterField(_campoUsuarioItemCstCbsIbsIsRegular);

                if (_temFatorExterior)
                {
                    fieldUnTribEx.Value = reader.Field<string>(fieldUnTribEx.Name);
                    fieldFatorTribEx.Value = reader.Field<string>(fieldFatorTribEx.Name);
                    fieldCodEanTribEx.Value = reader.Field<string>(fieldCodEanTribEx.Name);

                    item1.Collumns.Add(fieldUnTribEx);
                    item1.Collumns.Add(fieldFatorTribEx);
                    item1.Collumns.Add(fieldCodEanTribEx);
                }

                if (_deveConsiderarFatorDoItem)
                {
                    fieldUnTrib.Value = reader.Field<string>(fieldUnTrib.Name);
                    // The factor is read as decimal, while the other optional values are read as
                    // strings.
                    fieldFatorTrib.Value = reader.Field<decimal>(fieldFatorTrib.Name);

                    item1.Collumns.Add(fieldUnTrib);
                    item1.Collumns.Add(fieldFatorTrib);
                }

                if (_existeConfiguracaoGtin)
                {
                    fieldPermiteUnTrib.Value = reader.Field<string>(fieldPermiteUnTrib.Name);
                    fieldCodEanTrib.Value = reader.Field<string>(fieldCodEanTrib.Name);

                    item1.Collumns.Add(fieldPermiteUnTrib);
                    item1.Collumns.Add(fieldCodEanTrib);
                }

                if (_considerarConfiguracaoIsencaoAnvisa)
                {
                    fieldMotIsencaoAnvisa.Value = reader.Field<string>(fieldMotIsencaoAnvisa.Name);

                    item1.Collumns.Add(fieldMotIsencaoAnvisa);
                }

                if (_existeConfiguracaoCdBarras)
                {
                    fieldCodBarra.Value = reader.Field<string>(fieldCodBarra.Name);
                    fieldCodBarraTrib.Value = reader.Field<string>(fieldCodBarraTrib.Name);

                    item1.Collumns.Add(fieldCodBarra);
                    item1.Collumns.Add(fieldCodBarraTrib);
                }

                if (_existeCampoUsuarioItemCstCbsIbsIs)
                {
                    fieldUsuItemcstCbsIbsIs.Value = reader.Field<string>(fieldUsuItemcstCbsIbsIs.Name);
                    fieldUsuItemcstCbsIbsIsRegular.Value = reader.Field<string>(fieldUsuItemcstCbsIbsIsRegular.Name);

                    item1.Collumns.Add(fieldUsuItemcstCbsIbsIs);
                    item1.Collumns.Add(fieldUsuItemcstCbsIbsIsRegular);
                }

                if (_temTipoArma)
                {
                    fieldArmaDeFogo.Value = reader.Field<string>(fieldArmaDeFogo.Name);
                    fieldDescrArmaFogo.Value = reader.Field<string>(fieldDescrArmaFogo.Name);

                    item1.Collumns.Add(fieldArmaDeFogo);
                    item1.Collumns.Add(fieldDescrArmaFogo);
                }

                // These two are read for every row, matching their unconditional selection at the
                // top of the method.
                fieldExpIpi.Value = reader.Field<string>(fieldExpIpi.Name);
                fieldCodAnvi.Value = reader.Field<string>(fieldCodAnvi.Name);

                item1.Collumns.Add(fieldExpIpi);
                item1.Collumns.Add(fieldCodAnvi);
            });
        }
    }
}
