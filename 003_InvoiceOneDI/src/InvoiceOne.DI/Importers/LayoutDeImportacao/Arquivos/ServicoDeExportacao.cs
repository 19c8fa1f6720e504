/*
 * Moves an import layout between its database model and a portable XML file, in both directions.
 * Exportar maps the layout and its four child lists (fields, tags, municipalities, user fields)
 * into the LayoutDeImportacaoXsd classes as strings, serializes them and writes the file. Importar
 * reads such a file back, maps it into a new LayoutDeImportacaoDfe and hands it to the infra
 * service. Each child mapper is overloaded by direction: the List overload builds arrays for
 * export, and the array overload builds lists for import. On import, ids and dates are not taken
 * from the file.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using TaxOne.Tipos;
using InvoiceOne.DI.Processes;
using Nampula.DI;
using TaxOne.DI.Helpers;

namespace InvoiceOne.DI.Importers.LayoutDeImportacao.Arquivos
{
    public class ServicoDeExportacao
    {
        /// <summary>
        /// Receives the layout that Importar builds.
        /// </summary>
        private readonly ServicoDoLayoutDeImportacaoInfra _servicoInfra = new ServicoDoLayoutDeImportacaoInfra();

        public string Exportar(LayoutDeImportacaoDfe layout, string nomeArquivo)
        {
            // GetByKey runs on the passed layout before any field is read, so the file holds the
            // values the layout has after that call.
            layout.GetByKey();

            var conteudoString = ObterXml(layout);
            // Written as UTF-8 without a byte order mark; a file already at that path is
            // overwritten.
            File.WriteAllText(nomeArquivo, conteudoString, new System.Text.UTF8Encoding(false));
            return nomeArquivo;
        }

        private string ObterXml(LayoutDeImportacaoDfe layoutDfe)
        {
            // Scalar fields become strings through To<string>(), and the child lists go through
            // the List overloads below. Serialize then removes the xsd and xsi namespace
            // attributes and returns the XML on one unindented line.
            return new LayoutDeImportacaoXsd()
            {
                Id = layoutDfe.Id.To<string>(),
                Descricao = layoutDfe.Descricao,
                VersaoLayout = layoutDfe.VersaoLayout,
                CodigoLayout = layoutDfe.CodigoLayout,
                MultiplosItens = layoutDfe.MultiplosItens.To<string>(),
                Modelo = layoutDfe.Modelo,
                TagPadrao = layoutDfe.TagPadrao,
                TagItemPadrao = layoutDfe.TagItemPadrao,
                Inativo = layoutDfe.Inativo.To<string>(),
                Xml = layoutDfe.Xml,
                DateAdd = layoutDfe.DateAdd.To<string>(),
                Usuario = layoutDfe.Usuario,
                Maquina = layoutDfe.Maquina,
                DataUltimaAlteracao = layoutDfe.DataUltimaAlteracao.To<string>(),
                CamposDoLayout = ObterCamposDoLayout(layoutDfe.CamposDoLayoutDfe),
                TagsDoLayout = ObterTagsDoLayout(layoutDfe.TagsDoLayoutDfe),
                MunicipiosDoLayout = ObterMunicipiosDoLayout(layoutDfe.MunicipiosDoLayoutDfe),
                CamposDeUsuarioDoLayout = ObterCamposDeUsuarioDoLayout(layoutDfe.CamposDeUsuarioDoLayoutDfe)
            }.Serialize();
        }

        /// <summary>
        /// Keeps the order and count of the list, so an empty list gives an empty array. The
        /// foreach needs the list to be non-null.
        /// </summary>
        private LayoutDeImportacaoXsdCampos[] ObterCamposDoLayout(List<LayoutDeImportacaoCampos> camposDoLayoutDfe)
        {
            var arrayCampos = new List<LayoutDeImportacaoXsdCampos>();
            foreach (var campo in camposDoLayoutDfe)
            {
                arrayCampos.Add(new LayoutDeImportacaoXsdCampos()
                {
                    Id = campo.Id.To<string>(),
                    LayoutId = campo.LayoutId.To<string>(),
                    Campo = campo.Campo,
                    Caminho = campo.Caminho
                });
            }
            return arrayCampos.ToArray();
        }

        private LayoutDeImportacaoXsdTags[] ObterTagsDoLayout(List<LayoutDeImportacaoTag> tagsDoLayoutDfe)
        {
            var arrayCampos = new List<LayoutDeImportacaoXsdTags>();
            foreach (var tag in tagsDoLayoutDfe)
            {
                arrayCampos.Add(new LayoutDeImportacaoXsdTags()
                {
                    Id = tag.Id.To<string>(),
                    LayoutId = tag.LayoutId.To<string>(),
                    Tag = tag.Tag,
                });
            }
            return arrayCampos.ToArray();
        }

        /// <summary>
        /// Ibge is written as text here and turned back into an int with To&lt;int&gt;() on import.
        /// </summary>
        private LayoutDeImportacaoXsdMunicipios[] ObterMunicipiosDoLayout(List<LayoutDeImportacaoMunicipios> municipiosDoLayoutDfe)
        {
            var arrayCampos = new List<LayoutDeImportacaoXsdMunicipios>();
            foreach (var municipio in municipiosDoLayoutDfe)
            {
                arrayCampos.Add(new LayoutDeImportacaoXsdMunicipios()
                {
                    Id = municipio.Id.To<string>(),
                    LayoutId = municipio.LayoutId.To<string>(),
                    Ibge = municipio.Ibge.To<string>(),
                    Descricao = municipio.Descricao
                });
            }
            return arrayCampos.ToArray();
        }

        /// <summary>
        /// Tabela is written as text here and turned back into an int with To&lt;int&gt;() on
        /// import.
        /// </summary>
        private LayoutDeImportacaoXsdCamposDeUsuario[] ObterCamposDeUsuarioDoLayout(List<LayoutDeImportacaoCampoDeUsuario> camposDeUsuarioDoLayoutDfe)
        {
            var arrayUserCampoDeUsuario = new List<LayoutDeImportacaoXsdCamposDeUsuario>();
            foreach (var campoDeUsuario in camposDeUsuarioDoLayoutDfe)
            {
                arrayUserCampoDeUsuario.Add(new LayoutDeImportacaoXsdCamposDeUsuario()
                {
                    Id = campoDeUsuario.Id.To<string>(),
                    LayoutId = campoDeUsuario.LayoutId.To<string>(),
                    Tabela = campoDeUsuario.Tabela.To<string>(),
                    NomeCampo = campoDeUsuario.NomeCampo,
                    CaminhoXml = campoDeUsuario.CaminhoXml,
                });
            }
            return arrayUserCampoDeUsuario.ToArray();
        }

        public void Importar(string nomeArquivo)
        {
            // The text returned by FileService.ReadWithEncoding is turned into UTF-8 bytes by
            // Deserialize and read by XmlSerializer into the XSD classes.
            var xmlLayout = FileService.ReadWithEncoding(nomeArquivo);
            var objetoXmlLayout = xmlLayout.Deserialize<LayoutDeImportacaoXsd>();

            // Only the exact string "True" sets MultiplosItens or Inativo; "true", "1" or an empty
            // value gives false. Id is not copied. DateAdd and DataUltimaAlteracao come from the
            // server date with the time removed, so the file's values for those fields are
            // ignored.
            var layoutDfe =
                new LayoutDeImportacaoDfe()
                {
                    Descricao = objetoXmlLayout.Descricao,
                    VersaoLayout = objetoXmlLayout.VersaoLayout,
                    CodigoLayout = objetoXmlLayout.CodigoLayout,
                    MultiplosItens = objetoXmlLayout.MultiplosItens == "True" ? true : false,
                    Modelo = objetoXmlLayout.Modelo,
                    TagPadrao = objetoXmlLayout.TagPadrao,
                    TagItemPadrao = objetoXmlLayout.TagItemPadrao,
                    Inativo = objetoXmlLayout.Inativo == "True" ? true : false,
                    Xml = objetoXmlLayout.Xml,
                    DateAdd = DataBaseAdapter.GetServerDate().Date,
                    Usuario = objetoXmlLayout.Usuario,
                    Maquina = objetoXmlLayout.Maquina,
                    DataUltimaAlteracao = DataBaseAdapter.GetServerDate().Date,
                    CamposDoLayoutDfe = ObterCamposDoLayout(objetoXmlLayout.CamposDoLayout),
                    TagsDoLayoutDfe = ObterTagsDoLayout(objetoXmlLayout.TagsDoLayout),
                    MunicipiosDoLayoutDfe = ObterMunicipiosDoLayout(objetoXmlLayout.MunicipiosDoLayout),
                    CamposDeUsuarioDoLayoutDfe = ObterCamposDeUsuarioDoLayout(objetoXmlLayout.CamposDeUsuarioDoLayout)
                };

            // The built layout and its four child lists are passed to the infra service in a
            // single call.
            _servicoInfra.CriarNovoLayout(layoutDfe);
        }

        /// <summary>
        /// The import overloads copy only the content fields; Id and LayoutId from the file are
        /// left at their defaults on the new objects.
        /// </summary>
        private List<LayoutDeImportacaoCampos> ObterCamposDoLayout(LayoutDeImportacaoXsdCampos[] camposDoLayout)
        {
            var listaCampos = new List<LayoutDeImportacaoCampos>();
            foreach (var campo in camposDoLayout)
            {
                var novoCampo = new LayoutDeImportacaoCampos()
                {
                    Campo = campo.Campo,
                    Caminho = campo.Caminho
                };
                listaCampos.Add(novoCampo);
            }
            return listaCampos;
        }

        private List<LayoutDeImportacaoTag> ObterTagsDoLayout(LayoutDeImportacaoXsdTags[] tagsDoLayout)
        {
            var listaCampos = new List<LayoutDeImportacaoTag>();
            foreach (var campo in tagsDoLayout)
            {
                var novoCampo = new LayoutDeImportacaoTag()
                {
                    Tag = campo.Tag
                };
                listaCampos.Add(novoCampo);
            }
            return listaCampos;
        }

        /// <summary>
        /// Ibge is converted from text back to int with To&lt;int&gt;().
        /// </summary>
        private List<LayoutDeImportacaoMunicipios> ObterMunicipiosDoLayout(LayoutDeImportacaoXsdMunicipios[] municipiosDoLayout)
        {
            var listaTags = new List<LayoutDeImportacaoMunicipios>();
            foreach (var municipio in municipiosDoLayout)
            {
                var novoMunicipio = new LayoutDeImportacaoMunicipios()
                {
                    Ibge = municipio.Ibge.To<int>(),
                    Descricao = municipio.Descricao
                };
                listaTags.Add(novoMunicipio);
            }
            return listaTags;
        }

        /// <summary>
        /// Tabela is converted from text back to int with To&lt;int&gt;(), while NomeCampo and
        /// CaminhoXml are copied as they are.
        /// </summary>
        private List<LayoutDeImportacaoCampoDeUsuario> ObterCamposDeUsuarioDoLayout(LayoutDeImportacaoXsdCamposDeUsuario[] camposDeUsuarioDoLayout)
        {
            var listaTags = new List<LayoutDeImportacaoCampoDeUsuario>();
            foreach (var campoDeUsuario in camposDeUsuarioDoLayout)
            {
                var novoMunicipio = new LayoutDeImportacaoCampoDeUsuario()
                {
                    Tabela = campoDeUsuario.Tabela.To<int>(),
                    NomeCampo = campoDeUsuario.NomeCampo,
                    CaminhoXml = campoDeUsuario.CaminhoXml
                };
                listaTags.Add(novoMunicipio);
            }
            return listaTags;
        }
    }
}
