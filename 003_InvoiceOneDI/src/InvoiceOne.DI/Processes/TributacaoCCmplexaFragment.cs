using Nampula.DI;
using TaxOne.Tipos;
using TaxOne.DI.Impostos;


namespace InvoiceOne.DI.Processes
{
    public class DeterminadorCclassTrib
    {
        public class ResultadoCClassTrib
        {
            public string CClassTrib { get; set; }
            public string CClassTribReg { get; set; }
            public bool GerarGrupoImpostos { get; set; }
            public string Origem { get; set; }
            public bool CClassTribRegInformadoNaLinha { get; set; }

        }

        public ResultadoCClassTrib DeterminarCClassTrib(
            TipoImpostoEnum tipoImposto,
            bool parametroConsiderarCSTLinha,
            // Modo de CST IS/CBS Campo de Usuário do Docuemnto/Linha
            string cClassTribLinha,
            string cClassTribRegLinha,
            // Modo de CST IS/CBS Campos SAP
            string cstfIS,
            string cstfCBS, 
            // Compativel com versao superior SP2505PL01 SAP
            bool versaoSAPSuperiorSP2505HF1, 
            //Codigo de imposto
            string cClassTribCodigoImposto,
            string cClassTribRegCodigoImposto,
            //Item
            string cClassTribItem,
            string cClassTribRegItem
            )
        {
            // Inicializa o resultado padrão
            var resultado = new ResultadoCClassTrib
            {
                CClassTrib = null,
                CClassTribReg = null,
                GerarGrupoImpostos = false,
                Origem = null
            };

            // Determina o valor da Tributação Regular (cClassTribReg)
            // Prioridade: Linha do Documento -> Código do Imposto -> Item
            string cClassTribRegPriorizado = ObterTributacaoRegular(
                parametroConsiderarCSTLinha,
                cClassTribRegLinha,
                cClassTribRegCodigoImposto,
                cClassTribRegItem
            );

            resultado.CClassTribRegInformadoNaLinha = parametroConsiderarCSTLinha && !string.IsNullOrWhiteSpace(cClassTribRegLinha);

            // 1. Tratar documentos ativados para considerar CST
            if (parametroConsiderarCSTLinha)
            {
                // 1.1 Tratar documentos que receberam CST através dos campos de usuários para documentos e linhas de documentos
                if (EhCClassTribValido(cClassTribLinha) && tipoImposto != TipoImpostoEnum.IS)
                {
                    resultado.CClassTrib = cClassTribLinha;
                    resultado.CClassTribReg = cClassTribRegPriorizado;
                    resultado.GerarGrupoImpostos = true;
                    resultado.Origem = "Linha - Campo de Usuário";
                    return resultado;
                }

                // 1.2. Tratar documentos que receberam CST através dos campos do SAP, caso seja compatível com o ambiente)
                if (versaoSAPSuperiorSP2505HF1)
                {
                    string cstParaUsar = tipoImposto == TipoImpostoEnum.CBS ? cstfCBS : cstfIS;

                    if (EhCClassTribValido(cstParaUsar))
                    {
                        resultado.CClassTrib = cstParaUsar;
                        resultado.CClassTribReg = cClassTribRegPriorizado;
                        resultado.GerarGrupoImpostos = true;
                        resultado.Origem = "Linha - Campos Padrão SAP";
                        return resultado;
                    }
                }
            }


            // 2. Fallback para Código do Imposto
            if (!string.IsNullOrWhiteSpace(cClassTribCodigoImposto))
            {
                resultado.CClassTrib = cClassTribCodigoImposto;
                resultado.CClassTribReg = cClassTribRegPriorizado;
                resultado.GerarGrupoImpostos = true;
                resultado.Origem = "Código do Imposto";
                return resultado;
            }


            // 3. Fallback para Item
            if (!string.IsNullOrWhiteSpace(cClassTribItem) && tipoImposto != TipoImpostoEnum.IS)
            {
                resultado.CClassTrib = cClassTribItem;
                resultado.CClassTribReg = cClassTribRegPriorizado;
                resultado.GerarGrupoImpostos = true;
                resultado.Origem = "Item";
                return resultado;
            }

            //4. Valor nulo
            resultado.GerarGrupoImpostos = false;
            resultado.Origem = "Nenhum";

            return resultado;
        }

        /// <summary>
        /// Valida se o valor é um CClassTrib válido (6 dígitos numéricos e não nulo/vazio)
        /// </summary>
        public static bool EhCClassTribValido(string valor)
        {
            if (string.IsNullOrWhiteSpace(valor))
                return false;

            // Verifica se tem 6 caracteres
            if (valor.Length != 6)
                return false;

            // Verifica se todos os caracteres são dígitos
            foreach (char c in valor)
            {
                if (!char.IsDigit(c))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Determina o valor da Tributação Regular (cClassTribReg) com base na priorização
        /// </summary>
        private static string ObterTributacaoRegular(
            bool considerarLinhaDoDocumento,
            string daLinhaDoDocumento,
            string doCodigoDeImposto,
            string doItem
            )
        {
            if(considerarLinhaDoDocumento && !string.IsNullOrWhiteSpace(daLinhaDoDocumento ))
            {
                return daLinhaDoDocumento;
            }

            if (!string.IsNullOrWhiteSpace(doCodigoDeImposto))
            {
                return doCodigoDeImposto;
            }

            return doItem;
        }

        public ResultadoCClassTrib ProcessarLinhaDocumento(
            TipoImpostoEnum tipoImposto,
            string cstCbsIbsIsCampoDeUsuario,
            string cstCbsIbsIsRegularCampoDeUsuario,
            string cstIsPadraoSap,
            string cstCbsPadraoSap,
            bool considerarCstClassTribDoSap,
            string cClassTribImposto,
            string cClassTribRegImposto,
            string cClassTribItem,
            string cClassTribRegItem,
            bool versaoSAPSuperiorSP2505HF1
        )
        {
            return DeterminarCClassTrib(
                tipoImposto,
                considerarCstClassTribDoSap,
                cstCbsIbsIsCampoDeUsuario,
                cstCbsIbsIsRegularCampoDeUsuario,
                cstIsPadraoSap,
                cstCbsPadraoSap,
                versaoSAPSuperiorSP2505HF1,
                cClassTribImposto,
                cClassTribRegImposto,
                cClassTribItem,
                cClassTribRegItem
            );
        }
    }

}
