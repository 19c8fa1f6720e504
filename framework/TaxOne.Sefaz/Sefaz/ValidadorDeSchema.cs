/*
 * A message is validated against a named XSD in the schema folder that UrlDoServicos reports.
 * Nothing is checked when no folder is configured. Compiled schema sets are cached per file path,
 * and every error found is gathered into one exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Schema;

namespace TaxOne.Sefaz
{
    public interface IValidadorDeSchema
    {
        void Validar(XmlDocument documento, string arquivoXsd);
    }

    // Valida uma mensagem pelo XSD oficial do seu leiaute (enviNFe_v4.00.xsd, envEvento_v1.00.xsd, ...), tirado
    // da pasta indicada no ServicosDaSefaz.xml; sem essa pasta o XML vai sem validação (a SEFAZ valida de novo).
    public class ValidadorDeSchema : IValidadorDeSchema
    {
        /// <summary>
        /// Shared by all instances and guarded by the lock, so each XSD file is compiled only once
        /// per process.
        /// </summary>
        private static readonly Dictionary<string, XmlSchemaSet> _schemas = new Dictionary<string, XmlSchemaSet>();

        public void Validar(XmlDocument documento, string arquivoXsd)
        {
            var pasta = UrlDoServicos.PastaDosSchemas();
            if (pasta == null)
                return;

            // A configured folder without the named XSD throws, while a missing folder setting
            // skips validation.
            var caminho = Path.Combine(pasta, arquivoXsd);
            if (!File.Exists(caminho))
                throw new FileNotFoundException($"Schema [{arquivoXsd}] não encontrado em [{pasta}].", caminho);

            XmlSchemaSet schemas;
            lock (_schemas)
            {
                if (!_schemas.TryGetValue(caminho, out schemas))
                {
                    // The resolver lets xs:include and xs:import paths inside the XSD resolve
                    // relative to its own file.
                    schemas = new XmlSchemaSet { XmlResolver = new XmlUrlResolver() };
                    schemas.Add(null, caminho);
                    schemas.Compile();
                    _schemas[caminho] = schemas;
                }
            }

            var erros = new List<string>();
            // A reparsed copy is validated, so the caller's document is left unchanged.
            var copia = new XmlDocument();
            copia.LoadXml(documento.OuterXml);
            copia.Schemas = schemas;
            // The handler records both errors and warnings without stopping, and any recorded
            // entry fails the validation.
            copia.Validate((s, e) => erros.Add(e.Message));
            if (erros.Count > 0)
                throw new XmlSchemaValidationException("Falha na validação do XML pelo schema [" + arquivoXsd + "]:\n" + string.Join("\n", erros));
        }
    }
}
