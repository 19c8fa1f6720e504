using System;
using System.Collections.Generic;
using InvoiceOne.DI;
using InvoiceOne.DI.Settings;
using TaxOne.DI;
using TaxOne.DI.Entidades;
using TaxOne.DI.General;

namespace InvoiceOne.Tests.Infra
{
    // The issuing company, made once per run: the TaxOne Entidade of the SAP company (São Paulo), its A1 certificate and
    // its InvoiceOne settings (NF-e 4.00 through the SEFAZ web services, homologação, regime normal, queue 1 of the send/return services).
    public static class EmpresaDeTeste
    {
        public const string Cnpj = "11222333000181";
        private static SettingCompany _empresa;

        public static SettingCompany Obter()
        {
            if (_empresa != null)
                return _empresa;
            BancoDeTeste.Iniciar();
            var tipo = DBTaxOne.CreateObject<AddressType>();
            tipo.Name = "Praça";
            tipo.Add();
            var entidade = DBTaxOne.CreateObject<Entidade>();
            entidade.TipoEndereco = tipo.Id;
            entidade.RazaoSocial = "EMPRESA TESTE LTDA";
            entidade.NomeFantasia = "EMPRESA TESTE";
            entidade.CNPJ = Cnpj;
            entidade.IE = "111111111119";
            entidade.UF = "SP";
            entidade.Pais = "Brasil";
            entidade.Municipio = 3550308;
            entidade.MunicipioDescricao = "São Paulo";
            entidade.MunicipioCodigoIBGE = "3550308";
            entidade.CEP = "01001000";
            entidade.Endereco = "da Sé";
            entidade.Numero = "1";
            entidade.Bairro = "Sé";
            entidade.CompanyDb = BancoDeTeste.CompanyDb;
            entidade.Add();
            CertificadoDeTeste.Cadastrar(entidade.ID);

            // the settings row, then the company's (the rewrite of SAP's SBO_SP_TransactionNotification, which saving the settings
            // with the company's sequences does, is NotificacaoDoSapTests')
            DBInvOne.CreateObject<Setting>().Add();
            var empresa = DBInvOne.CreateObject<SettingCompany>();
            empresa.CompanyId = entidade.ID;
            empresa.CompanyDb = BancoDeTeste.CompanyDb;
            empresa.CompanyName = entidade.NomeFantasia;
            empresa.EnviromentIdEnum = ProcessEnviromentEnum.Ratification;
            empresa.LayoutVersionEnum = LayoutVersionEnum.v400;
            empresa.ProvedorSefazIdEnum = ProvedorSefazEnum.Sefaz;
            empresa.TaxRegimeIdEnum = TaxRegimeEnum.Normal;
            empresa.FilaServicoId = (int)FilaDeAutorizacaoNfeEnum.Fila01;
            empresa.Add();
            _empresa = new SettingService().GetSettingByCompanyId(entidade.ID);
            return _empresa;
        }
    }
}
