using System;
using System.Collections.Concurrent;

namespace InvoiceOne.Service.Servicos.ApiDfe.V3
{
    /// <summary>
    /// Circuit breaker mínimo por banco de dados. Quando o banco de uma requisição falha
    /// por indisponibilidade, marcamos o banco como "aberto" por uma
    /// janela de tempo curta e respondemos rápido nas próximas requisições sem tentar
    /// abrir nova conexão.
    /// </summary>
    internal static class CircuitBreakerBanco
    {
        private static readonly ConcurrentDictionary<string, DateTime> IndisponivelAte =
            new ConcurrentDictionary<string, DateTime>(StringComparer.OrdinalIgnoreCase);

        private static readonly TimeSpan DuracaoPadrao = TimeSpan.FromMinutes(1);

        public static bool EstaAberto(string nomeBanco)
        {
            if (string.IsNullOrWhiteSpace(nomeBanco))
                return false;
            if (!IndisponivelAte.TryGetValue(nomeBanco, out var expiraEm))
                return false;
            if (expiraEm <= DateTime.UtcNow)
            {
                IndisponivelAte.TryRemove(nomeBanco, out var _);
                return false;
            }
            return true;
        }

        public static void RegistrarFalha(string nomeBanco, TimeSpan? duracao = null)
        {
            if (string.IsNullOrWhiteSpace(nomeBanco))
                return;
            var d = duracao ?? DuracaoPadrao;
            IndisponivelAte[nomeBanco] = DateTime.UtcNow.Add(d);
        }
    }
}
