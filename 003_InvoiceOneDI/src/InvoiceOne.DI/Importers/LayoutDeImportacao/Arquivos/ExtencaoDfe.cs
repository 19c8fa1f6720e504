using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace InvoiceOne.DI.Importers.LayoutDeImportacao.Arquivos
{
    public static class ExtencaoDfe
    {
        /// <summary>
        /// Retorna o XML da camada de aplicação
        /// </summary>
        public static string Serialize<T>(this T objeto) 
        {
            XElement contentRow;
            var serializer = new XmlSerializer(typeof(T));
            using (var ms = new MemoryStream())
            {
                using (TextReader tr = new StreamReader(ms, Encoding.UTF8))
                {
                    serializer.Serialize(ms, objeto);
                    ms.Position = 0;
                    contentRow = XElement.Load(tr);
                    contentRow.Attributes().Where(x => x.Name.LocalName.Equals("xsd") || x.Name.LocalName.Equals("xsi")).Remove();
                }
            }
            return XElement.Parse(contentRow.ToString()).ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// Converte o XML para o objeto da aplicação
        /// </summary>
        public static TT Deserialize<TT>(this string xml)
        {
            var objectStream = new MemoryStream(Encoding.UTF8.GetBytes(xml));
            objectStream.Seek(0, SeekOrigin.Begin);
            var serializer = new XmlSerializer(typeof(TT));
            return (TT)serializer.Deserialize(objectStream);
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class LayoutDeImportacaoXsd
    {
        public string Id;
        public string Descricao;
        public string VersaoLayout;
        public string CodigoLayout;
        public string MultiplosItens;
        public string Modelo;
        public string TagPadrao;
        public string TagItemPadrao;
        public string Inativo;
        public byte[] Xml;
        public string DateAdd;
        public string Usuario;
        public string Maquina;
        public string DataUltimaAlteracao;

        [System.Xml.Serialization.XmlArrayItemAttribute("Campos", IsNullable = false)]
        public LayoutDeImportacaoXsdCampos[] CamposDoLayout;

        [System.Xml.Serialization.XmlArrayItemAttribute("Tags", IsNullable = false)]
        public LayoutDeImportacaoXsdTags[] TagsDoLayout;

        [System.Xml.Serialization.XmlArrayItemAttribute("Municipios", IsNullable = false)]
        public LayoutDeImportacaoXsdMunicipios[] MunicipiosDoLayout;

        [System.Xml.Serialization.XmlArrayItemAttribute("CamposDeUsuario", IsNullable = false)]
        public LayoutDeImportacaoXsdCamposDeUsuario[] CamposDeUsuarioDoLayout;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class LayoutDeImportacaoXsdCampos
    {
        public string Id;
        public string LayoutId;
        public string Campo;
        public string Caminho;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class LayoutDeImportacaoXsdTags
    {
        public string Id;
        public string LayoutId;
        public string Tag;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class LayoutDeImportacaoXsdMunicipios
    {
        public string Id;
        public string LayoutId;
        public string Ibge;
        public string Descricao;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class LayoutDeImportacaoXsdCamposDeUsuario
    {
        public string Id;
        public string LayoutId;
        public string Tabela;
        public string NomeCampo;
        public string CaminhoXml;
    }
}
