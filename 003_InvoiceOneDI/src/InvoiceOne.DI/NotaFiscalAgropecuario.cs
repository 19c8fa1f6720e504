namespace InvoiceOne.DI
{
    public class NotaFiscalAgropecuario
    {
        public string NumeroReceituario { get; set; }

        public string CpfRespTec { get; set; }

		// Utilizado para informar o tipo de guia utilizada para o transporte dos produtos
		// Podem ser as seguintes informações:
		// Tipo      Descrição
		//  1        GTA
		//  2        DTA
		//  3        Ordem de carregamento
		public string TipoGuia { get; set; }

		// UF do DTA ou GTA / UF local da ordem de carregamento
		public string UfGuia { get; set; }

		// Série da guia de transp
		public string SerieGuia { get; set; }

		// Número do documento da guia de transporte
		public string NumeroGuia { get; set; }

		public bool EnviarInfoDefencivo()
        {
            return !string.IsNullOrEmpty(NumeroReceituario) && !string.IsNullOrEmpty(CpfRespTec);
        }

		public bool EnviarInfoGuiaTransito() {
			return !string.IsNullOrEmpty(TipoGuia) && !string.IsNullOrEmpty(NumeroGuia);
		}
	}
}
