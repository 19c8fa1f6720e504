using System;
using Nampula.DI;

namespace TaxOne.DI.Entidades
{
    // Date and time in the W3C form the SEFAZ layouts ask for (yyyy-MM-ddTHH:mm:ss-03:00),
    // following the entity's time zone settings.
    public class FormatacaoDeFusoHorario
    {
        private const string FormatoW3C = "yyyy-MM-ddTHH:mm:ss";

        // Now: the machine's clock when dataHoraUsuarioLogado, the database server's otherwise.
        public string ObterFormatoW3C(bool dataHoraUsuarioLogado, bool fusoHorarioPersonalizado, string fusoHorarioId, bool fusoHorarioVerao)
        {
            var agora = dataHoraUsuarioLogado ? DateTime.Now : DataBaseAdapter.GetServerDate();
            return ObterFormatoW3C(agora, fusoHorarioPersonalizado, fusoHorarioId, fusoHorarioVerao, dataHoraUsuarioLogado);
        }

        public string ObterFormatoW3C(DateTime data, bool fusoHorarioPersonalizado, string fusoHorarioId, bool fusoHorarioVerao, bool dataHoraUsuarioLogado)
        {
            var deslocamento = TimeZoneInfo.Local.GetUtcOffset(data);

            if (fusoHorarioPersonalizado && !string.IsNullOrEmpty(fusoHorarioId))
            {
                var fuso = ObterFuso(fusoHorarioId);
                if (fuso != null)
                {
                    // the date was taken in the machine's zone: bring it to the entity's zone
                    if (dataHoraUsuarioLogado && data.Kind != DateTimeKind.Utc)
                        data = TimeZoneInfo.ConvertTime(DateTime.SpecifyKind(data, DateTimeKind.Unspecified), TimeZoneInfo.Local, fuso);
                    deslocamento = fuso.BaseUtcOffset;
                }
                if (fusoHorarioVerao)
                    deslocamento = deslocamento.Add(TimeSpan.FromHours(1));
            }

            return data.ToString(FormatoW3C) + FormatarDeslocamento(deslocamento);
        }

        private static TimeZoneInfo ObterFuso(string fusoHorarioId)
        {
            try
            {
                return TimeZoneInfo.FindSystemTimeZoneById(fusoHorarioId);
            }
            catch (TimeZoneNotFoundException)
            {
                return null;
            }
            catch (InvalidTimeZoneException)
            {
                return null;
            }
        }

        private static string FormatarDeslocamento(TimeSpan deslocamento)
        {
            var sinal = deslocamento < TimeSpan.Zero ? "-" : "+";
            var valor = deslocamento.Duration();
            return $"{sinal}{valor.Hours:00}:{valor.Minutes:00}";
        }
    }
}
