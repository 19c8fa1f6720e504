using System;
using Nampula.DI;

namespace InvoiceOne.DI.Events.Econf
{
    /// <summary>
    /// Linha utilizada na geração e validação do Lote EconfPag. Esta classe foi criada pois não tem como
    /// gerar um BindList com uma Tabela que tenha o mesmo tipo de uma outra tabela utilizada como tabela principal.
    /// </summary>
    public class EconfGeracaoLoteLinha
    {
        public long Id { get; set; }
        public long ProcessBatchId { get; set; }
        public string KeyNfe { get; set; }
        public int Serial { get; set; }
        public int PaymentType { get; set; }
        public string PaymentIndicator { get; set; }
        public string PaymentDescription { get; set; }
        public decimal PaymentValue { get; set; }
        public DateTime PaymentDate { get; set; }
        public string CNPJProcessor { get; set; }
        public string StateProcessor { get; set; }
        public string FinancialInstitutionCNPJ { get; set; }
        public string CardOperatorCode { get; set; }
        public string TransactionAuthorizationNumber { get; set; }
        public string BeneficiaryCNPJ { get; set; }
        public string BeneficiaryState { get; set; }

        public EventProcessEconfPag ToEconfPag(long batchIdDoEvento)
        {
            // Se o PaymentDate vier default (DateTime.MinValue) ou uma data antiga demais,
            // usa o dia de hoje. Isso evita SqlException de overflow ao gravar TaxPlusDocsEletronicos.DateTime

            var dataValida = (PaymentDate == default(DateTime) || PaymentDate.Year < 1753) ? DateTime.Today : PaymentDate.Date;

            return new EventProcessEconfPag
            {
                BatchId = batchIdDoEvento,
                PaymentType = PaymentType,
                PaymentIndicator = PaymentIndicator,
                PaymentDescription = PaymentDescription,
                PaymentValue = PaymentValue,
                PaymentDate = dataValida,
                CNPJProcessor = CNPJProcessor,
                StateProcessor = StateProcessor,
                FinancialInstitutionCNPJ = FinancialInstitutionCNPJ,
                CardOperatorCode = CardOperatorCode,
                TransactionAuthorizationNumber = TransactionAuthorizationNumber,
                BeneficiaryCNPJ = BeneficiaryCNPJ,
                BeneficiaryState = BeneficiaryState
            };
        }
    }
}
