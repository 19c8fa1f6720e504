namespace InvoiceOne.UI.Language.FollowUpCancelForm {
    /// <summary>
    ///   Uma classe de recurso de tipo de alta segurança, para pesquisar cadeias de caracteres localizadas etc.
    /// </summary>
    // Essa classe foi gerada automaticamente pela classe StronglyTypedResourceBuilder
    // por meio de uma ferramenta como ResGen ou o Visual Studio.
    // Para adicionar ou remover um associado, edite o arquivo .ResX e execute ResGen novamente,
    // ou recrie o projeto do VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Strings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Strings() {
        }
        
        /// <summary>
        ///   Retorna a instância de ResourceManager armazenada em cache utilizada por essa classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("InvoiceOne.UI.Language.FollowUpCancelForm.Strings", typeof(Strings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Substitui a propriedade CurrentUICulture do thread atual para todas as
        ///   pesquisas de recursos que usam essa classe de recurso fortemente tipado.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string chkCancellation {
            get {
                return ResourceManager.GetString("chkCancellation", resourceCulture);
            }
        }
        
        internal static string cmdCancel {
            get {
                return ResourceManager.GetString("cmdCancel", resourceCulture);
            }
        }
        
        internal static string cmdOk {
            get {
                return ResourceManager.GetString("cmdOk", resourceCulture);
            }
        }
        
        internal static string lblProtocol {
            get {
                return ResourceManager.GetString("lblProtocol", resourceCulture);
            }
        }
        
        internal static string lblReason {
            get {
                return ResourceManager.GetString("lblReason", resourceCulture);
            }
        }
        
        internal static string MsgErroJustificativaMinima {
            get {
                return ResourceManager.GetString("MsgErroJustificativaMinima", resourceCulture);
            }
        }
        
        internal static string MsgErroJustificativaObrigatoria {
            get {
                return ResourceManager.GetString("MsgErroJustificativaObrigatoria", resourceCulture);
            }
        }
        
        internal static string MsgErroProtocoloMinimo {
            get {
                return ResourceManager.GetString("MsgErroProtocoloMinimo", resourceCulture);
            }
        }
        
        internal static string MsgErroProtocoloObrigatorio {
            get {
                return ResourceManager.GetString("MsgErroProtocoloObrigatorio", resourceCulture);
            }
        }
        
        internal static string testecontigência {
            get {
                return ResourceManager.GetString("testecontigência", resourceCulture);
            }
        }
        
        internal static string TituloFormulario {
            get {
                return ResourceManager.GetString("TituloFormulario", resourceCulture);
            }
        }
    }
}
