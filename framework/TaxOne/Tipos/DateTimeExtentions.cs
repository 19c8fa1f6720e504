using System;
using System.Globalization;

namespace TaxOne.Tipos
{
    public static class DateTimeExtentions
    {
        // O mesmo mês com o dia informado (o último dia do mês quando ele tem menos dias).
        public static DateTime AlterarDia(this DateTime data, int dia)
        {
            var ultimoDia = DateTime.DaysInMonth(data.Year, data.Month);
            return new DateTime(data.Year, data.Month, Math.Max(1, Math.Min(dia, ultimoDia)), data.Hour, data.Minute, data.Second);
        }

        public static DateTime FirstHour(this DateTime data)
        {
            return data.Date;
        }

        public static DateTime LastHour(this DateTime data)
        {
            return data.Date.AddDays(1).AddSeconds(-1);
        }

        public static string ParseToFormatdd_MM_YYYY(this DateTime data)
        {
            return data.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
        }

        public static string ParseToW3DateFomart(this DateTime data)
        {
            return data.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
        }

        // Uma data de um XML fiscal (2024-05-02 ou 2024-05-02T10:15:00-03:00, mantida como escrita); o default quando vazia ou não é data.
        public static DateTime ParseToDateTimeXml(this string value, DateTime valorPadrao)
        {
            if (string.IsNullOrWhiteSpace(value))
                return valorPadrao;
            DateTimeOffset data;
            if (DateTimeOffset.TryParse(value.Trim(), CultureInfo.InvariantCulture, DateTimeStyles.None, out data))
                return data.DateTime;
            return valorPadrao;
        }

        // O dia é hoje ou antes (um início de vigência já alcançado).
        public static bool IsSmallDateTimeNow(this DateTime data)
        {
            return data.Date <= DateTime.Today;
        }

        // O dia é hoje ou depois (um fim de vigência ainda não passado).
        public static bool IsGreaterTimeNow(this DateTime data)
        {
            return data.Date >= DateTime.Today;
        }

        // Data e hora no formato UTC dos leiautes fiscais (2024-05-02T10:15:00-03:00).
        public static string ParseToUtcDateFomart(this DateTime data)
        {
            return data.ToString("yyyy-MM-ddTHH:mm:sszzz", CultureInfo.InvariantCulture);
        }
    }
}
