/*
 * Moves document due dates that fall on a Saturday, Sunday or SAP holiday forward to the next
 * working day. VerificarCalendarioDeFeriadoSap is the entry point: it picks a holiday calendar
 * code, preferring the business partner's code from OCRD and falling back to the company's code
 * from OADM. It then adjusts each installment's DueDate, or the document's DocDueDate when there
 * are no installments. Each day is tested by querying the holiday rows of that code whose range
 * covers the day. When a date is moved, a history entry is recorded against the DocReceived given
 * to the constructor.
 */
using Nampula.DI;
using Nampula.DI.B1.Documents;
using Nampula.DI.B1.Holidays;
using System;
using System.Collections.Generic;
using System.Linq;
using TaxOne.DI.Helpers;
using InvoiceOne.DI.Importers.Infra;

namespace InvoiceOne.DI.Importers.CalendarioSap
{
    public class ServicoCalendarioFeriadoSap
    {
        /// <summary>
        /// Database name used both for HolidayDate queries and as the prefix of the raw OCRD and
        /// OADM queries.
        /// </summary>
        private readonly string _CompanyDB;
        private readonly DocReceived _DocReceived;
        /// <summary>
        /// Receives the history entries written when a due date is moved.
        /// </summary>
        private readonly ReceivedHistStore _histStore = new ReceivedHistStore();

        public ServicoCalendarioFeriadoSap(DocReceived docReceived, string companyDB)
        {
            _CompanyDB = companyDB;
            _DocReceived = docReceived;
        }

        bool EhDiaUtil(DateTime data, string hldCode)
        {
            List<DayOfWeek> diasNaoUteis = new List<DayOfWeek>()
                         {
                             DayOfWeek.Sunday,
                             DayOfWeek.Saturday
                         };

            List<HolidayDate> Holiday = ObterPorData(hldCode, data);

            // A day is working only if it is a weekday and no holiday row of the code matches it.
            bool result = !diasNaoUteis.Contains(data.DayOfWeek) && !Holiday.Any();

            return result;
        }

        public List<HolidayDate> ObterPorData(string hlcode, DateTime date)
        {
            HolidayDate query = DBInvOne.CreateObject<HolidayDate>();
            query.DBName = _CompanyDB;

            TableQuery tbQuery = new TableQuery(query, false);
            tbQuery.Where.Add(new QueryParam(query.Collumns[HolidayDate.FieldsName.HldCode], hlcode));
            // Together with the next condition this selects ranges containing the day: StrDate is
            // before midnight of the following day and EndDate is not before the given date. A
            // holiday running from Friday through Monday therefore matches a Sunday query.
            tbQuery.Where.Add(new QueryParam(query.Collumns[HolidayDate.FieldsName.StrDate], eCondition.Lower, date.Date.AddDays(1)));
            tbQuery.Where.Add(new QueryParam(query.Collumns[HolidayDate.FieldsName.EndDate], eCondition.GreaterOrEquals, date));

            return query.FillCollection<HolidayDate>(tbQuery).ToList();
        }

        DateTime ObterProximoVencimentoDiaUtil(DateTime? vencimento, String HldCode)
        {
            if (!vencimento.HasValue)
            {
                // A missing due date yields this fixed far-future date.
                return new DateTime(2099, 12, 31);
            }

            List<DayOfWeek> diasNaoUteis = new List<DayOfWeek>()
            {
                DayOfWeek.Sunday,
                DayOfWeek.Saturday
            };

            var holidayDates = ObterPorData(HldCode, vencimento.Value);

            bool vencimentosCaiuEmDiaUtilESemFeriado = !diasNaoUteis.Contains(vencimento.Value.DayOfWeek) && !holidayDates.Any();

            if (vencimentosCaiuEmDiaUtilESemFeriado)
            {
                return vencimento.Value;
            }

            // The loop starts from the original date and advances one day at a time, running one
            // holiday query per day, until a weekday with no holiday is found. For example, a
            // Saturday with no holidays becomes the following Monday after two steps.
            var novaData = vencimento.Value;
            var diaEhSabadoDomingoOuFeriado = false;

            // Despite its name, the flag turns true once a working day has been found, which ends
            // the loop.
            while (!diaEhSabadoDomingoOuFeriado)
            {
                holidayDates = ObterPorData(HldCode, novaData);
                if (!diasNaoUteis.Contains(novaData.DayOfWeek) && !holidayDates.Any())
                {
                    diaEhSabadoDomingoOuFeriado = true;
                    string historico = $"Data de vencimento alterado pois a data atual cai em um feriado ou dia não útil.\nData anterior: {vencimento.Value:dd/MM/yyyy}, Data Corrigida: {novaData:dd/MM/yyyy}";
                    // History is written only on this path, so dates that were already working
                    // days leave no entry.
                    _histStore.AddHistoricBy(_DocReceived.Id, historico, _DocReceived.StatusEnum);
                }
                else
                {
                    novaData = novaData.AddDays(1);
                }
            }

            return novaData;
        }

        private string ObterFeriadoParceiro(string cardCode)
        {
            if (string.IsNullOrEmpty(cardCode))
            {
                return string.Empty;
            }
            // Single quotes in the card code are doubled so the value stays inside the SQL
            // literal.
            var sqlConsultaFeriadoPartner = $"Select [HldCode] " +
                                            $"FROM [{_CompanyDB}]..[OCRD] " +
                                            $"WHERE [CardCode] = '{cardCode.Replace("'", "''")}'";

            var comandoSqlFeriadoParner = sqlConsultaFeriadoPartner.ConvertSql();

            var resultadoConsultaFeriadoParceiro = Connection.Instance.SqlExecuteScalar<string>(comandoSqlFeriadoParner, null);

            // A partner without a holiday code gives null, mapped to empty so the company code is
            // used instead.
            return resultadoConsultaFeriadoParceiro ?? string.Empty;
        }

        private string OterHldCodeDetalhesDaEmpresa()
        {
            var sqlConsultaFeriadoEmpresa = $"Select [HldCode] " +
                                           $"FROM [{_CompanyDB}]..[OADM] ";
            var comandoSqlFeriadoEmpresa = sqlConsultaFeriadoEmpresa.ConvertSql();
            var resultadoConsultaFeriadoEmpresa = Connection.Instance.SqlExecuteScalar<string>(comandoSqlFeriadoEmpresa, null);
            return resultadoConsultaFeriadoEmpresa ?? string.Empty;
        }

        public void VerificarCalendarioDeFeriadoSap(Document document)
        {
            // Due date when present, otherwise the document date; it is the date adjusted when
            // there are no installments.
            var dataEntradaDocumento = document?.DocDueDate ?? document.DocDate;
            string hldCodeFeriado = ObterCodigoFeriado(document);
            if (string.IsNullOrEmpty(hldCodeFeriado))
            {
                // With no calendar code at all, no date is changed, not even for weekends.
                return;
            }

            if (document?.Installments == null || !document.Installments.Any())
            {
                document.DocDueDate = ObterNovaDataCasoSejaFeriado(dataEntradaDocumento, hldCodeFeriado);
                return;
            }
            document.Installments.ForEach(parcela =>
            {
                parcela.DueDate = ObterNovaDataCasoSejaFeriado(parcela.DueDate, hldCodeFeriado);
            });

            // The document due date follows the last installment's adjusted due date.
            document.DocDueDate = document.Installments.LastOrDefault()?.DueDate ?? dataEntradaDocumento;
        }

        private string ObterCodigoFeriado(Document document)
        {
            var HldCodeOADM = OterHldCodeDetalhesDaEmpresa();
            var HldCodeDocument = ObterFeriadoParceiro(document.CardCode);

            // The partner's calendar takes priority over the company's; both queries run
            // regardless.
            if (!string.IsNullOrEmpty(HldCodeDocument))
            {
                return HldCodeDocument;
            }

            return HldCodeOADM;
        }

        private DateTime ObterNovaDataCasoSejaFeriado(DateTime vencimentoParcela, string hldCodeFeriado)
        {
            // DateTime.MinValue is treated as an unset date and returned unchanged.
            if (vencimentoParcela == DateTime.MinValue || EhDiaUtil(vencimentoParcela, hldCodeFeriado))
            {
                return vencimentoParcela;
            }

            var HldCodeEProximoDiaUtil = ObterProximoVencimentoDiaUtil(vencimentoParcela, hldCodeFeriado);

            return HldCodeEProximoDiaUtil;
        }
    }
}
