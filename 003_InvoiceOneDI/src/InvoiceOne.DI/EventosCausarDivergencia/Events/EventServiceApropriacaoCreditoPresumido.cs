/*
 * Builds the NF-e event batch of type _999, which carries presumed-credit groups for each item.
 * The constructor loads the company, process, settings and entity first. It then reads the
 * authorized NF-e XML to work out the author type and the author's document, and stores both for
 * later use. GetSendingEvent builds the tree in one call: TEnvEvento, then TEvento, then
 * TEventoInfEvento, then detEvento. Each private builder fills one level from the fields set in
 * the constructor, so nothing is loaded again after construction.
 */
using InvoiceOne.DI.Settings;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using TaxOne.DI;
using TaxOne.DI.Entidades;
using TaxOne.Tipos;
using static InvoiceOne.DI.Events.Schemes.EventoCreditoPresumido;

namespace InvoiceOne.DI.Events
{
    /// <summary>
    /// EventServiceApropriacaoCreditoPresumido
    /// </summary>
    public class EventServiceApropriacaoCreditoPresumido
    {
        private readonly EventProcessNfe _eventProcess;
        private readonly List<EventProcessCreditoPresumidoItem> _itens;
        private readonly Companies.CompanySource _companySource;
        private readonly Entidade _entidade;
        private readonly Processes.Process _process;
        private readonly Settings.SettingCompany _settingCompany;
        /// <summary>
        /// Resolved once in the constructor and only ever 1 or 2. It is 2 when the company's
        /// document matches the dest section, and also when nothing matches. It is 1 only when the
        /// document matches the emit section.
        /// </summary>
        private readonly short _tpAutor;
        /// <summary>
        /// Document sent as the event author. It is derived from _tpAutor, so it can only be
        /// computed after _tpAutor is set.
        /// </summary>
        private readonly string _cpfCnpjAutor;

        /// <summary>
        /// Static, so every instance shares it; it is used only by the constructor to load the
        /// company's settings.
        /// </summary>
        private static readonly SettingService SettService = new SettingService();
        /// <summary>
        /// Only emit and dest elements in this namespace are found in the authorized XML; elements
        /// without it are ignored.
        /// </summary>
        private static readonly XNamespace NsNfe = "http://www.portalfiscal.inf.br/nfe";
        private static readonly FormatacaoDeFusoHorario FormatarDeFusoHorario = new FormatacaoDeFusoHorario();

        /// <summary>
        /// Tipo do autor: 1 = Emitente, 2 = Destinatário
        /// </summary>
        public short TpAutor => _tpAutor;

        /// <summary>
        /// Construtor principal da classe
        /// </summary>
        /// <param name="eventProcess"></param>
        public EventServiceApropriacaoCreditoPresumido(EventProcessNfe eventProcess, List<EventProcessCreditoPresumidoItem> itens)
        {
            _eventProcess = eventProcess;
            _itens = itens ?? new List<EventProcessCreditoPresumidoItem>();
            // These lookups run eagerly, and every builder method below reads the resulting fields
            // without loading anything again.
            _companySource = new Companies.CompanySourceService().GetByKey(_eventProcess.CompanyId);
            _process = DBInvOne.GetByKey<Processes.Process>(_eventProcess.ProcessBatchId, "Processo");
            _settingCompany = SettService.GetSettingByCompanyId(_eventProcess.CompanyId);
            // The entity key comes from _settingCompany, so this has to follow the settings
            // lookup.
            _entidade = DBTaxOne.GetByKey<Entidade>(_settingCompany.CompanyId, "Entidade");

            // Order matters here. ObterTpAutor needs _settingCompany and _process to find the XML,
            // and ObterCpfCnpjAutor reads _tpAutor. If the two calls were swapped, _tpAutor would
            // still be 0 and the company-document fallback would always be used.
            _tpAutor = ObterTpAutor();
            _cpfCnpjAutor = ObterCpfCnpjAutor();
        }

        /// <summary>
        /// Gera o envio do evento
        /// </summary>
        /// <returns></returns>
        public TEnvEvento GetSendingEvent()
        {
            return new TEnvEvento
            {
                idLote = _eventProcess.BatchId.ToString(CultureInfo.InvariantCulture),
                evento = GetEvento()
            };
        }

        private TEvento GetEvento()
        {
            return new TEvento
            {
                infEvento = GetInfoEvento()
            };
        }

        private TEventoInfEvento GetInfoEvento()
        {
            // Runs before the initializer because GetDetEvento, which is called inside it, takes
            // the first two characters of IbgeCode.
            _companySource.CheckIbgeCodeIsEmpty();

            // Length decides the element. An 11-character document such as 12345678901 is sent as
            // CPF and a 14-character one as CNPJ. The value is then stripped of symbols and capped
            // at 11 or 14 by MaxLength.
            bool isCpf = _cpfCnpjAutor.Length <= 11;

            return new TEventoInfEvento
            {
                tpAmb = _settingCompany.EnviromentId.ParseEnumItem<TAmb>(
                    "tpAmb", Settings.SettingCompany.Definition.TableName,
                    Settings.SettingCompany.FieldsName.EnviromentId),
                cOrgao = TCOrgaoIBGE.Item92,
                nSeqEvento = _eventProcess.NumSeqEvent.ToString(CultureInfo.InvariantCulture),
                tpEvento = TEventoInfEventoTpEvento._999,
                dhEvento = FormatarDeFusoHorario.ObterFormatoW3C(_entidade.DataHoraUsuarioLogado, _entidade.FusoHorarioPersonalizado, _entidade.FusoHorarioId, _entidade.FusoHorarioVerao),
                ItemElementName = isCpf ? ItemChoiceType.CPF : ItemChoiceType.CNPJ,
                Item = isCpf ? _cpfCnpjAutor.NoSimbols().MaxLength(11) : _cpfCnpjAutor.NoSimbols().MaxLength(14),
                chNFe = _process.KeyNfe,
                detEvento = GetDetEvento()
            };
        }

        private detEvento GetDetEvento()
        {
            // tpAutor maps 1 to Item1 and anything else to Item2; since ObterTpAutor returns only
            // 1 or 2, that means 2.
            return new detEvento
            {
                descEvento = default(detEventoDescEvento),
                versao = detEventoVersao._100,
                verAplic = "TaxPlus NFE",
                cOrgaoAutor = _companySource.IbgeCode.Substring(0, 2).ParseEnumItem<TCOrgaoIBGE>(
                    "cOrgao", _companySource.TableName,
                    Companies.CompanySource.FieldsName.IbgeCode),
                tpAutor = _tpAutor == 1 ? detEventoTpAutor.Item1 : detEventoTpAutor.Item2,
                gCredPresOper = ObterGruposCredPres()
            };
        }

        /// <summary>
        /// Builds one group per item in NItem order, and an empty item list gives an empty array.
        /// The IBS and CBS subgroups stay null unless one of their three values is positive. An
        /// all-zero item therefore carries only nItem, vBCCredPres and cCredPres.
        /// </summary>
        private detEventoGCredPresOper[] ObterGruposCredPres()
        {
            return _itens.OrderBy(i => i.NItem).Select(item =>
            {
                var gCredPresOper = new detEventoGCredPresOper
                {
                    nItem = item.NItem.ToString(CultureInfo.InvariantCulture),
                    vBCCredPres = item.VBCCredPres.ParseDecimalToStringF2(),
                    cCredPres = item.CCredPres.MaxLength(2)
                };

                // gIBSCredPres - somente se há valores de IBS
                if (item.PCredPresIBS > 0 || item.VCredPresIBS > 0 || item.VCredPresCondSusIBS > 0)
                {
                    // The percentage keeps between two and four decimals: 12.5 becomes 12.50 and
                    // 3.14159 becomes 3.1416.
                    gCredPresOper.gIBSCredPres = new detEventoGCredPresOperGIBSCredPres
                    {
                        pCredPres = item.PCredPresIBS.ToString("0.00##", CultureInfo.InvariantCulture),
                        vCredPres = ObterValorCredPres(item.VCredPresCondSusIBS, item.VCredPresIBS)
                    };
                }

                // gCBSCredPres - somente se há valores de CBS
                if (item.PCredPresCBS > 0 || item.VCredPresCBS > 0 || item.VCredPresCondSusCBS > 0)
                {
                    gCredPresOper.gCBSCredPres = new detEventoGCredPresOperGCBSCredPres
                    {
                        pCredPres = item.PCredPresCBS.ToString("0.00##", CultureInfo.InvariantCulture),
                        vCredPres = ObterValorCredPres(item.VCredPresCondSusCBS, item.VCredPresCBS)
                    };
                }

                return gCredPresOper;
            }).ToArray();
        }

        /// <summary>
        /// The conditionally suspended value wins whenever it is positive. With 40 suspended and
        /// 100 presumed, 40 is formatted; with 0 suspended, 100 is formatted.
        /// </summary>
        private static string ObterValorCredPres(decimal valorCondSus, decimal valorCredPres)
        {
            // Usar valor da suspensão condicionada se existir
            return valorCondSus > 0 ? valorCondSus.ParseDecimalToStringF2() : valorCredPres.ParseDecimalToStringF2();
        }

        /// <summary>
        /// Compares the emit and dest documents from the XML with the company's own document, which
        /// is the CPF for an individual and TaxId1 otherwise, both stripped of symbols. Dest is
        /// tested first, so a company that appears in both sections gets 2. When neither section
        /// matches, or the XML can't be found or read, the result is still 2.
        /// </summary>
        private short ObterTpAutor()
        {
            var cnpjEmit = ObterDocumentoAutor("emit");
            var cnpjDest = ObterDocumentoAutor("dest");
            var cnpjEmpresa = _companySource.PessoaFisica ? _companySource.TaxIdCpf.NoSimbols() : _companySource.TaxId1.NoSimbols();

            // Verifica primeiro se é destinatário e depois emitente
            if (!string.IsNullOrWhiteSpace(cnpjDest) && cnpjEmpresa == cnpjDest)
            {
                return 2;
            }

            if (!string.IsNullOrWhiteSpace(cnpjEmit) && cnpjEmpresa == cnpjEmit)
            {
                return 1;
            }

            // Se não identificado, padrão é destinatário
            return 2;
        }

        /// <summary>
        /// Returns the document from the section that matches _tpAutor. Because 2 is also the
        /// default when nothing matched, this can return a dest document that differs from the
        /// company's. The company's own document is used only when the chosen section has no
        /// document.
        /// </summary>
        private string ObterCpfCnpjAutor()
        {
            var cnpjEmit = ObterDocumentoAutor("emit");
            var cnpjDest = ObterDocumentoAutor("dest");

            // Se o autor é destinatário (tpAutor = 2), retorna o documento do destinatário
            if (_tpAutor == 2 && !string.IsNullOrWhiteSpace(cnpjDest))
            {
                return cnpjDest;
            }

            // Se o autor é emitente (tpAutor = 1), retorna o documento do emitente
            if (_tpAutor == 1 && !string.IsNullOrWhiteSpace(cnpjEmit))
            {
                return cnpjEmit;
            }

            // Fallback: retorna o documento da empresa
            return _companySource.PessoaFisica ? _companySource.TaxIdCpf.NoSimbols() : _companySource.TaxId1.NoSimbols();
        }

        /// <summary>
        /// Each call resolves the path and loads the XML file again. It takes the first element
        /// named by tag anywhere in the document and prefers CNPJ, reading CPF only when CNPJ is
        /// missing or blank. A missing path, a missing section or any exception gives null, which
        /// the callers treat as "no document".
        /// </summary>
        private string ObterDocumentoAutor(string tag)
        {
            var xmlAutorizado = ObterCaminhoXmlAutorizado();
            if (string.IsNullOrWhiteSpace(xmlAutorizado))
            {
                return null;
            }

            try
            {
                var xDoc = XDocument.Load(xmlAutorizado);
                var secao = xDoc.Descendants(NsNfe + tag).FirstOrDefault();
                if (secao == null)
                {
                    return null;
                }

                var cnpj = secao.Element(NsNfe + "CNPJ")?.Value;
                if (!string.IsNullOrWhiteSpace(cnpj))
                {
                    return cnpj.NoSimbols();
                }

                return secao.Element(NsNfe + "CPF")?.Value?.NoSimbols();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns null when the settings, the SEFAZ XML path or the access key are missing.
        /// Otherwise it builds two candidate files under the authorization date, procNFe{key}.xml
        /// first and NFe{key}.xml second. It returns the first one that exists, or null if neither
        /// does.
        /// </summary>
        private string ObterCaminhoXmlAutorizado()
        {
            if (_settingCompany == null || string.IsNullOrWhiteSpace(_settingCompany.PathToSefazXml) || string.IsNullOrWhiteSpace(_process.KeyNfe))
            {
                return null;
            }

            return new[]
            {
                _settingCompany.ObterCaminhoDoXmlSefaz($"procNFe{_process.KeyNfe}.xml", _process.DataDeAutorizacao, false),
                _settingCompany.ObterCaminhoDoXmlSefaz($"NFe{_process.KeyNfe}.xml", _process.DataDeAutorizacao, false)
            }.FirstOrDefault(File.Exists);
        }
    }
}
