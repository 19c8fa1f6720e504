using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Nampula.UI;
using Button = Nampula.UI.Button;

namespace InvoiceOne.UI.Helpers
{
    /// <summary>Monta os pequenos diálogos de edição do add-on: um rótulo e um controle por linha, OK/Cancelar embaixo.</summary>
    internal static class LayoutDeCampos
    {
        public const int Margem = 12;
        public const int LarguraRotulo = 170;
        public const int LarguraCampo = 260;

        /// <summary>Inclui as linhas a partir do y do topo; retorna as ligações (campo → controle) e o y depois delas.</summary>
        public static Dictionary<string, Control> Adicionar(Control pai, ref int y, params Tuple<string, string, Control>[] campos)
        {
            var binds = new Dictionary<string, Control>();
            foreach (var campo in campos)
            {
                var controle = campo.Item3;
                controle.Location = new Point(Margem + LarguraRotulo, y);
                if (controle.Width < 40 || controle.Width == 100)
                    controle.Width = LarguraCampo;
                pai.Controls.Add(new StaticText { Text = campo.Item2, Location = new Point(Margem, y + 3), Size = new Size(LarguraRotulo - 4, 14), LinkedTo = controle });
                pai.Controls.Add(controle);
                if (!string.IsNullOrEmpty(campo.Item1))
                    binds[campo.Item1] = controle;
                y += Math.Max(controle.Height, 20) + 6;
            }
            return binds;
        }

        public static Tuple<string, string, Control> Campo(string campo, string rotulo, Control controle)
        {
            return Tuple.Create(campo, rotulo, controle);
        }

        /// <summary>OK e Cancelar em y; a tela recebe seu tamanho, botão Cancel e aparência de diálogo.</summary>
        public static void Botoes(Nampula.UI.Form form, int y, Button ok, Button cancelar, string titulo)
        {
            ok.Location = new Point(Margem, y + 6);
            ok.Size = new Size(75, 23);
            if (string.IsNullOrEmpty(ok.Text))
                ok.Text = "OK";
            cancelar.Text = "Cancelar";
            cancelar.Location = new Point(Margem + 81, y + 6);
            cancelar.Size = new Size(75, 23);
            cancelar.DialogResult = DialogResult.Cancel;
            form.Controls.Add(ok);
            form.Controls.Add(cancelar);
            form.CancelButton = cancelar;
            form.ClientSize = new Size(Margem * 2 + LarguraRotulo + LarguraCampo, y + 41);
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.MaximizeBox = false;
            form.MinimizeBox = false;
            form.Text = titulo;
        }
    }
}
