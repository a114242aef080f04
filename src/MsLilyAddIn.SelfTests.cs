/*
 * Runs in-Word self-tests of image insertion and of copy, cut and paste, and looks up an image's
 * code across open documents. Each test opens or uses a Word document, finds its MsLilyDoc by
 * comparing Doc, and drives the panel's controls and commands. It logs the first failing check at
 * the Testing level and returns false. Test_ValidateImage is the shared check: it selects an image
 * and compares the panel's editors and staff-size box with the expected code, tag and template.
 * The panel update it reads arrives through the selection watcher rather than from the selection
 * call itself.
 */
using Microsoft.Office.Interop.Word;
using System;

namespace MsLily
{
    public sealed partial class MsLilyAddIn
    {
        /* *****************************************************
         *  MsLily methods - DND support  *
         ********************************************************/

        public bool Find_CodeForImage(string tag, string srcDocGUID, ref string code)
        {
            // Each panel is asked in turn; the first one whose Read_CodeFromDocVar succeeds ends
            // the search, having filled code. If none matches, the method logs the tag and returns
            // false.
            foreach (MsLilyDoc docpanel in docpanels)
            {
                if(docpanel.Read_CodeFromDocVar(tag, srcDocGUID, ref code))
                {
                    Log(LogLevels.CopyCutPaste, "Find_CodeForImage() found matching code for DND image; found in another open document");
                    return true;
                }
            }
            Log(LogLevels.CopyCutPaste, "Find_CodeForImage() could not find matching code for " + tag);
            return false;
        }
        public bool CheckPanelCount()
        {
            // True when there are exactly as many panels as open documents; it does not check
            // which panel belongs to which document.
            return (docpanels.Count == Application.Documents.Count);
        }

        private bool Test_ValidateImage(MsLilyDoc docpanel, InlineShape ish, string simplecode, string advcode, string staffsize = "22")
        {

            Log(LogLevels.Testing, "  Test_ValidateImage() begins");
            // begin test: see if image is valid MsLily image
            Range insertionrange = docpanel.Doc.Range(0, 0);
            insertionrange.Select(); // ensures no images are in selection
            // The reset runs with the caret at position 0, so no image is selected and the panel
            // should return to the defaults checked next.
            Log(LogLevels.Testing, "  MsLilyDoc::OnButtonReset()" );
            docpanel.panelControls.OnButtonReset(null, null); // should reset intercontrol values to default

            // Precondition: after the reset, the editors must show the default simple template and
            // advanced wrapper, and the combobox the default staff size. Otherwise the selected
            // image's code could not be told apart from leftovers, so the test stops.
            if (!docpanel.textboxCode.Text.Contains(msl_LyTemplate_Simple) || !docpanel.textboxAdvCode.Text.Contains(msl_DefaultAdvancedWrapper) || !string.Equals(docpanel.comboboxStaffSize.SelectedItem.ToString(), msl_LyDefaultStaffSize.ToString()))
            {
                Log(LogLevels.Testing, "  failed: MsLilyDoc::OnButtonReset() did not place default code as expected. Cannot test image.");
                Log(LogLevels.Testing, "  textboxCode contains: [" + docpanel.textboxCode.Text + "]");
                Log(LogLevels.Testing, "  textboxAdvCode contains: [" + docpanel.textboxAdvCode.Text + "]");
                Log(LogLevels.Testing, "  comboboxStaffSize contains: [" + docpanel.comboboxStaffSize.SelectedItem.ToString() + "], expected " + msl_LyDefaultStaffSize);
                return false;
            }

            Log(LogLevels.Testing, "  selecting image via InlineShape.Select() (triggers MsLilyDoc::OnSelectionChange())");
            ish.Select();
            // The path from a selection to the panel shown in these files runs through the
            // selection watcher's event, so the check pauses 200 ms before reading the editors.
            System.Threading.Thread.Sleep(200);
            // The image's simple code must come back into the editor exactly, character for
            // character.
            if (!string.Equals(docpanel.textboxCode.Text, simplecode))
            {
                Log(LogLevels.Testing, "  failed: on InlineShape.Select(), textboxCode.Text did not become expected value.");
                Log(LogLevels.Testing, "  original code: [" + simplecode + "] " + simplecode.Length + " chars" + NL + "  post-insertion code: [" + docpanel.textboxCode.Text + "] " + docpanel.textboxCode.Text.Length + " chars");
                return false;
            }
            Log(LogLevels.Testing, "  check image tag, image variable");
            // The tag must not be empty. With alt-text naming it must also contain
            // msl_VarAltTextHead and this document's GUID; otherwise it must contain
            // msl_VarNameHead.
            string tag = docpanel.GetImgTag(ish);
            string val = docpanel.GetVarValue(tag);
            if (tag.Length == 0)
            {
                Log(LogLevels.Testing, "  failed: on MsLilyDoc::GetVarValue(string tag).");
                Log(LogLevels.Testing, "  imgtag is empty");
                return false;
            }
            if (AltTextNaming)
            {
                if (!tag.Contains(msl_VarAltTextHead))
                {
                    Log(LogLevels.Testing, "  failed: on MsLilyDoc::GetVarValue(string tag).");
                    Log(LogLevels.Testing, "  imgtag does not contain msl_VarAltTextHead: [" + tag + "]");
                    return false;
                }
                if (!tag.Contains(docpanel.DocGUID))
                {
                    Log(LogLevels.Testing, "  failed: on MsLilyDoc::GetVarValue(string tag).");
                    Log(LogLevels.Testing, "  DocGUID is [" + docpanel.DocGUID + "]");
                    Log(LogLevels.Testing, "  imgtag does not contain DocGUID: [" + tag + "]");
                    return false;
                }
            }
            else
            {
                if (!tag.Contains(msl_VarNameHead))
                {
                    Log(LogLevels.Testing, "  failed: on MsLilyDoc::GetVarValue(string tag).");
                    Log(LogLevels.Testing, "  imgtag does not contain msl_VarNameHead: [" + tag + "]");
                    return false;
                }
            }

            string staffstring = "";
            // On #(set-global-staff-size 22) the match is set-global-staff-size 22, and the text
            // after its last space is 22. A match with no space leaves staffstring empty, so the
            // combobox check below fails.
            System.Text.RegularExpressions.Regex re = new System.Text.RegularExpressions.Regex(@"set-global-staff-size\s*\d*");
            System.Text.RegularExpressions.Match m = re.Match(docpanel.textboxAdvCode.Text);
            if (m.Success && System.Linq.Enumerable.Contains(m.Value, ' '))
            {
                staffstring = m.Value.Substring(m.Value.LastIndexOf(' ') + 1);
                staffstring = staffstring.Trim();
            }
            // The size written in the advanced code must equal the text shown in the combobox.
            if (staffstring != docpanel.comboboxStaffSize.SelectedItem.ToString())
            {
                Log(LogLevels.Testing, "  failed: on image select, comboboxStaffSize was not updated.");
                Log(LogLevels.Testing, "  in code: [" + staffstring + "] " + msl_LyTemplate_SimpleSnippetWrapper.Length + NL + "  combobox reads: [" + docpanel.comboboxStaffSize.SelectedItem.ToString());
                return false;
            }
            // The matched text must end with the expected size, e.g. 10 for a test image inserted
            // at staff size 10.
            if (!m.Value.EndsWith(staffsize))
            {
                Log(LogLevels.Testing, "  failed: comboboxStaffSize was updated, but value is not as expected.");
                Log(LogLevels.Testing, "  staff size from textboxAdvCode: [" + m.Value + "]");
                Log(LogLevels.Testing, "  staff size expected at end: [" + staffsize + "]");
                return false;
            }
            // dynamic line-width can be slightly nondeterministic, as the insertion command may not include a final newline
            // we'll replace the keyword with a constant representing msl_LyDefaultEditorLineWidth_mm showing up in Insert code
            string tmpwidthtest = docpanel.textboxAdvCode.Text;
            // 22 is the length of MsLilyDynamicLineWidth, so dynlw_end points just past the
            // keyword and one newline. The span from line-width = up to there is rebuilt as the
            // keyword line followed by NL.
            int dynlw_start = tmpwidthtest.IndexOf("line-width = ");
            int dynlw_end = tmpwidthtest.IndexOf("MsLilyDynamicLineWidth") + 22 + NL.Length;
            tmpwidthtest = docpanel.textboxAdvCode.Text.Substring(0, dynlw_start) + msl_KeywordDynamicLineWidth + NL + docpanel.textboxAdvCode.Text.Substring(dynlw_end);
            // The staff size is set back to the default, e.g. 10 becomes the 22 that LoadSettings
            // sets, so the text can be compared with the unmodified wrapper.
            tmpwidthtest = tmpwidthtest.Replace("set-global-staff-size " + staffsize, "set-global-staff-size " + msl_LyDefaultStaffSize );
            // After both rewrites, the advanced code must equal
            // msl_LyTemplate_SimpleSnippetWrapper exactly.
            if (!string.Equals(tmpwidthtest, msl_LyTemplate_SimpleSnippetWrapper))
            {
                Log(LogLevels.Testing, "  failed: on InlineShape.Select(), textboxAdvCode.Text did not become expected value.");
                Log(LogLevels.Testing, "  template: [" + msl_LyTemplate_SimpleSnippetWrapper + "] " + msl_LyTemplate_SimpleSnippetWrapper.Length + " chars" + NL + "  post-insertion code: [" + tmpwidthtest + "] " + tmpwidthtest.Length + " chars");
                return false;
            }
            Log(LogLevels.Testing, "  Test_ValidateImage() passed!");
            return true;
        }


        private bool Test_InsertInlineShapeAtEnd(MsLilyDoc docpanel, string testimgcode="", string testimgstaffsize="")
        {

            Log(LogLevels.Testing, "  Test_InsertNewImageAtEnd() begins.");            // prepare code to test:
            // Empty arguments fall back to code c1 d1 e1 at staff size 10.
            if (string.IsNullOrEmpty(testimgcode))
            {
                testimgcode = "c1 d1 e1";
            }
            if (string.IsNullOrEmpty(testimgstaffsize))
            {
                testimgstaffsize = "10";
            }

            // advance caret to end of docpanel.Doc:
            Log(LogLevels.Testing, "  advancing range to end of document text.");
            // Range(1,1), moved to the end of its paragraph, lands at the end of the first
            // paragraph, which in these tests is the end of the inserted line of text.
            Range r = docpanel.Doc.Range(1, 1);
            r.EndOf(WdUnits.wdParagraph, WdMovementType.wdMove);
            r.Select();

            Log(LogLevels.Testing, "  insert MsLilyImage (MsLilyDoc::OnPanelButtonInsert())");
            docpanel.comboboxStaffSize.SelectAll();
            docpanel.comboboxStaffSize.Text = testimgstaffsize;
            docpanel.textboxCode.Text = testimgcode;
            // The code is read back from the textbox, so later comparisons use the text as the
            // control stores it rather than as it was assigned.
            testimgcode = docpanel.textboxCode.Text;
            // OnPanelButtonInsert reports success as a bool; false ends the test here.
            if(!docpanel.OnPanelButtonInsert())
            {
                Log(LogLevels.Testing, "  failed: MsLilyDoc::OnPanelButtonInsert() failed.");
                return false;
            }
            // InlineShapes is 1-based, so index newcount is the last image in the document; this
            // picks the new image only when it lands after every other image.
            int newcount = docpanel.Doc.InlineShapes.Count;
            if(!Test_ValidateImage(docpanel, docpanel.Doc.InlineShapes[newcount], testimgcode, msl_DefaultAdvancedWrapper, testimgstaffsize))
            {
                Log(LogLevels.Testing, "  failed: inserted InlineShape failed validity test.");
                return false;
            }
            Log(LogLevels.Testing, "  Test_InsertNewImageAtEnd() ends.");
            return true;
        }
        private bool Test_InsertNewImage()
        {
            Log(LogLevels.Testing, "Test_InsertNewImage() begins.");
            // insert features to test
            //  - new image at end of text
            //  - insert image between text

            Log(LogLevels.Testing, "  opening new doc");
            // Opens a visible blank document; its panel is then looked up in docpanels by
            // comparing Doc.
            Document newDoc = Application.Documents.Add( Type.Missing, false, WdNewDocumentType.wdNewBlankDocument, true ); // visible=true

            // find panel attached to new doc:
            MsLilyDoc newDocPanel = null;
            Log(LogLevels.Testing, "  getting attached panel");
            foreach (MsLilyDoc panel in docpanels)
            {
                if(panel.Doc == newDoc)
                {
                    newDocPanel = panel;
                    break;
                }
            }
            if (newDocPanel == null) { Log(LogLevels.Testing, "  failed: could not find panel attached to new document."); return false; }

            // first, insert some text into the new document:
            Log(LogLevels.Testing, "  inserting test text.");
            // The line of text goes in at the very start of the blank document.
            newDocPanel.Doc.Range(0,0).InsertAfter("First line of text." + NL ); Log(LogLevels.Testing, "  select first line of text");
            Range r;
            r = newDocPanel.Doc.Range(1, 1);
            r.EndOf(WdUnits.wdParagraph, WdMovementType.wdMove);
            r.Select();
            // The image goes in at the end of the first paragraph, with code c1 at staff size 10.
            if (!Test_InsertInlineShapeAtEnd(newDocPanel,"c1","10")) { return false; }
            Log(LogLevels.Testing, "  select end of text, insert text");
            r.EndOf(WdUnits.wdParagraph, WdMovementType.wdMove);
            r.Select();
            // Appends a second line of text right after the first image.
            newDocPanel.Doc.InlineShapes[1].Range.InsertAfter(NL + "Second line of text." + NL);
            Log(LogLevels.Testing, "  discarding document");
            // The test document is closed without saving.
            newDoc.Close(WdSaveOptions.wdDoNotSaveChanges);

            Log(LogLevels.Testing, "Test_InsertNewImage() ends - all passed!");
            return true;
        }


        private bool Test_CopyCutPasteLocal()
        {
            // CopyCut/Paste features to test:
            string imgcode = "c1";
            // Staff size given to the insert and expected back from every validated paste.
            string staffsize = "10";
            Log(LogLevels.Testing, "Test_CopyCutPasteLocal() begins.");

            // first, setup the test:
            Log(LogLevels.Testing, "  opening new doc");
            Document newDoc = Application.Documents.Add( Type.Missing, false, WdNewDocumentType.wdNewBlankDocument, true ); // visible=true

            // find panel attached to new doc:
            MsLilyDoc newDocPanel = null;
            Log(LogLevels.Testing, "  getting attached panel");
            foreach (MsLilyDoc panel in docpanels)
            {
                if(panel.Doc == newDoc)
                {
                    newDocPanel = panel;
                    break;
                }
            }
            if (newDocPanel == null) { Log(LogLevels.Testing, "  failed: could not find panel attached to new document."); return false; }

            // first, insert some text into the new document:
            Log(LogLevels.Testing, "  inserting test text.");
            newDocPanel.Doc.Range(0, 0).InsertAfter("First line of text." + NL); Log(LogLevels.Testing, "  select first line of text");
            Range r;
            r = newDocPanel.Doc.Range(1, 1);
            r.EndOf(WdUnits.wdParagraph, WdMovementType.wdMove);
            r.Select();
            if (!Test_InsertInlineShapeAtEnd(newDocPanel, imgcode, staffsize)) { return false; }
            Log(LogLevels.Testing, "  select end of text, insert text");
            r.EndOf(WdUnits.wdParagraph, WdMovementType.wdMove);
            r.Select();
            newDocPanel.Doc.InlineShapes[1].Range.InsertAfter(NL + "Second line of text." + NL);

            string buftest;
            string buftag, bufvar, bufcode;
            bool hastag;
            // copy image
            Log(LogLevels.Testing, "  copy image (MsLilyDoc::CopyCutSelected_EXPERIMENTAL())");
            newDocPanel.Doc.InlineShapes[1].Select();
            // Copies through the panel's own command. Afterwards clipbuf must hold ImgCount 1 and,
            // under the image's tag, the same text as the document variable for that tag.
            newDocPanel.CopyCutSelected_EXPERIMENTAL(false); // cut == false
            // check clipbuf content
            Log(LogLevels.Testing, "  check clipbuf content");
            buftest = "";
            // TryGetValue leaves buftest null when ImgCount is missing, and that fails the check
            // as well.
            clipbuf.TryGetValue("ImgCount", out buftest);
            if (buftest != "1") { Log(LogLevels.Testing, "  failed: on InlineShape.Select(), clipbuf contains " + buftest + " entries instead of one."); return false; }
            // check image, tag, variable
            buftag = newDocPanel.GetImgTag(newDocPanel.Doc.InlineShapes[1]);
            bufvar = newDocPanel.GetVarValue(buftag);
            bufcode = "";
            hastag = clipbuf.TryGetValue(buftag, out bufcode);
            if (!hastag || bufcode != bufvar)
            {
                Log(LogLevels.Testing, "  failed: on InlineShape.Select(), clipbuf doesn't contain expected value");
                Log(LogLevels.Testing, "  imgtag: [" + buftag + "]" + NL + "clibpuf code: [" + bufcode + "] " + bufcode.Length + " chars"  + NL + "  imgvar value: [" + bufvar + "] " + bufvar.Length + " chars");
                return false;
            }
            // paste image (VSTO Command: Selection.Paste())
            Log(LogLevels.Testing, "  paste image (VSTO Paste: Selection.Paste())");
            r = newDocPanel.Doc.Range(1, 1);
            r.EndOf(WdUnits.wdParagraph, WdMovementType.wdMove);
            // Range.Paste is used without moving the selection. The image count must rise from 1
            // to 2, and the pasted copy at index 2 must validate like the original.
            r.Paste();
            if(newDocPanel.Doc.InlineShapes.Count != 2) { Log(LogLevels.Testing, "  failed: on Doc.Range().Paste() - shape was not pasted into doc as expected."); return false; }
            if (!Test_ValidateImage(newDocPanel, newDocPanel.Doc.InlineShapes[2], imgcode, "", staffsize)) { return false; }

            // copy image (Ribbon Command: Copy)
            Log(LogLevels.Testing, "  copy image (Ribbon: Copy)");
            newDocPanel.Doc.InlineShapes[1].Select();
            // Repeats the copy check through Word's built-in Copy command; after Select and Paste,
            // the count must reach 3.
            Application.CommandBars.ExecuteMso("Copy");
            // check clipbuf content
            Log(LogLevels.Testing, "  check clipbuf content");
            clipbuf.TryGetValue("ImgCount", out buftest);
            if (buftest != "1") { Log(LogLevels.Testing, "  failed: on InlineShape.Select(), clipbuf contains " + buftest + " entries instead of one."); return false; }
            // check image, tag, variable
            buftag = newDocPanel.GetImgTag(newDocPanel.Doc.InlineShapes[1]);
            bufvar = newDocPanel.GetVarValue(buftag);
            bufcode = "";
            hastag = clipbuf.TryGetValue(buftag, out bufcode);
            if (!hastag || bufcode != bufvar)
            {
                Log(LogLevels.Testing, "  failed: on InlineShape.Select(), clipbuf doesn't contain expected value");
                Log(LogLevels.Testing, "  imgtag: [" + buftag + "]" + NL + "clibpuf code: [" + bufcode + "] " + bufcode.Length + " chars" + NL + "  imgvar value: [" + bufvar + "] " + bufvar.Length + " chars");
                return false;
            }
            // paste image (Ribbon Command: Paste)
            Log(LogLevels.Testing, "  paste image (Ribbon: Paste)");
            r = newDocPanel.Doc.Range(1, 1);
            r.EndOf(WdUnits.wdParagraph, WdMovementType.wdMove);
            r.Select();
            Application.CommandBars.ExecuteMso("Paste");
            if (newDocPanel.Doc.InlineShapes.Count != 3) { Log(LogLevels.Testing, "  failed: on Ribbon Button Paste - shape was not pasted into doc as expected."); return false; }
            if (!Test_ValidateImage(newDocPanel, newDocPanel.Doc.InlineShapes[3], imgcode, "", staffsize)) { return false; }

            // cut image
            Log(LogLevels.Testing, "  cut image (MsLilyDoc::CopyCutSelected_EXPERIMENTAL())");
            // The count is saved first. A cut removes one image and the paste adds one back, so
            // the total must then equal the saved value.
            int imgcount = newDocPanel.Doc.InlineShapes.Count;
            newDocPanel.Doc.InlineShapes[1].Select();
            // The tag is read before the cut takes the image away.
            buftag = newDocPanel.GetImgTag(newDocPanel.Doc.InlineShapes[1]);
            newDocPanel.CopyCutSelected_EXPERIMENTAL( true); // cut == true
            // check clipbuf content
            Log(LogLevels.Testing, "  check clipbuf content");
            clipbuf.TryGetValue("ImgCount", out buftest);
            if (buftest != "1") { Log(LogLevels.Testing, "  failed: on InlineShape.Select(), clipbuf contains " + buftest + " entries instead of one."); return false; }
            // check image, tag, variable
            bufvar = newDocPanel.GetVarValue(buftag);
            bufcode = "";
            hastag = clipbuf.TryGetValue(buftag, out bufcode);
            if (!hastag || bufcode != bufvar)
            {
                Log(LogLevels.Testing, "  failed: on InlineShape.Select(), clipbuf doesn't contain expected value");
                Log(LogLevels.Testing, "  imgtag: [" + buftag + "]" + NL + "clibpuf code: [" + bufcode + "] " + bufcode.Length + " chars" + NL + "  imgvar value: [" + bufvar + "] " + bufvar.Length + " chars");
                return false;
            }
            // paste image (VSTO Command: Selection.Paste())
            Log(LogLevels.Testing, "  attempting paste (VSTO Paste: Selection.Paste())");
            r = newDocPanel.Doc.Range(1, 1);
            r.EndOf(WdUnits.wdParagraph, WdMovementType.wdMove);
            r.Paste();
            if (newDocPanel.Doc.InlineShapes.Count != imgcount) { Log(LogLevels.Testing, "  failed: on Doc.Range().Paste() - shape was not cut/pasted into doc as expected."); Log(LogLevels.Testing, "  imgcount is, expected: " + newDocPanel.Doc.InlineShapes.Count + ", " + imgcount); return false; }
            if (!Test_ValidateImage(newDocPanel, newDocPanel.Doc.InlineShapes[2], imgcode, "", staffsize)) { return false; }

            // cut image (Ribbon)
            Log(LogLevels.Testing, "  cut image (Ribbon: Cut)");
            imgcount = newDocPanel.Doc.InlineShapes.Count;
            newDocPanel.Doc.InlineShapes[1].Select();
            // As with the panel's cut, the tag is read before Word's Cut removes the image.
            buftag = newDocPanel.GetImgTag(newDocPanel.Doc.InlineShapes[1]);
            Application.CommandBars.ExecuteMso("Cut");
            // check clipbuf content
            Log(LogLevels.Testing, "  check clipbuf content");
            clipbuf.TryGetValue("ImgCount", out buftest);
            if (buftest != "1") { Log(LogLevels.Testing, "  failed: on InlineShape.Select(), clipbuf contains " + buftest + " entries instead of one."); return false; }
            // check image, tag, variable
            bufvar = newDocPanel.GetVarValue(buftag);
            bufcode = "";
            hastag = clipbuf.TryGetValue(buftag, out bufcode);
            if (!hastag || bufcode != bufvar)
            {
                Log(LogLevels.Testing, "  failed: on InlineShape.Select(), clipbuf doesn't contain expected value");
                Log(LogLevels.Testing, "  imgtag: [" + buftag + "]" + NL + "clibpuf code: [" + bufcode + "] " + bufcode.Length + " chars" + NL + "  imgvar value: [" + bufvar + "] " + bufvar.Length + " chars");
                return false;
            }
            // paste image (Ribbon Command: Paste)
            Log(LogLevels.Testing, "  attempting paste (VSTO Paste: Selection.Paste())");
            r = newDocPanel.Doc.Range(1, 1);
            r.EndOf(WdUnits.wdParagraph, WdMovementType.wdMove);
            // Here the range is selected and ExecuteMso Paste inserts at the selection, while the
            // panel's own cut above used Range.Paste.
            r.Select();
            Application.CommandBars.ExecuteMso("Paste");
            if (newDocPanel.Doc.InlineShapes.Count != imgcount) { Log(LogLevels.Testing, "  failed: on Ribbon Button Paste - shape was not cut/pasted into doc as expected."); Log(LogLevels.Testing, "  imgcount is, expected: " + newDocPanel.Doc.InlineShapes.Count + ", " + imgcount); return false; }
            // After each cut and paste, the pasted image is expected at index 2 and is validated
            // there.
            if (!Test_ValidateImage(newDocPanel, newDocPanel.Doc.InlineShapes[2], imgcode, "", staffsize)) { return false; }

            // discard doc
            Log(LogLevels.Testing, "  discarding document");
            newDoc.Close(WdSaveOptions.wdDoNotSaveChanges);

            Log(LogLevels.Testing, "Test_CopyCutPasteLocal() ends - all passed!");
            return true;
        }

        public bool Test_Insert30Images()
        {
            // run us manually - we dup the current document and spam from there
            // might want to set DisableHandlerSelectionChange = true; -> to avoid cross-effects during test

            Document DupDoc;
            // Uses the active document, or a new one when none is open, and inserts twelve images
            // with random code. The time each insert took is written after the selection.
            MsLilyDoc DupDocPanel = null;

            if (Application.Documents.Count < 1)
            {
                DupDoc = Application.Documents.Add( Type.Missing, false, WdNewDocumentType.wdNewBlankDocument, true ); // visible=true
            } else
            {
                DupDoc = Application.ActiveDocument;
            }
            
            
            // find panel attached to new doc:
            Log(LogLevels.Testing, "  getting attached panel");
            foreach (MsLilyDoc panel in docpanels)
            {
                if(panel.Doc == DupDoc)
                {
                    DupDocPanel = panel;
                    break;
                }
            }
            // The loop needs a panel to drive; without one the test stops before inserting
            // anything.
            if (DupDocPanel == null) { Log(LogLevels.Testing, "ERROR: created new doc, but couldn't find attached panel. Halting."); return false; }

            string lilycodebits = "abcdefg";
            System.Random random = new System.Random();
            // Selection events are dropped for the whole run, so Handler_SelectionChange does not
            // act on each insert.
            DisableHandlerSelectionChange = true;
            for (int i = 0; i < 12; i++)
            {
                System.Diagnostics.Stopwatch bench = new System.Diagnostics.Stopwatch();
                bench.Start();
                string testncode = "";
                for (int j = 0; j < 4; j++)
                {
                    // random.Next(7) gives 0 to 6, one letter of abcdefg, so each code is four
                    // quarter notes such as c4 e4 a4 d4, with a trailing space.
                    testncode += lilycodebits.Substring(random.Next(7), 1) + "4 ";
                }
                DupDocPanel.textboxCode.Text =  testncode;
                DupDocPanel.OnPanelButtonInsert();
                bench.Stop();
                // Writes this insert's elapsed milliseconds and a newline after the current
                // selection.
                Application.Selection.InsertAfter(" " + bench.ElapsedMilliseconds + "ms" + Environment.NewLine);
            }
            DisableHandlerSelectionChange = false;
            return true;
        }
    }
}
