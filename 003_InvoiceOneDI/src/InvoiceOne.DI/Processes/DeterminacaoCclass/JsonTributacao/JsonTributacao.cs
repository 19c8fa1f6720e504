/*
 * Describes a two-level tax rule shape: each Tributacao holds CST-level flags and a list of
 * ClassificacaoTributaria entries. Each entry carries its code, description, two reduction values
 * and one boolean per document type.
 */
using System.Collections.Generic;

namespace InvoiceOne.DI.Processes.DeterminacaoCclass.JsonTributacao
{
    public class ClassificacaoTributaria
    {
        public string cClassTrib { get; set; }
        public string DescricaoClassTrib { get; set; }
        /// <summary>
        /// pRedIBS and pRedCBS are double here but decimal in TributacaoCclassLinha, so copying
        /// across needs an explicit decimal conversion.
        /// </summary>
        public double pRedIBS { get; set; }
        public double pRedCBS { get; set; }
        public bool IndRedutorBC { get; set; }
        public bool IndTribRegular { get; set; }
        public bool IndCredPresOper { get; set; }
        public bool IndEstornoCred { get; set; }
        /// <summary>
        /// TipoAliquota is free text here, not a numeric TipoDeAliquota Id.
        /// </summary>
        public string TipoAliquota { get; set; }
        public bool IndNFe { get; set; }
        public bool IndNFCe { get; set; }
        public bool IndCTe { get; set; }
        public bool IndCTeOS { get; set; }
        public bool IndBPe { get; set; }
        public bool IndNF3e { get; set; }
        public bool IndNFCom { get; set; }
        public bool IndNFSE { get; set; }
        public bool IndBPeTM { get; set; }
        public bool IndBPeTA { get; set; }
        public bool IndNFAg { get; set; }
        public bool IndNFSVIA { get; set; }
        public bool IndNFABI { get; set; }
        public bool IndNFGas { get; set; }
        public bool IndDERE { get; set; }
        public string Anexo { get; set; }
        public string Link { get; set; }
    }

    public class Tributacao
    {
        public string CST { get; set; }
        public string DescricaoCST { get; set; }
        public bool IndIBSCBS { get; set; }
        public bool IndRedBC { get; set; }
        public bool IndRedAliq { get; set; }
        public bool IndTransfCred { get; set; }
        public bool IndDif { get; set; }
        public bool IndAjusteCompet { get; set; }
        public bool IndIBSCBSMono { get; set; }
        public bool IndCredPresIBSZFM { get; set; }
        /// <summary>
        /// No initializer, so the list stays null until it is set; code that iterates it must allow
        /// for null.
        /// </summary>
        public List<ClassificacaoTributaria> classificacoesTributarias { get; set; }
    }
}
