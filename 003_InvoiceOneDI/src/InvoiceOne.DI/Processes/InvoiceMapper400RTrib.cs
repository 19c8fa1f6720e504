/*
 * Builds the version 4.00 NF-e send document (TEnviNFe) for a Process and turns it into XML for
 * sending, printing and preview. GetNfe does the main work. It loads the NotaFiscal through
 * NotaFiscalMapper and runs the net-value service on it. It keeps the nota, its options, the
 * company settings and the decimal counts in instance fields, then fills the infNFe groups in an
 * order where later groups read earlier ones. Printing wraps the first NFe in an nfeProc whose
 * protocol comes from ProcessHist, except EPEC-authorized processes, which return their stored
 * return XML. Helpers that read the instance fields must run after GetNfe has set them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using InvoiceOne.DI.Models;
using InvoiceOne.DI.Processes.ValorLiquido;
using InvoiceOne.DI.Settings;
using Nampula.DI;
using Nfe_400_RTrib;
using TaxOne.DI.Entidades;
using TaxOne.Dominio.Arquivos;
using TaxOne.Nfe.Sefaz;
using TaxOne.Tipos;
using TaxOne.Tipos.Log;
using TaxOne.Sefaz;
using Ide = Nfe_400_RTrib.TNFeInfNFeIde;
using Det = Nfe_400_RTrib.TNFeInfNFeDet;
using Prod = Nfe_400_RTrib.TNFeInfNFeDetProd;
using ProdICMS = Nfe_400_RTrib.TNFeInfNFeDetImpostoICMSICMS00;
using ProdICMSSN = Nfe_400_RTrib.TNFeInfNFeDetImpostoICMSICMSSN102;
using ProdICMS70 = Nfe_400_RTrib.TNFeInfNFeDetImpostoICMSICMS70;
using ProdICMS40 = Nfe_400_RTrib.TNFeInfNFeDetImpostoICMSICMS40;
using ProdICMSSN101 = Nfe_400_RTrib.TNFeInfNFeDetImpostoICMSICMSSN101;

namespace InvoiceOne.DI.Processes
{
	public partial class InvoiceMapper400RTrib : IInvoiceMapper
	{
		#region [CONSTANTES]
		/// <summary>
		/// Company settings loaded by GetNfe and read by CalcularTroco and the infAdic text
		/// normalization, so they match only the Process last passed to GetNfe.
		/// </summary>
		private SettingCompany _setting;
		private const int DESTINO_OPERACAO_INTERNA = 1;
		#endregion

		#region [PRIVATE EXPRESSION]
		/// <summary>
		/// Copied from the current NotaFiscal in GetNfe and shared with the group-building helpers
		/// of this class.
		/// </summary>
		private NotaFiscalOpcoes _opcoes;
		private NotaFiscal _notaFiscal;
		private TipoDocumentoFiscalEnum _tipoNf;
		private readonly ILog _log;
		private readonly SettingService _settService = new SettingService();
		private readonly ServicoDoValorLiquidoDoProduto _servicoDoValorLiquido = new ServicoDoValorLiquidoDoProduto();
		#region [PROPRIEDADES]
		/// <summary>
		/// Decimal places for quantities, prices and totals; these defaults hold only until GetNfe
		/// replaces them with the values from the nota's Opcoes.
		/// </summary>
		private int _decimalForQuantity = 4;
		private int _decimalForPrice = 6;
		private int _decimalForTotal = 2;
		#endregion 

		#endregion
		/// <summary>
		/// Only the logger is set up here; settings and nota data are loaded on each call by
		/// GetNfe.
		/// </summary>
		public InvoiceMapper400RTrib(bool comLog = false)
		{
			_log = LogFactory.GetLog<InvoiceMapper400RTrib>();
		}

		/// <summary>
		/// Serializes an nfeProc for preview, using fixed key and protocol values instead of
		/// history data, and rewrites the start tags as ObterXmlParaImpressao does.
		/// </summary>
		public string ObterXmlMockParaPreVisualizacao(Process process)
		{
			SettingCompany setting = _settService.GetSettingByCompanyId(process.CompanyId);
			var xmlNfe = GetNfe(process);

			// Production maps to TAmb.Item1, and every other environment maps to Item2.
			var tpAmb = setting.EnviromentId == (int)ProcessEnviromentEnum.Production ? TAmb.Item1 : TAmb.Item2;
			var xmlAutorizado = ObterNfeProcMockParaPreVisualizacao(process, xmlNfe, tpAmb, "0000000000000000000000000000000000000000000");

			return procSerializer.Serialize(xmlAutorizado)
				.Replace("<nfeProc xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns=\"http://www.portalfiscal.inf.br/nfe\">", $"<nfeProc xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"4.00\">")
				.Replace("<infNFe xmlns=\"http://www.oobj.com.br/nfe\">", $"<infNFe Id=\"0000000000000000000000000000000000000000000\" versao=\"4.00\">")
				.Replace("<infProt xmlns=\"http://www.oobj.com.br/nfe\">", $"<infProt Id=\"ID000000000000000\">");


		}

		/// <summary>
		/// Wraps the first NFe with a protocol holding fixed cStat, nProt and motive values, and
		/// the Process creation time as dhRecbto.
		/// </summary>
		private TNfeProc ObterNfeProcMockParaPreVisualizacao(Process process, TEnviNFe nfe, TAmb tpAmb, string chave)
		{
			String dtHora = process.CreateDate.ToString("yyyy-MM-dd HH:mm:ss");

			var objeto = new TNfeProc
			{
				NFe = nfe.NFe.FirstOrDefault(),
				protNFe = new TProtNFe
				{
					infProt = new TProtNFeInfProt
					{
						tpAmb = tpAmb,
						verAplic = "GO4.0",
						chNFe = chave,
						dhRecbto = dtHora,
						nProt = "000000000000000",
						cStat = "100",
						digVal = new byte[] { },
						xMotivo = "NF-e em processamento"
					}
				}
			};

			return objeto;
		}

		/// <summary>
		/// Returns the XML used for printing; EPEC-authorized processes skip the build and return
		/// the stored event XML.
		/// </summary>
		public string ObterXmlParaImpressao(Process process)
		{
			if (process.StatusIdEnum == ProcessStatusEnum.AuthorizedEpec) {
				return ObterXmlDeEventoDaEpec(process);
			}

			SettingCompany setting = _settService.GetSettingByCompanyId(process.CompanyId);
			var xmlNfe = GetNfe(process);

			var tpAmb = setting.EnviromentId == (int)ProcessEnviromentEnum.Production ? TAmb.Item1 : TAmb.Item2;
			// Uses the stored key, or else the BatchId padded with zeros to 44 characters; for
			// example, BatchId 123 gives 41 zeros followed by "123".
			var chave = !string.IsNullOrEmpty(process.KeyNfe) ? process.KeyNfe : process.BatchId.To<string>().PadLeft(44, '0');
			var xmlAutorizado = ObterNfeProc(process, xmlNfe, tpAmb, chave);

			// Replace works only if the serializer emits these start tags character for character;
			// it adds versao to nfeProc and infNFe, sets the infNFe Id to the key, and replaces
			// the namespace declarations.
			return procSerializer.Serialize(xmlAutorizado)
				.Replace("<nfeProc xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns=\"http://www.portalfiscal.inf.br/nfe\">", $"<nfeProc versao=\"4.00\" xmlns=\"http://www.portalfiscal.inf.br/nfe\">")
				.Replace("<infNFe xmlns=\"http://www.oobj.com.br/nfe\">", $"<infNFe versao=\"4.00\" Id=\"{chave}\">")
				.Replace("<infProt xmlns=\"http://www.oobj.com.br/nfe\">", $"<infProt Id=\"ID000000000000000\">");
		}


        private string ObterXmlDeEventoDaEpec(Process process) {
            // Takes the last matching history in the order GetAll returns it; each candidate is
            // unzipped just to test for emptiness, and the chosen one is unzipped again below.
            var lastHist = DBInvOne.GetAll<ProcessHist>()
                .LastOrDefault(c => c.BatchId == process.BatchId
                    && c.StatusIdEnum == ProcessStatusEnum.AuthorizedEpec
                    && !string.IsNullOrEmpty(c.XmlDeRetorno.UnZipStr()));

            if (lastHist == null)
                throw new Exception("Não encontrado XML de retorno da autorização da EPEC.");

			var xmlCompleto = lastHist.XmlDeRetorno.UnZipStr();

			return xmlCompleto;
		}

        /// <summary>
        /// Builds the nfeProc for printing; protocol number, status and receipt time depend on the
        /// process status and the authorization history.
        /// </summary>
        private static TNfeProc ObterNfeProc(Process process, TEnviNFe nfe, TAmb tpAmb, string chaveNfe) {
            var lastHist = DBInvOne.GetAll<ProcessHist>()
                .LastOrDefault(c => c.BatchId == process.BatchId && c.StatusIdEnum == ProcessStatusEnum.Authorized && !string.IsNullOrEmpty(c.ProtocolNumber));

            // nProt stays empty when no Authorized history with a protocol number exists.
            string nProt = lastHist != null ? lastHist.ProtocolNumber : string.Empty;
			bool getFromProcess = process.StatusIdEnum == ProcessStatusEnum.Authorized || process.StatusIdEnum == ProcessStatusEnum.Canceled;
			// cStat is "100" for Authorized, "135" for Canceled and "000" otherwise; dhRecbto uses
			// DataDeAutorizacao for those two statuses and CreateDate for the rest.
			var xmotivo = process.StatusIdEnum == ProcessStatusEnum.Authorized ? "100" : "000";
			var dtHora = process.CreateDate;

			if (getFromProcess)
				dtHora = process.DataDeAutorizacao;

			if (process.StatusIdEnum == ProcessStatusEnum.Canceled)
				xmotivo = "135";


			var objeto = new TNfeProc
			{
				NFe = nfe.NFe.FirstOrDefault(),
				protNFe = new TProtNFe
				{
					infProt = new TProtNFeInfProt
					{
						tpAmb = tpAmb,
						verAplic = "GO4.0",
						chNFe = chaveNfe,
						dhRecbto = dtHora.ToString("yyyy-MM-dd HH:mm:ss"),
						nProt = nProt,
						cStat = xmotivo,
						digVal = new byte[] { },
						xMotivo = "NF-e em processamento"
					}
				}
			};

			return objeto;
		}

		/// <summary>
		/// Serializes the full TEnviNFe as built, without the start-tag rewriting done for
		/// printing.
		/// </summary>
		public string GetCreatedXml(Process process, bool autorizacao = false)
		{
			var nfe = GetNfe(process, autorizacao);
			return enviXmlSerializer.Serialize(nfe);
		}

        /// <summary>
        /// Computes the series, number and emission date that make up the access key, without
        /// building the whole NF-e.
        /// </summary>
        public ChaveNfe GetChaveNfe(Process process, bool autorizacao = false) {
            var nfm = new NotaFiscalMapper(process);
            var notaFiscal = nfm.ObterChaveDaNotaFiscal(autorizacao);

            var serie = notaFiscal.Serie.MaxLength(3);
            var numero = notaFiscal.NumeroNf.ToString(CultureInfo.InvariantCulture).MaxLength(9);

            var dtEmissao = notaFiscal.Opcoes.IsNfce ? notaFiscal.DataEmissaoNfce : notaFiscal.DataEmissaoNfe;
            var dtEmissaoFormatada = _formatarDeFusoHorario.ObterFormatoW3C(dtEmissao, notaFiscal.FusoHorarioPersonalizado, notaFiscal.FusoHorarioId, notaFiscal.FusoHorarioDeVerao, notaFiscal.DataHoraUsuarilLogado);

			// For NFC-e with NaoEnviarDataNfce, the Sefaz and CloudFiori providers get the
			// server's current date; for other providers the formatted date becomes null, and
			// ParseToDateTimeW3c then receives null together with process.CreateDate.
			if (notaFiscal.Opcoes.IsNfce && notaFiscal.Opcoes.NaoEnviarDataNfce) {
				if (notaFiscal.ProvedorSefazIdEnum == ProvedorSefazEnum.Sefaz || notaFiscal.ProvedorSefazIdEnum == ProvedorSefazEnum.CloudFiori) {
					dtEmissao = DataBaseAdapter.GetServerDate();
					dtEmissaoFormatada = _formatarDeFusoHorario.ObterFormatoW3C(dtEmissao, notaFiscal.FusoHorarioPersonalizado, notaFiscal.FusoHorarioId, notaFiscal.FusoHorarioDeVerao, notaFiscal.DataHoraUsuarilLogado);
                } else
					dtEmissaoFormatada = null;
            }


            var chaveNfe = new ChaveNfe {
                SerieNfe = serie.To<int>(),
                NumeroNfe = numero.To<long>(),
                DataEmissao = dtEmissaoFormatada.ParseToDateTimeW3c(process.CreateDate)
            };

			return chaveNfe;
		}

		#region [METODOS PARA XML]
		/// <summary>
		/// Loads the nota and fills every instance field before any group is built, so every helper
		/// below sees the same nota, settings and decimal counts.
		/// </summary>
		public TEnviNFe GetNfe(Process process, bool autorizacao = false)
		{
			var processMapper = new NotaFiscalMapper(process);
			_notaFiscal = processMapper.GetNotaFiscal(autorizacao);

			// Runs before any group is built, on the same _notaFiscal object the groups read.
			_servicoDoValorLiquido.CalcularEGravar(_notaFiscal, process, autorizacao);

			_setting = _settService.GetSettingByCompanyId(process.CompanyId);
			_opcoes = _notaFiscal.Opcoes;
			_tipoNf = _notaFiscal.TipoNf;

			_decimalForQuantity = _notaFiscal.Opcoes.decimalForQuantity;
			_decimalForPrice = _notaFiscal.Opcoes.decimalForPrice;
			_decimalForTotal = _notaFiscal.Opcoes.decimalForTotal;

			var nfe = new TEnviNFe { versao = "4.00" };

			nfe.idLote = _notaFiscal.BatchId.ToString(CultureInfo.InvariantCulture);
			// IndSinc true maps to TEnviNFeIndSinc.Item0, and false maps to Item1.
			nfe.indSinc = _notaFiscal.IndSinc ? TEnviNFeIndSinc.Item0 : TEnviNFeIndSinc.Item1;

			var infNFe = new TNFeInfNFe();
			infNFe.ide = GetIde(_notaFiscal, process);
			infNFe.emit = GetEmit(_notaFiscal);
			infNFe.dest = GetDest(_notaFiscal);
			infNFe.retirada = GetRetirada(_notaFiscal);
			infNFe.autXML = GetAutXml(_notaFiscal);
			// entrega is set only when LocalEntrega exists; otherwise it stays null.
			if (_notaFiscal.LocalEntrega != null)
				infNFe.entrega = GetEntrega(_notaFiscal);
            // Order matters: det needs ide, total needs det and transp needs ide.idDest;
            // CalcularTroco below reads total.ICMSTot.vNF, so all of these must come first.
            infNFe.det = GetDet(_notaFiscal, infNFe.ide);
            infNFe.total = GetTotal(_notaFiscal, infNFe.det);
			infNFe.transp = GetTransp(_notaFiscal, infNFe.ide.idDest);
			infNFe.exporta = GetExporta(_notaFiscal);
			infNFe.compra = GetCompra(_notaFiscal);

			// True when any item's IBSCBS CST is "800"; a null det, imposto or IBSCBS counts as
			// false.
			var possuiIBSCBSST = infNFe?.det?
				.Where(d => d?.imposto?.IBSCBS?.CST == "800").Any() ?? false;

			infNFe.pag = GetPag(_notaFiscal, possuiIBSCBSST);

			var formasPagamentoComCardIfObrigatorio = new List<string>()
			{
				"03",
				"04",
				"17"
			};

			// Runs before CalcularTroco, so the indPag and card values set here are carried into
			// the payment list copied there.
			foreach (var pag in infNFe.pag.detPag)
			{
				if (_notaFiscal.DeveInformarIndPag)
				{
					pag.indPag = _notaFiscal.IndPag.ParseEnumItem<TNFeInfNFePagDetPagIndPag>("indPag", _notaFiscal.TableName, "TX_indPag");
					pag.indPagSpecified = true;
				}

				// Only the listed payment types get a card, and only when none is present; an
				// existing card is left as it is.
				if (formasPagamentoComCardIfObrigatorio.Contains(pag.tPag) && pag.card == null)
				{
					pag.card = new TNFeInfNFePagDetPagCard
					{
						tpIntegra = TNFeInfNFePagDetPagCardTpIntegra.Item1
					};
				}
			}

			CalcularTroco(infNFe);

			infNFe.infIntermed = GetIntermed(_notaFiscal, infNFe.ide);

			// cobr is built only for NF-e, not NFC-e, and after pag, because GetCobr receives the
			// whole infNFe.
			if (!_notaFiscal.Opcoes.IsNfce)
			{
				infNFe.cobr = GetCobr(_notaFiscal, infNFe);
			}

			// infAdic is created only when one of these four sources has content;
			// InfoAdicionaisObsFisco is not part of this test, so obsFisco is written only
			// alongside one of them.
			if (!string.IsNullOrEmpty(_notaFiscal.InformacoesComplementares) || !string.IsNullOrEmpty(_notaFiscal.InfoAdcionaisFisco) || !_notaFiscal.ObsContribuinte.IsEmpty() || !_notaFiscal.ProcRefContribuinte.IsEmpty())
			{
				var infAdic = new TNFeInfNFeInfAdic();

				if (!string.IsNullOrEmpty(_notaFiscal.InformacoesComplementares))
				{
                    string infCpl = _notaFiscal.InformacoesComplementares;
                    infAdic.infCpl = _setting != null && _setting.RemoveCaracteresEspeciais ? 
						ConvertExtentions.NormalizarTextoNfeAux(infCpl, true) : infCpl;
				}

				var obsContribuinte = _notaFiscal.ObsContribuinte;
				if (!obsContribuinte.IsEmpty())
				{
					List<TNFeInfNFeInfAdicObsCont> lstObsContribuinte = new List<TNFeInfNFeInfAdicObsCont>();
					foreach (var obs in obsContribuinte)
					{
						var campo = obs.Item1; //Campo
						var texto = obs.Item2; //Texto

						var text = _setting != null && _setting.RemoveCaracteresEspeciais ?
						   texto?.NormalizarTextoNFe() : texto;
						lstObsContribuinte.Add(new TNFeInfNFeInfAdicObsCont
						{
							xCampo = campo,
							xTexto = text
						});
					}
					infAdic.obsCont = lstObsContribuinte.ToArray();
				}

                //obsFisco - começo - infAdic - icmsDifAliquota
                var obsFisco = _notaFiscal.InfoAdicionaisObsFisco;
                if (!obsFisco.IsEmpty()) {
                    List<TNFeInfNFeInfAdicObsFisco> lstObsFisco = new List<TNFeInfNFeInfAdicObsFisco>();
                    foreach (var obs in obsFisco) {
                        var campo = obs.Item1;
                        var texto = obs.Item2;

                        var text = _setting != null && _setting.RemoveCaracteresEspeciais ?
                            texto?.NormalizarTextoNFe() : texto;

                        lstObsFisco.Add(new TNFeInfNFeInfAdicObsFisco
                        {
                            xCampo = campo,
                            xTexto = text
                        });
                    }
                    infAdic.obsFisco = lstObsFisco.ToArray();
                }
                //obsFisco - fim - infAdic - icmsDifAliquota

                //começo - infAdic - procRef
                var procRef = _notaFiscal.ProcRefContribuinte;
                if (!procRef.IsEmpty())
                {
                    List<TNFeInfNFeInfAdicProcRef> lstProcRef = new List<TNFeInfNFeInfAdicProcRef>();
                    foreach (var proc in procRef)
                    {
                        lstProcRef.Add(new TNFeInfNFeInfAdicProcRef {
                            nProc = string.IsNullOrEmpty(proc.NProc) ? null : proc.NProc.MaxLength(60),
                            indProc = string.IsNullOrEmpty(proc.IndProc) || proc.IndProc == "-1" ? null : proc.IndProc,
                            tpAto = string.IsNullOrEmpty(proc.TpAto) || proc.TpAto == "-1" ? null : proc.TpAto
							//Gerar TAG somente se a tag "nProc" e "indProc" forem preenchidas
							//Validação OneOrMore no XSD (deve aceitar no mínimo 1 dos item preenchidos)
						});
                    }
                    // Keeps an entry only if nProc or indProc is filled; an entry with just tpAto,
                    // or with "-1" values, is dropped.
                    infAdic.procRef = lstProcRef
						.Where(C => !string.IsNullOrEmpty(C.nProc) || !string.IsNullOrEmpty(C.indProc))
						.ToArray();
                }
				//fim - infAdic - procRef

				if (!string.IsNullOrEmpty(_notaFiscal.InfoAdcionaisFisco))
                {
                    string infAdFisco = _notaFiscal.InfoAdcionaisFisco;
                    infAdic.infAdFisco = _setting != null && _setting.RemoveCaracteresEspeciais ?
                        ConvertExtentions.NormalizarTextoNFe(infAdFisco) : infAdFisco;
                }

				// The verbatim string is a backslash followed by n, two characters, not a line
				// break; it fills infCpl whenever that text is blank.
				if (string.IsNullOrWhiteSpace(infAdic.infCpl))
					infAdic.infCpl = @"\n";

				infNFe.infAdic = infAdic;
			}

			infNFe.infRespTec = GetRespTec(_notaFiscal);

			infNFe.agropecuario = GetInfoAgro(_notaFiscal);

			// vNF is zeroed after CalcularTroco has run, so any vTroco is still based on the
			// earlier vNF.
			if (possuiIBSCBSST)
				infNFe.total.ICMSTot.vNF = decimal.Zero.ParseToString(2);

			// The send batch always holds exactly one TNFe.
			nfe.NFe = new List<TNFe>
			{
				new TNFe
				{
					infNFe = infNFe
				}
			}.ToArray();

			return nfe;
		}

		/// <summary>
		/// Returns the pesticide data when EnviarInfoDefencivo holds, otherwise the transit guide
		/// data when EnviarInfoGuiaTransito holds, otherwise null.
		/// </summary>
		private TNFeInfNFeAgropecuario GetInfoAgro(NotaFiscal notaFiscal)
		{
			// Campos obrigatórios para verificação
			if (notaFiscal.NotaFiscalAgropecuario.EnviarInfoDefencivo())
			{
				var numerosReceituario = notaFiscal.NotaFiscalAgropecuario.NumeroReceituario.Split(',').ToList();
				var cpfsRespTec = notaFiscal.NotaFiscalAgropecuario.CpfRespTec.Split(',').ToList();
				// Pairs the comma-separated numbers and CPFs by position; Zip stops at the shorter
				// list, so "A,B" with "111" yields one item.
				var items = numerosReceituario.Zip(cpfsRespTec, (numero, cpf) => new TNFeInfNFeAgropecuarioDefensivo
				{
					nReceituario = numero.MaxLength(30),
					CPFRespTec = cpf.MaxLength(11).SomenteNumeros()
				}).ToArray();

				return new TNFeInfNFeAgropecuario { Items = items };
			}

			// Campos obrigatórios para verificação
			if (notaFiscal.NotaFiscalAgropecuario.EnviarInfoGuiaTransito())
			{
				// UFGuiaSpecified is false for an empty UfGuia, and an empty SerieGuia becomes
				// null, so neither value is written.
				var item = new TNFeInfNFeAgropecuarioGuiaTransito
				{
					tpGuia = notaFiscal.NotaFiscalAgropecuario.TipoGuia,
					UFGuia = notaFiscal.NotaFiscalAgropecuario.UfGuia,
					UFGuiaSpecified = !string.IsNullOrEmpty(notaFiscal.NotaFiscalAgropecuario.UfGuia),
					// Ajuste para validação do XSD, pois se não informado não pode enviar a tag no XML.
					// Em alguns cenários a view retorna string vazia ao invés de null, por isso a validação do campo.
					serieGuia = string.IsNullOrEmpty(notaFiscal.NotaFiscalAgropecuario.SerieGuia) ?
						null : notaFiscal.NotaFiscalAgropecuario.SerieGuia,
					nGuia = notaFiscal.NotaFiscalAgropecuario.NumeroGuia
				};

				return new TNFeInfNFeAgropecuario { Items = new object[] { item } };
			}

			return null;
		}

		/// <summary>
		/// Copies the payments into a new pag and adds vTroco when the payments exceed vNF and the
		/// setting InformarTagValorTroco is on.
		/// </summary>
		private void CalcularTroco(TNFeInfNFe nfe)
		{
			if (nfe.pag == null)
				return;

			var pag = new TNFeInfNFePag();

			List<TNFeInfNFePagDetPag> detPagNaoZerada = new List<TNFeInfNFePagDetPag>();

			if (nfe.pag?.detPag != null && nfe.pag?.detPag.Count() > 0)
				detPagNaoZerada.AddRange(nfe.pag.detPag);

			if (!detPagNaoZerada.Any())
				return;

			pag.detPag = detPagNaoZerada;

			// Example: payments of 60.00 and 50.00 against a vNF of 100.00 sum to 110 and give
			// vTroco "10.00".
			var soma = pag.detPag.Sum(c => c.vPag.ParseDecimalXml());

			if (!_setting.InformarTagValorTroco)
			{
				nfe.pag = pag;
				return;
			}

			// If total or ICMSTot is null, totalNfe is null, the comparison below is false and no
			// vTroco is set.
			var totalNfe = nfe?.total?.ICMSTot?.vNF.ParseDecimalXml();

			if (soma > totalNfe)
			{
				pag.vTroco = (soma - totalNfe.Value).ParseToString(2);
			}

			nfe.pag = pag;
		}

		/// <summary>
		/// Returns null unless EnviarRespTecnico is set; idCSRT and hashCSRT are added only when
		/// PreencherCsrtRespTecnico is also set.
		/// </summary>
		private TInfRespTec GetRespTec(NotaFiscal notaFiscal)
		{
			if (!notaFiscal.Opcoes.EnviarRespTecnico) return null;

			var respTec = new TInfRespTec
			{
				CNPJ = "00000000000000",
				xContato = "Responsavel Tecnico Exemplo",
				email = "atendimento@empresa.example",
				fone = "0000000000"
			};

			if (!notaFiscal.Opcoes.PreencherCsrtRespTecnico) return respTec;

			respTec.idCSRT = "1";
			respTec.hashCSRT = ObterHashCsrt(notaFiscal);

			return respTec;
		}

		private byte[] ObterHashCsrt(NotaFiscal notaFiscal)
		{
			// SHA-1 of the access key, or of an empty string when ChaveNfe is null; the Base64
			// round trip returns the same bytes.
			var sha = HashServiceComparer.GetHashSha1(notaFiscal.ChaveNfe ?? "");
			var shaBase64String = Convert.ToBase64String(sha);

			return Convert.FromBase64String(shaBase64String);
		}

		/// <summary>
		/// Returns null when GerarTagCobranca rejects the nota; otherwise it builds the invoice
		/// summary and one duplicate per installment.
		/// </summary>
		private TNFeInfNFeCobr GetCobr(NotaFiscal notaFiscal, TNFeInfNFe nfe)
		{
			if (!GerarTagCobranca(notaFiscal, nfe))
				return null;

			// Example: one installment due on the emission date is skipped only when
			// ConsiderarNotaTecnica2025v001 is set; two installments, or a later due date, always
			// produce cobr.
			if (notaFiscal.Parcelas.Count == 1 && notaFiscal.Parcelas.Max(c => c.DataVencimento.Date) == notaFiscal.DataEmissaoNfe.Date)
			{
				if (notaFiscal.Opcoes.ConsiderarNotaTecnica2025v001) return null;
			}

			var cobr = new TNFeInfNFeCobr();
			cobr.fat = new TNFeInfNFeCobrFat();
			cobr.fat.nFat = notaFiscal.NumeroNf.ToString(CultureInfo.InvariantCulture);
			cobr.fat.vOrig = notaFiscal.DocTotal.ParseToString(2);
			// vOrig comes from DocTotal, while vDesc and vLiq are sums over the installments, so
			// they agree only if the installment data matches the document total.
			cobr.fat.vDesc = notaFiscal.Parcelas.Sum(pC => pC.ValorDesconto).ParseToString(2);
			cobr.fat.vLiq = notaFiscal.Parcelas.Sum(pC => pC.ValorParcela).ParseToString(2);

			var lstDup = new List<TNFeInfNFeCobrDup>();

			// Duplicates are written in installment-number order, whatever order Parcelas holds
			// them in.
			foreach (var parcela in notaFiscal.Parcelas.OrderBy(pC => pC.NumParcela))
			{
				var dup = new TNFeInfNFeCobrDup();

				dup.nDup = parcela.NumeroDuplicata;
				dup.dVenc = parcela.DataVencimento.ToString("yyyy-MM-dd");
				dup.vDup = parcela.ValorDuplicata.ParseToString(2);

				lstDup.Add(dup);
			}

			cobr.dup = lstDup.ToArray();

			return cobr;
		}
		#endregion [METODOS PARA XML]
	}
}
