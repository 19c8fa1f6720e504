/*
 * Maps a batch XML document whose root element is NOTAS_FISCAIS onto XmlSerializer classes and
 * hands each invoice out through the IXmlNfse interface. A caller sets XmlString and may call
 * IsValidXml, which only checks that the text parses and contains an element named NOTAS_FISCAIS.
 * Deserializer then fills the private _NOTAS_FISCAIS field through the GetObject extension.
 * ListaDeNotas wraps every NOTA_FISCAL of that result in a DsfNotasDoLote, so Deserializer must
 * run before the list is read. NOTA_FISCAL nests arrays of ITEM and DEDUCOES, and all three keep
 * element text as plain strings with no parsing.
 */
namespace InvoiceOne.DI.Importers.Xmls.NFSe.DSFLote
{
    using System.ComponentModel;
    using System.Linq;
    using System.Xml;
    using System.Xml.Serialization;
    using TaxOne.Tipos.Log;
    
    
    /// <summary>
    /// Describes one NOTA_FISCAL element for XmlSerializer. Each public property maps to a child
    /// element of the same name. Because the type is anonymous, it gets no named type in a schema,
    /// and its element name comes from wherever it is referenced. Every scalar is kept as raw text,
    /// so dates, amounts and rates are neither parsed nor checked here. An absent element leaves
    /// its property null, and an empty element such as &lt;TIPO/&gt; gives an empty string.
    /// </summary>
    [System.Xml.Serialization.XmlType(AnonymousType=true)]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class NOTA_FISCAL {
        
        /// <summary>
        /// Backing fields are plain storage. The properties below read and write them with no
        /// conversion or validation, so callers get exactly the text the XML held.
        /// </summary>
        private string TIPOField;
        
        private string NUM_NOTAField;
        
        /// <summary>
        /// Kept as text, so its date and time format is whatever the source wrote. A reader must
        /// parse it and must handle null when the element is missing.
        /// </summary>
        private string DATA_HORA_EMISSAOField;
        
        private string DIA_EMISSAOField;
        
        private string MES_COMPETENCIAField;
        
        /// <summary>
        /// Any status value arrives as a literal string. No enum or lookup is applied, so a
        /// comparison against expected values must match the exact text, including case and
        /// padding.
        /// </summary>
        private string SITUACAO_NFField;
        
        private string CODIGO_CIDADEField;
        
        private string USUARIO_CPF_CNPJField;
        
        private string USUARIO_RAZAO_SOCIALField;
        
        /// <summary>
        /// Stays null when the element is absent and becomes an empty string when the element is
        /// present but empty. Code checking for a value should treat both cases.
        /// </summary>
        private string DATA_HORA_CANCELAMENTOField;
        
        private string RPS_EMISSAOField;
        
        private string SUB_EMISSAOField;
        
        /// <summary>
        /// This PRESTADOR_ group of fields, running to PRESTADOR_FAXField, is independent text.
        /// Nothing in the class requires any of it to be filled or checks it against the TOMADOR_
        /// group that follows.
        /// </summary>
        private string PRESTADOR_CPF_CNPJField;
        
        private string PRESTADOR_INSCRICAO_MUNICIPALField;
        
        private string PRESTADOR_RAZAO_SOCIALField;
        
        private string PRESTADOR_NOME_FANTASIAField;
        
        private string PRESTADOR_TIPO_LOGRADOUROField;
        
        private string PRESTADOR_LOGRADOUROField;
        
        private string PRESTADOR_PREST_NUMEROField;
        
        private string PRESTADOR_COMPLEMENTOField;
        
        private string PRESTADOR_TIPO_BAIRROField;
        
        private string PRESTADOR_BAIRROField;
        
        private string PRESTADOR_CIDADE_CODIGOField;
        
        private string PRESTADOR_CIDADEField;
        
        private string PRESTADOR_UFField;
        
        private string PRESTADOR_CEPField;
        
        private string PRESTADOR_DDD_TELEFONEField;
        
        private string PRESTADOR_TELEFONEField;
        
        /// <summary>
        /// Typed object rather than string, unlike its neighbours. When XmlSerializer reads an
        /// element into an object member without an xsi:type attribute, it does not hand back the
        /// text as a string. Code using this value therefore cannot simply cast it to string.
        /// </summary>
        private object PRESTADOR_DDD_FAXField;
        
        /// <summary>
        /// Same object typing as PRESTADOR_DDD_FAXField, with the same care needed when reading its
        /// content.
        /// </summary>
        private object PRESTADOR_FAXField;
        
        /// <summary>
        /// Start of the TOMADOR_ text fields. Like the PRESTADOR_ group, none is required and none
        /// is validated, so a missing document number or address part simply leaves null.
        /// </summary>
        private string TOMADOR_CPF_CNPJField;
        
        private string TOMADOR_RAZAO_SOCIALField;
        
        private string TOMADOR_TIPO_LOGRADOUROField;
        
        private string TOMADOR_LOGRADOUROField;
        
        private string TOMADOR_NUMEROField;
        
        private string TOMADOR_TIPO_BAIRROField;
        
        private string TOMADOR_BAIRROField;
        
        private string TOMADOR_CIDADE_CODIGOField;
        
        private string TOMADOR_CIDADEField;
        
        private string TOMADOR_UFField;
        
        private string TOMADOR_CEPField;
        
        private string TOMADOR_EMAILField;
        
        private string TOMADOR_OPTANTE_SIMPLESField;
        
        /// <summary>
        /// Amounts stay textual. For example, &lt;VALOR_NOTA&gt;150.00&lt;/VALOR_NOTA&gt; yields
        /// the string "150.00" with no rounding, and a comma decimal separator passes through
        /// unchanged. Converting to a number, and choosing its culture, is left to callers.
        /// </summary>
        private string VALOR_NOTAField;
        
        private string VALOR_DEDUCAOField;
        
        private string VALOR_SERVICOField;
        
        private string VALOR_ISSField;
        
        private string VALOR_PISField;
        
        private string VALOR_COFINSField;
        
        private string VALOR_INSSField;
        
        private string VALOR_IRField;
        
        private string VALOR_CSLLField;
        
        /// <summary>
        /// Rates use the same string form as the amounts. No field of this class is computed from
        /// another, so any arithmetic check between a rate and an amount has to happen outside
        /// these classes.
        /// </summary>
        private string ALIQUOTA_PISField;
        
        private string ALIQUOTA_COFINSField;
        
        private string ALIQUOTA_INSSField;
        
        private string ALIQUOTA_IRField;
        
        private string ALIQUOTA_CSLLField;
        
        private string CODIGO_ATIVIDADEField;
        
        private string DESCRICAO_ATIVIDADEField;
        
        private string GRUPO_ATIVIDADEField;
        
        private string ENQUADRAMENTO_ATIVIDADEField;
        
        private string LOCAL_INCIDENCIA_ATIVIDADEField;
        
        private string TRIBUTAVEL_ATIVIDADEField;
        
        private string DEDUCAO_VALOR_ATIVIDADEField;
        
        private string DEDUCAO_ATIVIDADEField;
        
        private string ATV_ECON_ATVField;
        
        private string COS_SERVICOField;
        
        private string DESCRICAO_SERVICOField;
        
        private string ALIQUOTAField;
        
        private string TIPO_RECOLHIMENTOField;
        
        private string OPERACAO_TRIBUTACAOField;
        
        private string MOTIVO_PAGAMENTOField;
        
        private string CODIGO_REGIMEField;
        
        private string CIDADE_CODIGO_PRESTACAOField;
        
        private string CIDADE_PRESTACAOField;
        
        private string UF_PRESTACAOField;
        
        private string DOCUMENTO_PRESTACAOField;
        
        private string SERIE_PRESTACAOField;
        
        private string TRIBUTACAO_PRESTACAOField;
        
        private string DESCRICAO_NOTAField;
        
        private string CODIGO_VERIFICACAOField;
        
        /// <summary>
        /// An identifier held as text like the rest. Uniqueness across a batch is not enforced
        /// here, so two NOTA_FISCAL entries with the same value both load.
        /// </summary>
        private string ID_NOTA_FISCALField;
        
        private string VALOR_ISS_RETField;
        
        private string ALIQ_RETField;
        
        private string DESCONTO_RETField;
        
        /// <summary>
        /// Holds the ITEM children of the ITENS wrapper element. It is null when the wrapper is
        /// absent, so callers should check for null as well as length before looping.
        /// </summary>
        private ITEM[] ITENSField;
        
        /// <summary>
        /// Holds the DEDUCOES children. Because the array allows nil entries, individual elements
        /// may be null even when the array itself is not.
        /// </summary>
        private DEDUCOES[] DEDUCOESField;
        
        /// <summary>
        /// Like every scalar property here, a direct pass-through to its field. The getter returns
        /// null until deserialization or code sets it, and the setter accepts any string, including
        /// null and empty, without checks.
        /// </summary>
        public string TIPO {
            get {
                return this.TIPOField;
            }
            set {
                this.TIPOField = value;
            }
        }
        
        /// <summary>
        /// Stored as text, so leading zeros survive. "000123" stays "000123" rather than becoming
        /// 123, and comparing it with a number requires parsing first.
        /// </summary>
        public string NUM_NOTA {
            get {
                return this.NUM_NOTAField;
            }
            set {
                this.NUM_NOTAField = value;
            }
        }
        
        public string DATA_HORA_EMISSAO {
            get {
                return this.DATA_HORA_EMISSAOField;
            }
            set {
                this.DATA_HORA_EMISSAOField = value;
            }
        }
        
        public string DIA_EMISSAO {
            get {
                return this.DIA_EMISSAOField;
            }
            set {
                this.DIA_EMISSAOField = value;
            }
        }
        
        public string MES_COMPETENCIA {
            get {
                return this.MES_COMPETENCIAField;
            }
            set {
                this.MES_COMPETENCIAField = value;
            }
        }
        
        public string SITUACAO_NF {
            get {
                return this.SITUACAO_NFField;
            }
            set {
                this.SITUACAO_NFField = value;
            }
        }
        
        public string CODIGO_CIDADE {
            get {
                return this.CODIGO_CIDADEField;
            }
            set {
                this.CODIGO_CIDADEField = value;
            }
        }
        
        public string USUARIO_CPF_CNPJ {
            get {
                return this.USUARIO_CPF_CNPJField;
            }
            set {
                this.USUARIO_CPF_CNPJField = value;
            }
        }
        
        public string USUARIO_RAZAO_SOCIAL {
            get {
                return this.USUARIO_RAZAO_SOCIALField;
            }
            set {
                this.USUARIO_RAZAO_SOCIALField = value;
            }
        }
        
        public string DATA_HORA_CANCELAMENTO {
            get {
                return this.DATA_HORA_CANCELAMENTOField;
            }
            set {
                this.DATA_HORA_CANCELAMENTOField = value;
            }
        }
        
        public string RPS_EMISSAO {
            get {
                return this.RPS_EMISSAOField;
            }
            set {
                this.RPS_EMISSAOField = value;
            }
        }
        
        public string SUB_EMISSAO {
            get {
                return this.SUB_EMISSAOField;
            }
            set {
                this.SUB_EMISSAOField = value;
            }
        }
        
        public string PRESTADOR_CPF_CNPJ {
            get {
                return this.PRESTADOR_CPF_CNPJField;
            }
            set {
                this.PRESTADOR_CPF_CNPJField = value;
            }
        }
        
        public string PRESTADOR_INSCRICAO_MUNICIPAL {
            get {
                return this.PRESTADOR_INSCRICAO_MUNICIPALField;
            }
            set {
                this.PRESTADOR_INSCRICAO_MUNICIPALField = value;
            }
        }
        
        public string PRESTADOR_RAZAO_SOCIAL {
            get {
                return this.PRESTADOR_RAZAO_SOCIALField;
            }
            set {
                this.PRESTADOR_RAZAO_SOCIALField = value;
            }
        }
        
        public string PRESTADOR_NOME_FANTASIA {
            get {
                return this.PRESTADOR_NOME_FANTASIAField;
            }
            set {
                this.PRESTADOR_NOME_FANTASIAField = value;
            }
        }
        
        public string PRESTADOR_TIPO_LOGRADOURO {
            get {
                return this.PRESTADOR_TIPO_LOGRADOUROField;
            }
            set {
                this.PRESTADOR_TIPO_LOGRADOUROField = value;
            }
        }
        
        public string PRESTADOR_LOGRADOURO {
            get {
                return this.PRESTADOR_LOGRADOUROField;
            }
            set {
                this.PRESTADOR_LOGRADOUROField = value;
            }
        }
        
        public string PRESTADOR_PREST_NUMERO {
            get {
                return this.PRESTADOR_PREST_NUMEROField;
            }
            set {
                this.PRESTADOR_PREST_NUMEROField = value;
            }
        }
        
        public string PRESTADOR_COMPLEMENTO {
            get {
                return this.PRESTADOR_COMPLEMENTOField;
            }
            set {
                this.PRESTADOR_COMPLEMENTOField = value;
            }
        }
        
        public string PRESTADOR_TIPO_BAIRRO {
            get {
                return this.PRESTADOR_TIPO_BAIRROField;
            }
            set {
                this.PRESTADOR_TIPO_BAIRROField = value;
            }
        }
        
        public string PRESTADOR_BAIRRO {
            get {
                return this.PRESTADOR_BAIRROField;
            }
            set {
                this.PRESTADOR_BAIRROField = value;
            }
        }
        
        public string PRESTADOR_CIDADE_CODIGO {
            get {
                return this.PRESTADOR_CIDADE_CODIGOField;
            }
            set {
                this.PRESTADOR_CIDADE_CODIGOField = value;
            }
        }
        
        public string PRESTADOR_CIDADE {
            get {
                return this.PRESTADOR_CIDADEField;
            }
            set {
                this.PRESTADOR_CIDADEField = value;
            }
        }
        
        public string PRESTADOR_UF {
            get {
                return this.PRESTADOR_UFField;
            }
            set {
                this.PRESTADOR_UFField = value;
            }
        }
        
        public string PRESTADOR_CEP {
            get {
                return this.PRESTADOR_CEPField;
            }
            set {
                this.PRESTADOR_CEPField = value;
            }
        }
        
        public string PRESTADOR_DDD_TELEFONE {
            get {
                return this.PRESTADOR_DDD_TELEFONEField;
            }
            set {
                this.PRESTADOR_DDD_TELEFONEField = value;
            }
        }
        
        public string PRESTADOR_TELEFONE {
            get {
                return this.PRESTADOR_TELEFONEField;
            }
            set {
                this.PRESTADOR_TELEFONEField = value;
            }
        }
        
        /// <summary>
        /// Exposes the object-typed field as is. Because the declared type is object, a string
        /// assigned here is written by XmlSerializer with an xsi:type attribute.
        /// </summary>
        public object PRESTADOR_DDD_FAX {
            get {
                return this.PRESTADOR_DDD_FAXField;
            }
            set {
                this.PRESTADOR_DDD_FAXField = value;
            }
        }
        
        public object PRESTADOR_FAX {
            get {
                return this.PRESTADOR_FAXField;
            }
            set {
                this.PRESTADOR_FAXField = value;
            }
        }
        
        public string TOMADOR_CPF_CNPJ {
            get {
                return this.TOMADOR_CPF_CNPJField;
            }
            set {
                this.TOMADOR_CPF_CNPJField = value;
            }
        }
        
        public string TOMADOR_RAZAO_SOCIAL {
            get {
                return this.TOMADOR_RAZAO_SOCIALField;
            }
            set {
                this.TOMADOR_RAZAO_SOCIALField = value;
            }
        }
        
        public string TOMADOR_TIPO_LOGRADOURO {
            get {
                return this.TOMADOR_TIPO_LOGRADOUROField;
            }
            set {
                this.TOMADOR_TIPO_LOGRADOUROField = value;
            }
        }
        
        public string TOMADOR_LOGRADOURO {
            get {
                return this.TOMADOR_LOGRADOUROField;
            }
            set {
                this.TOMADOR_LOGRADOUROField = value;
            }
        }
        
        public string TOMADOR_NUMERO {
            get {
                return this.TOMADOR_NUMEROField;
            }
            set {
                this.TOMADOR_NUMEROField = value;
            }
        }
        
        public string TOMADOR_TIPO_BAIRRO {
            get {
                return this.TOMADOR_TIPO_BAIRROField;
            }
            set {
                this.TOMADOR_TIPO_BAIRROField = value;
            }
        }
        
        public string TOMADOR_BAIRRO {
            get {
                return this.TOMADOR_BAIRROField;
            }
            set {
                this.TOMADOR_BAIRROField = value;
            }
        }
        
        public string TOMADOR_CIDADE_CODIGO {
            get {
                return this.TOMADOR_CIDADE_CODIGOField;
            }
            set {
                this.TOMADOR_CIDADE_CODIGOField = value;
            }
        }
        
        public string TOMADOR_CIDADE {
            get {
                return this.TOMADOR_CIDADEField;
            }
            set {
                this.TOMADOR_CIDADEField = value;
            }
        }
        
        public string TOMADOR_UF {
            get {
                return this.TOMADOR_UFField;
            }
            set {
                this.TOMADOR_UFField = value;
            }
        }
        
        public string TOMADOR_CEP {
            get {
                return this.TOMADOR_CEPField;
            }
            set {
                this.TOMADOR_CEPField = value;
            }
        }
        
        public string TOMADOR_EMAIL {
            get {
                return this.TOMADOR_EMAILField;
            }
            set {
                this.TOMADOR_EMAILField = value;
            }
        }
        
        public string TOMADOR_OPTANTE_SIMPLES {
            get {
                return this.TOMADOR_OPTANTE_SIMPLESField;
            }
            set {
                this.TOMADOR_OPTANTE_SIMPLESField = value;
            }
        }
        
        public string VALOR_NOTA {
            get {
                return this.VALOR_NOTAField;
            }
            set {
                this.VALOR_NOTAField = value;
            }
        }
        
        public string VALOR_DEDUCAO {
            get {
                return this.VALOR_DEDUCAOField;
            }
            set {
                this.VALOR_DEDUCAOField = value;
            }
        }
        
        public string VALOR_SERVICO {
            get {
                return this.VALOR_SERVICOField;
            }
            set {
                this.VALOR_SERVICOField = value;
            }
        }
        
        public string VALOR_ISS {
            get {
                return this.VALOR_ISSField;
            }
            set {
                this.VALOR_ISSField = value;
            }
        }
        
        public string VALOR_PIS {
            get {
                return this.VALOR_PISField;
            }
            set {
                this.VALOR_PISField = value;
            }
        }
        
        public string VALOR_COFINS {
            get {
                return this.VALOR_COFINSField;
            }
            set {
                this.VALOR_COFINSField = value;
            }
        }
        
        public string VALOR_INSS {
            get {
                return this.VALOR_INSSField;
            }
            set {
                this.VALOR_INSSField = value;
            }
        }
        
        public string VALOR_IR {
            get {
                return this.VALOR_IRField;
            }
            set {
                this.VALOR_IRField = value;
            }
        }
        
        public string VALOR_CSLL {
            get {
                return this.VALOR_CSLLField;
            }
            set {
                this.VALOR_CSLLField = value;
            }
        }
        
        public string ALIQUOTA_PIS {
            get {
                return this.ALIQUOTA_PISField;
            }
            set {
                this.ALIQUOTA_PISField = value;
            }
        }
        
        public string ALIQUOTA_COFINS {
            get {
                return this.ALIQUOTA_COFINSField;
            }
            set {
                this.ALIQUOTA_COFINSField = value;
            }
        }
        
        public string ALIQUOTA_INSS {
            get {
                return this.ALIQUOTA_INSSField;
            }
            set {
                this.ALIQUOTA_INSSField = value;
            }
        }
        
        public string ALIQUOTA_IR {
            get {
                return this.ALIQUOTA_IRField;
            }
            set {
                this.ALIQUOTA_IRField = value;
            }
        }
        
        public string ALIQUOTA_CSLL {
            get {
                return this.ALIQUOTA_CSLLField;
            }
            set {
                this.ALIQUOTA_CSLLField = value;
            }
        }
        
        public string CODIGO_ATIVIDADE {
            get {
                return this.CODIGO_ATIVIDADEField;
            }
            set {
                this.CODIGO_ATIVIDADEField = value;
            }
        }
        
        public string DESCRICAO_ATIVIDADE {
            get {
                return this.DESCRICAO_ATIVIDADEField;
            }
            set {
                this.DESCRICAO_ATIVIDADEField = value;
            }
        }
        
        public string GRUPO_ATIVIDADE {
            get {
                return this.GRUPO_ATIVIDADEField;
            }
            set {
                this.GRUPO_ATIVIDADEField = value;
            }
        }
        
        public string ENQUADRAMENTO_ATIVIDADE {
            get {
                return this.ENQUADRAMENTO_ATIVIDADEField;
            }
            set {
                this.ENQUADRAMENTO_ATIVIDADEField = value;
            }
        }
        
        public string LOCAL_INCIDENCIA_ATIVIDADE {
            get {
                return this.LOCAL_INCIDENCIA_ATIVIDADEField;
            }
            set {
                this.LOCAL_INCIDENCIA_ATIVIDADEField = value;
            }
        }
        
        public string TRIBUTAVEL_ATIVIDADE {
            get {
                return this.TRIBUTAVEL_ATIVIDADEField;
            }
            set {
                this.TRIBUTAVEL_ATIVIDADEField = value;
            }
        }
        
        public string DEDUCAO_VALOR_ATIVIDADE {
            get {
                return this.DEDUCAO_VALOR_ATIVIDADEField;
            }
            set {
                this.DEDUCAO_VALOR_ATIVIDADEField = value;
            }
        }
        
        public string DEDUCAO_ATIVIDADE {
            get {
                return this.DEDUCAO_ATIVIDADEField;
            }
            set {
                this.DEDUCAO_ATIVIDADEField = value;
            }
        }
        
        public string ATV_ECON_ATV {
            get {
                return this.ATV_ECON_ATVField;
            }
            set {
                this.ATV_ECON_ATVField = value;
            }
        }
        
        public string COS_SERVICO {
            get {
                return this.COS_SERVICOField;
            }
            set {
                this.COS_SERVICOField = value;
            }
        }
        
        public string DESCRICAO_SERVICO {
            get {
                return this.DESCRICAO_SERVICOField;
            }
            set {
                this.DESCRICAO_SERVICOField = value;
            }
        }
        
        public string ALIQUOTA {
            get {
                return this.ALIQUOTAField;
            }
            set {
                this.ALIQUOTAField = value;
            }
        }
        
        public string TIPO_RECOLHIMENTO {
            get {
                return this.TIPO_RECOLHIMENTOField;
            }
            set {
                this.TIPO_RECOLHIMENTOField = value;
            }
        }
        
        public string OPERACAO_TRIBUTACAO {
            get {
                return this.OPERACAO_TRIBUTACAOField;
            }
            set {
                this.OPERACAO_TRIBUTACAOField = value;
            }
        }
        
        public string MOTIVO_PAGAMENTO {
            get {
                return this.MOTIVO_PAGAMENTOField;
            }
            set {
                this.MOTIVO_PAGAMENTOField = value;
            }
        }
        
        public string CODIGO_REGIME {
            get {
                return this.CODIGO_REGIMEField;
            }
            set {
                this.CODIGO_REGIMEField = value;
            }
        }
        
        public string CIDADE_CODIGO_PRESTACAO {
            get {
                return this.CIDADE_CODIGO_PRESTACAOField;
            }
            set {
                this.CIDADE_CODIGO_PRESTACAOField = value;
            }
        }
        
        public string CIDADE_PRESTACAO {
            get {
                return this.CIDADE_PRESTACAOField;
            }
            set {
                this.CIDADE_PRESTACAOField = value;
            }
        }
        
        public string UF_PRESTACAO {
            get {
                return this.UF_PRESTACAOField;
            }
            set {
                this.UF_PRESTACAOField = value;
            }
        }
        
        public string DOCUMENTO_PRESTACAO {
            get {
                return this.DOCUMENTO_PRESTACAOField;
            }
            set {
                this.DOCUMENTO_PRESTACAOField = value;
            }
        }
        
        public string SERIE_PRESTACAO {
            get {
                return this.SERIE_PRESTACAOField;
            }
            set {
                this.SERIE_PRESTACAOField = value;
            }
        }
        
        public string TRIBUTACAO_PRESTACAO {
            get {
                return this.TRIBUTACAO_PRESTACAOField;
            }
            set {
                this.TRIBUTACAO_PRESTACAOField = value;
            }
        }
        
        public string DESCRICAO_NOTA {
            get {
                return this.DESCRICAO_NOTAField;
            }
            set {
                this.DESCRICAO_NOTAField = value;
            }
        }
        
        public string CODIGO_VERIFICACAO {
            get {
                return this.CODIGO_VERIFICACAOField;
            }
            set {
                this.CODIGO_VERIFICACAOField = value;
            }
        }
        
        public string ID_NOTA_FISCAL {
            get {
                return this.ID_NOTA_FISCALField;
            }
            set {
                this.ID_NOTA_FISCALField = value;
            }
        }
        
        /// <summary>
        /// Held separately from VALOR_ISS, and neither is derived from the other in this class.
        /// Both values come straight from their own elements.
        /// </summary>
        public string VALOR_ISS_RET {
            get {
                return this.VALOR_ISS_RETField;
            }
            set {
                this.VALOR_ISS_RETField = value;
            }
        }
        
        public string ALIQ_RET {
            get {
                return this.ALIQ_RETField;
            }
            set {
                this.ALIQ_RETField = value;
            }
        }
        
        public string DESCONTO_RET {
            get {
                return this.DESCONTO_RETField;
            }
            set {
                this.DESCONTO_RETField = value;
            }
        }
        
        /// <summary>
        /// The array is read from a wrapper element ITENS whose children are each named ITEM. With
        /// IsNullable=false, a null entry is not written with xsi:nil, so null entries in memory do
        /// not appear as elements when serialized.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("ITEM", IsNullable=false)]
        public ITEM[] ITENS {
            get {
                return this.ITENSField;
            }
            set {
                this.ITENSField = value;
            }
        }
        
        /// <summary>
        /// Wrapper and child share the name DEDUCOES, so the XML nests
        /// &lt;DEDUCOES&gt;&lt;DEDUCOES&gt;…&lt;/DEDUCOES&gt;&lt;/DEDUCOES&gt;. With
        /// IsNullable=true, a child carrying xsi:nil="true" becomes a null array entry, and loops
        /// over this array must skip nulls.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("DEDUCOES", IsNullable=true)]
        public DEDUCOES[] DEDUCOES {
            get {
                return this.DEDUCOESField;
            }
            set {
                this.DEDUCOESField = value;
            }
        }
    }
    
    /// <summary>
    /// Describes one ITEM child of ITENS, keeping every value as text like NOTA_FISCAL does. No
    /// field is computed from another, so QUANTIDADE "2", VALOR_UNITARIO "10.00" and VALOR_TOTAL
    /// "25.00" all load unchanged with no consistency check.
    /// </summary>
    [System.Xml.Serialization.XmlType(AnonymousType=true)]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ITEM {
        
        /// <summary>
        /// Free text with no boolean mapping. Whatever flag values the XML uses arrive as the
        /// literal strings.
        /// </summary>
        private string TRIBUTAVELField;
        
        private string DESCRICAOField;
        
        private string QUANTIDADEField;
        
        private string VALOR_UNITARIOField;
        
        private string VALOR_TOTALField;
        
        private string DEDUCAOField;
        
        /// <summary>
        /// Kept independent of the NOTA_FISCAL-level amounts. Nothing sums item values into the
        /// parent or compares them with it.
        /// </summary>
        private string VALOR_ISS_UNITARIOField;
        
        public string TRIBUTAVEL {
            get {
                return this.TRIBUTAVELField;
            }
            set {
                this.TRIBUTAVELField = value;
            }
        }
        
        public string DESCRICAO {
            get {
                return this.DESCRICAOField;
            }
            set {
                this.DESCRICAOField = value;
            }
        }
        
        public string QUANTIDADE {
            get {
                return this.QUANTIDADEField;
            }
            set {
                this.QUANTIDADEField = value;
            }
        }
        
        public string VALOR_UNITARIO {
            get {
                return this.VALOR_UNITARIOField;
            }
            set {
                this.VALOR_UNITARIOField = value;
            }
        }
        
        public string VALOR_TOTAL {
            get {
                return this.VALOR_TOTALField;
            }
            set {
                this.VALOR_TOTALField = value;
            }
        }
        
        public string DEDUCAO {
            get {
                return this.DEDUCAOField;
            }
            set {
                this.DEDUCAOField = value;
            }
        }
        
        public string VALOR_ISS_UNITARIO {
            get {
                return this.VALOR_ISS_UNITARIOField;
            }
            set {
                this.VALOR_ISS_UNITARIOField = value;
            }
        }
    }
    
    /// <summary>
    /// Describes one entry of the DEDUCOES array, following the same all-string convention. An
    /// entry may itself be null when the XML marks it nil.
    /// </summary>
    [System.Xml.Serialization.XmlType(AnonymousType=true)]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DEDUCOES {
        
        /// <summary>
        /// Free text, so any category codes it carries must be compared as exact strings by the
        /// code that uses them.
        /// </summary>
        private string DEDUCAO_PORField;
        
        private string TIPO_DEDUCAOField;
        
        private string CPF_CNPJ_REFERENCIAField;
        
        private string NUMERO_NF_REFERENCIAField;

        /// <summary>
        /// A string mapped to its own element named NUMERO_NF_REFERENCIA_SPECIFIED. XmlSerializer's
        /// presence convention applies only to a bool member named exactly
        /// NUMERO_NF_REFERENCIASpecified. This field therefore neither controls nor reflects
        /// whether NUMERO_NF_REFERENCIA is written or read.
        /// </summary>
        private string NUMERO_NF_REFERENCIA_SPECIFIEDField;

        private string VALOR_TOTAL_REFERENCIAField;

        /// <summary>
        /// Behaves like NUMERO_NF_REFERENCIA_SPECIFIEDField: a separate string element with no
        /// effect on whether VALOR_TOTAL_REFERENCIA is emitted.
        /// </summary>
        private string VALOR_TOTAL_REFERENCIA_SPECIFIEDField;
        
        /// <summary>
        /// Stored side by side with VALOR_DEDUZIRField. Both may be filled, and nothing in this
        /// class chooses between them or computes one from the other.
        /// </summary>
        private string PERCENTUAL_DEDUZIRField;
        
        private string VALOR_DEDUZIRField;
        
        public string DEDUCAO_POR {
            get {
                return this.DEDUCAO_PORField;
            }
            set {
                this.DEDUCAO_PORField = value;
            }
        }
        
        public string TIPO_DEDUCAO {
            get {
                return this.TIPO_DEDUCAOField;
            }
            set {
                this.TIPO_DEDUCAOField = value;
            }
        }
        
        public string CPF_CNPJ_REFERENCIA {
            get {
                return this.CPF_CNPJ_REFERENCIAField;
            }
            set {
                this.CPF_CNPJ_REFERENCIAField = value;
            }
        }
        
        public string NUMERO_NF_REFERENCIA {
            get {
                return this.NUMERO_NF_REFERENCIAField;
            }
            set {
                this.NUMERO_NF_REFERENCIAField = value;
            }
        }

        /// <summary>
        /// Setting this to "true" changes nothing about NUMERO_NF_REFERENCIA. The value is
        /// serialized only as the text of its own element.
        /// </summary>
        public string NUMERO_NF_REFERENCIA_SPECIFIED {
            get {
                return this.NUMERO_NF_REFERENCIA_SPECIFIEDField;
            }
            set {
                this.NUMERO_NF_REFERENCIA_SPECIFIEDField = value;
            }
        }

        public string VALOR_TOTAL_REFERENCIA {
            get {
                return this.VALOR_TOTAL_REFERENCIAField;
            }
            set {
                this.VALOR_TOTAL_REFERENCIAField = value;
            }
        }

        public string VALOR_TOTAL_REFERENCIA_SPECIFIED {
            get {
                return this.VALOR_TOTAL_REFERENCIA_SPECIFIEDField;
            }
            set {
                this.VALOR_TOTAL_REFERENCIA_SPECIFIEDField = value;
            }
        }
        
        public string PERCENTUAL_DEDUZIR {
            get {
                return this.PERCENTUAL_DEDUZIRField;
            }
            set {
                this.PERCENTUAL_DEDUZIRField = value;
            }
        }
        
        public string VALOR_DEDUZIR {
            get {
                return this.VALOR_DEDUZIRField;
            }
            set {
                this.VALOR_DEDUZIRField = value;
            }
        }
    }

    /// <summary>
    /// DSF
    /// </summary>
    public class DsfLoteNfse : IXmlNfseLote
    {
        /// <summary>
        /// Logger
        /// </summary>
        public static readonly ILog Log = LogFactory.GetLog(typeof(DsfLoteNfse).Name);

        /// <summary>
        /// NOTAS_FISCAIS
        /// </summary>
        private NOTAS_FISCAIS _NOTAS_FISCAIS;

        /// <summary>
        /// Xml Type
        /// </summary>
        public XmlTypeEnum XmlType => XmlTypeEnum.NfSe;

        /// <summary>
        /// RootTag
        /// </summary>
        public string RootTag => "NOTAS_FISCAIS";

        /// <summary>
        /// XmlString
        /// </summary>
        public string XmlString { get; set; }

        /// <summary>
        /// ListaDeNotas
        /// </summary>
        public IXmlNfse[] ListaDeNotas {
            // Builds the list anew on every read from the state Deserializer stored. With
            // _NOTAS_FISCAIS still null, this getter throws NullReferenceException, and a null
            // NOTA_FISCAL collection makes Select throw ArgumentNullException.
            get
            {
                // Wraps each NOTA_FISCAL in a new DsfNotasDoLote and casts it to IXmlNfse, keeping
                // source order. For example, three NOTA_FISCAL elements give a three-element
                // array, and an empty collection gives an empty array. Two reads return distinct
                // arrays holding distinct wrappers, so reference comparisons across reads fail.
                return _NOTAS_FISCAIS.NOTA_FISCAL.Select(notaFiscal => new DsfNotasDoLote(notaFiscal)).Cast<IXmlNfse>().ToList().ToArray();
            }
            // The setter discards whatever is assigned. The list can change only by setting
            // XmlString and calling Deserializer again.
            set { }
        }

        /// <summary>
        /// Deserializer
        /// </summary>
        public void Deserializer()
        {
            // The message formats this, and since the class inherits object's ToString, the log
            // names the type rather than any content.
            Log.DebugFormat("[INICIO] DESERIALIZANDO {0}", this);
            // This is the only writer of _NOTAS_FISCAIS, and the assignment happens after
            // GetObject returns. If conversion throws, the previous result stays and the FIM line
            // is not logged. Calling again after changing XmlString replaces the earlier batch.
            this._NOTAS_FISCAIS = XmlString.GetObject<NOTAS_FISCAIS>();
            Log.DebugFormat("[FIM] DESERIALIZANDO {0}", this);
        }

        /// <summary>
        /// IsValidXml
        /// </summary>
        /// <returns></returns>
        public bool IsValidXml()
        {
            // Checks only that XmlString parses as XML and contains an element named
            // NOTAS_FISCAIS. It neither deserializes nor inspects children, so true does not
            // guarantee that Deserializer will succeed.
            try
            {
                Log.DebugFormat("Lendo XML Document : {0}", this);
                // A fresh document is built on each call, and nothing is cached. Every call
                // re-parses the whole string, and the parsed tree is not reused by Deserializer.
                var xDoc = new XmlDocument();
                // Malformed text, an empty string or a null XmlString makes LoadXml throw. The
                // catch below turns that into false instead of letting it propagate.
                xDoc.LoadXml(XmlString);

                // GetElementsByTagName searches the whole tree by qualified name, not just the
                // root. So <LOTE><NOTAS_FISCAIS/></LOTE> passes, while a prefixed ns:NOTAS_FISCAIS
                // does not match. The literal repeats RootTag's value, and changing one does not
                // change the other.
                var nodeList = xDoc.GetElementsByTagName("NOTAS_FISCAIS");

                // One or more matches gives true. A well-formed document with no NOTAS_FISCAIS
                // element anywhere gives false and logs nothing.
                return nodeList.Count > 0;
            }
            catch (System.Exception err)
            {
                // Writes the entire XmlString to the Info log, so a large batch that fails to
                // parse produces a log entry of the same size.
                Log.InfoFormat("{0} não é um arquivo Xml", XmlString);
                // Every parse failure is logged at Fatal level with the exception attached, even
                // though the method only returns false and the caller can continue with other
                // input.
                Log.Fatal("Erro: " + err.Message, err);
                return false;
            }
        }

    }
}
