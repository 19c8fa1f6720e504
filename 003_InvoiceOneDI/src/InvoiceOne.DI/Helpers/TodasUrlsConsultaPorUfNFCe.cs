/*
 * Maps a key made of a state code and an environment to the page where an NFC-e is looked up. The
 * table is built once per type and shared by every instance. Lookups go through a single method
 * that never throws for an unknown key.
 */
using System.Collections.Generic;

namespace InvoiceOne.DI.Helpers
{
    /// <summary>
    /// Holds no instance state, so every instance reads the same static table.
    /// </summary>
    public class TodasUrlsConsultaPorUfNFCe
    {
        /// <summary>
        /// Expects the key in the same form as the table, state first, then an underscore, then the
        /// environment, as produced by string.Format("{0}_{1}", ...) on the same Validate values.
        /// The comparison is the dictionary's default one, which is ordinal and case-sensitive, so
        /// a code in different letter case or with the parts swapped is not found.
        /// </summary>
        public string ObterUrl(string codigo)
        {
            // A missing key yields string.Empty instead of null or an exception, so callers must
            // test for an empty result. A null code still throws, because Dictionary.TryGetValue
            // rejects a null key. For example, a state that has no row for the requested
            // environment returns an empty string.
            return Urls.TryGetValue(codigo, out string url) ? url : string.Empty;
        }
        /// <summary>
        /// Each state has one row for the homologation environment and one for production. Several
        /// states repeat the same address in both rows, so the environment does not always change
        /// the result. Addresses are returned exactly as written: some include a scheme and some
        /// begin with a bare host name, and this class adds nothing to them. Because the collection
        /// initializer calls Add for each row, two rows that formatted to the same key would throw
        /// during type initialization. That would make every later use of this class fail, not just
        /// that lookup. A new state therefore needs both of its environment rows with keys distinct
        /// from all the others.
        /// </summary>
        private static readonly Dictionary<string, string> Urls = new Dictionary<string, string>
        {
            { string.Format("{0}_{1}",Validate.UF.AC, Validate.Homologacao),"www.sefaznet.ac.gov.br/nfce/consulta"},
            { string.Format("{0}_{1}",Validate.UF.AC, Validate.Producao),   "www.sefaznet.ac.gov.br/nfce/consulta"},
            { string.Format("{0}_{1}",Validate.UF.AL, Validate.Homologacao),"www.sefaz.al.gov.br/nfce/consulta"},
            { string.Format("{0}_{1}",Validate.UF.AL, Validate.Producao),   "www.sefaz.al.gov.br/nfce/consulta"},
            { string.Format("{0}_{1}",Validate.UF.AM, Validate.Homologacao),"www.sefaz.am.gov.br/nfce/consulta"},
            { string.Format("{0}_{1}",Validate.UF.AM, Validate.Producao),   "www.sefaz.am.gov.br/nfce/consulta"},
            { string.Format("{0}_{1}",Validate.UF.AP, Validate.Homologacao),"www.sefaz.ap.gov.br/nfce/consulta"},
            { string.Format("{0}_{1}",Validate.UF.AP, Validate.Producao),   "www.sefaz.ap.gov.br/nfce/consulta"},
            { string.Format("{0}_{1}",Validate.UF.BA, Validate.Homologacao),"http://hnfe.sefaz.ba.gov.br/servicos/nfce/Modulos/Geral/NFCEC_consulta_chave_acesso.aspx"},
            { string.Format("{0}_{1}",Validate.UF.BA, Validate.Producao),   "http://nfe.sefaz.ba.gov.br/servicos/nfce/Modulos/Geral/NFCEC_consulta_chave_acesso.aspx"},
            { string.Format("{0}_{1}",Validate.UF.CE, Validate.Homologacao),"http://nfceh.sefaz.ce.gov.br/pages/consultaNota.jsf"},
            { string.Format("{0}_{1}",Validate.UF.CE, Validate.Producao),   "http://nfce.sefaz.ce.gov.br/pages/consultaNota.jsf"},
            { string.Format("{0}_{1}",Validate.UF.DF, Validate.Homologacao),"https://ww1.receita.fazenda.df.gov.br/documentosfiscais/consultar"},
            { string.Format("{0}_{1}",Validate.UF.DF, Validate.Producao),   "https://ww1.receita.fazenda.df.gov.br/documentosfiscais/consultar"},
            { string.Format("{0}_{1}",Validate.UF.ES, Validate.Homologacao),"https://app.sefaz.es.gov.br/ConsultaNFCe/"},
            { string.Format("{0}_{1}",Validate.UF.ES, Validate.Producao),   "https://app.sefaz.es.gov.br/ConsultaNFCe/"},
            { string.Format("{0}_{1}",Validate.UF.GO, Validate.Homologacao),"www.sefaz.go.gov.br/nfce/consulta"},
            { string.Format("{0}_{1}",Validate.UF.GO, Validate.Producao),   "www.sefaz.go.gov.br/nfce/consulta"},
            { string.Format("{0}_{1}",Validate.UF.MA, Validate.Homologacao),"http://www.hom.nfce.sefaz.ma.gov.br/portal/consultarNFCe.jsp"},
            { string.Format("{0}_{1}",Validate.UF.MA, Validate.Producao),   "http://www.nfce.sefaz.ma.gov.br/portal/consultarNFCe.jsp"},
            { string.Format("{0}_{1}",Validate.UF.MS, Validate.Homologacao),"www.dfe.ms.gov.br/nfce/consulta"},
            { string.Format("{0}_{1}",Validate.UF.MS ,Validate.Producao),   "www.dfe.ms.gov.br/nfce/consulta"},
            { string.Format("{0}_{1}",Validate.UF.MT, Validate.Homologacao),"http://homologacao.sefaz.mt.gov.br/nfce/consultanfce"},
            { string.Format("{0}_{1}",Validate.UF.MT, Validate.Producao),   "https://www.sefaz.mt.gov.br/nfce/consultanfce"},
            { string.Format("{0}_{1}",Validate.UF.MG, Validate.Homologacao),"https://hportalsped.fazenda.mg.gov.br/portalnfce/sistema/consultaarg.xhtml"},
            { string.Format("{0}_{1}",Validate.UF.MG, Validate.Producao),   "https://portalsped.fazenda.mg.gov.br/portalnfce/sistema/consultaarg.xhtml"},
            { string.Format("{0}_{1}",Validate.UF.PA, Validate.Homologacao),"https://appnfc.sefa.pa.gov.br/portal/view/consultas/nfce/consultanfce.seam"},
            { string.Format("{0}_{1}",Validate.UF.PA, Validate.Producao),   "https://appnfc.sefa.pa.gov.br/portal/view/consultas/nfce/consultanfce.seam"},
            { string.Format("{0}_{1}",Validate.UF.PB, Validate.Homologacao),"www.receita.pb.gov.br/nfcehom"},
            { string.Format("{0}_{1}",Validate.UF.PB, Validate.Producao),   "www.receita.pb.gov.br/nfce"},
            { string.Format("{0}_{1}",Validate.UF.PE, Validate.Homologacao),"nfce.sefaz.pe.gov.br/nfce/consulta"},
            { string.Format("{0}_{1}",Validate.UF.PE, Validate.Producao),   "nfce.sefaz.pe.gov.br/nfce/consulta"},
            { string.Format("{0}_{1}",Validate.UF.PI, Validate.Homologacao),"www.sefaz.pi.gov.br/nfce/consulta"},
            { string.Format("{0}_{1}",Validate.UF.PI, Validate.Producao),   "www.sefaz.pi.gov.br/nfce/consulta"},
            { string.Format("{0}_{1}",Validate.UF.PR, Validate.Homologacao),"https://sped.fazenda.pr.gov.br/NFCe/webservices/sped/nfce/completa"},
            { string.Format("{0}_{1}",Validate.UF.PR, Validate.Producao),   "https://sped.fazenda.pr.gov.br/NFCe/webservices/sped/nfce/completa"},
            { string.Format("{0}_{1}",Validate.UF.RJ, Validate.Homologacao),"https://consultadfe.fazenda.rj.gov.br/consultaDFe/paginas/consultaChaveAcesso.faces"},
            { string.Format("{0}_{1}",Validate.UF.RJ, Validate.Producao),   "https://consultadfe.fazenda.rj.gov.br/consultaDFe/paginas/consultaChaveAcesso.faces"},
            { string.Format("{0}_{1}",Validate.UF.RN, Validate.Homologacao),"www.set.rn.gov.br/nfce/consulta"},
            { string.Format("{0}_{1}",Validate.UF.RN, Validate.Producao),   "www.set.rn.gov.br/nfce/consulta"},
            { string.Format("{0}_{1}",Validate.UF.RO, Validate.Homologacao),"www.sefin.ro.gov.br/nfce/consulta"},
            { string.Format("{0}_{1}",Validate.UF.RO, Validate.Producao),   "www.sefin.ro.gov.br/nfce/consulta"},
            { string.Format("{0}_{1}",Validate.UF.RR, Validate.Homologacao),"www.sefaz.rr.gov.br/nfce/consulta"},
            { string.Format("{0}_{1}",Validate.UF.RR, Validate.Producao),   "www.sefaz.rr.gov.br/nfce/consulta"},
            { string.Format("{0}_{1}",Validate.UF.RS, Validate.Homologacao),"www.sefaz.rs.gov.br/nfce/consulta"},
            { string.Format("{0}_{1}",Validate.UF.RS, Validate.Producao),   "www.sefaz.rs.gov.br/nfce/consulta"},
            { string.Format("{0}_{1}",Validate.UF.SC, Validate.Homologacao),"https://sat.sef.sc.gov.br/tax.net/Sat.Dfe.NFCe.Web/Consultas/ConsultaPublicaNFe.aspx"},
            { string.Format("{0}_{1}",Validate.UF.SC, Validate.Producao),   "https://sat.sef.sc.gov.br/tax.net/Sat.Dfe.NFCe.Web/Consultas/ConsultaPublicaNFe.aspx"},
            { string.Format("{0}_{1}",Validate.UF.SP, Validate.Homologacao),"https://www.homologacao.nfce.fazenda.sp.gov.br/consulta"},
            { string.Format("{0}_{1}",Validate.UF.SP, Validate.Producao),   "https://www.nfce.fazenda.sp.gov.br/consulta"},
            { string.Format("{0}_{1}",Validate.UF.SE, Validate.Homologacao),"http://www.hom.nfe.se.gov.br/nfce/consulta"},
            { string.Format("{0}_{1}",Validate.UF.SE,Validate.Producao),    "http://www.nfce.se.gov.br/nfce/consulta"},
            { string.Format("{0}_{1}",Validate.UF.TO, Validate.Homologacao),"http://homologacao.sefaz.to.gov.br/nfce/consulta.jsf"},
            { string.Format("{0}_{1}",Validate.UF.TO, Validate.Producao),   "www.sefaz.to.gov.br/nfce/consulta"},
        };
    }
}
