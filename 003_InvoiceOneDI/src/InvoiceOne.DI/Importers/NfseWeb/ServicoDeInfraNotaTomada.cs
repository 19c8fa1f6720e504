/*
 * Records which service-invoice queries must be run per company, municipality and period, and
 * tracks their status and history. NovaIntegracao loads the entity and its municipalities, and
 * validarPeriodo drops municipalities that already have a row for the same period. Inside a
 * transaction, AddIntegracaoLinha then saves the new rows. ObterLinhasDaIntegracao makes one row
 * per municipality without provider data, and PreencherIntegracaoPorPrestador adds one row per
 * flagged SAP supplier found in the other municipalities. Status changes are always paired with a
 * history row through one of the AddHist overloads. Further readers list rows, history entries,
 * received documents, certificates and settings.
 */
using InvoiceOne.DI.Importers.NfseWeb.Infra;
using InvoiceOne.DI.Importers.NfseWeb.InfraApi;
using Nampula.DI;
using Nampula.DI.B1.BusinessPartners;
using Nampula.DI.B1.Helpers;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TaxOne.DI;
using TaxOne.DI.Entidades;
using TaxOne.DI.Nfse.NFST;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;

namespace InvoiceOne.DI.Importers.NfseWeb
{
    /// <summary>
    /// Besides the static logger, the only field is the column descriptor used by
    /// ObterParceirosDoSap, so calls share no per-call state.
    /// </summary>
    public class ServicoDeInfraNotaTomada
    {
        /// <summary>
        /// Reports the outcome through parametos.Sucesso and parametos.Mensagem and returns the
        /// same object instead of throwing. Only the entity and municipality lookups sit before the
        /// try, so exceptions from them reach the caller.
        /// </summary>
        public ParametosDeConsultaNfst NovaIntegracao(ParametosDeConsultaNfst parametos)
        {
            /// Buscar entidade
            /// 
            var entidade = ObterEntidade(parametos.EntidadeId);

            /// Buscar municipios da entidade
            /// 
            var municipios = ObterMunicipios(entidade.ID);

            // Runs before the transaction below is opened, so the history rows it writes for
            // duplicated municipalities are not inside that scope. The municipality list it prunes
            // is the same list passed to AddIntegracaoLinha.
            try
            {
                /// 1. por municipio, retornar todos que NAO POSSUEM periodo consultado
                ///    Gerar hist para os municipios q ja possuem periodo consultado   
                /// 
                validarPeriodo(parametos, entidade.ID, municipios);

                // Complete is reached only after every row and its history were saved; any
                // exception leaves the using block without it.
                using (TransManager transmananger = TransManager.GetTrans())
                {
                    parametos.Entidade = entidade;

                    /// retornar data atual do servidor
                    /// 
                    parametos.DateAdd = DataBaseAdapter.GetServerDate().Date;

                    //// Preenche as linhas da tabela que possuem o prestador de serviço
                    //// que realizou a importação do movimento.
                    //// 
                    AddIntegracaoLinha(parametos, municipios);

                    /// Retorno
                    ///
                    parametos.Sucesso = true;
                    parametos.Mensagem = $"Movimento criado com sucesso na empresa [{entidade.ID}] - [{entidade.NomeFantasia}]";
                    // The success message is set before Complete, so if Complete throws, the catch
                    // replaces it with the failure text.
                    transmananger.Complete();
                }

                return parametos;
            }
            catch (Exception ex)
            {
                var retorno = $"Falha ao criar movimento para a empresa [{entidade.ID}] - [{entidade.NomeFantasia}]\nErro: {ex.Message}";
                parametos.Sucesso = false;
                parametos.Mensagem = retorno;
                Log.ErrorFormat(retorno);
                return parametos;
            }
        }

        /// <summary>Determinar validação por periodo</summary>
        /// <param name="parametos">Parametros</param>
        /// <param name="entidadeId">Id da entidade</param>
        /// <param name="municipiosEntidade">Lista de municipios cadastrados</param>
        /// <remarks>Retorna apenas os municipios que não possuem movimento. Atualiza o histórico nos municipios que retornam com erro.</remarks>
        private void validarPeriodo(ParametosDeConsultaNfst parametos, int entidadeId, List<MunicipioEntidade> municipiosEntidade)
        {
            // Reassigned on every iteration, so the initial empty list is never read.
            List<IntegracaoNfst> list = new List<IntegracaoNfst>();
            List<MunicipioEntidade> listRemover = new List<MunicipioEntidade>();

            /// Para cada municipio fazer a validação do periodo.
            /// 
            foreach (MunicipioEntidade municipioEntidade in municipiosEntidade)
            {
                // Exact match on entity, start, end and IBGE code: an existing 01–31 Jan row does
                // not block a new 01–15 Jan query for the same municipality.
                var entities = DBInvOne.CreateObject<IntegracaoNfst>();
                var query = new TableQuery(entities);
                query.Where.Add(new QueryParam(entities.Collumns[IntegracaoNfst.FieldsName.EntidadeId], entidadeId));
                query.Where.Add(new QueryParam(entities.Collumns[IntegracaoNfst.FieldsName.PeriodoInicio], parametos.PeriodoInicio));
                query.Where.Add(new QueryParam(entities.Collumns[IntegracaoNfst.FieldsName.PeriodoFim], parametos.PeriodoFim));
                query.Where.Add(new QueryParam(entities.Collumns[IntegracaoNfst.FieldsName.CodigoIbge], municipioEntidade.CodigoIbge));

                list = entities.FillCollection<IntegracaoNfst>(query).ToList();

                // Se for maior que zero, removi o municipio da lista de cadastrados para e add no hist
                //
                if (list.Any())
                {
                    // Only the first matching row gets the history entry, and it keeps that row's
                    // current status.
                    var integracao = list.FirstOrDefault();
                    var hist = $"Falha ao criar o movimento, para empresa {integracao.EntidadeId}, já existe consulta para o período e município {integracao.DescMunicipio} informados.";

                    // Log
                    //
                    AddHist(integracao.Id, hist, integracao.StatusIdEnum);

                    // Remover da lista para criar integração
                    listRemover.Add(municipioEntidade);
                }
            }

            // Remove municipios que já possuem periodo.
            //
            foreach (var item in listRemover)
            {
                // Removes from the caller's list, and removes every entry sharing the IBGE code,
                // including duplicates.
                municipiosEntidade.RemoveAll(c => c.CodigoIbge == item.CodigoIbge);
            }

            // Empty means the entity has no municipalities, or every one already had a row.
            // Throwing here makes NovaIntegracao report failure before any transaction is opened.
            if (!municipiosEntidade.Any())
            {
                throw new Exception("Nenhum município foi configurado para esta entidade ou já existe uma consulta para esse(s) município(s) e período(s) informado(s)");
            }
        }

        /// <summary>
        /// Each row's history is written after its Save, so the history points at the Id of the
        /// saved row.
        /// </summary>
        private void AddIntegracaoLinha(ParametosDeConsultaNfst parametros, List<MunicipioEntidade> municipiosEntidade)
        {
            List<IntegracaoNfst> list = ObterLinhasDaIntegracao(parametros, municipiosEntidade);
            foreach (IntegracaoNfst item in list)
            {
                DBInvOne.Save<IntegracaoNfst>(item);

                var hist = $"Adcionado parâmetros de consulta.";
                AddHist(item.Id, hist, item.StatusIdEnum);
            }
        }

        /// <summary>
        /// Splits the municipalities by InfPrestadorEnum. For example, A(0) and B(1), with
        /// suppliers X and Y located in B, yield three rows: A, B-X and B-Y. A municipality with a
        /// non-zero flag and no matching supplier gets no row at all.
        /// </summary>
        private List<IntegracaoNfst> ObterLinhasDaIntegracao(ParametosDeConsultaNfst parametros, List<MunicipioEntidade> municipiosEntidade)
        {
            List<IntegracaoNfst> list = new List<IntegracaoNfst>();

            var tomador = municipiosEntidade.Where(c => c.InfPrestadorEnum != 0).ToList();

            // Cria linhas para municipios sem informação de prestador.
            // PrestEnum 0 = Não
            //
            foreach (var item in municipiosEntidade.Where(c => c.InfPrestadorEnum == 0).ToList())
            {
                IntegracaoNfst model = DBInvOne.CreateObject<IntegracaoNfst>();
                model.EntidadeId = parametros.Entidade.ID;
                model.StatusIdEnum = IntegracaoNfstStatusEnum.EmProcessamento;
                // Dates are truncated here, while the provider rows built in
                // PreencherIntegracaoPorPrestador keep the values as passed.
                model.PeriodoInicio = parametros.PeriodoInicio.Date;
                model.PeriodoFim = parametros.PeriodoFim.Date;
                model.DateAdd = parametros.DateAdd;
                model.CodigoIbge = item.CodigoIbge;
                model.DescMunicipio = item.Municipio;
                model.UF = item.UF;
                model.IdFiscal = item.IdFiscal;
                // Provider columns are empty strings rather than null for municipality-only rows.
                model.CodigoPrestador = string.Empty;
                model.NomePrestador = string.Empty;

                // Prefeitura
                model.Login = item.Login;
                model.Usuario = item.Usuario;
                model.Senha = item.Senha;
                model.ImTomador = item.Im;
                model.IsInvent = item.IsInvent;

                list.Add(model);
            }

            // Provider rows are appended after the municipality-only rows in the same list.
            PreencherIntegracaoPorPrestador(parametros, tomador, list);

            return list;
        }

        private void PreencherIntegracaoPorPrestador(ParametosDeConsultaNfst parametros, List<MunicipioEntidade> municipioPrestador, List<IntegracaoNfst> integracaoLista)
        {
            // Loads the SAP partners once per call, even when municipioPrestador is empty.
            var parceiros = ObterParceiros(parametros.Entidade);

            // Preenche lista integração com os prestadores.
            //
            foreach (var municipio in municipioPrestador)
            {
                // A partner is matched by the IBGE code of its bill-to address. Partners whose
                // lookup fell back to 0 match only a municipality whose CodigoIbge is 0.
                foreach (var parceiro in parceiros.Where(c => c.CodigoIbge == municipio.CodigoIbge).ToList())
                {
                    IntegracaoNfst model = DBInvOne.CreateObject<IntegracaoNfst>();
                    model.EntidadeId = parametros.Entidade.ID;
                    model.StatusIdEnum = IntegracaoNfstStatusEnum.EmProcessamento;
                    model.PeriodoInicio = parametros.PeriodoInicio;
                    model.PeriodoFim = parametros.PeriodoFim;
                    model.DateAdd = parametros.DateAdd;
                    model.CodigoIbge = municipio.CodigoIbge;
                    model.DescMunicipio = municipio.Municipio;
                    model.UF = municipio.UF;
                    model.IdFiscal = municipio.IdFiscal;

                    // Dados obtidos dos parceiros do sap
                    model.CodigoPrestador = parceiro.CardCode;
                    model.NomePrestador = parceiro.CardName;
                    // CNPJ is preferred; CPF is used when CNPJ is null or empty.
                    model.CnpjPrestador = !string.IsNullOrEmpty(parceiro.Cnpj) ? parceiro.Cnpj : parceiro.Cpf;
                    model.ImPrestador = parceiro.Im;

                    // Prefeitura
                    model.Login = municipio.Login;
                    model.Usuario = municipio.Usuario;
                    model.Senha = municipio.Senha;
                    model.ImTomador = municipio.Im;
                    model.IsInvent = municipio.IsInvent;
                    integracaoLista.Add(model);
                }
            }
        }

        /// <summary>
        /// Returns null, not an empty list, when no ReceiptSetting has HabilitarNfts set, so
        /// callers must check for null. Otherwise it returns rows of the enabled entities whose
        /// status is in the given array.
        /// </summary>
        public List<IntegracaoNfst> ObterPorStatus(IntegracaoNfstStatusEnum[] status)
        {
            var configuracoes = DBInvOne.GetAll<ReceiptSetting>(
                new KeyValuePair<string, object>(ReceiptSetting.FieldsName.HabilitarNfts, true)
                );

            if (!configuracoes.Any())
            {
                Log.Info("Nenhuma entidade configurada.");
                return null;
            }

            var entities = DBInvOne.CreateObject<IntegracaoNfst>();
            var query = new TableQuery(entities);
            // Entity ids come from the enabled settings' EntityId, so rows of disabled entities
            // are never returned.
            var ids = configuracoes.Select(c => c.EntityId).ToArray();
            query.Where.Add(new QueryParam(entities.Collumns[IntegracaoNfst.FieldsName.EntidadeId], eCondition.In, ids));
            query.Where.Add(new QueryParam(entities.Collumns[IntegracaoNfst.FieldsName.StatusId], eCondition.In, status));
            var retorno = entities.FillCollection<IntegracaoNfst>(query);

            return retorno.ToList();
        }

        /// <summary>
        /// Partners without a default bill-to address are skipped. Each remaining partner costs two
        /// extra lookups, one for the address and one for the fiscal ids.
        /// </summary>
        private List<ParceiroNfst> ObterParceiros(Entidade entidade)
        {
            var parceiros = ObterParceirosDoSap(entidade);
            var prestadores = new List<ParceiroNfst>();

            foreach (BusinessPartner item in parceiros)
            {
                if (string.IsNullOrEmpty(item.BillToDef))
                {
                    continue;
                }

                var endereco = B1Helper.GetBusinessPartnerAddress(item.CardCode, item.BillToDef, eAdresType.BillTo, entidade.CompanyDb);
                var idFiscal = B1Helper.GetBusinessPartnerFiscalId(item.CardCode, entidade.CompanyDb);

                // Tax ids are stripped of symbols. TaxId0 feeds Cnpj, TaxId4 feeds Cpf, TaxId1
                // feeds Ie (also trimmed) and TaxId3 feeds Im.
                var prestador = new ParceiroNfst
                {
                    CardCode = item.CardCode,
                    CardName = item.CardName,
                    Cnpj = idFiscal.TaxId0.NoSimbols(),
                    Cpf = idFiscal.TaxId4.NoSimbols(),
                    Ie = idFiscal.TaxId1.NoSimbols().SafeTrim(),
                    Im = idFiscal.TaxId3.NoSimbols(),
                    CodigoIbge = ObterCodigoIbge(endereco, entidade)
                };
                prestadores.Add(prestador);
            }

            return prestadores;
        }

        /// <summary>
        /// Any failure in converting the county or looking it up yields 0, so the partner is still
        /// listed but cannot match a real municipality.
        /// </summary>
        private int ObterCodigoIbge(BusinessPartnerAddress endereco, Entidade entidade)
        {
            try
            {
                var county = B1Helper.GetCounty(endereco.County.To<int>(), entidade.CompanyDb);
                return county.IbgeCode.To<int>();
            }
            catch (Exception)
            {

                return 0;
            }
        }

        /// <summary>
        /// Selects suppliers whose U_TX_PrestServ column is "Y" and whose validFor is "Y".
        /// </summary>
        private List<BusinessPartner> ObterParceirosDoSap(Entidade entidade)
        {
            var bp = new BusinessPartner(entidade.CompanyDb);
            var queryBp = new TableQuery(bp);

            // The user column is added to the selected fields before it is used in the filter
            // below.
            queryBp.Fields.Add(_prestadorDeServico);
            queryBp.Where.Add(new QueryParam(_prestadorDeServico, "Y"));
            queryBp.Where.Add(new QueryParam(bp.Collumns[BusinessPartner.FieldsName.CardType], CardTypeClass.ToStringEnum(eCardType.cSupplier)));
            queryBp.Where.Add(new QueryParam(bp.Collumns["validFor"], eCondition.In, "Y"));

            return bp.FillCollection<BusinessPartner>(queryBp);
        }

        /// <summary>
        /// Tries the entity's certificates in stored order and returns the first one that loads and
        /// is not expired. It throws when none are registered, or when all fail; in that case the
        /// message joins every collected error with newlines.
        /// </summary>
        public TaxOne.DI.Entidades.DadosDoCertificado ObterDadosDoCertificado(int entidadeId)
        {
            var deafaultCertificate = DBTaxOne.GetAll<EntidadeCertificado>(
                new KeyValuePair<string, object>(EntidadeCertificado.FieldsName.EntidadeId, entidadeId)
                );

            if (!deafaultCertificate.Any())
            {
                throw new Exception($"Não há nenhum certificado cadastrado para a entidade [{entidadeId}]");
            }

            // Collects each failure keyed by the certificate's Certificado value; it is read only
            // to build the final error.
            Dictionary<string, Exception> valids = new Dictionary<string, Exception>();
            foreach (var item in deafaultCertificate)
            {
                try
                {
                    var certificado = item.CarregarDadosDoCertificado();
                    var dataExpiracao = certificado.Certificado.GetExpirationDateString();
                    // The expiration string is parsed with the current culture and compared with
                    // local time.
                    if (Convert.ToDateTime(dataExpiracao) < DateTime.Now)
                    {
                        throw new Exception("O Certificado encontra-se expirado. Data expiração [" + dataExpiracao + "]");
                    }
                    // Returning here ends the loop, so later certificates are never loaded once
                    // one is valid.
                    return certificado;
                }
                catch (Exception ex)
                {
                    valids.Add(item.Certificado, ex);
                }
            }
            string erroCert = string.Join("\n", valids.Select(c => c.Value.Message));
            throw new Exception("Houveram erros ao tentar buscar o certificado => " + erroCert);
        }

        /// <summary>
        /// Every filter is optional: no dates, entidadeId 0, status Nenhum, an empty cardCode and
        /// codigoIbge 0 add no condition and return every row.
        /// </summary>
        public List<IntegracaoNfst> ObterMovimento(int entidadeId, IntegracaoNfstStatusEnum status, DateTime? dateStart, DateTime? dateEnd, string cardCode, int codigoIbge)
        {
            var entities = DBInvOne.CreateObject<IntegracaoNfst>();
            var query = new TableQuery(entities);

            if (dateStart.HasValue || dateEnd.HasValue)
            {
                // Both bounds go into one condition on PeriodoInicio; how a null bound is treated
                // is decided by QueryParam.
                query.Where.Add(new QueryParam(entities.Collumns[IntegracaoNfst.FieldsName.PeriodoInicio], dateStart, dateEnd));
            }

            if (entidadeId > 0)
            {
                query.Where.Add(new QueryParam(entities.Collumns[IntegracaoNfst.FieldsName.EntidadeId], entidadeId));
            }

            if (status != IntegracaoNfstStatusEnum.Nenhum)
            {
                // Status is compared by its integer value.
                query.Where.Add(new QueryParam(entities.Collumns[IntegracaoNfst.FieldsName.StatusId], status.To<int>()));
            }

            if (!string.IsNullOrEmpty(cardCode))
            {
                query.Where.Add(new QueryParam(entities.Collumns[IntegracaoNfst.FieldsName.CodigoPrestador], cardCode));
            }

            if (codigoIbge > 0)
            {
                query.Where.Add(new QueryParam(entities.Collumns[IntegracaoNfst.FieldsName.CodigoIbge], codigoIbge));
            }

            return entities.FillCollection<IntegracaoNfst>(query).ToList();
        }

        /// <summary>
        /// Returns the history of one row, newest first.
        /// </summary>
        public List<IntegracaoNfstHist> ObterMovimentoHist(long idMovimento)
        {
            var entities = DBInvOne.CreateObject<IntegracaoNfstHist>();
            var query = new TableQuery(entities);

            query.Where.Add(new QueryParam(entities.Collumns[IntegracaoNfstHist.FieldsName.IntegracaoId], idMovimento));
            query.OrderBy.Add(new OrderBy(new QueryParam(entities.Collumns[IntegracaoNfstHist.FieldsName.DateAdd]), eOrder.Descendent));
            return entities.FillCollection<IntegracaoNfstHist>(query).ToList();
        }

        /// <summary>
        /// Loads the row before opening the transaction. The AddHist overload called here updates
        /// the row again and records Quantidade 0. If the loaded row's Id is not positive, it
        /// writes no history.
        /// </summary>
        public void AlterarStatus(long id, IntegracaoNfstStatusEnum novoStatus, string mensagem)
        {
            IntegracaoNfst integracao = ObterIntegracao(id);
            using (var transmananger = TransManager.GetTrans())
            {
                integracao.StatusIdEnum = novoStatus;
                integracao.Update();
                AddHist(integracao, mensagem, novoStatus);

                transmananger.Complete();
            }
        }

        /// <summary>
        /// Like AlterarStatus, but the new status, message, protocol and note count come from the
        /// request result.
        /// </summary>
        internal void AtualizarStatus(long integracaoId, RetornoDaSolicitacao retorno)
        {
            IntegracaoNfst integracao = ObterIntegracao(integracaoId);

            using (var transmananger = TransManager.GetTrans())
            {
                integracao.StatusIdEnum = retorno.Status;
                integracao.Update();
                AddHist(integracao, retorno);

                transmananger.Complete();
            }
        }

        /// <summary>
        /// Writes a history row without checking that the id exists. DateAdd and DataRetorno come
        /// from two separate server-date calls. The user name comes from the current connection,
        /// and the machine name from the environment.
        /// </summary>
        public void AddHist(long integracaoId, string desc, IntegracaoNfstStatusEnum statusEnum)
        {
            var model = DBInvOne.CreateObject<IntegracaoNfstHist>();
            model.IntegracaoId = integracaoId;
            model.StatusIdEnum = statusEnum;
            model.Hist = desc;
            model.DateAdd = DataBaseAdapter.GetServerDate();
            model.DataRetorno = DataBaseAdapter.GetServerDate();
            model.UserName = Connection.Instance.ConnectionParameter.UserName;
            model.Machine = Environment.MachineName;
            model.Add();
        }

        /// <summary>
        /// Protocol and quantity are set only when present or positive; otherwise they keep the new
        /// object's defaults. The status is read from integracao, so callers must set it first.
        /// </summary>
        private void AddHist(IntegracaoNfst integracao, RetornoDaSolicitacao retorno)
        {
            var model = DBInvOne.CreateObject<IntegracaoNfstHist>();
            model.IntegracaoId = integracao.Id;
            if (!string.IsNullOrEmpty(retorno.Protocolo))
            {
                model.Protocolo = retorno.Protocolo;
            }

            if (retorno.totalDeNotas > 0)
            {
                model.Quantidade = retorno.totalDeNotas;
            }

            model.StatusIdEnum = integracao.StatusIdEnum;
            model.Hist = retorno.Mensagem;
            model.DateAdd = DataBaseAdapter.GetServerDate();
            model.DataRetorno = DataBaseAdapter.GetServerDate();
            model.UserName = Connection.Instance.ConnectionParameter.UserName;
            model.Machine = Environment.MachineName;
            model.Add();
        }

        /// <summary>
        /// Unsaved rows (Id 0 or less) get neither an update nor history. Nenhum leaves the row's
        /// status unchanged, but the history still records Nenhum. This overload leaves DataRetorno
        /// unset.
        /// </summary>
        public void AddHist(IntegracaoNfst integracao, string desc, IntegracaoNfstStatusEnum statusEnum, int qtArquivos = 0)
        {
            if (integracao.Id <= 0)
            {
                return;
            }

            if (statusEnum != IntegracaoNfstStatusEnum.Nenhum)
            {
                integracao.StatusIdEnum = statusEnum;
            }
            integracao.Update();

            var model = DBInvOne.CreateObject<IntegracaoNfstHist>();
            model.IntegracaoId = integracao.Id;
            model.Quantidade = qtArquivos;
            model.StatusIdEnum = statusEnum;
            model.Hist = desc;
            model.DateAdd = DataBaseAdapter.GetServerDate();
            model.UserName = Connection.Instance.ConnectionParameter.UserName;
            model.Machine = Environment.MachineName;
            model.Add();
        }

        /// <summary>
        /// All removals share one transaction. Unknown ids are ignored. Rows awaiting return or
        /// already processed are silently kept, so passing [1, 2] with 2 processed removes only 1.
        /// </summary>
        public void Remover(List<long> integracaoIds)
        {
            using (var transmananger = TransManager.GetTrans())
            {
                foreach (var item in integracaoIds)
                {
                    var integracao = DBInvOne.GetByKey<IntegracaoNfst>(item);
                    if (integracao != null
                        && integracao.StatusIdEnum != IntegracaoNfstStatusEnum.AguardandoRetorno
                        && integracao.StatusIdEnum != IntegracaoNfstStatusEnum.Processado) // Evitar remover os processados e aguardando retorno
                    {
                        integracao.Remove();
                    }
                }

                transmananger.Complete();
            }
        }

        public ReceiptSetting ObterConfiguracoes(int companyId)
        {
            // Looks the settings up by the company id used as key.
            return DBInvOne.GetByKey<ReceiptSetting>(companyId);
        }

        public Entidade ObterEntidade(int entidadeId)
        {
            // Reads the entity from the TaxOne database, unlike the integration rows, which live
            // in DBInvOne.
            return DBTaxOne.GetByKey<Entidade>(entidadeId, "Entidade");
        }

        public IntegracaoNfst ObterIntegracao(long integracaoId)
        {
            return DBInvOne.GetByKey<IntegracaoNfst>(integracaoId);
        }

        /// <summary>
        /// The returned list is pruned in place by validarPeriodo during NovaIntegracao.
        /// </summary>
        public List<MunicipioEntidade> ObterMunicipios(int entidadeId)
        {
            return DBTaxOne.GetAll<MunicipioEntidade>(
                new KeyValuePair<string, object>(MunicipioEntidade.FieldsName.EntidadeId, entidadeId)
                );
        }

        /// <summary>
        /// Writes only when GetByKey finds the setting; otherwise nothing happens and no error is
        /// raised. The given object itself receives the new timestamp.
        /// </summary>
        public void AtualizarDataIntegracaoNfst(ReceiptSetting configuracao, DateTime dataHoraCorrente)
        {
            if (configuracao.GetByKey())
            {
                using (var transmananger = TransManager.GetTrans())
                {
                    configuracao.UltimaIntegracaoNfst = dataHoraCorrente;
                    configuracao.Update();

                    transmananger.Complete();
                }
            }
        }

        /// <summary>
        /// Returns the received documents linked to one integration row, newest first, as a
        /// DataTable limited to the columns from GetCollumns.
        /// </summary>
        public DataTable ObterDocumentos(long integracaoId)
        {
            var entities = DBInvOne.CreateObject<DocReceived>();
            // Uses alias T0 to match the field descriptors that GetCollumns builds under the same
            // alias.
            var query = new TableQuery(entities, false,"T0");
            query.Fields = GetCollumns();
            query.Where.Add(new QueryParam(entities.Collumns[DocReceived.FieldsName.ServicoTomadoId], integracaoId));
            query.OrderBy.Add(new OrderBy(new QueryParam(entities.Collumns[DocReceived.FieldsName.DateAdd]), eOrder.Descendent));

            return entities.GetData(query);
        }

        /// <summary>Get Collumns</summary>
        /// <returns>TableAdapterFieldCollection</returns>
        public TableAdapterFieldCollection GetCollumns()
        {
            // Builds a throwaway query on a fresh DocReceived only to take its T0-aliased field
            // descriptors.
            var q = new TableQuery(new DocReceived(), true,"T0");

            var c = new TableAdapterFieldCollection
            {
                q.Fields[DocReceived.FieldsName.Id],
                q.Fields[DocReceived.FieldsName.KeyNfe],
                q.Fields[DocReceived.FieldsName.CompanyId],
                q.Fields[DocReceived.FieldsName.Modelo],
                q.Fields[DocReceived.FieldsName.ImportSourceId],
                q.Fields[DocReceived.FieldsName.SefazId],
                q.Fields[DocReceived.FieldsName.DateAdd],
                q.Fields[DocReceived.FieldsName.StatusId],
                q.Fields[DocReceived.FieldsName.DocTypeId],
                q.Fields[DocReceived.FieldsName.DocNum],
                q.Fields[DocReceived.FieldsName.DocEntry],
                q.Fields[DocReceived.FieldsName.IsDraft],
                q.Fields[DocReceived.FieldsName.Serial],
                q.Fields[DocReceived.FieldsName.DateReceived],
                q.Fields[DocReceived.FieldsName.TaxId],
                q.Fields[DocReceived.FieldsName.CardCode],
                q.Fields[DocReceived.FieldsName.CardName],
                q.Fields[DocReceived.FieldsName.DocTotal],
                q.Fields[DocReceived.FieldsName.Comments],
                q.Fields[DocReceived.FieldsName.ProtocolNumber],
                q.Fields[DocReceived.FieldsName.EnvironmentId],
                q.Fields[DocReceived.FieldsName.DocReferencedId],
                q.Fields[DocReceived.FieldsName.DocDateReceived],            
            };

            return c;
        }

        /// <summary>
        /// Describes the SAP user column that ObterParceirosDoSap uses both as a selected field and
        /// as a filter.
        /// </summary>
        private readonly TableAdapterField _prestadorDeServico = new TableAdapterField("U_TX_PrestServ", "Prestador de Serviços", DbType.String);

        /// <summary>
        /// Static, so one logger is shared by all instances.
        /// </summary>
        private static readonly ILog Log = LogFactory.GetLog<ServicoDeInfraNotaTomada>();

    }
}
