/*
 * Declares the add-in's shared state: the panel list, the settings window, the templates, the
 * LilyPond process, the logging state and the values LoadSettings fills in, most of them behind
 * plain get/set properties. It also holds the VSTO host wiring. Initialize binds Application and
 * Globals.MsLilyAddIn, and FinishInitialization attaches the Startup and Shutdown handlers before
 * startup is raised. Most fields hold only their type default until LoadSettings and
 * MsLilyAddIn_Startup run, so code that runs earlier sees nulls and zeros.
 */
using Word = Microsoft.Office.Interop.Word;
using Office = Microsoft.Office.Core;
using System;

namespace MsLily
{
    public sealed partial class MsLilyAddIn
    {
        /// <summary>
        /// Created on the first request in RequestComAddInAutomationService and reused afterwards.
        /// </summary>
        private AddInHelper comAddinObject;
        /// <summary>
        /// Source of the events handled by Handler_SelectionChange; it is started at startup and
        /// stopped at shutdown.
        /// </summary>
        private MsLilySelectionWatcher SelectionChangeWatcher;
        /// <summary>
        /// Holds one MsLilyDoc per document window. It is created in MsLilyAddIn_Startup, grown by
        /// AddPanel and pruned by CleanUpPanels.
        /// </summary>
        private System.Collections.Generic.List<MsLilyDoc> docpanels;
        /// <summary>
        /// Replaced with a new form whenever the old one has been disposed.
        /// </summary>
        private MsLilySettings winsettings_ = null;
        /// <summary>
        /// Created in CreateRibbonExtensibilityObject, so templates stays null until Office asks
        /// for the ribbon.
        /// </summary>
        private System.Collections.Generic.List<MsLilyTemplate> templates_;
        private MsLilyRibbon msl_RibbonEntry_ = null;
        private string msl_WordVersion_;

        #region Settings vars

        private string msl_VarAltTextHead_;
        private int msl_ImgVarIndexMax_;
        private string msl_VarName_ImgVarIndexMax_;
        /// <summary>
        /// Pattern for an underscore followed by the GUID shape: groups of 8, 4, 4, 4 and 12
        /// characters with hyphens between. Each dot accepts any character.
        /// </summary>
        private string msl_Regex_DocGUID_ = "_........-....-....-....-............";

        /// <summary>
        /// Path of the executable relative to msl_LyRoot; msl_LyExe below holds the full path that
        /// is started.
        /// </summary>
        private string msl_LyPath_;
        private string msl_LyExe_;
        /// <summary>
        /// One Process object is reused for every LilyPond run, so StartInfo values set by one run
        /// stay for the next.
        /// </summary>
        System.Diagnostics.Process lyexe;
        /// <summary>
        /// These feed the LilyPond command line built in CompileLyCode: the transparency option,
        /// the resolution in dpi and the fixed arguments below.
        /// </summary>
        private string msl_LyTransparentPNG_;
        private int msl_LyResolution_;
        private int msl_LyDefaultStaffSize_;
        private int msl_TabSize_;
        private bool msl_CropImages_;
        private bool msl_AttachToPage_;
        private bool msl_VerticalAlign_;
        private bool msl_ShowAdvancedEditor_;
        private string msl_DefaultAdvancedWrapper_;
        /// <summary>
        /// Same text as the line-width line in msl_LyTemplate_SimpleSnippetWrapper;
        /// Test_ValidateImage uses it to rebuild that line.
        /// </summary>
        private string msl_KeywordDynamicLineWidth_ = "line-width = MsLilyDynamicLineWidth";
        private string msl_LyArgs_;
        private string msl_LyTag_SectionBreak_;
        /// <summary>
        /// Marker strings set in LoadSettings. The placeholder is the line the wrapper templates
        /// keep for simple code.
        /// </summary>
        private string msl_LyTag_SimpleCodeWrapper_;
        private string msl_LyTag_SimpleCodePlaceholder_;
        private string msl_LyTemplate_Simple_;
        private string msl_LyTemplate_SimpleSnippetWrapper_;

        private bool msl_VisibleDocLinks_;
        private string msl_LyLinkReference_;
        private string msl_LyLinkLearning_;
        private string msl_LinkTutorials_;
        private string msl_LinkUpgrade_;
        private bool msl_VisibleOnStartup_;
        /// <summary>
        /// These initial colours are set again in LoadSettings.
        /// </summary>
        private System.Drawing.Color msl_EditorForeColor_ = System.Drawing.Color.Black;
        private System.Drawing.Color msl_EditorBackColor_ = System.Drawing.Color.White;
        private System.Drawing.Font msl_EditorFont_ = null;
        private float msl_EditorFontSize_;
        private string msl_CopyText_ = "_MsLilyCopiedImage";
        /// <summary>
        /// Reset to false by LoadSettings.
        /// </summary>
        private bool msl_FlagPasting_ = false;
        private string msl_Clipboard_;
        /// <summary>
        /// Created at startup with the Word application. Handler_SelectionChange reports each
        /// watcher event to it.
        /// </summary>
        private InsertionTumbler InsertLock_ = null;
        /// <summary>
        /// Shared clipboard map; the self-tests read an ImgCount entry and one entry per image tag
        /// from it.
        /// </summary>
        System.Collections.Concurrent.ConcurrentDictionary<string, string> clipbuf_ = null;
        #endregion

        #region diagnostics
        /// <summary>
        /// Unbounded text that LogError appends to; it stays unassigned until the first LogError or
        /// ClearLog.
        /// </summary>
        private string msl_Log;
        /// <summary>
        /// Starts at Default, so until LogLevel changes, only entries whose level overlaps Default
        /// are kept.
        /// </summary>
        private LogLevels LogLevel_ = LogLevels.Default;
        private System.Collections.Generic.Queue<string> msl_LogQueue;
        /// <summary>
        /// Upper bound on the number of entries Log keeps in the queue.
        /// </summary>
        private int msl_LogQueueSize = 500;
        /// <summary>
        /// Re-entrancy guard for Handler_SelectionChange; Test_Insert30Images also sets it for its
        /// whole run.
        /// </summary>
        private bool _DisableHandlerSelectionChange = false;
        private System.Exception msl_Exc_ = null;
        /// <summary>
        /// Set by ResetRegistry so MsLilyAddIn_Shutdown skips SaveSettings for the rest of the
        /// session.
        /// </summary>
        private bool msl_ResetRegistry_ = false;
        #endregion

        /// <summary>
        /// Type.Missing is the value COM calls accept for an omitted optional argument.
        /// </summary>
        private object missing = System.Type.Missing;
        /* *****************************************************
         *  MsLily properties: managed fields *
         ********************************************************/

        public MsLilySettings winsettings
        {
            get { return winsettings_; }
            set { winsettings_ = value; }
        }

        public System.Collections.Generic.List<MsLilyTemplate> templates
        {
            // Read-only; the list behind it is created only in CreateRibbonExtensibilityObject.
            get { return templates_; }
        }

        public MsLilyRibbon msl_RibbonEntry
        {
            get { return msl_RibbonEntry_; }
            set { msl_RibbonEntry_ = value; }
        }

        public string msl_WordVersion
        {
            get { return msl_WordVersion_; }
            set { msl_WordVersion_ = value; }
        }

        public string msl_VarAltTextHead
        {
            get { return msl_VarAltTextHead_; }
            set { msl_VarAltTextHead_ = value; }
        }

        public int msl_ImgVarIndexMax
        {
            get { return msl_ImgVarIndexMax_; }
            set { msl_ImgVarIndexMax_ = value; }
        }

        public string msl_Regex_DocGUID
        {
            get { return msl_Regex_DocGUID_; }
            set { msl_Regex_DocGUID_ = value; }
        }

        /// <summary>
        /// Written only by LoadSettings and GetLilyPondPathFromRegistry in this class.
        /// </summary>
        public string msl_LyRoot { get; private set; }

        public string msl_LyPath
        {
            get { return msl_LyPath_; }
            set { msl_LyPath_ = value; }
        }

        public string msl_LyExe
        {
            get { return msl_LyExe_; }
            set { msl_LyExe_ = value; }
        }

        public string msl_LyTransparentPNG
        {
            get { return msl_LyTransparentPNG_;}
            set { msl_LyTransparentPNG_ = value; }
        }

        public int msl_LyResolution
        {
            get { return msl_LyResolution_; }
            set { msl_LyResolution_ = value; }
        }

        public int msl_LyDefaultStaffSize
        {
            get { return msl_LyDefaultStaffSize_; }
            set { msl_LyDefaultStaffSize_ = value; }
        }

        public int msl_TabSize
        {
            get { return msl_TabSize_; }
            set { msl_TabSize_ = value; }
        }

        public bool msl_CropImages
        {
            get { return msl_CropImages_; }
            set { msl_CropImages_ = value; }
        }

        public bool msl_AttachToPage
        {
            get { return msl_AttachToPage_; }
            set { msl_AttachToPage_ = value; }
        }

        public bool msl_VerticalAlign
        {
            get { return msl_VerticalAlign_; }
            set { msl_VerticalAlign_ = value; }
        }

        public bool msl_ShowAdvancedEditor
        {
            get { return msl_ShowAdvancedEditor_; }
            set { msl_ShowAdvancedEditor_ = value; }
        }

        public string msl_DefaultAdvancedWrapper
        {
            get { return msl_DefaultAdvancedWrapper_; }
            set { msl_DefaultAdvancedWrapper_ = value; }
        }

        public string msl_KeywordDynamicLineWidth
        {
            get { return msl_KeywordDynamicLineWidth_; }
            set { msl_KeywordDynamicLineWidth_ = value; }
        }

        public string msl_LyArgs
        {
            get { return msl_LyArgs_; }
            set { msl_LyArgs_ = value; }
        }

        public string msl_LyTag_SectionBreak
        {
            get { return msl_LyTag_SectionBreak_; }
            set { msl_LyTag_SectionBreak_ = value; }
        }

        public string msl_LyTag_SimpleCodeWrapper
        {
            get { return msl_LyTag_SimpleCodeWrapper_; }
            set { msl_LyTag_SimpleCodeWrapper_ = value; }
        }

        public string msl_LyTag_SimpleCodePlaceholder
        {
            get { return msl_LyTag_SimpleCodePlaceholder_; }
            set { msl_LyTag_SimpleCodePlaceholder_ = value; }
        }

        public string msl_LyTemplate_Simple
        {
            get { return msl_LyTemplate_Simple_;}
            set { msl_LyTemplate_Simple_ = value; }
        }

        public string msl_LyTemplate_SimpleSnippetWrapper
        {
            get { return msl_LyTemplate_SimpleSnippetWrapper_; }
            set { msl_LyTemplate_SimpleSnippetWrapper_ = value; }
        }

        public bool msl_VisibleDocLinks
        {
            get { return msl_VisibleDocLinks_; }
            set { msl_VisibleDocLinks_ = value; }
        }

        public string msl_LyLinkReference
        {
            get { return msl_LyLinkReference_; }
            set { msl_LyLinkReference_ = value; }
        }

        public string msl_LyLinkLearning
        {
            get { return msl_LyLinkLearning_; }
            set { msl_LyLinkLearning_ = value; }
        }

        public string msl_LinkTutorials
        {
            get { return msl_LinkTutorials_; }
            set { msl_LinkTutorials_ = value; }
        }

        public string msl_LinkUpgrade
        {
            get { return msl_LinkUpgrade_; }
            set { msl_LinkUpgrade_ = value; }
        }

        public bool msl_VisibleOnStartup
        {
            get { return msl_VisibleOnStartup_; }
            set { msl_VisibleOnStartup_ = value; }
        }

        public System.Drawing.Color msl_EditorForeColor
        {
            get { return msl_EditorForeColor_; }
            set { msl_EditorForeColor_ = value; }
        }
        
        public System.Drawing.Color msl_EditorBackColor
        {
            get { return msl_EditorBackColor_; }
            set { msl_EditorBackColor_ = value; }
        }

        public System.Drawing.Font msl_EditorFont
        {
            get { return msl_EditorFont_; }
            set { msl_EditorFont_ = value; }
        }

        public float msl_EditorFontSize
        {
            get { return msl_EditorFontSize_; }
            set { msl_EditorFontSize_ = value; }
        }

        public string msl_CopyText
        {
            get { return msl_CopyText_; }
            set { msl_CopyText_ = value; }
        }

        public bool msl_FlagPasting
        {
            get { return msl_FlagPasting_; }
            set { msl_FlagPasting_ = value; }
        }

        public string msl_Clipboard
        {
            get { return msl_Clipboard_; }
            set { msl_Clipboard_ = value; }
        }

        public InsertionTumbler InsertLock { get { return InsertLock_; } }
        public System.Collections.Concurrent.ConcurrentDictionary<string, string> clipbuf {  get { return clipbuf_; } }
        /// <summary>
        /// Set to true in LoadSettings; Test_ValidateImage chooses which tag checks apply from it.
        /// </summary>
        public bool AltTextNaming { get; private set; }
    
        #region Diagnostics
        public LogLevels LogLevel
        {
            get { return LogLevel_; }
            set { LogLevel_ = value; }
        }

        public bool msl_LogBuffering { get; set; }

        /// <summary>
        /// Public so the self-tests and other callers can switch selection handling off and on.
        /// </summary>
        public bool DisableHandlerSelectionChange
        {
            get { return _DisableHandlerSelectionChange; }
            set { _DisableHandlerSelectionChange = value; }
        }

        public System.Exception msl_Exc
        {
            get { return msl_Exc_; }
            set { msl_Exc_ = value; }
        }
        
        public bool msl_ResetRegistry
        {
            get { return msl_ResetRegistry_; }
            set { msl_ResetRegistry_ = value; }
        }
        #endregion

        #region VSTO designer code
        /// <summary>
        /// These three fields stay null until Initialize and InitializeControls assign them.
        /// </summary>
        internal Microsoft.Office.Tools.CustomTaskPaneCollection CustomTaskPanes;
        internal Microsoft.Office.Tools.SmartTagCollection VstoSmartTags;
        internal Microsoft.Office.Interop.Word.Application Application;

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCode]
        public MsLilyAddIn(Microsoft.Office.Tools.Word.ApplicationFactory factory, System.IServiceProvider serviceProvider)
            : base(factory, serviceProvider, "AddIn", "MsLilyAddIn")
        {
            // The factory is stored globally here, before Initialize runs, since
            // InitializeControls builds its collections through Globals.Factory.
            Globals.Factory = factory;
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCode]
        protected override void Initialize()
        {
            base.Initialize();
            // Application and Globals.MsLilyAddIn are set first, so the steps after can reach the
            // host, and the FindMsLilyDoc overload that goes through Globals finds this instance.
            Application = GetHostItem<Microsoft.Office.Interop.Word.Application>(typeof(Microsoft.Office.Interop.Word.Application), "Application");
            Globals.MsLilyAddIn = this;
            global::System.Windows.Forms.Application.EnableVisualStyles();
            InitializeCachedData();
            InitializeControls();
            InitializeComponents();
            InitializeData();
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCode]
        protected override void FinishInitialization()
        {
            // InternalStartup attaches the Startup and Shutdown handlers. It runs before
            // OnStartup, so MsLilyAddIn_Startup is already attached when startup is raised.
            InternalStartup();
            OnStartup();
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCode]
        protected override void InitializeDataBindings()
        {
            // The data binding is bracketed by the Begin and End calls; EndInitialization closes
            // the collections in the reverse of the order BeginInitialization opened them.
            BeginInitialization();
            BindToData();
            EndInitialization();
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCode]
        private void InitializeCachedData()
        {
            // Without a data host, there is no cached data to restore.
            if (DataHost == null)
            {
                return;
            }
            // Cached data is filled into this instance only when the host's cache is already
            // initialized.
            if (((Microsoft.Office.Tools.ICachedDataProvider)DataHost).IsCacheInitialized)
            {
                ((Microsoft.Office.Tools.ICachedDataProvider)DataHost).FillCachedData(this);
            }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCode]
        private void InitializeData()
        {
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCode]
        private void BindToData()
        {
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        [System.Diagnostics.DebuggerNonUserCode]
        private void StartCaching(string MemberName)
        {
            ((Microsoft.Office.Tools.ICachedDataProvider)DataHost).StartCaching(this, MemberName);
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        [System.Diagnostics.DebuggerNonUserCode]
        private void StopCaching(string MemberName)
        {
            ((Microsoft.Office.Tools.ICachedDataProvider)DataHost).StopCaching(this, MemberName);
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        [System.Diagnostics.DebuggerNonUserCode]
        private bool IsCached(string MemberName)
        {
            return ((Microsoft.Office.Tools.ICachedDataProvider)DataHost).IsCached(this, MemberName);
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCode]
        private void BeginInitialization()
        {
            BeginInit();
            CustomTaskPanes.BeginInit();
            VstoSmartTags.BeginInit();
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCode]
        private void EndInitialization()
        {
            VstoSmartTags.EndInit();
            CustomTaskPanes.EndInit();
            EndInit();
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCode]
        private void InitializeControls()
        {
            // Both collections are created here through Globals.Factory and disposed in
            // OnShutdown.
            CustomTaskPanes = Globals.Factory.CreateCustomTaskPaneCollection(null, null, "CustomTaskPanes", "CustomTaskPanes", this);
            VstoSmartTags = Globals.Factory.CreateSmartTagCollection(null, null, "VstoSmartTags", "VstoSmartTags", this);
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCode]
        private void InitializeComponents()
        {
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        [System.Diagnostics.DebuggerNonUserCode]
        private bool NeedsFill(string MemberName)
        {
            return ((Microsoft.Office.Tools.ICachedDataProvider)DataHost).NeedsFill(this, MemberName);
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCode]
        protected override void OnShutdown()
        {
            ((IDisposable)VstoSmartTags).Dispose();
            ((IDisposable)CustomTaskPanes).Dispose();
            // The collections are disposed before the base shutdown runs.
            base.OnShutdown();
        }
        #endregion
    }
}
