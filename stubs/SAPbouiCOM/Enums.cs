// Stand-in for the SAP Business One UI API (SAPbouiCOM): the enumerations the add-on uses.
using System;

namespace SAPbouiCOM
{
    /// <summary>
    /// Each enumeration here holds only some members of the SAP UI API enumeration of the same
    /// name. For example, BoFormItemTypes there also has check boxes, rectangles and grids, so code
    /// naming any other member does not compile against this stub.
    /// </summary>
    public enum BoFormItemTypes
    {
        it_BUTTON = 4,
        it_STATIC = 8,
        it_EDIT = 16,
        it_FOLDER = 99,
        it_COMBO_BOX = 113,
        it_EXTEDIT = 118,
        it_MATRIX = 127,
        it_BUTTON_COMBO = 129
    }

    public enum BoFormMode
    {
        fm_FIND_MODE = 0,
        fm_OK_MODE = 1,
        fm_UPDATE_MODE = 2,
        fm_ADD_MODE = 3,
        fm_VIEW_MODE = 4,
        fm_PRINT_MODE = 5
    }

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
        et_FORM_DATA_ADD = 33,
        et_FORM_DATA_UPDATE = 34,
        et_FORM_DATA_LOAD = 36
    }

    public enum BoAppEventTypes
    {
        aet_ShutDown = 1,
        aet_CompanyChanged = 2,
        aet_LanguageChanged = 3,
        aet_ServerTerminition = 4
    }

    public enum BoStatusBarMessageType
    {
        smt_None = 0,
        smt_Warning = 1,
        smt_Error = 2,
        smt_Success = 3
    }

    public enum BoMessageTime
    {
        bmt_Short = 0,
        bmt_Medium = 1,
        bmt_Long = 2
    }

    public enum BoMenuType
    {
        mt_SEPERATOR = 0,
        mt_STRING = 1,
        mt_POPUP = 2
    }

    public enum BoExpandType
    {
        et_DescriptionOnly = 0,
        et_ValueOnly = 1,
        et_ValueDescription = 2
    }

    public enum BoLanguages
    {
        ln_English = 3,
        ln_Portuguese_Br = 29
    }

    public enum BoDataType
    {
        dt_SHORT_TEXT = 1,
        dt_LONG_TEXT = 2,
        dt_DATE = 3
    }

    public enum BoCellClickType
    {
        ct_Regular = 0,
        ct_Linked = 1
    }

    public enum BoSearchKey
    {
        psk_Index = 0,
        psk_ByValue = 1,
        psk_ByDescription = 2
    }

    [Flags]
    public enum BoAutoFormMode
    {
        afm_Ok = 1,
        afm_Add = 2,
        afm_Find = 4,
        afm_View = 8
    }

    public enum BoAutoManagedAttr
    {
        ama_Visible = 0,
        ama_Editable = 1
    }

    public enum BoModeVisualBehavior
    {
        mvb_False = 0,
        mvb_True = 1,
        mvb_Default = 2
    }

    public enum BoButtonTypes
    {
        bt_Caption = 0,
        bt_Image = 1
    }

    public enum BoFormObjectEnum
    {
        fo_UserDefinedObject = 0
    }
}
