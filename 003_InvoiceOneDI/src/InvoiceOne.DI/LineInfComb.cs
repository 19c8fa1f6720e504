namespace InvoiceOne.DI
{
    public class LineInfComb
    {
        public string cProdANP { get; set; }

        public string descANP { get; set; }

        public decimal pGLP { get; set; }

        // Percentual de Gás Natural Nacional -GLGNn. Devem ser informados 3 casas decimais.Utilizar ponto como separador de milhar.
        public decimal pGNn { get; set; }

        // Percentual de Gás Natural Importado -GLGNi. Devem ser informados 3 casas decimais.Utilizar ponto como separador de milhar.
        public decimal pGNi { get; set; }

        public decimal vPart { get; set; }

        //Temperatura de Faturamento. Campo de preenchimento obrigatório se o produto for classificado pela ANP com código 210203001(GLP). Informar o valor da temperatura em graus Celsius.Os valores devem ser informados com 1 casa decimal.Utilizar ( ponto ) como separador de milhar.NÃO deve ser informada em caso de GLP derivado de outras fontes que não petróleo.
        public decimal qTemp { get; set; }

        // UF de consumo.
        public string UFCons { get; set; }
    }
}
