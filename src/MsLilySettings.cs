/*
 * A settings form that copies the add-in's settings into its controls, lets the user edit them,
 * and on Apply writes them back to the add-in and dispatches a panel refresh. The constructor runs
 * in a fixed order: take the add-in object, build the controls, load their values, create the
 * DisplayTools helper, then recompute every position and size with DoDynamicLayout. Each Layout
 * method moves a cursor point down and across a page, so each control's place depends on the
 * controls placed before it. The Logs and Debug buttons forward to add-in methods or Dispatcher
 * messages. Cancel reloads the stored values, so unapplied edits are lost.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Diagnostics;

namespace MsLily {

    public partial class MsLilySettings : System.Windows.Forms.Form
    {
        #region member variables
        /// <summary>
        /// Helper used by every layout method to turn spacingUnit into pixels. It is null until the
        /// constructor assigns it, after LoadSettings, so no layout method may run before that.
        /// </summary>
        private DisplayTools display;
        /// <summary>
        /// The add-in instance that every setting is read from in LoadSettings and written back to
        /// in buttonSettingsApply_Click. It also receives all log calls from this form.
        /// </summary>
        private MsLilyAddIn MSL;
        /// <summary>
        /// Base spacing step passed to display.CmToPixels. Layouts scale it, as in spacingUnit *
        /// 200f for the tab control width, or shift the converted pixel amount, so spacingAmount
        /// &lt;&lt; 2 means four steps.
        /// </summary>
        private float spacingUnit = 0.1f;
        #endregion

        #region constructor/destructor

        public MsLilySettings()
        {
            // This must be assigned before LoadSettings, which reads every value from it.
            MSL = Globals.MsLilyAddIn;
            InitializeComponent();
            // Values load before layout because LoadSettings sets the sample textbox font.
            // LayoutTabSettingsEditor then sizes that box from its PreferredSize, which depends on
            // the font.
            LoadSettings();
            display = new DisplayTools();
            // The layout needs display, so it can only run after the line above.
            DoDynamicLayout();
            // hide the Variables and Wrappers tabs for now
            this.tabControlSettings.TabPages.Remove(this.tabSettingsVariables);
            // Removing a page only drops it from the tab strip. Its controls still exist and were
            // already sized by LayoutTabSettingsTemplates and LayoutTabVariables in
            // DoDynamicLayout.
            this.tabControlSettings.TabPages.Remove(this.tabSettingsWrappers);
        }

        /// <summary>
        /// Copies each add-in setting into its control. It runs from the constructor and again from
        /// Cancel. The int settings convert implicitly to decimal for the NumericUpDown controls,
        /// and Value throws ArgumentOutOfRangeException outside each control's range: resolution
        /// 50–1200, staff size 6–72, tab size 2–8.
        /// </summary>
        private void LoadSettings()
        {
            // note: msl.msl_LyResolution and msl_TabSize is an (int), 
            //  but Numeric Up Down controls require a decimal object!!!
            textboxLyExe.Text = MSL.msl_LyExe;
            numericImageRes.Value = MSL.msl_LyResolution;
            textboxLyArgs.Text = MSL.msl_LyArgs;
            checkboxVisibleDocLinks.Checked = MSL.msl_VisibleDocLinks;
            textboxLyLinkLearning.Text = MSL.msl_LyLinkLearning;
            textboxLyLinkReference.Text = MSL.msl_LyLinkReference;
            // The transparency option is kept as a string, not a bool. Any non-empty value means
            // checked and an empty one means unchecked, which matches what Apply stores.
            if (MSL.msl_LyTransparentPNG.Length > 0) { checkboxTransparentPNG.Checked = true; }
            else { checkboxTransparentPNG.Checked = false; }
            checkboxVisibleOnStartup.Checked = MSL.msl_VisibleOnStartup;
            textboxEditorSampleText.ForeColor = MSL.msl_EditorForeColor;
            textboxEditorSampleText.BackColor = MSL.msl_EditorBackColor;
            textboxEditorSampleText.Font = MSL.msl_EditorFont;
            // A fixed LilyPond-style line, so the chosen font and colours can be previewed on
            // realistic input.
            textboxEditorSampleText.Text =
                @"a4-. _\markup { Sample Text } b8 ( c-. ) e2-> ";
            numericDefaultStaffSize.Value = MSL.msl_LyDefaultStaffSize;
            numericTabSize.Value = MSL.msl_TabSize;
            checkboxDefaultCrop.Checked = MSL.msl_CropImages;
            checkboxDefaultPageAttach.Checked = MSL.msl_AttachToPage;
            checkboxDefaultAdvTab.Checked = MSL.msl_ShowAdvancedEditor;
            // Turns the stored enum back into a list index by keyword search; see the
            // int-returning overload below.
            listboxUpgradeData.SelectedIndex = ConvertUserDataUpgradePreference(MSL.msl_UserDataUpgradePreference);
            // A one-time copy of the log; after this the text changes only through UpdateLog.
            textboxLog.Text = Globals.MsLilyAddIn.GetLog();
            LoadLogLevelsIntoCheckbox();
        }

        /// <summary>
        /// For various reasons, sometimes the listbox indexing is different from the
        /// constants it controls.
        /// </summary>
        /// <param name="selection">an integer from the 'listboxUpgradeData' SelectedIndex</param>
        /// <returns>a doc upgrade preference enum from MsLily.msl_UserDataUpgradePreference</returns>
        private DocDataUpgradePreference ConvertUserDataUpgradePreference(int selection)
        {
            // Ask is the fallback. It is returned for a negative index, for example -1 when
            // nothing is selected, and for any item whose text matches neither keyword.
            DocDataUpgradePreference pref = DocDataUpgradePreference.Ask;
            if (selection >= 0)
            {
                // Reads the item's display text rather than trusting its position, so the mapping
                // keeps working if the items are reordered.
                string item = listboxUpgradeData.GetItemText(listboxUpgradeData.Items[selection]);
                // Substrings decide the result: "never upgrade" contains "ever" and becomes
                // NeverUpgrade, "always upgrade" contains "lways" and becomes AlwaysUpgrade, and
                // "ask what to do" contains neither and stays Ask.
                if (item.Contains("ever")) { pref = DocDataUpgradePreference.NeverUpgrade; }
                else if (item.Contains("lways")) { pref = DocDataUpgradePreference.AlwaysUpgrade; }
            }
            return pref;
        }

        /// <summary>
        /// The reverse of the overload above: it picks a search keyword for the enum value and
        /// finds the first item whose text begins with it.
        /// </summary>
        private int ConvertUserDataUpgradePreference(DocDataUpgradePreference pref)
        {
            string searchFor="";
            switch (pref)
            {
                case DocDataUpgradePreference.AlwaysUpgrade:
                    searchFor = "always";
                    break;
                case DocDataUpgradePreference.NeverUpgrade:
                    searchFor = "never";
                    break;
                default:
                    searchFor = "ask";
                    break;
            }
            // ListBox.FindString matches a case-insensitive prefix, so with the designer items
            // "always" finds index 2, "never" index 1 and "ask" index 0.
            int i = listboxUpgradeData.FindString(searchFor);
            // A keyword with no match (-1) falls back to the first item, so SelectedIndex is never
            // set to -1 here.
            if (i < 0) { i = 0; }
            return i;
        }


        /// <summary>
        /// Just need a little special attention here
        /// </summary>
        private void LoadLogLevelsIntoCheckbox()
        {
            // Enum.GetNames and Enum.GetValues return members in the same order, so item index ind
            // in the list matches the ind-th value in the loop below.
            string[] names = Enum.GetNames(typeof(LogLevels));
            checkedListBoxLogLevels.Items.AddRange(names);
            LogLevels logLev = MSL.LogLevel;
            int ind = 0;
            foreach (LogLevels tempLev in Enum.GetValues(typeof(LogLevels)))
            {
                // A flags test: an item is checked when any of its bits are set in the current
                // level. For example, a level of WindowSettings|Exception checks those two items.
                // A member whose value is zero can never pass this test.
                if ((logLev & tempLev) != 0)
                {
                    checkedListBoxLogLevels.SetItemChecked(ind, true);
                }
                ind++;
            }
            // The click handler is attached after the initial checks are set, so loading the
            // current state does not trigger it.
            checkedListBoxLogLevels.Click += new EventHandler(this.checkedListBoxLogLevels_Click);
        }

        /// <summary>
        /// Rebuilds the whole level from the checkboxes each time, OR-ing the values of every
        /// checked item onto Off. It applies the result to the add-in at once, without waiting for
        /// Apply, so neither Cancel nor Apply affects it.
        /// </summary>
        private void checkedListBoxLogLevels_Click(object sender, EventArgs e)
        {
            MSL.Log(LogLevels.Default, "checkedListBoxLogLevels_Click() runs");
            LogLevels newLev = LogLevels.Off;
            int ind = 0;
            foreach (LogLevels tempLev in Enum.GetValues(typeof(LogLevels)))
            {
                // Relies on the same index-to-value pairing used when the list was filled in
                // LoadLogLevelsIntoCheckbox.
                if (checkedListBoxLogLevels.GetItemChecked(ind))
                    { newLev |= tempLev; }
                ind++;
            }
            MSL.LogLevel = newLev;
            MSL.Log(LogLevels.Default, "checkedListBoxLogLevels_Click() ends [newlev = " + newLev);
        }

        #endregion

        #region methods

        /// <summary>
        /// Places the tab control one step in and two steps down and sizes it to 200 × 130 steps.
        /// Every page is then given the tab control's client area minus padding on both sides. Each
        /// page layout reads its page's Size, so this must run before them.
        /// </summary>
        private void LayoutTabControlSettings()
        {
            try {
                Point pt = new Point(display.CmToPixels(spacingUnit), display.CmToPixels(spacingUnit) * 2);
                tabControlSettings.Location = pt;
                // too small:
                int newWidth = display.CmToPixels(spacingUnit * 200f);
                int newHeight = display.CmToPixels(spacingUnit * 130f);
                Size newSize = new Size(newWidth, newHeight);
                tabControlSettings.Size = newSize;
                MSL.Log(LogLevels.WindowSettings,
                  "LayoutTabControlSettings(): tabControlSettings is at ("
                  + tabControlSettings.Location.X + "," + tabControlSettings.Location.Y
                  + ") with ClientSize ("
                  + tabControlSettings.ClientSize.Width + "x"
                  + tabControlSettings.ClientSize.Height + ")");
                // surprisingly, the next two lines report "Padding" as only 3, despite
                // an apparently wider area...
                newSize.Width = tabControlSettings.ClientSize.Width
                              - (tabControlSettings.Padding.X << 1);
                // Padding is doubled with << 1 to cover both sides. For example, a 549 × 503
                // client area with padding (6,3) gives pages of 537 × 497.
                newSize.Height = tabControlSettings.ClientSize.Height
                               - (tabControlSettings.Padding.Y << 1);
                // Now apply the calculations to each of the individual tabs too.
                tabSettingsLilyPond.Size = tabSettingsEditor.Size 
                 = tabSettingsWrappers.Size = tabSettingsVariables.Size
                 = tabSettingsLog.Size = newSize;
            } catch (Exception ex) {
                // Layout failures are logged, not rethrown, so one failing layout does not stop
                // the remaining steps in DoDynamicLayout.
                MSL.Log(LogLevels.WindowSettings, "Exception in LayoutTabControlSettings(): " + ex.Message);
            }
        }

        /// <summary>
        /// Puts Apply, Cancel and Revert to Defaults in a row one step below the tab control.
        /// Cancel sits one step after Apply and Revert five steps after Cancel. It reads the tab
        /// control's final bounds, so it must run after LayoutTabControlSettings.
        /// </summary>
        private void LayoutButtons()
        {
            try {
                Point pt = new Point(tabControlSettings.Location.X,
                    tabControlSettings.Location.Y + tabControlSettings.Height + display.CmToPixels(spacingUnit));
                buttonSettingsApply.Location = pt;
                pt.X = pt.X + buttonSettingsApply.Size.Width + display.CmToPixels(spacingUnit);
                buttonSettingsCancel.Location = pt;
                pt.X = pt.X + buttonSettingsCancel.Size.Width + display.CmToPixels(spacingUnit * 5.0f);
                buttonSettingsRevertToDefaults.Location = pt;
            } catch (Exception ex) {
                MSL.Log(LogLevels.WindowSettings, "Exception in LayoutButtons(): " + ex.Message);
            }
        }

        // In the tabSetupLilyPond tabPage:
        private void LayoutLyTab()
        {
            // Lays out the LilyPond page top-down with a moving point pt. Text fields stretch to
            // the page's right edge less one step, so the page Size set by
            // LayoutTabControlSettings must already be in place.
            try {
                int spacingAmount = display.CmToPixels(spacingUnit);
                Point pt = new Point(spacingAmount, spacingAmount << 2);
                labelSettingsLyExe.Location = pt;
                pt.Y = pt.Y + labelSettingsLyExe.Height + spacingAmount;
                buttonSettingsFileBrowse.Location = pt;
                pt.X = pt.X + buttonSettingsFileBrowse.Size.Width + spacingAmount;
                // Centres the textbox on the button by shifting it down half the height difference
                // (>> 1). A 27-pixel button and a 19-pixel box give an offset of 4.
                pt.Y = pt.Y + ((buttonSettingsFileBrowse.Size.Height - textboxLyExe.Size.Height) >> 1);
                textboxLyExe.Location = pt;
                Size sz = new Size(tabSettingsLilyPond.Size.Width - textboxLyExe.Location.X - spacingAmount,
                    textboxLyExe.Size.Height);
                textboxLyExe.Size = sz;
                pt.X = labelSettingsLyExe.Location.X;
                pt.Y = buttonSettingsFileBrowse.Location.Y + buttonSettingsFileBrowse.Size.Height + (spacingAmount << 2);
                labelLyCmdLine.Location = pt;
                pt.Y = pt.Y + labelLyCmdLine.Size.Height + spacingAmount;
                checkboxTransparentPNG.Location = pt;
                pt.X = pt.X + checkboxTransparentPNG.Size.Width + spacingAmount;
                labelImageRes.Location = pt;
                pt.X = pt.X + labelImageRes.Size.Width + spacingAmount;
                // The same half-difference centring is applied to the resolution spinner against
                // its label. A taller spinner gives a negative offset and moves it up.
                pt.Y = pt.Y + ((labelImageRes.Size.Height - numericImageRes.Size.Height) >> 1);
                numericImageRes.Location = pt;
                pt.Y = labelImageRes.Location.Y + labelImageRes.Size.Height + spacingAmount;
                pt.X = checkboxTransparentPNG.Location.X;
                labelLyArgs.Location = pt;
                pt.Y = pt.Y + labelLyArgs.Size.Height + spacingAmount;
                textboxLyArgs.Location = pt;
                sz.Width = tabSettingsLilyPond.Size.Width - (spacingAmount << 1);
                // The switches box is four label heights tall (<< 2), which leaves room for its
                // horizontal scrollbar.
                sz.Height = labelLyArgs.Size.Height << 2;
                textboxLyArgs.Size = sz;
                pt.Y = pt.Y + textboxLyArgs.Size.Height + (spacingAmount << 2);
                labelLyLinks.Location = pt;
                pt.Y = pt.Y + labelLyLinks.Size.Height + spacingAmount;
                checkboxVisibleDocLinks.Location = pt;
                pt.Y = pt.Y + checkboxVisibleDocLinks.Size.Height + spacingAmount;
                labelLinkLyLearn.Location = pt;
                pt.Y = pt.Y + ((labelLinkLyLearn.Size.Height - textboxLyLinkLearning.Height) >> 1);
                pt.X = pt.X + labelLinkLyLearn.Size.Width;
                textboxLyLinkLearning.Location = pt;
                sz.Width = tabSettingsLilyPond.Size.Width - textboxLyLinkLearning.Location.X - spacingAmount;
                sz.Height = textboxLyLinkLearning.Size.Height;
                textboxLyLinkLearning.Size = sz;
                pt.Y = labelLinkLyLearn.Location.Y + labelLinkLyLearn.Size.Height + spacingAmount;
                pt.X = labelLinkLyLearn.Location.X;
                labelLinkLyRef.Location = pt;
                pt.X = pt.X + labelLinkLyRef.Size.Width;
                pt.Y = pt.Y + ((labelLinkLyRef.Size.Height - textboxLyLinkReference.Size.Height) >> 1);
                textboxLyLinkReference.Location = pt;
                sz.Width = tabSettingsLilyPond.Size.Width - textboxLyLinkReference.Location.X - spacingAmount;
                sz.Height = textboxLyLinkReference.Size.Height;
                textboxLyLinkReference.Size = sz;
            } catch (Exception ex) {
                MSL.Log(LogLevels.WindowSettings, "Exception in LayoutLyTab(): " + ex.Message);
            }
        }

        // In the Editor tabPage:
        private void LayoutTabSettingsEditor()
        {
            // Lays out the Editor page in one column with the same moving-point method. It also
            // runs after a font change, because the sample textbox height follows its font.
            try {
                int spacingAmount = display.CmToPixels(spacingUnit);
                Point pt = new Point(spacingAmount, spacingAmount << 2);
                checkboxVisibleOnStartup.Location = pt;
                pt.Y = pt.Y + checkboxVisibleOnStartup.Height + ( spacingAmount << 2);
                labelSettingsEditorFont.Location = pt;
                pt.Y = pt.Y + labelSettingsEditorFont.Height + spacingAmount;
                buttonSettingsEditorFont.Location = pt;
                pt.X = pt.X + buttonSettingsEditorFont.Width + spacingAmount;
                buttonSettingsEditorForegroundColor.Location = pt;
                pt.X = pt.X + buttonSettingsEditorForegroundColor.Width + spacingAmount;
                buttonSettingsEditorBackgroundColor.Location = pt;
                pt.X = labelSettingsEditorFont.Location.X;
                pt.Y = buttonSettingsEditorBackgroundColor.Location.Y + buttonSettingsEditorBackgroundColor.Height 
                     + spacingAmount;
                labelEditorSampleText.Location = pt;
                pt.Y = pt.Y + labelEditorSampleText.Height + spacingAmount;
                textboxEditorSampleText.Location = pt;
                // Takes the preferred size first so the height fits the current font, then keeps
                // that height and stretches only the width.
                textboxEditorSampleText.Size = textboxEditorSampleText.PreferredSize;
                Size sz = new Size(tabSettingsEditor.Size.Width - textboxEditorSampleText.Location.X - spacingAmount, 
                                   textboxEditorSampleText.Size.Height);
                textboxEditorSampleText.Size = sz;
                pt.X = labelEditorSampleText.Location.X;
                pt.Y = pt.Y + textboxEditorSampleText.Size.Height + (spacingAmount << 2);
                labelEditorOptions.Location = pt;
                pt.Y = pt.Y + labelEditorOptions.Size.Height + spacingAmount;
                labelDefaultStaffSize.Location = pt;
                pt.X = pt.X + labelDefaultStaffSize.Size.Width;
                pt.Y = pt.Y + ((labelDefaultStaffSize.Size.Height - numericDefaultStaffSize.Size.Height) >> 1);
                numericDefaultStaffSize.Location = pt;
                pt.Y = pt.Y + labelDefaultStaffSize.Size.Height + spacingAmount;
                pt.X = labelDefaultStaffSize.Location.X;
                labelTabSize.Location = pt;
                pt.X = pt.X + labelTabSize.Size.Width;
                pt.Y = pt.Y + ((labelTabSize.Size.Height - numericTabSize.Size.Height) >> 1);
                numericTabSize.Location = pt;
                pt.X = labelDefaultStaffSize.Location.X;
                pt.Y = pt.Y + numericTabSize.Size.Height + spacingAmount;
                checkboxDefaultAdvTab.Location = pt;
                pt.Y = pt.Y + checkboxDefaultAdvTab.Size.Height;
                checkboxDefaultCrop.Location = pt;
                pt.Y = pt.Y + checkboxDefaultCrop.Size.Height;
                checkboxDefaultPageAttach.Location = pt;
                pt.Y = pt.Y + checkboxDefaultPageAttach.Size.Height;
                checkboxDefaultVerticalAlign.Location = pt;
                pt.Y = pt.Y + checkboxDefaultVerticalAlign.Size.Height + (spacingAmount << 2);
                labelSnippetEditorOptions.Location = pt;
                pt.Y = pt.Y + labelSnippetEditorOptions.Size.Height + spacingAmount;
                labelDefaultWrapper.Location = pt;
                pt.Y = pt.Y + labelDefaultWrapper.Size.Height + spacingAmount;
                labelSnippetLibraryLocation.Location = pt;
                pt.Y = pt.Y + labelSnippetLibraryLocation.Size.Height + spacingAmount;
                buttonSnippetLibraryFileBrowse.Location = pt;
                pt.X = pt.X + buttonSnippetLibraryFileBrowse.Size.Width + spacingAmount;
                pt.Y = pt.Y + ((buttonSnippetLibraryFileBrowse.Size.Height - textboxSnippetLibrary.Size.Height) >> 1);
                textboxSnippetLibrary.Location = pt;
                sz = new Size(tabSettingsEditor.Size.Width - textboxSnippetLibrary.Location.X - spacingAmount, 
                              textboxSnippetLibrary.Size.Height);
                textboxSnippetLibrary.Size = sz;
                // Returns to the browse button's position so the data section starts back at the
                // left column. The vertical step uses the snippet textbox height.
                pt = buttonSnippetLibraryFileBrowse.Location;
                pt.Y = pt.Y + textboxSnippetLibrary.Height + (spacingAmount << 2);
                labelData.Location = pt;
                pt.Y = pt.Y + labelData.Height + spacingAmount;
                labelUpgradeData.Location = pt;
                pt.X = pt.X + labelUpgradeData.Width + spacingAmount;
                listboxUpgradeData.Location = pt;
                // The upgrade list is three spinner heights tall, enough for its three options,
                // and half as wide as its label.
                listboxUpgradeData.Height = numericTabSize.Height * 3;
                listboxUpgradeData.Width = labelUpgradeData.Width >> 1;
            } catch (Exception ex) {
                MSL.Log((LogLevels.WindowSettings | LogLevels.Exception), "Exception in LayoutTabSettingsEditor(): " + ex.Message);
            }
        }

        /// <summary>
        /// Splits the Wrappers page: the template list takes a third of the page width and the
        /// editor fills the rest, less one step, at 80 steps tall.
        /// </summary>
        private void LayoutTabSettingsTemplates()
        {
            try {
                int spacingAmount = display.CmToPixels(spacingUnit);
                Point pt = new Point(spacingAmount, spacingAmount << 2);
                labelTemplateEditor.Location = pt;
                pt.Y = pt.Y + labelTemplateEditor.Height + spacingAmount;
                listboxTemplates.Location = pt;
                Size sz = new Size(tabSettingsWrappers.Size.Width / 3, listboxTemplates.Size.Height);
                listboxTemplates.Size = sz;
                pt.X = pt.X + listboxTemplates.Width + spacingAmount;
                textboxTemplateEditor.Location = pt;
                sz.Width = tabSettingsWrappers.Size.Width - textboxTemplateEditor.Location.X - spacingAmount;
                sz.Height = spacingAmount * 80;
                textboxTemplateEditor.Size = sz;
            } catch (Exception ex) {
                MSL.Log((LogLevels.WindowSettings | LogLevels.Exception), "Exception in LayoutTabSettingsTemplates(): " + ex.Message);
            }
        }

        // In the Variables tabpage:
        private void LayoutTabVariables()
        {
            // Splits the Variables page like the Wrappers page, then pins the New and Remove
            // buttons near the bottom and shrinks the list and editor to end above them.
            try {
                int spacingAmount = display.CmToPixels(spacingUnit);
                Point pt = new Point(spacingAmount, spacingAmount << 2);
                labelVariables.Location = pt;
                pt.Y = pt.Y + labelVariables.Height + spacingAmount;
                listboxVariables.Location = pt;
                Size sz = new Size(tabSettingsVariables.Size.Width / 3, listboxVariables.Size.Height);
                listboxVariables.Size = sz;
                pt.X = pt.X + listboxVariables.Width + spacingAmount;
                textboxVariables.Location = pt;
                sz.Width = tabSettingsVariables.Size.Width - textboxVariables.Location.X - spacingAmount;
                sz.Height = spacingAmount * 80;
                textboxVariables.Size = sz;
                
                // seeing tiny text on these buttons, which is odd because the same buttons scale correctly
                // malfunctioning bc outer tabs aren't adding in the height information...?
                buttonVariableNew.Size = buttonVariableNew.PreferredSize;
                buttonVariableRemove.Size = buttonVariableRemove.PreferredSize;
                pt = listboxVariables.Location;
                pt.X = listboxVariables.Location.X;
                // The buttons' top edge sits six steps (4 + 2) plus one button height above the
                // page's bottom edge.
                pt.Y = tabSettingsVariables.ClientSize.Height - buttonVariableNew.Size.Height 
                     - (spacingAmount << 2) - (spacingAmount << 1);
                // this bottom measurement is not actually cutting off at the bottom.
                // it is also shifted over to the left about 30px, which is curiously the scrollbar width...?
                // it is also apparently in the position of a clipped-off portion of another window...
                //  a phantom windows.forms "window space"?
                buttonVariableNew.Location = pt;
                MSL.Log(LogLevels.WindowSettings, "tabSettingsVariables.ClientSize.Height: " 
                        + tabSettingsVariables.ClientSize.Height + Environment.NewLine
                        + "buttonVariableNew.Location / .Size: " + buttonVariableNew.Location.X + "," 
                        + buttonVariableNew.Location.Y + " & " 
                        + buttonVariableNew.Size.Width + "x" + buttonVariableNew.Size.Height);
                // Right-aligns Remove so its right edge is four steps left of the editor. It
                // shares New's Y because pt.Y is left unchanged.
                pt.X = textboxVariables.Location.X - buttonVariableRemove.Size.Width - (spacingAmount << 2);
                buttonVariableRemove.Location = pt;
                sz.Width = listboxVariables.Size.Width;
                // The list then ends one step above the buttons, and the editor takes the same
                // height so the two columns line up.
                sz.Height = buttonVariableRemove.Location.Y - listboxVariables.Location.Y - spacingAmount;
                listboxVariables.Size = sz;
                sz.Width = textboxVariables.Size.Width;
                sz.Height = listboxVariables.Size.Height;
                textboxVariables.Size = sz;
            } catch (Exception ex) {
                MSL.Log((LogLevels.WindowSettings | LogLevels.Exception), "Exception in LayoutTabVariables(): " + ex.Message);
            }
        }

        // In the Logs and Debug tabPage:
        private void LayoutTabLog()
        {
            // Gives the Logs and Debug page a log box on the left that fills the space not used by
            // the button column and the level list. The debug buttons are stacked in one column to
            // its right.
            try {
                int spacingAmount = display.CmToPixels(spacingUnit);
                Point pt = new Point(spacingAmount, spacingAmount << 2);
                labelDebugLog.Location = pt;
                pt.Y = pt.Y + labelDebugLog.Height + spacingAmount;
                textboxLog.Location = pt;
                // The width leaves room for the button column, the left margin and four steps of
                // gaps.
                int w = tabSettingsLog.Width - buttonAnalyzePanels.Width - textboxLog.Location.X - (spacingAmount << 2);
                // The height leaves nine steps plus two button heights below the box, which is the
                // space the level list takes next.
                int h = tabSettingsLog.Height - textboxLog.Location.Y - (spacingAmount << 3) - spacingAmount
                        - (buttonAnalyzePanels.Height << 1);
                Size sz = new Size(w, h);
                textboxLog.Size = sz;
                pt.X = textboxLog.Location.X;
                pt.Y = textboxLog.Location.Y + textboxLog.Height + spacingAmount;
                checkedListBoxLogLevels.Location = pt;
                // The level list is sized in button units: two button heights tall and two button
                // widths wide.
                h = ( buttonAnalyzePanels.Height << 1 );
                w = ( buttonAnalyzePanels.Width << 1 );
                sz = new Size(w, h);
                checkedListBoxLogLevels.Size = sz;
                pt.X = textboxLog.Location.X + textboxLog.Size.Width + spacingAmount;
                pt.Y = textboxLog.Location.Y;
                buttonAnalyzePanels.Location = pt;
                pt.Y = pt.Y + buttonAnalyzePanels.Height + spacingAmount;
                buttonAnalyzeDoc.Location = pt;
                pt.Y = pt.Y + buttonAnalyzeDoc.Height + spacingAmount;
                buttonShowTags.Location = pt;
                pt.Y = pt.Y + buttonShowTags.Height + spacingAmount;
                buttonShowVars.Location = pt;
                // Groups of buttons are separated by six steps (4 + 2), compared with one step
                // inside a group.
                pt.Y = pt.Y + buttonShowVars.Height + (spacingAmount << 2) + (spacingAmount << 1);
                buttonCleanUpDoc.Location = pt;
                pt.Y = pt.Y + buttonCleanUpDoc.Height + (spacingAmount << 2) + (spacingAmount << 1);
                buttonCopyLog.Location = pt;
                pt.Y = pt.Y + buttonCopyLog.Height + spacingAmount;
                buttonClearLog.Location = pt;
                // Before Reset Registry the gap is three steps (four minus one).
                pt.Y = pt.Y + buttonClearLog.Height + (spacingAmount << 2) - spacingAmount;
                buttonResetRegistry.Location = pt;
                pt.Y = pt.Y + buttonResetRegistry.Height + spacingAmount;
                buttonClearError.Location = pt;
                pt.Y = pt.Y + buttonClearError.Height + spacingAmount;
                buttonSelWatchLog.Location = pt;
            } catch (Exception ex) {
                MSL.Log((LogLevels.WindowSettings | LogLevels.Exception), "Exception in LayoutTabLog(): " + ex.Message);
            }
        }

        /// <summary>
        /// Right-aligns the "?" toggle one step inside the tab control's right edge and one step
        /// from the top. It has no try/catch, so an exception here reaches DoDynamicLayout and the
        /// constructor.
        /// </summary>
        private void LayoutCheckBoxToolTips()
        {
            int spacingAmount = display.CmToPixels(spacingUnit);
            Point pt = new Point(0, 0);
            pt.X = this.tabControlSettings.Location.X + tabControlSettings.Width - checkboxSettingsToolTips.Width - spacingAmount;
            pt.Y = spacingAmount;
            checkboxSettingsToolTips.Location = pt;
        }

        /// <summary>
        ///   Get panel height and move all widgets as appropriate
        /// </summary>
        private void DoDynamicLayout()
        {
            // this.Controls holds only the form's direct children: the tab control, the three
            // bottom buttons and the "?" toggle. Controls inside the tab pages are not visited.
            foreach (Control widget in this.Controls)
            {
                display.SetPreferredSize(widget);
            }

            // The order matters. Page layouts read the page sizes set first, the bottom buttons
            // read the tab control's final height, and the toggle reads its final width.
            LayoutTabControlSettings();
            LayoutLyTab();
            LayoutTabSettingsEditor();
            LayoutTabSettingsTemplates();
            LayoutTabVariables();
            LayoutTabLog();
            LayoutButtons();
            LayoutCheckBoxToolTips();
            // Two separate ToolTip objects are used so the form's tips can be switched off while
            // the "?" toggle keeps its own.
            MSL.SetupToolTips(this, display, toolTipsSettings);
            MSL.SetupToolTips(this.checkboxSettingsToolTips, display, toolTipsButton);
            // Form tips start in the toggle's state; checkboxSettingsToolTips_CheckedChanged keeps
            // them in step afterwards.
            toolTipsSettings.Active = this.checkboxSettingsToolTips.Checked;
            toolTipsButton.Active = true; // always available
        }
        #endregion

        #region events

        /// <summary>
        /// Shared by both Browse buttons and told apart by sender. Only the LilyPond button opens
        /// the dialog; the snippet-library button returns before anything is shown.
        /// </summary>
        public void buttonFileBrowse_Click(object sender, EventArgs e)
        {
            string fileName = "";
            string filePath = "";
            if (sender == buttonSettingsFileBrowse)
            { // lilypond binary
                // Opens in the folder of the stored path, if one is stored. Path.GetDirectoryName
                // throws on an empty string or one with invalid path characters.
                filePath = string.IsNullOrEmpty(MSL.msl_LyExe) ? "" : Path.GetDirectoryName(MSL.msl_LyExe);
                // The dialog is seeded with the expected file name so the user only needs to find
                // the folder.
                fileName = "lilypond.exe"; // windows only!
                openFileDialogSettings.Title = "Select lilypond.exe";
                openFileDialogSettings.CheckFileExists = true;
            }
            else if (sender == buttonSnippetLibraryFileBrowse)
            { // snippet library
                return; // bc I have no idea what to do with this feature yet.
            }
            // With no stored path the initial directory is empty.
            openFileDialogSettings.InitialDirectory = filePath;
            openFileDialogSettings.FileName = fileName;
            SendKeys.Send("{HOME}");
            openFileDialogSettings.ShowDialog(this);
        }

        /// <summary>
        /// Validates the chosen file before the dialog closes. The title check limits this to the
        /// LilyPond browse, which sets exactly that title; the designer's initial title does not
        /// match.
        /// </summary>
        private void openFileDialogSettings_FileOk(object sender, CancelEventArgs e)
        {
            if (string.Equals("Select lilypond.exe", openFileDialogSettings.Title))
            {
                // A failed check sets e.Cancel, which keeps the dialog open so the user can pick
                // again or press Cancel.
                if (!MSL.CheckLilyPondPath(openFileDialogSettings.FileName))
                {
                    System.Windows.Forms.MessageBox.Show("That doesn't look like a valid lilypond.exe file." + Environment.NewLine
                      + "Try again, or press Cancel. MsLily won't work without lilypond.exe!");
                    e.Cancel = true;
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("MsLily found LilyPond - yay!",
                                                        "MsLily", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    // Only the textbox changes here; the add-in setting is updated when Apply
                    // copies the textbox back.
                    this.textboxLyExe.Text = openFileDialogSettings.FileName;
                }
            }
        }

        /// <summary>
        /// If (Apply) is pressed, shunt active values to settings in the MsLily module
        /// </summary>
        private void buttonSettingsApply_Click(object sender, EventArgs e)
        {  
            // Copies every control back to the add-in, the reverse of LoadSettings. Log levels are
            // not included because they were applied when clicked.
            MSL.msl_LyExe = this.textboxLyExe.Text;
            // Stores the switch text itself, spaces included, rather than a flag, so LoadSettings'
            // non-empty test reads it back as checked.
            if (this.checkboxTransparentPNG.Checked) 
            { MSL.msl_LyTransparentPNG = " -dpixmap-format=pngalpha "; }
            else { MSL.msl_LyTransparentPNG = ""; }
            // The decimal spinner values are cast back to int; with no decimal places the cast
            // loses nothing.
            MSL.msl_LyResolution = (int)this.numericImageRes.Value;
            MSL.msl_LyArgs = this.textboxLyArgs.Text;
            MSL.msl_VisibleDocLinks = this.checkboxVisibleDocLinks.Checked;
            MSL.msl_LyLinkLearning = this.textboxLyLinkLearning.Text;
            MSL.msl_LyLinkReference = this.textboxLyLinkReference.Text;
            MSL.msl_VisibleOnStartup = this.checkboxVisibleOnStartup.Checked;
            MSL.msl_EditorForeColor = this.textboxEditorSampleText.ForeColor;
            MSL.msl_EditorBackColor = this.textboxEditorSampleText.BackColor;
            MSL.msl_EditorFont = this.textboxEditorSampleText.Font;
            MSL.msl_LyDefaultStaffSize = (int)this.numericDefaultStaffSize.Value;

            MSL.msl_CropImages = this.checkboxDefaultCrop.Checked;
            MSL.msl_AttachToPage = this.checkboxDefaultPageAttach.Checked;
            MSL.msl_ShowAdvancedEditor = this.checkboxDefaultAdvTab.Checked;
            MSL.msl_TabSize = (int)this.numericTabSize.Value;
            //  this "ComboBox" in the settings box is the upgrade data upgrade listbox
            MSL.msl_UserDataUpgradePreference = ConvertUserDataUpgradePreference(this.listboxUpgradeData.SelectedIndex);

            // trigger pane refresh
            MSL.Dispatcher(CoreMessage.Panel_RefreshStyle, null, null);
            // After the refresh is dispatched the user is warned about the free edition, and the
            // form then closes.
            string infoText = "Just a reminder:" + Environment.NewLine
                + "In MsLily Free, your settings are lost when you close Word.";
            MessageBox.Show(infoText, "MsLily Free", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            this.Close();
        }

        /// <summary>
        /// Reloading discards edits made since the last Apply. The form's CancelButton points here,
        /// so Escape takes the same path.
        /// </summary>
        private void buttonSettingsCancel_Click(object sender, EventArgs e)
        {
            LoadSettings();
            this.Close();
        }

        /// <summary>
        /// Changes only the sample textbox; the font reaches the add-in when Apply copies it.
        /// </summary>
        private void buttonSettingsEditorFont_Click(object sender, EventArgs e)
        {
            this.fontDialogSettings.FontMustExist = true;
            fontDialogSettings.Font = textboxEditorSampleText.Font;
            // returns a dialog result object but we don't care what that result is (always OK or Cancel)
            fontDialogSettings.ShowDialog();
            // The dialog was seeded with the current font, so reading it back after Cancel leaves
            // the sample unchanged.
            textboxEditorSampleText.Font = this.fontDialogSettings.Font;
            // The page is laid out again because a new font changes the sample box's preferred
            // height and so every control below it.
            this.LayoutTabSettingsEditor();
        }

        private void buttonSettingsEditorForegroundColor_Click(object sender, EventArgs e)
        {
            // The dialog is seeded with the current color, and Cancel leaves the sample unchanged.
            this.colorDialogSettings.Color = textboxEditorSampleText.ForeColor;
            if (this.colorDialogSettings.ShowDialog() == DialogResult.OK)
                textboxEditorSampleText.ForeColor = this.colorDialogSettings.Color;
        }

        private void buttonSettingsEditorBackgroundColor_Click(object sender, EventArgs e)
        {
            // Same pattern as the foreground button, applied to the sample's background.
            this.colorDialogSettings.Color = textboxEditorSampleText.BackColor;
            if (this.colorDialogSettings.ShowDialog() == DialogResult.OK)
                textboxEditorSampleText.BackColor = this.colorDialogSettings.Color;
        }

        /// <summary>
        /// Do not call this method hastily. It generates a lot of displayed output.
        /// </summary>
        private void buttonAnalyzePanels_Click(object sender, EventArgs e)
        {
            // Runs directly on the add-in rather than through Dispatcher.
            Globals.MsLilyAddIn.AnalyzePanels();
        }

        private void buttonAnalyzeDoc_Click(object sender, EventArgs e)
        {
            // initiate analysis
            Globals.MsLilyAddIn.Dispatcher(CoreMessage.WinSettings_AnalyzeDoc, null, null);
        }

        private void buttonShowTags_Click(object sender, EventArgs e)
        {
            // update log
            Globals.MsLilyAddIn.Dispatcher(CoreMessage.WinSettings_ShowTags, null, null);
        }

        private void buttonShowVars_Click(object sender, EventArgs e)
        {
            // update log
            Globals.MsLilyAddIn.Dispatcher(CoreMessage.WinSettings_ShowVars, null, null);
        }

        /// <summary>
        /// Clear the log displayed in the log textbox
        /// </summary>
        private void buttonClearLog_Click(object sender, EventArgs e)
        {
            // update log
            Globals.MsLilyAddIn.ClearLog();
            // Clearing the log also sends the same clear-error message as the Clear Error Notice
            // button. The textbox is not cleared directly here.
            Globals.MsLilyAddIn.Dispatcher(CoreMessage.WinSettings_ClearErrorFlag, null, null);
        }



        private void buttonCleanUpDoc_Click(object sender, EventArgs e)
        {
            // update log
            Globals.MsLilyAddIn.Dispatcher(CoreMessage.WinSettings_CleanUpDoc, null, null);
        }

        public void buttonCopyLog_Click(object sender, EventArgs e)
        {
            // Selects the whole log, copies it to the clipboard, and then collapses the selection
            // so no text stays highlighted.
            textboxLog.SelectAll();
            textboxLog.Copy();
            textboxLog.SelectionLength = 0;
        }

        private void buttonResetRegistry_Click(object sender, EventArgs e)
        {
            // Calls the add-in directly; nothing on this form is reloaded afterwards.
            Globals.MsLilyAddIn.ResetRegistry();
        }

        private void listBoxVariables_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Only logs the selection; the Variables editor has no other handler.
            MSL.Log(LogLevels.WindowSettings, "WindowSettings::listBoxReplacements item selected");
        }

        private void buttonClearError_Click(object sender, EventArgs e)
        {
            // update log
            Globals.MsLilyAddIn.Dispatcher(CoreMessage.WinSettings_ClearErrorFlag, null, null);
        }


        /// <summary>
        /// Called from the AddInRibbon module in response to addin log update messages
        /// Implements the UpdateLog delegate, allowing the AddIn to call this method during debugging.
        /// </summary>
        /// <param name="content">the contents of the event message passed to the delegate</param>
        public void UpdateLog(string content)
        {
            // Replaces the whole text with the content passed in rather than appending to it.
            textboxLog.Text = content;
        }

        /// <summary>
        /// Specifically called in response to Error Found events.
        /// </summary>
        public void ShowLog ()
        {
            // Shows the form modelessly, switches to the log page and scrolls to the caret. Any
            // failure is logged instead of thrown.
            try {
                Show();
                tabControlSettings.SelectTab(tabSettingsLog);
                textboxLog.ScrollToCaret();
            } catch (Exception ex) {
                MSL.Log(LogLevels.WindowSettings, "MsLilySettings::ShowLog() encountered an error: " + ex.Message);
            }
        }


        /// <summary>
        /// Logs the Word selection watch.
        /// </summary>
        private void buttonSelWatchLog_Click(object sender, EventArgs e)
        {
            // Writes the selection-watcher output into the log at the SelectionChange level, so it
            // appears only when that level is enabled.
            MSL.Log(LogLevels.SelectionChange, MSL.GetSelectionWatcherLog());
        }


        private void checkboxSettingsToolTips_CheckedChanged(object sender, EventArgs e)
        {
            // Switches only the form's tips; toolTipsButton stays active so the "?" toggle always
            // has its own tip.
            this.toolTipsSettings.Active = this.checkboxSettingsToolTips.Checked;
        }
        #endregion

    }
}
