/*
 * Writes integration results back into a SAP Business One company database. The SQL methods build
 * a schema prefix from the company database name, in HANA form when Connection.Instance.IsHana is
 * set and in SQL Server form otherwise. They embed values after doubling their single quotes and
 * pass the finished text to Connection.Instance.SqlServerExecute. These methods update either
 * business partner rows in OCRD or a marketing document header table chosen from the document
 * type. SalvarMonitorXML instead goes through the DI API general service. It first looks up a
 * monitor row by access key, then either updates that row or adds a new one.
 */
using InvoiceOne.DI.Importers.Xmls;
using Nampula.DI;
using Nampula.DI.B1.Documents;
using SAPbobsCOM;
using System;
using System.Globalization;
using System.Linq;
using TaxOne.DI.Dimob;
using TaxOne.DI.Entidades;

namespace InvoiceOne.DI.Importers.DFe.Integracoes._pribeDex.Api
{
    /// <summary>
    /// Holds only static methods and no fields, so each call depends only on its arguments and on
    /// the shared Connection.Instance.
    /// </summary>
    public class AtualizacoesTabelas4Unity
    {
        /// <summary>
        /// Marks the partner as integrated by setting U_TAX4_OrbitIntegra to 'S' on the OCRD row
        /// whose CardCode matches. A null CardCode escapes to null and is interpolated as empty, so
        /// the filter becomes CardCode = ''.
        /// </summary>
        public static void AtualizarPNComoIntegrado(DocReceived docReceived, string companyDB)
        {
            // For companyDB SBO_X this yields "SBO_X".OCRD on HANA and "SBO_X"..OCRD on SQL
            // Server, where the double dot takes the default schema.
            string schema = Connection.Instance.IsHana ? $@"""{companyDB}""." : $@"""{companyDB}"".." ;
            string query = $@"update " + schema + $@"OCRD 
                          set ""U_TAX4_OrbitIntegra"" = 'S'
                          where ""CardCode"" = '{EscaparAspas(docReceived.CardCode)}'";

            Connection.Instance.SqlServerExecute(query);
        }

        /// <summary>
        /// Writes the returned id and the status onto the partner's OCRD row. The enum is cast to
        /// int and quoted, so a member whose value is 2 is stored as '2'.
        /// </summary>
        public static void AtualizarRetornoPN(DocReceived docReceived, string companyDB, string id4Unity, StatusPNIntegracaoEnum statusPNIntegracaoEnum)
        {
            string schema = Connection.Instance.IsHana ? $@"""{companyDB}""." : $@"""{companyDB}"".." ;
            string query = $@"update {schema}OCRD 
                          set ""U_TAX4_IdRet"" = '{EscaparAspas(id4Unity)}'
                            , ""U_TAX4_StaInt"" = '{(int)statusPNIntegracaoEnum}'
                          where ""CardCode"" = '{EscaparAspas(docReceived.CardCode)}'";

            Connection.Instance.SqlServerExecute(query);
        }

        /// <summary>
        /// Stores the status, returned id and message on the document header, with the table name
        /// built as "O" plus a suffix. For example, oInvoices gives OINV.
        /// </summary>
        public static void AtualizarRetornoDocumento(DocReceived docReceived, string companyDB,
            StatusDocumentosIntegracaoEnum statusDocumentos, string id4Unity, string mensagemRetorno4Unity)
        {
            string schema = Connection.Instance.IsHana ? $@"""{companyDB}""." : $@"""{companyDB}"".." ;

            // A document still saved as a draft lives in the drafts table whatever its target
            // type, so it is routed to ODRF. Otherwise DocTypeId is cast directly to the SAP
            // object type.
            eDocumentObjectType tipoDeObjetoDoDocumento = docReceived.EstaComoRascunhoNoSap() ? eDocumentObjectType.oDrafts : (eDocumentObjectType)docReceived.DocTypeId;
            
            // A type that ObterSufixoDaTabela does not list, or oInventoryPosting, gives an empty
            // suffix, which makes the table name just "O".
            string query = $@"update {schema}O{ObterSufixoDaTabela(tipoDeObjetoDoDocumento)}
                          set ""U_TAX4_CI4Uni"" = '{(int)statusDocumentos}'
                            , ""U_TAX4_Id4Uni"" = '{EscaparAspas(id4Unity)}'
                            , ""U_TAX4_MsgRet"" = '{EscaparAspas(mensagemRetorno4Unity)}'
                          where ""DocEntry"" = '{docReceived.DocEntry}'";

            Connection.Instance.SqlServerExecute(query);
        }

        /// <summary>
        /// Records one processing step for a received XML in the ORBIT_MONITORXML user object. The
        /// step is stored as U_statusXML. When a row for the same access key exists, it is loaded
        /// and overwritten.
        /// </summary>
        public static void SalvarMonitorXML(DocReceived docReceived, Company sboCompany, string id4Unity, Entidade entidade, string etapa)
        {
            string nomeTabel = "ORBIT_MONITORXML";
            // Both COM objects obtained here are released in the finally block, so they are freed
            // even when Add or Update throws.
            CompanyService sboCompanyService = sboCompany.GetCompanyService();
            GeneralService sboGeneralService = (GeneralService)sboCompanyService.GetGeneralService(nomeTabel);
            try
            {
                GeneralData sboGeneralData;

                // The lookup uses entidade.CompanyDb, not the database of sboCompany, so the two
                // must refer to the same company.
                var docEntry = ExisteRegistroEmMonitorXML(docReceived, entidade.CompanyDb);

                // The outcome is kept here so the choice between Update and Add at the end matches
                // how sboGeneralData was obtained.
                bool atualizando = docEntry > 0;
                if (docEntry > 0)
                {
                    // Builds the key parameters and fetches the existing row by DocEntry, giving a
                    // GeneralData that Update can write back.
                    GeneralDataParams sboGeneralParams = (GeneralDataParams)sboGeneralService.GetDataInterface(GeneralServiceDataInterfaces.gsGeneralDataParams);
                    sboGeneralParams.SetProperty("DocEntry", docEntry);
                    sboGeneralData = sboGeneralService.GetByParams(sboGeneralParams);
                }
                else
                {
                    sboGeneralData = (GeneralData)sboGeneralService.GetDataInterface(GeneralServiceDataInterfaces.gsGeneralData);
                }

                // Campos comuns a todas as entidades:
                sboGeneralData.SetProperty("U_ID4Unity", id4Unity);
                // The same id4Unity value is written to both U_ID4Unity and U_IdOrbit.
                sboGeneralData.SetProperty("U_IdOrbit", id4Unity);
                sboGeneralData.SetProperty("U_statusXML", etapa);
                sboGeneralData.SetProperty("U_idDocGerado", docReceived.DocEntry.ToString());
                sboGeneralData.SetProperty("U_codeTipoDoc", docReceived.DocTypeId.ToString());
                sboGeneralData.SetProperty("U_access_key", docReceived.KeyNfe);
                sboGeneralData.SetProperty("U_nNF", docReceived.Serial);
                // Only Nfe400 is labelled NFe; every other XmlTypeEnum value is stored as NFS-e.
                sboGeneralData.SetProperty("U_document_type", docReceived.XmlTypeEnum == XmlTypeEnum.Nfe400 ? "NFe" : "NFS-e");
                sboGeneralData.SetProperty("U_IdentFilial", entidade.CNPJ.RemoverCaracteresDoCpfCnpj());
                sboGeneralData.SetProperty("U_CNPJ", docReceived.TaxId.RemoverCaracteresDoCpfCnpj());
                sboGeneralData.SetProperty("U_xNome", docReceived.CardName);
                // Stored as text in Brazilian format, so a total of 1234.5 becomes "1.234,50".
                sboGeneralData.SetProperty("U_ValorServico", docReceived.DocTotal.ToString("N2", new CultureInfo("pt-BR")));
                sboGeneralData.SetProperty("U_4Tax_Obs4Unity", string.Empty);
                // The received date goes into U_dhEmi in ISO yyyy-MM-dd form, without a time part.
                sboGeneralData.SetProperty("U_dhEmi", docReceived.DateReceived.ToString("yyyy-MM-dd"));
                sboGeneralData.SetProperty("U_CodServMun", docReceived.IbgeCode.ToString());
                sboGeneralData.SetProperty("U_pribeDexOP", "N");

                if (atualizando)
                {
                    // Atualiza o registro;
                    sboGeneralService.Update(sboGeneralData);
                }
                else
                {
                    //Grava novo registro: 
                    sboGeneralService.Add(sboGeneralData);
                }
            }
            finally
            {
                // Releases only when the object really is a COM wrapper, since ReleaseComObject
                // throws for other objects.
                if (sboCompanyService != null && System.Runtime.InteropServices.Marshal.IsComObject(sboCompanyService)) System.Runtime.InteropServices.Marshal.ReleaseComObject(sboCompanyService);
                if (sboGeneralService != null && System.Runtime.InteropServices.Marshal.IsComObject(sboGeneralService)) System.Runtime.InteropServices.Marshal.ReleaseComObject(sboGeneralService);
            }                
        }

        /// <summary>
        /// Returns the highest DocEntry among monitor rows with this access key, so with duplicates
        /// the newest-numbered row is the one updated.
        /// </summary>
        private static int ExisteRegistroEmMonitorXML(DocReceived docReceived, string companyDB)
        {

            // On SQL Server, ISNULL turns a missing row into 0, which the caller reads as "add
            // new".
            string querySel = $@"Select ISNULL(Max(DocEntry), 0)
                            from [{companyDB}]..[@ORBIT_MONITORXML]
                            where U_access_key = '{EscaparAspas(docReceived.KeyNfe)}'";

            if (Connection.Instance.IsHana)
            {
                // The HANA text has no null replacement, so when nothing matches it returns NULL,
                // and SqlExecuteScalar<int> is left to convert that.
                querySel = $@"Select Max(""DocEntry"") 
                           from ""{companyDB}"".""@ORBIT_MONITORXML"" 
                           where ""U_access_key"" = '{EscaparAspas(docReceived.KeyNfe)}'";
            }

            return Connection.Instance.SqlExecuteScalar<int>(querySel);
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside one SQL string literal; for example,
        /// it's becomes it''s. Null comes back as null.
        /// </summary>
        private static string EscaparAspas(string valor)
        {
            return valor?.Replace("'", "''");
        }

        /// <summary>
        /// Maps a DI object type to the three-letter suffix of its header table. Correction
        /// invoices and their reversals share the suffix of the plain invoice, on both the sales
        /// and purchase side. Any type not listed falls through and returns the empty string.
        /// </summary>
        private static string ObterSufixoDaTabela(eDocumentObjectType tipoDeObjetoDoDocumento)
        {
            string sufixo = string.Empty;
            switch (tipoDeObjetoDoDocumento)
            {
                case eDocumentObjectType.oInvoices:
                case eDocumentObjectType.oCorrectionInvoice:
                case eDocumentObjectType.oCorrectionInvoiceReversal:
                    sufixo = "INV";
                    break;
                case eDocumentObjectType.oCreditNotes:
                    sufixo = "RIN";
                    break;
                case eDocumentObjectType.oDeliveryNotes:
                    sufixo = "DLN";
                    break;
                case eDocumentObjectType.oReturns:
                    sufixo = "RDN";
                    break;
                case eDocumentObjectType.oOrders:
                    sufixo = "RDR";
                    break;
                case eDocumentObjectType.oQuotations:
                    sufixo = "QUT";
                    break;
                case eDocumentObjectType.oPurchaseInvoices:
                case eDocumentObjectType.oCorrectionPurchaseInvoice:
                case eDocumentObjectType.oCorrectionPurchaseInvoiceReversal:
                    sufixo = "PCH";
                    break;
                case eDocumentObjectType.oPurchaseCreditNotes:
                    sufixo = "RPC";
                    break;
                case eDocumentObjectType.oPurchaseDeliveryNotes:
                    sufixo = "PDN";
                    break;
                case eDocumentObjectType.oPurchaseReturns:
                    sufixo = "RPD";
                    break;
                case eDocumentObjectType.oPurchaseOrders:
                    sufixo = "POR";
                    break;
                case eDocumentObjectType.oInventoryGenEntry:
                    sufixo = "IGN";
                    break;
                case eDocumentObjectType.oInventoryGenExit:
                    sufixo = "IGE";
                    break;
                case eDocumentObjectType.oDrafts:
                    sufixo = "DRF";
                    break;
                case eDocumentObjectType.oInventoryPosting:
                    sufixo = "";
                    break;
                case eDocumentObjectType.oDownPayments:
                    sufixo = "DPI";
                    break;
                case eDocumentObjectType.oPurchaseDownPayments:
                    sufixo = "DPO";
                    break;
                case eDocumentObjectType.oPurchaseQuotations:
                    sufixo = "PQT";
                    break;
                case eDocumentObjectType.oPurchaseRequest:
                    sufixo = "PRQ";
                    break;
                case eDocumentObjectType.oReturnRequest:
                    sufixo = "RRR";
                    break;
                case eDocumentObjectType.oGoodsReturnRequest:
                    sufixo = "PRR";
                    break;
                case eDocumentObjectType.oBlanketAgreements:
                    sufixo = "OAT";
                    break;
            }

            return sufixo;
        }
    }
}
