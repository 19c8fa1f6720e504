namespace InvoiceOne.DI.Importers.DFe.ProvedorExterno.Api.Arquivei
{
    // Corpo JSON das requisições à Arquivei: { "data": [ { "access_key": ..., "type": ... } ] }
    // (RestSharp serializa pelos nomes das propriedades).
    public class ArrayOfData<T>
    {
        public ArrayOfData(T data)
        {
            this.data = data;
        }

        public T data { get; set; }
    }

    // Um item de "data": chave de acesso e tipo (código do evento de manifesto, ou "1" na confirmação de sincronização).
    public class ArrayOfData<T1, T2>
    {
        public ArrayOfData(T1 accessKey, T2 type)
        {
            access_key = accessKey;
            this.type = type;
        }

        public T1 access_key { get; set; }
        public T2 type { get; set; }
    }
}
