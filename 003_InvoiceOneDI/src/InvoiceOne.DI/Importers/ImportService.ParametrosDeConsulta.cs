/*
 * Turns a parsed NF-e, CT-e or CT-e OS into the data used to find its business partner, picks the
 * document settings an import should use, and records imported XML as received documents.
 * ObterParametrosDeConsulta chooses which party of the XML to read from the document type, the
 * direction and the settings, and StringComEspaco joins the address parts. GetDocObjTo and
 * ObterConfiguracoesDeSaidaPorCfop pick the document type, the draft flag and any CFOP-specific
 * settings. AddBy and AddBySefaz read or receive the XML, strip pipe characters before parsing,
 * and insert the record inside a transaction. Before its insert, AddBySefaz looks for a stored
 * record with the same key and environment. ValidaEntidadeDoXml compares the tax ids of the entity
 * found for the XML with those of a company.
 */
using InvoiceOne.DI.Companies;
using InvoiceOne.DI.Importers.Infra;
using InvoiceOne.DI.Importers.Xmls;
using InvoiceOne.DI.Importers.Xmls.CTeOS300;
using InvoiceOne.DI.Processes;
using Nampula.DI;
using Nampula.DI.B1.Documents;
using System;
using System.Linq;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;

namespace InvoiceOne.DI.Importers
{
    public partial class ImportService
    {
        /// <summary>
        /// Checks the cases in a fixed order and returns at the first one that applies. A DI NF-e
        /// always uses the emitter. A CT-e OS uses the emitter on output and the taker on input. A
        /// CT-e uses the emitter on output and, on input, whichever taker flag is set first. After
        /// that, input from abroad uses the emitter and any other input uses the recipient. Output
        /// uses the emitter when EntityBy is emitter and the recipient otherwise.
        /// </summary>
        private static ParametrosDeConsultaEntidade ObterParametrosDeConsulta(GeneralSetting configuracoes, IXml xml, InOrOutEnum inOrOut)
        {
            // CriterioDeConsulta is copied from the settings in every branch; the other fields are
            // set only by the branch that returns.
            var parametrosDeConsultaEntidade = new ParametrosDeConsultaEntidade { CriterioDeConsulta = configuracoes.CriterioEnum };

            if (xml.XmlType == XmlTypeEnum.NfeDI400)
            {
                // Text fields are normalised so that null becomes an empty string. CpfCnpj takes
                // the CNPJ and falls back to the CPF only when the CNPJ is null or empty, so it
                // stays null when both are missing.
                parametrosDeConsultaEntidade.Nome = string.IsNullOrEmpty(xml?.EmitterName) ? string.Empty : xml?.EmitterName;
                parametrosDeConsultaEntidade.CpfCnpj = string.IsNullOrEmpty(xml?.EmitterCnpj) ? xml?.EmitterCpf : xml?.EmitterCnpj;
                parametrosDeConsultaEntidade.InscricaoEstadual = string.IsNullOrEmpty(xml?.EmitterIe) ? string.Empty : xml?.EmitterIe;
                parametrosDeConsultaEntidade.Logradouro = string.IsNullOrEmpty(xml?.EmitterLgr) ? string.Empty : xml?.EmitterLgr;
                parametrosDeConsultaEntidade.Cep = string.IsNullOrEmpty(xml?.EmitterCep) ? string.Empty : xml?.EmitterCep;
                parametrosDeConsultaEntidade.Telefone = string.IsNullOrEmpty(xml?.EmitterFone) ? string.Empty : xml?.EmitterFone;

                // Endereco joins street, number, district, city code, city name, CEP, state,
                // country code and country name, skipping empty parts. For example, street "Rua
                // A", number "10", city name "Centro" and everything else empty gives "Rua A, 10,
                // Centro".
                parametrosDeConsultaEntidade.Endereco = StringComEspaco(xml?.EmitterLgr, true) +
                                              StringComEspaco(xml?.EmitterNro) +
                                              StringComEspaco(xml?.EmitterBairro) +
                                              StringComEspaco(xml?.EmittercMun) +
                                              StringComEspaco(xml?.EmitterxMun) +
                                              StringComEspaco(xml?.EmitterCep) +
                                              StringComEspaco(xml?.EmitterUf) +
                                              StringComEspaco(xml?.EmittercPais) +
                                              StringComEspaco(xml?.EmitterxPais);

                return parametrosDeConsultaEntidade;
            }

            // The as-casts yield null when the XML does not implement the CT-e or CT-e OS
            // interface. Each flag is therefore true only when its cast succeeds and the type
            // reports itself as a CT-e. When both interfaces are implemented, the CT-e OS branch
            // is tried first.
            var xmlCte = xml as IXmlCte;
            var xmlCarta = xml as IXmlCteOs;
            var docCte = (xmlCte != null) && xmlCte.XmlType.IsCte();
            var docCteOs = (xmlCarta != null) && xmlCarta.XmlType.IsCte();

            if (docCteOs)
            {
                if (inOrOut == InOrOutEnum.Saida)
                {
                    parametrosDeConsultaEntidade.Nome = string.IsNullOrEmpty(xml?.EmitterName) ? string.Empty : xml?.EmitterName;
                    parametrosDeConsultaEntidade.CpfCnpj = string.IsNullOrEmpty(xml.EmitterCnpj) ? xml.EmitterCpf : xml.EmitterCnpj;
                    parametrosDeConsultaEntidade.InscricaoEstadual = string.IsNullOrEmpty(xml.EmitterIe) ? string.Empty : xml.EmitterIe;
                    parametrosDeConsultaEntidade.Logradouro = string.IsNullOrEmpty(xml.EmitterLgr) ? string.Empty : xml.EmitterLgr;
                    parametrosDeConsultaEntidade.Cep = string.IsNullOrEmpty(xml.EmitterCep) ? string.Empty : xml.EmitterCep;
                    parametrosDeConsultaEntidade.Telefone = string.IsNullOrEmpty(xml.EmitterFone) ? string.Empty : xml.EmitterFone;
                    parametrosDeConsultaEntidade.Endereco = StringComEspaco(xml?.EmitterLgr, true) +
                                                  StringComEspaco(xml?.EmitterNro) +
                                                  StringComEspaco(xml?.EmitterBairro) +
                                                  StringComEspaco(xml?.EmittercMun) +
                                                  StringComEspaco(xml?.EmitterxMun) +
                                                  StringComEspaco(xml?.EmitterCep) +
                                                  StringComEspaco(xml?.EmitterUf) +
                                                  StringComEspaco(xml?.EmittercPais) +
                                                  StringComEspaco(xml?.EmitterxPais);

                    return parametrosDeConsultaEntidade;
                }

                // On input a CT-e OS is matched by its taker, reading the Toma properties of the
                // CT-e OS view instead of the emitter fields.
                if (inOrOut == InOrOutEnum.Entrada)
                {
                    parametrosDeConsultaEntidade.Nome = string.IsNullOrEmpty(xmlCarta.TomaNome) ? string.Empty : xmlCarta.TomaNome;
                    parametrosDeConsultaEntidade.CpfCnpj = string.IsNullOrEmpty(xmlCarta.TomaCnpj) ? xmlCarta.TomaCpf : xmlCarta.TomaCnpj;
                    parametrosDeConsultaEntidade.InscricaoEstadual = string.IsNullOrEmpty(xmlCarta.TomaIe) ? string.Empty : xmlCarta.TomaIe;
                    parametrosDeConsultaEntidade.Logradouro = string.IsNullOrEmpty(xmlCarta.TomaXLgr) ? string.Empty : xmlCarta.TomaXLgr;
                    parametrosDeConsultaEntidade.Cep = string.IsNullOrEmpty(xmlCarta.TomaCep) ? string.Empty : xmlCarta.TomaCep;
                    parametrosDeConsultaEntidade.Telefone = string.IsNullOrEmpty(xmlCarta.TomaFone) ? string.Empty : xmlCarta.TomaFone;
                    parametrosDeConsultaEntidade.Endereco = StringComEspaco(xmlCarta?.TomaXLgr, true) +
                                                  StringComEspaco(xmlCarta?.TomaNro) +
                                                  StringComEspaco(xmlCarta?.TomaBairro) +
                                                  StringComEspaco(xmlCarta?.TomaCMun) +
                                                  StringComEspaco(xmlCarta?.TomaXMun) +
                                                  StringComEspaco(xmlCarta?.TomaCep) +
                                                  StringComEspaco(xmlCarta?.TomaUf) +
                                                  StringComEspaco(xmlCarta?.TomaCPais) +
                                                  StringComEspaco(xmlCarta?.TomaXPais);

                    return parametrosDeConsultaEntidade;
                }
            }

            if (docCte)
            {
                if (inOrOut == InOrOutEnum.Saida)
                {
                    parametrosDeConsultaEntidade.Nome = string.IsNullOrEmpty(xml?.EmitterName) ? string.Empty : xml?.EmitterName;
                    parametrosDeConsultaEntidade.CpfCnpj = string.IsNullOrEmpty(xml.EmitterCnpj) ? xml.EmitterCpf : xml.EmitterCnpj;
                    parametrosDeConsultaEntidade.InscricaoEstadual = string.IsNullOrEmpty(xml.EmitterIe) ? string.Empty : xml.EmitterIe;
                    parametrosDeConsultaEntidade.Logradouro = string.IsNullOrEmpty(xml.EmitterLgr) ? string.Empty : xml.EmitterLgr;
                    parametrosDeConsultaEntidade.Cep = string.IsNullOrEmpty(xml.EmitterCep) ? string.Empty : xml.EmitterCep;
                    parametrosDeConsultaEntidade.Telefone = string.IsNullOrEmpty(xml.EmitterFone) ? string.Empty : xml.EmitterFone;
                    parametrosDeConsultaEntidade.Endereco = StringComEspaco(xml?.EmitterLgr, true) +
                                                  StringComEspaco(xml?.EmitterNro) +
                                                  StringComEspaco(xml?.EmitterBairro) +
                                                  StringComEspaco(xml?.EmittercMun) +
                                                  StringComEspaco(xml?.EmitterxMun) +
                                                  StringComEspaco(xml?.EmitterCep) +
                                                  StringComEspaco(xml?.EmitterUf) +
                                                  StringComEspaco(xml?.EmittercPais) +
                                                  StringComEspaco(xml?.EmitterxPais);

                    return parametrosDeConsultaEntidade;
                }

                if (inOrOut == InOrOutEnum.Entrada)
                {
                    // The taker flags are tested in the order Remetente, Expedidor, Recebedor,
                    // Destinatario, Outros and the first true one wins. If none is true, control
                    // falls through to the abroad and recipient checks below.
                    if (xmlCte.IsTomadorRemetente)
                    {
                        // Name and address parts come from the Remetente object, while tax ids
                        // come from the flat Rem properties. The null-conditional chain turns a
                        // missing Remetente into empty strings instead of an exception.
                        parametrosDeConsultaEntidade.Nome = string.IsNullOrEmpty(xmlCte?.Remetente?.CardName) ? string.Empty : xmlCte?.Remetente?.CardName;
                        parametrosDeConsultaEntidade.CpfCnpj = string.IsNullOrEmpty(xmlCte.RemCnpj) ? xmlCte.RemCpf : xmlCte.RemCnpj;
                        parametrosDeConsultaEntidade.InscricaoEstadual = string.IsNullOrEmpty(xmlCte.RemIe) ? string.Empty : xmlCte.RemIe;
                        parametrosDeConsultaEntidade.Logradouro = string.IsNullOrEmpty(xmlCte?.Remetente?.Street) ? string.Empty : xmlCte?.Remetente?.Street;
                        parametrosDeConsultaEntidade.Cep = string.IsNullOrEmpty(xmlCte?.Remetente?.ZipCode) ? string.Empty : xmlCte?.Remetente?.ZipCode;
                        parametrosDeConsultaEntidade.Telefone = string.IsNullOrEmpty(xmlCte?.Remetente?.Phone1) ? string.Empty : xmlCte?.Remetente?.Phone1;
                        // The party object's fields follow the same order as the XML address:
                        // street, number, block, IBGE code, county, ZIP, state, BACEN code and
                        // country name.
                        parametrosDeConsultaEntidade.Endereco = StringComEspaco(xmlCte?.Remetente?.Street, true) +
                                                                StringComEspaco(xmlCte?.Remetente?.StreetNo) +
                                                                StringComEspaco(xmlCte?.Remetente?.Block) +
                                                                StringComEspaco(xmlCte?.Remetente?.IbgeCode) +
                                                                StringComEspaco(xmlCte?.Remetente?.CountyName) +
                                                                StringComEspaco(xmlCte?.Remetente?.ZipCode) +
                                                                StringComEspaco(xmlCte?.Remetente?.State) +
                                                                StringComEspaco(xmlCte?.Remetente?.BacenCode) +
                                                                StringComEspaco(xmlCte?.Remetente?.CountryName);

                        return parametrosDeConsultaEntidade;
                    }
                    if (xmlCte.IsTomadorExpeditor)
                    {
                        parametrosDeConsultaEntidade.Nome = string.IsNullOrEmpty(xmlCte?.Expedidor?.CardName) ? string.Empty : xmlCte?.Expedidor?.CardName;
                        parametrosDeConsultaEntidade.CpfCnpj = string.IsNullOrEmpty(xmlCte.ExpedCnpj) ? xmlCte.ExpedCpf : xmlCte.ExpedCnpj;
                        parametrosDeConsultaEntidade.InscricaoEstadual = string.IsNullOrEmpty(xmlCte.ExpedIe) ? string.Empty : xmlCte.ExpedIe;
                        parametrosDeConsultaEntidade.Logradouro = string.IsNullOrEmpty(xmlCte?.Expedidor?.Street) ? string.Empty : xmlCte?.Expedidor?.Street;
                        parametrosDeConsultaEntidade.Cep = string.IsNullOrEmpty(xmlCte?.Expedidor?.ZipCode) ? string.Empty : xmlCte?.Expedidor?.ZipCode;
                        parametrosDeConsultaEntidade.Telefone = string.IsNullOrEmpty(xmlCte?.Expedidor?.Phone1) ? string.Empty : xmlCte?.Expedidor?.Phone1;

                        parametrosDeConsultaEntidade.Endereco = StringComEspaco(xmlCte?.Expedidor?.Street, true) +
                                                                StringComEspaco(xmlCte?.Expedidor?.StreetNo) +
                                                                StringComEspaco(xmlCte?.Expedidor?.Block) +
                                                                StringComEspaco(xmlCte?.Expedidor?.IbgeCode) +
                                                                StringComEspaco(xmlCte?.Expedidor?.CountyName) +
                                                                StringComEspaco(xmlCte?.Expedidor?.ZipCode) +
                                                                StringComEspaco(xmlCte?.Expedidor?.State) +
                                                                StringComEspaco(xmlCte?.Expedidor?.BacenCode) +
                                                                StringComEspaco(xmlCte?.Expedidor?.CountryName);

                        return parametrosDeConsultaEntidade;
                    }
                    if (xmlCte.IsTomadorRecebedor)
                    {
                        parametrosDeConsultaEntidade.Nome = string.IsNullOrEmpty(xmlCte?.Recebedor?.CardName) ? string.Empty : xmlCte?.Recebedor?.CardName;
                        parametrosDeConsultaEntidade.CpfCnpj = string.IsNullOrEmpty(xmlCte.RecebCnpj) ? xmlCte.RecebCpf : xmlCte.RecebCnpj;
                        parametrosDeConsultaEntidade.InscricaoEstadual = string.IsNullOrEmpty(xmlCte.RecebIe) ? string.Empty : xmlCte.RecebIe;
                        parametrosDeConsultaEntidade.Logradouro = string.IsNullOrEmpty(xmlCte?.Recebedor?.Street) ? string.Empty : xmlCte?.Recebedor?.Street;
                        parametrosDeConsultaEntidade.Cep = string.IsNullOrEmpty(xmlCte?.Recebedor?.ZipCode) ? string.Empty : xmlCte?.Recebedor?.ZipCode;
                        parametrosDeConsultaEntidade.Telefone = string.IsNullOrEmpty(xmlCte?.Recebedor?.Phone1) ? string.Empty : xmlCte?.Recebedor?.Phone1;

                        parametrosDeConsultaEntidade.Endereco = StringComEspaco(xmlCte?.Recebedor?.Street, true) +
                                                                StringComEspaco(xmlCte?.Recebedor?.StreetNo) +
                                                                StringComEspaco(xmlCte?.Recebedor?.Block) +
                                                                StringComEspaco(xmlCte?.Recebedor?.IbgeCode) +
                                                                StringComEspaco(xmlCte?.Recebedor?.CountyName) +
                                                                StringComEspaco(xmlCte?.Recebedor?.ZipCode) +
                                                                StringComEspaco(xmlCte?.Recebedor?.State) +
                                                                StringComEspaco(xmlCte?.Recebedor?.BacenCode) +
                                                                StringComEspaco(xmlCte?.Recebedor?.CountryName);

                        return parametrosDeConsultaEntidade;
                    }
                    if (xmlCte.IsTomadorDestinatario)
                    {
                        parametrosDeConsultaEntidade.Nome = string.IsNullOrEmpty(xmlCte?.Destinatario?.CardName) ? string.Empty : xmlCte?.Destinatario?.CardName;
                        parametrosDeConsultaEntidade.CpfCnpj = string.IsNullOrEmpty(xmlCte.DestCnpj) ? xmlCte.DestCpf : xmlCte.DestCnpj;
                        parametrosDeConsultaEntidade.InscricaoEstadual = string.IsNullOrEmpty(xmlCte.DestIe) ? string.Empty : xmlCte.DestIe;
                        parametrosDeConsultaEntidade.Logradouro = string.IsNullOrEmpty(xmlCte?.Destinatario?.Street) ? string.Empty : xmlCte?.Destinatario?.Street;
                        parametrosDeConsultaEntidade.Cep = string.IsNullOrEmpty(xmlCte?.Destinatario?.ZipCode) ? string.Empty : xmlCte?.Destinatario?.ZipCode;
                        parametrosDeConsultaEntidade.Telefone = string.IsNullOrEmpty(xmlCte?.Destinatario?.Phone1) ? string.Empty : xmlCte?.Destinatario?.Phone1;

                        parametrosDeConsultaEntidade.Endereco = StringComEspaco(xmlCte?.Destinatario?.Street, true) +
                                                                StringComEspaco(xmlCte?.Destinatario?.StreetNo) +
                                                                StringComEspaco(xmlCte?.Destinatario?.Block) +
                                                                StringComEspaco(xmlCte?.Destinatario?.IbgeCode) +
                                                                StringComEspaco(xmlCte?.Destinatario?.CountyName) +
                                                                StringComEspaco(xmlCte?.Destinatario?.ZipCode) +
                                                                StringComEspaco(xmlCte?.Destinatario?.State) +
                                                                StringComEspaco(xmlCte?.Destinatario?.BacenCode) +
                                                                StringComEspaco(xmlCte?.Destinatario?.CountryName);

                        return parametrosDeConsultaEntidade;
                    }
                    if (xmlCte.IsTomadorOutros)
                    {
                        parametrosDeConsultaEntidade.Nome = string.IsNullOrEmpty(xmlCte?.Outros?.CardName) ? string.Empty : xmlCte?.Outros?.CardName;
                        // The Outros branch reads only a CNPJ with no CPF fallback, so a missing
                        // CNPJ gives an empty string rather than null.
                        parametrosDeConsultaEntidade.CpfCnpj = string.IsNullOrEmpty(xmlCte.Toma4Cnpj) ? string.Empty : xmlCte.Toma4Cnpj;
                        parametrosDeConsultaEntidade.InscricaoEstadual = string.IsNullOrEmpty(xmlCte.Toma4Ie) ? string.Empty : xmlCte.Toma4Ie;
                        parametrosDeConsultaEntidade.Logradouro = string.IsNullOrEmpty(xmlCte?.Outros?.Street) ? string.Empty : xmlCte?.Outros?.Street;
                        parametrosDeConsultaEntidade.Cep = string.IsNullOrEmpty(xmlCte?.Outros?.ZipCode) ? string.Empty : xmlCte?.Outros?.ZipCode;
                        parametrosDeConsultaEntidade.Telefone = string.IsNullOrEmpty(xmlCte?.Outros?.Phone1) ? string.Empty : xmlCte?.Outros?.Phone1;

                        parametrosDeConsultaEntidade.Endereco = StringComEspaco(xmlCte?.Outros?.Street, true) +
                                                                StringComEspaco(xmlCte?.Outros?.StreetNo) +
                                                                StringComEspaco(xmlCte?.Outros?.Block) +
                                                                StringComEspaco(xmlCte?.Outros?.IbgeCode) +
                                                                StringComEspaco(xmlCte?.Outros?.CountyName) +
                                                                StringComEspaco(xmlCte?.Outros?.ZipCode) +
                                                                StringComEspaco(xmlCte?.Outros?.State) +
                                                                StringComEspaco(xmlCte?.Outros?.BacenCode) +
                                                                StringComEspaco(xmlCte?.Outros?.CountryName);

                        return parametrosDeConsultaEntidade;
                    }
                }
            }

            // An input whose recipient state is "EX" is matched by its emitter instead of its
            // recipient. This check must stay before the plain input case below, which would
            // otherwise catch it first.
            if (inOrOut == InOrOutEnum.Entrada && IsEntradaExterior(xml))
            {
                parametrosDeConsultaEntidade.Nome = string.IsNullOrEmpty(xml?.EmitterName) ? string.Empty : xml?.EmitterName;
                parametrosDeConsultaEntidade.CpfCnpj = string.IsNullOrEmpty(xml.EmitterCnpj) ? xml.EmitterCpf : xml.EmitterCnpj;
                parametrosDeConsultaEntidade.InscricaoEstadual = string.IsNullOrEmpty(xml.EmitterIe) ? string.Empty : xml.EmitterIe;
                parametrosDeConsultaEntidade.Logradouro = string.IsNullOrEmpty(xml.EmitterLgr) ? string.Empty : xml.EmitterLgr;
                parametrosDeConsultaEntidade.Cep = string.IsNullOrEmpty(xml.EmitterCep) ? string.Empty : xml.EmitterCep;
                parametrosDeConsultaEntidade.Telefone = string.IsNullOrEmpty(xml.EmitterFone) ? string.Empty : xml.EmitterFone;
                parametrosDeConsultaEntidade.Endereco = StringComEspaco(xml?.EmitterLgr, true) +
                                              StringComEspaco(xml?.EmitterNro) +
                                              StringComEspaco(xml?.EmitterBairro) +
                                              StringComEspaco(xml?.EmittercMun) +
                                              StringComEspaco(xml?.EmitterxMun) +
                                              StringComEspaco(xml?.EmitterCep) +
                                              StringComEspaco(xml?.EmitterUf) +
                                              StringComEspaco(xml?.EmittercPais) +
                                              StringComEspaco(xml?.EmitterxPais);

                return parametrosDeConsultaEntidade;
            }

            // Every other input, including a CT-e whose taker flags are all false, uses the
            // recipient (Dest) fields.
            if (inOrOut == InOrOutEnum.Entrada)
            {
                parametrosDeConsultaEntidade.Nome = string.IsNullOrEmpty(xml?.DestName) ? string.Empty : xml?.DestName;
                parametrosDeConsultaEntidade.CpfCnpj = string.IsNullOrEmpty(xml.DestCnpj) ? xml.DestCpf : xml.DestCnpj;
                parametrosDeConsultaEntidade.InscricaoEstadual = string.IsNullOrEmpty(xml.DestIe) ? string.Empty : xml.DestIe;
                parametrosDeConsultaEntidade.Logradouro = string.IsNullOrEmpty(xml.DestLgr) ? string.Empty : xml.DestLgr;
                parametrosDeConsultaEntidade.Cep = string.IsNullOrEmpty(xml.DestCep) ? string.Empty : xml.DestCep;
                parametrosDeConsultaEntidade.Telefone = string.IsNullOrEmpty(xml.DestFone) ? string.Empty : xml.DestFone;
                parametrosDeConsultaEntidade.Endereco = StringComEspaco(xml?.DestLgr, true) +
                                              StringComEspaco(xml?.DestNro) +
                                              StringComEspaco(xml?.DestBairro) +
                                              StringComEspaco(xml?.DestcMun) +
                                              StringComEspaco(xml?.DestxMun) +
                                              StringComEspaco(xml?.DestCep) +
                                              StringComEspaco(xml?.DestUf) +
                                              StringComEspaco(xml?.DestcPais) +
                                              StringComEspaco(xml?.DestxPais);

                return parametrosDeConsultaEntidade;
            }

            // Only non-input documents reach here; EntityBy is an int setting compared with the
            // emitter enum value converted through To<int>().
            if (configuracoes.EntityBy == EntityByEnum.emitter.To<int>())
            {
                parametrosDeConsultaEntidade.Nome = string.IsNullOrEmpty(xml?.EmitterName) ? string.Empty : xml?.EmitterName;
                // Here only a null CNPJ falls back to the CPF, so an empty CNPJ is kept as it is,
                // unlike the IsNullOrEmpty checks used in the other branches.
                parametrosDeConsultaEntidade.CpfCnpj = xml.EmitterCnpj ?? xml.EmitterCpf;
                parametrosDeConsultaEntidade.InscricaoEstadual = string.IsNullOrEmpty(xml.EmitterIe) ? string.Empty : xml.EmitterIe;
                parametrosDeConsultaEntidade.Logradouro = string.IsNullOrEmpty(xml.EmitterLgr) ? string.Empty : xml.EmitterLgr;
                parametrosDeConsultaEntidade.Cep = string.IsNullOrEmpty(xml.EmitterCep) ? string.Empty : xml.EmitterCep;
                parametrosDeConsultaEntidade.Telefone = string.IsNullOrEmpty(xml.EmitterFone) ? string.Empty : xml.EmitterFone;
                parametrosDeConsultaEntidade.Endereco = StringComEspaco(xml?.EmitterLgr, true) +
                                              StringComEspaco(xml?.EmitterNro) +
                                              StringComEspaco(xml?.EmitterBairro) +
                                              StringComEspaco(xml?.EmittercMun) +
                                              StringComEspaco(xml?.EmitterxMun) +
                                              StringComEspaco(xml?.EmitterCep) +
                                              StringComEspaco(xml?.EmitterUf) +
                                              StringComEspaco(xml?.EmittercPais) +
                                              StringComEspaco(xml?.EmitterxPais);

                return parametrosDeConsultaEntidade;
            }

            // Output with EntityBy other than emitter uses the recipient fields; Nome is not
            // assigned in this branch.
            parametrosDeConsultaEntidade.CpfCnpj = string.IsNullOrEmpty(xml.DestCnpj) ? xml.DestCpf : xml.DestCnpj;
            parametrosDeConsultaEntidade.InscricaoEstadual = string.IsNullOrEmpty(xml.DestIe) ? string.Empty : xml.DestIe;
            parametrosDeConsultaEntidade.Logradouro = string.IsNullOrEmpty(xml.DestLgr) ? string.Empty : xml.DestLgr;
            parametrosDeConsultaEntidade.Cep = string.IsNullOrEmpty(xml.DestCep) ? string.Empty : xml.DestCep;
            parametrosDeConsultaEntidade.Telefone = string.IsNullOrEmpty(xml.DestFone) ? string.Empty : xml.DestFone;
            parametrosDeConsultaEntidade.Endereco = StringComEspaco(xml?.DestLgr, true) +
                                          StringComEspaco(xml?.DestNro) +
                                          StringComEspaco(xml?.DestBairro) +
                                          StringComEspaco(xml?.DestcMun) +
                                          StringComEspaco(xml?.DestxMun) +
                                          StringComEspaco(xml?.DestCep) +
                                          StringComEspaco(xml?.DestUf) +
                                          StringComEspaco(xml?.DestcPais) +
                                          StringComEspaco(xml?.DestxPais);

            return parametrosDeConsultaEntidade;
        }

        /// <summary>
        /// Returns the value prefixed with ", " so that consecutive calls build a comma-separated
        /// list, or returns the value alone when primeiraStr marks the first part. Null and empty
        /// values give an empty string in both modes. Because only the first call drops the prefix,
        /// an empty first part makes the result start with a comma: an empty street followed by
        /// number "10" gives ", 10".
        /// </summary>
        private static string StringComEspaco(string valorString, bool primeiraStr = false)
        {
            if (primeiraStr)
            {
                if (!string.IsNullOrEmpty(valorString))
                {
                    return valorString;
                }
                return string.Empty;
            }

            if (!string.IsNullOrEmpty(valorString))
            {
                return ", " + valorString;
            }
            return string.Empty;
        }

        /// <summary>
        /// Compares the recipient state with "EX" ignoring case, so "ex" and "Ex" also count as
        /// abroad.
        /// </summary>
        private static bool IsEntradaExterior(IXml xml)
        {
            return xml.DestUf.ToUpperInvariant() == "EX";
        }

        /// <summary>
        /// Reads and parses the file, then delegates to the private overload with exeption left
        /// false. An output document without a matching CFOP setting therefore gets the default
        /// instead of an exception.
        /// </summary>
        public ReceiptSettingCfop GetDocObjTo(string xmlFileName, CompanySource companySource, InOrOutEnum inOrOut)
        {
            IXml xml = GetXml(xmlFileName);
            var objTo = GetDocObjTo(companySource, xml, inOrOut);
            return objTo;
        }

        /// <summary>
        /// An NFS-e goes straight to ObterConfiguracaoNfse and output goes to
        /// ObterConfiguracoesDeSaidaPorCfop. Input starts from a purchase-invoice default, which is
        /// replaced by the company's input settings when an entity id is set and input is enabled.
        /// If CFOP matching is enabled, the first matching CFOP setting then replaces it.
        /// </summary>
        private ReceiptSettingCfop GetDocObjTo(CompanySource companySource, IXml iXml, InOrOutEnum inOrOut, bool exeption = false)
        {
            // On the input and output paths a DI NF-e forces Draft to true, whether the result is
            // a default, the input settings or a matched CFOP setting.
            bool docDi = iXml.XmlType == XmlTypeEnum.NfeDI400;

            if (iXml.Nfse) return ObterConfiguracaoNfse(companySource, inOrOut);

            var receiptSetting = GetRecepitSettingOrEmpty(companySource.Id);

            if (inOrOut == InOrOutEnum.Saida)
            {
                return ObterConfiguracoesDeSaidaPorCfop(receiptSetting, iXml, inOrOut, exeption, docDi);
            }
            var objTo = new ReceiptSettingCfop
            {
                DocType = eDocumentObjectType.oPurchaseInvoices,
                Draft = docDi || receiptSetting.DocDraftService,
            };

            if (receiptSetting.EntityId != 0 && receiptSetting.DocInEnabled)
            {
                // This replacement sets DocTypeId, usage and warehouse from the input settings and
                // does not carry over the DocType set on the default above.
                objTo = new ReceiptSettingCfop
                {
                    DocTypeId = receiptSetting.DocInDocTypeId,
                    Draft = docDi || receiptSetting.DocInDraft,
                    UsageId = receiptSetting.DocInUsageId,
                    WhsCode = receiptSetting.DocInWhsCode,
                };
            }

            // With CFOP matching off, the input result is either the default or the input settings
            // built above.
            if (!receiptSetting.DocInByCfopEnabled) return objTo;

            foreach (var item in receiptSetting.Cfops.Where(c => c.InOrOutEnum == inOrOut))
            {
                // Every "Item" substring is removed from the XML CFOP before comparison, so
                // "Item1102" matches a setting stored as "1102". The comparison is exact and
                // case-sensitive, and the first matching setting for this direction is returned.
                if (iXml.Cfop.Replace("Item", "") == item.Cfop)
                {
                    if (docDi)
                    {
                        // A DI NF-e gets Draft set on the matched setting before it is returned,
                        // overriding whatever the setting holds.
                        item.Draft = true;
                    }
                    return item;
                }
            }

            return objTo;
        }

        /// <summary>
        /// Starts from a sales-invoice default, with Draft set for a DI NF-e or when
        /// DocDraftService is on, and returns it when DocInByCfopEnabled is off; the same flag
        /// gates input. When exeption is true, having no output CFOP settings or finding no match
        /// both throw. When exeption is false, both cases return the default.
        /// </summary>
        public ReceiptSettingCfop ObterConfiguracoesDeSaidaPorCfop(ReceiptSetting receiptSetting, IXml iXml, InOrOutEnum inOrOut, bool exeption, bool docDi)
        {
            var objTo = new ReceiptSettingCfop
            {
                DocType = eDocumentObjectType.oInvoices,
                Draft = docDi || receiptSetting.DocDraftService,
            };

            if (!receiptSetting.DocInByCfopEnabled) return objTo;

            var configs = receiptSetting.Cfops.Where(c => c.InOrOutEnum == inOrOut);

            // The filtered query is materialised once, so the two emptiness checks below do not
            // enumerate it again.
            var configsByCfop = configs as ReceiptSettingCfop[] ?? configs.ToArray();

            // The non-short-circuit & gives the same result as && here because both operands are
            // plain bool values.
            if (!configsByCfop.Any() & exeption)
                throw new Exception(
                    "O documento não pode ser inserido pois não foram encontradas configurações por CFOP para documento de saída.");

            if (!configsByCfop.Any()) return objTo;

            foreach (var item in receiptSetting.Cfops.Where(c => c.InOrOutEnum == inOrOut))
            {
                // Matching works as on the input path: "Item" is removed from the XML CFOP and the
                // first exact match is returned, with Draft forced for a DI NF-e.
                if (iXml.Cfop.Replace("Item", "") == item.Cfop)
                {
                    if (docDi)
                    {
                        item.Draft = true;
                    }
                    return item;
                }
            }

            // Reached only when output CFOP settings exist but none matches the document's CFOP.
            if (exeption)
                throw new Exception(
                    "O documento não pode ser inserido pois não foram encontradas configurações por CFOP para documento de saída.");

            return objTo;
        }

        /// <summary>
        /// Reads the file text through the file service and parses it with the XML service; unlike
        /// AddBy, it does not remove pipe characters first.
        /// </summary>
        public IXml GetXml(string fileName)
        {
            var xmlString = _fileService.Read(fileName);

            return _xmlService.GetXml(xmlString);
        }

        /// <summary>
        /// Imports from a folder. The duplicate record and the received-document record are both
        /// created between GetTrans and Complete, and Complete is not reached if either step
        /// throws.
        /// </summary>
        public DocReceived AddBy(string fileName,
            ReceiptSettingCfop receiptSettingCfop,
            InOrOutEnum isOutPut,
            CompanySource companySource = null)
        {
            LOG.DebugFormat("Incluindo registro na tabela de documento recebido");

            using (var tra = TransManager.GetTrans())
            {
                var xmlString = _fileService.Read(fileName);

                // The unmodified text is kept and passed along with the pipe-stripped text used
                // for parsing, so both versions reach the insert.
                var xmlStringOriginal = xmlString;

                // Every "|" character is removed before parsing; for example "A|B" becomes "AB".
                xmlString = xmlString.Replace("|", "");

                var xml = _xmlService.GetXml(xmlString);

                // When no company is passed, GetCompanyOrMoveFileIfNotFound looks it up from the
                // CPF/CNPJ and state registration that ObterParametrosDaEntidade takes from the
                // parsed XML for this direction.
                if (companySource == null)
                {
                    var param = ObterParametrosDaEntidade(xml, isOutPut);

                    companySource = GetCompanyOrMoveFileIfNotFound(fileName, param.CpfCnpj, param.InscricaoEstadual);
                }
                // AddDuplicateReceived is called before the main AddBy overload with the same
                // inputs, and the main insert is tagged ImportSourceEnum.Pasta.
                AddDuplicateReceived(fileName, xml, companySource, xmlString, isOutPut, xmlStringOriginal);
                var docReceived = AddBy(fileName, receiptSettingCfop, xml, companySource, xmlString, isOutPut, xmlStringOriginal, ImportSourceEnum.Pasta);


                tra.Complete();
                return docReceived;
            }
        }

        /// <summary>
        /// Imports an XML string received from SEFAZ. The company is taken from its id, a stored
        /// record with the same key and environment is looked up, and settings are chosen through
        /// GetDocObjTo, all before the transaction starts.
        /// </summary>
        public DocReceived AddBySefaz(string xmlString, InOrOutEnum isOutPut, int companyId)
        {
            LOG.DebugFormat("Incluindo registro na tabela de documento recebido");

            var companySource = GetCompanyBy(companyId);

            var xmlStringOriginal = xmlString;

            xmlString = xmlString.Replace("|", "");

            var xml = _xmlService.GetXml(xmlString);
            // TpAmb is converted to short to match the EnvironmentId column used in the lookup.
            var doc = ObterDocumentoPorChave(xml, xml.TpAmb.To<short>());
            // True when the current connection's user name ends with "DF-e Externo"; only then can
            // an existing record stop the insert.
            var vendaProator = Nampula.DI.Connection.Instance.ConnectionParameter.UserName.EndsWith("DF-e Externo");

            // With exeption left false, an output document without a CFOP match gets the default
            // settings instead of an exception.
            var receiptSettingCfop = GetDocObjTo(companySource, xml, isOutPut);

            // For that connection user, a found record with a non-empty key whose type is not
            // ResNfe400 is returned as is, without a new insert. A ResNfe400 record, or any other
            // user, goes on to the insert.
            if (!string.IsNullOrEmpty(doc.KeyNfe) && doc.XmlTypeEnum != XmlTypeEnum.ResNfe400)
            {
                if (vendaProator) return doc;
            }

            // The insert is tagged ImportSourceEnum.Sefaz and gets an empty file name, since there
            // is no file in this path.
            using (var tra = TransManager.GetTrans())
            {
                var docReceived = AddBy(string.Empty, receiptSettingCfop, xml, companySource, xmlString, isOutPut, xmlStringOriginal, ImportSourceEnum.Sefaz);

                tra.Complete();
                return docReceived;
            }
        }

        /// <summary>
        /// Applies the same pipe stripping and parsing as the import paths and returns the entity
        /// lookup data for the given direction.
        /// </summary>
        public ParametrosDeConsultaEntidade ObterDadosEmpresa(string xmlString, InOrOutEnum isOutPut)
        {
            xmlString = xmlString.Replace("|", "");
            var xml = _xmlService.GetXml(xmlString);
            return ObterParametrosDaEntidade(xml, isOutPut);
        }

        /// <summary>
        /// Returns whether the entity found for the XML data has the same tax id as the company
        /// with the given id. When no entity is found, a new one holding only the XML CPF/CNPJ in
        /// TaxId1 is compared instead, even when that value is a CPF.
        /// </summary>
        public bool ValidaEntidadeDoXml(ParametrosDeConsultaEntidade parametros, int companyId)
        {
            var companyMain = GetCompanyBy(companyId);
            var companyOrNew = _companyService.ObterEntidadePorCpfCnpjIe(parametros);
            if (companyOrNew == null)
            {
                companyOrNew = new CompanySource();
                companyOrNew.TaxId1 = parametros.CpfCnpj;
            }

            // Both sides pass through NoSimbols before comparison, so any differences that
            // NoSimbols removes do not count.
            var taxIdCpf = companyMain.TaxIdCpf.NoSimbols();
            var taxIdCpfEntity = companyOrNew.TaxIdCpf.NoSimbols();
            var taxIdCpnj = companyMain.TaxId1.NoSimbols();
            var taxIdCpnjEntity = companyOrNew.TaxId1.NoSimbols();

            // CPFs are compared only when both TaxId1 values are empty; otherwise TaxId1 decides,
            // so a company with a CNPJ never equals an entity without one. For example, both
            // TaxId1 empty with equal TaxIdCpf values gives true, while TaxId1 "123" against an
            // empty TaxId1 gives false.
            var cpfCnpjEqual = string.IsNullOrEmpty(taxIdCpnj) && string.IsNullOrEmpty(taxIdCpnjEntity) ? taxIdCpf == taxIdCpfEntity : taxIdCpnj == taxIdCpnjEntity;

            return cpfCnpjEqual;
        }

        /// <summary>
        /// Looks up received documents whose KeyNfe equals the XML access key and whose
        /// EnvironmentId equals ambiente. When none exists, it returns the separately created
        /// DocReceived instead of a stored record.
        /// </summary>
        private DocReceived ObterDocumentoPorChave(IXml xml, short ambiente)
        {
            var docReceived = DBInvOne.CreateObject<DocReceived>();
            // A second instance serves as the query's data source, so the object returned when
            // nothing matches is not the one the query ran on.
            var dataSource = DBInvOne.CreateObject<DocReceived>();

            var queryReceived = new TableQuery(dataSource, false)
            {
                Where =
                {
                    new QueryParam(dataSource.Collumns[DocReceived.FieldsName.KeyNfe], xml.ChNFe),
                    new QueryParam(dataSource.Collumns[DocReceived.FieldsName.EnvironmentId], ambiente)
                }
            };

            var docs = dataSource.FillCollection<DocReceived>(queryReceived);

            if (!docs.Any()) return docReceived;

            // If several records share the key and environment, the first in the order
            // FillCollection returns them is used.
            docReceived = docs.First();

            return docReceived;
        }
    }
}
