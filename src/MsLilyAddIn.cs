/*
 * Declares the add-in class and its life cycle. Startup loads settings, creates the shared
 * objects, checks LilyPond and hooks Word's events; shutdown stops the watcher, clears temp output
 * and saves settings. It keeps docpanels, one MsLilyDoc per document window, through AddPanel and
 * CleanUpPanels. Ribbon and settings-window commands go through Dispatcher to the active
 * document's panel, and a few messages go to every panel. FindMsLilyDoc maps a Word document, or a
 * document name, to its panel for the handlers in the other parts of the class.
 */
using System;

namespace MsLily
{
    [Microsoft.VisualStudio.Tools.Applications.Runtime.StartupObjectAttribute(0)]
    [System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.Demand, Name = "FullTrust")]
    public sealed partial class MsLilyAddIn : Microsoft.Office.Tools.AddInBase
    {
        /// <summary>
        /// Starts true and becomes false at startup only if the LilyPond check passes;
        /// CheckLilyPondPath sets it back to true on an exception.
        /// </summary>
        public bool msl_Disabled { get; set; } = true;
        /// <summary>
        /// Read from and saved to the registry as text by LoadSettings and SaveSettings.
        /// </summary>
        public bool msl_FirstRun { get; set; } = true;

        string TEMPLATEFILE = "MsLilyTemplates.bin";
        /// <summary>
        /// Forms the last part of the per-version registry key under Software\MsLily.
        /// </summary>
        public string msl_Version { get; set; } = "Free";
        /// <summary>
        /// Built in LoadSettings from msl_VarNameHead, giving MsLily_DataStorageVersion.
        /// </summary>
        public string msl_DataStorageVersionString { get; private set; }
        public int msl_DataStorageVersion { get { return msl_DataStorageVersion_; } }
        /// <summary>
        /// Storage version this code works with; Handler_DocumentOpen applies the upgrade
        /// preference to documents that report a lower one.
        /// </summary>
        private int msl_DataStorageVersion_ = 2;

        public DocDataUpgradePreference msl_UserDataUpgradePreference { get; set; }


        /// <summary>
        /// Windows line break, CR LF, used when building messages and in the tests' text.
        /// </summary>
        private string NL = Environment.NewLine;  // newline character / eol token
        public string msl_AboutText { get; set; }

        public string msl_VarNameHead { get; private set; }
        public int msl_ImgTagLength { get; private set; }
        public string msl_VarName_ImgVarIndexMax { get; private set; }
        public string msl_VarAltTextName_DocGUID { get; private set; }
        public string msl_VarName_DocGUID { get; private set; }


        /// <summary>
        /// Log first (Log needs its queue), then the settings, the shared objects the handlers use,
        /// the LilyPond check, Word's events and the selection watcher.
        /// </summary>
        private void MsLilyAddIn_Startup(object sender, System.EventArgs e)
        {
            LogWriteStartMessages();
            LoadSettings();
            // docpanels, lyexe and clipbuf_ exist only from here on. The handlers hooked below
            // rely on them, so they are created first.
            docpanels = new System.Collections.Generic.List<MsLilyDoc>();
            lyexe = new System.Diagnostics.Process();
            clipbuf_ = new System.Collections.Concurrent.ConcurrentDictionary<string, string>();
            // The tumbler is given this class's paste and drop handlers.
            InsertLock_ = new InsertionTumbler(Application);
            InsertLock_.Handlers(Handler_PasteEvent, Handler_DNDEvent);
            // The settings form exists before the LilyPond check below can show errors in it.
            winsettings = new MsLilySettings();

            // LilyPond is checked before any event is hooked. Only a passing check enables the
            // add-in and starts the warm-up compile.
            if (CheckLilyPondPath(msl_LyExe))
            {
                msl_Disabled = false;
                CacheLilyPondExe();
            }

            // Hooked only after the panel list exists, since every handler searches docpanels.
            Application.WindowActivate += new Microsoft.Office.Interop.Word.ApplicationEvents4_WindowActivateEventHandler(Handler_WindowActivate);
            Application.DocumentOpen += new Microsoft.Office.Interop.Word.ApplicationEvents4_DocumentOpenEventHandler(Handler_DocumentOpen);
            Application.DocumentBeforeSave += new Microsoft.Office.Interop.Word.ApplicationEvents4_DocumentBeforeSaveEventHandler(Handler_DocumentBeforeSave);
            Application.DocumentBeforeClose += new Microsoft.Office.Interop.Word.ApplicationEvents4_DocumentBeforeCloseEventHandler(Handler_DocumentBeforeClose);
            Application.WindowBeforeDoubleClick += new Microsoft.Office.Interop.Word.ApplicationEvents4_WindowBeforeDoubleClickEventHandler(Handler_BeforeDoubleClick);

            // The watcher is hooked and started after Word's events.
            SelectionChangeWatcher = new MsLilySelectionWatcher(Application);
            SelectionChangeWatcher.ProgressChanged += Handler_SelectionChange;
            SelectionChangeWatcher.Start();

            // A document that is already open when the add-in starts is handled as if its window
            // had just been activated, so it gets a panel.
            if (Application.Documents.Count > 0)
            {
                Handler_WindowActivate(Application.ActiveDocument, Application.ActiveWindow);
            }
        }

        private void MsLilyAddIn_Shutdown(object sender, System.EventArgs e)
        {
            SelectionChangeWatcher.Stop();

            string tmp = System.IO.Path.GetTempPath();
            // Given the temp folder, CleanUpLyTempFiles removes every *.tmp.MsLily* file there,
            // including output left by earlier compiles.
            CleanUpLyTempFiles(tmp);

            // After ResetRegistry, settings are not written, so the registry stays cleared until
            // the next start.
            if (!msl_ResetRegistry)
            {
                SaveSettings();
            }

            // The shared LilyPond Process is released last.
            lyexe.Close();
        }


        /* *****************************************************
         *  MsLily methods - docpanel      *
         *                            management              *
         ********************************************************/

        private bool AddPanel(Microsoft.Office.Interop.Word.Document doc)
        {
            Log(LogLevels.PanelMonitor, "AddPanel(): begins.");
            try
            {
                foreach (MsLilyDoc panel in docpanels)
                {
                    // A panel already bound to this document's window is reused: left as it is
                    // when it still points at this document, or re-pointed at it otherwise. Both
                    // cases return false, meaning no new panel was made.
                    if (panel.pane.Window == doc.ActiveWindow)
                    {
                        if (panel.DocIsValid() && (panel.Doc == doc))
                        {
                            Log(LogLevels.PanelMonitor, "AddPanel(): ends. Panel already attached.");
                            return false;
                        } else
                        {
                            panel.ResetAttachedDoc(doc);
                            Log(LogLevels.PanelMonitor, "AddPanel(): ends. Attached existing/dangling panel to doc.");
                            return false;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // An exception while scanning ends the method without adding a panel.
                Log(LogLevels.PanelMonitor, "AddPanel() failed on exception: " + e.Message);
                return false;
            }
            MsLilyDoc newpanel = null;
            try
            {
                // The new panel is created for the application's active window rather than
                // doc.ActiveWindow; the two agree when Handler_WindowActivate passes the active
                // document.
                newpanel = new MsLilyDoc(doc, Application, this.Application.ActiveWindow);
                // If the MsLilyDoc constructor throws, nothing is added and the method reports
                // false.
                docpanels.Add(newpanel);
            }
            catch (Exception e)
            {
                Log(LogLevels.PanelMonitor, "AddPanel() caught exception during docpanels.Add(new MsLilyDoc):" + Environment.NewLine + e.Message);
                Log(LogLevels.PanelMonitor, "AddPanel() values:");
                Log(LogLevels.PanelMonitor, "  doc = " + doc);
                Log(LogLevels.PanelMonitor, "  Application = " + Application);
                Log(LogLevels.PanelMonitor, "  newpanel = " + newpanel);
                return false;
            }
            Log(LogLevels.PanelMonitor, "AddPanel(): ends. Allocated new panel.");
            return true;
        }

        private void CleanUpPanels()
        {
            Log(LogLevels.PanelMonitor, "CleanUpPanels() starts. alloc List<MsLilyDoc>");
            // Invalid panels are first collected and then removed, since removing from docpanels
            // inside its own foreach would throw.
            if (docpanels.Count == 0)
            {
                Log(LogLevels.PanelMonitor, "CleanUpPanels() No panels exist - normal exit!");
                return;
            }
            System.Collections.Generic.List<MsLilyDoc> deleteme = new System.Collections.Generic.List<MsLilyDoc>();
            Log(LogLevels.PanelMonitor, "CleanUpPanels(): finding dangling panels");
            try
            {
                foreach (MsLilyDoc item in docpanels)
                {
                    if (!item.DocIsValid())
                    {
                        deleteme.Add(item);
                    }
                }
            }
            catch (Exception e)
            {
                // If the scan throws, the panels already collected are still removed below.
                Log(LogLevels.PanelMonitor, "CleanUpPanels(): caught expection when checking documents for validity:" + e.Message);
            }
            try
            {
                if (deleteme.Count > 0 )
                {
                    Log(LogLevels.PanelMonitor, "CleanUpPanels(): removing dangling panels");
                    foreach (MsLilyDoc item in deleteme)
                    {
                        // The task pane is removed from Word, and the panel from the list.
                        CustomTaskPanes.Remove(item.pane);
                        docpanels.Remove(item);
                    }
                }
            }
            catch (Exception e)
            {
                Log(LogLevels.PanelMonitor, "CleanUpPanels(): caught expection when removing invalid docs/panels: " + e.Message);
            }
            Log(LogLevels.PanelMonitor, "CleanUpPanels() ends");
        }


        /* *****************************************************
         *  Begin Handlers                            *
         ********************************************************/
        #region VSTO generated code
        protected override object RequestComAddInAutomationService()
        {
            // The helper is created once and the same object is returned on every later request.
            if (comAddinObject == null)
            {
                comAddinObject = new AddInHelper();
            }
            return comAddinObject;
        }

        /// <summary>
        /// Get an Office object supporting the IRibbonExtensibility interface.
        /// Any code in the returned object will be loaded and run automatically.
        /// </summary>
        protected override Microsoft.Office.Core.IRibbonExtensibility CreateRibbonExtensibilityObject()
        {
            // The ribbon receives this same list, which RefreshTemplatesMenu later clears and
            // refills in place.
            templates_ = new System.Collections.Generic.List<MsLilyTemplate>();
            LoadTemplates();
            msl_RibbonEntry = new MsLilyRibbon(templates);
            return msl_RibbonEntry;

        }
        #endregion

        private void Handler_BeforeDoubleClick(Microsoft.Office.Interop.Word.Selection sel, ref bool Cancel)
        {
            // Cancel is never set, so Word's own double-click action still runs after the panel
            // has been told.
            Dispatcher(CoreMessage.Event_DoubleClick, sel);
        }

        public bool FindMsLilyDoc(string docname, ref MsLilyDoc docobj)
        {
            // Name is the file name without its folder, so two open documents with the same file
            // name in different folders resolve to whichever panel comes first.
            foreach (MsLilyDoc panel in docpanels)
            {
                if (string.Equals(docname, panel.Doc.Name))
                {
                    docobj = panel;
                    return true;
                }
            }
            return false;
        }

        public bool FindMsLilyDoc(Microsoft.Office.Interop.Word.Document doc, ref MsLilyDoc docobj)
        {
            // Compares each panel's Doc with ==. It goes through Globals.MsLilyAddIn, which
            // Initialize sets to this instance.
            foreach (MsLilyDoc panel in Globals.MsLilyAddIn.docpanels)
            {
                if (doc == panel.Doc)
                {
                    docobj = panel;
                    return true;
                }
            }
            return false;
        }

        public void Dispatcher(CoreMessage msg, object data1 = null, object data2 = null)
        {
            // The message goes to the active document's panel; the other panels act only on
            // Snippets_Refresh and Snippets_ReloadCurrent. A message that no panel takes is
            // logged.
            bool dispatched = false;
            try
            {
                foreach (MsLilyDoc d in docpanels)
                {
                    if (d.Doc == Application.ActiveDocument)
                    {
                        dispatched = true;
                        switch (msg)
                        {
                            // The active panel ignores ReloadCurrent; only the other panels
                            // reload.
                            case CoreMessage.Snippets_ReloadCurrent:
                                break;
                            case CoreMessage.CoreError:
                                d.OnError();
                                break;
                            case CoreMessage.ContextMenu_SendToMsLily:
                                d.OnContextMenuSend();
                                break;
                            case CoreMessage.RibbonButton_Editor:
                                d.OnRibbonButton_Editor();
                                break;
                            case CoreMessage.RibbonButton_Copy:
                                d.CopyCutSelected_EXPERIMENTAL(false);
                                break;
                            case CoreMessage.RibbonButton_Cut:
                                d.CopyCutSelected_EXPERIMENTAL(true);
                                break;
                            case CoreMessage.RibbonButton_TemplateSelected:
                                d.PushTemplate((MsLilyTemplate)data1);
                                break;
                            case CoreMessage.Snippets_Refresh:
                                // The templates are rebuilt once, when the loop reaches the active
                                // panel; other panels only refresh their snippet tabs with data1.
                                RefreshTemplatesMenu();
                                d.RefreshSnippetTab((System.Collections.Generic.List<string>)data1);
                                break;
                            case CoreMessage.Panel_Hide:
                                d.HidePanel();
                                break;
                            case CoreMessage.Panel_RefreshStyle:
                                d.RefreshStyle();
                                break;
                            case CoreMessage.Event_DoubleClick:
                                d.OnWindowBeforeDoubleClick((Microsoft.Office.Interop.Word.Selection)data1);
                                break;
                            // Winsettings Interface: call MsLilyAddIn methods per control panel:
                            case CoreMessage.WinSettings_ShowVars:
                                d.OnWinSettings_ShowVars();
                                break;
                            case CoreMessage.WinSettings_AnalyzeDoc:
                                d.OnWinSettings_AnalyzeDoc();
                                break;
                            case CoreMessage.WinSettings_CleanUpDoc:
                                d.CleanUpDoc();
                                break;
                            case CoreMessage.WinSettings_ShowTags:
                                d.OnWinSettings_ShowTags();
                                break;
                            case CoreMessage.WinSettings_ClearErrorFlag:
                                d.OnWinSettings_ClearErrorFlag();
                                break;
                            default:
                                // An unlisted message for the active panel returns at once, so
                                // later panels are not visited and no fall-through is logged.
                                return;
                        }
                    } else
                    {
                        switch (msg)
                        {
                            // messages to all docs:
                            case CoreMessage.Snippets_Refresh:
                                dispatched = true;
                                d.RefreshSnippetTab((System.Collections.Generic.List<string>)data1);
                                break;
                            case CoreMessage.Snippets_ReloadCurrent:
                                dispatched = true;
                                d.ReloadCurrentSnippet();
                                break;
                        }
                    }
                }
                if(dispatched == false)
                {
                    // Logged when no panel took the message, for example when the active document
                    // has no panel and the message is not one sent to all panels.
                    Log(LogLevels.MsLilyDoc, "MsLily::Dispatcher(): event " + msg + " fell through. ActiveDocument name = " + Application.ActiveDocument.Name + ", open document count = " + Application.Documents.Count);
                }
            }
            catch (Exception e)
            {
                // An exception from any panel call ends the dispatch and goes to the error log.
                LogError("MsLily::Dispatcher()", "Caught exception: " + e.Message);
            }
        }

        public void CopyToLocalClipboard(System.Collections.Specialized.StringCollection varlist)
        {
            // Joins the strings with no separator; an empty list leaves an empty string.
            msl_Clipboard = "";
            foreach (string item in varlist)
            {
                msl_Clipboard += item;
            }
        }

        private void InternalStartup()
        {
            // Attached from FinishInitialization before OnStartup, so MsLilyAddIn_Startup and
            // MsLilyAddIn_Shutdown run at the host's start and end.
            Startup += new System.EventHandler(MsLilyAddIn_Startup);
            Shutdown += new System.EventHandler(MsLilyAddIn_Shutdown);
        }
    }
}
