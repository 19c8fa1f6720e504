/*
 * Looks up a public NF-e consultation page by state and environment. A static dictionary, built
 * once, keys each URL by the state's short value and the environment's short value joined by an
 * underscore, and ObterUrl rebuilds that key from its arguments and returns the matching URL or an
 * empty string. Each of the 27 listed states has one entry per environment, 54 entries in all.
 * Most states use the same address in both environments; Alagoas, Minas Gerais and Santa Catarina
 * differ, and Amapá, Maranhão, Rio Grande do Norte, Roraima, Rio Grande do Sul and Tocantins all
 * share one common address.
 */
using System.Collections.Generic;
using TaxOne.Comum.Utils;

namespace InvoiceOne.DI.Helpers
{
    /// <summary>
    /// Holds no instance state; every instance reads the same static table, so creating one per
    /// lookup costs nothing beyond the object.
    /// </summary>
    public class TodasUrlsConsultaPorUfNfe
    {
        /// <summary>
        /// Each key is the decimal text of the two short casts with an underscore between them:
        /// values 35 and 1, for example, give the key 35_1. The index-initializer syntax assigns
        /// through the indexer, so a repeated key silently replaces the earlier URL instead of
        /// throwing. The table is only read after type initialization. To add a state or change an
        /// address, add or edit the pair of lines for both environments, since a missing
        /// environment entry makes ObterUrl return an empty string for that combination.
        /// </summary>
        private static readonly Dictionary<string, string> Urls = new Dictionary<string, string>
        {
            //12 – Acre: 
            [$"{(short)Estados.AC}_{(short)TpAmbiente.Homologacao}"] = "http://www.sefaznet.ac.gov.br/nfe/consulta.xhtml",
            [$"{(short)Estados.AC}_{(short)TpAmbiente.Producao}"]    = "http://www.sefaznet.ac.gov.br/nfe/consulta.xhtml",
            //27 – Alagoas:
            [$"{(short)Estados.AL}_{(short)TpAmbiente.Homologacao}"] = "https://nfeas.sefaz.al.gov.br/#FuncionalidadePlace:consultarNFe",
            [$"{(short)Estados.AL}_{(short)TpAmbiente.Producao}"]    = "https://nfe.sefaz.al.gov.br/#FuncionalidadePlace:consultarNFe",
            //13 – Amazonas:
            [$"{(short)Estados.AM}_{(short)TpAmbiente.Homologacao}"] = "https://sistemas.sefaz.am.gov.br/nfe-consulta/formConsulta.do?tipoConsulta=Resumida",
            [$"{(short)Estados.AM}_{(short)TpAmbiente.Producao}"]    = "https://sistemas.sefaz.am.gov.br/nfe-consulta/formConsulta.do?tipoConsulta=Resumida",
            //16 – Amapá: 
            [$"{(short)Estados.AP}_{(short)TpAmbiente.Homologacao}"] = "https://www.nfe.fazenda.gov.br/portal/consultaRecaptcha.aspx?tipoConsulta=resumo&tipoConteudo=7PhJ+gAVw2g=",
            [$"{(short)Estados.AP}_{(short)TpAmbiente.Producao}"]    = "https://www.nfe.fazenda.gov.br/portal/consultaRecaptcha.aspx?tipoConsulta=resumo&tipoConteudo=7PhJ+gAVw2g=",
            //29 – Bahia:
            [$"{(short)Estados.BA}_{(short)TpAmbiente.Homologacao}"] = "https://nfe.sefaz.ba.gov.br/servicos/nfenc/Modulos/Geral/NFENC_consulta_chave_acesso.aspx",
            [$"{(short)Estados.BA}_{(short)TpAmbiente.Producao}"]    = "https://nfe.sefaz.ba.gov.br/servicos/nfenc/Modulos/Geral/NFENC_consulta_chave_acesso.aspx",
            //23 – Ceará:
            [$"{(short)Estados.CE}_{(short)TpAmbiente.Homologacao}"] = "http://nfe.sefaz.ce.gov.br/pages/consultaNota.jsf",
            [$"{(short)Estados.CE}_{(short)TpAmbiente.Producao}"]    = "http://nfe.sefaz.ce.gov.br/pages/consultaNota.jsf",
            //53 – Distrito Federal:
            [$"{(short)Estados.DF}_{(short)TpAmbiente.Homologacao}"] = "https://ww1.receita.fazenda.df.gov.br/documentosfiscais/consultar",
            [$"{(short)Estados.DF}_{(short)TpAmbiente.Producao}"]    = "https://ww1.receita.fazenda.df.gov.br/documentosfiscais/consultar",
            //32 - Espírito Santos: 
            [$"{(short)Estados.ES}_{(short)TpAmbiente.Homologacao}"] = "https://sefaz.es.gov.br/consultanota",
            [$"{(short)Estados.ES}_{(short)TpAmbiente.Producao}"]    = "https://sefaz.es.gov.br/consultanota",
            //52 - Goiás:
            [$"{(short)Estados.GO}_{(short)TpAmbiente.Homologacao}"] = "https://nfeweb.sefaz.go.gov.br/nfeweb/sites/nfe/consulta-completa",
            [$"{(short)Estados.GO}_{(short)TpAmbiente.Producao}"]    = "https://nfeweb.sefaz.go.gov.br/nfeweb/sites/nfe/consulta-completa",
            //21 - Maranhão: 
            [$"{(short)Estados.MA}_{(short)TpAmbiente.Homologacao}"] = "https://www.nfe.fazenda.gov.br/portal/consultaRecaptcha.aspx?tipoConsulta=resumo&tipoConteudo=7PhJ+gAVw2g=",
            [$"{(short)Estados.MA}_{(short)TpAmbiente.Producao}"]    = "https://www.nfe.fazenda.gov.br/portal/consultaRecaptcha.aspx?tipoConsulta=resumo&tipoConteudo=7PhJ+gAVw2g=",
            //50 – Mato Grosso do Sul:
            [$"{(short)Estados.MS}_{(short)TpAmbiente.Homologacao}"] = "https://www.dfe.ms.gov.br/nfe/consulta/",
            [$"{(short)Estados.MS}_{(short)TpAmbiente.Producao}"]    = "https://www.dfe.ms.gov.br/nfe/consulta/",
            //51 - Mato Grosso:
            [$"{(short)Estados.MT}_{(short)TpAmbiente.Homologacao}"] = "https://www.sefaz.mt.gov.br/nfe/pages/consultanfe/consultarNFe.xhtml",
            [$"{(short)Estados.MT}_{(short)TpAmbiente.Producao}"]    = "https://www.sefaz.mt.gov.br/nfe/pages/consultanfe/consultarNFe.xhtml",
            //31 – Minas Gerais: 
            [$"{(short)Estados.MG}_{(short)TpAmbiente.Homologacao}"] = "https://hportalsped.fazenda.mg.gov.br/portalnfe/sistema/consultaarg.xhtml",
            [$"{(short)Estados.MG}_{(short)TpAmbiente.Producao}"]    = "https://portalsped.fazenda.mg.gov.br/portalnfe/sistema/consultaarg.xhtml",
            //15 – Pará: 
            [$"{(short)Estados.PA}_{(short)TpAmbiente.Homologacao}"] = "https://app.sefa.pa.gov.br/consulta-nfe/#/resumida",
            [$"{(short)Estados.PA}_{(short)TpAmbiente.Producao}"]    = "https://app.sefa.pa.gov.br/consulta-nfe/#/resumida",
            //25 - Paraíba:
            [$"{(short)Estados.PB}_{(short)TpAmbiente.Homologacao}"] = "https://www.sefaz.pb.gov.br/servirtual/documentos-fiscais/nf-e/consulta-completa",
            [$"{(short)Estados.PB}_{(short)TpAmbiente.Producao}"]    = "https://www.sefaz.pb.gov.br/servirtual/documentos-fiscais/nf-e/consulta-completa",
            //26 - Pernambuco:
            [$"{(short)Estados.PE}_{(short)TpAmbiente.Homologacao}"] = "https://nfeconsulta.sefaz.pe.gov.br:444/nfe-web/consNfe",
            [$"{(short)Estados.PE}_{(short)TpAmbiente.Producao}"]    = "https://nfeconsulta.sefaz.pe.gov.br:444/nfe-web/consNfe",
            //22 – Piauí: 
            [$"{(short)Estados.PI}_{(short)TpAmbiente.Homologacao}"] = "https://webas.sefaz.pi.gov.br/consulta-nfe-web",
            [$"{(short)Estados.PI}_{(short)TpAmbiente.Producao}"]    = "https://webas.sefaz.pi.gov.br/consulta-nfe-web",
            //41 – Paraná:
            [$"{(short)Estados.PR}_{(short)TpAmbiente.Homologacao}"] = "https://sped.fazenda.pr.gov.br/NFe/webservices/sped/nfe/completa",
            [$"{(short)Estados.PR}_{(short)TpAmbiente.Producao}"]    = "https://sped.fazenda.pr.gov.br/NFe/webservices/sped/nfe/completa",
            //33 - Rio de Janeiro:
            [$"{(short)Estados.RJ}_{(short)TpAmbiente.Homologacao}"] = "https://consultadfe.fazenda.rj.gov.br/consultaDFe/paginas/consultaChaveAcesso.faces",
            [$"{(short)Estados.RJ}_{(short)TpAmbiente.Producao}"]    = "https://consultadfe.fazenda.rj.gov.br/consultaDFe/paginas/consultaChaveAcesso.faces",
            //24 - Rio Grande do Norte: 
            [$"{(short)Estados.RN}_{(short)TpAmbiente.Homologacao}"] = "https://www.nfe.fazenda.gov.br/portal/consultaRecaptcha.aspx?tipoConsulta=resumo&tipoConteudo=7PhJ+gAVw2g=",
            [$"{(short)Estados.RN}_{(short)TpAmbiente.Producao}"]    = "https://www.nfe.fazenda.gov.br/portal/consultaRecaptcha.aspx?tipoConsulta=resumo&tipoConteudo=7PhJ+gAVw2g=",
            //11 – Rondônia: 
            [$"{(short)Estados.RO}_{(short)TpAmbiente.Homologacao}"] = "https://portalcontribuinte.sefin.ro.gov.br/Publico/consultaInternamentoNFe.jsp",
            [$"{(short)Estados.RO}_{(short)TpAmbiente.Producao}"]    = "https://portalcontribuinte.sefin.ro.gov.br/Publico/consultaInternamentoNFe.jsp",
            //14 – Roraima: 
            [$"{(short)Estados.RR}_{(short)TpAmbiente.Homologacao}"] = "https://www.nfe.fazenda.gov.br/portal/consultaRecaptcha.aspx?tipoConsulta=resumo&tipoConteudo=7PhJ+gAVw2g=",
            [$"{(short)Estados.RR}_{(short)TpAmbiente.Producao}"]    = "https://www.nfe.fazenda.gov.br/portal/consultaRecaptcha.aspx?tipoConsulta=resumo&tipoConteudo=7PhJ+gAVw2g=",
            //43 - Rio Grande do Sul: 
            [$"{(short)Estados.RS}_{(short)TpAmbiente.Homologacao}"] = "https://www.nfe.fazenda.gov.br/portal/consultaRecaptcha.aspx?tipoConsulta=resumo&tipoConteudo=7PhJ+gAVw2g=",
            [$"{(short)Estados.RS}_{(short)TpAmbiente.Producao}"]    = "https://www.nfe.fazenda.gov.br/portal/consultaRecaptcha.aspx?tipoConsulta=resumo&tipoConteudo=7PhJ+gAVw2g=",
            //42 - Santa Catarina:
            [$"{(short)Estados.SC}_{(short)TpAmbiente.Homologacao}"] = "https://sat.sef.sc.gov.br/tax.net/Sat.Dfe.NFCe.Web/Consultas/ConsultaPublicaNFe.aspx",
            [$"{(short)Estados.SC}_{(short)TpAmbiente.Producao}"]    = "https://sat.sef.sc.gov.br/tax.NET/Sat.NFe.Web/Consultas/ConsultaPublicaNFe.aspx?amb=PROD",
            //35 – São Paulo: 
            [$"{(short)Estados.SP}_{(short)TpAmbiente.Homologacao}"] = "https://www.nfe.fazenda.sp.gov.br/ConsultaNFe/consulta/publica/consultarnfe.aspx",
            [$"{(short)Estados.SP}_{(short)TpAmbiente.Producao}"]    = "https://www.nfe.fazenda.sp.gov.br/ConsultaNFe/consulta/publica/consultarnfe.aspx",
            //28 - Sergipe:
            [$"{(short)Estados.SE}_{(short)TpAmbiente.Homologacao}"] = "https://security.sefaz.se.gov.br/internet/publico/SPEDprocess.jsp?AppName=SPED&TransId=T2570&CancelUrl=/internet",
            [$"{(short)Estados.SE}_{(short)TpAmbiente.Producao}"]    = "https://security.sefaz.se.gov.br/internet/publico/SPEDprocess.jsp?AppName=SPED&TransId=T2570&CancelUrl=/internet",
            //17 – Tocantins:
            [$"{(short)Estados.TO}_{(short)TpAmbiente.Homologacao}"] = "https://www.nfe.fazenda.gov.br/portal/consultaRecaptcha.aspx?tipoConsulta=resumo&tipoConteudo=7PhJ+gAVw2g=",
            [$"{(short)Estados.TO}_{(short)TpAmbiente.Producao}"]    = "https://www.nfe.fazenda.gov.br/portal/consultaRecaptcha.aspx?tipoConsulta=resumo&tipoConteudo=7PhJ+gAVw2g="
        };
        /// <summary>
        /// codigo has to be the state's short value written exactly as that decimal text: 35
        /// matches, while 035 or 35 with surrounding spaces builds a different key and misses.
        /// ide_tpAmb is formatted the same way, so any environment value without an entry also
        /// misses. Traced: if the casts for a state gave 35 and 1, ObterUrl("35", 1) builds 35_1
        /// and returns that entry's URL, while the same code with an environment number not present
        /// in the table builds a key that finds nothing.
        /// </summary>
        public string ObterUrl(string codigo, short ide_tpAmb)
        {
            // A miss yields string.Empty, never null, so callers test for an empty result; a null
            // codigo is formatted as empty text, giving a key such as _1 that matches nothing.
            return Urls.TryGetValue($"{codigo}_{ide_tpAmb}", out string url) ? url : string.Empty;
        }
    }
}
