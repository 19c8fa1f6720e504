using System;
using System.Globalization;

namespace TaxOne.Tipos
{
    public static class DateTimeExtentions
    {
        // The same month with the given day (the last day of the month when it has fewer days).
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

        // A date of a fiscal XML (2024-05-02 or 2024-05-02T10:15:00-03:00, kept as written); the default when empty or not a date.
        public static DateTime ParseToDateTimeXml(this string value, DateTime valorPadrao)
        {
            if (string.IsNullOrWhiteSpace(value))
                return valorPadrao;
            DateTimeOffset data;
            if (DateTimeOffset.TryParse(value.Trim(), CultureInfo.InvariantCulture, DateTimeStyles.None, out data))
                return data.DateTime;
            return valorPadrao;
        }

        // The day is today or before (a start of validity already reached).
        public static bool IsSmallDateTimeNow(this DateTime data)
        {
            return data.Date <= DateTime.Today;
        }

        // The day is today or after (an end of validity not yet passed).
        public static bool IsGreaterTimeNow(this DateTime data)
        {
            return data.Date >= DateTime.Today;
        }

        // Date and time in the UTC format of the fiscal layouts (2024-05-02T10:15:00-03:00).
        public static string ParseToUtcDateFomart(this DateTime data)
        {
            return data.ToString("yyyy-MM-ddTHH:mm:sszzz", CultureInfo.InvariantCulture);
        }
    }
}
