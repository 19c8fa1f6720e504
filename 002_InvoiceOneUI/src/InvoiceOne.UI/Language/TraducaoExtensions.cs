using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using DevExpress.XtraGrid.Views.Grid;
using ComboBox = Nampula.UI.ComboBox;

namespace InvoiceOne.UI.Language
{
    public static class TraducaoExtensions
    {
        private static readonly ConditionalWeakTable<GridView, HashSet<string>> s_colunasTraduzidas = new ConditionalWeakTable<GridView, HashSet<string>>();

        /// <summary>Preenche o combo com os valores de um formato de grade (id, descrição), com as descrições traduzidas.</summary>
        public static void PreencherComboBoxTraduzido(KeyValuePair<string, Dictionary<object, string>> formato, ComboBox combo, Tradutor t)
        {
            combo.ValidValues.Clear();
            foreach (var valor in formato.Value)
                combo.ValidValues.Add(valor.Key, t.T(valor.Value));
            if (combo.ValidValues.Count > 0)
                combo.Select(combo.ValidValues[0].Value);
        }

        public static void TraduzirValoresDeGrid(this KeyValuePair<string, Dictionary<object, string>> formato, Tradutor t)
        {
            foreach (var chave in formato.Value.Keys.ToList())
                formato.Value[chave] = t.T(formato.Value[chave]);
        }

        public static void TraduzirValidValues(this ComboBox combo, Tradutor t)
        {
            var selecionado = combo.Selected?.Value;
            var valores = combo.ValidValues.ToList();
            combo.ValidValues.Clear();
            foreach (var valor in valores)
                combo.ValidValues.Add(valor.Value, t.T(valor.Description));
            if (selecionado != null)
                combo.Select(selecionado);
        }

        /// <summary>Mostra traduzidos os textos de uma coluna de enum: sua descrição, ou senão o nome do membro do enum, como chave.</summary>
        public static void TraduzirColunaEnum<TEnum>(this GridView view, string campo, Tradutor t) where TEnum : struct
        {
            if (!s_colunasTraduzidas.GetOrCreateValue(view).Add(campo))
                return;
            view.CustomColumnDisplayText += (s, e) =>
            {
                if (e.Column == null || e.Column.FieldName != campo)
                    return;
                var texto = t.T(e.DisplayText);
                if (texto == e.DisplayText && (e.Value is int || e.Value is short || e.Value is long || e.Value is byte))
                {
                    var nome = Enum.GetName(typeof(TEnum), Enum.ToObject(typeof(TEnum), e.Value));
                    if (nome != null && t.T(nome) != nome)
                        texto = t.T(nome);
                }
                e.DisplayText = texto;
            };
        }
    }
}
