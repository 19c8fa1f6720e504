using System;
using Nampula.DI;

namespace TaxOne.DI.Entidades
{
    // Data e hora na forma W3C que os leiautes da SEFAZ pedem (yyyy-MM-ddTHH:mm:ss-03:00),
    // seguindo os parâmetros de fuso horário da entidade.
    public class FormatacaoDeFusoHorario
    {
        private const string FormatoW3C = "yyyy-MM-ddTHH:mm:ss";

        // Agora: o relógio da máquina quando dataHoraUsuarioLogado, o do servidor do banco nos demais casos.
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
                    // a data foi tomada no fuso da máquina: leva-a para o fuso da entidade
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
