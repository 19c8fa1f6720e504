// Small stand-in for DevExpress (DevExpress.XtraEditors.SplitContainerControl) over System.Windows.Forms.SplitContainer.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraEditors
{
    public enum SplitFixedPanel { None, Panel1, Panel2 }

    public class SplitGroupPanel : Panel, ISupportInitialize
    {
        public bool ShowCaption { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    public class SplitContainerControl : Control, ISupportInitialize
    {
        private readonly SplitContainer _split;
        private int _position = -1;
        private SplitFixedPanel _fixedPanel = SplitFixedPanel.Panel1;
        private bool _applying;

        public SplitContainerControl()
        {
            _split = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Vertical };
            Panel1 = new SplitGroupPanel { Dock = DockStyle.Fill };
            Panel2 = new SplitGroupPanel { Dock = DockStyle.Fill };
            _split.Panel1.Controls.Add(Panel1);
            _split.Panel2.Controls.Add(Panel2);
            _split.SplitterMoved += (s, e) => { if (!_applying && _split.Capture) _position = _split.SplitterDistance; };
            _split.Resize += (s, e) => ApplyPosition();
            Controls.Add(_split);
        }

        public SplitGroupPanel Panel1 { get; }
        public SplitGroupPanel Panel2 { get; }

        // DevExpress: Horizontal = true puts the panels side by side.
        public bool Horizontal
        {
            get { return _split.Orientation == Orientation.Vertical; }
            set { _split.Orientation = value ? Orientation.Vertical : Orientation.Horizontal; ApplyPosition(); }
        }

        public int SplitterPosition
        {
            get { return _position >= 0 ? _position : _split.SplitterDistance; }
            set { _position = value; ApplyPosition(); }
        }

        public SplitFixedPanel FixedPanel
        {
            get { return _fixedPanel; }
            set
            {
                _fixedPanel = value;
                _split.FixedPanel = value == SplitFixedPanel.Panel1 ? System.Windows.Forms.FixedPanel.Panel1 : value == SplitFixedPanel.Panel2 ? System.Windows.Forms.FixedPanel.Panel2 : System.Windows.Forms.FixedPanel.None;
            }
        }

        private void ApplyPosition()
        {
            if (_position < 0) return;
            var total = _split.Orientation == Orientation.Vertical ? _split.Width : _split.Height;
            if (total <= 0) return;
            var pos = Math.Max(_split.Panel1MinSize, Math.Min(_position, total - _split.Panel2MinSize - _split.SplitterWidth));
            _applying = true;
            try
            {
                if (pos > 0 && _split.SplitterDistance != pos) _split.SplitterDistance = pos;
            }
            catch (Exception)
            {
            }
            finally
            {
                _applying = false;
            }
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            ApplyPosition();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // os painéis tomam o tamanho do controle na hora, mesmo com o layout do controle suspenso
            _split.Size = ClientSize;
            ApplyPosition();
        }

        // A escala da janela (AutoScale) escala a posição do divisor e o conteúdo dos painéis; os limites dos painéis
        // vêm do tamanho do controle, e eles seguram o layout até o conteúdo estar escalado.
        protected override bool ScaleChildren => false;

        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            if (_position >= 0) _position = (int)Math.Round(_position * (Horizontal ? factor.Width : factor.Height));
            Panel1.SuspendLayout();
            Panel2.SuspendLayout();
            base.ScaleControl(factor, specified);
            foreach (var painel in new[] { Panel1, Panel2 })
            {
                foreach (Control controle in painel.Controls)
                    controle.Scale(factor);
                painel.ResumeLayout();
            }
        }

        // Entre BeginInit e EndInit os painéis seguram o layout do seu conteúdo; no EndInit, já com o tamanho e a posição
        // do divisor do designer, as âncoras do conteúdo contam a partir do tamanho dos painéis.
        public void BeginInit()
        {
            Panel1.SuspendLayout();
            Panel2.SuspendLayout();
        }

        public void EndInit()
        {
            ApplyPosition();
            foreach (var painel in new[] { Panel1, Panel2 })
            {
                painel.ResumeLayout(false);
                painel.PerformLayout();
            }
        }
    }
}
