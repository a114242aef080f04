/*
 * Handles Word's document, window and selection events for the add-in, runs the LilyPond
 * executable, and holds its settings, sample templates, tooltips and logging. Word events and the
 * selection watcher arrive in the Handler_ methods. These find the per-document MsLilyDoc panel in
 * docpanels and pass the work on to it. CheckLilyPondPath, CacheLilyPondExe and CompileLyCode all
 * reuse the one Process object lyexe, so StartInfo values set by an earlier call stay in place for
 * later ones. CompileLyCode writes the panel's code to a temp file and returns the base name of
 * LilyPond's output, which CleanUpLyTempFiles later deletes. Log keeps a bounded queue of
 * timestamped entries, while LogError appends to a separate, unbounded text.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Diagnostics;
using Word = Microsoft.Office.Interop.Word;
using System.Windows.Forms;
using System.Drawing;
using Microsoft.Win32;

namespace MsLily
{
    public sealed partial class MsLilyAddIn
    {
        /* *****************************************************
         *  MsLily Handlers: Control panel ** 
         ********************************************************/

        public void Handler_WindowActivate(Word.Document doc, Word.Window w)
        {
            // Both parameters are ignored; the panel is always attached to
            // Application.ActiveDocument. On an activation while no panels exist yet, the LilyPond
            // path is checked again. The result is not used here, so a failure shows only through
            // CheckLilyPondPath's own logging and msl_Disabled.
            Log(LogLevels.HandlerWindowActivate, "Handler_WindowActivate() runs on new document");
            if(docpanels.Count == 0)
            {
                CheckLilyPondPath(msl_LyExe);
            }
            // AddPanel runs before CleanUpPanels, so a panel whose window is reused for another
            // document is re-pointed rather than removed. The prune then drops the panels whose
            // documents no longer validate.
            AddPanel(Application.ActiveDocument);
            CleanUpPanels();
            Log(LogLevels.HandlerWindowActivate, "Handler_WindowActivate() ends.");
        }

        public void Handler_DocumentOpen(Word.Document Doc)
        {
            // The panel is looked up by document name, so this acts only if a panel for a document
            // of that name already exists; otherwise the event is ignored. The first panel in
            // docpanels with the same Name is used.
            MsLilyDoc panel = null;
            if (FindMsLilyDoc(Doc.Name, ref panel))
            {
                int DocStorageVersion = panel.GetDocStorageVersion(); // -1 for error; 0 for unspecified; 1 for alt-text based; 2 for documentvars based

                if (DocStorageVersion == 0)
                {
                    // do not log, because it's very common to open a document which does not contain any MsLily music
                    // and logging it would be unnecessary overhead.
                    return; // no tracevars, do nothing more!
                }
                else if (DocStorageVersion > 0)
                {
                    Log(LogLevels.Default, "Handler_DocumentOpen(): opened doc with MsLily images in storage version " + panel.GetDocStorageVersion());
                }
                else // DocStorageVersion == -1
                {
                    // A read error is only logged; the upgrade check below still runs with -1.
                    LogError("MsLily::Handler_DocumentOpen()", "Failed to retrieve document storage version - an exception arose.");
                }

                // Version 0 has already returned, so this sees -1, 1 and any other value below
                // msl_DataStorageVersion, which is 2. For example, a version-1 document goes
                // through the upgrade preference, while a version-2 document gets no further
                // action. A read error is treated the same way as old data.
                if (DocStorageVersion < msl_DataStorageVersion)
                {
                    switch (msl_UserDataUpgradePreference)
                    {
                        // Ask stores the user's answer on the panel and then does what
                        // AlwaysUpgrade or NeverUpgrade would do, but returns straight away
                        // instead of breaking out of the switch.
                        case DocDataUpgradePreference.Ask:
                            bool upgrade = QueryUserDataUpgradePreference();
                            // Recorded on the panel whichever way the user answers.
                            panel.UpgradePreference = upgrade;
                            if (upgrade) // <-- Yes
                            {
                                panel.UpgradeFromV1();
                                panel.Enable();
                                return;
                            } else
                            {
                                panel.Disable(); // <-- No
                                return;
                            }
                        // NeverUpgrade, and any preference value not listed, leave the data as it
                        // is and disable MsLily for this document.
                        case DocDataUpgradePreference.NeverUpgrade:
                        default:
                            panel.UpgradePreference = false;
                            panel.Disable();
                            break;
                        // The upgrade runs before Enable, in the same order as the Yes answer
                        // above; the preference is recorded after both.
                        case DocDataUpgradePreference.AlwaysUpgrade:
                            panel.UpgradeFromV1();
                            panel.Enable();
                            panel.UpgradePreference = true;
                            break;
                    }
                }
            }
        }

        public void Handler_DocumentBeforeSave(Microsoft.Office.Interop.Word.Document d, ref bool SaveAsUI, ref bool Cancel)
        {
            MsLilyDoc currpanel = null;
            // A document without a panel is left alone. The save goes on, because neither SaveAsUI
            // nor Cancel is changed.
            if (!FindMsLilyDoc(d, ref currpanel)) {
                Log(LogLevels.HandlerSelectionChange, "MsLilyAddIn::Handler_DocumentBeforeSave() failed - could not find target document!");
                return;
            }
            // Only a document that IsMsLilyDoc reports as holding MsLily data goes through
            // InitDocVars, so a plain document is saved without any call into the panel.
            if(currpanel.IsMsLilyDoc())
            {
                currpanel.InitDocVars(true);
            }
        }

        public void Handler_DocumentBeforeClose(Word.Document d, ref bool b)
        {
            MsLilyDoc currpanel = null;
            // The panel is hidden but stays in docpanels; CleanUpPanels removes it later, once its
            // document no longer validates. The close itself goes ahead, since b is never set.
            if (!FindMsLilyDoc(d, ref currpanel))
            {
                Log(LogLevels.HandlerSelectionChange, "MsLilyAddIn::Handler_DocumentBeforeClose() failed - could not find target document!");
                return;
            }
            currpanel.HidePanel();
        }

        private void Handler_SelectionChange(object sender, ProgressChangedEventArgs e)
        {
            // Tumble is called for every watcher event, including those that arrive while the
            // guard below is set.
            InsertLock.Tumble(InsertStepType.SelectionChange);

            // Re-entrancy guard: while one event is being handled, or while a test has set the
            // flag, later events are dropped rather than queued. Each return below, and the end of
            // the method, sets the flag back to false.
            if (DisableHandlerSelectionChange)
            {
                return;
            }

            DisableHandlerSelectionChange = true; // set to false in handler clean-up


            Log(LogLevels.HandlerSelectionChange, "MsLilyAddIn::Handler_SelectionChange() getting state data ...");
            // UserState carries the watcher's snapshot of the selection. ProgressPercentage is
            // used as an event code, not a percentage: 1 for a selection change, 2 for a possible
            // window switch and 3 for a likely drag-and-drop.
            DocStateRecord doc = (DocStateRecord)e.UserState;
            Log(LogLevels.HandlerSelectionChange, "MsLilyAddIn::Handler_SelectionChange() parsing event " + e.ProgressPercentage);

            if (e.ProgressPercentage == 1)
            {
                try
                {
                    // Duplicate gives a separate Range object, so later moves of the live
                    // selection do not shift this one.
                    Word.Range r = Application.Selection.Range.Duplicate;

                    // A selection with no document, or in a document that has no panel, ends
                    // handling quietly after the guard is cleared.
                    if (r.Document == null) { Log(LogLevels.HandlerSelectionChange, "MsLilyAddIn::Handler_SelectionChange() failed - sel.Document is null"); DisableHandlerSelectionChange = false; return; }
                    MsLilyDoc currpanel = null;
                    if (!FindMsLilyDoc(r.Document, ref currpanel)) { Log(LogLevels.HandlerSelectionChange, "MsLilyAddIn::Handler_SelectionChange() failed - could not find target document."); DisableHandlerSelectionChange = false; return; }
                    // When the snapshot holds no MsLily images, the panel only turns its Replace
                    // buttons off and OnSelectionChange is skipped.
                    if (doc.count == 0)
                    {
                        Log(LogLevels.HandlerSelectionChange, "MsLilyAddIn::Handler_SelectionChange() - no images in selection. Disable Replace on panel.");
                        currpanel.DisableReplaceButtons();
                        DisableHandlerSelectionChange = false;
                        return;
                    }
                    
                    if (Application.Selection == null) { Log(LogLevels.HandlerSelectionChange, "MsLilyAddIn::Handler_SelectionChange() failed - Application.Selection is null"); DisableHandlerSelectionChange = false; return; }
                    if (Application.Selection.Range == null) { Log(LogLevels.HandlerSelectionChange, "MsLilyAddIn::Handler_SelectionChange() failed - Application.Selection.Range is null"); DisableHandlerSelectionChange = false; return; }
                    if (currpanel == null) { Log(LogLevels.HandlerSelectionChange, "MsLilyAddIn::Handler_SelectionChange() failed - FindMsLilyDoc() returned true, but docobj == null."); DisableHandlerSelectionChange = false; return; }
                    Log(LogLevels.HandlerSelectionChange, "MsLilyAddIn::Handler_SelectionChange() calling MsLilyDoc::OnSelectiongChange()");
                    // Once every check passes, the panel gets the duplicated range together with
                    // the watcher's snapshot.
                    currpanel.OnSelectionChange(r, doc);
                }
                catch (Exception ex)
                {
                    // Exceptions are logged and swallowed; the guard is still cleared at the end
                    // of the method.
                    Log(LogLevels.SelectionChange, "MsLilyAddIn::Handler_SelectionChange() caught exception: " + ex.Message);
                }
            }
            else if(e.ProgressPercentage == 2)
            {
                // Finds the open document whose FullName equals the snapshot's. The loop does not
                // stop at the first match, so if several documents match, the last one wins.
                Word.Document newdoc = null;
                foreach (Word.Document item in Application.Documents)
                {
                    if (string.Equals(item.FullName, doc.fullname))
                    {
                        newdoc = item;
                    }
                }
                // No open document matches the snapshot's name, which is taken to mean the
                // document's window has closed. The event is dropped.
                if (newdoc == null) {
                    Log(LogLevels.SelectionChange, "MsLilyAddIn::Handler_SelectionChange() caught possible Window Close event - ignoring.");
                    DisableHandlerSelectionChange = false;
                    return;
                }
                // could be WindowActivate event ...:
                if (Application.Documents.Count > 0)
                {
                    // Reuses the WindowActivate path, so the newly active document gets a panel
                    // and stale panels are pruned.
                    Handler_WindowActivate(newdoc, newdoc.ActiveWindow);
                }
            }
            else if (e.ProgressPercentage == 3)
            {
                try
                {
                    Word.Range r = Application.Selection.Range.Duplicate;

                    if (r.Document == null) { Log(LogLevels.HandlerSelectionChange, "MsLilyAddIn::Handler_SelectionChange() failed - sel.Document is null"); DisableHandlerSelectionChange = false; return; }
                    MsLilyDoc currpanel = null;
                    if (!FindMsLilyDoc(r.Document, ref currpanel)) { Log(LogLevels.HandlerSelectionChange, "MsLilyAddIn::Handler_SelectionChange() failed - could not find target document."); DisableHandlerSelectionChange = false; return; }

                    // Builds the drop description from the snapshot: this document is the
                    // destination, the previous document is the source, and the dropped span is
                    // recorded. For example, selstart 120 and selend 125 give sellen 5.
                    InsertDetails insdet = new InsertDetails();
                    insdet.dest = doc.fullname;
                    insdet.sellen = doc.selend - doc.selstart;
                    insdet.selstart = doc.selstart;
                    insdet.src = doc.prevfullname;
                    // The span is taken from this panel's document using the snapshot's offsets,
                    // not from the current selection, and its XML goes into the details.
                    Word.Range droprange = currpanel.Doc.Range(doc.selstart, doc.selend);
                    insdet.XML = currpanel.GetRangeXML(droprange);
                    // Handler_DNDEvent looks the panel up again from ActiveDocument rather than
                    // from r.Document.
                    Handler_DNDEvent(null, insdet);
                }
                catch (Exception ex)
                {
                    Log(LogLevels.SelectionChange, "MsLilyAddIn::HandlerSelectionChange() caught exception during likely DND: " + ex.Message);
                }
            }
            // Reached when the chosen branch finishes, after a caught exception in branch 1 or 3,
            // and for any other event code.
            DisableHandlerSelectionChange = false;
        }

        private void Handler_DNDEvent(object sender, InsertDetails data)
        {
            MsLilyDoc currpanel = null;
            // Registered with InsertLock at startup and also called from branch 3 above. A drop
            // into a document with no panel is dropped silently.
            if(!FindMsLilyDoc(Application.ActiveDocument, ref currpanel))
            {
                return;
            }
            currpanel.Handler_DNDEvent(data);
        }

        private void Handler_PasteEvent(object sender, InsertDetails data)
        {
            MsLilyDoc currpanel = null;
            // Same lookup as the drop handler; the live Selection is passed along with the paste
            // details.
            if (!FindMsLilyDoc(Application.ActiveDocument, ref currpanel))
            {
                return;
            }
            currpanel.Handler_PasteEvent(Application.Selection, data);
        }

        /* *****************************************************
         *  MsLily methods - compiler interface *
         ********************************************************/

        public bool CheckLilyPondPath(string filename)
        {
            // run lilypond.exe -v and look for proper result - return true if found, false if not
            string args = "-v";

            try
            {
                // Only a file named lilypond.exe, in any letter case, is accepted. Any other name
                // returns false without starting a process and without touching msl_Disabled.
                string filenameonly = System.IO.Path.GetFileName(filename);
                if (!string.Equals(filenameonly, "lilypond.exe", StringComparison.InvariantCultureIgnoreCase)) { LogError("MsLilyAddIn::CheckLilyPondPath()", "file selected was not lilypond.exe"); return false; }
                Log(LogLevels.StartupMonitor, "MsLilyAddIn::CheckLilyPondPath(): " + filename + " " + args + " ... ");
                // These StartInfo values stay on the shared lyexe object. The no-window, no-shell
                // and redirected-stream settings made here are the only ones set in these files,
                // and CompileLyCode later reads StandardError from the same object.
                lyexe.StartInfo.FileName = filename;
                lyexe.StartInfo.Arguments = args;
                lyexe.StartInfo.CreateNoWindow = true;
                lyexe.StartInfo.RedirectStandardOutput = true;
                lyexe.StartInfo.RedirectStandardError = true;
                lyexe.StartInfo.UseShellExecute = false;
                lyexe.Start();
                // Standard output is read to the end before WaitForExit, because waiting first
                // could block if the child process fills the output pipe.
                string lyout = lyexe.StandardOutput.ReadToEnd();
                lyexe.WaitForExit();
                int lyexit = lyexe.ExitCode;
                lyexe.Close();
                if (lyexit != 0) { LogError("MsLilyAddIn::CheckLilyPondPath()", "lilypond.exe not found at " + filename + " - FAILED!"); return false; }
                // Both tests must pass: an exit code of 0, and output that starts with GNU
                // LilyPond 2.
                if (!lyout.StartsWith("GNU LilyPond 2")) { LogError("MsLilyAddIn::CheckLilyPondPath()", "Found lilypond.exe, but running lilypond.exe -v doesn't look like lilypond version info!"); return false; }
                // Only the first line of the version text is logged, up to the first newline.
                Log(LogLevels.StartupMonitor, "MsLilyAddIn::CheckLilyPondPath(): Ok! Found " + lyout.Substring(0, lyout.IndexOf(Environment.NewLine)));
            }
            catch (Exception e)
            {
                // Any exception, such as a failure to start the file, disables the add-in for the
                // session. This is the only path that sets msl_Disabled; the false returns above
                // leave it as it was.
                string DisableMessage = "MsLily could not find LilyPond at: " + Environment.NewLine + Environment.NewLine + msl_LyExe + Environment.NewLine + Environment.NewLine + "MsLily won't work without fixing this.";
                DisableMessage = DisableMessage + Environment.NewLine + "Move lilypond.exe or upgrade to SE (cheap!) for custom location support.";
                System.Windows.Forms.MessageBox.Show(DisableMessage, "MsLily", MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                LogError("MsLilyAddIn::CheckLilyPondPath()", DisableMessage  + Environment.NewLine + e.Message);
                msl_Disabled = true;
                return false;
            }
            return true;
        }


        public bool CacheLilyPondExe()
        {
            // Writes a minimal one-note score to a fresh temp file and starts LilyPond on it with
            // PNG output, without waiting for it or reading its result. Startup calls this once,
            // after a successful path check.
            Log(LogLevels.CompileLyCode, "CacheLilyPondExe() begins");
            string wrapperlyfile;
            try
            {
                // GetTempFileName creates an empty .tmp file and returns its path. The output base
                // adds .MsLily, so the results match the *.tmp.MsLily* pattern that
                // CleanUpLyTempFiles sweeps.
                wrapperlyfile = System.IO.Path.GetTempFileName();
            }
            catch (Exception e)
            {
                Log(LogLevels.CompileLyCode, "CacheLilyPondExe() abnormal finish. Error allocating temp file. System message: " + e.Message);
                return false;
            }
            try
            {
                System.IO.StreamWriter tmpfile = new System.IO.StreamWriter(wrapperlyfile);
                // A version line and a single whole note make a complete score.
                string warmupcode = @"\version ""2.18.2""" + Environment.NewLine + @"\score {c1}";
                tmpfile.WriteLine(warmupcode);
                // Disposing flushes and closes the file before LilyPond is started on it.
                tmpfile.Dispose();
            }
            catch (Exception e)
            {
                Log(LogLevels.CompileLyCode, "CacheLilyPondExe() abnormal finish. Error writing user code to temp file. System message: " + e.Message);
                return false;
            }
            // "-dbackend=eps -dno-gs-load-fonts -dinclude-eps-fonts --png -o "
            string args = msl_LyArgs + "--png -o \"" + wrapperlyfile + ".MsLily\" \"" + wrapperlyfile + "\"";
            try
            {
                lyexe.StartInfo.FileName = msl_LyExe;
                lyexe.StartInfo.Arguments = args;
                Log(LogLevels.CompileLyCode, "CacheLilyPondExe(): executing lilypond binary");
                lyexe.Start();
                // Close releases lyexe's handle on the process but does not stop it. The compile
                // keeps running after this returns, so true means only that it started.
                lyexe.Close();
            }
            catch (Exception e)
            {
                LogError("MsLily::CacheLilyPondExe()", "Failed! You may need to update the LilyPond path in Settings. System message: " + e.Message);
                System.Windows.Forms.MessageBox.Show("CacheLilyPondExe() failed! You may need to update the LilyPond path in Settings." + Environment.NewLine + "Windows says: " + e.Message, "MsLily");
                return false;
            }
            Log(LogLevels.CompileLyCode, "CacheLilyPondExe() ends normally");
            return true;
        }

        private bool QueryUserDataUpgradePreference()
        {
            System.Windows.Forms.DialogResult dr = System.Windows.Forms.MessageBox.Show(
                "This document contains music images made with an old MsLily." + NL + 
                NL +
                "It's best to update your data to the newer version - click yes." + NL + 
                "To keep working on this document with an old MsLily, click no." + NL + 
                "To prevent problems, pressing no will disable MsLily for this document in this session." + NL +
                NL +
                "You can change your preferences in Settings -> Editor.",
                "MsLily: Update document data?",
                MessageBoxButtons.YesNo
            );
            // Any result other than Yes returns false.
            if(dr == DialogResult.Yes)
            {
                return true;
            } else
            {
                return false;
            }
        }

        public string CompileLyCode(MsLilyDoc p)
        {

            Log(LogLevels.CompileLyCode, "CompileLyCode() begins");

            // Every exit before LilyPond runs returns this empty string, so an empty result means
            // no output was made. A LilyPond compile error, by contrast, still returns the output
            // name.
            string lyfile = "";
            if (p.CombineCodeEditors() != 0)
            {
                Log(LogLevels.CompileLyCode, "CompileLyCode() abnormal end. p.CombineCodeEditors() failed.");
                return lyfile;
            }
            string wrapperlyfile;
            try
            {
                wrapperlyfile = System.IO.Path.GetTempFileName();
            }
            catch (Exception e)
            {
                Log(LogLevels.CompileLyCode, "CompileLyCode() abnormal finish. Error allocating temp file. System message: " + e.Message);
                return lyfile;
            }
            try
            {
                System.IO.StreamWriter tmpfile = new System.IO.StreamWriter(wrapperlyfile);
                tmpfile.WriteLine( p.LastCodeCompiled );
                tmpfile.Dispose();
            } catch(Exception e)
            {
                Log(LogLevels.CompileLyCode, "CompileLyCode() abnormal finish. Error writing user code to temp file. System message: " + e.Message);
                return lyfile;
            }
            // "-dbackend=eps -dno-gs-load-fonts -dinclude-eps-fonts --png -o "
            string args = msl_LyArgs + "-s -dresolution=" + msl_LyResolution + msl_LyTransparentPNG + " -o \"" + wrapperlyfile + ".MsLily\" \"" + wrapperlyfile + "\"";
            try
            {
                // With the default settings, the command line is msl_LyArgs, then -s,
                // -dresolution=300 and the pngalpha option, then -o with the quoted X.tmp.MsLily
                // base, and finally the quoted X.tmp input. LilyPond therefore names its images
                // after the X.tmp.MsLily base.
                lyexe.StartInfo.FileName = msl_LyExe;
                lyexe.StartInfo.Arguments = args;
                Log(LogLevels.CompileLyCode, "CompileLyCode(): executing lilypond binary");
                lyexe.Start();
                // stderr is read to the end before WaitForExit. Reading it needs the stream
                // redirection that CheckLilyPondPath set on this same lyexe.
                string lyerr = lyexe.StandardError.ReadToEnd();
                lyexe.WaitForExit();
                int lyexit = lyexe.ExitCode;
                lyexe.Close();

                // A nonzero exit shows LilyPond's report but does not fail the method; the output
                // name is still returned below.
                if (lyexit != 0)
                {
                    Log(LogLevels.CompileLyCode, "CompileLyCode(): parsing lilypond output - find [Parsing...]");
                    // Trace: for stderr holding Parsing..., a newline, the error lines and then
                    // Interpreting, the report starts just after the 12-character header on
                    // Windows (10 characters plus CR LF) and ends before Interpreting. Without
                    // Interpreting it ends before fatal error, and without either, the whole
                    // stderr is shown.
                    string errHead = "Parsing..." + Environment.NewLine;
                    // Without the header (as with -s) the report starts at the beginning of the text.
                    int errContentPos = lyerr.IndexOf(errHead);
                    errContentPos = errContentPos < 0 ? 0 : errContentPos + errHead.Length;
                    int errContentEnd = lyerr.IndexOf("Interpreting");
                    if (errContentEnd < 0) {
                        Log(LogLevels.CompileLyCode, "CompileLyCode(): parsing lilypond output - find [fatal error]");
                        errContentEnd = lyerr.IndexOf("fatal error"); }
                    string errReport = "";
                    if(errContentEnd < 0)
                    {
                        errReport = lyerr;
                    }
                    else
                    {
                        // Substring takes a length, so it is computed as the end offset minus the
                        // start offset.
                        errReport = lyerr.Substring(errContentPos, errContentEnd - errContentPos);
                    }

                    MessageBox.Show("LilyPond did not understand your music code." + Environment.NewLine + "Your music may not look right. LilyPond says: " + Environment.NewLine + Environment.NewLine + errReport, "MsLily");
                    Log(LogLevels.CompileLyCode, "MsLilyAddIn::CompileLyCode(): lilypond.exe returned nonzero. Error: " + errReport);
                }
            }
            catch (Exception e)
            {
                // Any exception, including a failure to start lilypond.exe, tells the user and
                // returns the empty string.
                LogError("MsLily::CompileLyCode()", "Failed! You may need to update the LilyPond path in Settings. System message: " + e.Message);
                System.Windows.Forms.MessageBox.Show("CompileLyCode() failed! You may need to update the LilyPond path in Settings." + Environment.NewLine + "Windows says: " + e.Message, "MsLily");
                return lyfile;
            }
            Log(LogLevels.CompileLyCode, "CompileLyCode() ends normally");
            // The returned name is the base LilyPond was given with -o, not the name of an input
            // file; the images LilyPond writes start with it.
            lyfile = wrapperlyfile + ".MsLily";
            return lyfile;
        }

        public void CleanUpLyTempFiles(string basename)
        {
            // Expects a name as returned by CompileLyCode; removing .MsLily gives the temp input
            // file, which is deleted first. At shutdown it is given the temp folder path instead,
            // which FileInfo does not see as an existing file, so only the folder sweep does any
            // work.
            System.IO.FileInfo file;
            try
            {
                file = new System.IO.FileInfo(basename.Replace( ".MsLily",""));
                if (file.Exists)
                {
                    file.Delete();
                }
            }
            catch (Exception e)
            {
                // A failed delete is only logged, and the sweep below still runs.
                Log(LogLevels.CompileLyCode, "MsLilyAddIn::CleanUpLyTempFiles(): WARNING: Exception on tempfile cleanup: " + e + Environment.NewLine + " This seems to be an error due to Word.Application.ActiveDocument.InsertInlineShape()keeping a filehandle open. No known workaround - we'll clean up the file at shutdown.");
            }

            // GetDirectoryName of a path ending in a separator returns that same folder, so a
            // compile's file name and the shutdown folder path both lead to the temp folder.
            string FileDirectory = System.IO.Path.GetDirectoryName(basename);
            System.IO.FileInfo fi;
            // The pattern is spelled as the outputs are named, so it matches "x.tmp.MsLily",
            // "x.tmp.MsLily.png" and so on also where file patterns are case-sensitive; every such
            // file in the folder is removed, not only this compile's.
            string[] tmpMsLilyFiles = System.IO.Directory.GetFiles(FileDirectory, "*.tmp.MsLily*");
            // Each file is deleted in its own try, so one file still held open does not stop the
            // rest from being removed.
            foreach(string item in tmpMsLilyFiles)
            {
                try
                {
                    fi = new System.IO.FileInfo(item);
                    if (fi.Exists)
                    {
                        fi.Delete();
                    }
                }
                catch(Exception e)
                {
                    Log(LogLevels.CompileLyCode, "MsLilyAddIn::CleanUpLyTempFiles(): WARNING: Exception on tempfile cleanup: " + e + Environment.NewLine + " This seems to be an error due to Word.Application.ActiveDocument.InsertInlineShape()keeping a filehandle open. No known workaround - we'll clean up the file at shutdown.");
                }
            }
        }

        /* *****************************************************
         *  MsLily methods - utility      *
         ********************************************************/

        public void SetupToolTips(Control c, DisplayTools display, ToolTip tt)
        {
            // The wrap width is 5 cm converted to pixels for this display, the same for every
            // tooltip.
            double tt_WidthPixels = display.CmToPixels(5);
            Font tt_font = SystemFonts.SmallCaptionFont;
            string tt_fontfamily = tt_font.Name;
            float tt_emsize = tt_font.Size;
            AssignToolTip(c, display, tt, tt_WidthPixels, tt_fontfamily, tt_emsize);

            // ShowAlways lets tips appear even when their form is not the active window. Delays
            // are in milliseconds: 1 s before a tip appears, 30 s on screen and 0.5 s when moving
            // between controls.
            tt.ShowAlways = true;
            tt.InitialDelay = 1000;
            tt.AutoPopDelay = 30000;
            tt.ReshowDelay = 500;
            tt.ToolTipIcon = ToolTipIcon.None;
        }

        private void AssignToolTip(Control c, DisplayTools display, ToolTip tt, double pixelwidth, string fontFamily, float emSize)
        {
            try
            {
                // Looks up the resource named ToolTipText_ followed by the control's Name. A
                // control with no such resource gets no tooltip, but its children are still
                // visited.
                string tt_content = MsLily.Resources.MsLily_EN.ResourceManager.GetString("ToolTipText_" + c.Name);
                if (!string.IsNullOrEmpty(tt_content))
                {
                    // wrap the tooltip text so it's only as wide as the widest control on the panel:
                    tt.SetToolTip(c, display.WrapToolTipText(tt_content, pixelwidth, fontFamily, emSize));
                }
                // The recursion covers the whole control tree below c. An exception at one control
                // skips its remaining children, since the loop sits inside the same try.
                foreach (Control child in c.Controls)
                {
                    AssignToolTip(child, display, tt, pixelwidth, fontFamily, emSize);
                }
            }
            catch (Exception ex)
            {
                // Logged at the ToolTips level with the name of the failing control.
                Log(LogLevels.ToolTips, "MsLily::AssignToolTips(): missing resource for " + c.Name + NL + "Exception: " + ex.Message);
            }
        }        /* *****************************************************
 *  MsLily methods - snippet management *
 ********************************************************/

        public int LoadTemplates()
        {
            // Always returns 0; the templates come only from the built-in samples.
            AddSampleTemplates();
            return 0;
        }

        private void AddSampleTemplates()
        {
            // Appends eight templates to templates, in the order written here. Each has a name and
            // a description, then simplecode and usually advcode. Every advcode except the last
            // carries a placeholder line.
            MsLilyTemplate tpl;

            tpl = new MsLilyTemplate("Staff", "A blank staff. All other elements hidden.");
            tpl.simplecode  = "% to change the staff width, edit the line-width property in the Advanced tab" + Environment.NewLine + Environment.NewLine;
            tpl.simplecode += @"\omit Staff.Clef" + Environment.NewLine;
            tpl.simplecode += @"\omit Staff.TimeSignature" + Environment.NewLine;
            tpl.simplecode += @"\time 4/4" + Environment.NewLine;
            tpl.simplecode += @"s1 \bar """"";
            // The wrapper's placeholder line has the same text as msl_LyTag_SimpleCodePlaceholder,
            // which LoadSettings sets.
            tpl.advcode  =
  "% MsLily formatting for small, inline images" + Environment.NewLine + 
  @"\version ""2.18.2""" + Environment.NewLine +
  Environment.NewLine +
  @"\paper { " + Environment.NewLine +
  @"indent = 0\mm" + Environment.NewLine +
  @"oddFooterMarkup =##f" + Environment.NewLine +
  @"oddHeaderMarkup =##f" + Environment.NewLine +
  @"bookTitleMarkup = ##f" + Environment.NewLine +
  @"scoreTitleMarkup = ##f" + Environment.NewLine +
  @"}" + Environment.NewLine +
  Environment.NewLine +
  @"\layout { " + Environment.NewLine +
  @"line-width = 160\mm" + Environment.NewLine +
  "ragged-right = ##f" + Environment.NewLine +
  @"}" + Environment.NewLine +
  Environment.NewLine +
  @"#(set-global-staff-size 22)" + Environment.NewLine +
  Environment.NewLine +
  @"\score { { \relative c' { " + Environment.NewLine +
  "%% MSLily_Placeholder_SimpleCode" + Environment.NewLine +
  "} } }" + Environment.NewLine;
            // The wrapper is written with ragged-right ##f and then switched, so the stored Staff
            // template holds ##t like the others.
            tpl.advcode = tpl.advcode.Replace("ragged-right = ##f", "ragged-right = ##t");
            templates.Add(tpl);


            tpl = new MsLilyTemplate("Clef", "A single clef. All other elements hidden.");
            tpl.simplecode = "% to change clefs, edit this line: " + Environment.NewLine;
            tpl.simplecode += @"\clef treble" + Environment.NewLine + Environment.NewLine;
            tpl.simplecode += @"% Leave these lines of code as-is:" + Environment.NewLine;
            tpl.simplecode += @"\omit Staff.TimeSignature" + Environment.NewLine;
            tpl.simplecode += @"\stopStaff" + Environment.NewLine;
            tpl.simplecode += @"s1";
            tpl.advcode =
  "% MsLily formatting for small, inline images" + Environment.NewLine + 
  @"\version ""2.18.2""" + Environment.NewLine +
  Environment.NewLine +
  @"\paper { " + Environment.NewLine +
  @"indent = 0\mm" + Environment.NewLine +
  @"oddFooterMarkup =##f" + Environment.NewLine +
  @"oddHeaderMarkup =##f" + Environment.NewLine +
  @"bookTitleMarkup = ##f" + Environment.NewLine +
  @"scoreTitleMarkup = ##f" + Environment.NewLine +
  @"}" + Environment.NewLine +
  Environment.NewLine +
  @"\layout { " + Environment.NewLine +
  @"line-width = 160\mm" + Environment.NewLine +
  "ragged-right = ##t" + Environment.NewLine +
  @"}" + Environment.NewLine +
  Environment.NewLine +
  @"#(set-global-staff-size 22)" + Environment.NewLine +
  Environment.NewLine +
  @"\score { { \relative c' { " + Environment.NewLine +
  "%% MSLily_Placeholder_SimpleCode" + Environment.NewLine +
  "} } }" + Environment.NewLine;
            templates.Add(tpl);

            tpl = new MsLilyTemplate("Time Signature", "A single time signature. All other elements hidden.");
            tpl.simplecode = "% to change time signatures, edit this line: " + Environment.NewLine;
            tpl.simplecode += @"\time 4/4" + Environment.NewLine + Environment.NewLine;
            tpl.simplecode += @"% Leave these lines of code as-is:" + Environment.NewLine;
            tpl.simplecode += @"\numericTimeSignature" + Environment.NewLine;
            tpl.simplecode += @"\omit Staff.Clef" + Environment.NewLine;
            tpl.simplecode += @"\stopStaff" + Environment.NewLine;
            tpl.simplecode += @"s1";
            tpl.advcode =
  "% MsLily formatting for small, inline images" + Environment.NewLine + 
  @"\version ""2.18.2""" + Environment.NewLine +
  Environment.NewLine +
  @"\paper { " + Environment.NewLine +
  @"indent = 0\mm" + Environment.NewLine +
  @"oddFooterMarkup =##f" + Environment.NewLine +
  @"oddHeaderMarkup =##f" + Environment.NewLine +
  @"bookTitleMarkup = ##f" + Environment.NewLine +
  @"scoreTitleMarkup = ##f" + Environment.NewLine +
  @"}" + Environment.NewLine +
  Environment.NewLine +
  @"\layout { " + Environment.NewLine +
  @"line-width = 160\mm" + Environment.NewLine +
  "ragged-right = ##t" + Environment.NewLine +
  @"}" + Environment.NewLine +
  Environment.NewLine +
  @"#(set-global-staff-size 22)" + Environment.NewLine +
  Environment.NewLine +
  @"\score { { \relative c' { " + Environment.NewLine +
  "%% MSLily_Placeholder_SimpleCode" + Environment.NewLine +
  "} } }" + Environment.NewLine;
            templates.Add(tpl);

            tpl = new MsLilyTemplate("Rest", "A rest. All other elements hidden.");
            tpl.simplecode = "% to change the rest, edit last line:" + Environment.NewLine + Environment.NewLine;
            tpl.simplecode += @"\omit Staff.Clef" + Environment.NewLine;
            tpl.simplecode += @"\omit Staff.TimeSignature" + Environment.NewLine;
            tpl.simplecode += @"\stopStaff" + Environment.NewLine + Environment.NewLine;
            tpl.simplecode += @"\time 1/4" + Environment.NewLine;
            tpl.simplecode += @"r4";
            tpl.advcode =
  "% MsLily formatting for small, inline images" + Environment.NewLine + 
  @"\version ""2.18.2""" + Environment.NewLine +
  Environment.NewLine +
  @"\paper { " + Environment.NewLine +
  @"indent = 0\mm" + Environment.NewLine +
  @"oddFooterMarkup =##f" + Environment.NewLine +
  @"oddHeaderMarkup =##f" + Environment.NewLine +
  @"bookTitleMarkup = ##f" + Environment.NewLine +
  @"scoreTitleMarkup = ##f" + Environment.NewLine +
  @"}" + Environment.NewLine +
  Environment.NewLine +
  @"\layout { " + Environment.NewLine +
  @"line-width = 160\mm" + Environment.NewLine +
  "ragged-right = ##t" + Environment.NewLine +
  @"}" + Environment.NewLine +
  Environment.NewLine +
  @"#(set-global-staff-size 22)" + Environment.NewLine +
  Environment.NewLine +
  @"\score { { \relative c' { " + Environment.NewLine +
  "%% MSLily_Placeholder_SimpleCode" + Environment.NewLine +
  "} } }" + Environment.NewLine;
            templates.Add(tpl);

            tpl = new MsLilyTemplate("Note on ledger line", "A note on one ledger line.");
            tpl.simplecode = "% change the number of ledger lines by changing the pitch letter" + Environment.NewLine + Environment.NewLine;
            tpl.simplecode += @"\omit Staff.Clef" + Environment.NewLine;
            tpl.simplecode += @"\omit Staff.TimeSignature" + Environment.NewLine;
            tpl.simplecode += @"\omit Staff.StaffSymbol" + Environment.NewLine;
            tpl.simplecode += @"c4";
            tpl.advcode =
  "% MsLily formatting for small, inline images" + Environment.NewLine + 
  @"\version ""2.18.2""" + Environment.NewLine +
  Environment.NewLine +
  @"\paper { " + Environment.NewLine +
  @"indent = 0\mm" + Environment.NewLine +
  @"oddFooterMarkup =##f" + Environment.NewLine +
  @"oddHeaderMarkup =##f" + Environment.NewLine +
  @"bookTitleMarkup = ##f" + Environment.NewLine +
  @"scoreTitleMarkup = ##f" + Environment.NewLine +
  @"}" + Environment.NewLine +
  Environment.NewLine +
  @"\layout { " + Environment.NewLine +
  @"line-width = 160\mm" + Environment.NewLine +
  "ragged-right = ##t" + Environment.NewLine +
  @"}" + Environment.NewLine +
  Environment.NewLine +
  @"#(set-global-staff-size 22)" + Environment.NewLine +
  Environment.NewLine +
  @"\score { { \relative c' { " + Environment.NewLine +
  "%% MSLily_Placeholder_SimpleCode" + Environment.NewLine +
  "} } }" + Environment.NewLine;
            templates.Add(tpl);

            tpl = new MsLilyTemplate("Double Bar Line", "Double Bar Line. All other elements hidden.");
            tpl.simplecode = "% to display a different bar line, edit the final line below" + Environment.NewLine + Environment.NewLine;
            tpl.simplecode += @"\omit Staff.Clef" + Environment.NewLine;
            tpl.simplecode += @"\omit Staff.TimeSignature" + Environment.NewLine;
            tpl.simplecode += @"\omit Staff.StaffSymbol" + Environment.NewLine;
            tpl.simplecode += @"\time 4/4" + Environment.NewLine + Environment.NewLine;
            tpl.simplecode += @"% below, change || to one of: |  |.  or  ||" + Environment.NewLine;
            tpl.simplecode += @"s1 \bar ""||""" + Environment.NewLine;
            // Same wrapper as the templates above, except that line-width is 0 mm.
            tpl.advcode =
  "% MsLily formatting for small, inline images" + Environment.NewLine + 
  @"\version ""2.18.2""" + Environment.NewLine +
  Environment.NewLine +
  @"\paper { " + Environment.NewLine +
  @"indent = 0\mm" + Environment.NewLine +
  @"oddFooterMarkup =##f" + Environment.NewLine +
  @"oddHeaderMarkup =##f" + Environment.NewLine +
  @"bookTitleMarkup = ##f" + Environment.NewLine +
  @"scoreTitleMarkup = ##f" + Environment.NewLine +
  @"}" + Environment.NewLine +
  Environment.NewLine +
  @"\layout { " + Environment.NewLine +
  @"line-width = 0\mm" + Environment.NewLine +
  "ragged-right = ##t" + Environment.NewLine +
  @"}" + Environment.NewLine +
  Environment.NewLine +
  @"#(set-global-staff-size 22)" + Environment.NewLine +
  Environment.NewLine +
  @"\score { { \relative c' { " + Environment.NewLine +
  "%% MSLily_Placeholder_SimpleCode" + Environment.NewLine +
  "} } }" + Environment.NewLine;
            templates.Add(tpl);

            tpl = new MsLilyTemplate("Piano Staff", "A Grand Staff; two-hand piano staff.");
            tpl.simplecode = "% individually edit the music for each hand:" + Environment.NewLine + Environment.NewLine;
            tpl.simplecode += @"\new PianoStaff" + Environment.NewLine;
            tpl.simplecode += @"  <<" + Environment.NewLine;
            tpl.simplecode += @"    \new Staff {" + Environment.NewLine;
            tpl.simplecode += @"      % RH part here:" + Environment.NewLine;
            tpl.simplecode += @"      e4 r8 g d4 r8 g | e8 d c2 r4 \bar ""||""" + Environment.NewLine;
            tpl.simplecode += @"    }" + Environment.NewLine;
            tpl.simplecode += @"    \new Staff {" + Environment.NewLine;
            tpl.simplecode += @"      % LH part here:" + Environment.NewLine;
            tpl.simplecode += @"      \clef bass" + Environment.NewLine;
            tpl.simplecode += @"      c,4 <e g> g, <d' f g> | c4 <e g> g, <e' g>" + Environment.NewLine;
            tpl.simplecode += @"    }" + Environment.NewLine;
            tpl.simplecode += @" >>";
            // Piano Staff sets only simplecode; its advcode keeps whatever the MsLilyTemplate
            // constructor gives it.
            templates.Add(tpl);

            tpl = new MsLilyTemplate("Melody Line with Changes", "Single-staff melody with chord changes above.");
            // All of this template's music is in advcode, which has no placeholder line, so
            // simplecode is only a comment.
            tpl.simplecode = "% This image only uses the Advanced Tab";
            tpl.advcode =
  "% MsLily formatting for small, inline images" + Environment.NewLine +
  @"\version ""2.18.2""" + Environment.NewLine +
  Environment.NewLine +
  @"\paper { " + Environment.NewLine +
  @"indent = 0\mm" + Environment.NewLine +
  @"oddFooterMarkup =##f" + Environment.NewLine +
  @"oddHeaderMarkup =##f" + Environment.NewLine +
  @"bookTitleMarkup = ##f" + Environment.NewLine +
  @"scoreTitleMarkup = ##f" + Environment.NewLine +
  @"}" + Environment.NewLine +
  Environment.NewLine +
  @"\layout { " + Environment.NewLine +
  @"line-width = 180\mm" + Environment.NewLine +
  "ragged-right = ##t" + Environment.NewLine +
  @"}" + Environment.NewLine +
  Environment.NewLine +
  @"#(set-global-staff-size 22)" + Environment.NewLine +
  Environment.NewLine +
  @"ChordChanges = \chords { c2 f2:m | c1/g } " + Environment.NewLine +
  Environment.NewLine +
  @"Melody = \relative c' { <c e>4 f8 g <f aes>4 g8 f | <e c g>1 \bar ""||"" } " + Environment.NewLine +
  Environment.NewLine +
  @"\score { " + Environment.NewLine +
  @"<<" + Environment.NewLine +
  @"  { \ChordChanges } " + Environment.NewLine +
  @"  { \Melody } " + Environment.NewLine +
  @">>" + Environment.NewLine +
  "}" + Environment.NewLine;
            // The text already holds ##t, so this Replace leaves it unchanged.
            tpl.advcode = tpl.advcode.Replace("ragged-right = ##f", "ragged-right = ##t");
            templates.Add(tpl);
        }

        private void SaveTemplates()
        {
            // Nothing is written; the call only logs.
            Log(LogLevels.SnippetManager, "MsLily::SaveTemplates() is incomplete.");

        }

        private void RefreshTemplatesMenu()
        {
            // Clears and refills the same List object rather than creating a new one, so anything
            // holding this list, such as the ribbon built from it, sees the refreshed entries.
            templates.Clear();
            AddSampleTemplates();
        }


        /* *****************************************************
         *  MsLily methods - settings  *
         ********************************************************/

        private int LoadSettings()
        {
            // Sets every default first and then reads the two values kept in the registry, so a
            // missing or unreadable key still leaves complete defaults. ResetRegistry also calls
            // this to restore them.
            AltTextNaming = true;

            // The default is true; the registry value read below replaces it when present.
            msl_FirstRun = true;

            msl_FlagPasting = false;

            // The two heads differ only in the case of the L: MSLily_ builds the alt-text names
            // and MsLily_ the document-variable names.
            msl_VarAltTextHead = "MSLily_";
            msl_VarNameHead = "MsLily_";

            
            msl_ImgTagLength = 43;

            // Names derived from the heads, such as MSLily_VarIndexMax, MSLily_DocGUID,
            // MsLily_DocGUID and MsLily_DataStorageVersion.
            msl_VarName_ImgVarIndexMax = msl_VarAltTextHead + "VarIndexMax";
            msl_VarAltTextName_DocGUID = msl_VarAltTextHead + "DocGUID";
            msl_VarName_DocGUID = msl_VarNameHead + "DocGUID";
            msl_DataStorageVersionString = msl_VarNameHead + "DataStorageVersion";

            msl_LyRoot = @"C:\Program Files (x86)\LilyPond\";
            msl_LyPath = @"usr\bin\lilypond.exe";
            // The registry lookup runs before msl_LyExe is built, so an install folder found there
            // replaces the default root. The exe path under the root stays the same.
            GetLilyPondPathFromRegistry();
            msl_LyExe = msl_LyRoot + msl_LyPath;
            msl_LyResolution = 300;
            // The leading and trailing spaces keep this option apart from its neighbours when
            // CompileLyCode joins the arguments.
            msl_LyTransparentPNG = " -dpixmap-format=pngalpha ";
            msl_LyDefaultStaffSize = 22;
            msl_LyArgs = "-dbackend=eps -dno-gs-load-fonts -dinclude-eps-fonts --png ";

            msl_LyTag_SectionBreak = "========";

            // This must match the placeholder line written into the sample templates' advcode.
            msl_LyTag_SimpleCodePlaceholder = "%% MSLily_Placeholder_SimpleCode";
            msl_LyTag_SimpleCodeWrapper = "%% MSLily_Wrapper_SimpleCode" + Environment.NewLine;

            msl_LyTemplate_Simple =
 "% Type music into this box" + Environment.NewLine +
 "% Lines beginning with % are ignored." + Environment.NewLine +
 "% use Letters for pitches:" + Environment.NewLine +
 Environment.NewLine +
 "c d e f" + Environment.NewLine +
 Environment.NewLine +
 "% Then press Insert to add music to your document" + Environment.NewLine;

            // Default wrapper for simple code. Its line-width line holds the keyword that
            // msl_KeywordDynamicLineWidth names, and Test_ValidateImage compares panel text
            // against this exact string.
            msl_LyTemplate_SimpleSnippetWrapper =
 "% MsLily formatting for small, inline images" + Environment.NewLine +
 @"\version ""2.18.2""" + Environment.NewLine +
 Environment.NewLine +
 @"\paper { " + Environment.NewLine +
 @"indent = 0\mm" + Environment.NewLine +
 @"oddFooterMarkup =##f" + Environment.NewLine +
 @"oddHeaderMarkup =##f" + Environment.NewLine +
 @"bookTitleMarkup = ##f" + Environment.NewLine +
 @"scoreTitleMarkup = ##f" + Environment.NewLine +
 @"}" + Environment.NewLine +
 Environment.NewLine +
 @"\layout { " + Environment.NewLine +
 @"line-width = MsLilyDynamicLineWidth" + Environment.NewLine +
 "ragged-right = ##t" + Environment.NewLine +
 @"}" + Environment.NewLine +
 Environment.NewLine +
 @"#(set-global-staff-size 22)" + Environment.NewLine +
 @"\pointAndClickOff" + Environment.NewLine +
 Environment.NewLine +
 @"\score { { \relative c' { " + Environment.NewLine +
 "%% MSLily_Placeholder_SimpleCode" + Environment.NewLine +
 "} } }" + Environment.NewLine;

            // The editor colours are reset here as well as in their field initializers.
            msl_EditorBackColor = Color.White;
            msl_EditorForeColor = Color.Black;

            msl_CropImages = true;
            msl_AttachToPage = false;
            msl_VerticalAlign = true;
            msl_ShowAdvancedEditor = false;
            msl_DefaultAdvancedWrapper = "";

            msl_VisibleOnStartup = true;

            msl_VisibleDocLinks = true;
            msl_LyLinkReference = @"http://www.lilypond.org/doc/v2.18/Documentation/notation";
            msl_LyLinkLearning = @"http://www.lilypond.org/doc/v2.18/Documentation/learning/simple-notation";
            msl_LinkTutorials = @"http://www.solletro.example/mslily";
            msl_LinkUpgrade = @"https://sellfy.com/p/ml5A/";
            msl_TabSize = 4;


            try
            {
                // CreateSubKey opens the key or creates it if missing, so the first run writes the
                // empty key chain. The key is closed on every path.
                using (RegistryKey currentUserKey = Registry.CurrentUser.CreateSubKey(@"Software\MsLily\" + msl_Version))
                {
                    // First Run is stored as text. The fallback is the current value as text,
                    // True, which Convert.ToBoolean reads back as true. A stored value other than
                    // true or false, in any letter case, throws and lands in the catch.
                    string reg = (string)currentUserKey.GetValue("First Run", "" + msl_FirstRun);
                    msl_FirstRun = System.Convert.ToBoolean(reg);
                    // A stored path replaces the one built from the install folder, but only if
                    // the value exists.
                    msl_LyExe = (string)currentUserKey.GetValue("Lilypond - Path", msl_LyExe);
                }
            }
            catch (Exception e)
            {
                Log(LogLevels.StartupMonitor, "MsLily::LoadSettings(): Error during load - some settings may have been lost. " + Environment.NewLine + e.Message + Environment.NewLine + e.StackTrace);
                // Returns 1 when the registry read fails. Any value read before the failure is
                // kept, and the rest stay at their defaults.
                return 1;
            }
            return 0;
        }

        private void SaveSettings()
        {
            try
            {
                // Only First Run and the LilyPond path are written, under the same per-version key
                // that LoadSettings reads.
                using (RegistryKey currentUserKey = Registry.CurrentUser.CreateSubKey(@"Software\MsLily\" + msl_Version))
                {
                    currentUserKey.SetValue("First Run", "" + msl_FirstRun);   // note conversion to string
                    currentUserKey.SetValue("Lilypond - Path", msl_LyExe);
                }
            }
            catch (Exception e)
            {
                LogError("MsLily::SaveSettings()", "Error during save. Some settings may be lost. " + e.Message);
            }
        }

        private void GetLilyPondPathFromRegistry()
        {
            try
            {
                Log(LogLevels.StartupMonitor, "GetLilyPondPathFromRegistry(): opening HKLM");
                // Opens the 32-bit view of HKLM, so LilyPond's install entry is read from the
                // 32-bit registry location whatever the bitness of the Office process.
                RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);

                Log(LogLevels.StartupMonitor, "GetLilyPondPathFromRegistry(): opening SOFTWARE\\LilyPond");
                RegistryKey lilypond = hklm.OpenSubKey(@"SOFTWARE\LilyPond");
                // Without a LilyPond key, the root keeps its current value and the method only
                // logs.
                if(lilypond == null) { hklm.Close(); LogError("GetLilyPondPathFromRegistry()", "OpenSubkey() failed - key is null."); return; }

                Log(LogLevels.StartupMonitor, "GetLilyPondPathFromRegistry(): read Install_Dir");
                // A backslash is appended so msl_LyPath can be added directly after the root.
                msl_LyRoot = (string)lilypond.GetValue("Install_Dir", msl_LyRoot) + @"\";
                lilypond.Close();
                hklm.Close();
                Log(LogLevels.StartupMonitor, "GetLilyPondPathFromRegistry(): found! LilyPond installed in " + msl_LyRoot);
            }
            catch (Exception e)
            {
                LogError("GetLilyPondPathFromRegistry()", @"Error reading LilyPond\Install_Dir from Registry. Exception message: " + Environment.NewLine + e.Message + Environment.NewLine + "Using " + msl_LyRoot + ", but this is only a guess!");
                // Any exception resets the root to the default install folder.
                msl_LyRoot = @"C:\Program Files (x86)\LilyPond\";
            }
        }

        /* *****************************************************
         *  MsLily methods - diagnostics **
         ********************************************************/

        public void ShowSettingsDialog()
        {
            // A closed settings form is disposed, so a new one is created before it is shown
            // again.
            if(winsettings.IsDisposed)
            {
                winsettings = new MsLilySettings();
            }
            string displaylog = "";
            // The window is filled from the bounded queue, not from the LogError text.
            foreach (string item in msl_LogQueue)
            {
                displaylog += item;
            }
            winsettings.UpdateLog(displaylog);

            winsettings.Show();
        }

        public void HideSettingsDialog()
        {
            if(!winsettings.IsDisposed)
            {
                winsettings.Hide();
            }
        }

        public void LogWriteStartMessages()
        {
            // A new queue replaces any earlier one, dropping its entries.
            msl_LogQueue = new Queue<string>();
            msl_AboutText =
            "MsLily " + msl_Version + Environment.NewLine +
            "Build: " + MsLily.Properties.Resources.BuildDate + Environment.NewLine +
            "Copyright (c) " + DateTime.Now.Year + " www.solletro.example" + Environment.NewLine +
            "All Rights Reserved." + Environment.NewLine;

            // Word's version string, as reported by the host, goes into the start banner.
            msl_WordVersion = Application.Version;

            Log(LogLevels.Default, "==========");
            Log(LogLevels.Default, msl_AboutText);
            Log(LogLevels.Default, "Running on Microsoft Word Version " + msl_WordVersion);
            Log(LogLevels.Default, "==========" + Environment.NewLine);
        }

        public string GetSelectionWatcherLog()
        {
            // Returns an empty string while the watcher has not been created.
            if (SelectionChangeWatcher != null)
            {
                return SelectionChangeWatcher.GetLog();
            }
            return "";
        }

        public void ClearLog()
        {
            // Empties both logs, then shows the now-empty LogError text in the settings window.
            msl_Log = "";
            msl_LogQueue.Clear();
            if (winsettings != null)
            {
                winsettings.UpdateLog(msl_Log);
            }
        }

        public void Log(LogLevels lev, string comment = "")
        {
            // LogLevel is a bit mask: an entry is kept only if lev and LogLevel share at least one
            // set bit, so several levels can be switched on together.
            if ((lev & LogLevel) == 0)
            {
                return;
            }
            // Each entry starts with the day name, the date and the time to the millisecond,
            // followed by a colon.
            string entrytext = DateTime.Now.ToString("ddd MM/dd/yy HH:mm:ss.fff:");
            if (comment.Length < 1)
            {
                entrytext += "Log() received a null or blank logging request." + NL;
            } else
            {
                entrytext += comment +  Environment.NewLine;
            }
            msl_LogQueue.Enqueue(entrytext);
            // Keeps at most msl_LogQueueSize entries; with 500 entries already queued, adding the
            // 501st drops the oldest.
            if (msl_LogQueue.Count > msl_LogQueueSize)
            {
                msl_LogQueue.Dequeue();
            }

            // The whole window text is rebuilt from the queue on every entry, but only while the
            // window is visible.
            if (winsettings != null)
            {
                if (winsettings.Visible)
                {
                    entrytext = "";
                    foreach (string item in msl_LogQueue)
                    {
                        entrytext += item;
                    }
                    winsettings.UpdateLog(entrytext);
                }
            }
        }

        public string GetLog()
        {
            // Returns only the LogError text, not the queue.
            return msl_Log;
        }

        public void LogError(string src, string msg)
        {
            // LogError skips the level filter and the timestamp and grows without a limit. Each
            // message is followed by a blank line.
            msl_Log += "ERROR in " + src + ": " + msg + Environment.NewLine + Environment.NewLine;
            if(winsettings != null)
            {
                winsettings.UpdateLog(msl_Log);
            }
        }
        
        public void ResetRegistry()
        {
            var result = System.Windows.Forms.MessageBox.Show("This will remove all the MsLily settings data from the Registry, re-setting MsLily to all the defaults. You're sure?", "MsLily", MessageBoxButtons.YesNo);
            // Only an explicit No stops here; with a YesNo box, the other result is Yes.
            if (result == DialogResult.No)
            {
                System.Windows.Forms.MessageBox.Show("No changes were made.", "MsLily");
                return;
            }
            try
            {
                RegistryKey currentUserKey;
                currentUserKey = Registry.CurrentUser.CreateSubKey("Software");
                // Deletes the whole MsLily tree, including the key of every version. Passing false
                // means no exception if the tree is already gone.
                currentUserKey.DeleteSubKeyTree("MsLily", false);
                currentUserKey.Close();
                msl_FirstRun = true;
                // LoadSettings recreates the empty per-version key through CreateSubKey and
                // refills the defaults. The msl_ResetRegistry flag then keeps the shutdown save
                // from writing them back.
                LoadSettings();
                msl_ResetRegistry = true; // on exit, do not save an empty registry key list
            }
            catch (Exception e)
            {
                LogError("ResetRegistry()", "Failed to remove HKCU\\Software\\MsLily: " + e.Message);
                return;
            }
            Log(LogLevels.StartupMonitor, "ResetRegistry() has removed HKCU\\Software\\MsLily and all subkeys.");
            System.Windows.Forms.MessageBox.Show("Done! Also, MsLily settings will not be saved until you re-start Word.", "MsLily");
        }

        public void AnalyzePanels()
        {
            // Writes at the Testing level, so nothing appears unless that level is enabled. It
            // lists the open documents, then each panel, and marks panels whose document no longer
            // validates.
            Log(LogLevels.Testing, "===" + Environment.NewLine + "Begin AnalyzePanels()");
            Log(LogLevels.Testing,
                "Docs: " + Application.Documents.Count + Environment.NewLine +
                "Panels: " + docpanels.Count + Environment.NewLine +
                Environment.NewLine +
                "Docs & Panels: " + Environment.NewLine
                );
            foreach (Word.Document doc in Application.Documents)
            {
                Log(LogLevels.Testing, "Open Document: " + doc.Name);
            }
            foreach (MsLilyDoc docpanel in docpanels)
            {
                if (docpanel.DocIsValid())
                {
                    Log(LogLevels.Testing, "Panel attached to: " + docpanel.Doc.Name);
                }
                else
                {
                    Log(LogLevels.Testing, "Panel attached to: [STALE DOC POINTER]");
                }
            }
            Log(LogLevels.Testing, Environment.NewLine + "End AnalyzePanels()" + Environment.NewLine + "===");
        }
    }
}
