/*
 * Picks, among a company's registered certificates, the one that is still valid and has the latest
 * expiry. Each certificate is loaded and checked on its own, so a failing or expired entry does
 * not stop the others from being tried. Only when none qualifies does the caller get an error that
 * lists every collected message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using TaxOne.DI;
using TaxOne.DI.Entidades;

namespace InvoiceOne.DI.Importers.DFe
{
    // Certificado digital (A1) de uma empresa (a Entidade do TaxOne com o id da empresa) para assinar e para
    // as conexões com a SEFAZ: dos certificados cadastrados, o válido que dura mais.
    public class ServicoDoCertificado
    {
        public X509Certificate2 CarregarCertificadoMais(int companyId)
        {
            var certificados = DBTaxOne.GetAll<EntidadeCertificado>(
                new KeyValuePair<string, object>(EntidadeCertificado.FieldsName.EntidadeId, companyId));

            // A null or empty result fails at once, before any certificate is loaded.
            if (certificados == null || !certificados.Any())
            {
                throw new Exception($"Não há nenhum certificado cadastrado para a entidade [{companyId}]");
            }

            X509Certificate2 escolhido = null;
            var erros = new List<string>();
            foreach (var item in certificados)
            {
                try
                {
                    var certificado = item.CarregarDadosDoCertificado().Certificado;
                    if (certificado.NotAfter < DateTime.Now)
                    {
                        // Thrown inside the try, so an expired certificate is recorded in erros
                        // the same way as a load failure, and then skipped.
                        throw new Exception($"O Certificado encontra-se expirado. Data expiração [{certificado.NotAfter}]");
                    }

                    // The comparison is strict. With one certificate ending in 30 days and another
                    // in 400, the second wins; on equal dates the one read first stays.
                    if (escolhido == null || certificado.NotAfter > escolhido.NotAfter)
                    {
                        escolhido = certificado;
                    }
                }
                catch (Exception ex)
                {
                    erros.Add(ex.Message);
                }
            }

            if (escolhido == null)
            {
                throw new Exception("Houveram erros ao tentar buscar o certificado => " + string.Join("\n", erros));
            }

            return escolhido;
        }
    }
}
