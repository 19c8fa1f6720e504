// Stand-in for the SAP Business One UI API (SAPbouiCOM): the SAP document forms the client can open (form type,
// object type, title), their tables and their standard items.
using System.Collections.Generic;
using System.Linq;

namespace SAPbouiCOM
{
    internal static class DocumentForms
    {
        // Form type, object type, title.
        internal static readonly string[][] Types =
        {
            new[] { "133", "13", "Nota fiscal de saída" },
            new[] { "60091", "13", "Nota fiscal de saída (reserva)" },
            new[] { "60090", "13", "Nota fiscal de saída + pagamento" },
            new[] { "179", "14", "Devolução de nota fiscal de saída" },
            new[] { "140", "15", "Entrega" },
            new[] { "180", "16", "Devolução" },
            new[] { "139", "17", "Pedido de venda" },
            new[] { "141", "18", "Nota fiscal de entrada" },
            new[] { "60092", "18", "Nota fiscal de entrada (reserva)" },
            new[] { "181", "19", "Devolução de nota fiscal de entrada" },
            new[] { "143", "20", "Recebimento de mercadorias" },
            new[] { "182", "21", "Devolução de mercadorias" },
            new[] { "142", "22", "Pedido de compra" }
        };

        private static readonly Dictionary<string, string> Suffixes = new Dictionary<string, string>
        {
            { "13", "INV" }, { "14", "RIN" }, { "15", "DLN" }, { "16", "RDN" }, { "17", "RDR" }, { "18", "PCH" },
            { "19", "RPC" }, { "20", "PDN" }, { "21", "RPD" }, { "22", "POR" }, { "112", "DRF" }
        };

        internal static string Suffix(string objectType)
        {
            return objectType != null && Suffixes.TryGetValue(objectType, out var suffix) ? suffix : null;
        }

        internal static string Title(string formType)
        {
            // A form type missing from the table gets the title "Formulário " followed by its
            // type, whereas the SAP client shows each form's own title.
            return Types.FirstOrDefault(t => t[0] == formType)?[2] ?? "Formulário " + formType;
        }

        /// <summary>
        /// The SAP client's marketing document forms carry many more items than the few added here.
        /// An add-on that looks up any other item ID finds it there but not on these forms.
        /// </summary>
        internal static void AddStandardItems(Form form, string header, string lines)
        {
            form.DataSources.DBDataSources.Add(header);
            form.DataSources.DBDataSources.Add(lines);
            Add(form, "4", BoFormItemTypes.it_EDIT, 10, 120, 120, header, "CardCode", "Parceiro");
            Add(form, "54", BoFormItemTypes.it_EDIT, 30, 120, 200, header, "CardName", "Nome");
            Add(form, "8", BoFormItemTypes.it_EDIT, 10, 560, 80, header, "DocNum", "Nº");
            Add(form, "10", BoFormItemTypes.it_EDIT, 30, 560, 80, header, "DocDate", "Data de lançamento");
            Add(form, "81", BoFormItemTypes.it_COMBO_BOX, 50, 560, 80, null, null, "Status");
            Add(form, "2001", BoFormItemTypes.it_COMBO_BOX, 70, 560, 80, null, null, "Filial");
            var content = Add(form, "112", BoFormItemTypes.it_FOLDER, 95, 10, 90, null, null, null);
            ((Folder)content.Specific).Caption = "Conteúdo";
            ((Folder)content.Specific).Pane = 1;
            var tax = Add(form, "2013", BoFormItemTypes.it_FOLDER, 95, 100, 90, null, null, null);
            ((Folder)tax.Specific).Caption = "Imposto";
            ((Folder)tax.Specific).Pane = 7;
            var matrix = Add(form, "38", BoFormItemTypes.it_MATRIX, 120, 10, 700, null, null, null);
            matrix.Height = 250;
            matrix.FromPane = matrix.ToPane = 1;
            var columns = ((Matrix)matrix.Specific).Columns;
            columns.Add("110", "#", "LineNum");
            columns.Add("1", "Nº do item", "ItemCode");
            columns.Add("3", "Descrição", "Dscription");
            columns.Add("11", "Quantidade", "Quantity");
            columns.Add("14", "Preço unitário", "PriceBefDi");
            columns.Add("21", "Total", "LineTotal");
            var remarks = Add(form, "16", BoFormItemTypes.it_EXTEDIT, 390, 120, 300, header, "Comments", "Observações");
            remarks.Height = 40;
            Add(form, "1", BoFormItemTypes.it_BUTTON, 450, 10, 70, null, null, null);
            var cancel = Add(form, "2", BoFormItemTypes.it_BUTTON, 450, 90, 70, null, null, null);
            ((Button)cancel.Specific).Caption = "Cancelar";
            form.Mode = BoFormMode.fm_ADD_MODE;
        }

        // An item, bound to a column of the header when given, with a label before it when given.
        private static Item Add(Form form, string uid, BoFormItemTypes type, int top, int left, int width, string table, string alias, string label)
        {
            var item = form.Items.Add(uid, type);
            item.Top = top;
            item.Left = left;
            item.Width = width;
            (item.Specific as EditText)?.DataBind.SetBound(table != null, table ?? string.Empty, alias ?? string.Empty);
            if (label != null)
            {
                var caption = form.Items.Add(uid + "_lbl", BoFormItemTypes.it_STATIC);
                caption.Top = top;
                caption.Left = left - (left > 200 ? 130 : 110);
                caption.Width = left > 200 ? 125 : 105;
                caption.LinkTo = uid;
                ((StaticText)caption.Specific).Caption = label;
            }

            return item;
        }
    }
}
