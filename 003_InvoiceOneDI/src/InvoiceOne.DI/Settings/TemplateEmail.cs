/*
 * Maps one row of the TemplateEmail table to a TableAdapter entity holding e-mail subject and body
 * texts for a document, for an event and for a correction letter (Carta de Correção), plus two
 * default flags and an added date. Each column lives in a private TableAdapterField, and every
 * public property reads or writes that field, so the properties hold no state of their own. A
 * record can be loaded by key, copied from another instance, or filled from the row flagged
 * IsDefaultInvent. VerifyFields requires all seven text fields before use. Static helpers build a
 * fixed HTML layout and fill its title and subtitle tokens, leaving the curly-brace document
 * tokens for later substitution.
 */
using Nampula.DI;
using System;
using System.Data;
using System.Linq;
using System.Text;

namespace InvoiceOne.DI.Settings
{
    public class TemplateEmail : TableAdapter
    {
        /// <summary>
        /// Holds the table name that both constructors pass to the base.
        /// </summary>
        public struct Definition
        {
            public static readonly string TableName = "TemplateEmail";
        }

        /// <summary>
        /// Column names used to build each field and, in FillTemplateDefault, to look up the
        /// IsDefaultInvent column in Collumns, so changing a value here changes the column name
        /// both refer to.
        /// </summary>
        public struct FieldsName
        {
            public static readonly string Id = "Id";
            public static readonly string TemplateName = "TemplateName";
            public static readonly string TitleEmail = "TitleEmail";
            public static readonly string TitleEmailEvent = "TitleEmailEvent";
            public static readonly string BodyEmail = "BodyEmail";
            public static readonly string BodyEmailEvent = "BodyEmailEvent";
            public static readonly string TitleEmailEventCce = "TitleEmailEventCce";
            public static readonly string BodyEmailEventCce = "BodyEmailEventCce";
            public static readonly string IsDefault = "IsDefault";
            public static readonly string IsDefaultInvent = "IsDefaultInvent";
            public static readonly string DataAdicao = "DataAdicao";
        }

        /// <summary>
        /// Display labels paired with each column name in the field constructors; Id, TemplateName
        /// and DataAdicao reuse the column name as their label.
        /// </summary>
        public struct FieldsDescription
        {
            public static readonly string Id = "Id";
            public static readonly string TemplateName = "TemplateName";
            public static readonly string TitleEmail = "Titulo do E-mail";
            public static readonly string BodyEmail = "Corpo do E-mail";
            public static readonly string TitleEmailEvent = "Titulo do Email para eventos";
            public static readonly string BodyEmailEvent = "Corpo do E-mail para eventos";
            public static readonly string TitleEmailEventCce = "Titulo do E-mail para Carta de Correção";
            public static readonly string BodyEmailEventCce = "Corpo do E-mail para Carta de Correção";
            public static readonly string IsDefault = "Modelo Padrão";
            public static readonly string IsDefaultInvent = "Modelo padrão da Quillsoft";
            public static readonly string DataAdicao = "DataAdicao";
        }

        #region Atributos
        /// <summary>
        /// Id is the only field declared with DbType.Int32 and the extra arguments 11, 0, true,
        /// true. The constructors name it as InicialFieldName, and GetByKey(int) sets it before the
        /// lookup.
        /// </summary>
        private TableAdapterField m_Id = new TableAdapterField(FieldsName.Id, FieldsDescription.Id, DbType.Int32, 11, 0, true, true);
        /// <summary>
        /// The text fields differ only in their numeric argument: 100 for the template name, 500
        /// for each subject and 4000 for each body. VerifyFields checks only that they are not
        /// blank, not these sizes.
        /// </summary>
        private TableAdapterField m_TemplateName = new TableAdapterField(FieldsName.TemplateName, FieldsDescription.TemplateName, 100);
        private TableAdapterField m_TitleEmail = new TableAdapterField(FieldsName.TitleEmail, FieldsDescription.TitleEmail, 500);
        private TableAdapterField m_TitleEmailEvent = new TableAdapterField(FieldsName.TitleEmailEvent, FieldsDescription.TitleEmailEvent, 500);
        private TableAdapterField m_BodyEmail = new TableAdapterField(FieldsName.BodyEmail, FieldsDescription.BodyEmail, 4000);
        private TableAdapterField m_BodyEmailEvent = new TableAdapterField(FieldsName.BodyEmailEvent, FieldsDescription.BodyEmailEvent, 4000);

        /// <summary>
        /// The correction-letter pair mirrors the event pair in its sizes and is required by
        /// VerifyFields in the same way.
        /// </summary>
        private TableAdapterField m_TitleEmailEventCce = new TableAdapterField(FieldsName.TitleEmailEventCce, FieldsDescription.TitleEmailEventCce, 500);
        private TableAdapterField m_BodyEmailEventCce = new TableAdapterField(FieldsName.BodyEmailEventCce, FieldsDescription.BodyEmailEventCce, 4000);

        /// <summary>
        /// IsDefault and IsDefaultInvent are separate flags; only IsDefaultInvent is used as a
        /// filter in this class, by FillTemplateDefault.
        /// </summary>
        private TableAdapterField m_IsDefault = new TableAdapterField(FieldsName.IsDefault, FieldsDescription.IsDefault, DbType.Boolean);
        private TableAdapterField m_IsDefaultInvent = new TableAdapterField(FieldsName.IsDefaultInvent, FieldsDescription.IsDefaultInvent, DbType.Boolean);
        private TableAdapterField m_DataAdicao = new TableAdapterField(FieldsName.DataAdicao, FieldsDescription.DataAdicao, DbType.DateTime);
        #endregion
        /// <summary>
        /// Passes false to the base and sets InicialValue and InicialFieldName; unlike the other
        /// constructor, it does not assign DBName.
        /// </summary>
        public TemplateEmail() : base(Definition.TableName, false)
        {
            InicialValue = true;
            InicialFieldName = FieldsName.Id;
        }

        /// <summary>
        /// Same setup as the parameterless constructor, except that DBName is assigned from the
        /// argument before InicialValue and InicialFieldName are set.
        /// </summary>
        public TemplateEmail(string dbName) : base(Definition.TableName, false)
        {
            DBName = dbName;
            InicialValue = true;
            InicialFieldName = FieldsName.Id;
        }
        /// <summary>
        /// Sets Id and delegates to the inherited parameterless GetByKey, returning its result
        /// unchanged. Id keeps the given value even when that call returns false.
        /// </summary>
        public bool GetByKey(int id)
        {
            Id = id;
            return GetByKey();
        }

        /// <summary>
        /// Checks the seven text properties in a fixed order: name, subject, body, event subject,
        /// event body, correction subject, correction body. It throws a plain Exception with a
        /// Portuguese message for the first one that is null, empty or whitespace only, so a caller
        /// learns of one missing field at a time. For example, a template with a name but a blank
        /// subject fails on the subject even if every body is also blank. Id, both flags and
        /// DataAdicao are not checked.
        /// </summary>
        public void VerifyFields()
        {
            if (string.IsNullOrWhiteSpace(TemplateName))
            {
                throw new Exception("Informe o nome do template personalizado.");
            }

            if (string.IsNullOrWhiteSpace(TitleEmail))
            {
                throw new Exception("Informe o assunto do e-mail personalizado.");
            }

            if (string.IsNullOrWhiteSpace(BodyEmail))
            {
                throw new Exception("Informe a mensagem do e-mail personalizada.");
            }

            if (string.IsNullOrWhiteSpace(TitleEmailEvent))
            {
                throw new Exception("Informe o assunto do e-mail personalizado do evento.");
            }

            if (string.IsNullOrWhiteSpace(BodyEmailEvent))
            {
                throw new Exception("Informe a mensagem do e-mail personalizada do evento.");
            }

            if (string.IsNullOrWhiteSpace(TitleEmailEventCce))
            {
                throw new Exception("Informe o assunto do e-mail personalizado da Carta de Correção.");
            }

            if (string.IsNullOrWhiteSpace(BodyEmailEventCce))
            {
                throw new Exception("Informe a mensagem do e-mail personalizada da Carta de Correção.");
            }
        }

        /// <summary>
        /// Returns the shared layout with its two heading tokens replaced. With isEvent false you
        /// get the automatic invoice-sending title and a subtitle about the attached XML; with true
        /// you get the event-registration title and subtitle. Curly-brace tokens such as
        /// {EmiRazaoSocial}, {NumeroNfe} and {ValorTotalNfe} are left in place for the caller to
        /// fill.
        /// </summary>
        public static string GetTemplateDefaultApi(bool isEvent)
        {
            var template = ObterLayoutPadraoApi();

            // EnvDocTitle is not a substring of EnvDocSubTitle, so replacing the title first
            // leaves the subtitle token intact for the second Replace. The invoice title text
            // carries a raw <br>, which lands inside the h1 as markup.
            template = !isEvent
                ? template.Replace("EnvDocTitle", "Envio Automático de<br>Nota Fiscal Eletrônica - NFe").Replace(
                    "EnvDocSubTitle",
                    "Prezado Cliente, Você está recebendo em anexo o arquivo XML referente a um(a) Nota Fiscal Eletrônica. Abaixo você tem mais detalhes sobre o documento.")
                : template.Replace("EnvDocTitle", "Notificação de Registro de Evento - NFe").Replace(
                    "EnvDocSubTitle", "Um Evento Fiscal foi registrado para a Nota Fiscal Eletrônica abaixo discriminada:");

            return template;
        }

        /// <summary>
        /// Same as GetTemplateDefaultApi, but with the correction-letter title and subtitle. There
        /// is no flag because the layout is shared and only the two heading tokens change.
        /// </summary>
        public static string GetTemplateDefaultApiCce()
        {
            var template = ObterLayoutPadraoApi();

            template = template.Replace("EnvDocTitle", "Notificação de Carta de Correção - NFe").Replace(
                "EnvDocSubTitle", "Seguem em anexo os documentos referentes à Carta de Correção da sua NF-e.");

            return template;
        }

        /// <summary>
        /// Returns one verbatim string literal, so every call yields the same text. Inside it, each
        /// doubled quote is the verbatim-string escape for a single double-quote character.
        /// </summary>
        private static string ObterLayoutPadraoApi()
        {
            // The style block sits inside the outer div, and the table is 580px wide. The tokens
            // are EnvDocTitle and EnvDocSubTitle, plus {EmiRazaoSocial}, {EmiCnpjCpf},
            // {DesRazaoSocial}, {DesCnpjCpf}, {NumeroNfe}, {SerieNfe} and {ValorTotalNfe}. A token
            // renamed here must also be renamed in the code that substitutes it.
            return @"<div>
                             <style>
                                 table {
                                     border: 1px solid rgb(173 165 165);
                                     padding: 10px;
                                     font-family: ""Roboto Condensed"", Helvetica, Arial, sans-serif;
                                     color: #333;
                                     font-weight: 300;
                                 }

                                 h1 {
                                     margin-bottom: 20px;
                                     text-align: center;
                                     font-family: ""Open Sans Condensed"", Helvetica, ""Helvetica Neue"", Arial,        sans-  serif;
                                     color: #444;
                                     font-size: 26px;
                                     font-weight: 300;
                                 }

                                 span.small-blue {
                                     font-size: 10px;
                                     color: #348eda;
                                 }

                                 span.large-gray {
                                     font-size: 14px;
                                     color: #666;
                                 }

                                 span.center-bold-gray,
                                 span.center-gray {
                                     font-size: 15px;
                                     color: #666;
                                 }

                                 span.center-bold-gray {
	                            		margin-top:1rem;
                                     text-align: center;
                                     font-weight: bold;
                                 }

                                 span.medium-blue {
                                     font-size: 16px;
                                     color: #348eda;
                                 }

                                 span.small-note {
                                     font-size: 9px;
                                     text-align: right;
                                     color: #666;
                                 }

                                 a {
                                     color: #348eda;
                                     text-decoration: none;
                                 }

                                 p.warning {
                                     color: #000;
                                     text-align: center;
                                 }

                                 p.warning span {
                                     font-weight: bold;
                                 }

                                 td[align=""center""] span,
                                 td[align=""center""] p,
                                 td[align=""right""] span {
                                     text-align: right;
                                     font-size: 9px;
                                     color: rgb(174, 174, 174) !important;
                                 }
                             </style>
                             <table width=""580px"">
                                 <tbody>
                                     <tr>
                                         <td>
                                             <h1>EnvDocTitle</h1>
                                             <p>EnvDocSubTitle</p>
                                             <br>
                                             <span class=""small-blue"">EMITENTE</span>
                                             <br>
                                             <span class=""large-gray"">
                                                 <strong>
                                                     <span>{EmiRazaoSocial}</span> - CPF/CNPJ <span>{EmiCnpjCpf}    </  span>
                                                 </strong>
                                             </span>
                                             <br>
                                             <span class=""small-blue"">DESTINATÁRIO</span>
                                             <br>
                                             <span class=""large-gray"">
                                                 <strong>
                                                     <span>{DesRazaoSocial}</span> - CNPJ/CPF <span>{DesCnpjCpf}    </  span>
                                                 </strong>
                                             </span>
                                             <br>
                                             <span class=""small-blue"">NÚMERO - SÉRIE</span>
                                             <br>
                                             <span class=""large-gray"">
                                                 <strong>
                                                     <span>{NumeroNfe}/{SerieNfe}</span>
                                                 </strong>
                                             </span>
                                             <br>
                                             <span class=""small-blue"">VALOR</span>
                                             <br>
                                             <span class=""large-gray"">
                                                 <strong>
                                                     <span>{ValorTotalNfe}</span>
                                                 </strong>
                                             </span>
                                             <br><br>
                                         </td>
                                     </tr>
                                     <tr>
                                         <td align=""center"">
                                             <p style=""margin-top:1rem; margin-bottom: 1rem;"">
                                                 <span class=""center-bold-gray"">Esse é um e-mail automático. Não é necessário respondê-lo.</span>
                                                 <br>
                                                 <span class=""center-gray"">Em caso de dúvidas, entre em contato diretamente com o Emitente da NFe.</span>
                                             </p>
                                         </td>
                                     </tr>
                                     <tr>
                                         <td>
                                             <span class=""medium-blue"">Saiba como consultar o status da sua Nota Fiscal Eletrônica</span>
                                             <br>
                                             <span class=""large-gray"">Acesse o Portal da Nota Fiscal  Eletrônica do Ministério da Fazenda em 
                                                 <a href=""http://www.nfe.fazenda.gov.br"" class=""ms-outlook-linkify"" target=""_blank"">www.nfe.fazenda.gov.br</a> e clique em <span  style=""font-weight:bold"">Consultar NFe Completa</span>. Digite a chave  de acesso informada acima e clique em ""Consultar"" para     visualizar todas as  informações da NFe e se ela está autorizada.
                                             </span>
                                             <br><br>
                                             <p class=""warning"">
                                                 <span>ATENÇÃO</span><br>
                                                 Nunca clique em links desconhecidos recebidos por email.
                                             </p>
                                             <br>
                                         </td>
                                     </tr>
                                     <tr>
                                         <td align=""right"">
                                             <span class=""small-note"">NF-e emitida pelo software 
                                                 <a href=""https://quillsoft.example/"" data-auth=""NotApplicable"" rel=""noopener noreferrer"">TaxPlus NFe</a>
                                             </span>
                                         </td>
                                     </tr>
                                 </tbody>
                             </table>
                            </div>
                            ";
        }

        /// <summary>
        /// Loads the template row flagged IsDefaultInvent and copies it into this instance through
        /// CopyBy, so this object takes on that row's values.
        /// </summary>
        public void FillTemplateDefault()
        {
            // The query runs over this adapter's own table with alias T0; the true argument and
            // the alias are passed to TableQuery as they stand. The Where clause matches
            // IsDefaultInvent against true, looking the column up by name in Collumns.
            var query = new TableQuery(this, true, "T0")
            {
                Where = { new QueryParam(Collumns[FieldsName.IsDefaultInvent], true) }
            };

            // FirstOrDefault takes the first row returned, and no ordering is set, so if several
            // rows carry the flag the returned order decides which one is used. With no matching
            // row it yields null, which is still passed to CopyBy.
            var template = FillCollection<TemplateEmail>(query).FirstOrDefault();
            CopyBy(template);
        }

        /// <summary>
        /// Chains to the parameterless constructor so InicialValue and InicialFieldName are set
        /// before CopyBy copies the source.
        /// </summary>
        public TemplateEmail(TemplateEmail pTemplateEmail) : this()
        {
            CopyBy(pTemplateEmail);
        }

        #region Propriedades

        /// <summary>
        /// Every property below is a thin wrapper over its TableAdapterField: setters store into
        /// Value, and getters convert with GetInt32, GetString, GetBool or GetDateTime.
        /// </summary>
        public Int32 Id
        {
            get { return m_Id.GetInt32(); }
            set { m_Id.Value = value; }
        }

        public String TitleEmail
        {
            get { return m_TitleEmail.GetString(); }
            set { m_TitleEmail.Value = value; }
        }

        public String TemplateName
        {
            get { return m_TemplateName.GetString(); }
            set { m_TemplateName.Value = value; }
        }

        public String TitleEmailEvent
        {
            get { return m_TitleEmailEvent.GetString(); }
            set { m_TitleEmailEvent.Value = value; }
        }


        public String BodyEmail
        {
            get { return m_BodyEmail.GetString(); }
            set { m_BodyEmail.Value = value; }
        }

        public String BodyEmailEvent
        {
            get { return m_BodyEmailEvent.GetString(); }
            set { m_BodyEmailEvent.Value = value; }
        }

        public String TitleEmailEventCce
        {
            get { return m_TitleEmailEventCce.GetString(); }
            set { m_TitleEmailEventCce.Value = value; }
        }

        public String BodyEmailEventCce
        {
            get { return m_BodyEmailEventCce.GetString(); }
            set { m_BodyEmailEventCce.Value = value; }
        }

        /// <summary>
        /// Marks a template as a default; unlike IsDefaultInvent, nothing in this class filters on
        /// it.
        /// </summary>
        public Boolean IsDefault
        {
            get { return m_IsDefault.GetBool(); }
            set { m_IsDefault.Value = value; }
        }

        /// <summary>
        /// The flag FillTemplateDefault filters on to choose the row it copies.
        /// </summary>
        public Boolean IsDefaultInvent
        {
            get { return m_IsDefaultInvent.GetBool(); }
            set { m_IsDefaultInvent.Value = value; }
        }

        /// <summary>
        /// Nothing in this class sets this date, so it holds only what a caller assigns or a load
        /// fills.
        /// </summary>
        public DateTime DataAdicao
        {
            get { return m_DataAdicao.GetDateTime(); }
            set { m_DataAdicao.Value = value; }
        }

        #endregion
    }
}
