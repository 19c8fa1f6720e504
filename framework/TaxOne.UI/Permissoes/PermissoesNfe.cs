using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using LicenseControlLib;
using Nampula.DI;
using Nampula.UI;
using TaxOne.DI;
using TaxOne.DI.Entidades;

namespace TaxOne.UI.Permissoes
{
    /// <summary>
    /// As autorizações de usuário do SAP Business One do TaxPlus NF-e / NFC-e (seus ids, a árvore que o CheckForNewPermission
    /// cria sob "TaxPlus NF-e / NFC-e") e a verificação de licença do produto do add-on.
    /// </summary>
    public class PermissoesNfe
    {
        /// <summary>Prefixo dos ids de menu do add-on (mnuLIvOn1 é o seu menu, mnuLIvOn2 o Follow-Up).</summary>
        public const string InvNameSpace = "LIvOn";
        public const string Produto = "InvoiceOne";

        public const string Raiz = "TPNFe";
        public const string FollowUp = "TPNFe_FollowUp";
        public const string FollowUpCancel = "TPNFe_FU_Cancel";
        public const string FollowUpChangeStatus = "TPNFe_FU_Status";
        public const string FollowUpChargeBack = "TPNFe_FU_Estorno";
        public const string FollowUpRetransmission = "TPNFe_FU_Retransm";
        public const string FollowUpSendMail = "TPNFe_FU_Email";
        public const string FollowUpSendManual = "TPNFe_FU_EnvManual";
        public const string FollowUpViewDanfe = "TPNFe_FU_Danfe";
        public const string FollowUpViewXml = "TPNFe_FU_Xml";
        public const string FollowUpViewXmlChargeBack = "TPNFe_FU_XmlEstorno";
        public const string Disabling = "TPNFe_Inutiliz";
        public const string DisablingChangeStatus = "TPNFe_Inut_Status";
        public const string EventProcessAdd = "TPNFe_Evt_Add";
        public const string EventProcessRetransmission = "TPNFe_Evt_Retransm";
        public const string EventProcessViewXml = "TPNFe_Evt_Xml";
        public const string SettingGeneral = "TPNFe_Param";
        public const string SettingUsage = "TPNFe_ParamUso";

        // id, nome, id do pai: a árvore de autorizações, pais primeiro
        private static readonly string[][] s_arvore =
        {
            new[] { Raiz, "TaxPlus NF-e / NFC-e", null },
            new[] { FollowUp, "Acompanhamento de Documentos (Follow-Up)", Raiz },
            new[] { FollowUpCancel, "Cancelamento", FollowUp },
            new[] { FollowUpChangeStatus, "Alteração de Status", FollowUp },
            new[] { FollowUpChargeBack, "Estorno", FollowUp },
            new[] { FollowUpRetransmission, "Retransmissão", FollowUp },
            new[] { FollowUpSendMail, "Envio de E-mail", FollowUp },
            new[] { FollowUpSendManual, "Envio Manual", FollowUp },
            new[] { FollowUpViewDanfe, "Visualizar DANFE", FollowUp },
            new[] { FollowUpViewXml, "Visualizar XML", FollowUp },
            new[] { FollowUpViewXmlChargeBack, "Visualizar XML de Estorno", FollowUp },
            new[] { Disabling, "Inutilização de Numeração", Raiz },
            new[] { DisablingChangeStatus, "Alteração de Status da Inutilização", Disabling },
            new[] { EventProcessAdd, "Administração de Eventos", Raiz },
            new[] { EventProcessRetransmission, "Retransmissão de Eventos", EventProcessAdd },
            new[] { EventProcessViewXml, "Visualizar XML de Eventos", EventProcessAdd },
            new[] { SettingGeneral, "Parâmetros Gerais", Raiz },
            new[] { SettingUsage, "Código de NCM por Utilização", SettingGeneral }
        };

        /// <summary>
        /// Inclui na árvore de autorizações da empresa (OUPT) as autorizações que ela ainda não tem; os usuários as recebem
        /// na tela de autorizações do SAP (um superusuário tem todas).
        /// </summary>
        public void CheckForNewPermission()
        {
            var connection = Connection.Instance;
            var tabela = Tabela(Application.GetInstance().Company.DatabaseName, "OUPT", connection.IsHana);
            Func<string, string> coluna = c => connection.IsHana ? "\"" + c + "\"" : "[" + c + "]";
            var existentes = connection.Query("SELECT " + coluna("PermId") + " FROM " + tabela, r => Convert.ToString(r[0]));
            var proximo = connection.SqlExecuteScalar<int>("SELECT COALESCE(MAX(" + coluna("AbsId") + "), 0) FROM " + tabela);
            foreach (var permissao in s_arvore.Where(p => !existentes.Contains(p[0])))
            {
                connection.SqlServerExecute(string.Format("INSERT INTO {0} ({1}, {2}, {3}, {4}, {5}, {6}) VALUES ({7}, '{8}', '{9}', {10}, 'F', '{11}')",
                    tabela, coluna("AbsId"), coluna("PermId"), coluna("Name"), coluna("Father"), coluna("Options"), coluna("IsItem"),
                    ++proximo, permissao[0], permissao[1].Replace("'", "''"), permissao[2] == null ? "NULL" : "'" + permissao[2] + "'",
                    s_arvore.Any(p => p[2] == permissao[0]) ? "N" : "Y"));
            }
        }

        /// <summary>
        /// Inicia o cliente de licença no banco do add-on e verifica a licença de cada empresa (CNPJ/CPF) cadastrada
        /// no TaxOne. As empresas sem licença são apenas avisadas na barra de status: nada as impede de enviar NF-e
        /// (a verificação de licenciamento do envio responde true e o Program ignora este retorno).
        /// Retorna true quando todas as empresas estão licenciadas.
        /// </summary>
        public bool CheckLicense(string addOnDbName)
        {
            try
            {
                var licenca = LicenseService.Instance;
                var ambiente = licenca.AmbientDataCurrent;
                ambiente.ProductName = Produto;
                ambiente.SubProductName = Produto;
                ambiente.AddOnVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                ambiente.LoggedUser = Application.GetInstance().Company.UserName;
                licenca.Init(addOnDbName, string.Empty, ambiente, licenca.ConnectionString, null);

                var naoLicenciadas = new List<string>();
                foreach (var entidade in DBTaxOne.GetAll<Entidade>())
                {
                    var cpfCnpj = Regex.Replace(string.IsNullOrEmpty(entidade.CNPJ) ? entidade.CPF ?? string.Empty : entidade.CNPJ, "[^0-9]", string.Empty);
                    if (!licenca.VerificarCnpjValido(cpfCnpj))
                        naoLicenciadas.Add(entidade.ID + " - " + entidade.RazaoSocial);
                }
                if (naoLicenciadas.Count == 0)
                    return true;
                Application.GetInstance().SetTextOnStatusBar("[TaxPlus NF-e / NFC-e] Licença não encontrada para: " + string.Join(", ", naoLicenciadas)
                    + ". As NF-e destas empresas continuam sendo transmitidas.", BoMessageTime.bmt_Long, BoStatusBarMessageType.smt_Warning);
                return false;
            }
            catch (Exception ex)
            {
                Application.GetInstance().SetTextOnStatusBar("[TaxPlus NF-e / NFC-e] Não foi possível verificar a licença: " + ex.Message,
                    BoMessageTime.bmt_Long, BoStatusBarMessageType.smt_Error);
                return false;
            }
        }

        private static string Tabela(string banco, string tabela, bool hana)
        {
            return hana ? "\"" + banco + "\".\"" + tabela + "\"" : "[" + banco + "]..[" + tabela + "]";
        }
    }
}
