/*
 * Three response envelopes with the same shape: a success flag, a message and a result list. Each
 * constructor starts the envelope as a failure with an empty message and an empty list. Callers
 * can then add results without null checks, but they must set Sucesso to true themselves.
 */
namespace InvoiceOne.DI.ApiRestDfe
{
    using System;
    using System.Collections.Generic;
    public class RetornoConsultaDaNfse
    {
        public RetornoConsultaDaNfse()
        {
            // Sucesso defaults to false, so a response never reports success unless someone sets
            // it.
            this.Sucesso = false;
            this.Menssagem = String.Empty;
            // The list is created up front, so an empty result serializes as an empty list rather
            // than null.
            this.DadosDaNfse = new List<DadosDaNfse>();
        }

        public Boolean Sucesso { get; set; }
        public String Menssagem { get; set; }
        public List<DadosDaNfse> DadosDaNfse { get; set; }
    }

    public class RetornoDeConsultaDaNfe
    {
        public RetornoDeConsultaDaNfe()
        {
            this.Sucesso = false;
            this.Menssagem = String.Empty;
            this.DadosDaNfe = new List<DadosDaNfe>();
        }

        public Boolean Sucesso { get; set; }
        public String Menssagem { get; set; }
        public List<DadosDaNfe> DadosDaNfe { get; set; }
    }

    public class RetornoDeConsultaDeEmpresas
    {
        public RetornoDeConsultaDeEmpresas()
        {
            this.Sucesso = false;
            this.Menssagem = String.Empty;
            this.Empresas = new List<Empresas>();
        }

        public Boolean Sucesso { get; set; }
        public String Menssagem { get; set; }
        public List<Empresas> Empresas { get; set; }
    }
}
