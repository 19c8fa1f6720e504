namespace Nampula.UI
{
    public enum BoFormMode
    {
        fm_ADD_MODE,
        fm_OK_MODE,
        fm_UPDATE_MODE,
        fm_FIND_MODE,
        fm_EDIT_MODE,
        fm_PRINT_MODE
    }

    public enum BoDataType
    {
        dt_SHORT_TEXT,
        dt_LONG_TEXT,
        dt_DATE,
        dt_SHORT_NUMBER,
        dt_LONG_NUMBER,
        dt_RATE,
        dt_SUM
    }

    public enum BoMessageTime
    {
        bmt_Short,
        bmt_Medium,
        bmt_Long
    }

    public enum BoStatusBarMessageType
    {
        smt_None,
        smt_Warning,
        smt_Error,
        smt_Success
    }

    /// <summary>Tipos de objeto do SAP Business One que um botão de ligação abre (os valores são os ids de tipo de objeto do SAP).</summary>
    public enum BoLinkedObject
    {
        lf_BusinessPartner = 2
    }

    /// <summary>Tipos de evento da UI do SAP Business One, pelos ids do SAP.</summary>
    public enum BoEventTypes
    {
        et_ITEM_PRESSED = 1,
        et_KEY_DOWN = 2,
        et_COMBO_SELECT = 5,
        et_CLICK = 6,
        et_VALIDATE = 10,
        et_FORM_LOAD = 16,
        et_FORM_ACTIVATE = 18,
        et_FORM_CLOSE = 20,
        et_FORM_RESIZE = 21,
        et_MENU_CLICK = 32,
        et_FORM_DATA_ADD = 9003,
        et_FORM_DATA_UPDATE = 9004,
        et_FORM_DATA_LOAD = 9006
    }

    public enum eShowTextCombo
    {
        Description,
        Both,
        Id
    }

    public enum eValueAlign
    {
        Left,
        Top
    }

    public enum TextModificationPopulationModeEnum
    {
        tmpm_Manual
    }
}

namespace Nampula.UI
{
    public enum BoSearchKey
    {
        psk_Index,
        psk_ByValue
    }
}
