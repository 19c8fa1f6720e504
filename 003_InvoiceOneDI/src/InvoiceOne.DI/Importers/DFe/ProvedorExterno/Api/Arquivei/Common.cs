/*
 * Plain response shapes for an external document provider's API. Root wraps a page of document
 * entries with a status, page links, a count and a signature. RootEventos wraps a single entry,
 * and UtilityRoot lists utility documents with telecom details. The wrapper constructors create
 * their nested objects so these start non-null, while the inner classes have no constructors and
 * create nothing.
 */
using System.Collections.Generic;
namespace InvoiceOne.DI.Importers.DFe.ProvedorExterno.Api.Arquivei
{
    public class RootEventos
    {
        public RootEventos()
        {
            data = new Data();
            status = new Status();
        }

        public Status status { get; set; }
        public Data   data   { get; set; }
    }
    public class Data
    {
        public string id              { get; set; }
        public string xml             { get; set; }
        public string encoded_pdf     { get; set; }
        public string request_id      { get; set; }
        /// <summary>
        /// Unlike the wrappers' status, this one has no initializer and stays null unless it is
        /// assigned.
        /// </summary>
        public Status status          { get; set; }
        public string access_key      { get; set; }
        public string code            { get; set; }
        public string type            { get; set; }

    }
    public class Page
    {
        /// <summary>
        /// Links are plain text; Root and UtilityRoot create an empty Page, so both links start
        /// null until they are filled.
        /// </summary>
        public string next     { get; set; }
        public string previous { get; set; }
    }
    public class Root
    {
        public Root()
        {
            data   = new List<Data>();
            status = new Status();
            page   = new Page();
        }

        public Status status    { get; set; }
        public List<Data> data  { get; set; }
        public Page page        { get; set; }
        public int count        { get; set; }
        public string signature { get; set; }
    }
    public class UtilityRoot
    {
        public UtilityRoot()
        {
            data   = new List<UtilityDocument>();
            page   = new Page();
            status = new Status();
        }
        public List<UtilityDocument> data { get; set; }
        public Page page                  { get; set; }
        public Status status              { get; set; }
    }
    public class UtilityDocument
    {
        public string id                { get; set; }
        public string document_type     { get; set; }
        public string xml               { get; set; }
        public UtilityTelecom telecom   { get; set; }
    }
    public class UtilityTelecom
    {
        public string access_key     { get; set; }
        public string cfop           { get; set; }
        public string nf_number      { get; set; }
        public string serie          { get; set; }
    }
    public class Status
    {
        /// <summary>
        /// Code defaults to 0 and the message to null until they are assigned.
        /// </summary>
        public int code        { get; set; }
        public string message  { get; set; }
    }
}
