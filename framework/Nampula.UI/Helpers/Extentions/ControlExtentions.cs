/*
 * Extensions that fill the framework's ComboBox from dictionaries or table adapters. They also
 * copy values between field-name→control bindings and a TableAdapter's fields. FillControls pushes
 * field values into controls through SetValue. FillClass reads each control with GetValue and
 * converts the value with Convert to the CLR type that TableAdapterTypeDescriptor gives for the
 * field's DbType. OnChangeValue hooks one handler to the change event of each kind of control.
 * Field names match ignoring case, and bindings with no matching field are skipped.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Nampula.DI;

namespace Nampula.UI.Helpers.Extentions
{
    public static class ComboBoxExtentions
    {
        public static void FillValues(this ComboBox pCombo, Dictionary<object, string> pValues, object pSelected = null)
        {
            // Existing values are cleared, so repeated calls replace the list. The selection
            // passed in becomes ValorPadrao, which SetValue later shows for fields without a
            // value.
            pCombo.ValidValues.Clear();
            foreach (var v in pValues)
                pCombo.ValidValues.Add(v.Key, v.Value);
            pCombo.ValorPadrao = pSelected;
            if (pSelected != null) pCombo.Select(pSelected);
        }

        /// <summary>As linhas da tabela de domínio (ID, Description) do enum; pSelected fica selecionado.</summary>
        public static void FillValues<TDomain, TEnum>(this ComboBox pCombo, DataBaseAdapter pDataBase, TEnum pSelected = default(TEnum))
            where TDomain : TableAdapterDomain<TEnum>, new()
            where TEnum : struct
        {
            // Os valores são os membros do enum, para que quem chama possa converter Selected.Value de volta para TEnum.
            var table = new TDomain { DBName = pDataBase?.DataBaseName };
            var values = new Dictionary<object, string>();
            // Each ID is converted with Convert.ToInt32 and then to TEnum, so ID 2 becomes the
            // member whose value is 2. A duplicate ID keeps the last description. Because a boxed
            // enum is never null, the combo always gets a default and a selection, which is the
            // zero member when none is given.
            foreach (DataRow row in table.GetData(new TableQuery(table)).Rows)
                values[Enum.ToObject(typeof(TEnum), Convert.ToInt32(row[TableAdapterDomain<TEnum>.FieldsName.ID]))] = Convert.ToString(row[TableAdapterDomain<TEnum>.FieldsName.Description]);
            pCombo.FillValues(values, pSelected);
        }

        public static void FillValues<T>(this ComboBox pCombo, DataBaseAdapter pDataBase, string pIdField, string pDescriptionField) where T : TableAdapter, new()
        {
            var table = new T { DBName = pDataBase?.DataBaseName };
            var data = table.GetData(new TableQuery(table));
            var values = new Dictionary<object, string>();
            foreach (DataRow row in data.Rows)
                values[Convert.ToString(row[pIdField])] = Convert.ToString(row[pDescriptionField]);
            pCombo.FillValues(values);
        }
    }

    /// <summary>Ligações de uma tela: nome do campo → controle, para copiar os valores de um objeto de tabela para os controles e de volta.</summary>
    public static class FormBindExtention
    {
        public static void FillControls(this Dictionary<string, Control> pBinds, TableAdapter pObject, IEnumerable<string> pFieldsToIgnore = null)
        {
            foreach (var bind in pBinds)
            {
                // The ignore list is compared with default, case-sensitive string equality, while
                // the field lookup below ignores case.
                if (pFieldsToIgnore != null && pFieldsToIgnore.Contains(bind.Key)) continue;
                var field = pObject.Collumns.FirstOrDefault(f => string.Equals(f.Name, bind.Key, StringComparison.OrdinalIgnoreCase));
                if (field == null) continue;
                SetValue(bind.Value, field);
            }
        }

        public static void FillClass(this Dictionary<string, Control> pBinds, TableAdapter pObject)
        {
            foreach (var bind in pBinds)
            {
                var field = pObject.Collumns.FirstOrDefault(f => string.Equals(f.Name, bind.Key, StringComparison.OrdinalIgnoreCase));
                if (field == null) continue;
                var value = GetValue(bind.Value);
                // Every matched binding is written. A combo with no selection or an empty non-text
                // editor stores null in its field.
                field.Value = Convert(value, field);
            }
        }

        public static void OnChangeValue(this Dictionary<string, Control> pBinds, EventHandler pHandler)
        {
            foreach (var control in pBinds.Values)
            {
                // Each control kind gets its own change event: the combo's selection, the WinForms
                // checkbox's Checked state, and EditValue for every DevExpress editor. Any other
                // control falls back to TextChanged.
                if (control is ComboBox combo) combo.SelectedValueChanged += pHandler;
                else if (control is System.Windows.Forms.CheckBox check) check.CheckedChanged += pHandler;
                else if (control is DevExpress.XtraEditors.BaseEdit edit) edit.EditValueChanged += pHandler;
                else control.TextChanged += pHandler;
            }
        }

        private static void SetValue(Control pControl, TableAdapterField pField)
        {
            var value = pField.IsNull ? null : pField.Value;
            // um campo sem valor (registro novo) mostra o valor padrão com que o combo foi preenchido; sem padrão, o combo fica como está
            if (pControl is ComboBox combo)
            {
                // Boolean values are looked up by the "Y"/"N" keys, the same form Convert writes
                // for string columns.
                if (value != null || combo.ValorPadrao != null) combo.Select(value is bool b ? (b ? "Y" : "N") : value ?? combo.ValorPadrao);
            }
            else if (pControl is System.Windows.Forms.CheckBox check) check.Checked = pField.GetBool();
            else if (pControl is DevExpress.XtraEditors.BaseEdit edit) edit.EditValue = value;
            else pControl.Text = pField.GetString();
        }

        private static object GetValue(Control pControl)
        {
            if (pControl is ComboBox combo) return combo.Selected?.Value;
            if (pControl is System.Windows.Forms.CheckBox check) return check.Checked;
            if (pControl is DevExpress.XtraEditors.BaseEdit edit) return edit.EditValue;
            return pControl.Text;
        }

        private static object Convert(object pValue, TableAdapterField pField)
        {
            if (pValue == null || pValue is DBNull) return null;
            // Empty text in a non-text column becomes null instead of a failed conversion, as with
            // a cleared numeric field.
            if (pValue is string s && s.Length == 0 && pField.DbType != DbType.String && pField.DbType != DbType.AnsiString) return null;
            var type = TableAdapterTypeDescriptor.TypeOf(pField.DbType);
            // String columns store booleans as "Y"/"N" and anything else as its string form.
            if (type == typeof(string)) return pValue is bool b ? (b ? "Y" : "N") : System.Convert.ToString(pValue);
            try
            {
                // A string read into a bool column is true only for "Y", "1" or "true" in any
                // case. All other text is false.
                if (type == typeof(bool) && pValue is string text) return text == "Y" || text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase);
                return System.Convert.ChangeType(pValue, type);
            }
            catch (Exception)
            {
                // A failed conversion hands back the original value unchanged. For example, the
                // text "abc" bound to an int column reaches field.Value as that string.
                return pValue;
            }
        }
    }
}
