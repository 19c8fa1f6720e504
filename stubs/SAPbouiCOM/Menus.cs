// Stand-in for the SAP Business One UI API (SAPbouiCOM): the client's menus. The standard ones are the modules
// the add-on hangs its menus on (43520 Módulos: 2048 Vendas, 2304 Compras, 3072 Estoque) and 1304 Atualizar.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace SAPbouiCOM
{
    public class Menus : IEnumerable
    {
        internal const string Refresh = "1304";

        private readonly Application _application;
        private readonly List<MenuItem> _items = new List<MenuItem>();

        internal Menus(Application application)
        {
            _application = application;
        }

        /// <summary>
        /// Only a handful of the client's standard menus exist here (the modules with three of
        /// their entries, and the data menu with its refresh entry), unlike the real client, which
        /// has many more, so any other standard menu UID is not found.
        /// </summary>
        internal static Menus Standard(Application application)
        {
            var menus = new Menus(application);
            var modules = menus.Append("43520", "Módulos", BoMenuType.mt_POPUP);
            modules.SubMenus.Append("2048", "Vendas - C/R", BoMenuType.mt_POPUP);
            modules.SubMenus.Append("2304", "Compras - C/P", BoMenuType.mt_POPUP);
            modules.SubMenus.Append("3072", "Estoque", BoMenuType.mt_POPUP);
            var data = menus.Append("1280", "Dados", BoMenuType.mt_POPUP);
            data.SubMenus.Append(Refresh, "Atualizar", BoMenuType.mt_STRING);
            return menus;
        }

        internal IEnumerable<MenuItem> Children => _items;

        public int Count => _items.Count;

        // By position among these menus, or by UID anywhere below them.
        public MenuItem Item(object Index)
        {
            if (Index is int position)
            {
                return _items[position];
            }

            var uid = Convert.ToString(Index, CultureInfo.InvariantCulture);
            return Find(uid) ?? throw new InvalidOperationException("Menu - Not found [" + uid + "]");
        }

        public bool Exists(string UniqueID)
        {
            return Find(UniqueID) != null;
        }

        public MenuItem Add(string UniqueID, string String, BoMenuType Type, int Position)
        {
            if (_application.Menus.Exists(UniqueID))
            {
                throw new InvalidOperationException("Menu - Already exists [" + UniqueID + "]");
            }

            var item = new MenuItem(_application, UniqueID, String, Type);
            _items.Insert(Position < 0 || Position > _items.Count ? _items.Count : Position, item);
            _application.MenusChanged();
            return item;
        }

        public void Remove(MenuItem oMenuItem)
        {
            _items.Remove(oMenuItem);
            _application.MenusChanged();
        }

        public void RemoveEx(string UniqueID)
        {
            var parent = Parent(UniqueID) ?? throw new InvalidOperationException("Menu - Not found [" + UniqueID + "]");
            parent.Remove(parent._items.First(i => i.UID == UniqueID));
        }

        public IEnumerator GetEnumerator()
        {
            return _items.ToList().GetEnumerator();
        }

        private MenuItem Append(string uid, string text, BoMenuType type)
        {
            var item = new MenuItem(_application, uid, text, type);
            _items.Add(item);
            return item;
        }

        private MenuItem Find(string uid)
        {
            foreach (var item in _items)
            {
                if (item.UID == uid)
                {
                    return item;
                }

                var found = item.SubMenus.Find(uid);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }

        private Menus Parent(string uid)
        {
            return _items.Any(i => i.UID == uid) ? this : _items.Select(i => i.SubMenus.Parent(uid)).FirstOrDefault(p => p != null);
        }
    }

    public class MenuItem
    {
        internal MenuItem(Application application, string uid, string text, BoMenuType type)
        {
            UID = uid;
            String = text;
            Type = type;
            SubMenus = new Menus(application);
        }

        public string UID { get; }

        public string String { get; set; }

        public BoMenuType Type { get; }

        public bool Enabled { get; set; } = true;

        public Menus SubMenus { get; }
    }
}
