// Small stand-in for DevExpress (DevExpress.XtraTab): a tab control over System.Windows.Forms.TabControl.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraTab
{
    /// <summary>
    /// Unlike DevExpress, the appearances, border styles, ShowTabHeader and tab widths are only
    /// stored and change nothing on screen. A page with PageVisible false still shows its tab, and
    /// BeginInit and EndInit do nothing. MultiLine maps True to the WinForms Multiline flag, and
    /// maps Default or False to false.
    /// </summary>
    public class PageAppearance
    {
        public AppearanceObject Header { get; } = new AppearanceObject();
    }

    public class XtraTabPage : System.Windows.Forms.TabPage
    {
        public XtraTabPage()
        {
            UseVisualStyleBackColor = true;
        }

        public PageAppearance Appearance { get; } = new PageAppearance();
        public bool PageVisible { get; set; } = true;
        public int TabPageWidth { get; set; }
    }

    public class XtraTabPageCollection : IEnumerable<XtraTabPage>
    {
        private readonly System.Windows.Forms.TabControl.TabPageCollection _pages;

        public XtraTabPageCollection(System.Windows.Forms.TabControl.TabPageCollection pages)
        {
            _pages = pages;
        }

        public int Count { get { return _pages.Count; } }

        public XtraTabPage this[int index] { get { return (XtraTabPage)_pages[index]; } }

        public void Add(XtraTabPage page)
        {
            _pages.Add(page);
        }

        public void AddRange(XtraTabPage[] pages)
        {
            foreach (var p in pages) _pages.Add(p);
        }

        public void Insert(int index, XtraTabPage page)
        {
            _pages.Insert(index, page);
        }

        public void Remove(XtraTabPage page)
        {
            _pages.Remove(page);
        }

        public bool Contains(XtraTabPage page)
        {
            return _pages.Contains(page);
        }

        public int IndexOf(XtraTabPage page)
        {
            return _pages.IndexOf(page);
        }

        public IEnumerator<XtraTabPage> GetEnumerator()
        {
            foreach (var p in _pages) yield return (XtraTabPage)p;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class XtraTabControl : System.Windows.Forms.TabControl, ISupportInitialize
    {
        public XtraTabControl()
        {
            TabPages = new XtraTabPageCollection(base.TabPages);
        }

        public new XtraTabPageCollection TabPages { get; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public PageAppearance AppearancePage { get; } = new PageAppearance();
        public BorderStyles BorderStyle { get; set; }
        public BorderStyles BorderStylePage { get; set; }
        public DefaultBoolean ShowTabHeader { get; set; } = DefaultBoolean.Default;
        public int TabPageWidth { get; set; }

        public new DefaultBoolean Multiline
        {
            get { return base.Multiline ? DefaultBoolean.True : DefaultBoolean.False; }
            set { base.Multiline = value == DefaultBoolean.True; }
        }

        public DefaultBoolean MultiLine
        {
            get { return Multiline; }
            set { Multiline = value; }
        }

        public XtraTabPage SelectedTabPage
        {
            get { return (XtraTabPage)SelectedTab; }
            set { SelectedTab = value; }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}
