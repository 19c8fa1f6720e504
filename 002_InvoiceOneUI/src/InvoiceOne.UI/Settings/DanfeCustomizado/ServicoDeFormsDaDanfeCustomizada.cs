/*
 * Supports the custom DANFE layout screens in two ways. EditarDanfe and VisualizarDanfe pass a
 * stored layout's bytes and a ParametrosDeImpressao to DanfeCustomizadoPreviewForm, one to design
 * the layout and one only to view it. ObterNFePadrao builds such a ParametrosDeImpressao around a
 * NotaFiscalEletronica in which every section, optional group and child list is filled from
 * constants. It fans out into private Obter* helpers that each return a new one-element list, some
 * nesting further (line item to import data to additions, volume to seals). The class keeps no
 * instance state, so calls need no order and each call yields a fresh object graph; the only
 * outside input is the company image read for the issuer logo.
 */
using System;
using System.Collections.Generic;
using TaxOne.DI.Entidades;
using TaxOne.Dominio.Nfe.NotasFiscaisEletronicas;
using TaxOne.Dominio.Nfe.NotasFiscaisEletronicas.CartaDeCorrecao;
using TaxOne.DI;

namespace InvoiceOne.UI.Settings.DanfeCustomizado
{
    /// <summary>
    /// Has no fields besides the constants below, so one instance can serve repeated calls and
    /// nothing built in one call is shared with the next; all cross-section consistency comes from
    /// reusing these constants.
    /// </summary>
    public class ServicoDeFormsDaDanfeCustomizada
    {
        /// <summary>
        /// Reused in every CNPJ slot on the note and its child records (issuer, recipient,
        /// delivery, pickup, carrier, IPI producer, manufacturer, references, payment card,
        /// download authorization), so each prints in the same masked shape and one edit here
        /// changes all of them at once.
        /// </summary>
        private const string CNPJ_vazio = "00.000.000/0000-00";
        /// <summary>
        /// Plays the same role for every CPF slot. The CPF fields are filled even where the
        /// matching CNPJ_or_CPF switch names CNPJ, so a layout bound to either field finds text.
        /// </summary>
        private const string CPF_vazio  = "000.000.000-00";
        /// <summary>
        /// Used for every access-key field: the note's ChaveDeAcesso, the NF-e and CT-e references
        /// and the indirect-export key. They all print the same value and are edited here rather
        /// than field by field.
        /// </summary>
        private const string CHAVE_vazia= "00000000000000000000000000000000000000000000";
        /// <summary>
        /// Municipality code paired everywhere with the "Goiânia" and "GO" text fields. Code and
        /// name stay in agreement for the issuer, recipient, delivery, pickup, place of issue,
        /// transport withholding and ISSQN fields.
        /// </summary>
        private const string IBGE_Goiania = "5208707";
        /// <summary>
        /// Country code paired with the "Brasil" name fields in the issuer, recipient, delivery,
        /// pickup and ISSQN groups, in the same way as the municipality code.
        /// </summary>
        private const string PAIS_Brasil = "1058";

        /// <summary>
        /// Opens the designer with File set to the layout's bytes and the given parameters as
        /// report data, then returns the bytes the caller should keep. This method never assigns
        /// layout.Arquivo, so saving the result is the caller's job. On cancellation it returns the
        /// same array reference it was given, so a reference comparison with layout.Arquivo tells
        /// the caller whether the designer handed back a different array.
        /// </summary>
        public byte[] EditarDanfe(DI.Settings.LayoutImpressao layout, ParametrosDeImpressao nfePadrao)
        {
            // ReportName carries the layout's name into the form. ParametrosDeImpressao is the
            // data the report is filled from, for example the object ObterNFePadrao returns.
            DanfeCustomizadoPreviewForm preview = new DanfeCustomizadoPreviewForm{
                File = layout.Arquivo,
                ParametrosDeImpressao = nfePadrao,
                ReportName = layout.Nome
            };

            // se usuário cliclou para fechar retorna o arquivo anterior inalterado
            if (!preview.DesignReport())
                return layout.Arquivo;

            // recebe um arquivo alterado
            return preview.File;
        }

        /// <summary>
        /// Shows the layout with the same three inputs as EditarDanfe but through ViewReport.
        /// Nothing is returned and nothing is written back, so edits are only possible through
        /// EditarDanfe.
        /// </summary>
        public void VisualizarDanfe(DI.Settings.LayoutImpressao layout, ParametrosDeImpressao nfePadrao)
        {
            // The form is built and used in one expression; no reference to it is kept once
            // ViewReport returns, and any value ViewReport returns is dropped.
            new DanfeCustomizadoPreviewForm {
                File = layout.Arquivo,
                ParametrosDeImpressao = nfePadrao,
                ReportName = layout.Nome
            }.ViewReport();
        }

        /// <summary>
        /// Builds the print parameters used to fill a layout. Only entidade adds outside data: the
        /// archive found through its ImageArchiveId becomes the issuer logo. Everything else is a
        /// constant or the current time. A null entidade throws NullReferenceException at once,
        /// because ImageArchiveId is read before any object is created.
        /// </summary>
        public ParametrosDeImpressao ObterNFePadrao(Entidade entidade)
        {
            // Shared amount for the standalone-issue, sugar cane and invoice fields. It is
            // declared int and converted implicitly to whatever numeric type each target field
            // has, so every such field shows 100.
            const int valorPadrao = 100;

            // Reads the company image by the entity's archive id. If the lookup returns null,
            // reading File in the emit_logo assignment throws NullReferenceException before the
            // note is finished. The logo is copied out with ToArray, so the note holds its own
            // array.
            var imagemEmpresa = DBTaxOne.GetByKey<TaxOne.DI.Archives.Archive>(entidade.ImageArchiveId, "Arquivo");

            // Only NotaFiscalEletronica is set on the parameter object; every other property of
            // ParametrosDeImpressao keeps whatever default its constructor gives.
            var param = new ParametrosDeImpressao();
            // One object initializer runs the Obter* helpers and each DateTime.Now in source
            // order, so timestamps differ by the ticks that elapse and always reflect the call
            // time. Every optional group has its informar flag true and the nao_informar flags
            // false, so each section is present. Choice strings such as dest_CNPJ_or_CPF_or_IdEs
            // and transp_veic_choice name one alternative while the other alternatives are filled
            // too. infProt_digVal is Base64 of a fixed byte array, so it holds well-formed Base64
            // text. ide_cNF's literal is above int range, so it compiles as long.
            param.NotaFiscalEletronica = new NotaFiscalEletronica
            {

                IdLote = 0,
                AutorizadosDownload   = this.ObterAutorizadosDownload(),
                avulsa_CNPJ           = CNPJ_vazio,
                avulsa_dEmi           = System.DateTime.Now,
                avulsa_dPag           = System.DateTime.Now,
                avulsa_fone           = "999999999",
                avulsa_informar       = true,
                avulsa_matricula      = "0",
                avulsa_nDAR           = "0",
                avulsa_repEmi         = "0",
                avulsa_UF             = "GO",
                avulsa_vDAR           = valorPadrao,
                avulsa_xAgente        = "Teste",
                avulsa_xOrgao         = "Teste",
                cana_informar         = true,
                cana_qTotAnt          = valorPadrao,
                cana_qTotGer          = valorPadrao,
                cana_qTotMes          = valorPadrao,
                cana_ref              = "0",
                cana_safra            = "0",
                cana_vFor             = valorPadrao,
                cana_vLiqFor          = valorPadrao,
                cana_vTotDed          = valorPadrao,
                ChaveDeAcesso         = CHAVE_vazia,
                cobr_fat_informar     = true,
                cobr_fat_nFat         = "123",
                cobr_fat_vDesc        = valorPadrao,
                cobr_fat_vLiq         = valorPadrao,
                cobr_fat_vOrig        = valorPadrao,
                cobr_informar         = true,
                CodigoDoEmitente      = 123,
                CodigoStatus          = "1",
                compra_informa        = true,
                compra_xCont          = "123",
                compra_xNEmp          = "Empresa Teste",
                compra_xPed           = "123",
                Computador            = "Teste",
                DadosDosPagamentos    = this.ObterDadosDosPagamentos(),
                DataInclusao          = System.DateTime.Now,
                DeducoesDeAquisicaoDeCana = this.ObterDeducoesDeAquisicaoDeCana(),
                dest_CNPJ              = CNPJ_vazio,
                dest_CNPJ_or_CPF_or_IdEs = "CNPJ",
                dest_CPF               = CPF_vazio,
                dest_email             = "contato@exemplo.example",
                dest_enderDest_CEP     = "74000-000",
                dest_enderDest_cMun    = IBGE_Goiania,
                dest_enderDest_cPais   = PAIS_Brasil,
                dest_enderDest_fone    = "999999999",
                dest_enderDest_nao_informar = false,
                dest_enderDest_nro     = "1",
                dest_enderDest_UF      = "GO",
                dest_enderDest_xBairro = "Centro",
                dest_enderDest_xCpl    = "Lote 01",
                dest_enderDest_xLgr    = "Rua 01 Destinatário",
                dest_enderDest_xMun    = "Goiânia",
                dest_enderDest_xPais   = "Brasil",
                dest_idEstrangeiro     = "00000000",
                dest_IE                = "00000000",
                dest_IM                = "00000000",
                dest_IndIEDest         = 1,
                dest_ISUF              = "GO",
                dest_nao_atualizar_auto= false,
                dest_nao_informar      = false,
                dest_xNome             = "Destinatário Teste GO",
                Detalhes               = this.ObterDetalhes(),
                DocEntry               = 123,
                Duplicatas             = this.ObterDuplicatas(),
                emit_CNAE              = "9602502",
                emit_CNPJ              = CNPJ_vazio,
                emit_CNPJ_or_CPF       = "CNPJ",
                emit_CPF               = CPF_vazio,
                emit_CRT               = 1,
                emit_IE                = "00000000",
                emit_IEST              = "00000000",
                emit_IM                = "00000000",
                emit_logo              = imagemEmpresa.File.ToArray(),
                emit_nao_atualizar_auto= true,
                emit_xFant             = "Emitente Teste GO",
                emit_xNome             = "Emitente Teste GO",
                emit_enderEmit_CEP     = "74000-000",
                emit_enderEmit_cMun    = IBGE_Goiania,
                emit_enderEmit_cPais   = PAIS_Brasil,
                emit_enderEmit_email   = "contato@exemplo.example",
                emit_enderEmit_fone    = "999999999",
                emit_enderEmit_nro     = "1",
                emit_enderEmit_UF      = "GO",
                emit_enderEmit_xBairro = "Centro",
                emit_enderEmit_xCpl    = "Lote 01",
                emit_enderEmit_xLgr    = "Rua 01 Emitente",
                emit_enderEmit_xMun    = "Goiânia",
                emit_enderEmit_xPais   = "Brasil",
                entrega_CEP            = "74000-000",
                entrega_cMun           = IBGE_Goiania,
                entrega_CNPJ           = CNPJ_vazio,
                entrega_CNPJ_or_CPF    = "CNPJ",
                entrega_cPais          = PAIS_Brasil,
                entrega_CPF            = CPF_vazio,
                entrega_email          = "contato@exemplo.example",
                entrega_fone           = "99999-9999",
                entrega_IE             = "00000000",
                entrega_informar       = true,
                entrega_nao_atualizar_auto = true,
                entrega_nro            = "1",
                entrega_UF             = "GO",
                entrega_xBairro        = "Centro",
                entrega_xCpl           = "Lote 01",
                entrega_xLgr           = "Rua 01 Entrega",
                entrega_xMun           = "Goiânia",
                entrega_xNome          = "Entrega Teste GO",
                entrega_xPais          = "Brasil",
                exporta_informa        = true,
                exporta_UFSaidaPais    = "GO",
                exporta_xLocDespacho   = "Rua 01 Despacho",
                exporta_xLocExporta    = "Rua 01 Exporta",
                FornecimentoDiarioDeCana = this.ObterFornecimentoDiarioDeCana(),
                ide_cDV       = 1,
                ide_cMunFG   = IBGE_Goiania,
                ide_cNF       = 123456789123456789,
                ide_cUF       = 12,
                ide_dhCont    = System.DateTime.Now,
                ide_dhEmi     = System.DateTime.Now,
                ide_dhSaiEnt  = System.DateTime.Now,
                ide_dhSaiEnt_informar = true,
                ide_finNFe    = 1,
                ide_idDest    = 1,
                ide_indFinal  = 0,
                ide_IndPag    = 0,
                ide_indPres   = 1,
                ide_mod       = 1,
                ide_natOp    = "Venda de mercadoria adquirida ou recebida de terceiros",
                ide_nNF       = 123,
                ide_procEmi   = 0,
                ide_serie     = 1,
                ide_tpAmb     = 2,
                ide_tpEmis    = 1,
                ide_tpImp     = 0,
                ide_tpNF      = 0,
                ide_verProc   = "1.0",
                ide_xJust     = "Teste",
                indSinc          = 0,
                infAdic_infAdFisco    = "Teste",
                infAdic_infCpl        = "Teste",
                infAdic_informar      = true,
                infNFeSupl_qrCode     = "123456789123456789123456789123456789",
                infUrlConsultaNfce   = "http://www.nfce.go.gov.br/post/ver/214344/consulta-nfce",
                infProt_chNFe         = "123456789123456789123456789123456789",
                infProt_cStat         = 100,
                infProt_dhRecbto      = System.DateTime.Now,
                infProt_digVal        = Convert.ToBase64String(new byte[] { 0xBC, 0xa3, 0x43, 0x69, 0x70, 0x19, 0xBC, 0xA7, 0xeb, 0xE1, 0xE2, 0xFC, 0xC6, 0x0d, 0xd6, 0xFC, 0x9d, 0x53, 0xd8, 0x1d }),
                infProt_id            = "1",
                infProt_nProt         = "12345678912345",
                infProt_tpAmb         = 2,
                infProt_verAplic      = "1.0",
                infProt_xMotivo       = "Teste",
                infRespTec_CNPJ       = CNPJ_vazio,
                infRespTec_email      = "contato@exemplo.example",
                infRespTec_fone       = "999999999",
                infRespTec_hashCSRT   = "123456789123456789",
                infRespTec_idCSRT     = "01",
                infRespTec_informar   = true,
                infRespTec_xContato   = "Teste",
                ObjType = 13,
                ObservacoesDoContribuinte = this.ObterObservacoesDoContribuinte(),
                ObservacoesDoFisco    = this.ObterObservacoesDoFisco(),
                pag_vTroco            = 0,
                ProcessosReferenciados = this.ObterProcessosReferenciados(),
                ReboqueDoVeiculoDeTransportes = this.ObterReboqueDoVeiculoDeTransportes(),
                Referencias = this.ObterReferencias(),
                retirada_CEP           = "74000-000",
                retirada_cMun          = IBGE_Goiania,
                retirada_CNPJ          = CNPJ_vazio,
                retirada_CNPJ_or_CPF   = "CNPJ",
                retirada_cPais         = PAIS_Brasil,
                retirada_CPF           = CPF_vazio,
                retirada_email         = "contato@exemplo.example",
                retirada_fone          = "999999999",
                retirada_IE            = "00000000",
                retirada_informar      = true,
                retirada_nao_atualizar_auto = true,
                retirada_nro           = "1",
                retirada_UF            = "GO",
                retirada_xBairro       = "Centro",
                retirada_xCpl          = "Lote 01",
                retirada_xLgr          = "Rua 01 Retirada",
                retirada_xMun          = "Goiânia",
                retirada_xNome         = "Retirada Teste GO",
                retirada_xPais         = "Brasil",
                total_ICMSTot_vBC      = 0,
                total_ICMSTot_vBCST    = 0,
                total_ICMSTot_vCOFINS  = 0,
                total_ICMSTot_vDesc    = 0,
                total_ICMSTot_vFCP     = 0,
                total_ICMSTot_vFCPST   = 0,
                total_ICMSTot_vFCPSTRet = 0,
                total_ICMSTot_vFCPUFDest = 0,
                total_ICMSTot_vFrete   = 0,
                total_ICMSTot_vICMS    = 0,
                total_ICMSTot_vICMSDeson = 0,
                total_ICMSTot_vICMSUFDest = 0,
                total_ICMSTot_vICMSUFRemet = 0,
                total_ICMSTot_vII      = 0,
                total_ICMSTot_vIPI     = 0,
                total_ICMSTot_vIPIDevol = 0,
                total_ICMSTot_vNF      = 0,
                total_ICMSTot_vOutro   = 0,
                total_ICMSTot_vPIS     = 0,
                total_ICMSTot_vProd    = 0,
                total_ICMSTot_vSeg     = 0,
                total_ICMSTot_vST      = 0,
                total_ICMSTot_vTotTrib = 0,
                total_ISSQNTot_cRegTrib= 1,
                total_ISSQNTot_dCompet = System.DateTime.Now,
                total_ISSQNTot_informar= true,
                total_ISSQNTot_vBC     = 0,
                total_ISSQNTot_vCOFINS = 0,
                total_ISSQNTot_vDeducao= 0,
                total_ISSQNTot_vDescCond = 0,
                total_ISSQNTot_vDescIncond = 0,
                total_ISSQNTot_vISS    = 0,
                total_ISSQNTot_vISSRet = 0,
                total_ISSQNTot_vOutro  = 0,
                total_ISSQNTot_vPIS    = 0,
                total_ISSQNTot_vServ   = 0,
                total_retTrib_informar = true,
                total_retTrib_vBCIRRF  = 0,
                total_retTrib_vBCRetPrev = 0,
                total_retTrib_vIRRF    = 0,
                total_retTrib_vRetCOFINS = 0,
                total_retTrib_vRetCSLL = 0,
                total_retTrib_vRetPIS  = 0,
                total_retTrib_vRetPrev = 0,
                transp_balsa           = "balsa",
                transp_modFrete        = 0,
                transp_retTransp_CFOP  = "1234",
                transp_retTransp_cMunFG = IBGE_Goiania,
                transp_retTransp_informar = true,
                transp_retTransp_pICMSRet = 0,
                transp_retTransp_vBCRet= 0,
                transp_retTransp_vICMSRet = 0,
                transp_retTransp_vServ = 0,
                transp_transporta_cardCode = "C0001",
                transp_transporta_CNPJ = CNPJ_vazio,
                transp_transporta_CNPJ_or_CPF = "CNPJ",
                transp_transporta_CPF  = CPF_vazio,
                transp_transporta_IE   = "00000000",
                transp_transporta_informar = true,
                transp_transporta_UF   = "GO",
                transp_transporta_xEnder = "Rua 01 Transportadora",
                transp_transporta_xMun = "Goiânia",
                transp_transporta_xNome= "Transportadora Teste GO",
                transp_vagao           = "1",
                transp_veicTransp_placa= "AAA-1234",
                transp_veicTransp_RNTC = "123456",
                transp_veicTransp_UF   = "GO",
                transp_veic_choice     = "veicTransp",
                UserName               = "Teste",
                versao                 = "4.00",
                versaoSchema           = "4.00",
                VolumeDoTransportes    = this.ObterVolumeDoTransportes(),
                XmlProc                = string.Empty
            };

            // The note and all its lists are created anew on each call. A caller can change the
            // returned object, say to try another choice string or flag, without affecting later
            // previews.
            return param;
        }

        /// <summary>
        /// Builds the single transport volume. Its seals come from ObterLacres, called here on
        /// every invocation, so each volume gets its own seal list.
        /// </summary>
        private List<VolumeDoTransporte> ObterVolumeDoTransportes()
        {
            // Declared decimal, so pesoB and pesoL get the same value of 10 without conversion;
            // qVol is set from its own literal, so editing this constant leaves the volume count
            // alone.
            const decimal valor = 10;

            return new List<VolumeDoTransporte>
            { 
                new VolumeDoTransporte { 
                    // Sequencia 0 here equals the SequenciaVol value that ObterLacres puts on its
                    // seal. Changing only one of the two leaves them out of step.
                    IdLote = 0,
                    Sequencia = 0,
                    esp = "Teste",
                    Lacres = this.ObterLacres(),
                    marca  = "Teste",
                    nVol   = "123",
                    pesoB  = valor,
                    pesoL  = valor,
                    qVol = 10
                } 
            };
        }

        /// <summary>
        /// Returns one seal with a fixed number. SequenciaVol 0 mirrors the Sequencia of the volume
        /// in ObterVolumeDoTransportes, and Sequencia 0 numbers the seal within that volume.
        /// </summary>
        private List<LacreDoVolumeDoTransporte> ObterLacres()
        {
            return new List<LacreDoVolumeDoTransporte>
            { 
                new LacreDoVolumeDoTransporte {
                    // IdLote is 0 on every record in the graph, the note included. Any batch field
                    // a layout shows reads the same value throughout.
                    IdLote = 0,
                    Sequencia    = 0,
                    SequenciaVol = 0,
                    nLacre       = "123"
                } 
            };
        }

        /// <summary>
        /// Returns one reference record. NFref_choice names the NF-e alternative, yet the CT-e,
        /// ECF, producer-note and model-01 note alternatives are filled as well, so switching the
        /// choice string needs no other edit. Every key slot reuses CHAVE_vazia, and every
        /// document-number slot reuses the CNPJ and CPF constants.
        /// </summary>
        private List<InformacaoDaReferenciaDaNfe> ObterReferencias()
        {
            return new List<InformacaoDaReferenciaDaNfe>
            { 
                new InformacaoDaReferenciaDaNfe { 
                    // refNFP_CNPJ_or_CPF behaves like the other CNPJ_or_CPF switches in this
                    // class: it names CNPJ while both refNFP_CNPJ and refNFP_CPF carry values.
                    // refNFP_cUF and refNF_cUF share the value 12 used for ide_cUF on the note.
                    IdLote = 0,
                    Sequencia  = 0,
                    NFref_choice = "refNFe",
                    refCTE_chave = CHAVE_vazia,
                    refECF_mod  = "2B",
                    refECF_nCOO  = 123,
                    refECF_nECF  = 123,
                    refNFe_chave  = CHAVE_vazia,
                    refNFP_AAMM  = "2301",
                    refNFP_CNPJ  = CNPJ_vazio,
                    refNFP_CNPJ_or_CPF = "CNPJ",
                    refNFP_CPF  = CPF_vazio,
                    refNFP_cUF  = 12,
                    refNFP_IE  = "00000000",
                    refNFP_mod = "01",
                    refNFP_nNF  = 123,
                    refNFP_serie  = 1,
                    refNF_AAMM  = "2301",
                    refNF_CNPJ  = CNPJ_vazio,
                    refNF_cUF  = 12,
                    refNF_mod  = "01",
                    refNF_nNF  = 123,
                    refNF_serie  = 1
                } 
            };
        }

        /// <summary>
        /// Returns one trailer. Its placa has no dash, while transp_veicTransp_placa on the note
        /// has one, so the two plate fields hold different formats.
        /// </summary>
        private List<ReboqueDoVeiculoDeTransporte> ObterReboqueDoVeiculoDeTransportes()
        {
            return new List<ReboqueDoVeiculoDeTransporte>
            { 
                new ReboqueDoVeiculoDeTransporte { 
                    // UF "GO" matches the state used for the main vehicle, the carrier and every
                    // address on the note.
                    IdLote   = 0,
                    Sequencia = 0,
                    placa     = "AAA1234",
                    RNTC      = "12345678",
                    UF        = "GO"
                } 
            };
        }

        /// <summary>
        /// Returns one referenced process with indProc 0 and a fixed process number.
        /// </summary>
        private List<ProcessoReferenciado> ObterProcessosReferenciados()
        {
            return new List<ProcessoReferenciado>
            { 
                new ProcessoReferenciado { 
                    // As in every child list here, IdLote and Sequencia are both 0, and the list
                    // has a single element.
                    IdLote = 0,
                    Sequencia=0,
                    nProc = "12345678912345",
                    indProc = 0
                } 
            };
        }

        /// <summary>
        /// Returns one tax-authority observation whose xCampo and xTexto hold the same text.
        /// ObterObservacoesDoContribuinte builds the same shape for the taxpayer list.
        /// </summary>
        private List<ObservacaoDoFisco> ObterObservacoesDoFisco()
        {
            return new List<ObservacaoDoFisco>
            { 
                new ObservacaoDoFisco {
                    // The object initializer closes on the same line as xTexto; the record has
                    // only the four members shown.
                    IdLote = 0,
                    Sequencia  = 0,
                    xCampo = "Teste",
                    xTexto = "Teste"} 
            };
        }

        /// <summary>
        /// Same shape as ObterObservacoesDoFisco, but a separate type and list, so either can be
        /// changed without touching the other.
        /// </summary>
        private List<ObservacaoDoContribuinte> ObterObservacoesDoContribuinte()
        {
            return new List<ObservacaoDoContribuinte>
            { 
                new ObservacaoDoContribuinte {
                    // Values copy the tax-authority record, so any layout section bound to either
                    // list shows the same text.
                    IdLote = 0,
                    Sequencia  = 0,
                    xCampo  = "Teste",
                    xTexto  = "Teste"
                } 
            };
        }

        /// <summary>
        /// Returns one daily cane delivery for day 1 with quantity 100. That 100 is a literal, so
        /// changing valorPadrao in ObterNFePadrao leaves it unchanged even though the cana_* totals
        /// follow that constant.
        /// </summary>
        private List<FornecimentoDiarioDeCana> ObterFornecimentoDiarioDeCana()
        {
            return new List<FornecimentoDiarioDeCana>
            { 
                new FornecimentoDiarioDeCana { 
                    // dia and qtde are literals written into this record only; no total on the
                    // note is computed from them.
                    dia   = 1,
                    IdLote    = 0,
                    qtde    = 100,
                    Sequencia  = 0
                } 
            };
        }

        /// <summary>
        /// Returns one duplicate due at the call time with value 100. Its local constant is
        /// separate from valorPadrao in ObterNFePadrao, so the two can diverge.
        /// </summary>
        private List<DadosDeDuplicatasDaNota> ObterDuplicatas()
        {
            const int valor = 100;

            return new List<DadosDeDuplicatasDaNota> { 
                new DadosDeDuplicatasDaNota { 
                    // dVenc takes DateTime.Now when the helper runs inside the note's initializer,
                    // a moment after the note's own date fields.
                    dVenc   = System.DateTime.Now,
                    IdLote    = 0,
                    nDup    = "123",
                    Sequencia = 0,
                    vDup    = valor
                } 
            };
        }

        /// <summary>
        /// Builds the single line item. Every ICMS variant by CST, the icmssn variants by CSOSN,
        /// partilha, ST, UF-destination, PIS, COFINS, IPI, II and ISSQN group is filled.
        /// imposto_icms_or_issqn_choice, imposto_icms_choice, imposto_pis_choice,
        /// imposto_cofins_choice and imposto_ipi_choice each name just one, so a different variant
        /// can be selected by changing one string. nItem 1 is also the item number in each nested
        /// list.
        /// </summary>
        private List<DetalhesDaNotaFiscalEletronica> ObterDetalhes()
        {
            // The list is new on every call and holds exactly one item.
            var listaDetalhes = new List<DetalhesDaNotaFiscalEletronica>();

            // The import and export helpers run first in this initializer, and the medicine, NVE
            // and traceability helpers run later, each creating its own list. Item amounts, rates
            // and bases are zero, as are the total_ICMSTot_* fields on the note, so item and
            // totals agree. The optional item groups (return, COFINS-ST, PIS-ST, II, IPI, fuel,
            // CIDE, meter, medicine, vehicle) all have informar true.
            listaDetalhes.Add(new DetalhesDaNotaFiscalEletronica { 
                DadosDeImportadacaoDoProdutos = this.ObterDadosDeImportadacaoDoProdutos(),
                DetalhesDeExportacao       = this.ObterDetalhesDeExportacao(),
                IdLote   = 0,
                Sequencia = 0,
                impostoDevol_informar         = true,
                impostoDevol_IPI_vIPIDevolv   = 0,
                impostoDevol_pDevol           = 0,
                imposto_cofinsst_informar = true,
                imposto_cofinsst_pCOFINS  = 0,
                imposto_cofinsst_perc_ou_valor = "Val",
                imposto_cofinsst_qBCProd  = 0,
                imposto_cofinsst_vAliqProd= 0,
                imposto_cofinsst_vBC      = 0,
                imposto_cofinsst_vCOFINS  = 0,
                imposto_cofins_choice     = "COFINSNT",
                imposto_cofins_COFINSAliq_CST = "01",
                imposto_cofins_COFINSAliq_pCOFINS = 0,
                imposto_cofins_COFINSAliq_vBC = 0,
                imposto_cofins_COFINSAliq_vCOFINS = 0,
                imposto_cofins_COFINSNT_CST = "0",
                imposto_cofins_COFINSOutr_CST = "0",
                imposto_cofins_COFINSOutr_pCOFINS = 0,
                imposto_cofins_COFINSOutr_perc_ou_valor = "0",
                imposto_cofins_COFINSOutr_qBCProd = 0,
                imposto_cofins_COFINSOutr_vAliqProd = 0,
                imposto_cofins_COFINSOutr_vBC = 0,
                imposto_cofins_COFINSOutr_vCOFINS = 0,
                imposto_cofins_COFINSQtde_CST = "0",
                imposto_cofins_COFINSQtde_qBCProd = 0,
                imposto_cofins_COFINSQtde_vAliqProd = 0,
                imposto_cofins_COFINSQtde_vCOFINS = 0,
                imposto_icms00_CST       = "00",
                imposto_icms00_modBC     = 0,
                imposto_icms00_orig      = 0,
                imposto_icms00_pFCP      = 0,
                imposto_icms00_pICMS     = 0,
                imposto_icms00_vBC       = 0,
                imposto_icms00_vFCP      = 0,
                imposto_icms00_vICMS     = 0,
                imposto_icms10_CST       = "10",
                imposto_icms10_modBC     = 0,
                imposto_icms10_modBCST   = 0,
                imposto_icms10_orig      = 0,
                imposto_icms10_pFCP      = 0,
                imposto_icms10_pFCPST    = 0,
                imposto_icms10_pICMS     = 0,
                imposto_icms10_pICMSST   = 0,
                imposto_icms10_pMVAST    = 0,
                imposto_icms10_pRedBCST  = 0,
                imposto_icms10_vBC       = 0,
                imposto_icms10_vBCFCP    = 0,
                imposto_icms10_vBCFCPST  = 0,
                imposto_icms10_vBCST     = 0,
                imposto_icms10_vFCP      = 0,
                imposto_icms10_vFCPST    = 0,
                imposto_icms10_vICMS     = 0,
                imposto_icms10_vICMSST   = 0,
                imposto_icms20_CST       = "20",
                imposto_icms20_informar_desoneracao = true,
                imposto_icms20_modBC     = 0,
                imposto_icms20_motDesICMS= "Teste",
                imposto_icms20_orig      = 0,
                imposto_icms20_pFCP      = 0,
                imposto_icms20_pICMS     = 0,
                imposto_icms20_pRedBC    = 0,
                imposto_icms20_vBC       = 0,
                imposto_icms20_vBCFCP    = 0,
                imposto_icms20_vFCP      = 0,
                imposto_icms20_vICMS     = 0,
                imposto_icms20_vICMSDeson= 0,
                imposto_icms30_CST       = "30",
                imposto_icms30_informar_desoneracao = true,
                imposto_icms30_modBCST   = 0,
                imposto_icms30_motDesICMS= "Teste",
                imposto_icms30_orig      = 0,
                imposto_icms30_pFCPST    = 0,
                imposto_icms30_pICMSST   = 0,
                imposto_icms30_pMVAST    = 0,
                imposto_icms30_pRedBCST  = 0,
                imposto_icms30_vBCFCPST  = 0,
                imposto_icms30_vBCST     = 0,
                imposto_icms30_vFCPST    = 0,
                imposto_icms30_vICMSDeson= 0,
                imposto_icms30_vICMSST   = 0,
                imposto_icms40_CST       = "40",
                imposto_icms40_informar_desoneracao = true,
                imposto_icms40_motDesICMS= "Teste",
                imposto_icms40_orig      = 0,
                imposto_icms40_vICMSDeson= 0,
                imposto_icms51_CST       = "51",
                imposto_icms51_modBC     = 0,
                imposto_icms51_orig      = 0,
                imposto_icms51_pDif      = 0,
                imposto_icms51_pFCP      = 0,
                imposto_icms51_pICMS     = 0,
                imposto_icms51_pRedBC    = 0,
                imposto_icms51_vBC       = 0,
                imposto_icms51_vBCFCP    = 0,
                imposto_icms51_vFCP      = 0,
                imposto_icms51_vICMS     = 0,
                imposto_icms51_vICMSDif  = 0,
                imposto_icms51_vICMSOp   = 0,
                imposto_icms60_CST       = "60",
                imposto_icms60_orig      = 0,
                imposto_icms60_pFCPSTRet = 0,
                imposto_icms60_pICMSEfet = 0,
                imposto_icms60_pRedBCEfet= 0,
                imposto_icms60_pST       = 0,
                imposto_icms60_vBCEfet   = 0,
                imposto_icms60_vBCFCPSTRet = 0,
                imposto_icms60_vBCSTRet  = 0,
                imposto_icms60_vFCPSTRet = 0,
                imposto_icms60_vICMSEfet = 0,
                imposto_icms60_vICMSSTRet= 0,
                imposto_icms60_vICMSSubstituto = 0,
                imposto_icms70_CST       = "70",
                imposto_icms70_informar_desoneracao = true,
                imposto_icms70_modBC     = 0,
                imposto_icms70_modBCST   = 0,
                imposto_icms70_motDesICMS= "Teste",
                imposto_icms70_orig      = 0,
                imposto_icms70_pFCP      = 0,
                imposto_icms70_pFCPST    = 0,
                imposto_icms70_pICMS     = 0,
                imposto_icms70_pICMSST   = 0,
                imposto_icms70_pMVAST    = 0,
                imposto_icms70_pRedBC    = 0,
                imposto_icms70_pRedBCST  = 0,
                imposto_icms70_vBC       = 0,
                imposto_icms70_vBCFCP    = 0,
                imposto_icms70_vBCFCPST  = 0,
                imposto_icms70_vBCST     = 0,
                imposto_icms70_vFCP      = 0,
                imposto_icms70_vFCPST    = 0,
                imposto_icms70_vICMS     = 0,
                imposto_icms70_vICMSDeson= 0,
                imposto_icms70_vICMSST   = 0,
                imposto_icms90_CST       = "90",
                imposto_icms90_informar_desoneracao = true,
                imposto_icms90_modBC     = 0,
                imposto_icms90_modBCST   = 0,
                imposto_icms90_motDesICMS= 0,
                imposto_icms90_orig      = 0,
                imposto_icms90_pFCP      = 0,
                imposto_icms90_pFCPST    = 0,
                imposto_icms90_pICMS     = 0,
                imposto_icms90_pICMSST   = 0,
                imposto_icms90_pMVAST    = 0,
                imposto_icms90_pRedBC    = 0,
                imposto_icms90_pRedBCST  = 0,
                imposto_icms90_vBC       = 0,
                imposto_icms90_vBCFCP    = 0,
                imposto_icms90_vBCFCPST  = 0,
                imposto_icms90_vBCST     = 0,
                imposto_icms90_vFCP      = 0,
                imposto_icms90_vFCPST    = 0,
                imposto_icms90_vICMS     = 0,
                imposto_icms90_vICMSDeson= 0,
                imposto_icms90_vICMSST   = 0,
                imposto_icmspart_CST     = "10",
                imposto_icmspart_modBC   = 0,
                imposto_icmspart_modBCST = 0,
                imposto_icmspart_orig    = 0,
                imposto_icmspart_pBCOP   = 0,
                imposto_icmspart_pICMS   = 0,
                imposto_icmspart_pICMSST = 0,
                imposto_icmspart_pMVAST  = 0,
                imposto_icmspart_pRedBC  = 0,
                imposto_icmspart_pRedBCST= 0,
                imposto_icmspart_UFST    = "GO",
                imposto_icmspart_vBC     = 0,
                imposto_icmspart_vBCST   = 0,
                imposto_icmspart_vICMS   = 0,
                imposto_icmspart_vICMSST = 0,
                imposto_icmssn101_CSOSN  = "101",
                imposto_icmssn101_orig   = 0,
                imposto_icmssn101_pCredSN= 0,
                imposto_icmssn101_vCredICMSSN = 0,
                imposto_icmssn102_CSOSN  = "102",
                imposto_icmssn102_orig   = 0,
                imposto_icmssn201_CSOSN  = "201",
                imposto_icmssn201_modBCST= 0,
                imposto_icmssn201_orig   = 0,
                imposto_icmssn201_pCredSN= 0,
                imposto_icmssn201_pFCPST = 0,
                imposto_icmssn201_pICMSST= 0,
                imposto_icmssn201_pMVAST = 0,
                imposto_icmssn201_pRedBCST = 0,
                imposto_icmssn201_vBCFCPST = 0,
                imposto_icmssn201_vBCST  = 0,
                imposto_icmssn201_vCredICMSSN = 0,
                imposto_icmssn201_vFCPST = 0,
                imposto_icmssn201_vICMSST= 0,
                imposto_icmssn202_CSOSN  = "202",
                imposto_icmssn202_modBCST= 0,
                imposto_icmssn202_orig   = 0,
                imposto_icmssn202_pFCPST = 0,
                imposto_icmssn202_pICMSST= 0,
                imposto_icmssn202_pMVAST = 0,
                imposto_icmssn202_pRedBCST = 0,
                imposto_icmssn202_vBCFCPST = 0,
                imposto_icmssn202_vBCST  = 0,
                imposto_icmssn202_vFCPST = 0,
                imposto_icmssn202_vICMSST= 0,
                imposto_icmssn500_CSOSN  = "500",
                imposto_icmssn500_orig   = 0,
                imposto_icmssn500_pFCPSTRet=0,
                imposto_icmssn500_pICMSEfet = 0,
                imposto_icmssn500_pRedBCEfet = 0,
                imposto_icmssn500_pST  = 0,
                imposto_icmssn500_vBCEfet=0,
                imposto_icmssn500_vBCFCPSTRet=0,
                imposto_icmssn500_vBCSTRet=0,
                imposto_icmssn500_vFCPSTRet=0,
                imposto_icmssn500_vICMSEfet = 0,
                imposto_icmssn500_vICMSSTRet = 0,
                imposto_icmssn500_vICMSSubstituto = 0,
                imposto_icmssn900_CSOSN  = "900",
                imposto_icmssn900_modBC  = 0,
                imposto_icmssn900_modBCST= 0,
                imposto_icmssn900_orig   = 0,
                imposto_icmssn900_pCredSN= 0,
                imposto_icmssn900_pFCPST = 0,
                imposto_icmssn900_pICMS  = 0,
                imposto_icmssn900_pICMSST= 0,
                imposto_icmssn900_pMVAST = 0,
                imposto_icmssn900_pRedBC = 0,
                imposto_icmssn900_pRedBCST=0,
                imposto_icmssn900_vBC    = 0,
                imposto_icmssn900_vBCFCPST=0,
                imposto_icmssn900_vBCST  = 0,
                imposto_icmssn900_vCredICMSSN = 0,
                imposto_icmssn900_vFCPST = 0,
                imposto_icmssn900_vICMS  = 0,
                imposto_icmssn900_vICMSST= 0,
                imposto_icmsst_CST = "60",
                imposto_icmsst_orig = 0,
                imposto_icmsst_vBCSTDest = 0,
                imposto_icmsst_vBCSTRet = 0,
                imposto_icmsst_vICMSSTDest = 0,
                imposto_icmsst_vICMSSTRet = 0,
                imposto_icmsufdest_infomar = true,
                imposto_icmsufdest_pFCPUFDest = 0,
                imposto_icmsufdest_pICMSInter = "4.00",
                imposto_icmsufdest_pICMSInterPart = 0,
                imposto_icmsufdest_pICMSUFDest = 0,
                imposto_icmsufdest_vBCFCPUFDest = 0,
                imposto_icmsufdest_vBCUFDest   = 0,
                imposto_icmsufdest_vFCPUFDest = 0,
                imposto_icmsufdest_vICMSUFDest = 0,
                imposto_icmsufdest_vICMSUFRemet = 0,
                imposto_icms_BCTot                = 0,
                imposto_icms_choice               = "ICMS00",
                imposto_icms_or_issqn_choice      = "ICMS",
                imposto_icms_pTot                 = 0,
                imposto_ii_informar               = true,
                imposto_ii_vBC                    = 0,
                imposto_ii_vDespAdu               = 0,
                imposto_ii_vII                    = 0,
                imposto_ii_vIOF                   = 0,
                imposto_ipi_cEnq                  = "99",
                imposto_ipi_choice                = "IPINT",
                imposto_ipi_clEnq                 = "Teste",
                imposto_ipi_CNPJProd         = CNPJ_vazio,
                imposto_ipi_cSelo         = "Teste",
                imposto_ipi_informar      = true,
                imposto_ipi_IPINT_CST     = "01",
                imposto_ipi_IPITrib_cst   = "49",
                imposto_ipi_IPITrib_perc_ou_valor = "Val",
                imposto_ipi_IPITrib_pIPI = 0,
                imposto_ipi_IPITrib_qUnid = 0,
                imposto_ipi_IPITrib_vBC   = 0,
                imposto_ipi_IPITrib_vIPI  = 0,
                imposto_ipi_IPITrib_vUnid = 0,
                imposto_ipi_qSelo         = "Teste",
                imposto_issqn_cListServ   = "01.01",
                imposto_issqn_cMun        = IBGE_Goiania,
                imposto_issqn_cMunFG      = IBGE_Goiania,
                imposto_issqn_cPais       = PAIS_Brasil,
                imposto_issqn_cServico    = "01.01",
                imposto_issqn_ImpostoRetido     = false,
                imposto_issqn_indIncentivo= 1,
                imposto_issqn_indISS      = 1,
                imposto_issqn_nProcesso   = "00000000",
                imposto_issqn_vAliq       = 0,
                imposto_issqn_vBC         = 0,
                imposto_issqn_vDeducao    = 0,
                imposto_issqn_vDescCond   = 0,
                imposto_issqn_vDescIncond = 0,
                imposto_issqn_vISSQN      = 0,
                imposto_issqn_vISSRet     = 0,
                imposto_issqn_vOutro      = 0,
                imposto_pisst_informar            = true,
                imposto_pisst_perc_ou_valor       = "Val",
                imposto_pisst_pPIS                = 0,
                imposto_pisst_qBCProd             = 0,
                imposto_pisst_vAliqProd           = 0,
                imposto_pisst_vBC                 = 0,
                imposto_pisst_vPIS                = 0,
                imposto_pis_choice                = "PISNT",
                imposto_pis_PISAliq_CST           = "01",
                imposto_pis_PISAliq_pPIS          = 0,
                imposto_pis_PISAliq_vBC           = 0,
                imposto_pis_PISAliq_vPIS          = 0,
                imposto_pis_PISNT_CST             = "04",
                imposto_pis_PISOutr_CST           = "49",
                imposto_pis_PISOutr_perc_ou_valor = "Val",
                imposto_pis_PISOutr_pPIS          = 0,
                imposto_pis_PISOutr_qBCProd       = 0,
                imposto_pis_PISOutr_vAliqProd     = 0,
                imposto_pis_PISOutr_vBC           = 0,
                imposto_pis_PISOutr_vPIS          = 0,
                imposto_pis_PISQtde_CST           = "03",
                imposto_pis_PISQtde_qBCProd       = 0,
                imposto_pis_PISQtde_vAliqProd     = 0,
                imposto_pis_PISQtde_vPIS          = 0,
                imposto_vTotTrib                  = 0,
                InfAdProd                   = "Teste",
                ItemGratuito                = true,
                LinhaDoDocumento            = 0,
                MedicamentosOuFarmaceuticos = this.ObterMedicamentosOuFarmaceuticos(),
                nItem                   = 1,
                NomesDoValoresAduaneiros    = this.ObterNomesDoValoresAduaneiros(),
                prod_cBenef               = "0000000001",
                prod_cEAN                   = "17898357410012",
                prod_cEANTrib               = "17898357410012",
                prod_CEST                   = "123456",
                prod_CFOP                   = "1234",
                prod_CNPJFab            = CNPJ_vazio,
                prod_comb_CIDE_informar = true,
                prod_comb_CIDE_qBCProd  = 0,
                prod_comb_CIDE_vAliqProd= 0,
                prod_comb_CIDE_vCIDE    = 0,
                prod_comb_CODIF         = "123456",
                prod_comb_cProdANP      = "123456",
                prod_comb_descANP       = "Teste",
                prod_comb_encerrante_informar = true,
                prod_comb_encerrante_nBico    = 0,
                prod_comb_encerrante_nBomba   = 0,
                prod_comb_encerrante_nEncFin  = 0,
                prod_comb_encerrante_nEncIni  = 0,
                prod_comb_informar = true,
                prod_comb_pGLP     = "123",
                prod_comb_pGNi     = "123",
                prod_comb_pGNn     = "123",
                prod_comb_pMixGN   = 0,
                prod_comb_qTemp    = "0",
                prod_comb_UFCons   = "GO",
                prod_comb_vPart    = "123",
                prod_cProd             = "123",
                prod_EXTIPI            = "123",
                prod_indEscala             = "0",
                prod_indEscalaSpecified    = true,
                prod_indTot                = 0,
                prod_med_cProdANVISA  = "123456789",
                prod_med_informar     = true,
                prod_med_vPMC         = 0,
                prod_med_xMotivoIsencao = "Teste",
                prod_NCM               = "123456789",
                prod_nFCI              = "10",
                prod_nItemPed          = "valor",
                prod_nRECOBI           = "123",
                prod_qCom              = 0,
                prod_qTrib             = 0,
                prod_uCom              = "UN",
                prod_uTrib             = "UN",
                prod_vDesc             = 0,
                prod_veicProd_anoFab   = "2023",
                prod_veicProd_anoMod   = "2023",
                prod_veicProd_cCor     = "azul",
                prod_veicProd_cCorDENATRAN = 1,
                prod_veicProd_chassi   = "123456",
                prod_veicProd_cilin    = "123456",
                prod_veicProd_cMod     = "123456",
                prod_veicProd_CMT      = "123456",
                prod_veicProd_condVeic = 0,
                prod_veicProd_dist     = "123456",
                prod_veicProd_espVeic  = 1,
                prod_veicProd_informar = true,
                prod_veicProd_lota     = "1",
                prod_veicProd_nMotor   = "123456",
                prod_veicProd_nSerie   = "1",
                prod_veicProd_pesoB    = "100.0",
                prod_veicProd_pesoL    = "100.0",
                prod_veicProd_pot      = "10hp",
                prod_veicProd_tpComb   = 1,
                prod_veicProd_tpOp     = 1,
                prod_veicProd_tpPint   = "teste",
                prod_veicProd_tpRest   = 0,
                prod_veicProd_tpVeic   = 1,
                prod_veicProd_VIN      = "N",
                prod_veicProd_xCor     = "azul",
                prod_vFrete            = 0,
                prod_vOutro            = 0,
                prod_vProd             = 0,
                prod_vSeg              = 0,
                prod_vUnCom            = 0,
                prod_vUnTrib           = 0,
                prod_xPed              = "Teste",
                prod_xProd             = "Teste",
                prod_comb_encerrante_nTanque = 1,
                RastreabilidadesDoProduto  = this.ObterRastreabilidadesDoProduto()
            });

            // Returns the one-item list; the item carries nItem 1, LinhaDoDocumento 0 and
            // Sequencia 0.
            return listaDetalhes;
        }

        /// <summary>
        /// Returns one traceability batch for item 1. Its fabrication and expiry dates are both the
        /// call time, and its quantity is 1.
        /// </summary>
        private List<RastreabilidadeDoProduto> ObterRastreabilidadesDoProduto()
        {
            return new List<RastreabilidadeDoProduto> {
                new RastreabilidadeDoProduto {
                    // dFab and dVal come from separate DateTime.Now reads, so dVal can be a few
                    // ticks later than dFab but never earlier.
                    cAgreg  = "123",
                    dFab    = System.DateTime.Now,
                    dVal    = System.DateTime.Now,
                    IdLote  = 0,
                    nItem   = 1,
                    nLote   = "0",
                    qLote   = 1,
                    Sequencia = 0
                } 
            };
        }

        /// <summary>
        /// Returns one NVE entry for item 1 with a fixed code text.
        /// </summary>
        private List<NomeclaturaDoValorAduaneiro> ObterNomesDoValoresAduaneiros()
        {
            return new List<NomeclaturaDoValorAduaneiro> {
                new NomeclaturaDoValorAduaneiro {
                    // nItem 1 ties the entry to the line item's nItem; the list is created anew
                    // for that item.
                    IdLote = 0,
                    nItem  = 1,
                    NVE    = "Teste",
                    Sequencia = 0
                } 
            };
        }

        /// <summary>
        /// Returns one medicine batch for item 1. Its dates and lot fields mirror the traceability
        /// batch, but its Sequencia is 1, while the traceability record's is 0.
        /// </summary>
        private List<MedicamentoOuFarmaceutico> ObterMedicamentosOuFarmaceuticos()
        {
            return new List<MedicamentoOuFarmaceutico>
            {
                new MedicamentoOuFarmaceutico { 
                    // vPMC 0 here matches prod_med_vPMC 0 on the item.
                    dFab = System.DateTime.Now,
                    dVal = System.DateTime.Now,
                    IdLote = 0,
                    nItem = 1,
                    nLote = "0",
                    qLote = 1,
                    Sequencia = 1,
                    vPMC = 0
                } 
            };
        }

        /// <summary>
        /// Returns one export detail with the indirect-export group switched on through
        /// exportInd_informar, keyed by CHAVE_vazia and with export quantity 0.
        /// </summary>
        private List<DetalhesDeExportacao> ObterDetalhesDeExportacao()
        {
            var lista = new List<DetalhesDeExportacao>();

            // nItem 1 and Sequencia 0 match the line item that receives this list through
            // DetalhesDeExportacao.
            lista.Add(new DetalhesDeExportacao
            {
                exportInd_chNFe = CHAVE_vazia,
                exportInd_informar = true,
                exportInd_nRE = "0",
                exportInd_qExport = 0,
                IdLote = 0,
                nDraw = "0",
                nItem = 1,
                Sequencia = 0
            });

            return lista;
        }

        /// <summary>
        /// Returns one import declaration for item 1. Its Adicoes list comes from ObterAdicoes, so
        /// the declaration, its addition and the item share nItem 1. Both dates are the call time.
        /// </summary>
        private List<DadosDeImportadacaoDoProduto> ObterDadosDeImportadacaoDoProdutos()
        {
            var lista = new List<DadosDeImportadacaoDoProduto>();

            // Adicoes is the first member set, so ObterAdicoes runs before the declaration's
            // remaining fields are assigned; the order has no effect because the helper reads no
            // state.
            lista.Add(new DadosDeImportadacaoDoProduto
            {
                Adicoes   = this.ObterAdicoes(),
                cExportador = "0",
                CNPJ        = CNPJ_vazio,
                dDesemb     = System.DateTime.Now,
                dDI         = System.DateTime.Now,
                IdLote      = 0,
                nDI         = "0",
                nItem       = 1,
                Sequencia   = 0,
                tpIntermedio = 0,
                tpViaTransp  = 0,
                vAFRMM       = 0,
                UFDesemb     = "0",
                UFTerceiro   = "0",
                xLocDesemb = "Teste"
            });

            return lista;
        }

        /// <summary>
        /// Returns one addition for item 1. SequenciaDi 0 equals the Sequencia of the declaration
        /// built in ObterDadosDeImportadacaoDoProdutos, and the addition's own Sequencia and
        /// nSeqAdic are 0.
        /// </summary>
        private List<AdicoesDaImportacaoDoProduto> ObterAdicoes()
        {
            var lista = new List<AdicoesDaImportacaoDoProduto>();

            // nAdicao 0 and vDescDI 0 keep the addition's numbers at zero, like the item's other
            // import-related amounts.
            lista.Add(new AdicoesDaImportacaoDoProduto
            {
                cFabricante   = "0000",
                IdLote        = 0,
                nAdicao       = 0,
                nDraw         = "0",
                nItem         = 1,
                nSeqAdic      = 0,
                Sequencia     = 0,
                SequenciaDi   = 0,
                vDescDI       = 0
            });

            return lista;
        }

        /// <summary>
        /// Returns one cane deduction of 100. The literal is separate from valorPadrao, which feeds
        /// cana_vTotDed on the note, so the deduction and its total only agree while both stay 100.
        /// </summary>
        private List<DeducaoDaAquisicaoDeCana> ObterDeducoesDeAquisicaoDeCana()
        {
            return new List<DeducaoDaAquisicaoDeCana> { new DeducaoDaAquisicaoDeCana { IdLote = 0, Sequencia = 0, vDed = 100, xDed = "Teste" } };
        }

        /// <summary>
        /// Returns one payment with the card group switched on. Its local valorPadrao is separate
        /// from the one in ObterNFePadrao, though both are 100.
        /// </summary>
        private List<DadoDoPagamento> ObterDadosDosPagamentos()
        {
            // Sets vPag to 100 while pag_vTroco on the note stays 0.
            const int valorPadrao = 100;

            // card_CNPJ reuses CNPJ_vazio, so the card's CNPJ shows the same value as every other
            // party.
            return new List<DadoDoPagamento> { 
                new DadoDoPagamento { card_cAut = "00000", card_CNPJ = CNPJ_vazio, card_informar = true, card_tBand = 99, card_tpIntegra = 1, IdLote = 0, Sequencia = 0, tPag = 10, vPag = valorPadrao } 
            };
        }

        /// <summary>
        /// Returns one download authorization. Its CNPJ_OR_CPF switch names CNPJ while both the
        /// CNPJ and CPF fields hold the shared constants.
        /// </summary>
        private List<AutorizadoDownloadDaNota> ObterAutorizadosDownload()
        {
            // The list has one entry, IdLote 0 and Sequencia 0, like the other child lists.
            return new List<AutorizadoDownloadDaNota> { 
                new AutorizadoDownloadDaNota { CNPJ_OR_CPF = "CNPJ", CNPJ = CNPJ_vazio, CPF = CPF_vazio, IdLote = 0, Sequencia = 0 } 
            };
        }
    }
}
