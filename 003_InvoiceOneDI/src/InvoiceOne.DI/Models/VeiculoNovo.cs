using TaxOne.Tipos;

namespace InvoiceOne.DI.Models
{
    // Dados de veículo novo de uma linha da NF-e (grupo veicProd), lidos do número de série do veículo no SAP (campos de
    // usuário U_TX_* do OSRN, VeiculosNovosService).
    public class VeiculoNovo
    {
        public string Chassi { get; set; }

        public string Serial { get; set; }

        public string Placa { get; set; }

        public TipoOperacaoEnum TipoOperacao { get; set; }

        public string Cor { get; set; }

        public string DescricaoCor { get; set; }

        public string CodigoDaCorDenatran { get; set; }

        public string PotenciaMotor { get; set; }

        public string Cilindradas { get; set; }

        public decimal PesoLiquido { get; set; }

        public decimal PesoBruto { get; set; }

        public string TipoCombustivel { get; set; }

        public string NumeroDeMotor { get; set; }

        public decimal CapacidadeMaximaTracao { get; set; }

        public string DistanciaEntreEixos { get; set; }

        public int AnoModeloFabricacao { get; set; }

        public int AnoFabricacao { get; set; }

        public string TipoPintura { get; set; }

        public string TipoDeVeiculo { get; set; }

        public EspecieVeiculoEnum EspecieVeiculo { get; set; }

        public string CondicaoDoVin { get; set; }

        public CondicaoVeiculoEnum CondicaoVeiculo { get; set; }

        public string CodigoMarcaModelo { get; set; }

        public int CapacidadeMaximaLotacao { get; set; }

        public RestricaoEnum Restricao { get; set; }
    }
}
