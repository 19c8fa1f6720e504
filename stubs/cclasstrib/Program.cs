// Stand-in for the consultation of the tax classification table (cClassTrib) of the SVRS's CFF
// (cff.svrs.rs.gov.br/api/v1), which can't be reached from here: a small HTTP server on loopback that serves the
// table it is given, FOLDER/classTrib.json (the JSON array the API answers: per CST its classificacoesTributarias),
// after checking that each CST has its code and its classifications have theirs, each cClassTrib starting with its CST.
//   GET /api/v1/consultas/classTrib -> the table; 404 when it was given none, 500 with the fault when it is malformed
// Start: mono CClassTribLocal.exe --port 18420 --dir FOLDER
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using ServidorHttpLocal;

namespace CClassTribLocal
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Servidor.Executar("cClassTrib local", args, 18420, pedido =>
            {
                var tabela = Path.Combine(Servidor.Pasta, "classTrib.json");
                if (pedido.Url.AbsolutePath.TrimEnd('/') != "/api/v1/consultas/classTrib" || !File.Exists(tabela))
                    return new Resposta { Status = 404, Corpo = "[]" };
                var csts = JArray.Parse(File.ReadAllText(tabela));
                foreach (var cst in csts)
                {
                    var codigo = (string)cst["CST"];
                    if (string.IsNullOrEmpty(codigo) || !(cst["classificacoesTributarias"] is JArray classificacoes)
                        || classificacoes.Any(c => !((string)c["cClassTrib"] ?? string.Empty).StartsWith(codigo)))
                        throw new InvalidDataException($"CST [{codigo}] sem código ou com classificação que não é dele.");
                }
                return new Resposta { Corpo = csts.ToString() };
            });
        }
    }
}
