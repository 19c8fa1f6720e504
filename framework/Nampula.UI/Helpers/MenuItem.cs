using System;
using System.Collections.Generic;
using System.Drawing;

namespace Nampula.UI.Helpers
{
    public enum BoMenuType
    {
        mt_STRING,
        mt_POPUP
    }

    public class MenuEventArgs : EventArgs
    {
        public MenuEventArgs(MenuItem pMenu, bool pBeforeAction)
        {
            Menu = pMenu;
            BeforeAction = pBeforeAction;
        }

        public MenuItem Menu { get; }
        public bool BeforeAction { get; }
    }

    public class ApplicationEventArgs : EventArgs
    {
    }

    /// <summary>Um menu do cliente do SAP Business One: um existente (pelo seu id) ou um que a aplicação inclui.</summary>
    public class MenuItem
    {
        private static readonly Dictionary<string, MenuItem> s_created = new Dictionary<string, MenuItem>();
        private static int s_sequence;

        internal MenuItem(string pUID)
        {
            UID = pUID;
        }

        public MenuItem(MenuItem pParent, BoMenuType pType, string pCaption, Bitmap pImage = null)
        {
            UID = "mnu" + Application.GetInstance().NameSpace + (++s_sequence);
            Caption = pCaption;
            Image = pImage;
            var app = ApplicationSAP.GetInstance().SAPApp;
            if (app != null)
            {
                if (app.Menus.Exists(UID)) app.Menus.RemoveEx(UID);
                SAPbouiCOM.BoMenuType type;
                Enum.TryParse(pType.ToString(), out type);
                var parent = app.Menus.Item(pParent.UID);
                parent.SubMenus.Add(UID, pCaption, type, parent.SubMenus.Count);
            }
            s_created[UID] = this;
        }

        public string UID { get; }
        public string Caption { get; }
        public Bitmap Image { get; }

        public event EventHandler<MenuEventArgs> OnAfterClick;

        internal static bool Dispatch(string pUID, bool pBeforeAction)
        {
            MenuItem menu;
            if (pUID == null || !s_created.TryGetValue(pUID, out menu)) return true;
            if (!pBeforeAction) menu.OnAfterClick?.Invoke(menu, new MenuEventArgs(menu, pBeforeAction));
            return true;
        }
    }
}
