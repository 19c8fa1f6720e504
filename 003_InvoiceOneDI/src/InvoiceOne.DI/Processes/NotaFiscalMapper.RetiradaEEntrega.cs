/*
 * Builds the pickup (Retirada) and delivery (LocalEntrega) parties of the nota fiscal, and reads a
 * few document-level values straight from the SAP database. SetLocalDeRetiradaEEntrega drives the
 * address work. When _versaoMiorIgualSap10Pl4 holds and either SAP address setting is on,
 * SetEnderecoPadrao first loads the document's default address rows into _enderecoPadrao. Pickup
 * is then filled from those rows or from a TaxOne entity. Delivery is filled from those rows or
 * from a delivery address code resolved through ReceiverService. The other methods load per-line
 * IndTot and customs-expense values, force the NFC-e destination, merge the document date with the
 * server time, and read the indPag and FinCfop user fields; all of them read _doc, _process and
 * _settingCompany and write into the shared _notaFiscal.
 */
using InvoiceOne.DI.Models;
using InvoiceOne.DI.Settings;
using Nampula.DI;
using Nampula.DI.B1;
using Nampula.DI.B1.BusinessPartners;
using Nampula.DI.B1.Countries;
using Nampula.DI.B1.Counties;
using Nampula.DI.B1.Documents;
using Nampula.DI.B1.Helpers;
using Nampula.DI.SqlDialects;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TaxOne.DI;
using TaxOne.Tipos;
using InvoiceOne.DI.Companies;
using TaxOne.DI.Entidades;
using InvoiceOne.DI.Helpers;
using TaxOne.Tipos.Log;

namespace InvoiceOne.DI.Processes
{
    public partial class NotaFiscalMapper
    {
        /// <summary>
        /// Loads one IndTotalLinha per document line from the line table (the type suffix plus "1")
        /// for the current DocEntry. The customs-expense column is selected only when
        /// _existeCampoDespesasAduaneiras is set; otherwise a literal 0.00 keeps the result shape
        /// the same, so the mapping below works in both cases.
        /// </summary>
        private void CarregarIndTotal()
        {
            try
            {
                // Reset before the query, so an empty result or a caught exception leaves an empty
                // list rather than data from an earlier document.
                _notaFiscalIndTotalLinha = new List<IndTotalLinha>();

                var tableNameSuffix = DocumentObjectType.GetTableNameSufix(_doc.ObjType);
                var generator = SqlDialectFactory.Generator;
                var fullTableName = generator.MakeFullTableName(_doc.DBName, tableNameSuffix + "1");                
                // HANA and SQL Server name the null-replacement function differently, so the
                // connection type picks it here.
                var isnull = Connection.Instance.IsHana ? "IfNull" : "IsNull";

                var query = "Select " + generator.SetQuote("DocEntry") + ", " + generator.SetQuote("ObjType") + ", " + generator.SetQuote("LineNum") + ", " + generator.SetQuote("U_TX_IndTot");

                 query = _existeCampoDespesasAduaneiras ? query + ", " + isnull + "(" + generator.SetQuote("U_TX_vDespAdu") + ", 0.00) As U_TX_vDespAdu " : query + ", 0.00 As U_TX_vDespAdu ";

                query = query + "From " + fullTableName + " " + string.Format("Where {0} = {1} ", generator.SetQuote("DocEntry"), _doc.DocEntry);

                var indTotQuery = Connection.Instance.SqlServerQuery(query, null);
                if (indTotQuery.Rows.Count <= 0)
                    return;

                var rows = indTotQuery.AsEnumerable();
                // A null U_TX_IndT is read as "Y" and a null customs expense as 0.00, so every
                // line gets a value even where the user field was never filled.
                _notaFiscalIndTotalLinha = rows.Select(item => new IndTotalLinha
                {
                    DocEntry = item.Field<int>("DocEntry"),
                    LineNum = item.Field<int>("LineNum"),
                    IndTotal = item.IsNull("U_TX_IndTot") ? "Y" : item.Field<string>("U_TX_IndTot"),
                    ValorDespAduaneira = item.IsNull("U_TX_vDespAdu") ? 0.00M : item.Field<decimal>("U_TX_vDespAdu"),
                }).ToList();
            }
            catch (Exception ex)
            {
                // Any failure, including a missing column, is only logged at debug level, and
                // mapping continues with the list assigned before the failure.
                LOG.Debug($"Erro ao carregar campo IndTot: {ex.Message}");
            }
           
        }

        /// <summary>
        /// Applies only to NFC-e. If SetIndFiscalNfce or SetEndNfce is off and the process does not
        /// already carry destination 1, the nota's DestinoOperacao is forced to 1; otherwise the
        /// value already on _notaFiscal is left as it is.
        /// </summary>
        private void ValidarDestinoOperacaoNfce()
        {
            if (!_notaFiscal.Opcoes.IsNfce) return;
 
            if((!_notaFiscal.Opcoes.SetIndFiscalNfce
                || !_notaFiscal.Opcoes.SetEndNfce) && _process.DestinoOperacao != 1)
            {
                _notaFiscal.DestinoOperacao = 1;
            } 
        }

        /// <summary>
        /// Order matters: SetEnderecoPadrao must run before the two fillers, because
        /// SetLocalDeRetiradaPadrao and SetLocalDeEntregaPadrao read _enderecoPadrao and return
        /// without changes when it is null or empty.
        /// </summary>
        private void SetLocalDeRetiradaEEntrega()
        {
            var temLocalRetiradaOuEntregaAtivados = _settingCompany.SetLocalRetiradaSap
                                                  || _settingCompany.SetLocalEntregaSap;
            
            if (_versaoMiorIgualSap10Pl4 && temLocalRetiradaOuEntregaAtivados)
                SetEnderecoPadrao();

            PreencheLocalDeRetirada();

            PreencheLocalEntrega();
        }

        /// <summary>
        /// Delivery source precedence: an EndEntregaPadrao already on the nota wins. Next comes the
        /// document's default delivery address, when _versaoMiorIgualSap10Pl4 and
        /// SetLocalEntregaSap are both set. Otherwise the nota's DeliveryAddres is used.
        /// </summary>
        private void PreencheLocalEntrega()
        {
            var temLocalEntregaCadastradoNoDocumento = !string.IsNullOrEmpty(_notaFiscal.EndEntregaPadrao);

            if (temLocalEntregaCadastradoNoDocumento)
            {
                PreencheLocalEntrega(_notaFiscal.EndEntregaPadrao);
                return;
            }

            if (_versaoMiorIgualSap10Pl4 && _settingCompany.SetLocalEntregaSap)
                SetLocalDeEntregaPadrao();
            else
                PreencheLocalEntrega(_notaFiscal.DeliveryAddres);
        }
        
        /// <summary>
        /// Resolves a delivery address code into a Partner with fiscal ids and address, and stores
        /// it as _notaFiscal.LocalEntrega. A blank code falls back to the DeliveryAddres saved on
        /// the process record, reloaded by BatchId. If that is also empty, the method returns and
        /// LocalEntrega keeps its previous value.
        /// </summary>
        private void PreencheLocalEntrega(string endEntrega)
        {
            var entrega = endEntrega;

            if (string.IsNullOrWhiteSpace(entrega))
            {
                var processOriginal = DBInvOne.GetByKey<Process>(_process.BatchId, "Process");
                var temLocalDeEntregaSalvoNoProcessoOriginal = !string.IsNullOrEmpty(processOriginal.DeliveryAddres);

                if (!temLocalDeEntregaSalvoNoProcessoOriginal)
                    return;

                _notaFiscal.DeliveryAddres = processOriginal.DeliveryAddres;
                _process.DeliveryAddres = processOriginal.DeliveryAddres;
                entrega = processOriginal.DeliveryAddres;
            }

            var receiverOptions = new ReceiverOptions
            {
                UseDocForPartner = _notaFiscal.Opcoes.UseDocForPartner,
                UseBacenCodeForSap = _entidade.ConsiderarCodigoBacemDoSap,
            };

            var receiverService = new ReceiverService(_doc, receiverOptions);
            // ReceiverService looks the address up for _partner; the entity's Bacen flag is passed
            // both in the options and as an argument.
            var destinatario = receiverService.GetByDeliveryAdddress(_partner, entrega, _entidade.ConsiderarCodigoBacemDoSap, "Entrega");

            var entiEntrega = new InvoiceOne.DI.Models.Partner
            {
                RazaoSocial = destinatario.CardName,
                NomeFantasia = destinatario.CardFName,
                Email = OcultarEmail(destinatario.EMail),
                Telefone = GetTelefoneDestinatario(destinatario.Phone1, destinatario.Phone2),
            };
            var entiFiscalIdEntre = new InvoiceOne.DI.Models.PartnerFiscalIds
            {
                Cnpj = destinatario.TaxId0,
                Cpf = destinatario.TaxId4,
                InscricaoEstadual = destinatario.TaxId1.Trim(),
                Suframa = destinatario.TaxId8.Trim(),
            };
            // Runs after the fiscal ids exist, because it receives that object along with the
            // destination's Bacen code and the document type.
            SetInternationalOperation(destinatario.BacenCode, _doc.ObjType, entiFiscalIdEntre);

            // Address type and street are joined with a space and trimmed: "Rua" and "Central"
            // give "Rua Central", while an empty type gives just "Central".
            var entiEndeEntre = new InvoiceOne.DI.Models.PartnerAddress
            {
                Street = (destinatario.AddrType + " " + destinatario.Street).Trim(),
                StreetNo = destinatario.StreetNo.Trim(),
                Building = destinatario.Building.Trim(),
                Block = destinatario.Block.Trim(),
                IbgeCode = destinatario.IbgeCode.Trim(),
                CountyName = destinatario.CountyName.Trim(),
                ZipCode = destinatario.ZipCode.Trim(),
                BacenCountry = destinatario.BacenCode.Trim(),
                CountryName = destinatario.CountryName.Trim(),
                State = destinatario.State.Trim(),
            };
            entiEntrega.FiscalIds = entiFiscalIdEntre;
            entiEntrega.Endereco = entiEndeEntre;

            _notaFiscal.LocalEntrega = entiEntrega;
        }

        /// <summary>
        /// Fills _notaFiscal.Retirada. With _versaoMiorIgualSap10Pl4 and SetLocalRetiradaSap set,
        /// only the document's default pickup address is used, and the method stops there even if
        /// that path sets nothing. Otherwise the pickup comes from a TaxOne entity, and only when
        /// InformarLocalRetirada is on.
        /// </summary>
        private void PreencheLocalDeRetirada()
        {
            if(_versaoMiorIgualSap10Pl4 && _settingCompany.SetLocalRetiradaSap)
            {
                SetLocalDeRetiradaPadrao();
                return;
            }

            if (!_settingCompany.InformarLocalRetirada)
                return;
           
            // Entity ids 0 and -1 both mean "no entity".
            Func<int, bool> naoTemEntidade = (codigoEntidade) => codigoEntidade == -1 || codigoEntidade == 0;
            Func<int, bool> temEntidade = (codigoEntidade) => !naoTemEntidade(codigoEntidade);
            var idEntidadeConfiguracao = _settingCompany.InformarLocalRetirada ? _settingCompany.EntidadeIdLocalRetirada : -1;

            // A process-specific entity overrides the company setting. Process 0 with setting 5
            // uses 5; process 7 uses 7; process -1 with setting 0 leaves no entity, so the flag
            // below becomes false.
            var entidadeOrigem = naoTemEntidade(_process.EntidadeRetiradaId)
                ? idEntidadeConfiguracao
                : _process.EntidadeRetiradaId;

            // This flag is the result seen by later steps; when it is false, Retirada is not
            // assigned.
            _notaFiscal.Opcoes.InformarLocalDeRetirada = temEntidade(entidadeOrigem);

            if (!_notaFiscal.Opcoes.InformarLocalDeRetirada)
                return;

            var empresaRetirada = DBTaxOne.GetByKey<TaxOne.DI.Entidades.Entidade>(entidadeOrigem, "Entidade");

            var entiRetirada = new InvoiceOne.DI.Models.Partner()
            {
                RazaoSocial = empresaRetirada.RazaoSocial,
                NomeFantasia = empresaRetirada.NomeFantasia,
            };
            var entiFiscalIdRet = new InvoiceOne.DI.Models.PartnerFiscalIds
            {
                Cnpj = empresaRetirada.CNPJ,
                Cpf = empresaRetirada.CPF,
                InscricaoEstadual = empresaRetirada.IE,
            };
            // Street fields are copied as stored and only the CEP is trimmed. The country code and
            // name are fixed literals, and IBGE code, county name and state are set after the
            // county lookup below.
            var entiEndeRetira = new InvoiceOne.DI.Models.PartnerAddress
            {
                Street = empresaRetirada.Endereco,
                StreetNo = empresaRetirada.Numero,
                Building = empresaRetirada.Complemento,
                Block = empresaRetirada.Bairro,
                ZipCode = empresaRetirada.CEP.Trim(),
                BacenCountry = "1058",
                CountryName = "Brasil",
            };

            // The county is looked up by the entity's Municipio in the entity's own CompanyDb, not
            // in the document's database.
            var county = B1Helper.GetCounty(empresaRetirada.Municipio, empresaRetirada.CompanyDb);

            entiEndeRetira.IbgeCode = county.IbgeCode;
            entiEndeRetira.CountyName = county.Name;

            entiEndeRetira.State = empresaRetirada.UF;

            entiRetirada.Email = OcultarEmail(empresaRetirada.Email);
            entiRetirada.Telefone = empresaRetirada.Fone;
            entiRetirada.FiscalIds = entiFiscalIdRet;
            entiRetirada.Endereco = entiEndeRetira;

            // Runs after OcultarEmail, so this setting overrides any stored e-mail, masked or not.
            if (_settingCompany.DesconsiderarEmailsCadastrados)
                entiRetirada.Email = string.Empty;

            _notaFiscal.Retirada = entiRetirada;
        }

        /// <summary>
        /// Builds LocalEntrega from the first default-address row; other rows are ignored. Nothing
        /// changes when there are no rows or when TemEntrega reports no delivery data.
        /// </summary>
        private void SetLocalDeEntregaPadrao()
        {
            var temEnderecoPadrao = _enderecoPadrao != null && _enderecoPadrao.Any();
            if (!temEnderecoPadrao)
                return;

            var enderecoPadrao = _enderecoPadrao.First();
            if (!enderecoPadrao.TemEntrega())
                return;

            // With no partner code, a placeholder with an empty CardName is used instead of a
            // database lookup.
            var parcerioLocalEntrega = string.IsNullOrEmpty(enderecoPadrao.EntregaParceiro) 
                ? new BusinessPartner() { CardName = string.Empty } 
                : B1Helper.GetBusinessPartner(enderecoPadrao.EntregaParceiro, _doc.DBName);

            var entidadeLocalEntrega = new InvoiceOne.DI.Models.Partner
            {
                RazaoSocial = parcerioLocalEntrega.CardName,
                NomeFantasia = parcerioLocalEntrega.CardFName,
                Email = OcultarEmail(enderecoPadrao.EntregaEmail),
                Telefone = enderecoPadrao.EntregaTelefone,
            };

            // The IE comes from GetIeFieldUserSap rather than from the default-address row.
            var entidadeFiscalIdEntrega = new InvoiceOne.DI.Models.PartnerFiscalIds
            {
                Cnpj = enderecoPadrao.EntregaCnpj,
                Cpf = enderecoPadrao.EntregaCpf,
                InscricaoEstadual = GetIeFieldUserSap(),
            };

            // Without a county code, the IBGE code stays empty and the free-text city is used as
            // the county name. With a code, it is converted to int and looked up in the document
            // database.
            var county = string.IsNullOrEmpty(enderecoPadrao.EntregaMunicipio)
                ? new County() { IbgeCode = string.Empty, Name = enderecoPadrao.EntregaCidade}
                : B1Helper.GetCounty(enderecoPadrao.EntregaMunicipio.To<int>(), _doc.DBName);

            // The country comes from the county record. A county without a country yields an empty
            // code and name, which leaves the Bacen code empty as well.
            var country = string.IsNullOrEmpty(county.Country)
                ? new Country() { Code = string.Empty, Name = string.Empty }
                : B1Helper.GetCountry(county.Country, _doc.DBName);

            var receiverService = new ReceiverService(_doc, null);
            var entregaBacenCode = !string.IsNullOrEmpty(country.Code)
                ? receiverService.ObterBaceCode(country.Code, _entidade.ConsiderarCodigoBacemDoSap)
                : string.Empty;

            // As in the address-code path, international-operation handling runs on the fiscal ids
            // before the party is assembled.
            SetInternationalOperation(entregaBacenCode, _doc.ObjType, entidadeFiscalIdEntrega);

            var entidadeEnderecoEntrega = new InvoiceOne.DI.Models.PartnerAddress
            {
                Street = enderecoPadrao.EntregaRua,
                StreetNo = enderecoPadrao.EntregaNumero,
                Building = enderecoPadrao.EntregaComplemento,
                Block = enderecoPadrao.EntregaBairro,
                IbgeCode = county.IbgeCode,
                CountyName = county.Name,
                ZipCode = enderecoPadrao.EntregaCep,
                BacenCountry = entregaBacenCode,
                CountryName = country.Name,
                State = enderecoPadrao.EntregaUf,
            };

            entidadeLocalEntrega.FiscalIds = entidadeFiscalIdEntrega;
            entidadeLocalEntrega.Endereco = entidadeEnderecoEntrega;
            _notaFiscal.LocalEntrega = entidadeLocalEntrega;
        }

        /// <summary>
        /// Re-checks the version flag and InformarLocalRetirada, so the SAP pickup path in
        /// PreencheLocalDeRetirada produces nothing when InformarLocalRetirada is off. Uses only
        /// the first default-address row, and requires TemRetirada to be true.
        /// </summary>
        private void SetLocalDeRetiradaPadrao()
        {
            if (!_versaoMiorIgualSap10Pl4 || !_settingCompany.InformarLocalRetirada) 
                return;

            var temEnderecoPadrao = _enderecoPadrao != null && _enderecoPadrao.Any();
            if (!temEnderecoPadrao)
                return;

            var enderecoPadrao = _enderecoPadrao.First();

            if (!enderecoPadrao.TemRetirada())
                return;

            var parceiroRetirada = string.IsNullOrEmpty(enderecoPadrao.RetiradaParceiro) ? new BusinessPartner { CardName = string.Empty }
                                                                                         : B1Helper.GetBusinessPartner(enderecoPadrao.RetiradaParceiro, _doc.DBName);

            // Both name fields take the partner's CardName.
            var entidadeRetirada = new InvoiceOne.DI.Models.Partner
            {
                RazaoSocial = parceiroRetirada.CardName,
                NomeFantasia = parceiroRetirada.CardName,
                Email = OcultarEmail(enderecoPadrao.RetiradaEmail),
                Telefone = enderecoPadrao.RetiradaTelefone,
            };

            // Only CNPJ and CPF are carried for the pickup; no IE is set here.
            var entidadeFiscalIdEntrega = new InvoiceOne.DI.Models.PartnerFiscalIds
            {
                Cnpj = enderecoPadrao.RetiradaCnpj,
                Cpf = enderecoPadrao.RetiradaCpf,
            };

            var county = string.IsNullOrEmpty(enderecoPadrao.RetiradaMunicipio)
                ? new County() { IbgeCode = string.Empty, Name = enderecoPadrao.RetiradaCidade }
                : B1Helper.GetCounty(enderecoPadrao.RetiradaMunicipio.To<int>(), _doc.DBName);

            var country = string.IsNullOrEmpty(county.Country)
                     ? new Country() { Code = string.Empty, Name = string.Empty }
                     : B1Helper.GetCountry(county.Country, _doc.DBName);

            var receiverService = new ReceiverService(_doc, null);
            var entregaBacenCode = !string.IsNullOrEmpty(country.Code)
                ? receiverService.ObterBaceCode(country.Code, _entidade.ConsiderarCodigoBacemDoSap)
                : string.Empty;

            // Only the CEP is trimmed; the other fields are copied as stored.
            var entidadeEnderecoEntrega = new InvoiceOne.DI.Models.PartnerAddress
            {
                Street = enderecoPadrao.RetiradaRua,
                StreetNo = enderecoPadrao.RetiradaNumero,
                Building = enderecoPadrao.RetiradaComplementa,
                Block = enderecoPadrao.RetiradaBairro,
                IbgeCode = county.IbgeCode,
                CountyName = county.Name,
                ZipCode = enderecoPadrao.RetiradaCep.SafeTrim(),
                State = enderecoPadrao.RetiradaUf,
                BacenCountry = entregaBacenCode,
                CountryName = country.Name,
            };

            entidadeRetirada.FiscalIds = entidadeFiscalIdEntrega;
            entidadeRetirada.Endereco = entidadeEnderecoEntrega;
            _notaFiscal.Retirada = entidadeRetirada;
            // Set here because this path returns before the flag assignment in
            // PreencheLocalDeRetirada.
            _notaFiscal.Opcoes.InformarLocalDeRetirada = true;
        }

        /// <summary>
        /// Reads the pickup and delivery columns of the document's address table (the type suffix
        /// plus "12") for the current DocEntry into _enderecoPadrao, one EnderecoPadrao per row.
        /// Columns ending in GIP fill the Retirada fields, and the Dlvry columns fill the Entrega
        /// fields.
        /// </summary>
        private void SetEnderecoPadrao()
        {
            var tableNameSuffix = DocumentObjectType.GetTableNameSufix(_doc.ObjType);
            var generator = SqlDialectFactory.Generator;
            var fullTableName = generator.MakeFullTableName(_doc.DBName, tableNameSuffix + "12");

            var query = $"Select " +
                        $"{generator.SetQuote("StreetGIP")}, " +
                        $"{generator.SetQuote("BPGdsIssP")}, " +
                        $"{generator.SetQuote("StrtNoGIP")}, " +
                        $"{generator.SetQuote("CNPJGIP")}, " +
                        $"{generator.SetQuote("BldngGIP")}, " +
                        $"{generator.SetQuote("CPFGIP")}, " +
                        $"{generator.SetQuote("ZipGIP")}, " +
                        $"{generator.SetQuote("BlockGIP")}, " +
                        $"{generator.SetQuote("CityGIP")}, " +
                        $"{generator.SetQuote("StateGIP")}, " +
                        $"{generator.SetQuote("CountyGIP")}, " +
                        $"{generator.SetQuote("CountryGIP")}, " +
                        $"{generator.SetQuote("PhoneGIP")}, " +
                        $"{generator.SetQuote("EMailGIP")}, " +

                        $"{generator.SetQuote("StrtDlvryP")}, " +
                        $"{generator.SetQuote("BPDelivryP")}, " +
                        $"{generator.SetQuote("StrNoDlvrP")}, " +
                        $"{generator.SetQuote("CNPJDlvryP")}, " +
                        $"{generator.SetQuote("BldDlvryP")}, " +
                        $"{generator.SetQuote("CPFDlvryP")}, " +
                        $"{generator.SetQuote("ZipDlvryP")}, " +
                        $"{generator.SetQuote("BlckDlvryP")}, " +
                        $"{generator.SetQuote("CityDlvryP")}, " +
                        $"{generator.SetQuote("StatDlvryP")}, " +
                        $"{generator.SetQuote("CntyDlvryP")}, " +
                        $"{generator.SetQuote("CtryDlvryP")}, " +
                        $"{generator.SetQuote("FoneDlvryP")}, " +
                        $"{generator.SetQuote("MailDlvryP")}" +
                        $" From {fullTableName} " +
                        $"Where {generator.SetQuote("DocEntry")} = {_doc.DocEntry} ";

            var enderecoPanroda = Connection.Instance.SqlServerQuery(query, null);

            // An empty result returns without assigning, so _enderecoPadrao keeps whatever it held
            // before.
            if (enderecoPanroda.Rows.Count <= 0)
                return;


            var rows = enderecoPanroda.AsEnumerable();
            _enderecoPadrao = rows.Select(item => new EnderecoPadrao()
            {
                RetiradaRua = item.Field<string>("StreetGIP"),
                RetiradaParceiro = item.Field<string>("BPGdsIssP"),
                RetiradaNumero = item.Field<string>("StrtNoGIP"),
                RetiradaCnpj = item.Field<string>("CNPJGIP"),
                RetiradaComplementa = item.Field<string>("BldngGIP"),
                RetiradaCpf = item.Field<string>("CPFGIP"),
                RetiradaCep = item.Field<string>("ZipGIP"),
                RetiradaBairro = item.Field<string>("BlockGIP"),
                RetiradaCidade = item.Field<string>("CityGIP"),
                RetiradaUf = item.Field<string>("StateGIP"),
                RetiradaMunicipio = item.Field<string>("CountyGIP"),
                RetiradaPais = item.Field<string>("CountryGIP"),
                RetiradaTelefone = item.Field<string>("PhoneGIP"),
                RetiradaEmail = item.Field<string>("EMailGIP"),
                EntregaRua = item.Field<string>("StrtDlvryP"),
                EntregaParceiro = item.Field<string>("BPDelivryP"),
                EntregaNumero = item.Field<string>("StrNoDlvrP"),
                EntregaCnpj = item.Field<string>("CNPJDlvryP"),
                EntregaComplemento = item.Field<string>("BldDlvryP"),
                EntregaCpf = item.Field<string>("CPFDlvryP"),
                EntregaCep = item.Field<string>("ZipDlvryP"),
                EntregaBairro = item.Field<string>("BlckDlvryP"),
                EntregaCidade = item.Field<string>("CityDlvryP"),
                EntregaUf = item.Field<string>("StatDlvryP"),
                EntregaMunicipio = item.Field<string>("CntyDlvryP"),
                EntregaPais = item.Field<string>("CtryDlvryP"),
                EntregaTelefone = item.Field<string>("FoneDlvryP"),
                EntregaEmail = item.Field<string>("MailDlvryP"),
            }).ToList();
        }

        /// <summary>
        /// Keeps the year, month and day of the document date and takes hour, minute, second and
        /// millisecond from the database server clock. For example, a document date at midnight and
        /// a server time of 14:05:30.250 give that day at 14:05:30.250.
        /// </summary>
        private DateTime AdicionarDataDoSapComHoraDoServidor(DateTime docDocDate)
        {
            var serverDate = DataBaseAdapter.GetServerDate();

            return new DateTime(docDocDate.Year
                , docDocDate.Month
                , docDocDate.Day
                , serverDate.Hour
                , serverDate.Minute
                , serverDate.Second
                , serverDate.Millisecond);
        }

        /// <summary>
        /// Reads U_TX_indPag from the document header in the source company database. Returns false
        /// and leaves IndPag alone when the value is empty or "-1"; otherwise stores it as an int
        /// and returns true.
        /// </summary>
        private bool GetIndPag()
        {           
            var generator = SqlDialectFactory.Generator;
            var fullTableName = generator.MakeFullTableName(_companySource.CompanyDb, _doc.TableName);
            var query = "Select " + generator.SetQuote("U_TX_indPag") + " From " + fullTableName + " " + string.Format("Where {0} = {1}", generator.SetQuote("DocEntry"), _doc.DocEntry);
            var indpag = Connection.Instance.SqlExecuteScalar<string>(query, null);

            if (string.IsNullOrEmpty(indpag) || indpag == "-1")
                return false;

            _notaFiscal.IndPag = indpag.To<int>();
            return true;
        }

        /// <summary>
        /// Reads U_FinCfop only when at least one line's CFOP, with symbols removed, is in
        /// Consts.CfopsDevolucaoExcecao. Returns true after storing FinalidadePorCfop, and false
        /// when no such line exists or the field is empty or -1.
        /// </summary>
        private bool GetFinCfop()
        {
            var existeCfopExcecao = _doc.Lines.Any(
                l => Consts.CfopsDevolucaoExcecao.Contains(l.CFOPCode.NoSimbols()));

            if (!existeCfopExcecao)
                return false;

            var generator = SqlDialectFactory.Generator;
            var fullTableName = generator.MakeFullTableName(_companySource.CompanyDb, _doc.TableName);
            var query = "Select " + generator.SetQuote("U_FinCfop") + " From " + fullTableName + " " + string.Format("Where {0} = {1}", generator.SetQuote("DocEntry"), _doc.DocEntry);
            var finCfop = Connection.Instance.SqlExecuteScalar<string>(query, null);

            // Here the -1 test is made after converting to int, whereas GetIndPag compares the raw
            // string.
            if (string.IsNullOrEmpty(finCfop) || finCfop.To<int>() == -1)
                return false;

            _notaFiscal.FinalidadePorCfop = finCfop.To<int>();
            return true;
        }
    }
}
