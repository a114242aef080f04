#pragma warning disable 1591

namespace MsLily {
    /// <summary>
    /// Members without explicit values number upward from 0 (CoreError is 0, Event_SelectionChange
    /// is 17), so default(CoreMessage) is CoreError, not Default.
    /// </summary>
    public enum CoreMessage
    {
        CoreError,
        ContextMenu_SendToMsLily,
        RibbonButton_Editor,
        RibbonButton_Copy,
        RibbonButton_Cut,
        RibbonButton_TemplateSelected,
        WinSettings_ShowVars,
        WinSettings_AnalyzeDoc,
        WinSettings_ShowTags,
        WinSettings_CleanUpDoc,
        WinSettings_ClearErrorFlag,
        WinSettings_ConvertTagging,
        Panel_Hide,
        Panel_RefreshStyle,
        Snippets_Refresh,
        Snippets_ReloadCurrent,
        Event_DoubleClick,
        Event_SelectionChange,
        Default = 0xffff,
    }
    public enum DocDataUpgradePreference
    {
        Ask = 0,
        AlwaysUpgrade = 1,
        NeverUpgrade = 2,
    }
    /// <summary>
    /// Dual lets COM callers use either late-bound IDispatch calls or early-bound vtable calls, and
    /// ComVisible exposes the interface to COM.
    /// </summary>
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface IAddInHelper
    {
        int MsLilyAddIn_5_LoadTemplates();
        bool MsLilyAddIn_10_CheckLilyPondPath(string filename);
        bool MsLilyAddIn_14_PanelCount();
        bool MsLilyAddIn_15_FindMsLilyDoc(Microsoft.Office.Interop.Word.Document doc);
        bool MsLilyAddIn_20_FindMsLilyDoc(string docname);
        string MsLilyAddIn_25_CompileLyCode(string docname);
        bool MsLilyDoc_1000_OnPanelButtonInsert(string docname);
    }
    public enum InsertStepType
    {
        DocumentChange = 0,
        WindowActivate = 1,
        SelectionChange = 2,
        RibbonCopyCut = 3,
        RibbonPaste = 4,
        RightClick = 5,
        Unknown = 6,
    }
    /// <summary>
    /// Each nonzero value is a distinct power of two, so levels can be OR-ed together and tested
    /// with bitwise AND.
    /// </summary>
    public enum LogLevels
    {
        Off = 0,
        SelectionChange = 1,
        HandlerWindowActivate = 2,
        HandlerSelectionChange = 4,
        CountImages = 8,
        CompileLyCode = 16,
        CopyCutPaste = 32,
        HandlerDocumentOpen = 64,
        ProtectedModeStartup = 128,
        PanelMonitor = 256,
        StartupMonitor = 512,
        MsLilyDoc = 1024,
        DebugMsgPopups = 2048,
        WindowSettings = 4096,
        SnippetManager = 8192,
        InsertionTumbler = 16384,
        PanelButtons = 32768,
        Testing = 65536,
        ToolTips = 131072,
        Unset = 262144,
        Exception = 524288,
        /// <summary>
        /// 0xffff is 65535, the OR of every flag from SelectionChange (1) through PanelButtons
        /// (32768). It leaves out Testing, ToolTips, Unset and Exception.
        /// </summary>
        Default = 0xffff,
    }
    public enum SnippetType
    {
        Simple = 0,
        Advanced = 1,
        Template = 2,
        Wrapper = 3,
    }
}
