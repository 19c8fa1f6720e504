/*
 * Pushes one local company entity to a REST API as a company, a branch and their A1 certificates,
 * using data from the TaxOne database and the company database.
 * CadastrarOuAtualizarEmpresaPorApiRest drives the whole flow. It resolves the municipality, then
 * finds the remote company by its 8-digit CNPJ base or registers it. It then creates or updates
 * the branch whose CNPJ matches, and finally reloads the company twice to attach the newest
 * certificate first to the company and then to the branch. A single ResultadoDoUpload is passed
 * through every helper and each one sets flags on it, so later steps can overwrite flags set by
 * earlier ones.
 */
using InvoiceOne.DI.DadosDaEmpresa;
using Nampula.DI.B1.Counties;
using Nampula.DI.B1.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using TaxOne.DI;
using TaxOne.DI.Archives;
using TaxOne.DI.Base;
using TaxOne.DI.Entidades;
using TaxOne.DI.Nfse;
using TaxOne.Tipos;

namespace InvoiceOne.DI.ApiRest.DadosDaEmpresa
{
    /// <summary>
    /// Keeps no per-call state beyond its arguments, so one instance can serve several entities;
    /// everything shared between steps travels in the ResultadoDoUpload argument.
    /// </summary>
    public class ServicoDaEmpresa
    {
        /// <summary>
        /// Number of leading digits of a 14-digit CNPJ that form its base, e.g. "12345678" from
        /// "12345678000190"; used for the company filter and for CNPJBase. Substring on a shorter
        /// value throws ArgumentOutOfRangeException.
        /// </summary>
        private static readonly int QUANTIDADES_DE_DIGITOS_PARA_O_CNPJ_BASE = 8;

        /// <summary>
        /// Returns the flags describing what was registered or updated. Order matters: the company
        /// must exist before the branch is handled, and the certificate steps run last because they
        /// reload the company by id and look up the branch within it.
        /// </summary>
        public ResultadoDoUpload CadastrarOuAtualizarEmpresaPorApiRest(ApiRestCloudInvent apiRest, Entidade entidade, bool usarBaseDbTaxOne)
        {
            var resultado = new ResultadoDoUpload();

            string cnpj = entidade.CNPJ.RemoverFormatacao();

            // Looks up the county in the company database by IBGE code; its state and name become
            // the company's and branch's state and city. No match throws, so nothing is sent to
            // the API.
            var municipio = B1Helper.GetAll<County>(entidade.CompanyDb, new KeyValuePair<string, object>(County.FieldsName.IbgeCode, entidade.MunicipioCodigoIBGE)).FirstOrDefault() ?? throw new Exception("Municipio não encontrado com id " + entidade.MunicipioCodigoIBGE);

            var empresaParaCadastro = new EmpresaParaCadastro()
            {
                NomeFantasia = entidade.NomeFantasia,
                RazaoSocial = entidade.RazaoSocial,
                CNPJBase = cnpj,
                Estado = municipio.State,
                Cidade = municipio.Name,
            };

            // The search uses only the first 8 digits, so any branch with the same CNPJ root finds
            // the same company.
            var empresa = ObterEmpresaPorFiltro(apiRest, cnpj);
            if (empresa == null || string.IsNullOrWhiteSpace(empresa.Id))
            {
                apiRest.CadastrarEmpresa(empresaParaCadastro);
                resultado.EmpresaCadastrada = true;

                // Registration does not return the company, so it is searched again to obtain the
                // Id that every later call uses.
                empresa = ObterEmpresaPorFiltro(apiRest, cnpj);
            }

            // Branches are matched on the full CNPJ, so a company found by its root can still lack
            // this particular branch, e.g. 12345678000271 when only 12345678000190 exists.
            var filial = empresa?.Unidade?.FirstOrDefault(x => x.Cnpj == cnpj);
            if (filial == null)
            {
                CadastrarFilial(apiRest, cnpj, empresaParaCadastro, empresa.Id, entidade, resultado);
                resultado.FilialCadastrada = true;

            }
            else
            {
                // The branch is fetched on its own rather than reusing the list entry, and a
                // branch without its own certificate takes the company's before being sent back.
                var filialAtual = apiRest.ObterFilial(empresa.Id, cnpj);
                filialAtual.Certificado = filialAtual.Certificado == null ? empresa?.Certificado : filialAtual.Certificado;
                AtualizarFilial(apiRest, filialAtual, empresaParaCadastro, empresa.Id, entidade, resultado);
                resultado.FilialAtualizada = true;
            }

            // Both certificate steps write EmpresaNaoEncontrada and
            // CertificadoNaoEncontradoNoBanco, so the values returned are those set by the branch
            // step.
            AtualizarCertificado(entidade, empresa.Id, apiRest, resultado, usarBaseDbTaxOne);
            AtualizarCertificadoDaFilial(entidade, empresa.Id, apiRest, resultado, usarBaseDbTaxOne);

            return resultado;
        }

        /// <summary>
        /// Picks the entity's certificate with the latest DataExpiracao and sends it only when it
        /// is an A1 certificate in online use. Otherwise the flag reports it missing and the
        /// company is left untouched. CNPJBase is refilled from the reloaded CNPJ before the
        /// update.
        /// </summary>
        private void AtualizarCertificado(Entidade entidade, string empresaId, ApiRestCloudInvent apiRest, ResultadoDoUpload resultadoDoUpload, bool usarBaseDbTaxOne)
        {
            var certificados = DBTaxOne.GetAll<EntidadeCertificado>(
                new KeyValuePair<string, object>(EntidadeCertificado.FieldsName.EntidadeId, entidade.ID)
            );

            var certificado = certificados.OrderByDescending(c => c.DataExpiracao).FirstOrDefault();
            var empresa = apiRest.ObterEmpresaPorId(empresaId);

            var existeEmpresa = empresa != null && !string.IsNullOrWhiteSpace(empresa.Id);

            resultadoDoUpload.EmpresaNaoEncontrada = !existeEmpresa;

            if (existeEmpresa)
            {
                empresa.CNPJBase = empresa.CNPJ.Substring(0, QUANTIDADES_DE_DIGITOS_PARA_O_CNPJ_BASE);

                var certificadoA1Padrao = (certificado != null && certificado.ModeloDoCertificadoEnum == ModeloCertificadoEnum.CertificadoA1  && certificado.ModoDeUsoDoCertificadoEnum == ModoDeUsoDoCertificadoEnum.Online);

                resultadoDoUpload.CertificadoNaoEncontradoNoBanco = !certificadoA1Padrao;

                if (certificadoA1Padrao)
                {
                    PreencherDadosDoCertificado(certificado, empresa, resultadoDoUpload, usarBaseDbTaxOne);

                    apiRest.AtualizarEmpresa(empresa);

                    resultadoDoUpload.CertificadoAtualizado = true;
                    resultadoDoUpload.EmpresaAtualizada = true;
                }
            }
        }

        /// <summary>
        /// Uses the same selection rule as AtualizarCertificado, but puts the certificate on the
        /// branch whose CNPJ equals the entity's unformatted CNPJ and saves it through the branch
        /// endpoint.
        /// </summary>
        private void AtualizarCertificadoDaFilial(Entidade entidade, string empresaId, ApiRestCloudInvent apiRest, ResultadoDoUpload resultadoDoUpload, bool usarBaseDbTaxOne)
        {
            var certificados = DBTaxOne.GetAll<EntidadeCertificado>(
                new KeyValuePair<string, object>(EntidadeCertificado.FieldsName.EntidadeId, entidade.ID)
            );

            var certificado = certificados.OrderByDescending(c => c.DataExpiracao).FirstOrDefault();
            var empresa = apiRest.ObterEmpresaPorId(empresaId);

            var existeEmpresa = empresa != null && !string.IsNullOrWhiteSpace(empresa.Id);

            resultadoDoUpload.EmpresaNaoEncontrada = !existeEmpresa;

            if (existeEmpresa)
            {
                empresa.CNPJBase = empresa.CNPJ.Substring(0, QUANTIDADES_DE_DIGITOS_PARA_O_CNPJ_BASE);

                string cnpj = entidade.CNPJ.RemoverFormatacao();

                var filial = empresa?.Unidade?.FirstOrDefault(x => x.Cnpj == cnpj);

                var certificadoA1Padrao = (certificado != null && certificado.ModeloDoCertificadoEnum == ModeloCertificadoEnum.CertificadoA1 && certificado.ModoDeUsoDoCertificadoEnum == ModoDeUsoDoCertificadoEnum.Online);

                resultadoDoUpload.CertificadoNaoEncontradoNoBanco = !certificadoA1Padrao;

                if (certificadoA1Padrao)
                {
                    PreencherDadosDoCertificadoDaFilial(certificado, filial, resultadoDoUpload, usarBaseDbTaxOne);

                    apiRest.AtualizarFilial(empresa.Id, filial);

                    resultadoDoUpload.CertificadoAtualizado = true;
                    resultadoDoUpload.FilialAtualizada = true;
                  
                }
            }
        }

        /// <summary>
        /// Copies the stored certificate file as Base64, plus its decrypted password and file name,
        /// into the branch certificate, creating it if absent, and marks it as changed with the
        /// current local time. When the archive row is missing it only sets the flag and leaves the
        /// certificate as it was. usarBaseDbTaxOne is not read here.
        /// </summary>
        private void PreencherDadosDoCertificadoDaFilial(EntidadeCertificado entidadeCertificado, Filial filial, ResultadoDoUpload resultadoDoUpload, bool usarBaseDbTaxOne)
        {
            var arquivoDoCertificado = DBTaxOne.GetByKey<Archive>(entidadeCertificado.ArchiveId);

            if (arquivoDoCertificado == null)
            {
                resultadoDoUpload.ArquivoDoCertificadoNaoEncontrado = true;
                return;
            }
            if (filial.Certificado == null)
                filial.Certificado = new Certificado();

            filial.Certificado.Base64 = Convert.ToBase64String(arquivoDoCertificado.File.ToArray());
            filial.Certificado.SenhaCertificado = entidadeCertificado.SenhaDescriptografada;
            filial.Certificado.Tipo = Certificado.TIPO_CERTIFICADO_A1;
            filial.Certificado.OuveAlteracaoDoCertificado = true;
            filial.Certificado.Nome = entidadeCertificado.NomeDoArquivo;
            filial.Certificado.DataDeUpload = DateTime.Now;
            filial.Certificado.Cnpj = filial.Cnpj;
        }

        /// <summary>
        /// Company-level twin of PreencherDadosDoCertificadoDaFilial; here the certificate's Cnpj
        /// is the company's full CNPJ.
        /// </summary>
        private void PreencherDadosDoCertificado(EntidadeCertificado entidadeCertificado, Empresa empresa, ResultadoDoUpload resultadoDoUpload, bool usarBaseDbTaxOne)
        {
            var arquivoDoCertificado = DBTaxOne.GetByKey<Archive>(entidadeCertificado.ArchiveId);

            if (arquivoDoCertificado == null)
            {
                resultadoDoUpload.ArquivoDoCertificadoNaoEncontrado = true;
                return;
            }
            if (empresa.Certificado == null)
                empresa.Certificado = new Certificado();

            empresa.Certificado.Base64 = Convert.ToBase64String(arquivoDoCertificado.File.ToArray());
            empresa.Certificado.SenhaCertificado = entidadeCertificado.SenhaDescriptografada;
            empresa.Certificado.Tipo = Certificado.TIPO_CERTIFICADO_A1;
            empresa.Certificado.OuveAlteracaoDoCertificado = true;
            empresa.Certificado.Nome = entidadeCertificado.NomeDoArquivo;
            empresa.Certificado.DataDeUpload = DateTime.Now;
            empresa.Certificado.Cnpj = empresa.CNPJ;
        }

        private Empresa ObterEmpresaPorFiltro(ApiRestCloudInvent apiRest, string cnpj)
        {
            // e.g. "12345678000190" becomes cnpjBase "12345678". The first result is taken, or
            // null when the API returns none.
            var filtro = new FiltroDeEmpresa() { cnpjBase = cnpj.Substring(0, QUANTIDADES_DE_DIGITOS_PARA_O_CNPJ_BASE) };
            var results = apiRest.ObterEmpresasPorFiltro(filtro);

            return results.FirstOrDefault();
        }

        private void AtualizarFilial(ApiRestCloudInvent apiRest, Filial filial, EmpresaParaCadastro empresa, string empresaId, Entidade entidade, ResultadoDoUpload resultadoDoUpload)
        {
            // An existing company id on the branch is kept; only an empty one is filled.
            filial.IdEmpresa = string.IsNullOrWhiteSpace(filial.IdEmpresa) ? empresaId : filial.IdEmpresa;

            PreencherDadosDaFilial(filial, empresa, entidade);

            PreencherDadosDoFusoHorario(entidade, filial);

            PreencherDadosDaLogotipo(entidade, filial, resultadoDoUpload);

            apiRest.AtualizarFilial(empresaId, filial);
        }

        private void PreencherDadosDaFilial(Filial filial, EmpresaParaCadastro empresa, Entidade entidade)
        {
            // All settings are read and then matched by entity id in memory. With no matching row
            // a default instance is used, which counts as non-production.
            var settingEntityEnv = DBTaxOne.GetAll<SettingEntityEnv>().FirstOrDefault(c => c.EntityId == entidade.ID) ?? new SettingEntityEnv();

            // Production maps to 2 and any other environment to 1.
            int ambienteNfse = settingEntityEnv.EnvironmentNfseEnum == EnvironmentInvEnum.Producao ? 2 : 1;

            filial.Nome = empresa.NomeFantasia;
            filial.Estado = empresa.Estado;
            filial.Cidade = empresa.Cidade;
            filial.IM = entidade.IM;
            // e.g. "3550308" gives 3550308, while a non-numeric or null code gives 0.
            filial.CodigoIbge = ConverterParaInteiro(entidade.MunicipioCodigoIBGE);
            filial.UsarEmissaoNfseNacional = settingEntityEnv.UsarPadraoNacional;
            filial.AmbienteNfse = ambienteNfse;

            // A default lot numbering is added only when the branch has none, so existing lot
            // sequences survive an update.
            if (filial.NumeracoesLoteNfse == null || !filial.NumeracoesLoteNfse.Any())
            {
                IncluirNumeracaoDeLotePadrao(filial);
            }
        }

        private static void IncluirNumeracaoDeLotePadrao(Filial filial)
        {
            // Replaces the list with one active default lot that starts and continues at 1.
            filial.NumeracoesLoteNfse = new List<NumeracaoLoteNfse>()
            {
                new NumeracaoLoteNfse()
                {
                    Desativar = false,
                    Nome = "Numeração de Lote Padrão",
                    Padrao = true,
                    PrimeiroNumero = 1,
                    ProximoNumero = 1,
                }
            };
        }

        private int ConverterParaInteiro(string input)
        {
            bool sucesso = int.TryParse(input, out int resultado);

            if (!sucesso)
                return 0;

            return resultado;
        }

        private void CadastrarFilial(ApiRestCloudInvent apiRest, string cnpj, EmpresaParaCadastro empresa, string empresaId, Entidade entidade, ResultadoDoUpload resultadoDoUpload)
        {
            // A new branch starts with only the company id and CNPJ; the shared helpers below fill
            // in the rest before registration.
            var filial = new Filial()
            {
                IdEmpresa = empresaId,
                Cnpj = cnpj,
            };

            PreencherDadosDaFilial(filial, empresa, entidade);

            PreencherDadosDoFusoHorario(entidade, filial);

            PreencherDadosDaLogotipo(entidade, filial, resultadoDoUpload);
           
            apiRest.CadastrarFilial(empresaId, filial);
        }

        private void PreencherDadosDoFusoHorario(Entidade entidade, Filial filial)
        {
            // Without a custom time zone the branch's time zone is not touched. With one,
            // FindSystemTimeZoneById throws TimeZoneNotFoundException for an unknown id.
            if (!entidade.FusoHorarioPersonalizado)
                return;

            var timeZoneInfo = TimeZoneInfo.FindSystemTimeZoneById(entidade.FusoHorarioId);

            // The zone's display name is looked up in the query table, and a missing entry yields
            // null.
            filial.FusoHorario.IdZona = ObterIdDoFusoHorario(timeZoneInfo.DisplayName);
            filial.FusoHorario.HorarioDeVerao = entidade.FusoHorarioVerao;
        }

        private void PreencherDadosDaLogotipo(Entidade entidade, Filial filial, ResultadoDoUpload resultadoDoUpload)
        {
            // Loads the entity's image archive, which counts as found only when it has a non-blank
            // file name.
            var logotipo = DBTaxOne.GetByKey<Archive>(entidade.ImageArchiveId, "Arquivo");
            var logotipoEncontrado = logotipo != null && !string.IsNullOrWhiteSpace(logotipo?.FileName);

            resultadoDoUpload.ArquivoDaLogotipoNaoEncontrado = !logotipoEncontrado;

            if (logotipoEncontrado)
            {
                resultadoDoUpload.ArquivoDaLogotipoNaoEncontradoNoBanco = !logotipoEncontrado;

                // A found archive with no file content sends nothing and does not set
                // LogotipoEnviado.
                byte[] bytes = logotipo.File?.ToArray();

                if (bytes != null)
                {
                    filial.LogotipoEmBase64 = Convert.ToBase64String(bytes);
                    filial.NomeDaLogotipo = logotipo.FileName;
                    resultadoDoUpload.LogotipoEnviado = true;
                }
            }

            
        }

        private string ObterIdDoFusoHorario(string idZona)
        {
            // Returns the IdZona of the first table entry whose Id equals the given text, or null
            // when none matches.
            return FusoHorarioParaConsulta.FusosHorarios.FirstOrDefault(x => x.Id == idZona)?.IdZona;
        }
    }
}
