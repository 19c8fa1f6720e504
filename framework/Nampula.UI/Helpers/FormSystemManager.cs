/*
 * A single shared manager keeps registered FormSystem prototypes and routes SAP item, data and
 * menu events to them by the form's numeric type. On the first event for a form UID, it creates
 * fresh instances of each matching prototype's type and caches them under that UID. Each open form
 * thus keeps its own handler state until its after-action close event removes the entry. The three
 * entry points convert the SAP event into an ItemEvent and share one Dispatch, which combines the
 * handlers' results with a logical AND.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Nampula.UI.Helpers
{
    /// <summary>Guarda os ganchos FormSystem e lhes entrega os eventos do SAP das telas do seu tipo.</summary>
    public class FormSystemManager
    {
        /// <summary>
        /// Created by the first call to Instance.
        /// </summary>
        private static FormSystemManager s_instance;
        /// <summary>
        /// Prototypes only: these instances never get events themselves. Each type is re-created
        /// per form by DoFormulario, so a subclass needs a public parameterless constructor.
        /// </summary>
        private readonly List<FormSystem> _forms = new List<FormSystem>();
        // os FormSystem de cada formulário aberto: cada formulário tem o seu, novo, do tipo do registrado, do seu
        // primeiro evento até o seu fechamento
        private readonly Dictionary<string, List<FormSystem>> _porFormulario = new Dictionary<string, List<FormSystem>>();

        public static FormSystemManager Instance()
        {
            return s_instance ?? (s_instance = new FormSystemManager());
        }

        /// <summary>
        /// Registering the same type twice gives two instances per form, and both receive every
        /// event.
        /// </summary>
        public void AddFormWath(FormSystem pForm)
        {
            _forms.Add(pForm);
        }

        private static BoEventTypes? Map(SAPbouiCOM.BoEventTypes pType)
        {
            BoEventTypes type;
            // Maps by member name. An SAP event type with no member of the same name here yields
            // null, and the event is then let through with true.
            return Enum.TryParse(pType.ToString(), out type) ? type : (BoEventTypes?)null;
        }

        private static int FormType(string pFormTypeEx)
        {
            int type;
            // A FormTypeEx that is not an integer becomes 0, so it reaches only prototypes
            // registered with type 0.
            return int.TryParse(pFormTypeEx, out type) ? type : 0;
        }

        private bool Dispatch(string pFormUID, int pFormType, ItemEvent pEvent)
        {
            // Every instance runs even after one returns false, and a single false makes the
            // result false. For example, results true, false, true give false.
            var bubble = true;
            foreach (var form in DoFormulario(pFormUID, pFormType))
                bubble &= form.HandleEvent(pFormUID, pEvent);
            // The cache entry is dropped only on the after-action close. A close cancelled in its
            // before-action keeps the instances.
            if (pEvent.EventType == BoEventTypes.et_FORM_CLOSE && !pEvent.BeforeAction)
                _porFormulario.Remove(pFormUID);
            return bubble;
        }

        private List<FormSystem> DoFormulario(string pFormUID, int pFormType)
        {
            // Returns the same instances on every later event for this UID, with their FormBind
            // and any fields they set.
            if (_porFormulario.TryGetValue(pFormUID, out var forms))
                return forms;
            forms = _forms.Where(f => f.FormTypeId == pFormType)
                .Select(f => (FormSystem)Activator.CreateInstance(f.GetType())).ToList();
            // A form with no matching prototype is not cached, so its type is scanned again on
            // each event.
            if (forms.Count > 0)
                _porFormulario[pFormUID] = forms;
            return forms;
        }

        internal bool Dispatch(string pFormUID, SAPbouiCOM.ItemEvent pVal)
        {
            var type = Map(pVal.EventType);
            if (type == null) return true;
            var formType = FormType(pVal.FormTypeEx);
            return Dispatch(pFormUID, formType, new ItemEvent
            {
                FormUID = pFormUID,
                FormType = formType,
                EventType = type.Value,
                ItemUID = pVal.ItemUID,
                Row = pVal.Row,
                BeforeAction = pVal.BeforeAction
            });
        }

        internal bool Dispatch(SAPbouiCOM.BusinessObjectInfo pInfo)
        {
            var type = Map(pInfo.EventType);
            if (type == null) return true;
            var formType = FormType(pInfo.FormTypeEx);
            // Data events carry no item or row, so ItemUID stays null and Row is 0. Only handlers
            // without an ItemID receive them.
            return Dispatch(pInfo.FormUID, formType, new ItemEvent
            {
                FormUID = pInfo.FormUID,
                FormType = formType,
                EventType = type.Value,
                BeforeAction = pInfo.BeforeAction
            });
        }

        /// <summary>Um clique de menu chega aos ganchos do tipo da tela ativa como et_MENU_CLICK com o id do menu como item.</summary>
        internal bool Dispatch(string pMenuUID, bool pBeforeAction)
        {
            // A menu click names no form, so the active form is the target. With no SAP
            // application or no active form, the click is let through.
            var app = ApplicationSAP.GetInstance().SAPApp;
            var form = app?.Forms.ActiveForm;
            if (form == null) return true;
            var formType = FormType(form.TypeEx);
            // The menu id becomes ItemUID, so a handler for a given menu declares that id as its
            // ItemID.
            return Dispatch(form.UniqueID, formType, new ItemEvent
            {
                FormUID = form.UniqueID,
                FormType = formType,
                EventType = BoEventTypes.et_MENU_CLICK,
                ItemUID = pMenuUID,
                BeforeAction = pBeforeAction
            });
        }
    }
}
