/*
 * Stores one digital certificate of an entity and opens it. The .pfx bytes live in an Archive
 * referenced by ArchiveId, and Senha holds the password as Base64 of AES ciphertext.
 * SenhaDescriptografada is the code's only path to the plain password: it goes through
 * Criptografar and Descriptografar, which share a key and IV derived once per process from fixed
 * inputs. CarregarDadosDoCertificado loads the Archive, opens the certificate with the decrypted
 * password, and returns it together with a file path and the plain password.
 */
using System;
using System.Data;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Nampula.DI;
using TaxOne.DI.Archives;
using TaxOne.DI.Base;

namespace TaxOne.DI.Entidades
{
    // Um certificado digital de uma entidade: o .pfx é um Archive, a sua senha é guardada criptografada.
    public class EntidadeCertificado : TableAdapter
    {
        public struct Definition
        {
            public static readonly String TableName = "EntidadeCertificado";
        }

        /// <summary>
        /// Each constant is the column name given to the matching TableAdapterField below, so
        /// renaming one changes the column that the adapter reads and writes.
        /// </summary>
        public struct FieldsName
        {
            public static readonly String ID = "ID";
            public static readonly String EntidadeId = "EntidadeId";
            public static readonly String ArchiveId = "ArchiveId";
            public static readonly String Certificado = "Certificado";
            public static readonly String NomeDoArquivo = "NomeDoArquivo";
            public static readonly String Senha = "Senha";
            public static readonly String DataExpiracao = "DataExpiracao";
            public static readonly String ModeloDoCertificadoId = "ModeloDoCertificadoId";
            public static readonly String ModoDeUsoDoCertificadoId = "ModoDeUsoDoCertificadoId";
        }

        private TableAdapterField m_ID = new TableAdapterField(FieldsName.ID, "Código", DbType.Int32, 11, 0, true, true);
        private TableAdapterField m_EntidadeId = new TableAdapterField(FieldsName.EntidadeId, "Entidade", DbType.Int32);
        private TableAdapterField m_ArchiveId = new TableAdapterField(FieldsName.ArchiveId, "Arquivo", DbType.Int32);
        private TableAdapterField m_Certificado = new TableAdapterField(FieldsName.Certificado, "Certificado", 254);
        private TableAdapterField m_NomeDoArquivo = new TableAdapterField(FieldsName.NomeDoArquivo, "Nome do Arquivo", 254);
        private TableAdapterField m_Senha = new TableAdapterField(FieldsName.Senha, "Senha", 254);
        private TableAdapterField m_DataExpiracao = new TableAdapterField(FieldsName.DataExpiracao, "Data de Expiração", DbType.DateTime);
        private TableAdapterField m_ModeloDoCertificadoId = new TableAdapterField(FieldsName.ModeloDoCertificadoId, "Modelo do Certificado", DbType.Int32);
        private TableAdapterField m_ModoDeUsoDoCertificadoId = new TableAdapterField(FieldsName.ModoDeUsoDoCertificadoId, "Modo de Uso do Certificado", DbType.Int32);

        public EntidadeCertificado() : base(Definition.TableName, false)
        {
        }

        public Int32 ID { get => m_ID.GetInt32(); set => m_ID.Value = value; }
        public Int32 EntidadeId { get => m_EntidadeId.GetInt32(); set => m_EntidadeId.Value = value; }
        public Int32 ArchiveId { get => m_ArchiveId.GetInt32(); set => m_ArchiveId.Value = value; }
        public String Certificado { get => m_Certificado.GetString(); set => m_Certificado.Value = value; }
        public String NomeDoArquivo { get => m_NomeDoArquivo.GetString(); set => m_NomeDoArquivo.Value = value; }
        public String Senha { get => m_Senha.GetString(); set => m_Senha.Value = value; }
        public DateTime DataExpiracao { get => m_DataExpiracao.GetDateTime(); set => m_DataExpiracao.Value = value; }
        public Int32 ModeloDoCertificadoId { get => m_ModeloDoCertificadoId.GetInt32(); set => m_ModeloDoCertificadoId.Value = value; }
        public Int32 ModoDeUsoDoCertificadoId { get => m_ModoDeUsoDoCertificadoId.GetInt32(); set => m_ModoDeUsoDoCertificadoId.Value = value; }

        /// <summary>
        /// The cast is unchecked in both directions, so any stored integer, including one with no
        /// named member, comes back as an enum value.
        /// </summary>
        public ModeloCertificadoEnum ModeloDoCertificadoEnum
        {
            get { return (ModeloCertificadoEnum)ModeloDoCertificadoId; }
            set { ModeloDoCertificadoId = (int)value; }
        }

        public ModoDeUsoDoCertificadoEnum ModoDeUsoDoCertificadoEnum
        {
            get { return (ModoDeUsoDoCertificadoEnum)ModoDeUsoDoCertificadoId; }
            set { ModoDeUsoDoCertificadoId = (int)value; }
        }

        /// <summary>
        /// Every read decrypts again and every write replaces Senha with fresh ciphertext; null or
        /// empty text passes through unchanged both ways.
        /// </summary>
        public String SenhaDescriptografada
        {
            get { return Descriptografar(Senha); }
            set { Senha = Criptografar(value); }
        }

        /// <summary>
        /// A missing or empty archive throws first. The certificate constructor throws on a wrong
        /// password before ArchiveService.SaveFileAt is reached. The key flags keep the private key
        /// in the machine store, persist it after disposal and allow it to be exported.
        /// </summary>
        public DadosDoCertificado CarregarDadosDoCertificado()
        {
            var arquivo = DBTaxOne.GetByKey<Archive>(ArchiveId, "Arquivo do certificado");
            // File?. turns a missing file into null, so null and zero-length content both end in
            // the same exception, which names NomeDoArquivo.
            var bytes = arquivo.File?.ToArray();
            if (bytes == null || bytes.Length == 0)
                throw new Exception($"O arquivo do certificado [{NomeDoArquivo}] está vazio.");

            var certificado = new X509Certificate2(bytes, SenhaDescriptografada,
                X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.PersistKeySet | X509KeyStorageFlags.Exportable);

            return new DadosDoCertificado
            {
                Certificado = certificado,
                Caminho = ArchiveService.SaveFileAt(ArchiveId, null, true),
                Senha = SenhaDescriptografada
            };
        }

        /// <summary>
        /// Static fields initialize in text order, so Derivacao must stay above Chave and Vetor.
        /// The two GetBytes calls take consecutive output: bytes 0–31 become the key and bytes
        /// 32–47 the IV. Changing the passphrase, the salt, the iteration count or the call order
        /// stops passwords already stored from being recovered.
        /// </summary>
        private static readonly Rfc2898DeriveBytes Derivacao = new Rfc2898DeriveBytes("TaxOne.EntidadeCertificado", Encoding.ASCII.GetBytes("TaxOne.DI"), 1000);
        private static readonly byte[] Chave = Derivacao.GetBytes(32);
        private static readonly byte[] Vetor = Derivacao.GetBytes(16);

        /// <summary>
        /// Because the key and IV are fixed, the same password always yields the same Base64 text.
        /// The UTF-8 bytes are padded to 16-byte AES blocks, so a 5-character ASCII password gives
        /// 16 bytes and 24 Base64 characters.
        /// </summary>
        private static string Criptografar(string pTexto)
        {
            if (string.IsNullOrEmpty(pTexto))
                return pTexto;
            using (var aes = Aes.Create())
            using (var cripto = aes.CreateEncryptor(Chave, Vetor))
            {
                var dados = Encoding.UTF8.GetBytes(pTexto);
                return Convert.ToBase64String(cripto.TransformFinalBlock(dados, 0, dados.Length));
            }
        }

        /// <summary>
        /// Reverses Criptografar: Base64 decode, then AES decrypt with the same key and IV, then
        /// UTF-8 decode. Any exception in these steps, such as input that is not Base64, returns
        /// the input unchanged.
        /// </summary>
        private static string Descriptografar(string pTexto)
        {
            if (string.IsNullOrEmpty(pTexto))
                return pTexto;
            try
            {
                using (var aes = Aes.Create())
                using (var cripto = aes.CreateDecryptor(Chave, Vetor))
                {
                    var dados = Convert.FromBase64String(pTexto);
                    return Encoding.UTF8.GetString(cripto.TransformFinalBlock(dados, 0, dados.Length));
                }
            }
            catch (Exception)
            {
                // uma senha gravada antes da criptografia é usada como está
                return pTexto;
            }
        }
    }
}
