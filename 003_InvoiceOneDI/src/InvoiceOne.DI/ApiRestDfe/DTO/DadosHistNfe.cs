/*
 * Holds one history entry for an electronic invoice: status, return data, the user and machine,
 * and event details. Dates and ids are kept as strings, while the trailing optional fields are
 * nullable, so an absent value stays null instead of becoming false or zero.
 */
namespace InvoiceOne.DI.ApiRestDfe
{
    public class DadosHistNfe
    {
        public string BatchId { get; set; }
        public string EnviromentId { get; set; }
        public string StatusId { get; set; }
        public string DataRetorno { get; set; }
        public string ReturnId { get; set; }
        public string Historico { get; set; }
        public string DataCriacao { get; set; }
        public string Usuario { get; set; }
        public string Maquina { get; set; }
        public string State { get; set; }
        public string KeyNfe { get; set; }
        public string EventType { get; set; }
        public string NumSeq { get; set; }
        public string ProtocolNumber { get; set; }
        public bool? IsExtemporaneous { get; set; }
        public int? ProvedorSefazId { get; set; }
        public int? EmailStatudId { get; set; }
        public int? TpEmis { get; set; }
        public int? StatusWebClientId { get; set; }
    }
}
