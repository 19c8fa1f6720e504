/*
 * Looks up entity records in the TaxOne database and turns them into CompanySource objects, then
 * picks entities by CPF/CNPJ, state registration (IE) and an optional tie-break on street, ZIP
 * code or phone. GetAll loads every entity row and maps each one through ToCompanySource, which
 * also looks up the address type and the county. GetAllCompanyByTaxId1, GetAllPorCnpj and
 * ObterTodasPorCpfCnpjIe each filter that full in-memory list. ObterTodasPorCpfCnpjIe builds the
 * candidate list that the public lookups narrow with ObterEntidadePorCriterio, falling back to the
 * unnarrowed candidates when the tie-break matches nothing. Other methods read the
 * substitute-taxpayer IE for a state, find entity ids by company database and business place, and
 * copy entity names and databases into the stored settings.
 */
using InvoiceOne.DI.Importers;
using InvoiceOne.DI.Settings;
using Nampula.DI.B1.Helpers;
using TaxOne.Tipos;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TaxOne.DI;

namespace InvoiceOne.DI.Companies
{
    public class CompanySourceService
    {
        /// <summary>
        /// Used only by RefreshCompanySetting to load the stored configuration; one instance lives
        /// as long as this service.
        /// </summary>
        private readonly SettingService _settingService = new SettingService();

        /// <summary>
        /// Delegates to GetByKeyTaxOne, so it returns the mapped CompanySource, including the
        /// address-type and county lookups.
        /// </summary>
        public CompanySource GetByKey(int pCompanyId)
        {
            return GetByKeyTaxOne(pCompanyId);
        }

        /// <summary>
        /// Returns the IE from the first substitute-taxpayer row that matches the entity and UF, or
        /// an empty string when the CFOP is an export or no row matches.
        /// </summary>
        public string GetIebyUf(int pCompanyId, string pUf, string cfop)
        {
            var details = string.Empty;

            // Export CFOPs return before any query is built, so no database read happens for them.
            if (cfop.CfopEhExportacao())
            {
                return details;
            }

            var entidade = DBTaxOne.CreateObject<TaxOne.DI.Entidades.EntidadeSubstitutoTributario>();

            var tq = new Nampula.DI.TableQuery(entidade);
            tq.Where.Add(new Nampula.DI.QueryParam(entidade.Collumns[TaxOne.DI.Entidades.EntidadeSubstitutoTributario.FieldsName.Entidade], pCompanyId));
            tq.Where.Add(new Nampula.DI.QueryParam(entidade.Collumns[TaxOne.DI.Entidades.EntidadeSubstitutoTributario.FieldsName.UF], pUf));

            // For internal CFOPs, a row must also be flagged ConsiderarOpInterno; for other CFOPs
            // that flag is not filtered on at all.
            if (cfop.CfopEhInterno())
            {               
                tq.Where.Add(new Nampula.DI.QueryParam(entidade.Collumns[TaxOne.DI.Entidades.EntidadeSubstitutoTributario.FieldsName.ConsiderarOpInterno], true));
            }

            // The query sets no ordering, so when several rows match, whichever comes back first
            // supplies the IE.
            var subTributaria = entidade.FillCollection<TaxOne.DI.Entidades.EntidadeSubstitutoTributario>(tq).FirstOrDefault();

            if (subTributaria != null)
            {
                details = subTributaria.IE;
            }
            return details;

        }

        /// <summary>
        /// Returns the ids of every entity whose company database and business place both match;
        /// the list may be empty or hold several ids.
        /// </summary>
        public List<int> GetCompanyIdByBusinessPlace(string pCompanyDb, int bplId)
        {
            var entidade = DBTaxOne.CreateObject<TaxOne.DI.Entidades.Entidade>();

            var tq = new Nampula.DI.TableQuery(entidade);
            // Only the ID column is requested, and only ID is read from the filled objects.
            tq.Fields.Add(entidade.Collumns[TaxOne.DI.Entidades.Entidade.FieldsName.ID]);
            tq.Where.Add(new Nampula.DI.QueryParam(entidade.Collumns[TaxOne.DI.Entidades.Entidade.FieldsName.CompanyDb], pCompanyDb));
            tq.Where.Add(new Nampula.DI.QueryParam(entidade.Collumns[TaxOne.DI.Entidades.Entidade.FieldsName.BusinessPlaceId], bplId));

            return entidade.FillCollection<TaxOne.DI.Entidades.Entidade>(tq).Select(x => x.ID).ToList();
        }

        /// <summary>
        /// Matches on CNPJ alone, or for short ids on CPF plus IE; for example, an 11-character
        /// pTaxId1 that fails the CNPJ test still matches a company whose CPF and IE both agree.
        /// </summary>
        internal List<CompanySource> GetAllCompanyByTaxId1(string pTaxId1, string inscEstadual)
        {
            return GetAll().Select(company =>
            {
                // A CNPJ match returns the company without checking the IE; both sides pass
                // through NoSimbols and MaxLength(14) and are compared ignoring case.
                if (string.Equals(company.TaxId1.NoSimbols().MaxLength(14), pTaxId1.NoSimbols().MaxLength(14), System.StringComparison.CurrentCultureIgnoreCase))
                {
                    return company;
                }

                // Ids longer than 11 characters after NoSimbols are CNPJs, so a failed CNPJ
                // comparison rejects the company without trying the CPF.
                if (pTaxId1.NoSimbols().Length > 11)
                {
                    return null;
                }

                var cpfIguais = string.Equals(company.TaxIdCpf.NoSimbols().MaxLength(11), pTaxId1.NoSimbols().MaxLength(11), System.StringComparison.CurrentCultureIgnoreCase);
                var inscEstadualIguais = string.Equals(company.TaxId2.NoSimbols(), inscEstadual.NoSimbols(), System.StringComparison.CurrentCultureIgnoreCase);

                if (!cpfIguais || !inscEstadualIguais)
                {
                    return null;
                }

                return company;
            }).Where(x => x != null).ToList();
        }

        /// <summary>
        /// Returns null when no candidate matches the tax id and IE; otherwise it returns the first
        /// tie-break match, or the first candidate when the criterion is Cnpj or nothing passes the
        /// tie-break.
        /// </summary>
        public CompanySource ObterEntidadePorCpfCnpjIe(ParametrosDeConsultaEntidade parametros)
        {
            var todasAsEntidades = ObterTodasPorCpfCnpjIe(parametros.CpfCnpj, parametros.InscricaoEstadual);

            if (todasAsEntidades == null || !todasAsEntidades.Any())
                return null;

            if (parametros.CriterioDeConsulta == CriterioEntidadeEnum.Cnpj)
                return todasAsEntidades.FirstOrDefault();

            var entidades = ObterEntidadePorCriterio(todasAsEntidades, parametros);

            if (!entidades.Any()) 
                return todasAsEntidades.FirstOrDefault();

            return entidades.FirstOrDefault();

        }

        /// <summary>
        /// Narrows the candidates by the chosen criterion; an empty result tells the callers to
        /// fall back to the full candidate list.
        /// </summary>
        private List<CompanySource> ObterEntidadePorCriterio(List<CompanySource> todasAsEntidades, ParametrosDeConsultaEntidade parametros)
        {
            var entidades = new List<CompanySource>();

            switch (parametros.CriterioDeConsulta)
            {
                case CriterioEntidadeEnum.Xlog:
                    // When the XML street normalizes to an empty string, the list stays empty and
                    // the caller falls back to all candidates.
                    var logradouroDoXml = NormalizarLogradouro(parametros.Logradouro);

                    if (!string.IsNullOrEmpty(logradouroDoXml))
                    {
                        entidades = todasAsEntidades
                                        .Where(entidade => string.Equals(
                                            NormalizarLogradouro(entidade.Street),
                                            logradouroDoXml,
                                            System.StringComparison.Ordinal))
                                        .ToList();
                        // The second pass runs only when no full street (address type plus street)
                        // matched; it compares against the street stored without its type.
                        if (!entidades.Any())
                        {
                            entidades = todasAsEntidades
                                            .Where(entidade => MesmoLogradouroSemTipoDeEndereco(entidade, logradouroDoXml))
                                            .ToList();
                        }
                    }
                    break;
                case CriterioEntidadeEnum.Cep:
                    entidades = todasAsEntidades
                                .Select(entidade => 
                                {
                                    // An empty ZIP code in the parameters rejects every entity,
                                    // which again sends the caller to its fallback.
                                    if (string.IsNullOrEmpty(parametros.Cep.NoSimbols())) 
                                        return null;

                                    if (!string.Equals(entidade.ZipCode.NoSimbols(), parametros.Cep.NoSimbols(), System.StringComparison.CurrentCultureIgnoreCase)) 
                                        return null;

                                    return entidade;
                                })
                                .Where(e => e != null)
                                .ToList();
                    break;
                case CriterioEntidadeEnum.Fone:
                    entidades = todasAsEntidades
                                .Select(entidade =>
                                {
                                    // An empty phone in the parameters rejects every entity, in
                                    // the same way as the ZIP code branch.
                                    if (string.IsNullOrEmpty(parametros.Telefone.NoSimbols())) 
                                        return null;

                                    if (!string.Equals(entidade.Fone.NoSimbols(), parametros.Telefone.NoSimbols(), System.StringComparison.CurrentCultureIgnoreCase)) 
                                        return null;

                                    return entidade;
                                })
                                .Where(e => e != null)
                                .ToList();
                    break;
                default:
                    // retorna todos os critérios caso a enumeração nao bata com nenhum dos cases anteriores
                    entidades = todasAsEntidades;
                    break;
            }
            return entidades;
        }

        /// <summary>
        /// Compara o endereço sem tipo da entidade com o logradouro do XML:
        /// 1. O logradouro normalizado sem nenhuma alteração.
        /// 2. O logradouro do XML sem o primeiro termo (o tipo de endereço).
        /// </summary>
        private static bool MesmoLogradouroSemTipoDeEndereco(CompanySource entidade, string logradouroDoXml)
        {
            var enderecoNormalizado = NormalizarLogradouro(entidade.EnderecoSemTipo);

            if (string.IsNullOrEmpty(enderecoNormalizado))
                return false;

            var enderecoSemAlteracoes = string.Equals(enderecoNormalizado, logradouroDoXml, System.StringComparison.Ordinal);

            if (enderecoSemAlteracoes)
                return true;

            // Example: XML "RUA DAS FLORES" against an entity street "DAS FLORES" fails the direct
            // test, but after the first word is removed the two are equal.
            var enderecoSemTipo = RemoverPrimeiroTermo(logradouroDoXml);

            return !string.IsNullOrEmpty(enderecoSemTipo) &&
                string.Equals(enderecoNormalizado, enderecoSemTipo, System.StringComparison.Ordinal);
        }

        /// <summary>
        /// Returns everything after the first space, or an empty string for a single word, so a
        /// one-word XML street cannot match in the second step.
        /// </summary>
        private static string RemoverPrimeiroTermo(string logradouro)
        {
            var espaco = logradouro.IndexOf(' ');

            if (espaco >= 0)
            {
                return logradouro.Substring(espaco + 1);
            }

            return string.Empty;
        }

        /// <summary>
        /// Sera feita uma Normalização para que não haja diferença de espaços e letras caixa alta 
        /// ( Tanto das entidades do XML quanto da SAP )
        /// </summary>
        private static string NormalizarLogradouro(string logradouro)
        {
            // Null or blank input returns an empty string, which callers treat as no match.
            if (string.IsNullOrWhiteSpace(logradouro))
            {
                return string.Empty;
            }

            // Remoção de acentos e símbolos, Upper e separação por espaços
            string[] vetor = logradouro
                .RemoverAcentos()
                .NoSimbols()
                .SafeToUpper()
                .Split(new[] { ' ', '\t' }, System.StringSplitOptions.RemoveEmptyEntries);

            // Splitting on spaces and tabs and joining with one space makes strings that differ
            // only in runs of whitespace compare equal.
            return string.Join(" ", vetor);

        }

        /// <summary>
        /// Obtem todas as entidades por CPF/CNPJ e Inscrição Estadual
        /// </summary>
        internal List<CompanySource> ObterTodasPorCpfCnpjIe(string cpfCnpj, string inscEstadual)
        {
            // With neither a tax id nor an IE, it returns null rather than an empty list; every
            // caller checks for both.
            if (string.IsNullOrEmpty(cpfCnpj) && string.IsNullOrEmpty(inscEstadual))
            {
                return null;
            }

            return GetAll().Select(company =>
            {
                var cnpjsIguais = string.Equals(company.TaxId1.NoSimbols().MaxLength(14), cpfCnpj.NoSimbols().MaxLength(14), System.StringComparison.CurrentCultureIgnoreCase);

                // When no IE is given, the IE test passes, so only the tax id decides.
                var inscEstadualIguais = true;

                if (!string.IsNullOrEmpty(inscEstadual))
                {
                    // Leading zeros are trimmed on both sides, so "0012345" and "12345" count as
                    // the same IE.
                    inscEstadualIguais = string.Equals(company.TaxId2.NoSimbols().SafeTrimStart('0'), inscEstadual.NoSimbols().SafeTrimStart('0'), System.StringComparison.CurrentCultureIgnoreCase);
                }

                if (cnpjsIguais && inscEstadualIguais)
                {
                    return company;
                }

                // Ids longer than 11 characters are CNPJs, so a failed CNPJ or IE test rejects the
                // company without trying the CPF.
                if (cpfCnpj.NoSimbols().Length > 11)
                {
                    return null;
                }

                // CPF fallback for ids of 11 characters or fewer: both sides are cut to 11
                // characters, and the same IE rule still applies.
                var cpfIguais = string.Equals(company.TaxIdCpf.NoSimbols().MaxLength(11), cpfCnpj.NoSimbols().MaxLength(11), System.StringComparison.CurrentCultureIgnoreCase);

                if (!string.IsNullOrEmpty(inscEstadual))
                {
                    inscEstadualIguais = string.Equals(company.TaxId2.NoSimbols().SafeTrimStart('0'), inscEstadual.NoSimbols().SafeTrimStart('0'), System.StringComparison.CurrentCultureIgnoreCase);
                }

                if (!cpfIguais || !inscEstadualIguais)
                {
                    return null;
                }

                return company;
            }).Where(x => x != null).ToList();
        }

        /// <summary>
        /// List form of ObterEntidadePorCpfCnpjIe: returns an empty list when there are no
        /// candidates; returns all candidates for the Cnpj criterion or when the tie-break matches
        /// nothing; otherwise returns the tie-break matches in a new list.
        /// </summary>
        public List<CompanySource> ObterEntidadesPorCpfCnpjIe(ParametrosDeConsultaEntidade parametros)
        {
            var todasAsEntidades = new List<CompanySource>();
            var entidades = ObterTodasPorCpfCnpjIe(parametros.CpfCnpj, parametros.InscricaoEstadual);

            if (entidades == null || !entidades.Any())
            {
                return todasAsEntidades;
            }

            if (parametros.CriterioDeConsulta == CriterioEntidadeEnum.Cnpj)
            {
                return entidades;
            }

            var entidadesPorCriterio = ObterEntidadePorCriterio(entidades, parametros);

            if (!entidadesPorCriterio.Any())
            {
                return entidades;
            }

            todasAsEntidades.AddRange(entidadesPorCriterio);

            return todasAsEntidades;
        }

        /// <summary>
        /// Same as ObterEntidadesPorCpfCnpjIe, but candidates are first limited to entities whose
        /// CompanyDb equals parametros.CompanyDb, compared exactly.
        /// </summary>
        public List<CompanySource> ObterEntidadesPorCpfCnpjIeCompanyDb(ParametrosDeConsultaEntidade parametros)
        {
            var todasAsEntidades = new List<CompanySource>();
            // The null-conditional keeps the null from ObterTodasPorCpfCnpjIe, so the check below
            // handles both null and empty.
            var entidades = ObterTodasPorCpfCnpjIe(parametros.CpfCnpj, parametros.InscricaoEstadual)?.Where(c => c.CompanyDb == parametros.CompanyDb)?.ToList();

            if (entidades == null || !entidades.Any())
            {
                return todasAsEntidades;
            }

            if (parametros.CriterioDeConsulta == CriterioEntidadeEnum.Cnpj)
            {
                return entidades;
            }

            var entidadesPorCriterio = ObterEntidadePorCriterio(entidades, parametros);

            if (!entidadesPorCriterio.Any())
            {
                return entidades;
            }

            todasAsEntidades.AddRange(entidadesPorCriterio);

            return todasAsEntidades;
        }

        /// <summary>
        /// Each call reads every entity row and maps it, including the extra address-type and
        /// county lookups in ToCompanySource, so callers that filter the result pay for the full
        /// load.
        /// </summary>
        public List<CompanySource> GetAll()
        {
            var entities = DBTaxOne.GetAll<TaxOne.DI.Entidades.Entidade>();

            return entities.Select(ToCompanySource).ToList();
        }

        /// <summary>
        /// Same matching as GetAllCompanyByTaxId1 without the IE: a CNPJ match, or for ids of 11
        /// characters or fewer, a CPF match.
        /// </summary>
        public List<CompanySource> GetAllPorCnpj(string cnpj)
        {
            return GetAll().Select(company =>
            {
                if (string.Equals(company.TaxId1.NoSimbols().MaxLength(14), cnpj.NoSimbols().MaxLength(14), System.StringComparison.CurrentCultureIgnoreCase))
                {
                    return company;
                }

                if (cnpj.NoSimbols().Length > 11)
                {
                    return null;
                }

                var cpfIguais = string.Equals(company.TaxIdCpf.NoSimbols().MaxLength(11), cnpj.NoSimbols().MaxLength(11), System.StringComparison.CurrentCultureIgnoreCase);

                if (!cpfIguais)
                {
                    return null;
                }

                return company;
            }).Where(x => x != null).ToList();
        }

        /// <summary>
        /// CNPJ and CPF are trimmed here, so the tax id comparisons elsewhere see no surrounding
        /// whitespace from the database.
        /// </summary>
        private CompanySource ToCompanySource(TaxOne.DI.Entidades.Entidade pEntity)
        {
            var entity = new CompanySource
            {
                Id = pEntity.ID,
                Name = pEntity.NomeFantasia,
                FiscalName = pEntity.RazaoSocial,
                TaxId1 = pEntity.CNPJ.SafeTrim(),
                TaxId2 = pEntity.IE,
                TaxIdCpf = pEntity.CPF.SafeTrim(),
                CompanyDb = pEntity.CompanyDb,
                PrjCode = pEntity.PrjCode,
                CNAECode = pEntity.CnaeId,
                ZipCode = pEntity.CEP,
                State = pEntity.UF,
                Fone = pEntity.Fone,
                FoneDDD = pEntity.FoneDDD,
                StreetNo = pEntity.Numero,
                Block = pEntity.Bairro,
                Building = pEntity.Complemento,
                EnderecoSemTipo = pEntity.Endereco,
                DelSpecialCharFromItemCode = pEntity.DelSpecialCharFromItemCode,
                GerarTagsCombustivel = pEntity.GerarTagsCombustivel,
            };

            if (!string.IsNullOrEmpty(pEntity.TipoEndereco.ToString(CultureInfo.InvariantCulture)))
            {
                // Street is the address-type name, a space, then Endereco (for example "Rua" + " "
                // + "Das Flores"); the Xlog criterion compares this first, and EnderecoSemTipo
                // keeps Endereco alone for the second pass.
                entity.Street = DBTaxOne.GetByKey<TaxOne.DI.General.AddressType>(pEntity.TipoEndereco).Name + " " + pEntity.Endereco;
            }

            entity.BPLId = pEntity.BusinessPlaceId;
            entity.UserName = pEntity.UserName;
            entity.Password = pEntity.Password;
            entity.CountyId = pEntity.Municipio;

            // County data is looked up only for a non-zero Municipio; otherwise CountyName and
            // IbgeCode keep their defaults.
            if (pEntity.Municipio != 0)
            {
                var county = B1Helper.GetCounty(pEntity.Municipio, pEntity.CompanyDb);
                entity.CountyName = county.Name;
                entity.IbgeCode = county.IbgeCode;
            }

            entity.TaxIdIM = pEntity.IM;

            return entity;
        }

        /// <summary>
        /// Copies the current name and database of each configured company from its entity and
        /// saves the settings once, and only when something changed.
        /// </summary>
        public void RefreshCompanySetting()
        {
            var setting = _settingService.ObterConfiguracaoOuNulo();

            // With no stored configuration, there is nothing to refresh.
            if (setting == null)
            {
                return;
            }

            var listEntidade = DBTaxOne.GetAll<TaxOne.DI.Entidades.Entidade>();

            foreach (var settingComp in setting.Companies)
            {
                // Configured companies whose entity no longer exists are skipped and left as they
                // are.
                var entity = listEntidade.Find(x => x.ID == settingComp.CompanyId);

                if (entity == null)
                {
                    continue;
                }

                // Both fields are overwritten when either one differs, and the entry is marked
                // modified so the check below can detect it.
                if (settingComp.CompanyDb != entity.CompanyDb || settingComp.CompanyName != entity.NomeFantasia)
                {
                    settingComp.CompanyName = entity.NomeFantasia;
                    settingComp.CompanyDb = entity.CompanyDb;
                    settingComp.SetModifyState();
                }
            }
            // A single Update persists all modified companies together; when nothing changed, no
            // write is made.
            if (setting.Companies.Any(x => x.IsModifyState()))
            {
                setting.Update();
            }
        }


        /// <summary>
        /// Loads the entity by its key from the "Entidade" table and maps it with ToCompanySource.
        /// </summary>
        public CompanySource GetByKeyTaxOne(int pCompanyId)
        {
            var entity = DBTaxOne.GetByKey<TaxOne.DI.Entidades.Entidade>(pCompanyId, "Entidade");

            return ToCompanySource(entity);
        }

        /// <summary>
        /// Returns the raw entity without mapping, so no address-type or county lookup is made.
        /// </summary>
        public TaxOne.DI.Entidades.Entidade ObterEntidade(int pCompanyId)
        {
            return DBTaxOne.GetByKey<TaxOne.DI.Entidades.Entidade>(pCompanyId, "Entidade");
        }
    }
}
