/*
 * Part of NotaFiscalMapper that fills the invoice model's authorized-XML list, footer discount
 * spreading, purchase tag, sales-person e-mail lists and export data from the source document in
 * _doc. Each method reads company settings (_settingCompany) and writes onto the shared
 * _notaFiscal model. Column-existence checks (ExisteCampo, ExistColumnInSboTable) decide whether
 * optional user fields are queried. Export data is taken from the first source that yields data:
 * standard document fields, then the U_TX_ user fields, then the Exporter settings table. A
 * missing required value raises an Exception with a Portuguese message.
 */
using InvoiceOne.DI.Models;
using InvoiceOne.DI.Processes;
using InvoiceOne.DI.Scripts;
using InvoiceOne.DI.Settings;
using Nampula.DI;
using Nampula.DI.B1;
using Nampula.DI.B1.BusinessPartners;
using Nampula.DI.B1.Documents;
using Nampula.DI.Extentiosn;
using Nampula.DI.SqlDialects;
using Ninject;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Transactions;
using TaxOne.DI;
using TaxOne.DI.Entidades;
using TaxOne.Dominio;
using TaxOne.Tipos;

namespace InvoiceOne.DI.Processes {
    public partial class NotaFiscalMapper {

        /// <summary>
        /// Sets the ICMS relief flags from the company option and from whether the needed fields
        /// exist. The standard flag needs only the reason field, and the full flag also needs the
        /// value field. The withheld-tax flag checks the reason field in the withheld-tax table
        /// instead. The last two flags depend on their own technical-note options.
        /// </summary>
        private void SetDesoneracaoDeIcms(String tableName){
            var existeMotivoDesoneracao  = ExisteCampo(Consts.MotivoDesoneracao,tableName);
            
            _temDesoneracaoDeIcmsPadrao =
                _settingCompany.InformarDesoneracao && existeMotivoDesoneracao ;

            _temDesoneracaoDeIcms = 
                _settingCompany.InformarDesoneracao && ExisteCampo(Consts.ValorDesoneracao,tableName) 
                                                    && existeMotivoDesoneracao;

            _temDesoneracaoDeIcmsPorImpostoRetido =
                _settingCompany.InformarDesoneracao && ExisteCampo(Consts.MotivoDesoneracao, Consts.TabelaImpostoRetidoNaFonte);
            _temCampoValorDesonecaoSt = _settingCompany.ConsiderarNotaTecnica2020005v1 && ExisteCampo(Consts.valorIcmsDesoneradoSt, tableName);

            // The constant is looked up with "U_" removed, because ExisteCampo compares against
            // the AliasID column of CUFD as given.
            _temCampoIndicadorDeson = _settingCompany.ConsiderarNotaTecnica2023004 && ExisteCampo(Consts.IndicadorDeDeson.Replace("U_",string.Empty), tableName);
        }

        /// <summary>
        /// Returns false at the first listed column missing from the table. The one exception is
        /// the destination poverty-fund base field, which may be missing when NFe 4.00 parameters
        /// are not required. An empty list returns true.
        /// </summary>
        private bool CheckExistsFieldsDifal(List<string> campos, string tableName) {
            foreach (var c in campos) {
                if (ExistColumnInSboTable(tableName, c)) {
                    continue;
                }
                if (_deveGerarParametrosNfe400 || !c.Equals(Consts.CamposIcmsOperacaoInterstadual.BaseCalculoFundoCombatePobrezaDestinatario))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Fills AutXml, the CPF/CNPJ entries allowed to download the XML, from three sources in
        /// turn, and each source only adds entries. The first is the entity's responsible persons,
        /// the second is flagged contacts of the business partner, and the third is a semicolon
        /// list from CommService.
        /// </summary>
        private void PreencheAutorizacaoObterXml() {
            if (_settingCompany.ContadorIdentificacaoFiscalAutorizado) {
                // Responsible persons are loaded only when the entity has none in memory, so later
                // documents for the same entity reuse the list.
                if (_entidade.Responsaveis.IsEmpty()) {
                    _entidade.Responsaveis = DBTaxOne.GetAll<EntidadeResponsavel>(new KeyValuePair<string, object>(EntidadeResponsavel.FieldsName.Entidade, _entidade.ID));
                }
                foreach (var r in _entidade.Responsaveis) {
                    var responsavel = DBTaxOne.GetByKey<Responsavel>(r.Responsavel);
                    var CpfPreenchido = !responsavel.CPF.IsEmpty();
                    // CNPJ wins over CPF, and a person with neither is skipped.
                    if (!responsavel.CNPJ.IsEmpty()) {
                        _notaFiscal.AutXml.Add(new NotaFiscalAutorizacaoXml { CNPJ = responsavel.CNPJ });
                    }
                    else if (CpfPreenchido) {
                        _notaFiscal.AutXml.Add(new NotaFiscalAutorizacaoXml { CPF = responsavel.CPF });
                    }
                }
            }
            // Contacts are read only when both user fields exist on OCPR, because the query names
            // both columns.
            if (ExistColumnInSboTable("OCPR", Consts.CamposContatoAutorizacaoXml.AutorizadoObterXml)
            && ExistColumnInSboTable("OCPR", Consts.CamposContatoAutorizacaoXml.CnpjCpfAutorizado)) {
                foreach (var cpfCnpj in GetCpfCnpjAutorizadosReceberXml(_doc.CardCode)) {
                    // More than 11 digits after removing symbols means a CNPJ; for example,
                    // "12.345.678/0001-90" has 14 digits and becomes a CNPJ, while
                    // "123.456.789-01" has 11 and becomes a CPF.
                    _notaFiscal.AutXml.Add(cpfCnpj.GetEmptyIfNull().NoSimbols().Length > 11
                                                ? new NotaFiscalAutorizacaoXml() { CNPJ = cpfCnpj }
                                                : new NotaFiscalAutorizacaoXml() { CPF = cpfCnpj });
                }
            }
            var autCargos = CommService.GetAutXml(_doc);
            if (string.IsNullOrEmpty(autCargos)) return;
            // Empty pieces, such as the one a trailing ";" leaves, are skipped.
            foreach( var cpfCnpj in autCargos.Split(';') ) {
                if (string.IsNullOrEmpty(cpfCnpj)) continue;
                _notaFiscal.AutXml.Add(cpfCnpj.GetEmptyIfNull().NoSimbols().Length > 11
                                                ? new NotaFiscalAutorizacaoXml() { CNPJ = cpfCnpj }
                                                : new NotaFiscalAutorizacaoXml() { CPF = cpfCnpj });
            }
        }

        /// <summary>
        /// Returns the non-empty CPF/CNPJ values of the card's contacts whose authorization flag is
        /// 'Y'. A null flag counts as 'N'.
        /// </summary>
        private List<String> GetCpfCnpjAutorizadosReceberXml(String cardCode) {
            // HANA uses IfNull and SQL Server uses IsNull for the same null-default.
            var whereExtra1 = Nampula.DI.Connection.Instance.IsHana ? "IfNull" : "IsNull";
            var query =
                $@"select {Consts.CamposContatoAutorizacaoXml.CnpjCpfAutorizado.Quote()} 
                   from {_doc.DBName.TblFullName("OCPR")} 
                   where { "CardCode".Quote()} = '{cardCode?.Replace("'", "''")}' 
                        and {whereExtra1}({Consts.CamposContatoAutorizacaoXml.AutorizadoObterXml.Quote()}, 'N') = 'Y'
                        and {whereExtra1}({Consts.CamposContatoAutorizacaoXml.CnpjCpfAutorizado.Quote()},'') <> ''";
            // The number of entries returned is capped by Take with SEFAZ_DECIMAL_FOR_PRICE.
            return Nampula.DI.Connection.Instance.Query(query, reader => reader.Field<string>(Consts.CamposContatoAutorizacaoXml.CnpjCpfAutorizado))
                                                    .Take(SEFAZ_DECIMAL_FOR_PRICE)
                                                    .ToList();
        }

        /// <summary>
        /// Puts the footer discount onto the lines. If the footer discount is not shown, or DiscSum
        /// is 0, nothing changes.
        /// </summary>
        private void CalcRateioDesconto() {
            var discount = _notaFiscal.NaoDestacarDescontoDeRodape
                ? 0
                : _doc.DiscSum;

            if (discount == 0)
                return;

            // A percentage strictly between 0 and 1 puts the whole discount on the first line with
            // the highest product value. ValorDescontoRodape is not changed on this path.
            if (_doc.DiscPrcnt < 1 && _doc.DiscPrcnt > 0) {
                var line = _notaFiscal.Linhas.Where(c => c.ValorProduto == _notaFiscal.Linhas.Max(d => d.ValorProduto))
                                             .FirstOrDefault();
                if (line != null) {
                    line.ValorDesconto += discount;
                    return;
                }
            }
            // Each pass adds the part of the discount not yet spread to the first line that can
            // take it, then stops once nothing is left. Example: discount 10 with
            // ValorDescontoRodape 7 gives semRateio 3, so the first line's discount grows by 3 and
            // the footer becomes 10. The next pass sees 0 and returns.
            foreach (var item in _notaFiscal.Linhas) {
                var semRateio = discount - _notaFiscal.ValorDescontoRodape;
                if (semRateio == 0)
                    return;

                // A negative remainder is applied only to a line whose product value is at least
                // its size. Example: a remainder of -2 skips lines worth less than 2.
                if (semRateio < 0 && item.ValorProduto < Math.Abs(semRateio))
                    continue;

                var desconto = item.ValorDesconto + semRateio;
                _notaFiscal.ValorDescontoRodape += semRateio;
                item.ValorDesconto = desconto;
            }
        }

        /// <summary>
        /// Builds the purchase tag from three optional header user fields, reading each field only
        /// when its checkbox is set. It returns null when the tag is off or all three values are
        /// empty. Fields left empty keep the Compra defaults.
        /// </summary>
        private InvoiceOne.DI.Models.Compra ObterCompra() {

            if (!_settingCompany.GenerateTagCompraCheckBox)
                return null;

            var xPed = string.Empty;
            var xCont = string.Empty;
            var xnEmp = string.Empty;
            var compra = new InvoiceOne.DI.Models.Compra();

            if (_settingCompany.GenerateTagCompraXPedCheckBox)
                xPed = _settService.GetUserFieldValue(_settingCompany.TagCompraXPedFieldName, _doc.DBName, _doc.TableName, _doc.DocEntry, -1);
            if (_settingCompany.GenerateTagCompraXContCheckBox)
                xCont = _settService.GetUserFieldValue(_settingCompany.TagCompraXContFieldName, _doc.DBName, _doc.TableName, _doc.DocEntry, -1);
            if (_settingCompany.GenerateTagCompraXnEmpCheckBox)
                xnEmp = _settService.GetUserFieldValue(_settingCompany.TagCompraXnEmpFieldName, _doc.DBName, _doc.TableName, _doc.DocEntry, -1);

            if (string.IsNullOrEmpty(xnEmp) && string.IsNullOrEmpty(xCont) && string.IsNullOrEmpty(xPed))
                return null;

            if (!string.IsNullOrEmpty(xnEmp))
                compra.NotaEmpenho = xnEmp;
            if (!string.IsNullOrEmpty(xCont))
                compra.Contrato = xCont;
            if (!string.IsNullOrEmpty(xPed))
                compra.Pedido = xPed;

            return compra;
        }

        /// <summary>
        /// Adds an HHMM time number to a date. For example, 1430 adds 14 h 30 min, 930 adds 9 h 30
        /// min, and 45 adds 0 h 45 min. The time of day already on the date is kept.
        /// </summary>
        private static DateTime AdicionaHoraDoSapEmUmaData(DateTime data, short time) {
            var t = time.ToString();

            string hr, min;

            if (t.Length == 4) {
                hr = t.Substring(0, 2);
                min = t.Substring(2, 2);
            }
            else if (t.Length == 3) {
                hr = t.Substring(0, 1);
                min = t.Substring(1, 2);
            }
            else {
                hr = "0";
                min = t;
            }

            data = data.AddHours(int.Parse(hr)).AddMinutes(int.Parse(min));

            return data;
        }

        /// <summary>
        /// Collects e-mails of employees linked to the document's sales person into
        /// ListaEmailsVendedores. The list is created on first use and exact duplicates are
        /// skipped. It is skipped for the default seller, when the copy option is off, or when
        /// registered e-mails are to be ignored.
        /// </summary>
        private void PreencheListaDeVendedores() {
            if (!_settingCompany.IsSendEmailCopySalesPerson || _doc.SlpCode == Nampula.DI.B1.SalesPersons.SalesPerson.DefaultSeller.SlpCode)
                return;

            if (_settingCompany.DesconsiderarEmailsCadastrados)
                return;

            var employee = Nampula.DI.B1.Helpers.B1Helper.GetAll<Nampula.DI.B1.Employees.Employee>(_doc.DBName, new KeyValuePair<string, object>(Nampula.DI.B1.Employees.Employee.FieldsName.salesPrson, _doc.SlpCode));
            bool found = false;
            foreach( var e in employee ) { 
                if (!string.IsNullOrEmpty(e.email)) {
                    if (_notaFiscal.ListaEmailsVendedores == null)
                        _notaFiscal.ListaEmailsVendedores = new List<string>();

                    if (!_notaFiscal.ListaEmailsVendedores.Contains(e.email))
                        _notaFiscal.ListaEmailsVendedores.Add(e.email);
                    found = true;
                }
            }

            // When no linked employee has an e-mail, the sales person record's own e-mail is used
            // instead.
            if( !found )
                PreencheListaDeVendedoresForms();
        }

        /// <summary>
        /// Adds the sales person's own trimmed e-mail to ListaEmailsVendedoresForms, skipping it
        /// when a case-insensitive duplicate is already there. It does nothing when the record is
        /// not found or the e-mail is blank.
        /// </summary>
        private void PreencheListaDeVendedoresForms() {
            if (!_settingCompany.IsSendEmailCopySalesPerson || _doc.SlpCode == Nampula.DI.B1.SalesPersons.SalesPerson.DefaultSeller.SlpCode)
                return;

            SalesPersonComEmail salesPerson = new SalesPersonComEmail(_doc.DBName);

            if( !salesPerson.GetByKey( _doc.SlpCode ) )
                return;

            string email = salesPerson.Email?.Trim();
            if (string.IsNullOrWhiteSpace(email))
                return;

            if (_settingCompany.DesconsiderarEmailsCadastrados)
                return;

            if (_notaFiscal.ListaEmailsVendedoresForms == null)
                _notaFiscal.ListaEmailsVendedoresForms = new List<string>();

            if (!_notaFiscal.ListaEmailsVendedoresForms.Contains(email, StringComparer.OrdinalIgnoreCase))
                _notaFiscal.ListaEmailsVendedoresForms.Add(email);
        }

        /// <summary>
        /// Fills the export place and state only for an exporter recipient. The standard logistics
        /// fields are used when that option is set and _versaoMiorIgualSap10Pl4 holds. Otherwise
        /// the U_TX_ user fields are used if any holds a value, and the Exporter settings row
        /// otherwise. In every branch, DestinoOperacao 1 lets blank values through.
        /// </summary>
        private void PreencheExporta() {

            if (!_notaFiscal.Destinatario.FiscalIds.IsExporter)
                return;

            if (_settingCompany.SetDadosExportacaoSap && _versaoMiorIgualSap10Pl4) {

                var dadosDeExport = ObterDadosDeExportacao();

                if (string.IsNullOrWhiteSpace(dadosDeExport.EmbarqueUf) && _notaFiscal.DestinoOperacao != 1)
                    throw new Exception($"Não foi preenchido a sigla da UF onde ocorrerá o embarque dos produtos. Aba logística");
                if (string.IsNullOrWhiteSpace(dadosDeExport.EmbarqueLocal) && _notaFiscal.DestinoOperacao != 1)
                    throw new Exception($"Não foi preenchido o local onde ocorrerá o embarque dos produtos. Aba logística");
                if (string.IsNullOrWhiteSpace(dadosDeExport.DespachoLocal) && _notaFiscal.DestinoOperacao != 1)
                    throw new Exception($"Não foi preenchido o local onde ocorrerá o despacho dos produtos. Aba logística");

                _notaFiscal.ExportaEmbarqueUf = dadosDeExport.EmbarqueUf;
                _notaFiscal.ExportaEmbarqueLocal = dadosDeExport.EmbarqueLocal;
                _notaFiscal.ExportaDespachoLocal = dadosDeExport.DespachoLocal;

                return;
            }

            if (ExistemCamposUserExporta()) {
                var dadosDeExport = ObterDadosDeExportacao(true);

                if (!string.IsNullOrEmpty(dadosDeExport.EmbarqueUf) 
                        || !string.IsNullOrEmpty(dadosDeExport.EmbarqueLocal)
                        || !string.IsNullOrEmpty(dadosDeExport.DespachoLocal)
                    ) {
                    _notaFiscal.ExportaEmbarqueUf = dadosDeExport.EmbarqueUf;
                    _notaFiscal.ExportaEmbarqueLocal = dadosDeExport.EmbarqueLocal;
                    // An empty dispatch place falls back to the shipping place.
                    _notaFiscal.ExportaDespachoLocal = !string.IsNullOrEmpty(dadosDeExport.DespachoLocal)
                        ? dadosDeExport.DespachoLocal
                        : dadosDeExport.EmbarqueLocal;
                    // If all three user fields are empty, control falls through to the Exporter
                    // table lookup.
                    return;
                }
            }
           
            
            var objType = DocumentObjectType.ToInt32(_doc.ObjType);

            // Exporter rows for documents with isIns set are keyed by the negated object type. For
            // example, 13 is looked up as -13.
            if (_doc.isIns == eYesNo.Yes) {
                objType *= -1;
            }

            var exporter = DBInvOne.GetAll<InvoiceOne.DI.Settings.Exporter>(
                                                    new KeyValuePair<string, object>(InvoiceOne.DI.Settings.Exporter.FieldsName.CompanyId, _settingCompany.CompanyId),
                                                    new KeyValuePair<string, object>(InvoiceOne.DI.Settings.Exporter.FieldsName.ObjType, objType),
                                                    new KeyValuePair<string, object>(InvoiceOne.DI.Settings.Exporter.FieldsName.DocEntry, _doc.DocEntry))
                                                    .FirstOrDefault();

            // A missing row is allowed only for DestinoOperacao 1; otherwise processing stops with
            // an exception.
            if (exporter == null) {
                if (_notaFiscal.DestinoOperacao == 1)
                    return;

                throw new Exception($"Não encontrado dados de exportação");
            }

            if (string.IsNullOrWhiteSpace(exporter.Place) && _notaFiscal.DestinoOperacao != 1)
                throw new Exception($"Não foi preenchido o local onde ocorrerá o embarque dos produtos. Origem [{exporter.TableName}.[{InvoiceOne.DI.Settings.Exporter.FieldsName.Place}] ");

            if (string.IsNullOrWhiteSpace(exporter.PlaceState) && _notaFiscal.DestinoOperacao != 1)
                throw new Exception($"Não foi preenchido a sigla da UF onde ocorrerá o embarque dos produtos. Origem [{exporter.TableName}.[{InvoiceOne.DI.Settings.Exporter.FieldsName.PlaceState}] ");

            _notaFiscal.Opcoes.ExporterTableName = exporter.TableName;
            _notaFiscal.ExportaEmbarqueUf = exporter.PlaceState;
            _notaFiscal.ExportaEmbarqueLocal = exporter.Place;
            _notaFiscal.ExportaDespachoLocal = !string.IsNullOrEmpty(exporter.CustOffice) ? exporter.CustOffice : exporter.Place;
        }

        /// <summary>
        /// The user export fields are treated as present when U_TX_UFSaidaPais exists on OINV.
        /// </summary>
        private bool ExistemCamposUserExporta() {
            return ExistColumnInSboTable("OINV", "U_TX_UFSaidaPais");
        }

        /// <summary>
        /// Reads the three export columns from the document header table, named "O" plus the
        /// object's table suffix, for this DocEntry. It picks the standard columns or the U_TX_
        /// user fields depending on the flag. When no row is found, all three values are empty
        /// strings. A found row can still hold nulls, which callers test with IsNullOrEmpty and
        /// IsNullOrWhiteSpace.
        /// </summary>
        private DadosDeExportacao ObterDadosDeExportacao(bool ehCampoDeUsuario = false)
        {
            var fieldEmbarqueUf = ehCampoDeUsuario ? "U_TX_UFSaidaPais" : "ShipState";
            var fieldEmbarqueLocal = ehCampoDeUsuario ? "U_TX_xLocExporta" : "ShipPlace";
            var fieldDespachoLocal = ehCampoDeUsuario ? "U_TX_xLocDespacho" : "CustOffice";

            var objType = DocumentObjectType.GetTableNameSufix(_doc.ObjType);
            var client = SqlDialectFactory.Generator;
            var dbName = client.MakeFullTableName(_doc.DBName,$"O{objType}");
            
            var query = $"Select {client.SetQuote(fieldEmbarqueUf??"")}, {client.SetQuote(fieldEmbarqueLocal??"")}, {client.SetQuote(fieldDespachoLocal??"")} " +
                        $"From {dbName} " +
                        $"Where {client.SetQuote("DocEntry")} = {_doc.DocEntry} ";

            var dataTable = Nampula.DI.Connection.Instance.SqlServerQuery(query);

            if (dataTable.Rows.Count > 0)
            {
                var result = dataTable.AsEnumerable().Select(item =>
                                           new DadosDeExportacao
                                           {
                                               EmbarqueUf = item.Field<string>(fieldEmbarqueUf),
                                               EmbarqueLocal = item.Field<string>(fieldEmbarqueLocal),
                                               DespachoLocal = item.Field<string>(fieldDespachoLocal)
                                           }).ToList().FirstOrDefault();

                if (result == null)
                {
                    result = new DadosDeExportacao();
                    result.EmbarqueUf = string.Empty;
                    result.EmbarqueLocal = string.Empty;
                    result.DespachoLocal = string.Empty;
                }

                return result;
            }

            return new DadosDeExportacao
            {
                EmbarqueUf = string.Empty,
                EmbarqueLocal = string.Empty,
                DespachoLocal = string.Empty
            };
        }
    }
}
