// Stand-in for the SAP Business One client: its main window. It shows the menus (the add-on's among them: a
// click fires the menu event), opens a SAP document form of a chosen type and entry, and has the status bar.
// Closing it tells the add-on (AppEvent aet_ShutDown).
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using WinForms = System.Windows.Forms;

namespace SAPbouiCOM
{
    internal class ClientWindow : WinForms.Form
    {
        private readonly Application _application;
        private readonly WinForms.TreeView _menus = new WinForms.TreeView { Dock = WinForms.DockStyle.Fill };
        private readonly WinForms.ComboBox _formType = new WinForms.ComboBox { DropDownStyle = WinForms.ComboBoxStyle.DropDownList, Width = 260 };
        private readonly WinForms.TextBox _docEntry = new WinForms.TextBox { Width = 80 };
        private readonly WinForms.StatusStrip _statusStrip = new WinForms.StatusStrip();
        private readonly WinForms.ToolStripStatusLabel _status = new WinForms.ToolStripStatusLabel();

        public ClientWindow(Application application)
        {
            _application = application;
            Text = "SAP Business One (stand-in) - " + application.Company.DatabaseName + " - " + application.Company.UserName;
            Size = new Size(520, 480);
            _formType.Items.AddRange(DocumentForms.Types.Select(t => (object)(t[0] + " - " + t[2])).ToArray());
            _formType.SelectedIndex = 0;
            var open = new WinForms.Button { Text = "Abrir", AutoSize = true };
            open.Click += (s, e) => OpenDocument();
            var panel = new WinForms.FlowLayoutPanel { Dock = WinForms.DockStyle.Top, AutoSize = true };
            panel.Controls.AddRange(new WinForms.Control[] { _formType, new WinForms.Label { Text = "DocEntry", AutoSize = true, Padding = new WinForms.Padding(0, 6, 0, 0) }, _docEntry, open });
            _statusStrip.Items.Add(_status);
            _menus.NodeMouseClick += (s, e) =>
            {
                if (e.Node.Nodes.Count == 0)
                {
                    _application.ClickMenu((string)e.Node.Tag);
                }
            };
            Controls.Add(_menus);
            Controls.Add(panel);
            Controls.Add(_statusStrip);
            FormClosed += (s, e) => _application.RaiseApp(BoAppEventTypes.aet_ShutDown);
            RefreshMenus();
        }

        public void RefreshMenus()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(RefreshMenus));
                return;
            }

            _menus.BeginUpdate();
            _menus.Nodes.Clear();
            Fill(_menus.Nodes, _application.Menus);
            _menus.ExpandAll();
            _menus.EndUpdate();
        }

        public void ShowStatus(string text, BoStatusBarMessageType type)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => ShowStatus(text, type)));
                return;
            }

            _status.Text = text;
            // Only errors (red) and successes (green) get a colour in this stub; warnings and
            // every other type stay black, unlike the real client's status bar, which marks
            // warnings in a colour of their own.
            _status.ForeColor = type == BoStatusBarMessageType.smt_Error ? Color.Red : type == BoStatusBarMessageType.smt_Success ? Color.Green : Color.Black;
        }

        private static void Fill(WinForms.TreeNodeCollection nodes, Menus menus)
        {
            foreach (var menu in menus.Children)
            {
                var node = nodes.Add(menu.String);
                node.Tag = menu.UID;
                Fill(node.Nodes, menu.SubMenus);
            }
        }

        private void OpenDocument()
        {
            var type = DocumentForms.Types[_formType.SelectedIndex];
            int docEntry;
            int.TryParse(_docEntry.Text, NumberStyles.Integer, CultureInfo.InvariantCulture, out docEntry);
            try
            {
                _application.OpenDocument(type[0], type[1], docEntry);
            }
            catch (Exception e)
            {
                ShowStatus(e.Message, BoStatusBarMessageType.smt_Error);
            }
        }
    }

    // The client's message box: the text and up to three buttons; returns the number of the button chosen.
    internal static class MessageWindow
    {
        public static int Ask(string text, string[] captions, int defaultButton)
        {
            using (var dialog = new WinForms.Form { Text = "SAP Business One", FormBorderStyle = WinForms.FormBorderStyle.FixedDialog, StartPosition = WinForms.FormStartPosition.CenterScreen, Size = new Size(420, 180), TopMost = true })
            {
                var chosen = defaultButton;
                var label = new WinForms.Label { Text = text, Dock = WinForms.DockStyle.Fill, Padding = new WinForms.Padding(10) };
                var buttons = new WinForms.FlowLayoutPanel { Dock = WinForms.DockStyle.Bottom, FlowDirection = WinForms.FlowDirection.RightToLeft, AutoSize = true };
                for (var i = captions.Length - 1; i >= 0; i--)
                {
                    var number = i + 1;
                    var button = new WinForms.Button { Text = captions[i], AutoSize = true };
                    button.Click += (s, e) =>
                    {
                        chosen = number;
                        dialog.Close();
                    };
                    buttons.Controls.Add(button);
                    if (number == defaultButton)
                    {
                        dialog.AcceptButton = button;
                    }
                }

                dialog.Controls.Add(label);
                dialog.Controls.Add(buttons);
                dialog.ShowDialog();
                return chosen;
            }
        }
    }
}
