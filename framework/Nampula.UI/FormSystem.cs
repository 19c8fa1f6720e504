using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Nampula.UI
{
    /// <summary>Um evento de uma tela do SAP, como os métodos de um FormSystem o recebem.</summary>
    public class ItemEvent
    {
        public string FormUID { get; set; }
        public int FormType { get; set; }
        public BoEventTypes EventType { get; set; }
        public string ItemUID { get; set; }
        public int Row { get; set; }
        public bool BeforeAction { get; set; }
    }

    /// <summary>Marca um método de FormSystem que trata um evento da sua tela do SAP (de um item, quando ItemID é informado).</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class FormSystemEventAttribute : Attribute
    {
        public BoEventTypes EventType { get; set; }
        public string ItemID { get; set; }
        public bool BeforeAction { get; set; }
    }

    /// <summary>
    /// Um gancho numa tela de sistema do SAP Business One (pelo seu tipo de tela): os eventos do SAP de toda tela desse tipo são
    /// entregues aos métodos marcados com [FormSystemEvent] (assinatura: (ItemEvent e, bool bubbleEvent)).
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

        /// <summary>A tela do SAP do evento em tratamento.</summary>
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
                    var args = new object[] { pEvent, true };
                    h.Value.Invoke(this, args);
                    if (pEvent.BeforeAction && !(bool)args[1]) return false;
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
