using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Linq;
using System.Reflection;
using System.Drawing.Imaging;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Forms;
using Microsoft.Office.Interop.Word;
using CheckBox = System.Windows.Forms.CheckBox;

namespace MsLily
{
    public partial class MsLilyDoc : IDisposable
    {
        /// <summary>
        /// The panel user control; InitPanel creates it and GetControls finds the control fields
        /// inside it by name.
        /// </summary>
        public MsLilyPanel panelControls;

        /// <summary>
        /// Task pane added for win in InitPanel; its Visible flag is what the ribbon button,
        /// double-click and HidePanel toggle.
        /// </summary>
        public Microsoft.Office.Tools.CustomTaskPane pane;

        public string paneltitle;

        /// <summary>
        /// Set by Disable(); while true, OnSelectionChange returns at once and the editors are not
        /// reloaded.
        /// </summary>
        private bool disabled;

        /// <summary>
        /// The wrapped document; ResetAttachedDoc and the Doc setter swap it, and nearly every
        /// method reads variables and shapes from it.
        /// </summary>
        private Microsoft.Office.Interop.Word.Document doc;

        /// <summary>
        /// The add-in object: source of settings, the shared clipbuf, logging and compiling.
        /// </summary>
        private MsLilyAddIn MSL;

        public Microsoft.Office.Interop.Word.Application app;

        public Microsoft.Office.Interop.Word.Window win;

        /// <summary>
        /// Gives DPI refresh on panel resize and the points-to-centimetre conversion used for the
        /// dynamic line width.
        /// </summary>
        private DisplayTools display;

        // Optimization: don't layout() the controls in panel unless panel size actually changes
        private int panelHeightPrevious;

        // Panel controls
        public TextBox textboxCode;

        /// <summary>
        /// Advanced editor; its text may hold the simple-code placeholder that CombineCodeEditors
        /// swaps for the simple editor's text.
        /// </summary>
        public TextBox textboxAdvCode;

        /// <summary>
        /// Unlike the other lookups in GetControls, this one is not null-checked, so GetControls
        /// goes on when it is absent.
        /// </summary>
        public TextBox textboxSnippetEditor;

        public ListBox listboxSnippets;

        public LinkLabel linkLyLearning;

        public LinkLabel linkLyReference;

        public LinkLabel linkTutorials;

        public LinkLabel linkUpgrade;

        public Label labelEditing;

        /// <summary>
        /// Staff size as text; GetStaffSizeFromCode fills it from the code and
        /// SetStaffSizeFromWidget writes it back.
        /// </summary>
        public ComboBox comboboxStaffSize;

        public ComboBox comboboxSimpleTabWrapper;

        public ComboBox comboboxAdvTabWrapper;

        /// <summary>
        /// When checked, PushImg adds a floating shape positioned against the page; otherwise an
        /// inline picture.
        /// </summary>
        public CheckBox checkBoxPageAttach;
        /// <summary>
        /// When checked, PushImg runs AutoCrop on the rendered picture before adding it.
        /// </summary>
        public CheckBox checkBoxCropImages;

        /// <summary>
        /// OnError marks it with an asterisk and a gold background; OnWinSettings_ClearErrorFlag
        /// restores it.
        /// </summary>
        public Button buttonSettings;

        /// <summary>
        /// Revert buttons are enabled only by EnableRevertAndReplace, when an existing image is
        /// loaded.
        /// </summary>
        public Button buttonRevert;

        /// <summary>
        /// Replace buttons go on after loading or inserting an image and off in
        /// DisableReplaceButtons.
        /// </summary>
        public Button buttonReplace;

        public Button buttonAdvRevert;

        public Button buttonAdvReplace;

        // Font size at the insertion point, read in OnPanelButtonInsert()
        private int selectionfontsize;

        // Tracks how images are identified in the doc: alttext (true) versus Shape.Name (false)
        public bool AltTextNaming;

        // Saved when an existing image is loaded into the editors, restored by RevertCode()
        public string SimpleEditorPrevCode;
        public string AdvEditorPrevCode;

        // Reentrancy guard for CleanUpDoc()
        private bool cleaningflag;

        // When set, the compiled code's staff size follows the font size at the insertion point
        public bool followfontsize
        {
            get; set;
        }

        #region MsLilyDoc_initialization
        /// <summary>
        /// Builds the panel for this document and window, shows it if the startup setting says so,
        /// and fills the snippet tab.
        /// </summary>
        public MsLilyDoc(
            Microsoft.Office.Interop.Word.Document document,
            Microsoft.Office.Interop.Word.Application application,
            Microsoft.Office.Interop.Word.Window activewindow)
        {
            MSL = Globals.MsLilyAddIn;
            MSL.Log(LogLevels.PanelMonitor, "MsLilyDoc() constructor begins.");

            doc = document;
            app = application;
            win = activewindow;

            // InitPanel must come first: it creates panelControls, whose SizeChanged event is
            // hooked next.
            InitPanel();
            panelControls.SizeChanged += new EventHandler(OnPanelSizeChange);


            if (MSL.msl_VisibleOnStartup)
            {
                if (MSL.msl_VisibleOnStartup)
                {
                    pane.Visible = true;
                }

                // The first-run welcome shows only when the pane is visible on startup, and the
                // add-in flag is cleared so later documents skip it.
                if (MSL.msl_FirstRun)
                {
                    ShowWelcomeMessage();
                    MSL.msl_FirstRun = false;
                }
            }

            RefreshSnippetTab();

            // Runs after RefreshSnippetTab so the default wrapper is picked from the refreshed
            // snippet state.
            panelControls.SelectDefaultWrapperSnippet();


            MSL.Log(LogLevels.PanelMonitor, "MsLilyDoc() constructor ends.");
        }

        // Creates the panel and its task pane in this window, and leaves the editors as a Reset does
        private void InitPanel()
        {
            panelControls = new MsLilyPanel(this);
            display = new DisplayTools();
            paneltitle = "MsLily";
            // The pane is bound to win, so each window gets its own pane and panel.
            pane = Globals.MsLilyAddIn.CustomTaskPanes.Add(panelControls, paneltitle, win);

            // Its return code is ignored; a missing control leaves that field and every later one
            // in the lookup order null.
            GetControls();
            // Starts from the add-in default; ResetAttachedDoc later derives it from the
            // document's images instead.
            AltTextNaming = MSL.AltTextNaming;
            panelControls.OnButtonReset(null, null);
        }

        public void Dispose()
        {
            // Standard dispose pattern; only the panel is disposed here, the pane stays registered
            // with the add-in.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool dispose)
        {
            if (dispose)
            {
                panelControls.Dispose();
            }
        }

        public void Disable()
        {
            // Flag first, then the panel; Enable reverses both.
            disabled = true;
            panelControls.Disable();
        }

        public void Enable()
        {
            disabled = false;
            panelControls.Enable();
        }

        /// <summary>
        /// Setting this only swaps the document; unlike ResetAttachedDoc it leaves the editors,
        /// AltTextNaming and the cached storage version as they were.
        /// </summary>
        public Microsoft.Office.Interop.Word.Document Doc
        {
            get
            {
                return doc;
            }
            set
            {
                doc = value;
            }
        }

        /// <summary>
        /// Any exception from the COM objects, for example after the document closed, becomes
        /// false.
        /// </summary>
        public bool DocIsValid()
        {
            try
            {
                // Crude check: doc can become invalid if user closes last document in app,
                // so catch exceptions and return false instead.
                if (pane.Window == null) { return false; }

                // A reachable, non-empty document name counts as valid; an empty name falls
                // through to false.
                if (!(String.IsNullOrEmpty(doc.Name))) { return true; }
            }
            catch
            {
                return false;
            }

            return false;
        }

        /// <summary>
        /// Rebinds this object to another document and resets the panel and cached per-document
        /// state; always returns true.
        /// </summary>
        public bool ResetAttachedDoc(Microsoft.Office.Interop.Word.Document target)
        {
            doc = target;
            panelControls.OnButtonReset(null, null);

            if (MSL.msl_ShowAdvancedEditor)
            {
                // The advanced tab is shown only when the setting asks; the reset above runs first
                // either way.
                panelControls.ShowAdvancedEditorTab();
            }

            if (MSL.msl_VisibleOnStartup)
            {
                pane.Visible = true;
            }
            else
            {
                pane.Visible = false;
            }

            // Update the doc props that rely on re-reading the doc's properties:
            AltTextNaming = DocUsesAltTextNaming();

            // -1 clears the cache, so GetDocStorageVersion and IsMsLilyDoc re-read the new
            // document's variables instead of returning the old value. DocGUID is not cleared
            // here.
            DocDataStorageVersion = -1;

            return true;
        }

        // True if any image in the doc carries an alt text tag (or the add-in default says so)
        public bool DocUsesAltTextNaming()
        {
            MSL.Log(LogLevels.MsLilyDoc, "DocUsesAltTextNaming() begins");

            // Starts from the add-in default, so a true default gives true whatever the document
            // holds; the scans can only turn false into true.
            bool usesalttext = MSL.AltTextNaming;

            try
            {
                foreach (Microsoft.Office.Interop.Word.InlineShape ish in doc.InlineShapes)
                {
                    // Contains, not StartsWith, so the tag head anywhere in the alt text counts,
                    // including tags carrying a copy mark.
                    if (ish.AlternativeText.Contains(MSL.msl_VarAltTextHead))
                    {
                        usesalttext = true;
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("DocUsesAltTextNaming(): exception reading InlineShapes. Message: " + e.Message);
            }

            try
            {
                // Floating shapes are scanned only when the inline shapes did not already decide
                // the answer.
                if (!usesalttext)
                {
                    foreach (Microsoft.Office.Interop.Word.Shape sh in doc.Shapes)
                    {
                        if (sh.AlternativeText.Contains(MSL.msl_VarAltTextHead))
                        {
                            usesalttext = true;
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("DocUsesAltTextNaming(): exception reading InlineShapes. Message: " + e.Message);
            }

            MSL.Log(LogLevels.MsLilyDoc, "DocUsesAltTextNaming() ends (returns " + usesalttext + ")");
            return usesalttext;
        }

        // Moves an image's tag from its alt text to its shape name, under a new tag
        public string ConvertToShapeNameTagging(Microsoft.Office.Interop.Word.Shape sh)
        {
            MSL.Log(LogLevels.MsLilyDoc, "ConvertToShapeNameTagging(Shape) begins.");

            string newname = "";
            try
            {
                // A fresh head-plus-GUID tag, so it cannot collide with the old alt-text name.
                newname = GetNewImageTag();
                string oldname = sh.AlternativeText;
                // Moves the code stored under the old alt text to the new tag; if no such variable
                // exists, nothing is moved and the false result is not checked.
                RenameVariable(oldname, newname);
                sh.Name = newname;
                // With the alt text blank, IsMsLilyImage, which reads alt text, no longer matches
                // this shape; the tag now lives only in Name.
                sh.AlternativeText = "";
            }
            catch (Exception e)
            {
                MSL.LogError("MsLilyDoc::ConvertToShapeNameTagging(Shape)", "Caught an exception: " + e.Message);
            }

            MSL.Log(LogLevels.MsLilyDoc, "ConvertToShapeNameTagging(Shape) ends.");
            return newname;
        }

        /// <summary>
        /// Inline pictures go through a temporary floating shape so the Shape overload can set
        /// Name, then are turned back inline. Returns the new tag, or an empty string if tagging
        /// failed before one was made.
        /// </summary>
        public string ConvertToShapeNameTagging(Microsoft.Office.Interop.Word.InlineShape ish)
        {
            MSL.Log(LogLevels.MsLilyDoc, "ConvertToShapeNameTagging(InlineShape) begins.");

            string newname = "";
            bool bufferscreenupdating = false;
            try
            {
                // Screen updating is turned off only if it was on, and turned back on only in that
                // case, even after an exception.
                bufferscreenupdating = app.ScreenUpdating;
                if (bufferscreenupdating)
                {
                    app.ScreenUpdating = false;
                }

                Microsoft.Office.Interop.Word.Shape tempsh = ish.ConvertToShape();
                // If this or the conversion back throws, the picture may stay floating; the
                // finally block still restores screen updating.
                newname = ConvertToShapeNameTagging(tempsh);
                tempsh.ConvertToInlineShape();
            }
            catch (Exception e)
            {
                MSL.LogError("MsLilyDoc::ConvertToShapeNameTagging(InlineShape)", "Caught an exception: " + e.Message);
            }
            finally
            {
                if (bufferscreenupdating)
                {
                    app.ScreenUpdating = true;
                }
            }

            MSL.Log(LogLevels.MsLilyDoc, "ConvertToShapeNameTagging(InlineShape) end.");
            return newname;
        }

        /// <summary>
        /// Snapshots both editors as the revert point; RevertCode copies these strings back.
        /// </summary>
        private void EnableRevertAndReplace()
        {
            buttonReplace.Enabled = true;
            buttonAdvReplace.Enabled = true;
            SimpleEditorPrevCode = textboxCode.Text;
            AdvEditorPrevCode = textboxAdvCode.Text;
            buttonRevert.Enabled = true;
            buttonAdvRevert.Enabled = true;

            // If this function is called, we're in Editing Existing Image mode,
            // so update the Label at the bottom of the panel
            labelEditing.Text = "Editing an existing image";
        }

        /// <summary>
        /// Only the replace buttons change; revert buttons and the saved revert point stay as they
        /// were.
        /// </summary>
        public void DisableReplaceButtons()
        {
            buttonReplace.Enabled = false;
            buttonAdvReplace.Enabled = false;

            labelEditing.Text = "Editing a new image";
        }

        // Splits an image's stored code into the simple and advanced editors
        private void LoadImageIntoPanel(string tag)
        {
            MSL.Log(LogLevels.MsLilyDoc, "LoadImageIntoPanel() runs" + NL + "  loading " + tag);

            try
            {
                string code = "";
                // No placeholder is attached here: a missing variable is only logged and the
                // editors keep their old text.
                if (!GetVarValue(tag, ref code))
                {
                    MSL.LogError("MsLilyDoc::LoadImageIntoPanel()", "Failed to find code matching " + tag);
                }
                else
                {
                    buttonReplace.Enabled = true;
                    buttonAdvReplace.Enabled = true;

                    string wrapper = MSL.msl_LyTag_SimpleCodeWrapper;
                    if (code.Contains(wrapper))
                    {
                        // Simple editor code sits between two wrapper tags; the advanced editor gets the placeholder instead
                        int start = code.IndexOf(wrapper);
                        // Length is the gap between the two wrappers. With a made-up one-character
                        // wrapper W and code "aWxyzWb": start = 1, second wrapper at 5, length = 5
                        // - 1 - 1 = 3, simple code "xyz". With only one wrapper the second IndexOf
                        // is -1, the length goes negative, Substring throws and the catch below
                        // logs it.
                        int length = code.IndexOf(wrapper, start + wrapper.Length) - start - wrapper.Length;
                        textboxCode.Text = code.Substring(start + wrapper.Length, length);
                        // The inverse of CombineCodeEditors: the wrapped simple code is swapped
                        // back for the placeholder, so compiling again merges the simple editor
                        // into the same spot.
                        textboxAdvCode.Text = code.Replace(wrapper + textboxCode.Text + wrapper, MSL.msl_LyTag_SimpleCodePlaceholder);
                    }
                    else
                    {
                        textboxAdvCode.Text = code;
                        // This text is ignored when compiling, since the advanced code holds no
                        // placeholder for it.
                        textboxCode.Text = "% Content in this tab is ignored - this image uses the Advanced editor only.";
                    }

                    // Both read textboxAdvCode, so they must run after it is filled.
                    GetStaffSizeFromCode();
                    GetRaggedRightFromCode();
                    // This also snapshots the loaded code as the revert point, so it runs after
                    // the editors are filled.
                    EnableRevertAndReplace();
                }
            }
            catch (Exception e)
            {
                MSL.LogError("LoadImageIntoPanel()", "Caught exception: " + e.Message);
            }

            MSL.Log(LogLevels.MsLilyDoc, "LoadImageIntoPanel() ends");
        }
        #endregion MsLilyDoc_initialization

        #region Sub_Addins

        /// <summary>
        /// Matches variables against images: deletes image variables whose image is gone, and in
        /// alt-text mode re-tags images whose tags do not fit this document and backfills
        /// placeholder code for images with no variable. The user's selection is put back at the
        /// end.
        /// </summary>
        public void CleanUpDoc()
        {
            // Reentrancy protection - something might call this from OnSelectionChange()
            if (cleaningflag) { return; }
            cleaningflag = true;
            MSL.Log(LogLevels.MsLilyDoc, "CleanUpDoc() begins for document " + doc.Name);

            // Clearing this means later copy, cut and paste handlers no longer run their one-time
            // cleanup and setup.
            DocIsClean = false;

            string prevlabelstatus = labelEditing.Text;
            labelEditing.Text = "Cleaning up MsLily content (just a moment ...)";

            // The flag and the label are reset even if a call below throws, so later cleanups still run.
            try
            {
                List<string> varnames = new List<string>();

                Microsoft.Office.Interop.Word.Range origrange = app.Selection.Range;

                Microsoft.Office.Interop.Word.Variables docvars = doc.Variables;
                if (docvars.Count > 0)
                {
                    List<string> imagenames = new List<string>();

                    // Gather the image tags in the doc, then delete image variables whose image is gone
                    // and record the names of the remaining variables.

                    if (!AltTextNaming)
                    {
                        // In name mode, tags are found by scanning the whole document's XML for
                        // the tag head rather than by reading each shape.
                        GetImgTags(doc.Range(), ref imagenames);
                    }
                    else
                    {
                        foreach (Microsoft.Office.Interop.Word.InlineShape ish in doc.InlineShapes)
                        {
                            imagenames.Add(ish.AlternativeText);
                        }

                        foreach (Microsoft.Office.Interop.Word.Shape psh in doc.Shapes)
                        {
                            imagenames.Add(psh.AlternativeText);
                        }
                    }

                    string varname;
                    // A copy of the list is walked, since deleting from the live collection would skip
                    // the entry after each deleted one.
                    foreach (Variable var in docvars.Cast<Variable>().ToList())
                    {
                        // The loop works on a snapshot list, so the Delete calls below do not
                        // disturb enumeration.
                        varname = var.Name;
                        // Only names with the image-tag head are candidates; the GUID, version and
                        // other variables are kept and listed in varnames.
                        if (IsMsLilyImage(varname) && !imagenames.Contains(varname))
                        {
                            var.Delete();
                        }
                        else
                        {
                            varnames.Add(varname);
                        }
                    }
                }

                // Now, do targeted cleanup on images that don't have a variable ...

                if (AltTextNaming)
                {
                    // Refreshes DocGUID from the stored variable so the EndsWith checks below
                    // compare tags with this document's GUID.
                    Read_DocGUID();
                }

                // Sometimes you get images that have correct image names, but lack vars
                string placeholdercode = MSL.msl_LyTemplate_SimpleSnippetWrapper;
                // Same placeholder as ReplaceMissingVariable: the snippet wrapper with its
                // placeholder replaced by a wrapped comment block, so LoadImageIntoPanel can split
                // it into the simple editor later.
                placeholdercode = placeholdercode.Replace(MSL.msl_LyTag_SimpleCodePlaceholder, MSL.msl_LyTag_SimpleCodeWrapper + NL + "% The code for this image is gone!" + NL + "% This is a major error - MsLily is very sorry =(" + NL + "% This code has been left as a placeholder." + NL + MSL.msl_LyTag_SimpleCodeWrapper);

                if (AltTextNaming)
                {
                    if (doc.InlineShapes.Count > 0)
                    {
                        foreach (Microsoft.Office.Interop.Word.InlineShape isho in doc.InlineShapes)
                        {
                            string altname = isho.AlternativeText;

                            if (IsMsLilyImage(altname))
                            {
                                string newname = "";

                                if (varnames.Contains(altname))
                                {
                                    // A tag is kept only if it starts with the alt-text head, ends
                                    // with this document's GUID and holds a non-negative index;
                                    // any other tag gets a new one.
                                    if (altname.StartsWith(MSL.msl_VarAltTextHead) &&
                                        altname.EndsWith(DocGUID) &&
                                        GetIndexFromString(altname) > -1)
                                    {
                                        continue;
                                    }
                                    else
                                    {
                                        newname = GetNewImageTag();

                                        string bufcode = "";
                                        // The code moves to the new tag; if the read fails,
                                        // bufcode stays empty and an empty value is stored.
                                        GetVarValue(altname, ref bufcode);
                                        PushVar(newname, bufcode);
                                        RemoveVariable(altname);
                                    }
                                }
                                else
                                {
                                    // An image whose tag has no variable gets the placeholder code
                                    // under a new tag, so selecting it still loads something into
                                    // the editors.
                                    newname = GetNewImageTag();
                                    PushVar(newname, placeholdercode);
                                }

                                // Alt text changes last, after the variable under the new name
                                // exists.
                                isho.AlternativeText = newname;
                            }
                        }
                    }

                    // Same three cases as the inline loop above, applied to floating shapes.
                    if (doc.Shapes.Count > 0)
                    {
                        foreach (Microsoft.Office.Interop.Word.Shape psho in doc.Shapes)
                        {
                            string altname = psho.AlternativeText;

                            if (IsMsLilyImage(altname))
                            {
                                string newname = "";

                                if (varnames.Contains(altname))
                                {
                                    if (altname.StartsWith(MSL.msl_VarAltTextHead) &&
                                        altname.EndsWith(DocGUID) &&
                                        GetIndexFromString(altname) > -1)
                                    {
                                        continue;
                                    }
                                    else
                                    {
                                        // Name doesn't match scheme or doesn't match this doc - needs reindexing
                                        newname = GetNewImageTag();

                                        // Transition the variable to new guid
                                        string bufcode = "";
                                        GetVarValue(altname, ref bufcode);
                                        PushVar(newname, bufcode);
                                        RemoveVariable(altname);
                                    }
                                }
                                else
                                {
                                    // No var, needs one
                                    newname = GetNewImageTag();
                                    PushVar(newname, placeholdercode);
                                }

                                psho.AlternativeText = newname;
                            }
                        }
                    }
                }

                // Undoes the selection move made by GetRangeXML in the name-mode scan.
                origrange.Select();
            }
            finally
            {
                // Runs even if a COM call above threw, so the label comes back and the reentrancy
                // flag is released.
                labelEditing.Text = prevlabelstatus;
                cleaningflag = false;
            }
            MSL.Log(LogLevels.MsLilyDoc, "CleanUpDoc() ends");
        }

        /// <summary>
        /// Raises the stored highest-index counter to the largest index found in variables or image
        /// alt texts, then writes it back without marking the document changed.
        /// </summary>
        private void Update_ImgVarIndexMax()
        {
            // Save buffer of whether we were unsaved before this op
            bool savebuf = doc.Saved;

            // Both start at 0, so the negative codes from GetIndexFromString never raise them.
            int varmax = 0;
            int imgmax = 0;

            // -1 when the variable is missing and -2 when it cannot be read; any found index of 0
            // or more then wins. Example: stored -1, variables up to 4, images up to 6 gives 6.
            int index = Read_ImgVarIndexMax();

            int bufindex = 0;
            if (doc.Variables.Count > 0)
            {
                foreach (Microsoft.Office.Interop.Word.Variable v in doc.Variables)
                {
                    try
                    {
                        // Only names with the alt-text head take part; errors on single entries
                        // are swallowed so one bad item does not stop the scan.
                        if (!IsMsLilyVariable(v))
                        {
                            continue;
                        }

                        bufindex = GetIndexFromString(v.Name);
                        if (bufindex > varmax)
                        {
                            varmax = bufindex;
                        }
                    }
                    catch 
                    {
                    }
                }
            }

            if (doc.InlineShapes.Count > 0)
            {
                foreach (Microsoft.Office.Interop.Word.InlineShape ish in doc.InlineShapes)
                {
                    try
                    {
                        // IsMsLilyImage tests alt text against the name head, and
                        // GetIndexFromString then needs the alt-text head, so both prefixes must
                        // fit for an index to count.
                        if (!IsMsLilyImage(ish))
                        {
                            continue;
                        }

                        bufindex = GetIndexFromString(ish.AlternativeText);
                        if (bufindex > imgmax)
                        {
                            imgmax = bufindex;
                        }
                    }
                    catch
                    {
                    }
                }
            }

            if (doc.Shapes.Count > 0)
            {
                foreach (Microsoft.Office.Interop.Word.Shape sh in doc.Shapes)
                {
                    try
                    {
                        if (!IsMsLilyImage(sh))
                        {
                            continue;
                        }

                        bufindex = GetIndexFromString(sh.AlternativeText);
                        if (bufindex > imgmax)
                        {
                            imgmax = bufindex;
                        }
                    }
                    catch
                    {
                    }
                }
            }

            // Sanity check

            if (varmax > index)
            {
                // The counter only grows: a stored value above every found index is kept.
                index = varmax;
            }

            if (imgmax > index)
            {
                index = imgmax;
            }

            ImgVarIndexMax = index;

            Write_ImgVarIndexMax();

            // Restores the saved-state flag so writing the counter does not make Word ask to save.
            doc.Saved = savebuf;
        }

        /// <summary>
        /// Overwrites the counter variable if present, otherwise adds it; failures are only logged.
        /// </summary>
        private void Write_ImgVarIndexMax()
        {
            Microsoft.Office.Interop.Word.Variables docvars = doc.Variables;

            try
            {
                foreach (Variable var in docvars)
                {
                    if (string.Equals(var.Name, MSL.msl_VarName_ImgVarIndexMax))
                    {
                        // Document variables hold strings, so the number is stored in text form.
                        var.Value = "" + ImgVarIndexMax;
                        return; // Early return
                    }
                }
                docvars.Add(MSL.msl_VarName_ImgVarIndexMax, ImgVarIndexMax);
            }
            catch (Exception e)
            {
                MSL.LogError("MsLilyDoc::Write_ImgVarIndexMax()", "ImgVarIndexMax() failed: " + e.Message);
            }
        }

        /// <summary>
        /// Upserts the GUID and storage-version variables in a single pass over the variables;
        /// failures are only logged.
        /// </summary>
        private void Write_DocGUIDAndDataStorageVersion()
        {
            try
            {
                // Check for existing data storage vars - do replacement on those
                bool guidfound = false;
                bool storageversionfound = false;

                foreach (Variable var in doc.Variables)
                {
                    if (string.Equals(var.Name, MSL.msl_VarName_DocGUID))
                    {
                        // A null DocGUID is written as an empty string when the variable already
                        // exists.
                        var.Value = (DocGUID ?? "");
                        guidfound = true;
                    }

                    if (string.Equals(var.Name, MSL.msl_DataStorageVersionString))
                    {
                        // GetDocStorageVersion returns the cached value when positive, otherwise
                        // works it out from the variables.
                        var.Value = "" + GetDocStorageVersion();
                        storageversionfound = true;
                    }
                }

                if (!guidfound)
                {
                    doc.Variables.Add(MSL.msl_VarName_DocGUID, DocGUID);
                }

                if (!storageversionfound)
                {
                    doc.Variables.Add(MSL.msl_DataStorageVersionString, GetDocStorageVersion());
                }
            }
            catch (Exception e)
            {
                MSL.LogError("MsLilyDoc::Write_DocGUID()", "Write_DocGUIDAndDataStorageVersion() failed: " + e.Message);
            }
        }

        /// <summary>
        /// Makes sure DocGUID is set, creating one if the document has none, and by default writes
        /// it with the storage version.
        /// </summary>
        public void InitDocVars(bool write = true)
        {
            MSL.Log(LogLevels.MsLilyDoc, "InitDocVars() runs.");

            // For existing documents where we haven't written a guid yet:
            if (Read_DocGUID() == -1 && String.IsNullOrEmpty(DocGUID))
            {
                // The GUID is stored with a leading underscore, so DocGUID is "_" plus the
                // 36-character hyphenated Guid string; GetDocGUID(string) returns tag endings in
                // that shape.
                Guid doc_id_guid = Guid.NewGuid();
                DocGUID = "_" + doc_id_guid.ToString();
            }

            // Callers pass false after a cleanup when only the in-memory GUID is needed.
            if (write)
            {
                Write_DocGUIDAndDataStorageVersion();
            }
        }

        // Reads the code for tag, but only if the request comes from this doc
        public bool Read_CodeFromDocVar(string tag, string srcDocGUID, ref string code)
        {
            // While DocIsClean is true, every call runs InitDocVars, which also writes the GUID
            // and version variables.
            if (DocIsClean)
            {
                InitDocVars();
            }

            // Each open document can be asked; only the one whose GUID matches answers.
            if (srcDocGUID != DocGUID)
            {
                return false;
            }

            if (!GetVarValue(tag, ref code))
            {
                MSL.LogError("MsLilyDoc::Read_CodeFromDocVar()", "Rec'd query with matching DocGUID, but GetVarValue() couldn't find the variable. Values:" + NL + "DocGUID: " + DocGUID + NL + "Variable name: " + tag);
                return false;
            }

            return true;
        }

        #endregion Sub_Addins

        #region Sub_Controls
        // Populates self's pointers to control widgets
        private int GetControls()
        {
            // GetControl returns the panel itself on a miss, so the as-cast gives null and the
            // method stops with a code for that control. The codes are not in lookup order: 13
            // comes after 8, then 9 and 10, then 24, 25, 22 and so on.
            textboxCode = this.GetControl("textboxCode") as TextBox;
            if (textboxCode == null) { return 1; }

            textboxAdvCode = this.GetControl("textboxAdvCode") as TextBox;
            if (textboxAdvCode == null) { return 2; }

            comboboxStaffSize = this.GetControl("comboboxStaffSize") as ComboBox;
            if (comboboxStaffSize == null) { return 3; }

            labelEditing = this.GetControl("labelEditing") as Label;
            if (labelEditing == null) { return 4; }

            buttonReplace = this.GetControl("buttonReplace") as Button;
            if (buttonReplace == null) { return 5; }

            buttonAdvReplace = this.GetControl("buttonAdvReplace") as Button;
            if (buttonAdvReplace == null) { return 6; }

            buttonRevert = this.GetControl("buttonRevert") as Button;
            if (buttonRevert == null) { return 7; }

            buttonAdvRevert = this.GetControl("buttonAdvRevert") as Button;
            if (buttonAdvRevert == null) { return 8; }

            buttonSettings = this.GetControl("buttonPanelSettings") as Button;
            if (buttonSettings == null) { return 13; }

            linkLyLearning = this.GetControl("linkLyLearning") as LinkLabel;
            if (linkLyLearning == null) { return 9; }

            linkLyReference = this.GetControl("linkLyReference") as LinkLabel;
            if (linkLyReference == null) { return 10; }

            linkTutorials = this.GetControl("linkTutorials") as LinkLabel;
            if (linkTutorials == null) { return 24; }

            linkUpgrade = this.GetControl("linkUpgrade") as LinkLabel;
            if (linkUpgrade == null) { return 25; }

            checkBoxPageAttach = this.GetControl("checkBoxPageAttach") as CheckBox;
            if (checkBoxPageAttach == null) { return 22; }

            checkBoxCropImages = this.GetControl("checkBoxCropImages") as CheckBox;
            if (checkBoxCropImages == null) { return 23; }

            listboxSnippets = this.GetControl("listboxSnippets") as ListBox;
            if (listboxSnippets == null) { return 29; }

            textboxSnippetEditor = this.GetControl("textboxSnippetEditor") as TextBox;

            comboboxSimpleTabWrapper = this.GetControl("comboboxSimpleTabWrapper") as ComboBox;
            if (comboboxSimpleTabWrapper == null) { return 39; }

            comboboxAdvTabWrapper = this.GetControl("comboboxAdvTabWrapper") as ComboBox;
            if (comboboxAdvTabWrapper == null) { return 40; }

            return 0;
        }

        private Control GetControl(string controlname)
        {
            Control[] cs;
            try
            {
                // Searches all nested children; the first match wins.
                cs = panelControls.Controls.Find(controlname, true);
            }
            catch
            {
                MSL.Log(LogLevels.Unset, "Controls.Find() threw exception!");
                // Never returns null: a failed search yields the panel itself, which callers'
                // as-casts turn into null.
                return this.panelControls;
            }

            if (cs.Count() > 0)
            {
                return cs[0];
            }

            return this.panelControls;
        }
        #endregion Sub_Controls


        public void UpdateEditorTabSize()
        {
            // Applies the same tab width setting to all three editors.
            NativeMethods.SetTabWidth(textboxAdvCode, MSL.msl_TabSize);
            NativeMethods.SetTabWidth(textboxCode, MSL.msl_TabSize);
            NativeMethods.SetTabWidth(textboxSnippetEditor, MSL.msl_TabSize);
        }


        #region Sub_Utils
        /// <summary>
        /// Highest integer suffix after the alt-text head among variable names: 0 with no variables
        /// at all, -1 when none carry the head, and -1 as soon as any such suffix fails to parse
        /// (the exception is kept in msl_Exc).
        /// </summary>
        private int DocVarMax()
        {
            int max = -1;

            if (doc.Variables.Count < 1)
            {
                return 0;
            }

            foreach (Variable v in doc.Variables)
            {
                if (v.Name.StartsWith(MSL.msl_VarAltTextHead))
                {
                    int index;
                    try
                    {
                        // The whole remainder after the head must be an integer; a remainder with
                        // letters or underscores throws and ends the scan.
                        index = (int)Convert.ToInt64(v.Name.Substring(MSL.msl_VarAltTextHead.Length));
                    }
                    catch (Exception e)
                    {
                        MSL.msl_Exc = e;
                        return -1;
                    }

                    if (index > max)
                    {
                        max = index;
                    }
                }
            }

            return max;
        }

        /// <summary>
        /// Returns a positive cached version, 0 for a document with no MsLily content, the stored
        /// version number, 1 when only the older GUID variable exists, otherwise 2, and -2 on
        /// error.
        /// </summary>
        public int GetDocStorageVersion()
        {
            // -1 (reset) and 0 both fall through to re-deriving the version.
            if (DocDataStorageVersion > 0)
            {
                return DocDataStorageVersion;
            }

            try
            {
                if (!IsMsLilyDoc())
                {
                    return 0;
                }

                string versionstring = GetVarValue(MSL.msl_DataStorageVersionString);
                if (!string.IsNullOrEmpty(versionstring))
                {
                    // A stored version is returned without being cached; non-numeric text throws
                    // and ends as -2.
                    return Convert.ToInt16(versionstring);
                }

                // Only version 1 docs stored the guid under the alt text name
                string oldguid = GetVarValue(MSL.msl_VarAltTextName_DocGUID);
                if (!string.IsNullOrEmpty(oldguid))
                {
                    // Both inferred versions are cached, so later calls skip the variable scans.
                    DocDataStorageVersion = 1;
                    return 1;
                }

                DocDataStorageVersion = 2;
                return 2;
            }
            catch (Exception e)
            {
                MSL.LogError("MsLilyDoc::GetDocVersionString()", "GetDocVersionString() ended early with an exception: " + e.Message);
                return -2;
            }
        }

        /// <summary>
        /// Returns the stored counter, -1 when the variable is missing, or -2 when reading or
        /// parsing it throws.
        /// </summary>
        private int Read_ImgVarIndexMax()
        {
            Microsoft.Office.Interop.Word.Variables docvars = doc.Variables;

            try
            {
                foreach (Variable var in docvars)
                {
                    if (string.Equals(var.Name, MSL.msl_VarName_ImgVarIndexMax))
                    {
                        return (int)Convert.ToInt64(var.Value);
                    }
                }
            }
            catch (Exception e)
            {
                MSL.LogError("MsLilyDoc::Read_ImageVarIndexMax()", "Failed: " + e.Message);
                return -2;
            }

            return -1;
        }

        // Reads the doc GUID variable into DocGUID. Returns 0 if found, -1 otherwise.
        private int Read_DocGUID()
        {
            // An invalid document returns -1 and leaves DocGUID as it was.
            if (!DocIsValid()) { return -1; }

            try
            {
                foreach (Variable var in doc.Variables)
                {
                    if (string.Equals(var.Name, MSL.msl_VarName_DocGUID))
                    {
                        // Overwrites any GUID made in memory with the stored one; 0 means found.
                        DocGUID = var.Value;
                        return 0;
                    }
                }
            }
            catch (Exception e)
            {
                MSL.LogError("MsLilyDoc::Read_DocGUID()", "Caught exception: " + e.Message);
            }

            return -1;
        }

        /// <summary>
        /// Counts tag-head occurrences in the document XML in name mode; in alt-text mode it
        /// returns 0 without scanning.
        /// </summary>
        private int CountImagesInDoc()
        {
            MSL.Log(LogLevels.MsLilyDoc, "CountImagesInDoc() begins");

            // In image name mode, count occurrences of the tag head in the document XML
            int count = 0;
            if (!AltTextNaming)
            {
                string xmldata = GetDocXML();

                int i = 0;
                do
                {
                    // Searching resumes one past each hit. Hits at 10 and 50: i goes 0, 11, 51;
                    // the third IndexOf gives -1, i becomes 0 and the loop stops with 2. A hit at
                    // 0 sets i to 1, so the loop carries on.
                    int index = xmldata.IndexOf(MSL.msl_VarNameHead, i);

                    if (index >= 0)
                    {
                        count++;
                    }
                    i = index + 1;
                }
                while (i > 0);
            }

            return count;
        }

        /// <summary>
        /// Name mode counts tag-head hits in the range's XML, which can count one image more than
        /// once; alt-text mode counts shapes and inline shapes whose alt text starts with the
        /// alt-text head.
        /// </summary>
        private int CountImagesInRange(Microsoft.Office.Interop.Word.Range r, bool reportToLog = false)
        {
            string logstatus = "";
            int count = 0;

            if (!AltTextNaming)
            {
                List<string> imgs = new List<string>();
                // Also selects the range, since GetRangeXML does; the count is the list's size
                // after the scan.
                return GetImgTags(r, ref imgs);
            }

            // Shape names only count if they're tagged by MsLily

            foreach (Shape sh in r.ShapeRange)
            {
                // The alt-text head is the prefix here, not the name head that IsMsLilyImage
                // tests.
                if (sh.AlternativeText.StartsWith(MSL.msl_VarAltTextHead))
                {
                    count++;

                    logstatus += sh.AlternativeText + " = Shape" + "\r\n";
                }
            }

            foreach (InlineShape ish in r.InlineShapes)
            {
                if (ish.AlternativeText.StartsWith(MSL.msl_VarAltTextHead))
                {
                    count++;

                    logstatus += ish.AlternativeText + " = InlineShape" + "\r\n";
                }
            }

            if (reportToLog)
            {
                // Only the total goes to the log; reportToLog defaults to false.
                MSL.Log(LogLevels.CountImages, "CountImagesInRange() found " + count + " images.");
            }

            return count;
        }

        #endregion Sub_Utils

        #region Sub_GET

        // Return the XML text of the document
        public string GetDocXML(Microsoft.Office.Interop.Word.Document document = null)
        {
            string xmlfilestring = "";

            // Turn off redraw while reading the XML
            bool bufferscreenupdating = app.ScreenUpdating;

            try
            {
                // A null argument means this wrapper's own document.
                if (document == null)
                {
                    document = doc;
                }

                // Screen updating is switched off only if it was on, and switched back on only in
                // that case.
                if (bufferscreenupdating)
                {
                    app.ScreenUpdating = false;
                }

                // Returns an empty string if reading fails; callers treat empty as no tags found.
                xmlfilestring = document.WordOpenXML;
            }
            catch (Exception e)
            {
                MSL.LogError("GetDocXML()", "Caught exception. Message: " + e.Message);
                // return empty string
            }

            if (bufferscreenupdating)
            {
                app.ScreenUpdating = bufferscreenupdating;
            }

            return xmlfilestring;
        }

        // Marks the range with a temporary bookmark, then cuts the bookmarked part out of the document XML
        public string GetRangeXML(Microsoft.Office.Interop.Word.Range range)
        {
            bool bufferscreenupdating = app.ScreenUpdating;

            string pass = "";

            try
            {
                if (bufferscreenupdating)
                {
                    app.ScreenUpdating = false;
                }

                // Tick count makes the bookmark name unique per call, so it cannot clash with a
                // user bookmark or an earlier call.
                string unique_bookmark_name = "GetRangeXMLData" + DateTime.Now.Ticks;

                Microsoft.Office.Interop.Word.Bookmark bkmrk = doc.Bookmarks.Add(unique_bookmark_name, range);
                string xmlfilestring = doc.WordOpenXML;
                // Selecting the range moves the user's selection; CleanUpDoc restores it
                // afterwards.
                range.Select();

                // The slice runs from the first occurrence of the bookmark name up to the next
                // "bookmarkEnd" text, which brackets the range's content in the XML.
                int index = xmlfilestring.IndexOf(unique_bookmark_name);
                int index2 = xmlfilestring.IndexOf("bookmarkEnd", index + 1);

                // If the name is not found, index is -1 and Substring throws; the catch returns an
                // empty string.
                pass = xmlfilestring.Substring(index, index2 - index);

                bkmrk.Delete();
            }
            catch (Exception e)
            {
                MSL.LogError("GetRangeXML()", "Caught exception. Message: " + e.Message);
                pass = "";
            }

            if (bufferscreenupdating)
            {
                app.ScreenUpdating = bufferscreenupdating;
            }

            return pass;
        }

        /// <summary>
        /// Returns what follows the alt-text head and the index digits. With a made-up head "img_"
        /// and tag "img_12_abc": after the head "12_abc", index "12", result "_abc", the same
        /// underscore-first shape DocGUID has. A tag without an index gives -1 or -2, and two
        /// characters are cut instead.
        /// </summary>
        public string GetDocGUID(string tag)
        {
            string buftag = tag.Substring(MSL.msl_VarAltTextHead.Length, tag.Length - MSL.msl_VarAltTextHead.Length);
            string index = "" + GetIndexFromString(tag);
            buftag = buftag.Substring(index.Length, buftag.Length - index.Length);
            return buftag;
        }

        public bool GetDocGUID(Microsoft.Office.Interop.Word.Document d, ref string dest)
        {
            // A doc can be perfectly valid but not have a guid yet - generate one in that case

            try
            {
                // Reads the stored GUID or makes one in memory before the document check, so it
                // runs even when d is another document; nothing is written to variables here.
                if (String.IsNullOrEmpty(DocGUID) && Read_DocGUID() == -1)
                {
                    Guid doc_id_guid = Guid.NewGuid();
                    DocGUID = "_" + doc_id_guid.ToString();
                }
            }
            catch (Exception e)
            {
                MSL.LogError("MsLilyDoc::GetDocGUID(Word.Document, ref string)", "Caught exception, probably in Read_DocGUID(): " + e.Message);
            }

            // dest is set and true returned only when d is the wrapped document.
            if (d != doc)
            {
                // Return false on arguments, do nothing
                return false;
            }

            dest = DocGUID;
            return true;
        }

        // Does not handle the null xmlstring arg.
        // Pulls the first image tag from xmlstring by searching for the tag head.
        public string GetImgTag(string xmlstring)
        {
            string guid = "";
            try
            {
                // Takes a fixed msl_ImgTagLength characters from the first head hit; a hit too
                // near the end makes Substring throw, and the catch returns an empty string.
                int i = xmlstring.IndexOf(MSL.msl_VarNameHead);
                if (i >= 0)
                {
                    guid = xmlstring.Substring(i, MSL.msl_ImgTagLength);
                }
            }
            catch (Exception e)
            {
                MSL.LogError("GetImgTag(string)", "caught exception: " + e.Message);
            }

            return guid;
        }

        // Does not handle the null rng case
        public string GetImgTag(Microsoft.Office.Interop.Word.Range rng)
        {
            // Goes through GetRangeXML, so the range becomes the selection.
            string xml = GetRangeXML(rng);
            return GetImgTag(xml);
        }

        // In name mode, an InlineShape's name is only reachable by converting it to a Shape and back
        public string GetImgTag(Microsoft.Office.Interop.Word.InlineShape ish)
        {
            string srcimgname = "";
            // Alt-text mode reads the inline picture directly; name mode pays for two conversions.
            if (AltTextNaming)
            {
                srcimgname = ish.AlternativeText;
            }
            else
            {
                Microsoft.Office.Interop.Word.Shape tempsh = ish.ConvertToShape();
                srcimgname = tempsh.Name;

                tempsh.ConvertToInlineShape();
            }
            return srcimgname;
        }

        public string GetImgTag(Microsoft.Office.Interop.Word.Shape sh)
        {
            string srcimgname = "";
            if (AltTextNaming)
            {
                srcimgname = sh.AlternativeText;
            }
            else
            {
                // Mode decides between alt text and Name, as in the inline overload.
                srcimgname = sh.Name;
            }
            return srcimgname;
        }

        // Does not care about the position of anything in the XML.
        // Might return images in weird order, and could return the same img more than once.
        public int GetImgTags(string xmlstring, ref List<string> guidlist)
        {
            // -1 for a null list and -2 for empty XML; otherwise the list's total count, including
            // entries it held before the call.
            if (guidlist == null)
            {
                return -1;
            }

            if (String.IsNullOrEmpty(xmlstring))
            {
                return -2;
            }

            try
            {
                if (xmlstring.Contains(MSL.msl_VarNameHead))
                {
                    int pos = 0;
                    do {
                        int i = xmlstring.IndexOf(MSL.msl_VarNameHead, pos);
                        if (i >= 0)
                        {
                            // Each hit adds a fixed-length slice; the same tag appearing twice in
                            // the XML is added twice.
                            guidlist.Add(xmlstring.Substring(i, MSL.msl_ImgTagLength));
                        }

                        // Same resume-one-past-the-hit loop as CountImagesInDoc, ending when
                        // IndexOf returns -1.
                        pos = i + 1;
                    } while (pos > 0);
                }
            }
            catch (Exception e)
            {
                MSL.LogError("MsLilyDoc::GetImgTags(string, ref List<string>)", "Exception while reading xmlstring: " + e.Message);
            }

            return guidlist.Count;
        }

        // Does not handle the null case
        public int GetImgTags(Microsoft.Office.Interop.Word.Range rng, ref List<string> guidlist)
        {
            if (guidlist == null)
            {
                return -1;
            }
            // An empty string from a failed GetRangeXML makes GetImgTags(string) return -2.
            string xml = GetRangeXML(rng);
            return GetImgTags(xml, ref guidlist);
        }

        // Reads tags from the alt text of the shapes and inline shapes in the range
        public int GetImgTags_NotXML(Microsoft.Office.Interop.Word.Range rng, ref List<string> guidlist)
        {
            if (guidlist == null)
            {
                return -1;
            }

            // Unlike GetImgTags, the return value counts only entries added by this call.
            int buflen = guidlist.Count;

            string targ;

            try
            {
                // Floating shapes are added before inline ones, so tags[0] in callers is a
                // floating shape's tag when the range holds both.
                foreach (Microsoft.Office.Interop.Word.Shape sh in rng.ShapeRange)
                {
                    targ = sh.AlternativeText;
                    if (IsMsLilyImage(targ))
                    {
                        guidlist.Add(targ);
                    }
                }
            }
            catch (Exception e)
            {
                // An exception ends this loop only; the inline-shape loop below still runs.
                MSL.Log(LogLevels.MsLilyDoc, "GetImgTags_NotXML() caught exception (ignoring): " + e.Message);
            }

            try
            {
                foreach (Microsoft.Office.Interop.Word.InlineShape ish in rng.InlineShapes)
                {
                    targ = ish.AlternativeText;
                    if (IsMsLilyImage(targ))
                    {
                        guidlist.Add(targ);
                    }
                }
            }
            catch (Exception e)
            {
                MSL.Log(LogLevels.MsLilyDoc, "GetImgTags_NotXML() caught exception (ignoring): " + e.Message);
            }

            // Return count of elements added/appended to guidlist
            return guidlist.Count - buflen;
        }

        /// <summary>
        /// The refreshcache argument is not read. Every call gives a new tag, the name head plus a
        /// fresh Guid string, with no index in it.
        /// </summary>
        public string GetNewImageTag(bool refreshcache = false)
        {
            return MSL.msl_VarNameHead + System.Guid.NewGuid().ToString();
        }
        #endregion Sub_GET

        #region Sub_Helpers

        // Returns the numeric index in an alt text tag, or a negative value if there is none
        public int GetIndexFromString(string tag)
        {
            // Early return
            if (!tag.StartsWith(MSL.msl_VarAltTextHead))
            {
                // Returns -1 without the alt-text head, -2 for the GUID and version variable
                // names, otherwise the number between the first underscore and the next one (or
                // the end).
                return -1;
            }

            // Fail incoming tags that are the DocGUID or storage version variables.
            if (tag.StartsWith(MSL.msl_VarName_DocGUID) || tag.StartsWith(MSL.msl_DataStorageVersionString))
            {
                return -2;
            }

            int iname = 0;
            int ispan = 0;
            try
            {
                // With a made-up tag "img_12_abc": iname = 4, next underscore at 6 so ispan = 5,
                // Substring(4, 2) = "12". With no second underscore, ispan becomes the last index
                // and the rest of the string is parsed.
                iname = tag.IndexOf("_") + 1;
                ispan = tag.IndexOf("_", iname) - 1;
                if (ispan < 0)
                {
                    ispan = tag.Length - 1;
                }

                return (int)Convert.ToInt64(tag.Substring(iname, ispan - iname + 1));
            }
            catch
            {
                // Non-numeric text between the underscores throws in Convert and becomes -1.
                return -1;
            }
        }
        #endregion Sub_Helpers

        private string UpgradeFromV1(string tag)
        {
            // Re-tags one image and its variable under a new GUID-based tag, image first, and
            // returns the new tag.
            string newname = GetNewImageTag();
            MSL.Log(LogLevels.MsLilyDoc, "UpgradeFromV1(tag): upgrading image " + tag + " to " + newname);
            RenameImage(tag, newname);
            RenameVariable(tag, newname);

            return newname;
        }

        public void UpgradeFromV1()
        {
            // Moves the GUID to its current variable name and drops the index counter, which
            // current tags do not use.
            RenameVariable(MSL.msl_VarAltTextName_DocGUID, MSL.msl_VarName_DocGUID);
            RemoveVariable(MSL.msl_VarName_ImgVarIndexMax);

            // Set before InitDocVars so the write inside it uses this cached version instead of
            // re-deriving one; the cache is only used if this value is positive.
            DocDataStorageVersion = MSL.msl_DataStorageVersion;
            InitDocVars();
        }
        #region Sub_Display

        /// <summary>
        /// Returns 0 on success, 1 if the code could not be stored and 2 if the picture could not
        /// be added; the variable is written first, so a 2 leaves it in place.
        /// </summary>
        private int InsertImage(string filename, Microsoft.Office.Interop.Word.Range insertionpoint)
        {
            MSL.Log(LogLevels.MsLilyDoc, "MsLilyDoc::InsertImage() begins.");

            string name = GetNewImageTag();

            // Put the code in the doc
            MSL.Log(LogLevels.MsLilyDoc, "MsLilyDoc::InsertImage() calls PushVar()");
            if (false == PushVar(name, LastCodeCompiled))
            {
                MSL.Log(LogLevels.MsLilyDoc, "MsLilyDoc::InsertImage() ends early and returns 1 because PushVar() failed.");
                return 1;
            }

            // Insert image into doc
            MSL.Log(LogLevels.MsLilyDoc, "MsLilyDoc::InsertImage() calls PushImg()");
            // filename is the compile output path without extension.
            if (false == PushImg(filename + ".png", name, insertionpoint))
            {
                MSL.Log(LogLevels.MsLilyDoc, "InsertImage() ends early and returns 2 because PushImg() failed.");
                return 2;
            }

            MSL.Log(LogLevels.MsLilyDoc, "MsLilyDoc::InsertImage() ends normally");
            return 0;
        }

        /// <summary>
        /// Scans a locked 32-bit bitmap and widens left/right/top/bottom to enclose every pixel
        /// that differs from cropColor; right and bottom end up one past the last content pixel.
        /// </summary>
        private unsafe void AutoCrop_32bpp(ref System.Drawing.Bitmap originalimage, ref BitmapData originalimageData, ref System.Drawing.Color cropColor, ref int left, ref int right, ref int top, ref int bottom)
        {
            MSL.Log(LogLevels.CompileLyCode, "AutoCrop_32bpp() runs");

            byte* row = (byte*)(void*)originalimageData.Scan0;
            for (int y = 0; y < originalimage.Height; y++)
            {
                for (int x = 0; x < originalimage.Width; x++)
                {
                    // Four bytes per pixel in the blue, green, red, alpha order GDI+ uses for
                    // 32-bit data.
                    byte* pixel = row + x * 4;
                    byte blue = pixel[0];
                    byte green = pixel[1];
                    byte red = pixel[2];
                    byte alpha = pixel[3];

                    // A transparent crop color matches any fully transparent pixel
                    bool content = (cropColor.A > 0 && (blue != cropColor.B || green != cropColor.G || red != cropColor.R || alpha != cropColor.A))
                        || (cropColor.A == 0 && alpha != 0);

                    // An opaque crop color counts any byte difference; a transparent one counts
                    // any pixel with nonzero alpha, whatever its color.
                    if (content)
                    {
                        if (x < left) { left = x; }
                        if (x >= right) { right = x + 1; }
                        if (y < top) { top = y; }
                        if (y >= bottom) { bottom = y + 1; }
                    }
                }
                // Stride, not Width times 4, because rows may be padded; a negative stride for
                // bottom-up data also works with this pointer step.
                row += originalimageData.Stride;
            }
        }

        /// <summary>
        /// The 24-bit version of the scan, with no alpha to compare.
        /// </summary>
        private unsafe void AutoCrop_24bpp(ref System.Drawing.Bitmap originalimage, ref BitmapData originalimageData, ref System.Drawing.Color cropColor, ref int left, ref int right, ref int top, ref int bottom)
        {
            MSL.Log(LogLevels.CompileLyCode, "AutoCrop_24bpp() runs");

            byte* row = (byte*)(void*)originalimageData.Scan0;
            for (int y = 0; y < originalimage.Height; y++)
            {
                for (int x = 0; x < originalimage.Width; x++)
                {
                    // Three bytes per pixel; with width 5 a row holds 15 bytes, and Stride covers
                    // any padding after them.
                    byte* pixel = row + x * 3;
                    byte blue = pixel[0];
                    byte green = pixel[1];
                    byte red = pixel[2];

                    if (blue != cropColor.B || green != cropColor.G || red != cropColor.R)
                    {
                        if (x < left) { left = x; }
                        if (x >= right) { right = x + 1; }
                        if (y < top) { top = y; }
                        if (y >= bottom) { bottom = y + 1; }
                    }
                }
                row += originalimageData.Stride;
            }
        }

        // Slow path for other pixel formats - releases the bits lock so GetPixel() can be used
        private void AutoCrop_default(ref System.Drawing.Bitmap originalimage, ref BitmapData originalimageData, ref System.Drawing.Color cropColor, ref int left, ref int right, ref int top, ref int bottom)
        {
            MSL.Log(LogLevels.CompileLyCode, "AutoCrop_default() runs");

            // The caller does not unlock in this case, so the lock must be released here before
            // GetPixel can be used.
            originalimage.UnlockBits(originalimageData);

            for (int x = 0; x < originalimage.Width; x++)
            {
                for (int y = 0; y < originalimage.Height; y++)
                {
                    // Color comparison covers all four channels, so alpha differences count as
                    // content here too.
                    if (originalimage.GetPixel(x, y) != cropColor)
                    {
                        if (x < left) { left = x; }
                        if (y < top) { top = y; }
                        // As in the fast paths, right and bottom are exclusive, one past the last
                        // content pixel.
                        if (x >= right) { right = x + 1; }
                        if (y >= bottom) { bottom = y + 1; }
                    }
                }
            }
        }

        // Crops away the border that has the color of the top left pixel, saving to filename + "_cropped".
        // Returns -1 if the image is blank.
        private int AutoCrop(string filename)
        {
            MSL.Log(LogLevels.MsLilyDoc, "AutoCrop() begins on " + filename);

            System.Drawing.Bitmap originalimage = new System.Drawing.Bitmap(filename);
            System.Drawing.Bitmap croppedimage = originalimage;
            // The top-left pixel is taken as the background color to trim.
            System.Drawing.Color cropColor = originalimage.GetPixel(0, 0);

            // Bounds start inverted so the first content pixel sets all four; if none is found
            // they stay inverted. Example: a 100 by 50 image with one content pixel at (10, 20)
            // gives left 10, right 11, top 20, bottom 21, a 1 by 1 crop.
            int left = originalimage.Width;
            int right = 0;
            int top = originalimage.Height;
            int bottom = 0;

            BitmapData originalimageData = originalimage.LockBits(new System.Drawing.Rectangle(0, 0, originalimage.Width, originalimage.Height), ImageLockMode.ReadOnly, originalimage.PixelFormat);

            // Any 32-bit format goes to the four-byte scan and any 24-bit format to the three-byte
            // scan; all others use the slow GetPixel path.
            switch (System.Drawing.Image.GetPixelFormatSize(originalimage.PixelFormat))
            {
                case 24:
                    AutoCrop_24bpp(ref originalimage, ref originalimageData, ref cropColor, ref left, ref right, ref top, ref bottom);
                    originalimage.UnlockBits(originalimageData);
                    break;
                case 32:
                    AutoCrop_32bpp(ref originalimage, ref originalimageData, ref cropColor, ref left, ref right, ref top, ref bottom);
                    originalimage.UnlockBits(originalimageData);
                    break;
                default:
                    // Unlocks the bits itself
                    AutoCrop_default(ref originalimage, ref originalimageData, ref cropColor, ref left, ref right, ref top, ref bottom);
                    break;
            }

            if (left < right && top < bottom)
            {
                System.Drawing.Rectangle croparea = new System.Drawing.Rectangle(left, top, right - left, bottom - top);
                // The crop is a new bitmap; originalimage stays open until both are disposed
                // below.
                croppedimage = originalimage.Clone(croparea, PixelFormat.Undefined);
            }
            else
            {
                MSL.Log(LogLevels.MsLilyDoc, "AutoCrop() ends early - cropping would make zero-size image (original was blank). Not doing that.");
                originalimage.Dispose();
                return -1;
            }

            // Saved beside the original with "_cropped" appended to the full name, which is the
            // name PushImg switches to.
            croppedimage.Save(filename + "_cropped");
            croppedimage.Dispose();
            originalimage.Dispose();

            MSL.Log(LogLevels.MsLilyDoc, "AutoCrop() ends.");
            return 0;
        }

        /// <summary>
        /// Adds the picture at the insertion point, floating or inline by the page-attach checkbox,
        /// and tags it in Name or alt text by mode. Returns false after any exception, which is
        /// logged and shown.
        /// </summary>
        private bool PushImg(string filename, string name, Microsoft.Office.Interop.Word.Range insertionpoint)
        {
            System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
            stopwatch.Start();

            MSL.Log(LogLevels.MsLilyDoc, "PushImg() begins.");

            // Keep the SelectionChange handler quiet while the image goes in
            bool restorehandler = false;
            // The handler is turned back on at the end only if this call turned it off, so a
            // caller that already disabled it keeps it disabled.
            if (!MSL.DisableHandlerSelectionChange)
            {
                restorehandler = true;
                MSL.Log(LogLevels.MsLilyDoc, "PushImg(): Disabling SelectionChange event handler.");
                MSL.DisableHandlerSelectionChange = true;
            }

            bool result = true;
            try
            {
                MSL.Log(LogLevels.MsLilyDoc, "PushImg() cropping image. " + stopwatch.ElapsedMilliseconds + "ms");

                if (checkBoxCropImages.Checked)
                {
                    // A blank render is still inserted, uncropped, after the warning.
                    if (AutoCrop(filename) == -1)
                    {
                        MSL.Log(LogLevels.MsLilyDoc, "PushImg() ends early - empty image.");
                        MessageBox.Show("MsLily is inserting a blank image. If that is not what you want ... check your lilypond text in the editor.");
                    }
                    else
                    {
                        filename += "_cropped";
                    }
                }

                if (checkBoxPageAttach.Checked)
                {
                    MSL.Log(LogLevels.MsLilyDoc, "PushImg() adding Shape to document.");
                    // This sets the application-wide picture wrap option, not just this picture's.
                    app.Options.PictureWrapType = WdWrapTypeMerged.wdWrapMergeTopBottom;

                    // LinkToFile false and SaveWithDocument true embed the picture; insertionpoint
                    // is the anchor.
                    Microsoft.Office.Interop.Word.Shape sh = doc.Shapes.AddPicture(filename, false, true,
                        System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing, insertionpoint);
                    sh.WrapFormat.DistanceLeft = 4f;
                    sh.WrapFormat.DistanceRight = 4f;
                    sh.RelativeHorizontalPosition = WdRelativeHorizontalPosition.wdRelativeHorizontalPositionPage;
                    sh.RelativeVerticalPosition = WdRelativeVerticalPosition.wdRelativeVerticalPositionPage;
                    sh.LockAspectRatio = Microsoft.Office.Core.MsoTriState.msoTrue;

                    if (!AltTextNaming)
                    {
                        // The tag goes where GetImgTag and the lookups for the current mode will
                        // read it.
                        sh.Name = name;
                    }
                    else
                    {
                        sh.AlternativeText = name;
                    }
                }
                else
                {
                    MSL.Log(LogLevels.MsLilyDoc, "PushImg() adding InlineShape to document.");
                    app.Options.PictureWrapType = WdWrapTypeMerged.wdWrapMergeTight;

                    Microsoft.Office.Interop.Word.InlineShape ish = doc.InlineShapes.AddPicture(filename, false, true, insertionpoint);
                    // Selecting the picture makes the Selection.Font.Position change below apply
                    // to it.
                    ish.Select();
                    ish.LockAspectRatio = Microsoft.Office.Core.MsoTriState.msoTrue;

                    // Lower the image so it sits on the text line
                    if (panelControls.VerticalAlign())
                    {
                        // Lowered by three tenths of its height: a 40-point-high picture gets
                        // position -12, sitting 12 points lower.
                        float offset = ish.Height * 3f / 10f;
                        app.Selection.Font.Position = -(int)offset;
                    }

                    // Wrap distances and Name need a Shape, so the picture goes floating briefly
                    // and then back inline.
                    Microsoft.Office.Interop.Word.Shape tempsh = ish.ConvertToShape();
                    tempsh.WrapFormat.DistanceLeft = 4f;
                    tempsh.WrapFormat.DistanceRight = 4f;

                    if (!AltTextNaming)
                    {
                        tempsh.Name = name;
                    }
                    else
                    {
                        tempsh.AlternativeText = name;
                    }

                    tempsh.ConvertToInlineShape();
                }
            }
            catch (Exception e)
            {
                MSL.LogError("MsLilyDoc::PushImg()", "Failed! Exception: " + e.Message);
                MessageBox.Show("PushImg() failed! See Log. Sorry - some data was lost.", "MsLily");
                MSL.Log(LogLevels.MsLilyDoc, "PushImg() ends on error.");
                result = false;
            }

            // The catch does not return, so the handler is restored after failures too.
            if (restorehandler)
            {
                MSL.Log(LogLevels.MsLilyDoc, "PushImg() begins. Restoring SelectionChange event handler.");
                MSL.DisableHandlerSelectionChange = false;
            }

            return result;
        }
        #endregion Sub_Display

        #region Variables

        public bool ReplaceVar(string varname, string val)
        {
            // PushVar keeps an existing variable, so the old one must go first for the new value
            // to land; the removal result is not checked.
            RemoveVariable(varname);
            return PushVar(varname, val);
        }

        // Returns 0 on success, 1 if not found, 2 on exception, 3 on invalid name
        public int RemoveVariable(string name)
        {
            if (name.Length < 1)
            {
                MSL.Log(LogLevels.MsLilyDoc, "MsLilyDoc::RemoveVar(): Failed - name arg was invalid (0 length string)");
                return 3;
            }

            // With no variables at all this returns 0, the success code, not 1.
            if (doc.Variables.Count < 1)
            {
                return 0;
            }

            try
            {
                foreach (Variable v in doc.Variables)
                {
                    // Only the first variable with an exactly matching name is deleted.
                    if (string.Equals(v.Name, name))
                    {
                        v.Delete();
                        return 0;
                    }
                }
            }
            catch (Exception e)
            {
                string msg = "Exception on Variable.Delete. Message: \n" + e.Message;
                MSL.LogError("MsLilyDoc::RemoveVar()", msg);
                return 2;
            }

            MSL.Log(LogLevels.MsLilyDoc, "MsLilyDoc::RemoveVar(): Could not delete variable, not found. Name = " + name);
            return 1;
        }

        // An existing variable of the same name is left as it is
        public bool PushVar(string varname, string val)
        {
            try
            {
                doc.Variables.Add(varname, val);
            }
            catch (Exception e)
            {
                // A duplicate name is recognised by the exception text; any other failure is
                // logged and returns false.
                if (e.Message.Contains("The Variable name already exists"))
                {
                    MSL.Log(LogLevels.MsLilyDoc, "PushVar(): variable already exists. Returning true.");
                    return true;
                }

                MSL.LogError("MsLilyDoc::PushVar()", "Caught an exception during doc.Variables.Add(): " + NL + e.Message);
                return false;
            }

            return true;
        }

        public bool VarExists(string name)
        {
            // Exact, case-sensitive match; Take(1) stops the scan at the first hit.
            IEnumerable<Variable> vars = doc.Variables.Cast<Variable>().Where(variable => variable.Name == name).Take(1);
            foreach (Variable var in vars)
            {
                return true;
            }

            return false;
        }

        public bool RenameImage(Microsoft.Office.Interop.Word.InlineShape ish, string newname)
        {
            // Always returns true. Name mode converts the inline picture to a shape and back with
            // screen updating off, then restores the earlier setting.
            if (!AltTextNaming)
            {
                bool bufferscreenupdating = app.ScreenUpdating;
                app.ScreenUpdating = false;

                Microsoft.Office.Interop.Word.Shape tempsh = ish.ConvertToShape();
                tempsh.Name = newname;
                tempsh.ConvertToInlineShape();

                app.ScreenUpdating = bufferscreenupdating;
            }
            else
            {
                ish.AlternativeText = newname;
            }

            return true;
        }

        public bool RenameImage(Microsoft.Office.Interop.Word.Shape sh, string newname)
        {
            if (!AltTextNaming)
            {
                sh.Name = newname;
            }
            else
            {
                sh.AlternativeText = newname;
            }

            return true;
        }

        /// <summary>
        /// Renames every image that carries originalname. The result flag is only set in the
        /// alt-text branches, so in name mode this returns false even after renaming.
        /// </summary>
        public bool RenameImage(string originalname, string newname)
        {
            bool renamed = false;

            foreach (Microsoft.Office.Interop.Word.InlineShape ish in doc.InlineShapes)
            {
                if (!AltTextNaming)
                {
                    // GetImgTag converts to a shape and back to read the name, and a match
                    // converts once more to write it.
                    if (string.Equals(GetImgTag(ish), originalname))
                    {
                        Microsoft.Office.Interop.Word.Shape tempsh = ish.ConvertToShape();
                        tempsh.Name = newname;
                        tempsh.ConvertToInlineShape();
                    }
                }
                else if (string.Equals(ish.AlternativeText, originalname))
                {
                    ish.AlternativeText = newname;
                    renamed = true;
                }
            }

            foreach (Microsoft.Office.Interop.Word.Shape sh in doc.Shapes)
            {
                if (!AltTextNaming)
                {
                    if (string.Equals(sh.Name, originalname))
                    {
                        sh.Name = newname;
                    }
                }
                else if (string.Equals(sh.AlternativeText, originalname))
                {
                    sh.AlternativeText = newname;
                    renamed = true;
                }
            }

            return renamed;
        }

        /// <summary>
        /// The value of the matching variable is copied, the first match removed, and the value
        /// added under newname. If newname already exists, PushVar leaves that variable's value and
        /// the old value is gone.
        /// </summary>
        private bool RenameVariable(string oldname, string newname)
        {
            IEnumerable<Variable> vars = doc.Variables.Cast<Variable>().Where(variable => variable.Name == oldname);
            // False when oldname does not exist, so nothing is removed.
            if (vars.Count() == 0)
            {
                return false;
            }

            string value = "";
            foreach (Variable var in vars)
            {
                value = var.Value;
            }

            // If removal fails, the new name is not created and the old variable stays.
            if (RemoveVariable(oldname) != 0)
            {
                return false;
            }

            return PushVar(newname, value);
        }
        #endregion Variables

        #region MsLilyDoc_new
        /// <summary>
        /// The cheapest checks come first: a cached positive version, then variable names with
        /// either head, and last a tag head anywhere in the full document XML.
        /// </summary>
        public bool IsMsLilyDoc()
        {
            // Early return
            if (DocDataStorageVersion > 0)
            {
                return true;
            }

            foreach (Microsoft.Office.Interop.Word.Variable v in doc.Variables)
            {
                if (v.Name.StartsWith(MSL.msl_VarAltTextHead) ||
                    v.Name.StartsWith(MSL.msl_VarNameHead))
                {
                    // This is an MSL-supported file.
                    return true;
                }
            }

            // Reads the whole document XML, so this runs only when no variable matched.
            string mytag = GetImgTag(doc.WordOpenXML);
            if (!string.IsNullOrEmpty(mytag)) { return true; }

            return false;
        }

        public bool IsMsLilyImage(string tag)
        {
            // Null or empty tags are not images; otherwise the test is only whether the tag starts
            // with the name head.
            if (string.IsNullOrEmpty(tag))
            {
                return false;
            }

            try
            {                
                if (tag.StartsWith(MSL.msl_VarNameHead))
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                MSL.LogError("IsMsLilyImageAlt(InlineShape)", "returning false on exception: " + e.Message);
                return false;
            }

            return false;
        }

        /// <summary>
        /// Both shape overloads read alt text whatever AltTextNaming says, so in name mode an image
        /// tagged only by Name does not match.
        /// </summary>
        public bool IsMsLilyImage(InlineShape sh)
        {
            if (sh == null)
            {
                return false;
            }

            return IsMsLilyImage(sh.AlternativeText);
        }

        public bool IsMsLilyImage(Microsoft.Office.Interop.Word.Shape sh)
        {
            if (sh == null)
            {
                return false;
            }
            return IsMsLilyImage(sh.AlternativeText);
        }

        private bool IsMsLilyVariable(Microsoft.Office.Interop.Word.Variable v)
        {
            if (v == null)
            {
                return false;
            }

            try
            {
                // A copy-marked name is only logged; it still counts below if it has the alt-text
                // head.
                if (v.Name.EndsWith(MSL.msl_CopyText))
                {
                    MSL.Log(LogLevels.MsLilyDoc, "WARNING: IsMsLilyVariable() found DND/copy variable - " + v.Name);
                }

                if (v.Name.StartsWith(MSL.msl_VarAltTextHead))
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                MSL.LogError("IsMsLilyVariable()", "returning false on exception: " + e.Message);
                return false;
            }

            return false;
        }
        #endregion MsLilyDoc_new

        #region Menu_Operations
        /// <summary>
        /// Hides a visible pane; otherwise shows it and opens the editor, but only when the add-in
        /// is enabled and the document is valid.
        /// </summary>
        public void OnRibbonButton_Editor()
        {
            if (pane.Visible)
            {
                pane.Visible = false;
                return;
            }

            if (!(MSL.msl_Disabled) && DocIsValid())
            {
                pane.Visible = true;
                panelControls.SelectEditor();
            }
        }

        public void OnContextMenuSend()
        {
            string activationbuf = app.Selection.Text;

            // An empty selection or a lone paragraph mark counts as nothing selected.
            if (string.IsNullOrEmpty(activationbuf) || String.Equals("\r", activationbuf))
            {
                // Nothing selected - take the paragraph before the cursor
                Microsoft.Office.Interop.Word.Range r = app.Selection.Previous(Microsoft.Office.Interop.Word.WdUnits.wdWord, 1);

                // The word before the cursor grows to its whole paragraph, which is selected so
                // the user sees what was sent.
                r.Expand(Microsoft.Office.Interop.Word.WdUnits.wdParagraph);

                activationbuf = r.Text;
                r.Select();
            }

            // Word 2016 hands over bare \r line ends, which break the compile - upgrade them to \r\n
            string officeversion = app.Version.Substring(0, app.Version.LastIndexOf('.'));
            // The text before the last dot of the version string is the major version: "16.0"
            // gives "16". A version without a dot would make Substring throw.
            int officeint = Convert.ToInt16(officeversion);
            if (officeint == 16)      // Microsoft's internal major.minor versioning scheme, 2016 has 16.0, 2013 = 15.0
            {
                // Each bare "\r" becomes "\r\n" before the text goes to the panel.
                activationbuf = activationbuf.Replace("\r", "\r\n");
            }

            panelControls.OnContextMenuSend(activationbuf);
        }

        private void ReplaceArgs(string[] args)
        {
        }

        /// <summary>
        /// Loads a template into the editors, keeps the current staff size and inserts the result
        /// as one undo step. Screen updating is switched off for the whole operation.
        /// </summary>
        public void PushTemplate(MsLilyTemplate t, string[] args = null)
        {
            bool bufferscreenupdating = app.ScreenUpdating;
            app.ScreenUpdating = false;

            // The staff size is saved now and put back after the editors change, so
            // SetStaffSizeFromWidget writes the user's size into the template code.
            string staffsizebuf = comboboxStaffSize.Text;

            textboxCode.Text = t.simplecode;

            if (t.advcode.Length > 0)
            {
                textboxAdvCode.Text = t.advcode;
            }
            else
            {
                // A template with no advanced code gets the snippet wrapper, whose placeholder
                // pulls the simple code in when compiling.
                textboxAdvCode.Text = MSL.msl_LyTemplate_SimpleSnippetWrapper;
            }

            if (args != null && args.Count() > 1)
            {
                ReplaceArgs(args);
            }

            // Reset staff size in comboboxStaffSize ...
            comboboxStaffSize.Text = staffsizebuf;

            // Then, flick combobox-derived code onto advanced editor one more time
            SetStaffSizeFromWidget();

            // Finally, insert like the panel button does.
            Microsoft.Office.Interop.Word.UndoRecord undoRecord = doc.Application.UndoRecord;
            // Start and end bracket the insert so Word's Undo removes the variable and the picture
            // together.
            undoRecord.StartCustomRecord();
            OnPanelButtonInsert();
            undoRecord.EndCustomRecord();

            app.ScreenUpdating = bufferscreenupdating;
        }

        public void OnUndoButton(Object sender, EventArgs e)
        {
            object optional = Missing.Value;
            // Missing.Value leaves the undo count at its default of one step; false from Word
            // shows a message.
            if (!doc.Undo(ref optional))
            {
                MessageBox.Show("Unknown error executing Undo", "MsLily");
            }
        }

        /// <summary>
        /// Deletes every variable with the alt-text head and clears the tag from each image
        /// IsMsLilyImage matches, Name or alt text by mode, then warns the user.
        /// </summary>
        public void OnButtonRemoveMsLilyCode()
        {
            foreach(Microsoft.Office.Interop.Word.Variable v in doc.Variables)
            {
                if (v.Name.StartsWith(MSL.msl_VarAltTextHead))
                {
                    v.Delete();
                }
            }

            foreach(Shape sh in doc.Shapes)
            {
                if (IsMsLilyImage(sh))
                {
                    if (!AltTextNaming)
                    {
                        sh.Name = "";
                    }
                    else
                    {
                        sh.AlternativeText = "";
                    }
                }
            }
            foreach (InlineShape ish in doc.InlineShapes)
            {
                if (IsMsLilyImage(ish))
                {
                    if (!AltTextNaming)
                    {
                        // Inline pictures need the shape round trip to clear Name.
                        Shape temp = ish.ConvertToShape();
                        temp.Name = "";
                        temp.ConvertToInlineShape();
                    }
                    else
                    {
                        ish.AlternativeText = "";
                    }
                }
            }

            MessageBox.Show("WARNING: All MsLily code has been removed." + NL + "Be careful - change filename before saving!", "MsLily");
        }

        /// <summary>
        /// Logs the names and count of variables with the alt-text head; the image count is worked
        /// out but not logged.
        /// </summary>
        public void OnWinSettings_AnalyzeDoc()
        {
            MSL.Log(LogLevels.Testing, "On_WinSettings_AnalyzeDoc() begins");

            int msl_varcount = 0;
            string varbuf = "";
            foreach (Variable v in doc.Variables)
            {
                if (v.Name.StartsWith(MSL.msl_VarAltTextHead))
                {
                    varbuf += v.Name + "\r\n";
                    msl_varcount += 1;
                }
            }
            MSL.Log(LogLevels.Testing, "MsLily Variables: " + "\r\n" + varbuf + "\r\n" + "  Total MsLily variables: " + msl_varcount + "\r\n" + "  Use Show Vars to display their values." );

            CountImagesInDoc();

            MSL.Log(LogLevels.Testing, "===" + "\r\n" + "=== Analysis ends" + "\r\n");
        }

        // Logs the MsLily image tags and variables in the doc
        public void OnWinSettings_ShowTags()
        {
            // An exception in any section logs it and returns before the totals are written.
            MSL.Log(LogLevels.MsLilyDoc, "On_WinSettings_ShowTags() [" + doc.Name + "]");

            int varcount = 0;
            int imgcount = 0;

            if (doc.InlineShapes.Count > 0)
            {
                MSL.Log(LogLevels.MsLilyDoc, "On_WinSettings_ShowTags(): doc.InlineShapes.Count = " + doc.InlineShapes.Count);

                try
                {
                    foreach (InlineShape ish in doc.InlineShapes)
                    {
                        if (IsMsLilyImage(ish))
                        {
                            imgcount++;
                            MSL.Log(LogLevels.MsLilyDoc, "  InlineShape: [" + ish.AlternativeText + "]");
                        }
                    }
                }
                catch (Exception e)
                {
                    MSL.Log(LogLevels.MsLilyDoc, "On_WinSettings_ShowTags(): caught exception searching InlineShapes: " + e.Message);
                    return;
                }
            }

            if (doc.Shapes.Count > 0)
            {
                MSL.Log(LogLevels.MsLilyDoc, "On_WinSettings_ShowTags(): doc.Shapes.Count = " + doc.Shapes.Count);

                try
                {
                    foreach (Shape sh in doc.Shapes)
                    {
                        if (IsMsLilyImage(sh))
                        {
                            imgcount++;
                            MSL.Log(LogLevels.MsLilyDoc, "  Shape: [" + sh.AlternativeText + "]");
                        }
                    }
                }
                catch (Exception e)
                {
                    MSL.Log(LogLevels.MsLilyDoc, "On_WinSettings_ShowTags(): caught exception searching Shapes: " + e.Message);
                    return;
                }
            }

            if (doc.Variables.Count > 0)
            {
                try
                {
                    foreach (Variable v in doc.Variables)
                    {
                        // Variables with either head count toward the total, but every variable
                        // name is logged.
                        if (v.Name.StartsWith(MSL.msl_VarNameHead) ||
                            v.Name.StartsWith(MSL.msl_VarAltTextHead))
                        {
                            varcount++;
                        }
                        MSL.Log(LogLevels.MsLilyDoc, "  Variable: [" + v.Name + "]");
                    }
                }
                catch (Exception e)
                {
                    MSL.Log(LogLevels.MsLilyDoc, "On_WinSettings_ShowTags(): caught exception: " + e.Message);
                    return;
                }
            }

            int totalimgs = doc.InlineShapes.Count + doc.Shapes.Count;
            MSL.Log(LogLevels.MsLilyDoc, "MsLily/total images: " + imgcount + "/" + totalimgs);
            MSL.Log(LogLevels.MsLilyDoc, "MsLily/total variables: " + varcount + "/" + doc.Variables.Count);

            MSL.Log(LogLevels.MsLilyDoc, "On_WinSettings_ShowTags() ends");
        }

        /// <summary>
        /// Logs every variable, MsLily or not, between BEGIN and END lines carrying its name.
        /// </summary>
        public void OnWinSettings_ShowVars()
        {
            MSL.Log(LogLevels.MsLilyDoc, "On_WinSettings_ShowVars() begins for " + doc.Name + "\r\n");

            string s = " ";
            if (doc.Variables.Count > 0)
            {
                foreach (Variable v in doc.Variables)
                {
                    s += "===BEGIN " + v.Name + "\r\n" + v.Value + "\r\n" + "===END " + v.Name + "\r\n\r\n";
                }
            }
            else
            {
                s = "No variables found in doc.Variables.";
            }
            MSL.Log(LogLevels.MsLilyDoc, s);

            MSL.Log(LogLevels.MsLilyDoc, "On_WinSettings_ShowVars() ends for " + doc.Name);
        }

        public void OnWinSettings_ClearErrorFlag()
        {
            // Undoes what OnError set.
            buttonSettings.Text = "Settings";
            buttonSettings.BackColor = System.Drawing.SystemColors.ButtonFace;
        }

        #endregion Menu_Operations

        #region Button_Events

        /// <summary>
        /// Compiles the editors and inserts the picture after the current selection. Returns false
        /// only when the add-in is disabled; every later failure is reported and still returns
        /// true.
        /// </summary>
        public bool OnPanelButtonInsert()
        {
            MSL.Log(LogLevels.MsLilyDoc, "OnPanelButtonInsert() begins.");

            // Collapse the selection to its end and use that as the insertion point
            Microsoft.Office.Interop.Word.Selection s = app.Selection;
            // Collapsing to the end puts the picture after selected text instead of replacing it.
            object direction = Microsoft.Office.Interop.Word.WdCollapseDirection.wdCollapseEnd;
                s.Collapse(ref direction);
            // A duplicate range stays put when the selection moves during compiling and inserting.
            Microsoft.Office.Interop.Word.Range insertionpoint = app.Selection.Range.Duplicate;

            // Used when the staff size follows the font size
            selectionfontsize = (int)insertionpoint.Font.Size;

            // Disabled state triggers an immediate, early return.
            if (MSL.msl_Disabled)
            {
                // The font size is read before this check, so it is set even when nothing is
                // inserted.
                System.Windows.Forms.MessageBox.Show("MsLily isn't working, probably because she can't find LilyPond." + NL + NL +
                    "Update the LilyPond Executable path in MsLily Settings, then try again.", "MsLily", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                MSL.Log(LogLevels.CompileLyCode, "OnPanelButtonInsert() failed - msl_Disabled is true. Probably lilypond.exe is not where it was expected.");
                return false;
            }

            // Warn when the advanced editor expects simple editor code but the simple editor is empty
            if (textboxAdvCode.Text.Contains(MSL.msl_LyTag_SimpleCodePlaceholder) && string.IsNullOrEmpty(textboxCode.Text))
            {
                // Only a warning; compiling goes ahead.
                MessageBox.Show("Since the Simple Editor is empty, this may not work ...", "MsLily");
            }

            MSL.Log(LogLevels.MsLilyDoc, "OnPanelButtonInsert() calling CompileLyCode()");
            // Returns the output path without extension, or an empty string on failure.
            string newfilenamebase = MSL.CompileLyCode(this);

            if (newfilenamebase.Length < 1)
            {
                MSL.LogError("MsLilyDoc::OnPanelButtonInsert()", "OnPanelButtonInsert() halts due to CompileLyCode() error.");
                MessageBox.Show("There was an error understanding your lilypond text. See the Log. You may have a typo.", "MsLily");
                return true;
            }

            string newimagepath;
            try
            {
                MSL.Log(LogLevels.MsLilyDoc, "OnPanelButtonInsert() fetching lilypond image output file ... ");
                newimagepath = newfilenamebase + ".png";

                // The picture is expected at the returned base path plus ".png".
                FileInfo newfileinfo = new FileInfo(newimagepath);
                if (!newfileinfo.Exists)
                {
                    MSL.LogError("MsLilyDoc::OnPanelButtonInsert()", "OnPanelButtonInsert() halts - image file not found!");
                    return true;
                }
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show("Error reading the lilypond image output from disk! Your image will not be inserted. " + NL + MSL.msl_Exc.Source, "MsLily");
                MSL.LogError("MsLilyDoc::OnPanelButtonInsert()", "OnPanelButtonInsert() halts on exception: " + e.Message);
                return true;
            }

            MSL.Log(LogLevels.MsLilyDoc, "OnPanelButtonInsert() calls MsLilyDoc::InsertImage() ");
            int insertresult = InsertImage(newfilenamebase, insertionpoint);

            if (insertresult > 0)
            {
                MSL.LogError("MsLilyDoc::OnPanelButtonInsert()", "OnPanelButtonInsert() halts because InsertImage() failed. ");
                System.Windows.Forms.MessageBox.Show("OnPanelButtonInsert() failed - your image will not be inserted. See log.", "MsLily");
                // Temporary files are removed on failure as well as on success.
                MSL.CleanUpLyTempFiles(newfilenamebase);

                return true;
            }

            // Cleanup tempfiles produced by LilyPond.
            MSL.Log(LogLevels.MsLilyDoc, "OnPanelButtonInsert() calls CleanUpLyTempFiles() ");
            MSL.CleanUpLyTempFiles(newfilenamebase);

            // Success! Enable the Replace buttons on the panel.
            buttonReplace.Enabled = true;
            buttonAdvReplace.Enabled = true;

            // After the first insert the document gets its GUID and storage version variables.
            InitDocVars();

            MSL.Log(LogLevels.MsLilyDoc, "OnPanelButtonInsert() ends ok! (true)");

            return true;
        }

        // Compiles the editors and puts the new image in place of the selected MsLily image, under the same tag
        public bool OnPanelButtonReplace()
        {
            MSL.Log(LogLevels.MsLilyDoc, "OnPanelButtonReplace() begins.");

            if (MSL.msl_Disabled)
            {
                System.Windows.Forms.MessageBox.Show("MsLily isn't working, probably because she can't find LilyPond." + NL + NL +
                    "Update the LilyPond Executable path in MsLily Settings, then try again.", "MsLily", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }

            Microsoft.Office.Interop.Word.Range target = app.Selection.Range.Duplicate;
            List<string> tags = new List<string>();
            // Tags come from the alt text of shapes in the selection; with none the replace does
            // nothing and returns false.
            if (GetImgTags_NotXML(target, ref tags) < 1)
            {
                MSL.LogError("MsLilyDoc::OnPanelButtonReplace()", "No MsLily image is selected - nothing to replace.");
                return false;
            }
            // Only the first tag is replaced; floating shapes come first in the list.
            string tag = tags[0];
            // Kept so a staff size that follows the font size uses the size at the old image.
            selectionfontsize = (int)target.Font.Size;

            string newfilenamebase = MSL.CompileLyCode(this);
            // Unlike the insert path, the rendered file is checked in the same test as the compile
            // result.
            if (newfilenamebase.Length < 1 || !File.Exists(newfilenamebase + ".png"))
            {
                MSL.LogError("MsLilyDoc::OnPanelButtonReplace()", "OnPanelButtonReplace() halts due to CompileLyCode() error.");
                MessageBox.Show("There was an error understanding your lilypond text. See the Log. You may have a typo.", "MsLily");
                return true;
            }

            // The old image goes, and the new one takes its place under the same tag
            int position = target.Start;
            // Position defaults to the selection start; an old image found with the tag gives its
            // own start or anchor instead. Example: an inline image at character 120 is deleted
            // and the new one goes to 120.
            foreach (InlineShape ish in target.InlineShapes)
            {
                if (ish.AlternativeText == tag) { position = ish.Range.Start; ish.Delete(); }
            }
            foreach (Shape sh in target.ShapeRange)
            {
                if (sh.AlternativeText == tag) { position = sh.Anchor.Start; sh.Delete(); }
            }

            // The code is swapped under the same tag, so the new picture keeps the old tag.
            ReplaceVar(tag, LastCodeCompiled);
            // Floating or inline follows the current page-attach checkbox, not the deleted image's
            // kind.
            PushImg(newfilenamebase + ".png", tag, doc.Range(position, position));
            MSL.CleanUpLyTempFiles(newfilenamebase);

            MSL.Log(LogLevels.MsLilyDoc, "OnPanelButtonReplace() ends ok! (true)");
            return true;
        }

        // Only looks for the first variable of that name
        public string GetVarValue(string tag)
        {
            // Missing and empty values both give an empty string.
            if(!VarExists(tag))
            {
                return "";
            }

            IEnumerable<Variable> vars = doc.Variables.Cast<Variable>().Where(variable => variable.Name == tag).Take(1);
            foreach (Variable var in vars)
            {
                return var.Value;
            }

            return "";
        }

        /// <summary>
        /// Stores the placeholder code under varname and returns it, even if storing failed.
        /// </summary>
        private string ReplaceMissingVariable(string varname)
        {
            // Generate placeholder value
            string placeholdercode = MSL.msl_LyTemplate_SimpleSnippetWrapper;
            placeholdercode = placeholdercode.Replace(MSL.msl_LyTag_SimpleCodePlaceholder, MSL.msl_LyTag_SimpleCodeWrapper + NL + "% The code for this image is gone!" + NL + "% This is a major error - MsLily is very sorry =(" + NL + "% This code has been left as a placeholder." + NL + MSL.msl_LyTag_SimpleCodeWrapper);

            if (!PushVar(varname, placeholdercode))
            {
                MSL.LogError("MsLilyDoc::Read_CodeFromDocVar()", "Ok, even worse - Is couldn't attach the default Ly code! Sorry about this, too.");
            }
            return placeholdercode;
         }

        // Reads the code behind an image, optionally attaching placeholder code when the variable is missing
        public bool GetVarValue(string varname, ref string dest, bool replacemissing = false)
        {
            foreach (Variable v in doc.Variables)
            {
                // Exact, case-sensitive match on the first variable with that name.
                if (String.Equals(v.Name, varname))
                {
                    dest = v.Value;
                    return true;
                }
            }
            // With replacemissing set this always returns true, after a message box and with
            // placeholder code attached.
            if (replacemissing)
            {
                System.Windows.Forms.MessageBox.Show("GetVarValue(): attaching stock code");
                dest = ReplaceMissingVariable(varname);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same lookup as GetVarValue(string): empty string when the tag is not a variable.
        /// </summary>
        public string GetVarValueForClipboard(string tag)
        {
            if (!VarExists(tag)) { return ""; }

            IEnumerable<Variable> vars = doc.Variables.Cast<Variable>().Where(variable => variable.Name == tag).Take(1);

            foreach (Variable var in vars)
            {
                return var.Value;
            }

            return "";
        }

        /// <summary>
        /// Stores each clipbuf entry whose key contains the name head as a variable; the
        /// bookkeeping keys do not match and are skipped. Existing variables keep their values, as
        /// PushVar does not overwrite.
        /// </summary>
        public void CopyClipbufToVariables()
        {
            foreach (String key in MSL.clipbuf.Keys)
            {
                if (key.Contains(MSL.msl_VarNameHead))
                {
                    string buf = "";

                    if (MSL.clipbuf.TryGetValue(key, out buf))
                    {
                        PushVar(key, buf);
                    }
                }
            }
        }

        // Stores the code of every image tag in xmlstring in the clipbuf, along with selection length, image count and source doc GUID
        private bool CopyVariablesToClipbuf(string xmlstring, int sellen)
        {
            MSL.Log(LogLevels.SelectionChange, "CopyVariablesToClipbuf() runs.");

            // Cleared first, so entries from an earlier copy never mix with this one.
            MSL.clipbuf.Clear();

            List<string> tagsfound = new List<string>();
            int found;
            try
            {
                found = GetImgTags(xmlstring, ref tagsfound);
                if (found > 0)
                {
                    MSL.Log(LogLevels.SelectionChange, "CopyVariablesToClipbuf() storing code for " + found + " images.");
                    // TryAdd ignores repeats, so a tag found twice in the XML is stored once.
                    MSL.clipbuf.TryAdd("SelectionLength", "" + sellen);
                    MSL.clipbuf.TryAdd("ImgCount", "" + found);

                    // Paste handlers compare this with their own DocGUID to tell a same-document
                    // paste.
                    MSL.clipbuf.TryAdd("Source_DocGUID", DocGUID);

                    foreach (string tag in tagsfound)
                    {
                        MSL.clipbuf.TryAdd(tag, GetVarValueForClipboard(tag));
                    }
                }
                else
                {
                    MSL.LogError("CopyVariablesToClipbuf()", "GetImgTags(Word.Range, List<string>) didn't find any images - can't store code!");
                }
            }
            catch (Exception e)
            {
                MSL.LogError("MsLilyDoc::CopyVariablesToClipbuf()", "Exception caught: " + e.Message);
                MSL.Log(LogLevels.SelectionChange, "CopyVariablesToClipbuf() ends.");
                return false;
            }

            MSL.Log(LogLevels.SelectionChange, "CopyVariablesToClipbuf() ends.");
            return true;
        }

        /// <summary>
        /// Alt-text-mode copy or cut that reads tags from the selection's XML and stores their code
        /// in the clipbuf before Word copies.
        /// </summary>
        public void CopyCutSelected_EXPERIMENTAL(bool cut)
        {
            MSL.Log(LogLevels.CopyCutPaste, "MsLilyDoc::CopyCutSelected() runs.");

            // Counts pictures, not characters; it only decides whether the clipbuf is filled. The
            // character length is taken separately below.
            int sellen = app.Selection.Range.ShapeRange.Count + app.Selection.Range.InlineShapes.Count;
            MSL.Log(LogLevels.CopyCutPaste, "Found " + sellen + " images in copy/cut range.");

            // May run long, so hit wait mode, and clean up first
            app.System.Cursor = WdCursorType.wdCursorWait;
            // Runs the cleanup once per document in alt-text mode; DocIsClean is cleared first,
            // and InitDocVars(false) loads or makes the GUID without writing.
            if (AltTextNaming && DocIsClean)
            {
                DocIsClean = false;
                CleanUpDoc();
                InitDocVars(false);
            }

            int bufselectlength = app.Selection.End - app.Selection.Start;
            // Read while the selection is unchanged; GetRangeXML then re-selects the same range.
            string bufXMLString = GetRangeXML(doc.Application.Selection.Range);

            if (sellen > 0)
            {
                CopyVariablesToClipbuf(bufXMLString, bufselectlength);
            }

            if (!cut)
            {
                app.Selection.Copy();
            }
            else
            {
                app.Selection.Cut();
            }

            app.System.Cursor = WdCursorType.wdCursorNormal;
            MSL.Log(LogLevels.CopyCutPaste, "MsLilyDoc::CopyCutSelected() ends.");
        }

        /// <summary>
        /// Copies or cuts with a copy mark added to each selected MsLily image's alt text, so the
        /// clipboard content carries marked tags, and hands the images' code to the add-in's local
        /// clipboard.
        /// </summary>
        public void CopyCutSelected(bool cut)
        {
            // May run long, so hit wait mode, and clean up before copying
            Globals.MsLilyAddIn.Application.System.Cursor = WdCursorType.wdCursorWait;

            // The one-time cleanup runs before the first copy or cut in this document.
            if (DocIsClean)
            {
                DocIsClean = false;
                CleanUpDoc();
                InitDocVars(false);
            }

            // Don't hit this logic if there aren't any shapes at all
            if (doc.Application.Selection.Range.ShapeRange.Count == 0 && doc.Application.Selection.Range.InlineShapes.Count == 0)
            {
                // With no pictures selected, only Word's own copy or cut runs.
                if (!cut)
                {
                    doc.Application.Selection.Copy();
                }
                else
                {
                    doc.Application.Selection.Cut();  
                }

                return;
            }

            StringCollection sc = new StringCollection();

            string tagbuf = "";

            foreach (Microsoft.Office.Interop.Word.Shape sh in doc.Application.Selection.Range.ShapeRange)
            {
                try
                {
                    tagbuf = sh.AlternativeText;
                    // The stored code is collected, not the tag; the mark goes on after the code
                    // is read.
                    if (IsMsLilyImage(tagbuf))
                    {
                        // Store actual values from variables in StringCollection
                        tagbuf = GetVarValueForClipboard(tagbuf);
                        sc.Add(tagbuf);

                        // Mark the copied image, for drag-and-drop protection
                        sh.AlternativeText += MSL.msl_CopyText;
                    }
                }
                catch (Exception e)
                {
                    MSL.Log(LogLevels.CopyCutPaste, "CopyCutSelected() caught exception: " + e.Message);
                }
            }

            foreach (Microsoft.Office.Interop.Word.InlineShape ish in doc.Application.Selection.Range.InlineShapes)
            {
                try
                {
                    tagbuf = ish.AlternativeText;
                    if (IsMsLilyImage(tagbuf))
                    {
                        // Store actual values from variables in StringCollection
                        tagbuf = GetVarValueForClipboard(tagbuf);
                        sc.Add(tagbuf);

                        ish.AlternativeText += MSL.msl_CopyText;
                    }
                }
                catch (Exception e)
                {
                    MSL.Log(LogLevels.CopyCutPaste, "CopyCutSelected() caught exception: " + e.Message);
                }
            }

            // Word copies while the marks are on, so the copied pictures carry them.
            if (!cut)
            {
                doc.Application.Selection.Copy();
            }
            else
            {
                doc.Application.Selection.Cut();
            }

            // Conditional, so it doesn't run on exception
            if (sc.Count > 0)
            {
                // The collected code goes to the add-in's local clipboard only when at least one
                // image matched.
                MSL.CopyToLocalClipboard(sc);

                int txtlen = MSL.msl_CopyText.Length;

                foreach (Microsoft.Office.Interop.Word.Shape sh in doc.Application.Selection.Range.ShapeRange)
                {
                    try
                    {
                        tagbuf = sh.AlternativeText;
                        // The marked tag still starts with the name head, so it matches; the last
                        // txtlen characters, the mark, are cut off. After a cut the pictures have
                        // left the document, so there is usually nothing here to strip.
                        if (IsMsLilyImage(tagbuf))
                        {
                            // Strip the copy mark again
                            sh.AlternativeText = sh.AlternativeText.Substring(0, sh.AlternativeText.Length - txtlen);
                        }
                    }
                    catch (Exception e)
                    {
                        MSL.Log(LogLevels.CopyCutPaste, "CopyCutSelected() caught exception: " + e.Message);
                    }
                }

                foreach (Microsoft.Office.Interop.Word.InlineShape ish in doc.Application.Selection.Range.InlineShapes)
                {
                    try
                    {
                        tagbuf = ish.AlternativeText;
                        // Same stripping for inline pictures.
                        if (IsMsLilyImage(tagbuf))
                        {
                            // Strip the copy mark again
                            ish.AlternativeText = tagbuf.Substring(0, tagbuf.Length - MSL.msl_CopyText.Length);
                        }
                    }
                    catch (Exception e)
                    {
                        MSL.Log(LogLevels.CopyCutPaste, "CopyCutSelected() caught exception: " + e.Message);
                    }
                }
            }

            Globals.MsLilyAddIn.Application.System.Cursor = WdCursorType.wdCursorNormal;
        }

        /// <summary>
        /// After a paste from another document in alt-text mode, copies the clipbuf's code into
        /// this document if the pasted tags have no variables here yet.
        /// </summary>
        public void Handler_PasteEvent_AltText(Microsoft.Office.Interop.Word.Selection sel, int sellen)
        {
            MSL.Log(LogLevels.CopyCutPaste, "Handler_PasteEvent_AltText() runs on " + doc.Name);
            Globals.MsLilyAddIn.Application.System.Cursor = WdCursorType.wdCursorWait;

            bool cleanupafter = false;
            // The first paste into a clean document sets up its GUID variables and schedules a
            // cleanup afterwards.
            if (DocIsClean)
            {
                DocIsClean = false;
                cleanupafter = true;
                InitDocVars();
            }

            if (MSL.clipbuf.Keys.Count < 1)
            {
                Globals.MsLilyAddIn.Application.System.Cursor = WdCursorType.wdCursorNormal;
                MSL.Log(LogLevels.CopyCutPaste, "Handler_PasteEvent_AltText(): clipbuf is empty - nothing to do.");
                return;
            }

            // Pasting within the same doc needs no code transfer
            string sourceguid = "";
            // Same GUID means the code is already in this document's variables.
            MSL.clipbuf.TryGetValue("Source_DocGUID", out sourceguid);
            if (sourceguid == DocGUID)
            {
                Globals.MsLilyAddIn.Application.System.Cursor = WdCursorType.wdCursorNormal;
                MSL.Log(LogLevels.CopyCutPaste, "Handler_PasteEvent_AltText(): SourceDocGUID is this doc. Done!");
                return;
            }

            MSL.Log(LogLevels.CopyCutPaste, "Handler_PasteEvent_AltText(): looking for DND/Paste images");

            // After a paste the selection ends just past the pasted content, so the sellen
            // characters before that end are the pasted range.
            Microsoft.Office.Interop.Word.Range pastedrange = doc.Range(sel.Range.End - sellen, sel.Range.End);
            GetRangeXML(pastedrange);

            string firsttag = "";
            foreach (string key in MSL.clipbuf.Keys)
            {
                // The first key with the alt-text head is the probe tag for the test below.
                if (key.Contains(MSL.msl_VarAltTextHead))
                {
                    firsttag = key;
                    break;
                }
            }

            string docxml = GetDocXML();
            // The probe tag in the document but with no variable means images arrived without
            // their code.
            if (docxml.Contains(firsttag) && !VarExists(firsttag))
            {
                MSL.Log(LogLevels.CopyCutPaste, "Handler_PasteEvent_AltText(): Found pasted/dropped images. Copying clipbuf content into this doc.");
                try
                {
                    // Every clipbuf entry is pushed, including the bookkeeping keys; existing
                    // names are left alone.
                    foreach (KeyValuePair<string, string> entry in MSL.clipbuf)
                    {
                        if (!PushVar(entry.Key, entry.Value))
                        {
                            MSL.Log(LogLevels.CopyCutPaste, "  PushVar(" + entry.Key + ", ...) failed. Continuing to try and handle remaining clipbuf entries.");
                        }
                        else
                        {
                            MSL.Log(LogLevels.CopyCutPaste, "  PushVar(" + entry.Key + ", ...) done.");
                        }
                    }

                    if (cleanupafter)
                    {
                        // Scheduled above when the document was clean before this paste.
                        CleanUpDoc();
                    }
                }
                catch (Exception e)
                {
                    MSL.Log(LogLevels.CopyCutPaste, "Handler_PasteEvent_AltText() caught exception while copying from clipbuf - halting. Message: " + e.Message);
                }
            }

            MSL.Log(LogLevels.CopyCutPaste, "Handler_PasteEvent_AltText() ends - done!");
            Globals.MsLilyAddIn.Application.System.Cursor = WdCursorType.wdCursorNormal;
        }

        /// <summary>
        /// Name-mode paste: copies the clipbuf's image entries if any of their tags appear in the
        /// pasted XML, otherwise logs the mismatch.
        /// </summary>
        public void Handler_PasteEvent_ShapeName(InsertDetails data)
        {
            MSL.Log(LogLevels.CopyCutPaste, "MsLilyDoc::Handler_PasteEvent_ShapeName() runs");
            Globals.MsLilyAddIn.Application.System.Cursor = WdCursorType.wdCursorWait;

            bool found = false;
            foreach (string key in MSL.clipbuf.Keys)
            {
                if (key.Contains(MSL.msl_VarNameHead) && data.XML.Contains(key))
                {
                    CopyClipbufToVariables();
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                MSL.LogError("MsLilyDoc::Handler_PasteEvent_ShapeName()", "The clipbuf didn't line up with the pasted data! Paste data: " + NL + data.XML);
            }

            Globals.MsLilyAddIn.Application.System.Cursor = WdCursorType.wdCursorNormal;
            MSL.Log(LogLevels.CopyCutPaste, "MsLilyDoc::Handler_PasteEvent_ShapeName() ends.");
        }

        public void Handler_PasteEvent(Microsoft.Office.Interop.Word.Selection sel, InsertDetails data)
        {
            // Every paste goes to the shape-name handler.
            Handler_PasteEvent_ShapeName(data);
        }

        /// <summary>
        /// On a drop, copies the clipbuf's image entries when the first tag found in the dropped
        /// XML is a clipbuf key.
        /// </summary>
        public void Handler_DNDEvent(InsertDetails data)
        {
            MSL.Log(LogLevels.MsLilyDoc, "Handler_DNDEvent runs.");

            try
            {
                string xml = data.XML;
                if (xml.Contains(MSL.msl_VarNameHead))
                {
                    // Only the first tag in the XML is tested; when it matches, every image entry
                    // in the clipbuf is copied.
                    string tag = GetImgTag(xml);
                    if (!string.IsNullOrEmpty(tag))
                    {
                        if (MSL.clipbuf.ContainsKey(tag))
                        {
                            CopyClipbufToVariables();
                        }
                        else
                        {
                            MSL.LogError("MsLilyDoc::Handler_DNDEvent()", "code for dropped image wasn't in MsLily clipbuf!");
                        }
                    }
                    else
                    {
                        MSL.LogError("MsLilyDoc::Handler_DNDEvent()", "Could not find any MsLily images in DND region - drop failed!");
                    }
                }
            }
            catch (Exception e)
            {
                MSL.LogError("MsLilyDoc::Handler_DNDEvent()", "Caught exception: " + e.Message);
            }
        }

        // A case in which the user double-clicks an image

        public bool OnWindowBeforeDoubleClick(Microsoft.Office.Interop.Word.Selection sel)
        {
            // Only handle selections in the doc this object wraps
            if (sel.Document != doc)
            {
                // Selections in other documents are left for their own wrapper.
                return false;
            }

            // Returns true when a MsLily image was double-clicked and the pane was toggled;
            // floating shapes are checked before inline ones.
            foreach (Microsoft.Office.Interop.Word.Shape sh in sel.ShapeRange)
            {
                if (IsMsLilyImage(sh))
                {
                    TogglePanelDisplay();
                    return true;
                }
            }
            foreach (Microsoft.Office.Interop.Word.InlineShape ish in sel.InlineShapes)
            {
                if (IsMsLilyImage(ish))
                {
                    TogglePanelDisplay();
                    return true;
                }
            }

            return false;
        }

        public void OnSelectionChange(Microsoft.Office.Interop.Word.Range currng, DocStateRecord rec)
        {
            // Disabled documents do not react to selection at all.
            if (disabled) { return; }

            OnSelectionChange_AltText(currng, rec);
        }

        // Loads the code of the MsLily image in the range into the editors. An image whose variable
        // is not in this doc takes its code from the clipbuf or from the open doc it came from.
        private void OnSelectionChange_AltText(Microsoft.Office.Interop.Word.Range currng, DocStateRecord rec)
        {
            List<string> tags = new List<string>();
            // No image under the selection switches the panel to new-image mode.
            if (GetImgTags_NotXML(currng, ref tags) < 1)
            {
                DisableReplaceButtons();
                return;
            }

            string tag = tags[0];
            if (!VarExists(tag))
            {
                // The clipbuf is tried first; only when it has no entry is the source document,
                // named by the GUID at the end of the tag, asked through the add-in.
                string code = FindCodeInClipboard(tag);
                if (code != null || MSL.Find_CodeForImage(tag, GetDocGUID(tag), ref code))
                {
                    PushVar(tag, code);
                }
            }

            // Runs even when no code was found; LoadImageIntoPanel then logs the missing variable.
            LoadImageIntoPanel(tag);
        }

        // Looks up the code for a pasted image's tag in the clipbuf
        private string FindCodeInClipboard(string tag)
        {
            // Returns the code, or null if the tag is empty, the clipbuf holds too few entries,
            // the tag is absent, or an exception occurs.
            string buf = null;

            try
            {
                if (String.IsNullOrEmpty(tag))
                {
                    MSL.Log(LogLevels.CopyCutPaste, "FindCodeInClipboard() failed the incoming search tag was null/empty.");
                }
                else if (MSL.clipbuf.Count() < 3)
                {
                    MSL.Log(LogLevels.CopyCutPaste, "FindCodeInClipboard() failed because clipbuf is empty.");
                }
                else if (!MSL.clipbuf.TryGetValue(tag, out buf))
                {
                    MSL.Log(LogLevels.CopyCutPaste, "FindCodeInClipboard() failed - matching tag not found in clipbuf.");
                }
            }
            catch (Exception e)
            {
                MSL.Log(LogLevels.CopyCutPaste, "FindCodeInClipboard() caught exception during processing: " + "\r\n" + e.Message);
                return null;
            }

            return buf;
        }

        #endregion Button_Events

        #region Code_editors

        // Merges the simple editor's code into the advanced editor's code, storing the result in LastCodeCompiled
        public int CombineCodeEditors()
        {
            // Cleared first, so a failure leaves empty or partial code rather than the last
            // compile's. Returns 0 on success and 2 on an exception.
            LastCodeCompiled = "";

            try
            {
                if (textboxAdvCode.Text.Contains(MSL.msl_LyTag_SimpleCodePlaceholder))
                {
                    // The wrappers around the simple code let LoadImageIntoPanel cut it back out
                    // when the image is reopened.
                    string simplecode = MSL.msl_LyTag_SimpleCodeWrapper + textboxCode.Text + MSL.msl_LyTag_SimpleCodeWrapper;
                    LastCodeCompiled = textboxAdvCode.Text.Replace(MSL.msl_LyTag_SimpleCodePlaceholder, simplecode) ?? "";
                }
                else
                {
                    LastCodeCompiled = textboxAdvCode.Text ?? "";
                }

                // Line width in mm is the page width less both margins
                if (LastCodeCompiled.Contains(MSL.msl_KeywordDynamicLineWidth))
                {
                    // Page width less both margins, in centimetres times ten: 21, 2.5 and 2.5 cm
                    // give 16 cm, so 160 mm. The page setup comes from the selection, so it is the
                    // section at the cursor.
                    float linewidth = (display.PointsToCm(app.Selection.PageSetup.PageWidth)
                        - display.PointsToCm(app.Selection.PageSetup.RightMargin)
                        - display.PointsToCm(app.Selection.PageSetup.LeftMargin)) * 10f;
                    // The cast truncates: 159.9 becomes 159.
                    int linewidthmm = (int)linewidth;
                    LastCodeCompiled = LastCodeCompiled.Replace(MSL.msl_KeywordDynamicLineWidth, "line-width = " + linewidthmm + "\\mm % MsLilyDynamicLineWidth");
                }

                if (followfontsize)
                {
                    // Uses the font size captured by the insert or replace that started this
                    // compile.
                    LastCodeCompiled = SetStaffSize(selectionfontsize, LastCodeCompiled);
                }
            }
            catch (Exception e)
            {
                MSL.msl_Exc = e;
                MSL.msl_Exc.Source = "CombineCodeEditors(): parse error. " + e.Message + NL;
                MSL.Log(LogLevels.MsLilyDoc, MSL.msl_Exc.Source);
                return 2;
            }

            return 0;
        }

        public bool RevertCode()
        {
            textboxCode.Text = SimpleEditorPrevCode;
            textboxAdvCode.Text = AdvEditorPrevCode;
            return true;
        }

        // Reads the staff size from the advanced editor's code into the staff size widget
        public bool GetStaffSizeFromCode()
        {
            // updating is raised for the duration of the widget changes and lowered at the end,
            // even after an exception.
            panelControls.updating = true;

            try
            {
                // For "#(set-global-staff-size 20)" the match is "set-global-staff-size 20", and
                // the text after its last space, "20", goes into the combobox.
                Regex r = new Regex("set-global-staff-size\\s*\\d*");
                Match m = r.Match(textboxAdvCode.Text);
                comboboxStaffSize.SelectedItem = "";

                if (m.Success && m.Value.Contains(' '))
                {
                    string size = m.Value.Substring(m.Value.LastIndexOf(' ') + 1);
                    size = size.Trim();
                    if (size.Length > 0)
                    {
                        comboboxStaffSize.Text = size;
                    }
                }
                else if (string.IsNullOrEmpty(comboboxStaffSize.Text))
                {
                    comboboxStaffSize.Text = "" + MSL.msl_LyDefaultStaffSize;
                }
            }
            catch
            {
                MSL.LogError("MsLilyDoc::GetStaffSizeFromCode()", "Exception during Match() in GetStaffSizeFromCode(). Staff size adjust probably failed.");
            }

            panelControls.updating = false;
            return true;
        }

        // Sets the ragged-right checkbox from the advanced editor's code
        public void GetRaggedRightFromCode()
        {
            try
            {
                // ## followed by one character; "ragged-right = ##t" checks the box, while any
                // other character, or no match, unchecks it.
                Regex r = new Regex("ragged-right\\s*=\\s*##.");
                Match m = r.Match(textboxAdvCode.Text);
                if (m.Success)
                {
                    string tval = m.Value.Substring(m.Value.Length - 1, 1);
                    if (tval.Contains("t"))
                    {
                        panelControls.SetControlRaggedRight(true);
                    }
                    else
                    {
                        panelControls.SetControlRaggedRight(false);
                    }
                }
                else
                {
                    panelControls.SetControlRaggedRight(false);
                }
            }
            catch
            {
                MSL.LogError("MsLilyDoc::GetRaggedRightFromCode()", "Exception during Match() in GetRaggedRightFromCode(). Checkbox adjustment probably failed.");
            }
        }

        // Writes the staff size widget's value into the advanced editor's code
        public bool SetStaffSizeFromWidget()
        {
            // The match takes surrounding whitespace too, and Replace swaps every occurrence of
            // the matched text, so "#(set-global-staff-size 20)" becomes "#(set-global-staff-size
            // 18)" when the combobox holds 18. Always returns true.
            Regex r = new Regex("\\s*set-global-staff-size\\s*\\d*\\s*");

            try
            {
                Match m = r.Match(textboxAdvCode.Text);
                if (m.Success)
                {
                    textboxAdvCode.Text = textboxAdvCode.Text.Replace(m.Value, "set-global-staff-size " + comboboxStaffSize.Text);
                }
                else
                {
                    // No staff size yet - insert the default one before the first \score
                    string staffsizeline = NL + "#(set-global-staff-size " + MSL.msl_LyDefaultStaffSize + ")" + NL + NL + "\\score";
                    // With no staff size in the code, the default size line goes in before the
                    // first \score, replacing the whitespace before it; the combobox value is not
                    // used in this case. Code without \score is unchanged.
                    Regex score = new Regex("\\s*\\\\score");
                    textboxAdvCode.Text = score.Replace(textboxAdvCode.Text, staffsizeline, 1);
                }
            }
            catch
            {
                MSL.LogError("MsLilyDoc::SetStaffSizeFromWidget()", "Exception during Match in SetStaffSizeFromWidget(). Setting staff size probably failed.");
            }

            return true;
        }

        /// <summary>
        /// Same rewrite as SetStaffSizeFromWidget but on a string, with fontsize as the value; when
        /// absent, the inserted line carries the default size, not fontsize. On an exception the
        /// code comes back unchanged.
        /// </summary>
        public string SetStaffSize(int fontsize, string code)
        {
            Regex r = new Regex("\\s*set-global-staff-size\\s*\\d*\\s*");

            try
            {
                Match m = r.Match(code);
                if (m.Success)
                {
                    return code.Replace(m.Value, "set-global-staff-size " + fontsize);
                }

                string staffsizeline = NL + "#(set-global-staff-size " + MSL.msl_LyDefaultStaffSize + ")" + NL + NL + "\\score";
                Regex score = new Regex("\\s*\\\\score");
                return score.Replace(code, staffsizeline, 1);
            }
            catch
            {
                MSL.LogError("MsLilyDoc::SetStaffSize()", "Exception during Match in SetStaffSize(). Setting staff size probably failed.");
            }

            return code;
        }
        #endregion Code_editors

        #region OnPanelSizeChange()
        private float spacingUnit = .1f;

        /// <summary>
        /// Layout runs only when the pane height changes; width changes alone do nothing. DPI is
        /// refreshed before the layout uses it.
        /// </summary>
        public void OnPanelSizeChange(object sender, EventArgs e)
        {
            if (pane.Height != panelHeightPrevious)
            {
                panelHeightPrevious = pane.Height;
                display.GetDPI();

                panelControls.DoDynamicLayout();
            }
        }

        /// <summary>
        /// Rewrites an existing ragged-right value to ##t or ##f, replacing its leading whitespace
        /// with one newline; code without the setting is left as it is.
        /// </summary>
        public void OnPanelRaggedChange(bool val)
        {
            MSL.Log(LogLevels.PanelButtons, "MsLilyDoc::OnPanelRaggedChange() checked = " + val);

            Regex r = new Regex("\\s*ragged-right\\s*=\\s*##.");
            try
            {
                Match m = r.Match(textboxAdvCode.Text);
                if (m.Success)
                {
                    string tval = "f";
                    if (val) { tval = "t"; }

                    textboxAdvCode.Text = textboxAdvCode.Text.Replace(m.Value, NL + "ragged-right = ##" + tval);
                }
            }
            catch
            {
                MSL.LogError("MsLilyDoc::OnPanelRaggedChange()", "Exception during Match in OnPanelRaggedChange(). Setting boolean probably failed.");
            }
        }
        #endregion OnPanelSizeChange()

        #region ErrorFlagging
        /// <summary>
        /// Reverted by OnWinSettings_ClearErrorFlag.
        /// </summary>
        public void OnError()
        {
            buttonSettings.Text = "Settings*";
            buttonSettings.BackColor = System.Drawing.Color.Goldenrod;
        }

        #endregion ErrorFlagging

        /// <summary>
        /// The constructor calls this only on first run.
        /// </summary>
        public void ShowWelcomeMessage()
        {
            string message = "Thanks for trying MsLily Free!" + NL + NL +
                "MsLily Free cannot save custom settings," + NL +
                "and the Snippets tab is disabled." + NL + NL +
                "For help, press the '?' button at the top right" + NL +
                "of the panel. Also, check out the links at the" + NL +
                "top of the MsLily panel." + NL + NL +
                "If you find MsLily useful, get the Standard Edition (SE)!" + NL + NL +
                "Happy music making!";
            MessageBox.Show(message, "Hello from MsLily", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        /// <summary>
        /// Hides a visible pane; otherwise lays out the panel and shows it, unless the add-in is
        /// disabled.
        /// </summary>
        public void TogglePanelDisplay()
        {
            if (pane.Visible)
            {
                pane.Visible = false;
                return;
            }

            if (!MSL.msl_Disabled)
            {
                panelControls.DoDynamicLayout();
                pane.Visible = true;
            }
        }

        // Applies the editor colors, font and link visibility from the settings
        public void RefreshStyle()
        {
            // The same colors and font go to all three editors; the upgrade link's visibility is
            // not touched here.
            textboxCode.ForeColor = MSL.msl_EditorForeColor;
            textboxCode.BackColor = MSL.msl_EditorBackColor;
            textboxCode.Font = MSL.msl_EditorFont;

            textboxAdvCode.ForeColor = MSL.msl_EditorForeColor;
            textboxAdvCode.BackColor = MSL.msl_EditorBackColor;
            textboxAdvCode.Font = MSL.msl_EditorFont;

            textboxSnippetEditor.ForeColor = MSL.msl_EditorForeColor;
            textboxSnippetEditor.BackColor = MSL.msl_EditorBackColor;
            textboxSnippetEditor.Font = MSL.msl_EditorFont;

            linkLyLearning.Visible = linkLyReference.Visible = linkTutorials.Visible = MSL.msl_VisibleDocLinks;

            UpdateEditorTabSize();
        }

        /// <summary>
        /// Re-runs the panel's list-selection handler to reload the snippet, then gives focus back
        /// to the snippet editor if it had it.
        /// </summary>
        public void ReloadCurrentSnippet()
        {
            bool restorefocus = textboxSnippetEditor.Focused;
            panelControls.listboxSnippets_SelectedIndexChanged(null, null);
            if (restorefocus)
            {
                textboxSnippetEditor.Focus();
            }
        }

        /// <summary>
        /// Keeps or restores the snippet list's selection and reloads the selected snippet; with
        /// nothing selected, the first item is picked. The wrapperNames argument is not read.
        /// </summary>
        public void RefreshSnippetTab(List<string> wrapperNames = null)
        {
            MSL.Log(LogLevels.SnippetManager, "MsLilyDoc::RefreshSnippetTab() begins");

            // Remember the current selection so it can be restored
            int cursel = listboxSnippets.SelectedIndex;
            // The name lets the selection be found again by text if the item count changed.
            string selectedname = "";
            if (cursel >= 0 && listboxSnippets.Items.Count > cursel)
            {
                selectedname = listboxSnippets.Items[cursel].ToString();
            }

            int prevcount = listboxSnippets.Items.Count;

            if (cursel >= 0)
            {
                if (prevcount == listboxSnippets.Items.Count)
                {
                    listboxSnippets.SelectedIndex = cursel;
                }
                else
                {
                    for (int i = 0; i < listboxSnippets.Items.Count; i++)
                    {
                        if (string.Equals(selectedname, listboxSnippets.Items[i].ToString()))
                        {
                            listboxSnippets.SelectedIndex = i;
                            break;
                        }
                    }
                }

                panelControls.listboxSnippets_SelectedIndexChanged(null, null);
            }
            else if (listboxSnippets.Items.Count > 0)
            {
                listboxSnippets.SelectedIndex = 0;
            }

            MSL.Log(LogLevels.SnippetManager, "MsLilyDoc::RefreshSnippetTab() ends");
        }

        public void HidePanel()
        {
            if (pane.Visible)
            {
                // Goes through the ribbon toggle, which hides a visible pane.
                OnRibbonButton_Editor();
            }
        }
        /// <summary>
        /// Environment.NewLine, which is "\r\n" on Windows; used in code templates and log messages
        /// alike.
        /// </summary>
        private string NL = Environment.NewLine;

        public string GUID_regex = "";

        // Tracking doc guid for cross-file-restore operations
        public String DocGUID = "";

        /// <summary>
        /// -1 means not yet known; a positive value is a cached result that GetDocStorageVersion
        /// and IsMsLilyDoc return early.
        /// </summary>
        public Int32 DocDataStorageVersion = -1;

        public Boolean UpgradePreference = true;

        /// <summary>
        /// Written to the document by Update_ImgVarIndexMax and Write_ImgVarIndexMax.
        /// </summary>
        public Int32 ImgVarIndexMax = -1;

        /// <summary>
        /// True until CleanUpDoc, a copy, a cut or an alt-text paste first touches this document;
        /// those paths check it to run their one-time setup once.
        /// </summary>
        public Boolean DocIsClean = true;

        // Code of the last compile, set by CombineCodeEditors()
        public string LastCodeCompiled = "";
    }
}
