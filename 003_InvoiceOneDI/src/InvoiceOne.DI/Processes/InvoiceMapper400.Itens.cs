/*
 * Builds the per-item sections of an NF-e from a NotaFiscal. GetDet walks the lines in LineId
 * order and, for each line, puts together the product, taxes, IPI-return group, observations,
 * approximate item value and referenced document. Tax assembly goes through GetDetImposto:
 * PreencherImpostos fills an untyped Items list with ICMS, ISSQN, IPI or II objects, and the IS
 * and IBS/CBS groups are then added. ObterImpostoCbs chooses a loader from the CST group and adds
 * the presumed-credit group last. GetIssQnTot separately totals ISS-related values across all
 * lines, and zero amounts are stored as null rather than as a "0.00" string.
 */
using System.Data;
using System.Linq;
using System.Xml.Serialization;
using System.Web.Services.Description;

using System.Collections.Generic;
using System.Globalization;
using InvoiceOne.DI.Models;

using TaxOne.Tipos;
using NfeOobj400;

using InvoiceOne.DI.Helpers;
using InvoiceOne.DI.Settings;
using TaxOne.Comum;
using TaxOne.Dominio;

namespace InvoiceOne.DI.Processes
{
	public partial class InvoiceMapper400 : IInvoiceMapper
	{
		/// <summary>
		/// Builds the invoice-level ISSQN totals group by summing per-line values. Some sums cover
		/// only service items (vServ, vPIS, vCOFINS), while others cover every line (ISS base, ISS
		/// value, deductions, discounts). Each zero sum becomes null. For example, two service
		/// lines with ValorProduto 100 and 50 give vServ "150.00".
		/// </summary>
		private TNFeInfNFeTotalISSQNtot GetIssQnTot(NotaFiscal notaFiscal)
		{
			// The group only applies to conjugated NF-e or NFC-e, so every other kind of invoice
			// gets null here.
			if (!notaFiscal.Opcoes.IsNfeConjugada && !notaFiscal.Opcoes.IsNfce)
				return null;

			var isqn = new TNFeInfNFeTotalISSQNtot();

			var vServ = notaFiscal.Linhas.Where(v => v.IsServiceItem()).Sum(v => v.ValorProduto);
			isqn.vServ = vServ == 0 ? null : vServ.ParseToString(2);

			var vBC = notaFiscal.Linhas.Sum(v => v.Iss.BaseCalculo);
			isqn.vBC = vBC == 0 ? null : vBC.ParseToString(2);

			var vISS = notaFiscal.Linhas.Sum(v => v.Iss.ValorImposto);
			isqn.vISS = vISS == 0 ? null : vISS.ParseToString(2);

			var vPIS = notaFiscal.Linhas.Where(v => v.IsServiceItem()).Sum(v => v.Pis.ValorImposto);
			isqn.vPIS = vPIS == 0 ? null : vPIS.ParseToString(2);

			var vCOFINS = notaFiscal.Linhas.Where(v => v.IsServiceItem()).Sum(v => v.Cofins.ValorImposto);
			isqn.vCOFINS = vCOFINS == 0 ? null : vCOFINS.ParseToString(2);

			// The competence date is the latest service date across all lines. It is always set,
			// even when every other field is null.
			var dCompet = notaFiscal.Linhas.Max(v => v.Iss.DataPrestacaoServico);
			isqn.dCompet = dCompet.ToString("yyyy-MM-dd");

			var vDeducao = notaFiscal.Linhas.Sum(v => v.Iss.ValorDeducao);
			isqn.vDeducao = vDeducao == 0 ? null : vDeducao.ParseToString(2);

			var vOutro = notaFiscal.Linhas.Sum(v => v.Iss.ValorOutrasRetencoes);
			isqn.vOutro = vOutro == 0 ? null : vOutro.ParseToString(2);

			var vDescIncond = notaFiscal.Linhas.Sum(v => v.Iss.ValorDescontoIncondicionado);
			isqn.vDescIncond = vDescIncond == 0 ? null : vDescIncond.ParseToString(2);

			var vDescCond = notaFiscal.Linhas.Sum(v => v.Iss.ValorDescontoCondicionado);
			isqn.vDescCond = vDescCond == 0 ? null : vDescCond.ParseToString(2);

			// Retained ISS sums ValorImposto only for lines flagged as retained, so vISSRet is
			// never larger than vISS.
			var vISSRet = notaFiscal.Linhas.Where(v => v.Iss.IsImpostoRetido).Sum(v => v.Iss.ValorImposto);
			isqn.vISSRet = vISSRet == 0 ? null : vISSRet.ParseToString(2);

			// A zero regime code means the issuer has none configured. The assignment inside the
			// if both stores the flag and branches on it.
			var hasRegimeTributario = (int)notaFiscal.Emitente.FiscalIds.CodigoRegimeTributarioIss != 0;
			if (isqn.cRegTribSpecified = hasRegimeTributario)
			{
				isqn.cRegTrib = notaFiscal.Emitente.FiscalIds.CodigoRegimeTributarioIss.To<int>().ParseEnumItem<TNFeInfNFeTotalISSQNtotCRegTrib>(
					"ISSQNtot.cRegTrib", notaFiscal.TableName, SettingCompany.FieldsName.TaxRegimeIssId);
				isqn.cRegTribSpecified = true;
			}

			// When service value, PIS, COFINS and ISS all total zero, the whole group is dropped,
			// even if deductions or the regime were filled above.
			if (vServ == 0 && vPIS == 0 && vCOFINS == 0 && vISS == 0)
			{
				isqn = null;
			}

			return isqn;
		}
		/// <summary>
		/// Computes the approximate item value as product plus ICMS-ST, withheld monophasic ICMS,
		/// poverty-fund ST, freight, insurance, other expenses, II, IPI, returned IPI and
		/// PIS/COFINS-ST, minus discount. It runs only when the tax-reform option is on. Each
		/// amount is first rounded to two decimals through a string round trip, so the total adds
		/// up already-rounded values. Example: 100 product + 10 IPI + 5 freight − 2 discount gives
		/// "113.00".
		/// </summary>
		private string GetValoDoItem(NotaFiscalLinha linha, NotaFiscal notaFiscal)
		{
			if (!notaFiscal.Opcoes.ConsiderarNtRefTributaria)
				return null;

			var desconto = linha?.ValorDesconto.ParseToString(2)?.ParseDecimalXml() ?? 0;
			var valorProduto = linha?.ValorProduto.ParseToString(2)?.ParseDecimalXml() ?? 0;
			var icmsSt = linha?.IcmsSt?.ValorImposto.ParseToString(2)?.ParseDecimalXml() ?? 0;
			var icmsMonofasico = linha?.IcmsMonofasicoReten?.ValorImposto.ParseToString(2)?.ParseDecimalXml() ?? 0;
			var icmsCombatePobreza = linha?.ICMSFCombatePobrezaSt?.ValorImposto.ParseToString(2)?.ParseDecimalXml() ?? 0;
			var frete = linha?.ValorFrete.ParseToString(2)?.ParseDecimalXml();
			var seguro = linha?.ValorSeguro.ParseToString(2)?.ParseDecimalXml();
			var dispesas = linha?.ValorOutros.ParseToString(2)?.ParseDecimalXml();
			var ii = linha?.Ii?.ValorImposto.ParseToString(2)?.ParseDecimalXml() ?? 0;
			var ipi = linha?.Ipi?.ValorImposto.ParseToString(2)?.ParseDecimalXml() ?? 0;
			var devolucaoIpi = linha?.ValIpiDevol.ParseToString(2)?.ParseDecimalXml();

			var somaPis = decimal.Zero;
			// PIS-ST and COFINS-ST are added only when their IndSomaSt flag is "1"; otherwise they
			// count as zero.
			var pisStIndSolmaSt = linha.PisSt?.IndSomaSt;
			if (pisStIndSolmaSt == "1")
				somaPis = linha?.PisSt?.ValorImposto.ParseToString(2)?.ParseDecimalXml() ?? 0;

			var somaConfis = decimal.Zero;
			var cofinsIndSomaSt = linha.CofinsSt?.IndSomaSt;
			if (cofinsIndSomaSt == "1")
				somaConfis = linha?.CofinsSt?.ValorImposto.ParseToString(2)?.ParseDecimalXml() ?? 0;

			var valoDoItem = (valorProduto + icmsSt + icmsMonofasico + icmsCombatePobreza) + frete + seguro + dispesas + ii + ipi + devolucaoIpi + somaPis + somaConfis - desconto;

			return valoDoItem?.ParseToString(2);
		}
		private TNFeInfNFeDet[] GetDet(NotaFiscal notaFiscal, TNFeInfNFeIde ide)
		{
			var detList = new List<TNFeInfNFeDet>();

			// Lines are ordered by LineId so that the det elements and their nItem numbers come
			// out in ascending line order, whatever the order of the source collection.
			foreach (var linha in from c in notaFiscal.Linhas
								  orderby c.LineId ascending
								  select c)
			{
				var det = new TNFeInfNFeDet();

				det.nItem = linha.LineId.ToString(CultureInfo.InvariantCulture);
				det.prod = GetDetProd(linha, notaFiscal.Opcoes);
				det.imposto = GetDetImposto(linha, notaFiscal.Opcoes, notaFiscal.CodigoIbge, notaFiscal);
				det.impostoDevol = GetDetImpostoDevol(linha, ide);

				if (!string.IsNullOrEmpty(linha.InformacoesAdicionaisProduto))
					det.infAdProd = linha.InformacoesAdicionaisProduto.CommentsAndMaxLength(500, notaFiscal.Opcoes.NaoRealizarEscapeObsItem).ObterTextoSemQuebraDeLinha();

				if (string.IsNullOrEmpty(det.infAdProd))
					det.infAdProd = null;

				// An IBS/CBS CST of "800" marks the item as not counting toward the invoice total
				// (indTot 0). This must run after GetDetImposto has filled imposto.
				if (det?.imposto?.IBSCBS?.CST == "800")
					det.prod.indTot = TNFeInfNFeDetProdIndTot.Item0;

				det.obsItem = ObterObsItem(linha);

				det.vItem = GetValoDoItem(linha, notaFiscal); //Valor aproximado do item, para conferência da soma com o valor total da nota.

				det.DFeReferenciado = GetNRef(linha);

				detList.Add(det);
			}

			return detList.ToArray();
		}
		/// <summary>
		/// Returns a referenced-document group only when the line carries an access key. An empty
		/// referenced item number becomes null.
		/// </summary>
		private TNFeInfNFeDetDFeReferenciado GetNRef(NotaFiscalLinha linha)
		{
			if (string.IsNullOrEmpty(linha.ChaveAcessoReferencia)) return null;

			return new TNFeInfNFeDetDFeReferenciado
			{
				chaveAcesso = linha.ChaveAcessoReferencia,
				nItem = string.IsNullOrEmpty(linha.nItemReferencia) ? null : linha.nItemReferencia
			};
		}
		/// <summary>
		/// Returns null unless at least one of XCampo and XTexto is filled. Each filled field is
		/// cut to 20 or 60 characters and trimmed, and an empty one is left null.
		/// </summary>
		private TNFeInfNFeDetObsItem ObterObsItem(NotaFiscalLinha linha)
		{
			if (linha?.Observacoes == null) return null;
			if (string.IsNullOrEmpty(linha?.Observacoes?.XCampo))
				if (string.IsNullOrEmpty(linha?.Observacoes?.XTexto))
					return null;

			return new TNFeInfNFeDetObsItem
			{
				obsCont = new TNFeInfNFeDetObsItemObsCont()
				{
					xCampo = string.IsNullOrEmpty(linha.Observacoes.XCampo) ? null : linha.Observacoes.XCampo.MaxLength(20).SafeTrim(),
					xTexto = string.IsNullOrEmpty(linha.Observacoes.XTexto) ? null : linha.Observacoes.XTexto.MaxLength(60).SafeTrim()
				}
			};
		}
		private TNFeInfNFeDetImpostoDevol GetDetImpostoDevol(NotaFiscalLinha linha, TNFeInfNFeIde ide)
		{
			// The IPI-return group is emitted only for return invoices (finNFe 4) on lines that
			// ask for it.
			if (!linha.DeveInformarDevolucaoIPI || ide.finNFe != TFinNFe.Item4) return null;
			return new TNFeInfNFeDetImpostoDevol
			{
				pDevol = linha.PercIpiDevol.ParseToString(2),
				IPI = new TNFeInfNFeDetImpostoDevolIPI
				{
					vIPIDevol = linha.ValIpiDevol.ParseToString(2)
				}
			};
		}
		private TNFeInfNFeDetImposto GetDetImposto(NotaFiscalLinha linha, NotaFiscalOpcoes opcoes, string codigoIbge, NotaFiscal notaFiscal)
		{
			var retornoImposto = new TNFeInfNFeDetImposto();
			var list = new List<object>();

			// The special-regime adjustment runs before PreencherImpostos, so any change it makes
			// to the line is seen by every tax builder that follows.
			if (linha.IsNFeRegimeEspecialTributacao)
				AjustarValoresRegimeEspecialMG(linha);

			PreencherImpostos(linha,
							  opcoes,
							  codigoIbge,
							  notaFiscal,
							  retornoImposto,
							  list);

			retornoImposto.IS = GetDetImpostoIs(linha);

			retornoImposto.IBSCBS = ObterImpostoCbs(linha, notaFiscal);

			// The ICMS, ISSQN, IPI and II objects are collected in one list because Items holds
			// them as untyped objects; their order follows the order in which PreencherImpostos
			// adds them.
			retornoImposto.Items = list.ToArray();

			return retornoImposto;
		}

		private void PreencherImpostos(
		   NotaFiscalLinha linha,
		   NotaFiscalOpcoes opcoes,
		   string codigoIbge,
		   NotaFiscal notaFiscal,
		   TNFeInfNFeDetImposto imposto,
		   List<object> list)
		{
			// Decides which tax groups a line gets. Debit/credit notes may strip traditional
			// taxes, but IPI and PIS/COFINS can still be allowed back individually by the note's
			// own rules.
			var removerImpostosTradicionais = DeveRemoverImpostosTradicionais(notaFiscal, opcoes);
			var permitirIpi = !removerImpostosTradicionais || notaFiscal.PermiteIpiNaNotaDebitoCredito();
			var permitirPisCofins = !removerImpostosTradicionais || notaFiscal.PermitePisCofinsNaNotaDebitoCredito();

			// ICMS forecast for advance payment takes priority over regular ICMS. Regular ICMS is
			// added only when traditional taxes are kept.
			if (notaFiscal.InformaIcmsPrevistoNoPagamentoAntecipado())
			{
				var icmsPrevisto = GetDetImpostoIcmsPrevisto(linha, opcoes);
				if (icmsPrevisto != null)
					list.Add(icmsPrevisto);
			}
			else if (!removerImpostosTradicionais)
			{
				var icmsNormal = GetDetImpostoIcms(linha, opcoes);
				if (icmsNormal != null)
					list.Add(icmsNormal);
			}

			// Service items on conjugated NF-e or NFC-e get ISSQN instead of IPI/II. Goods on
			// NFC-e get neither, and on other invoices they get IPI (if allowed) and II.
			if ((opcoes.IsNfeConjugada || opcoes.IsNfce) && linha.IsServiceItem())
			{
				if (!removerImpostosTradicionais)
				{
					var issqn = GetDetImpostoIssQn(linha, codigoIbge);
					if (issqn != null)
						list.Add(issqn);
				}
			}
			else if (!opcoes.IsNfce)
			{
				if (permitirIpi)
				{
					var ipi = GetDetImpostoIpi(linha);
					if (ipi != null)
						list.Add(ipi);
				}

				if (!removerImpostosTradicionais)
				{
					var ii = GetDetImpostoIi(linha);
					if (ii != null)
						list.Add(ii);
				}
			}

			if (permitirPisCofins)
			{
				imposto.PIS = GetDetImpostoPis(linha);
				imposto.PISST = GetDetImpostoPisSt(linha);
				imposto.COFINS = GetDetImpostoCofins(linha);
				imposto.COFINSST = GetDetImpostoCofinsSt(linha);
			}

			// When traditional taxes are removed, vTotTrib and the interstate ICMS group are
			// skipped. ICMSUFDest is built last because it receives the partly filled imposto.
			if (removerImpostosTradicionais)
				return;

			imposto.vTotTrib = linha.ValorTotalImpostosTributados == 0 ? null : linha.ValorTotalImpostosTributados.ParseToString(2);

			if (linha.InformarIcmsOperacaoInterestadual)
				imposto.ICMSUFDest = GetDetImpostoIcmsUfDest(linha, imposto);
		}

		private static bool DeveRemoverImpostosTradicionais(NotaFiscal notaFiscal, NotaFiscalOpcoes opcoes)
		{
			// True only when the note is a debit or credit note, the option to skip taxes on such
			// notes is on, and the note does not itself allow traditional taxes.
			return notaFiscal.EhDebitoOuCredito
				&& opcoes.NaoGerarImpostosNotasDebitoCredito
				&& !notaFiscal.PermiteImpostosTradicionaisNaNotaDebitoCredito();
		}

		/// <summary>
		/// Builds the IBS/CBS group, or returns null when the line has no such tax. The CST is the
		/// first three characters of cClassTrib, and its integer value is looked up in GrupoCst to
		/// pick a loader. A CST with no group entry gets only the donation flag and the presumed
		/// credit.
		/// </summary>
		public TTribNFe ObterImpostoCbs(NotaFiscalLinha linha, NotaFiscal notaFiscal)
		{
			if (!linha.CBS.TemImposto) return null;

			var imposto = new TTribNFe
			{
				CST = linha.CBS.CclassTrib.MaxLength(3),
				cClassTrib = linha.CBS.CclassTrib,
			};

			CarregarIndicadorDeDoacao(linha, imposto);

			if (Models.Consts.GrupoCst.TryGetValue(imposto.CST.To<int>(), out var grupoCst))
			{
				switch (grupoCst)
				{
					case "410":
						CarregarEstornoDeCredito(linha, imposto);

						break;
					case "000":
					case "200":
					case "510":
					case "515":
					case "550":
					case "830":
						CarregarTcibs(linha, imposto, grupoCst, notaFiscal);

						break;
					case "620":
						CarregarTcibsMonofasico(linha, imposto, notaFiscal);

						break;
					case "800":
						CarregarTcibsTransferencia(linha, imposto, grupoCst);

						break;
					case "810":
						CarregarAjustZfm(linha, imposto, grupoCst);

						break;
					case "811":
						CarregarAjusteCompet(linha, imposto, grupoCst, notaFiscal);

						break;
				}
			}

			CarregarCreditoPresumidoOperacao(linha, imposto, notaFiscal);

			return imposto;
		}

		private static void CarregarIndicadorDeDoacao(NotaFiscalLinha linha, TTribNFe imposto)
		{
			// The donation indicator is set only when IndDoacao trims to "1". indDoacaoSpecified
			// has to be set as well, or the enum value is not serialized.
			if (linha?.Observacoes?.IndDoacao?.SafeTrim() != "1") return;

			imposto.indDoacao = TIndDoacao.Item1;
			imposto.indDoacaoSpecified = true;
		}

		private static void CarregarCreditoPresumidoOperacao(NotaFiscalLinha linha, TTribNFe imposto, NotaFiscal notaFiscal)
		{
			// Skipped for NFC-e and when Item1 has already been filled by an earlier step, so an
			// existing value is never overwritten.
			if (notaFiscal.Opcoes.IsNfce || imposto.Item1 != null) return;

			var codigoCredPresOper = InvoiceMapper400RTrib.ObterCodigoCreditoPresumidoOperacao(linha);
			if (string.IsNullOrEmpty(codigoCredPresOper)) return;

			var gIBSCredPres = ObterGrupoCreditoPresumido(InvoiceMapper400RTrib.ObterPercentualCreditoPresumidoIbs(linha), InvoiceMapper400RTrib.ObterValorCreditoPresumidoOperacaoIbs(linha));
			var gCBSCredPres = ObterGrupoCreditoPresumido(InvoiceMapper400RTrib.ObterPercentualCreditoPresumidoCbs(linha), InvoiceMapper400RTrib.ObterValorCreditoPresumidoOperacaoCbs(linha));

			// The group is created only if at least one of the IBS or CBS presumed-credit
			// subgroups exists; the base is formatted to two decimals.
			if (gIBSCredPres == null && gCBSCredPres == null) return;

			imposto.Item1 = new TCredPresOper
			{
				vBCCredPres = InvoiceMapper400RTrib.ObterBaseCreditoPresumidoOperacao(linha).ParseToString(2),
				cCredPres = codigoCredPresOper,
				gIBSCredPres = gIBSCredPres,
				gCBSCredPres = gCBSCredPres,
			};
		}
	}
}
