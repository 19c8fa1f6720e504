using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Nampula.UI
{
    /// <summary>An event of a SAP form, as the methods of a FormSystem receive it.</summary>
    public class ItemEvent
    {
        public string FormUID { get; set; }
        public int FormType { get; set; }
        public BoEventTypes EventType { get; set; }
        public string ItemUID { get; set; }
        public int Row { get; set; }
        public bool BeforeAction { get; set; }
    }

    /// <summary>Marks a FormSystem method that handles an event of its SAP form (an item's, when ItemID is set).</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class FormSystemEventAttribute : Attribute
    {
        public BoEventTypes EventType { get; set; }
        public string ItemID { get; set; }
        public bool BeforeAction { get; set; }
    }

    /// <summary>
    /// A hook into a SAP Business One system form (by its form type): SAP's events of every form of that type are
    /// dispatched to the methods marked with [FormSystemEvent] (signature: (ItemEvent e, bool bubbleEvent)).
    /// </summary>
    public abstract class FormSystem
    {
        private readonly List<KeyValuePair<FormSystemEventAttribute, MethodInfo>> _handlers;

        protected FormSystem(int pFormTypeId)
        {
            FormTypeId = pFormTypeId;
            _handlers = GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .SelectMany(m => m.GetCustomAttributes<FormSystemEventAttribute>(true).Select(a => new KeyValuePair<FormSystemEventAttribute, MethodInfo>(a, m)))
                .ToList();
        }

        public int FormTypeId { get; }

        /// <summary>The SAP form of the event being handled.</summary>
        public SAPbouiCOM.Form FormBind { get; private set; }

        public SAPbouiCOM.Application SboApp { get { return ApplicationSAP.GetInstance().SAPApp; } }

        public SAPbouiCOM.Item GetItem(string pUID)
        {
            return FormBind.Items.Item(pUID);
        }

        public SAPbouiCOM.Item AddItem(string pUID, SAPbouiCOM.BoFormItemTypes pType)
        {
            return FormBind.Items.Add(pUID, pType);
        }

        public void ShowMessageError(Exception pEx)
        {
            while (pEx is TargetInvocationException && pEx.InnerException != null)
                pEx = pEx.InnerException;
            Application.GetInstance().SetTextOnStatusBar(pEx.Message, BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
            if (SboApp != null) SboApp.MessageBox(pEx.Message);
            else Helpers.MessageExceptionForm.Show(pEx);
        }

        internal bool HandleEvent(string pFormUID, ItemEvent pEvent)
        {
            var handlers = _handlers.Where(h => h.Key.EventType == pEvent.EventType
                && h.Key.BeforeAction == pEvent.BeforeAction
                && (string.IsNullOrEmpty(h.Key.ItemID) || h.Key.ItemID == pEvent.ItemUID)).ToList();
            if (handlers.Count == 0) return true;
            FormBind = SboApp.Forms.Item(pFormUID);
            foreach (var h in handlers)
            {
                try
                {
                    h.Value.Invoke(this, new object[] { pEvent, true });
                }
                catch (TargetInvocationException ex)
                {
                    ShowMessageError(ex.InnerException ?? ex);
                    if (pEvent.BeforeAction) return false;
                }
            }
            return true;
        }
    }
}
