/*
 * Dialog for choosing how many decimal places to use for quantity, price and total, plus a flag
 * for computing the unit price. The constructor loads the company's administration record, stores
 * the caller's values in properties, and fills the editors and reference labels from them. OK
 * reads the editors back into those same properties and checks them against fixed limits, so the
 * caller should read the properties only after DialogResult is OK. The two clickable header labels
 * copy their column of reference values into the editors.
 */
using System;
using DevExpress.XtraEditors;
using Nampula.DI.B1.Administrations;
using Nampula.DI.B1.Helpers;
using TaxOne.Tipos;

namespace InvoiceOne.UI.Settings
{
    public partial class CasasDecimaisForm : Nampula.UI.Form
    {
        public CasasDecimaisForm(string companyDb, short casasDecimaisParaQuantidadde, short casasDecimaisParaPreco, short casaDecimaisParaTotal, bool deveCalcularValorDoItem)
        {
            // InitializeComponent must run first, because the fill step writes into the controls
            // it creates.
            InitializeComponent();
            Administration = B1Helper.GetAdministration(companyDb);
            CasasDecimaisParaQuantidade = casasDecimaisParaQuantidadde;
            CasasDecimaisParaPreco = casasDecimaisParaPreco;
            CasasDecimaisParaTotal = casaDecimaisParaTotal;
            DeveCalcularValorDoItem = deveCalcularValorDoItem;
            
            
            // Runs only after Administration and the four properties are set, because the fill
            // step reads all of them.
            InitilizerForm();
        }

        public Administration Administration { get; set; }

        private void InitilizerForm()
        {
            PreencherControles();
        }

        private void PreencherControles()
        {
            labelQuantidadeDoSap.Text = Administration.QtyDec.ToString();
            labelPrecoDoSap.Text = Administration.PriceDec.ToString();
            labelTotalDoSap.Text = Administration.SumDec.ToString();

            // These SEFAZ figures must match the maxima passed in ValidarCasasDecimaisComSefaz (4,
            // 10, 2), since the SEFAZ label click copies them straight into the editors.
            labelQuantidadeDaSefaz.Text = 4.ToString();
            labelPrecoDaSefaz.Text = 10.ToString();
            labelTotalDoSefaz.Text = 2.ToString();

            editorDeQuantidade.Text = CasasDecimaisParaQuantidade.ToString();
            editorDePreco.Text = CasasDecimaisParaPreco.ToString();
            editorDeTotal.Text = CasasDecimaisParaTotal.ToString();

            calcularValoDaLinhaDoDocumentoCheckBox.Checked = DeveCalcularValorDoItem;
        }

        public short CasasDecimaisParaQuantidade { get; set; }
        public short CasasDecimaisParaPreco { get; set; }
        public short CasasDecimaisParaTotal { get; set; }
        public bool DeveCalcularValorDoItem { get; set; }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Cancel leaves the four properties at the values given to the constructor.
                DialogResult = System.Windows.Forms.DialogResult.Cancel;
                Close();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            try
            {
                // The properties are assigned before validation, so if validation throws they keep
                // the rejected values while the dialog stays open showing the error.
                CasasDecimaisParaQuantidade = editorDeQuantidade.Text.To<short>();
                CasasDecimaisParaPreco = editorDePreco.Text.To<short>();
                CasasDecimaisParaTotal = editorDeTotal.Text.To<short>();
                DeveCalcularValorDoItem = calcularValoDaLinhaDoDocumentoCheckBox.Checked;

                ValidarCasasDecimaisComSefaz();

                DialogResult = System.Windows.Forms.DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        private void ValidarCasasDecimaisComSefaz()
        {
            NaoPodeSerMenoQueZero(CasasDecimaisParaQuantidade, 4, "Quantidade");
            NaoPodeSerMenoQueZero(CasasDecimaisParaPreco, 10, "Preço");
            NaoPodeSerMenoQueZero(CasasDecimaisParaTotal, 2, "Total");
        }

        /// <summary>
        /// Accepts only 1 through maximo. For Total, with maximo 2, a value of 3 fails the range
        /// test and raises the message, while 0 passes that test but is then rejected by the second
        /// check with ArgumentOutOfRangeException.
        /// </summary>
        private static void NaoPodeSerMenoQueZero(short casasDecimaisParaQuantidade, short maximo, string nomeDaCasa)
        {
            if (casasDecimaisParaQuantidade < 0 || casasDecimaisParaQuantidade > maximo)
            {
                throw new Exception($"Casas decimais de {nomeDaCasa} tem que ser maior que zero ou menor ou igual a {maximo}");
            }
            if (casasDecimaisParaQuantidade <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(casasDecimaisParaQuantidade));
            }
        }

        /// <summary>
        /// Only copies label text into the editors; nothing is checked until OK is pressed.
        /// </summary>
        private void labelDeCasasDoSap_Click(object sender, EventArgs e)
        {
            try
            {
                editorDeQuantidade.Text = labelQuantidadeDoSap.Text;
                editorDePreco.Text = labelPrecoDoSap.Text;
                editorDeTotal.Text = labelTotalDoSap.Text;

            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }
        private void labelDeCasasDoSefaz_Click(object sender, EventArgs e)
        {
            try
            {
                editorDeQuantidade.Text = labelQuantidadeDaSefaz.Text;
                editorDePreco.Text = labelPrecoDaSefaz.Text;
                editorDeTotal.Text = labelTotalDoSefaz.Text;

            }
            catch (Exception ex)
            {
                ShowMessageError(ex, false);
            }
        }

        private void CasasDecimaisForm_Load(object sender, EventArgs e)
        {
            
        }
    }
}
