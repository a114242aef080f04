/*
 * Provides the editing panel for one MsLilyDoc. It is a Windows Forms control whose Simple and
 * Advanced tabs hold LilyPond code next to staff size, page and alignment options, and whose
 * buttons and key shortcuts pass insert, replace, reset and revert requests to the document
 * object. The panel keeps little state of its own: mainly the updating flag, which stops
 * code-driven widget changes from running the handlers meant for user edits. DoDynamicLayout
 * places every control in a fixed order, and each step measures from controls placed by the steps
 * before it, in tenths of a centimetre converted to pixels. Actions that change the document run
 * inside a Word custom undo record, with screen updating and the add-in's selection handling
 * suspended. Helper routines collect the alt text of selected images into the add-in's clipboard
 * buffer and trim copy text from that alt text.
 */
namespace MsLily
{
    using Microsoft.Office.Interop.Word;
    using Office = Microsoft.Office.Core;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using System.Xml.Linq;
    using System.Xml.XPath;
    using WordTools = Microsoft.Office.Tools.Word;

    /// <summary>
    /// Holds the MsLilyDoc it was built for and the add-in object taken from Globals. Handlers
    /// reach the document through docobj, and the add-in's settings, logging and Word application
    /// through MSL. InitializeComponent creates the controls, and DoDynamicLayout repositions them
    /// at run time.
    /// </summary>
    public class MsLilyPanel : UserControl
    {
        /// <summary>
        /// Base gap for all layout, in centimetres. Layout code converts it with display.CmToPixels
        /// and scales it, so 80.0f * spacingUnit is a minimum of 8 cm and spacingUnit * 2.0f is a
        /// gap of 0.2 cm.
        /// </summary>
        private float spacingUnit = 0.1f; // cm
        private string NL = Environment.NewLine;

        /// <summary>
        /// The document this panel acts for, set once in the constructor. Every button handler
        /// forwards to it, and checkBoxRaggedRight_CheckedChanged returns early while it is null.
        /// </summary>
        private MsLilyDoc docobj;
        private MsLilyAddIn MSL;
        /// <summary>
        /// Re-entry flag. comboboxStaffSize_TextChanged sets it while it rewrites the combo box
        /// text. SetControlRaggedRight sets it around a programmatic Checked change, so
        /// checkBoxRaggedRight_CheckedChanged does not pass that change back to the document. The
        /// flag is public, so code outside the class can also set it.
        /// </summary>
        public bool updating;
        private MsLilySnippetManager SnippetMgr;
        /// <summary>
        /// Converts centimetres and points to pixels and sets preferred control sizes. Every
        /// Layout* method depends on it; the constructor creates it before any layout can run.
        /// </summary>
        private DisplayTools display;

        /// <summary>
        /// Adds one extended window style bit to the parameters the base class supplies. Windows
        /// reads these parameters when it creates the handle, so the bit applies from the panel's
        /// first window onward.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                cp.ExStyle |= 0x02000000;
                return cp;
            }
        }

        /// <summary>
        /// Pins labelEditing one spacing unit from the top-left corner. Like every Layout* method,
        /// it logs and swallows exceptions, so DoDynamicLayout goes on to the next step even if
        /// this one fails.
        /// </summary>
        private void LayoutLabelEditing()
        {
            if (this.labelEditing == null)
            {
                MSL.Log(LogLevels.PanelMonitor, "MsLilyPanel::LayoutLabelEditing(): labelEditing == null. This will probably crash out ... ");
                return;
            }
            try
            {
                // If CmToPixels(0.1f) returned 4, the label would land at (4, 4); the later steps
                // measure from this point.
                Point labelEditingPoint = new Point(display.CmToPixels(spacingUnit), display.CmToPixels(spacingUnit));
                this.labelEditing.Location = labelEditingPoint;
            }
            catch (Exception e)
            {
                MSL.Log(LogLevels.PanelMonitor, "Exception in MsLilyPanel::LayoutLabelEditing(): " + e.Message);
            }
        }

        /// <summary>
        /// Places the row of links one spacing unit below labelEditing, aligned with its left edge.
        /// It must run after LayoutLabelEditing because it reads that label's final location and
        /// height.
        /// </summary>
        private void LayoutFlowLayoutLinks()
        {
            if (this.flowLayoutLinks == null)
            {
                MSL.Log(LogLevels.PanelMonitor, "MsLilyPanel::LayoutFlowLayoutLinks(): flowLayoutLinks == null.");
                return;
            }

            try
            {
                int x, y;

                // Start with location below labelEditing.
                x = this.labelEditing.Location.X;
                // Example: a label at Y 4 that is 13 high, with a spPix of 4, gives y = 4 + 13 + 4
                // = 21.
                y = display.CmToPixels(spacingUnit) + this.labelEditing.Height + this.labelEditing.Location.Y;

                MSL.Log(LogLevels.PanelMonitor, "MsLilyPanel::LayoutFlowLayoutLinks(): place flowLayoutLinks at " + x + "," + y);

                Point flowLayoutLinksPoint = new Point(x, y);
                this.flowLayoutLinks.Location = flowLayoutLinksPoint;
            }
            catch (Exception e)
            {
                MSL.Log(LogLevels.MsLilyDoc, "Exception in MsLilyPanel::LayoutFlowLayoutLinks(): " + e.Message);
            }
        }

        /// <summary>
        /// Sizes the tab control to fill the panel below the links. The width is the panel width
        /// minus a right margin. The height is the panel height minus the tab header strip, the
        /// settings button row and a bottom margin, and is never less than 8 cm.
        /// </summary>
        private void LayoutTabGroupEditors()
        {
            if (this.tabGroupEditors == null)
            {
                MSL.Log(LogLevels.PanelMonitor, "MsLilyPanel::LayoutTabGroupEditors(): tabGroupEditors == null.");
                return;
            }
            int spPix;

            spPix = display.CmToPixels(spacingUnit);

            try
            {
                int x, y;
                Point tabGroupEditorsPoint;
                int h, w;
                Size tabGroupEditorsSize;

                x = this.labelEditing.Location.X;
                // The top edge goes one spacing unit below the bottom of flowLayoutLinks, so
                // LayoutFlowLayoutLinks must run first.
                y = this.flowLayoutLinks.Height + this.flowLayoutLinks.Location.Y + spPix;
                tabGroupEditorsPoint = new Point(x, y);
                this.tabGroupEditors.Location = tabGroupEditorsPoint;

                // The right margin is ten spacing units. Example: a panel width of 445, a left
                // edge of 4 and a spPix of 4 give w = 445 - 4 - 40 = 401.
                w = this.Width - this.labelEditing.Location.X - (spPix * 10);
                h = display.PointsToPixels(docobj.Doc.ActiveWindow.UsableHeight) - this.tabGroupEditors.Location.Y - this.tabGroupEditors.ItemSize.Height - this.buttonPanelSettings.Height - (spPix << 3);
                // The height leaves room for the header strip (ItemSize.Height), the settings
                // button below the tabs and eight spacing units (spPix << 3 is spPix * 8).
                // Example: Height 562, tab Y 75, header 18, button 23 and spPix 4 give 562 - 75 -
                // 18 - 23 - 32 = 414.
                h = this.Height - this.tabGroupEditors.Location.Y - this.tabGroupEditors.ItemSize.Height - this.buttonPanelSettings.Height - (spPix << 3);

                // A short panel could make h tiny or negative. The clamp keeps the editors at
                // least 80 spacing units (8 cm) high, and AutoScroll on the panel makes the
                // overflow reachable by scrolling.
                if (h < display.CmToPixels(80.0f * spacingUnit))
                {
                    h = display.CmToPixels(80.0f * spacingUnit);
                }

                tabGroupEditorsSize = new Size(w, h);
                this.tabGroupEditors.Size = tabGroupEditorsSize;

                MSL.Log(LogLevels.MsLilyDoc, "MsLilyPanel::LayoutTabGroupEditors(): tabGroupEditors is at (" + x + "," + y + "), dim " + w + "x" + h + " and pane dim (" + this.Width + "x" + this.Height + ")");
            }
            catch (Exception e)
            {
                MSL.Log(LogLevels.PanelMonitor, "Exception in MsLilyPanel::LayoutTabGroupEditors(): " + e.Message);
            }
        }

        /// <summary>
        /// Lays out the Simple and Advanced tabs identically. Each pair of twin controls gets the
        /// same location, measured from the Simple tab's label, combo box and button widths, so
        /// switching tabs shows the controls in the same places. Coordinates are relative to the
        /// tab page, and sizes come from tabGroupEditors, so LayoutTabGroupEditors must run first.
        /// </summary>
        private void LayoutTabEditors()
        {
            try
            {
                int spPix = display.CmToPixels(spacingUnit);
                int x = spPix;
                int y = spPix;
                Point curPoint = new Point(x, y);

                this.labelAdvTabWrapper.Location = curPoint;
                this.labelSimpleTabWrapper.Location = curPoint;

                // The combo boxes sit one spacing unit to the right of the Wrapper label.
                curPoint.X += this.labelSimpleTabWrapper.Size.Width + spPix;
                this.comboboxAdvTabWrapper.Location = curPoint;
                this.comboboxSimpleTabWrapper.Location = curPoint;

                curPoint.X = this.labelSimpleTabWrapper.Location.X;
                // The code text boxes start one spacing unit below the combo box, back at the
                // label's left edge.
                curPoint.Y += this.comboboxSimpleTabWrapper.Size.Height + spPix;

                this.textboxCode.Location = curPoint;
                this.textboxAdvCode.Location = curPoint;

                // The width leaves four spacing units for the tab frame. The height subtracts
                // eight spacing units, the button row, the vertical padding on both sides and
                // everything above the text box. Example: client height 400, spPix 4, button
                // height 29, Padding.Y 3 and a combo box at Y 4 that is 21 high give 400 - 32 - 29
                // - 6 - 4 - 21 = 308.
                int w = this.tabGroupEditors.ClientSize.Width - spPix * 4;
                int h = this.tabGroupEditors.ClientSize.Height - spPix * 8 - this.buttonReset.Height - this.tabGroupEditors.Padding.Y * 2 - this.comboboxSimpleTabWrapper.Location.Y - this.comboboxSimpleTabWrapper.Size.Height;
                Size sizeTextboxes = new Size(w, h);
                this.textboxAdvCode.Size = sizeTextboxes;
                this.textboxCode.Size = sizeTextboxes;

                MSL.Log(LogLevels.PanelMonitor, "MsLilyPanel::LayoutTabEditors(): textbox's are at (" + x + "," + y + ") with dim (" + w + "x" + h + ")");

                // The button row goes one spacing unit below the text box. Each button then steps
                // right by the previous button's width plus one spacing unit, in the order Reset,
                // Insert, Replace, Revert.
                curPoint.Y = this.textboxCode.Location.Y + this.textboxCode.Height + spPix;

                // The chained assignment gives the Simple and Advanced twins the same point. Point
                // is a value type, so later changes to curPoint do not move buttons that are
                // already placed.
                this.buttonReset.Location = this.buttonAdvReset.Location = curPoint;
                curPoint.X += this.buttonReset.Width + spPix;
                this.buttonInsert.Location = this.buttonAdvInsert.Location = curPoint;
                curPoint.X += this.buttonInsert.Width + spPix;
                this.buttonReplace.Location = this.buttonAdvReplace.Location = curPoint;
                curPoint.X += this.buttonReplace.Width + spPix;
                this.buttonRevert.Location = curPoint;
                this.buttonAdvRevert.Location = curPoint;

                // The Save Snippet buttons keep the button row's Y and are right-aligned inside
                // the tab's client area.
                curPoint.X = this.tabGroupEditors.ClientRectangle.Location.X + this.tabGroupEditors.ClientRectangle.Width - spPix * 4 - this.buttonSimpleSaveSnippet.Width;
                // -spPix*4 accounts for frame around tab window.

                this.buttonSimpleSaveSnippet.Location = curPoint;
                this.buttonAdvSaveSnippet.Location = curPoint;
            }
            catch (Exception e)
            {
                MSL.Log(LogLevels.PanelMonitor, "Exception in MsLilyPanel::LayoutTabEditors(): " + e.Message);
            }
        }

        /// <summary>
        /// Lays out the Snippets tab: the list box at top left, the New, Copy and Remove buttons to
        /// its right, and the radio buttons stacked below New. Below the last radio sit the Default
        /// check box and the Placeholder button, and the snippet editor fills the rest. It reads
        /// textboxAdvCode, buttonReset and buttonInsert, so LayoutTabEditors must run first. It
        /// also disables the snippet controls and shows the nag label on every layout pass.
        /// </summary>
        private void LayoutTabSnippets()
        {
            int spPix = display.CmToPixels(spacingUnit);

            try
            {
                int spPix2 = spPix * 2;
                int x = spPix;
                int y = spPix;
                Point curPoint = new Point(x, y);

                // listBoxSnippets at top left is OK as is.
                this.listboxSnippets.Location = curPoint;

                // The width is a third of the panel width, but at least 4 cm. Example: a panel
                // width of 445 gives 148; if CmToPixels(4.0f) were 151, w would become 151. The
                // provisional height of two thirds of w is replaced further down.
                int w = this.Width / 3; // width of listbox
                if (w < display.CmToPixels(4.0f))
                {
                    w = display.CmToPixels(4.0f);
                }
                int h = w * 2 / 3; // height of listbox
                Size listboxSize = new Size(w, h);
                this.listboxSnippets.Size = listboxSize;

                // x started at spPix, so adding the list box's X and width leaves a gap of one
                // spacing unit. With spPix 4 and w 148, x = 4 + 4 + 148 = 156.
                x += this.listboxSnippets.Location.X + this.listboxSnippets.Size.Width;
                curPoint.X = x;

                // buttons at right of listBoxSnippets, horizontal
                this.buttonNewSnippet.Location = curPoint;
                // The snippet buttons take the settings button's size, so all these buttons match.
                this.buttonNewSnippet.Size = this.buttonPanelSettings.Size;
                curPoint.X += this.buttonNewSnippet.Width + spPix;

                this.buttonCopySnippet.Location = curPoint;
                this.buttonCopySnippet.Size = this.buttonPanelSettings.Size;
                // Remove gets three spacing units of gap instead of one, which sets it apart from
                // New and Copy.
                curPoint.X += this.buttonCopySnippet.Size.Width + spPix * 3;

                this.buttonRemoveSnippet.Location = curPoint;
                this.buttonRemoveSnippet.Size = this.buttonPanelSettings.Size;

                // radioButtons below buttonNewSnippet
                curPoint.X = this.buttonNewSnippet.Location.X;
                curPoint.Y = this.buttonNewSnippet.Location.Y + this.buttonNewSnippet.Size.Height + spPix;

                this.radioSimpleSnippet.Location = curPoint;
                curPoint.Y += this.radioSimpleSnippet.Size.Height + spPix;

                this.radioAdvSnippet.Location = curPoint;
                curPoint.Y += this.radioAdvSnippet.Size.Height + spPix;

                this.radioTemplateSnippet.Location = curPoint;
                curPoint.Y += this.radioTemplateSnippet.Size.Height + spPix;

                this.radioWrapperSnippet.Location = curPoint;
                // The Wrapper radio starts a horizontal row: the Default check box and the
                // Placeholder button follow to its right, all at the same Y.
                curPoint.X = curPoint.X + this.radioWrapperSnippet.Size.Width + spPix;

                this.checkboxDefaultWrapper.Location = curPoint;
                curPoint.X = curPoint.X + this.checkboxDefaultWrapper.Size.Width + spPix;

                this.buttonInsertPlaceholderTag.Location = curPoint;
                this.buttonInsertPlaceholderTag.Size = this.buttonCopySnippet.Size;
                // Placeholder is the Copy button's size plus three spacing units of width.
                buttonInsertPlaceholderTag.Width += spPix * 3;

                // listboxSnippets size gets fixed at end:
                h = this.buttonInsertPlaceholderTag.Location.Y + this.buttonInsertPlaceholderTag.Size.Height + spPix - this.listboxSnippets.Location.Y;

                // The list box now reaches one spacing unit below the Placeholder button, so its
                // height follows the stacked radios rather than its width. Example: a button at Y
                // 121 that is 29 high, a list top of 4 and spPix 4 give 150 + 4 - 4 = 150.
                listboxSize = new Size(w, h);
                this.listboxSnippets.Size = listboxSize;

                // Text Editor box below
                curPoint.X = this.listboxSnippets.Location.X;
                // The editor starts two spacing units below the Placeholder button.
                curPoint.Y = this.buttonInsertPlaceholderTag.Location.Y + this.buttonInsertPlaceholderTag.Size.Height + spPix2;

                this.textboxSnippetEditor.Location = curPoint;

                // Set final size after listbox complete.
                Size sizeEditorTextbox = new Size(this.textboxAdvCode.Width, this.textboxAdvCode.Location.Y + this.textboxAdvCode.Size.Height - this.textboxSnippetEditor.Location.Y);
                // The width copies textboxAdvCode, and the bottom edge matches textboxAdvCode's
                // bottom, so the snippet editor ends level with the code editors on the other
                // tabs.
                this.textboxSnippetEditor.Size = sizeEditorTextbox;

                // Buttons below Editor box
                this.buttonExportSnippets.Location = this.buttonReset.Location;
                this.buttonExportSnippets.Size = this.buttonReset.Size;

                this.buttonImportSnippets.Location = this.buttonInsert.Location;
                this.buttonImportSnippets.Size = this.buttonInsert.Size;

                // For placeholder:
                this.textboxSnippetEditor.Enabled = false;
                this.listboxSnippets.Enabled = false;
                this.radioAdvSnippet.Enabled = this.radioSimpleSnippet.Enabled =
                    this.radioTemplateSnippet.Enabled = this.radioWrapperSnippet.Enabled = false;
                this.buttonNewSnippet.Enabled = this.buttonCopySnippet.Enabled = this.buttonRemoveSnippet.Enabled = false;
                this.buttonInsertPlaceholderTag.Enabled = false;
                this.buttonImportSnippets.Enabled = this.buttonExportSnippets.Enabled = false;

                // Nag message
                this.labelSnippetEditorNag.Visible = true;
                // The nag label goes at the editor's top-left corner, over the disabled editor.
                this.labelSnippetEditorNag.Location = this.textboxSnippetEditor.Location;

                // The wrapper selectors on the Simple and Advanced tabs are disabled here as well,
                // so each layout pass leaves them disabled.
                this.comboboxSimpleTabWrapper.Enabled = false;
                this.comboboxAdvTabWrapper.Enabled = false;
            }
            catch (Exception e)
            {
                MSL.Log(LogLevels.PanelMonitor, "Exception in MsLilPanel::LayoutTabSnippets(): " + e.Message);
            }
        }

        /// <summary>
        /// Aligns the '?' tool-tip toggle with the tab control's right edge, just above it, and
        /// puts the staff size group one spacing unit to its left. The Follow Font Size check box
        /// goes lower, right-aligned with the toggle. tabGroupEditors must already be placed.
        /// </summary>
        private void LayoutComboboxStaffSize()
        {
            if (flowLayoutStaffSize == null)
            {
                MSL.Log(LogLevels.PanelMonitor, "MsLilyPanel::LayoutFlowStaffSize(): flowLayoutStaffSize == null.");
                return;
            }

            try
            {
                int spPix = display.CmToPixels(spacingUnit);
                int x, y;

                // Tie to right, above the tabGroupEditors
                x = tabGroupEditors.Location.X + tabGroupEditors.Width - this.checkboxToolTips.Width;
                // y puts the bottom of the row one spacing unit above the tabs; the staff size
                // group's height sets Y for both controls.
                y = tabGroupEditors.Location.Y - flowLayoutStaffSize.Height - spPix;

                MSL.Log(LogLevels.PanelMonitor, "MsLilyPanel::LayoutFlowStaffSize(): place flowLayoutStaffSize at " + x + "," + y);

                Point help = new Point(x, y);
                this.checkboxToolTips.Location = help;

                // help is a copy, since Point is a value type, so moving it left does not move
                // checkboxToolTips.
                help.X = help.X - spPix - flowLayoutStaffSize.Width;
                flowLayoutStaffSize.Location = help;

                // The check box moves down by the links row's height plus one spacing unit, and
                // its right edge lines up with the toggle's right edge. Example: a toggle at X 402
                // that is 24 wide and a check box 103 wide give X = 402 + 24 - 103 = 323.
                help.Y = help.Y + flowLayoutLinks.Height + spPix;
                help.X = checkboxToolTips.Location.X + checkboxToolTips.Width - checkboxFollowFontSize.Width;
                this.checkboxFollowFontSize.Location = help;
            }
            catch (Exception e)
            {
                MSL.Log(LogLevels.PanelMonitor, "Exception in MsLilyPanel::LayoutFlowStaffSize(): " + e.Message);
            }
        }

        /// <summary>
        /// Places the settings button at the tab control's right edge, one spacing unit below its
        /// bottom. LayoutCheckBoxPageAttach then uses this button's Y for its row.
        /// </summary>
        private void LayoutButtonSettings()
        {
            try
            {
                int x, y;

                x = tabGroupEditors.Location.X + tabGroupEditors.Width - this.buttonPanelSettings.Width;
                // Example: tabs at Y 75 that are 414 high, with spPix 4, put the button at Y 75 +
                // 414 + 4 = 493.
                y = display.CmToPixels(spacingUnit) + tabGroupEditors.Height + tabGroupEditors.Location.Y;

                MSL.Log(LogLevels.PanelMonitor, "MsLilyPanel::LayoutButtonSettings(): place buttonSettings at " + x + "," + y + Environment.NewLine + "pane.Width = " + this.Width);

                Point buttonSettingsPoint = new Point(x, y);
                this.buttonPanelSettings.Location = buttonSettingsPoint;
            }
            catch (Exception e)
            {
                MSL.Log(LogLevels.PanelMonitor, "Exception in MsLilyPanel::LayoutButtonSettings(): " + e.Message);
            }
        }

        /// <summary>
        /// Places the Attach to Page, Crop, Ragged and Vertical Align check boxes left to right
        /// along the settings button's row, starting at the tab control's left edge. It needs
        /// LayoutButtonSettings to have run.
        /// </summary>
        private void LayoutCheckBoxPageAttach()
        {
            int x, y, w;
            Point cbSettingsPoint;

            try
            {
                x = tabGroupEditors.Location.X;
                y = buttonPanelSettings.Location.Y;

                w = this.tabGroupEditors.Width - this.buttonPanelSettings.Width - display.CmToPixels(spacingUnit * 2.0f); // gap of 2.0 units between.

                if (w > this.buttonPanelSettings.Size.Width) // checkbox over max width: set to max.
                {
                    w = this.buttonPanelSettings.Size.Width;
                }

                if (w < this.buttonPanelSettings.Size.Width / 2) // half width checkbox: set to half width.
                {
                    w = this.buttonPanelSettings.Size.Width / 2;
                }

                cbSettingsPoint = new Point(x, y);
                this.checkBoxPageAttach.Location = cbSettingsPoint;

                // Each X is the previous box's X plus its width plus 0.2 cm. A box at 10 that is
                // 97 wide, with a gap of 8, puts the next one at 115.
                cbSettingsPoint.X = this.checkBoxPageAttach.Location.X + this.checkBoxPageAttach.Width + display.CmToPixels(spacingUnit * 2.0f);
                this.checkBoxCropImages.Location = cbSettingsPoint;

                cbSettingsPoint.X = this.checkBoxCropImages.Location.X + this.checkBoxCropImages.Width + display.CmToPixels(spacingUnit * 2.0f);
                this.checkBoxRaggedRight.Location = cbSettingsPoint;

                cbSettingsPoint.X = this.checkBoxRaggedRight.Location.X + this.checkBoxRaggedRight.Width + display.CmToPixels(spacingUnit * 2.0f);
                this.checkBoxVerticalAlign.Location = cbSettingsPoint;
            }
            catch (Exception e)
            {
                MSL.Log(LogLevels.PanelMonitor, "Exception in MsLilyPanel::LayoutCheckBoxPageAttach(): " + e.Message);
            }
        }

        /// <summary>
        /// Runs a full layout pass. It sets preferred sizes, then runs the Layout* steps in an
        /// order where each step reads only positions and sizes fixed by earlier steps, then sets
        /// up tool tips. Reordering the calls would place controls relative to stale positions.
        /// </summary>
        public void DoDynamicLayout()
        {
            // Only the panel's direct children go to SetPreferredSize, and they go before anything
            // is positioned, because the later steps read their Width and Height.
            foreach (Control c in this.Controls)
            {
                display.SetPreferredSize(c);
            }

            LayoutLabelEditing();
            LayoutFlowLayoutLinks();
            LayoutTabGroupEditors();
            LayoutTabEditors();
            LayoutTabSnippets();
            LayoutComboboxStaffSize();
            LayoutButtonSettings();
            LayoutCheckBoxPageAttach();

            // toolTipsButton is always made active, while toolTipsPanel follows the '?' toggle in
            // the same way checkboxToolTips_CheckedChanged sets it.
            MSL.SetupToolTips(this, display, toolTipsPanel);
            MSL.SetupToolTips(checkboxToolTips, display, toolTipsButton);
            toolTipsPanel.Active = checkboxToolTips.Checked;
            toolTipsButton.Active = true;
        }

        /// <summary>
        /// Builds the controls, binds the panel to its document and copies the add-in's stored
        /// check box settings. It does no layout; DoDynamicLayout is a separate public call.
        /// </summary>
        public MsLilyPanel(MsLilyDoc obj)
        {
            // This must come first, because every control field is null until InitializeComponent
            // creates it.
            InitializeComponent();

            this.MSL = Globals.MsLilyAddIn;

            display = new DisplayTools();

            this.docobj = obj;
            this.SnippetMgr = new MsLilySnippetManager();

            this.textboxSnippetEditor.LostFocus += this.textboxSnippetEditor_LostFocus;
            this.textboxSnippetEditor.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnTextBoxKey);

            // Replace and Revert start disabled. The key handler checks the Advanced twins'
            // Enabled state before it acts on Ctrl+R or Ctrl+E.
            this.buttonReplace.Enabled = false;
            this.buttonAdvReplace.Enabled = false;

            this.buttonRevert.Enabled = false;
            this.buttonAdvRevert.Enabled = false;

            this.checkBoxCropImages.Checked = MSL.msl_CropImages;
            this.checkBoxPageAttach.Checked = MSL.msl_AttachToPage;
            this.checkBoxVerticalAlign.Checked = MSL.msl_VerticalAlign;

            // Removes the Experimental tab by its caption, so its test buttons are not shown. The
            // loop breaks right after RemoveAt because the removal shifts later indices and
            // changes TabCount.
            for(int i = 0; i < this.tabGroupEditors.TabCount; i++)
            {
                TabPage tpage = this.tabGroupEditors.TabPages[i];
                if (tpage.Text == "Experimental")
                {
                    this.tabGroupEditors.TabPages.RemoveAt(i);
                    break;
                }
            }

            if (MSL.msl_ShowAdvancedEditor)
            {
                ShowAdvancedEditorTab();
            }
        }

        /// <summary>
        /// Puts explanatory text in the editors and the status label, then hides the whole panel;
        /// Update performs the pending repaint at once.
        /// </summary>
        public void Disable()
        {
            this.textboxCode.Text = "You can change your Data Update preferences at Settings -> Editor.";
            this.textboxAdvCode.Text = "You can your Data Upgrade preferences at Settings -> Editor.";

            this.labelEditing.Text = "Disabled to protect data in old MsLily format.";

            this.Visible = false;
            this.Update();
        }

        /// <summary>
        /// Clears both editors and runs the Reset handler. That handler stores the empty texts as
        /// the previous code and, if the simple template is not empty, loads it into textboxCode
        /// before the panel is shown again.
        /// </summary>
        public void Enable()
        {
            this.textboxCode.Text = this.textboxAdvCode.Text = "";
            this.OnButtonReset(null, null);
            this.Visible = true;
            this.Update();
            return;
        }

        /// <summary>
        /// Puts the caret at index 1 in textboxCode with an empty selection.
        /// </summary>
        public void SelectEditor()
        {
            this.textboxCode.Select(1, 0);
        }

        /// <summary>
        /// Selects the configured default wrapper in both wrapper combo boxes, falling back to the
        /// literal 'MsLily Default' entry, and then attaches the selection handlers.
        /// </summary>
        public void SelectDefaultWrapperSnippet()
        {
            String s = MSL.msl_DefaultAdvancedWrapper;
            if (String.IsNullOrEmpty(s))
            {
                s = "MsLily Default";
            }

            // The index found in the Advanced combo box is applied to both boxes, so the two must
            // hold the same items in the same order. The loop does not stop at a match: with
            // duplicate names the last one wins, and with no match neither selection changes.
            for (int i = 0; i < comboboxAdvTabWrapper.Items.Count; ++i)
            {
                if (String.Equals(s, comboboxAdvTabWrapper.Items[i].ToString()))
                {
                    comboboxAdvTabWrapper.SelectedIndex = i;
                    comboboxSimpleTabWrapper.SelectedIndex = i;
                }
            }

            // A non-default wrapper also loads its snippet text, looked up by name in SnippetMgr,
            // into the Advanced editor.
            if (s != "MsLily Default")
            {
                this.textboxAdvCode.Text = this.SnippetMgr.Find(s);
            }

            // The handlers are attached only after the selection above, so that selection does not
            // fire them; each call to this method adds one more subscription.
            comboboxSimpleTabWrapper.SelectedIndexChanged += comboboxWrapper_SelectedIndexChanged;
            comboboxAdvTabWrapper.SelectedIndexChanged += comboboxWrapper_SelectedIndexChanged;
        }

        /// <summary>
        /// Selects the tab captioned 'Advanced'; if there is no such tab, the selection stays
        /// unchanged.
        /// </summary>
        public void ShowAdvancedEditorTab()
        {
            for (int i = 0; i < this.tabGroupEditors.TabCount; ++i)
            {
                if (String.Equals(this.tabGroupEditors.TabPages[i].Text, "Advanced"))
                {
                    this.tabGroupEditors.SelectedIndex = i;
                    return;
                }
            }
        }

        // Button

        private void OnButtonInsert(object sender, EventArgs e)
        {
            MSL.Log(LogLevels.PanelButtons, "MsLilyPanel::OnButtonInsert() begins");

            // Suppresses the add-in's selection-change handling while the document is changed.
            // Together with the disabled tab group and frozen screen updating, this keeps the pane
            // from reacting to intermediate selections. The steps below undo these settings in
            // reverse order, even if the insert throws.
            MSL.DisableHandlerSelectionChange = true;
            MSL.Application.System.Cursor = Microsoft.Office.Interop.Word.WdCursorType.wdCursorWait;
            this.tabGroupEditors.Enabled = false;
            MSL.Application.ScreenUpdating = false;

            // All document edits made by OnPanelButtonInsert are grouped into one custom undo
            // record, so a single Undo in Word reverses the insert. EndCustomRecord sits in the
            // finally block and runs before screen updating and the cursor are restored.
            UndoRecord undoRecord = this.docobj.Doc.Application.UndoRecord;
            undoRecord.StartCustomRecord("");

            try
            {
                this.docobj.OnPanelButtonInsert();
            }
            finally
            {
                undoRecord.EndCustomRecord();

                MSL.Application.ScreenUpdating = true;
                MSL.Application.System.Cursor = Microsoft.Office.Interop.Word.WdCursorType.wdCursorNormal;
                this.tabGroupEditors.Enabled = true;
                MSL.DisableHandlerSelectionChange = false;
            }

            MSL.Log(LogLevels.PanelButtons, "MsLilyPanel::OnButtonInsert() ends");
        }

        /// <summary>
        /// Toggles the Simple editor between the stored simple template and empty, and resets the
        /// Advanced editor to the snippet wrapper template and the staff size to its default.
        /// Before that, it saves both editors' current text in docobj. Example: Reset on user code
        /// loads the template, and a second Reset clears the box.
        /// </summary>
        public void OnButtonReset(object sender, EventArgs e)
        {
            this.docobj.SimpleEditorPrevCode = this.textboxCode.Text;
            this.docobj.AdvEditorPrevCode = this.textboxAdvCode.Text;

            int i = this.comboboxSimpleTabWrapper.SelectedIndex;
            if (i > 0)
            { // not "MsLily Default"
                String s = this.comboboxSimpleTabWrapper.Items[i].ToString();
            }

            if (string.Equals(this.textboxCode.Text, MSL.msl_LyTemplate_Simple))
            {
                this.textboxCode.Text = "";
            }
            else
            {
                this.textboxCode.Text = MSL.msl_LyTemplate_Simple;
            }

            this.textboxAdvCode.Text = MSL.msl_LyTemplate_SimpleSnippetWrapper;
            // Setting Text raises TextChanged, which runs comboboxStaffSize_TextChanged unless
            // updating is set. SetStaffSizeFromWidget is also called directly, so the document
            // gets the new size either way.
            this.comboboxStaffSize.Text = "" + MSL.msl_LyDefaultStaffSize;
            this.docobj.SetStaffSizeFromWidget();
            // Afterwards, the ragged-right state is read again from the code, and the Replace
            // buttons are disabled through the document object.
            this.docobj.GetRaggedRightFromCode();
            this.docobj.DisableReplaceButtons();
        }

        /// <summary>
        /// Inserts code sent from a context menu. A blank string is ignored, a first word that
        /// names a template is expanded through docobj.PushTemplate, and anything else goes through
        /// the Simple editor and the normal insert call. Both branches wrap their edits in one
        /// custom undo record.
        /// </summary>
        public void OnContextMenuSend(string code)
        {
            if (string.IsNullOrWhiteSpace(code))
            {
                MSL.Log(LogLevels.CompileLyCode, "MsLilyPanel::OnContextMenu_SelectText() received blank string - not compiling.");
                return;
            }

            // Reset would overwrite the staff size with the default, so the current value is saved
            // before Reset and restored after it.
            string prevStaffSize = comboboxStaffSize.Text;

            this.OnButtonReset(null, null);
            this.comboboxStaffSize.Text = prevStaffSize;

            UndoRecord undoRecord = MSL.Application.UndoRecord;
            undoRecord.StartCustomRecord("");

            code = code.Trim();

            TextBox tb = null;

            // The blank check and the trim guarantee at least one word, so words[0] exists.
            // Example: 'foo 1 2' gives ['foo', '1', '2']; if a template is named 'foo', the first
            // such template receives all three words.
            string[] words = code.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            if (tb == null)
            {
                foreach (MsLilyTemplate m in MSL.templates)
                {
                    if (string.Equals(m.name, words[0]))
                    {
                        // The text selected in Word is deleted before the template is pushed.
                        MSL.Application.Selection.Text = "";
                        this.docobj.PushTemplate(m, words);
                        undoRecord.EndCustomRecord();
                        return;
                    }
                }
            }

            if (tb == null)
            {
                tb = this.textboxCode;
            }

            // Clear and then Paste load the code into textboxCode; the Text replacements below
            // turn curly double and single quotes into straight ASCII quotes.
            tb.Clear();
            tb.Paste(code);

            // fix quotes
            tb.Text = tb.Text.Replace("”", "\"");
            tb.Text = tb.Text.Replace("“", "\"");
            tb.Text = tb.Text.Replace("’", "'");
            tb.Text = tb.Text.Replace("‘", "'");

            MSL.Application.Selection.Text = "";

            // Unlike OnButtonInsert, this path calls the document directly, without suspending
            // selection handling or screen updating.
            this.docobj.OnPanelButtonInsert();

            undoRecord.EndCustomRecord();
        }

        /// <summary>
        /// Uses the same bracket as OnButtonInsert around docobj.OnPanelButtonReplace. Selection
        /// handling, the tab group and screen updating are suspended, the edits form one custom
        /// undo record, and the finally block restores everything even if the replace throws.
        /// </summary>
        private void OnButtonReplace(object sender, EventArgs e)
        {
            MSL.Log(LogLevels.PanelButtons, "MsLilyPanel::OnButtonReplace() begins");

            MSL.DisableHandlerSelectionChange = true;
            MSL.Application.System.Cursor = Microsoft.Office.Interop.Word.WdCursorType.wdCursorWait;
            this.tabGroupEditors.Enabled = false;
            MSL.Application.ScreenUpdating = false;

            UndoRecord undoRecord = this.docobj.Doc.Application.UndoRecord;
            undoRecord.StartCustomRecord("");

            try
            {
                this.docobj.OnPanelButtonReplace();
            }
            finally
            {
                undoRecord.EndCustomRecord();

                MSL.Application.ScreenUpdating = true;
                MSL.Application.System.Cursor = Microsoft.Office.Interop.Word.WdCursorType.wdCursorNormal;
                this.tabGroupEditors.Enabled = true;
                MSL.DisableHandlerSelectionChange = false;
            }

            MSL.Log(LogLevels.PanelButtons, "MsLilyPanel::OnButtonReplace() ends");
        }

        private void OnButtonAdvInsert(object sender, EventArgs e)
        {
            OnButtonInsert(sender, e);
        }

        /// <summary>
        /// Both Revert buttons call the same document method.
        /// </summary>
        private void OnButtonRevert(object sender, EventArgs e)
        {
            this.docobj.RevertCode();
        }

        private void OnButtonAdvRevert(object sender, EventArgs e)
        {
            this.docobj.RevertCode();
        }

        // Textbox keys

        private void OnTextBoxKey(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // select all
            if (e.Control && e.KeyCode == Keys.A)
            {
                ((TextBox)sender).SelectAll();
                // Each branch sets Handled, so the text box does not also act on the key.
                e.Handled = true;
            }
            // insert as new
            else
                if (e.Control && e.KeyCode == Keys.I)
            {
                this.OnButtonInsert(sender, e);
                e.Handled = true;
            }
            // replace
            else
                    if (e.Control && e.KeyCode == Keys.R && buttonAdvReplace.Enabled)
            {
                this.OnButtonReplace(sender, e);
                e.Handled = true;
            }
            // reset
            else
                        if (e.Control && e.KeyCode == Keys.T)
            {
                this.OnButtonReset(sender, e);
                e.Handled = true;
            }
            // Revert
            else
                            if (e.Control && e.KeyCode == Keys.E && buttonAdvRevert.Enabled)
            {
                this.OnButtonRevert(sender, e);
                e.Handled = true;
            }

            // Follow Font Size
            else
                                    if (e.Control && e.Shift && e.KeyCode == Keys.F)
            {
                // Ctrl+Shift+F must be tested before Ctrl+F, because the Ctrl+F test ignores Shift
                // and would otherwise catch both. Toggling Checked raises CheckedChanged, and the
                // handler is also called directly; it only copies the state, so a second run
                // changes nothing.
                checkboxFollowFontSize.Checked = !checkboxFollowFontSize.Checked;
                this.checkboxFollowFontSize_CheckedChanged(null, null);
                e.Handled = true;
            }

            // staff size
            else
                                        if (e.Control && e.KeyCode == Keys.F)
            {
                // Ctrl+F moves the focus to the staff size box.
                comboboxStaffSize.Select();
                e.Handled = true;
            }
        }

        // LilyPond Learning
        private void linkLyReference_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // Opens the configured link with the shell's default handler; a failure is logged
                // and the panel carries on. The other link handlers work the same way, each with
                // its own setting.
                System.Diagnostics.Process.Start(Globals.MsLilyAddIn.msl_LyLinkReference);
            }
            catch (Exception ex)
            {
                MSL.LogError("MsLilyPanel::linkLyReference_LinkClicked()", "Open browser failed: " + ex.Message);
                return;
            }
        }

        private void linkLyLearning_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start(Globals.MsLilyAddIn.msl_LyLinkLearning);
            }
            catch (Exception ex)
            {
                MSL.LogError("MsLilyPanel::linkLyLearning_LinkClicked()", "Open browser failed: " + ex.Message);
                return;
            }
        }

        private void linkTutorials_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start(Globals.MsLilyAddIn.msl_LinkTutorials);
            }
            catch (Exception ex)
            {
                MSL.LogError("MsLilyPanel::linkTutorials_LinkClicked()", "Open browser failed: " + ex.Message);
                return;
            }
        }

        private void linkUpgrade_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start(Globals.MsLilyAddIn.msl_LinkUpgrade);
            }
            catch (Exception ex)
            {
                MSL.LogError("MsLilyPanel::linkUpgrade_LinkClicked()", "Open browser failed: " + ex.Message);
                return;
            }
        }

        // Settings
        private void buttonPanelSettings_Click(object sender, EventArgs e)
        {
            Globals.MsLilyAddIn.ShowSettingsDialog();
        }

        // Staff Size Widget
        private void comboboxStaffSize_TextChanged(object sender, EventArgs e)
        {
            // Wired to both TextChanged and SelectedValueChanged. Assigning Text inside this
            // method raises TextChanged again, and the flag makes that nested call return at once.
            if (this.updating)
                return;
            this.updating = true;

            // Removes the first run of non-digits from the text and moves the caret back by its
            // length, clamped at 0. Example: '1a2' with the caret at 2 becomes '12' with the caret
            // at 1. Text with no non-digit, including an empty string, is left as it is.
            Regex rx = new Regex(@"\D+");
            int insert = comboboxStaffSize.SelectionStart;

            if (rx.IsMatch(comboboxStaffSize.Text))
            {
                try
                {
                    Match match = rx.Match(comboboxStaffSize.Text);
                    insert -= (match.Value.Length);
                    if (insert < 0)
                        insert = 0;
                    // IndexOf finds the same position as the match, because the match is the
                    // text's first run of non-digits.
                    comboboxStaffSize.Text = comboboxStaffSize.Text.Remove(comboboxStaffSize.Text.IndexOf(match.Value), match.Value.Length);
                }
                catch
                {
                    MSL.LogError("MsLilyPanel::comboboxStaffSize_TextChanged", "Exception during Regex.Match()! combobox item selection probably failed.");
                }
            }

            // reflect Staff Size field in Advanced @staffsize field
            this.docobj.SetStaffSizeFromWidget();

            // The caret is restored after SetStaffSizeFromWidget, which runs whether or not the
            // text changed.
            comboboxStaffSize.SelectionStart = insert;

            this.updating = false;
        }

        // Advanced Code preview box
        private void textboxAdvCode_LostFocus(object sender, System.EventArgs e)
        {
            // Leaving the Advanced editor reads the staff size and the ragged-right setting back
            // from its code.
            this.docobj.GetStaffSizeFromCode();
            this.docobj.GetRaggedRightFromCode();
        }

        // Insert Undo
        private void OnButtonInsertUndo(object sender, EventArgs e)
        {
            this.docobj.OnUndoButton(sender, e);
        }

        private void buttonRemoveMsLilyCode_Click(object sender, EventArgs e)
        {
            this.docobj.OnButtonRemoveMsLilyCode();
        }

        // Snippet tab code
        private void buttonNewSnippet_Click(object sender, EventArgs e)
        {
        }

        private void SnippetTab_UpdateCheckButtons(String selection)
        {
        }

        public void listboxSnippets_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        private void textboxSnippetEditor_LostFocus(object sender, EventArgs e)
        {
        }

        private void buttonRemoveSnippet_Click(object sender, EventArgs e)
        {
        }

        private void buttonExportSnippets_Click(object sender, EventArgs e)
        {
        }

        private void buttonImportSnippets_Click(object sender, EventArgs e)
        {
        }

        private void buttonExpand_Click(object sender, EventArgs e)
        {
        }

        private void radioSnippetTab_Click(object sender, EventArgs e)
        {
        }

        private void buttonInsertPlaceholderTag_Click(object sender, EventArgs e)
        {
            // Inserts the placeholder tag at the caret. Example: text 'abc' with the caret at 1
            // and a tag 'T' becomes 'aTbc'.
            this.textboxSnippetEditor.Text = this.textboxSnippetEditor.Text.Insert(this.textboxSnippetEditor.SelectionStart, MSL.msl_LyTag_SimpleCodePlaceholder);
            this.textboxSnippetEditor_LostFocus(null, null);
        }

        private void comboboxWrapper_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        private void comboboxAdvTabWrapper_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        private void saveFileDialog1_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        private void buttonCopySnippet_Click(object sender, EventArgs e)
        {
            // Copies the selected snippet through SnippetMgr, then selects the copy by name. The
            // list box is sorted, so the copy's index is found by search rather than assumed. With
            // no match the selection stays as it was, and with duplicates the last match wins.
            String s = this.listboxSnippets.Items[this.listboxSnippets.SelectedIndex].ToString();
            s = SnippetMgr.Copy(s, true);
            for (int i = 0; i < this.listboxSnippets.Items.Count; ++i)
            {
                if (string.Equals(s, this.listboxSnippets.Items[i].ToString()))
                {
                    this.listboxSnippets.SelectedIndex = i;
                }
            }
        }

        private void openFileDialog1_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        private void checkboxDefaultWrapper_CheckedChanged(object sender, EventArgs e)
        {
        }

        private void buttonAdvSaveSnippet_Click(object sender, EventArgs e)
        {
        }

        private void OnButtonSimpleSaveSnippet(object sender, EventArgs e)
        {
        }

        private void buttonGetIndexFromStringTest_Click(object sender, EventArgs e)
        {
        }

        private void buttonIsMsLilyImageTest_Click(object sender, EventArgs e)
        {
        }

        private void buttonIsMsLilyImageAltTest_Click(object sender, EventArgs e)
        {
        }

        private void buttonAltTextEqualityTest_Click(object sender, EventArgs e)
        {
        }

        private void buttonAltTextEqualityLocalTest_Click(object sender, EventArgs e)
        {
        }

        private void buttonCleanUpImagesTest_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Refills the add-in's clipboard buffer from the current selection. It clears the buffer,
        /// then adds an entry keyed by alt text, with GetVarValueForClipboard's value, for each
        /// floating and inline shape whose alt text IsMsLilyImage accepts. Each shape has its own
        /// try block, so a failing shape is logged and skipped. The method returns true in every
        /// case.
        /// </summary>
        private bool StoreSelectedImages_Linear(Selection sel)
        {
            MSL.clipbuf.Clear();
            String alttext;

            foreach (Microsoft.Office.Interop.Word.Shape s in sel.Range.ShapeRange)
            {
                try
                {
                    alttext = s.AlternativeText;
                    if (!this.docobj.IsMsLilyImage(alttext))
                    {
                        continue;
                    }
                    MSL.clipbuf.TryAdd(alttext, docobj.GetVarValueForClipboard(alttext));
                }
                catch (Exception e)
                {
                    MSL.Log(LogLevels.CopyCutPaste, "StoreAndMarkSelectedImages_Linear() caught exception: " + e.Message);
                }
            }

            // Word keeps inline shapes in a separate collection from ShapeRange, so both loops are
            // needed to cover the selection.
            foreach (InlineShape inls in sel.Range.InlineShapes)
            {
                try
                {
                    alttext = inls.AlternativeText;
                    if (!this.docobj.IsMsLilyImage(alttext))
                    {
                        continue;
                    }
                    MSL.clipbuf.TryAdd(alttext, docobj.GetVarValueForClipboard(alttext));
                }
                catch (Exception e)
                {
                    MSL.Log(LogLevels.CopyCutPaste, "StoreAndMarkSelectedImages_Linear() caught exception: " + e.Message);
                }
            }

            return true;
        }

        /// <summary>
        /// Fills the buffer in the same way as the linear version, but filters with LINQ on alt
        /// text that starts with msl_VarAltTextHead instead of IsMsLilyImage. There is no try
        /// block, so an exception from any shape ends the method before the remaining shapes are
        /// stored.
        /// </summary>
        private bool StoreSelectedImages_Query(Selection sel)
        {
            MSL.clipbuf.Clear();
            String alttext;

            var shps = from Microsoft.Office.Interop.Word.Shape sh in sel.Range.ShapeRange
                       where sh.AlternativeText.StartsWith(MSL.msl_VarAltTextHead)
                       select sh;
            foreach (Microsoft.Office.Interop.Word.Shape s in shps)
            {
                alttext = s.AlternativeText;
                MSL.clipbuf.TryAdd(alttext, docobj.GetVarValueForClipboard(alttext));
            }

            var inliner = from Microsoft.Office.Interop.Word.InlineShape inl in sel.Range.InlineShapes
                          where inl.AlternativeText.StartsWith(MSL.msl_VarAltTextHead)
                          select inl;
            foreach (InlineShape inl in inliner)
            {
                alttext = inl.AlternativeText;
                MSL.clipbuf.TryAdd(alttext, docobj.GetVarValueForClipboard(alttext));
            }

            return true;
        }

        /// <summary>
        /// Runs the floating-shape loop and the inline-shape loop as two actions under
        /// Parallel.Invoke, which returns only after both finish, so the buffer is complete when
        /// the method returns true. Both actions may add to MSL.clipbuf at the same time. Filtering
        /// uses the msl_VarAltTextHead prefix, and each shape's errors are logged and skipped.
        /// </summary>
        private bool StoreSelectedImages_Parallel(Selection sel)
        {
            MSL.clipbuf.Clear();

            // Both collections are read once here, before the parallel actions start.
            Microsoft.Office.Interop.Word.ShapeRange SR = sel.Range.ShapeRange;
            Microsoft.Office.Interop.Word.InlineShapes IS = sel.Range.InlineShapes;

            Parallel.Invoke(() =>
            {
                String alttext;

                foreach (Microsoft.Office.Interop.Word.Shape s in SR)
                {
                    try
                    {
                        alttext = s.AlternativeText;
                        if (!alttext.StartsWith(MSL.msl_VarAltTextHead))
                        {
                            continue;
                        }
                        MSL.clipbuf.TryAdd(alttext, docobj.GetVarValueForClipboard(alttext));
                    }
                    catch (Exception e)
                    {
                        MSL.Log(LogLevels.CopyCutPaste, "StoreAndMarkSelectedImages_Linear() caught exception: " + e.Message);
                    }
                }

            }, () => {
                String alttext;

                foreach (Microsoft.Office.Interop.Word.InlineShape inls in IS)
                {
                    try
                    {
                        alttext = inls.AlternativeText;
                        if (!alttext.StartsWith(MSL.msl_VarAltTextHead))
                        {
                            continue;
                        }
                        MSL.clipbuf.TryAdd(alttext, docobj.GetVarValueForClipboard(alttext));
                    }
                    catch (Exception e)
                    {
                        MSL.Log(LogLevels.CopyCutPaste, "StoreAndMarkSelectedImages_Linear() caught exception: " + e.Message);
                    }
                }
            });
            return true;
        }

        /// <summary>
        /// Trims the characters of msl_CopyText from the end of each selected image's alt text, if
        /// IsMsLilyImage accepts the image. TrimEnd takes a set of characters, so it removes any
        /// trailing run of them in any order: with 'XY', 'abcYX' becomes 'abc'.
        /// </summary>
        private void UnmarkSelectedImages_Linear(Selection sel)
        {
            foreach (Microsoft.Office.Interop.Word.Shape s in sel.Range.ShapeRange)
            {
                try
                {
                    if (this.docobj.IsMsLilyImage(s))
                    {
                        s.AlternativeText = s.AlternativeText.TrimEnd(MSL.msl_CopyText.ToCharArray());
                    }
                }
                catch (Exception e)
                {
                    MSL.Log(LogLevels.CopyCutPaste, "UnmarkSelectedImages_Linear() caught exception: " + e.Message);
                }
            }

            foreach (InlineShape inls in sel.Range.InlineShapes)
            {
                try
                {
                    if (this.docobj.IsMsLilyImage(inls))
                    {
                        inls.AlternativeText = inls.AlternativeText.TrimEnd(MSL.msl_CopyText.ToCharArray());
                    }
                }
                catch (Exception e)
                {
                    MSL.Log(LogLevels.CopyCutPaste, "UnmarkSelectedImages_Linear() caught exception: " + e.Message);
                }
            }
        }

        /// <summary>
        /// Applies the same trim in LINQ form, choosing shapes by the msl_VarAltTextHead prefix.
        /// With no try block, one failing shape stops the rest.
        /// </summary>
        private void UnmarkSelectedImages_Query(Selection sel)
        {

            var shapes = from Microsoft.Office.Interop.Word.Shape sh in sel.Range.ShapeRange
                         where sh.AlternativeText.StartsWith(MSL.msl_VarAltTextHead)
                         select sh;
            foreach (Microsoft.Office.Interop.Word.Shape s in shapes)
            {
                s.AlternativeText = s.AlternativeText.TrimEnd(MSL.msl_CopyText.ToCharArray());
            }

            var inliner = from InlineShape inl in sel.Range.InlineShapes
                          where inl.AlternativeText.StartsWith(MSL.msl_VarAltTextHead)
                          select inl;
            foreach (InlineShape inl in inliner)
            {
                inl.AlternativeText = inl.AlternativeText.TrimEnd(MSL.msl_CopyText.ToCharArray());
            }
        }

        /// <summary>
        /// Forwards a user change of the Ragged box to the document. It returns early while
        /// updating is set, which SetControlRaggedRight uses so code-driven changes are not sent
        /// back, and while docobj is null.
        /// </summary>
        private void checkBoxRaggedRight_CheckedChanged(object sender, EventArgs e)
        {
            if (this.updating)
                return;

            if (this.docobj == null)
            {
                return;
            }

            this.docobj.OnPanelRaggedChange(this.checkBoxRaggedRight.Checked);
        }

        /// <summary>
        /// Sets the Ragged box from the document's side. CheckedChanged fires synchronously while
        /// the flag is set, so the handler above ignores it.
        /// </summary>
        public void SetControlRaggedRight(bool val)
        {
            this.updating = true;
            this.checkBoxRaggedRight.Checked = val;
            this.updating = false;
        }

        /// <summary>
        /// Returns the current state of the Vertical Align box, which the constructor set from
        /// MSL.msl_VerticalAlign.
        /// </summary>
        public bool VerticalAlign()
        {
            return this.checkBoxVerticalAlign.Checked;
        }
        private void buttonCopyCutTesting_Click(object sender, EventArgs e)
        {
        }

        private void buttonCopyCutTest_Click(object sender, EventArgs e)
        {
        }

        private void buttonPasteTest_Click(object sender, EventArgs e)
        {
        }

        private void buttonPasteNewTest_Click(object sender, EventArgs e)
        {
        }

        private void buttonListImagesViaXML_Click(object sender, EventArgs e)
        {
        }

        private void buttonConvertTagging_Click(object sender, EventArgs e)
        {
        }

        private void buttonTestSequence_Click(object sender, EventArgs e)
        {
        }

        private void button30Images_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Switches the panel's tool tips on or off; toolTipsButton stays active.
        /// </summary>
        private void checkboxToolTips_CheckedChanged(object sender, EventArgs e)
        {
            toolTipsPanel.Active = checkboxToolTips.Checked;
        }

        /// <summary>
        /// Copies the box into docobj.followfontsize; Ctrl+Shift+F in the editors toggles the same
        /// box.
        /// </summary>
        private void checkboxFollowFontSize_CheckedChanged(object sender, EventArgs e)
        {
            this.docobj.followfontsize = checkboxFollowFontSize.Checked;
        }

        /// <summary>
        /// Disposes the component container, which owns the two ToolTip objects created with it,
        /// and then lets the base class dispose the child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.linkLyReference = new System.Windows.Forms.LinkLabel();
            this.linkLyLearning = new System.Windows.Forms.LinkLabel();
            this.labelEditing = new System.Windows.Forms.Label();
            this.buttonPanelSettings = new System.Windows.Forms.Button();
            this.labelStaffSize = new System.Windows.Forms.Label();
            this.comboboxStaffSize = new System.Windows.Forms.ComboBox();
            this.tabAdv = new System.Windows.Forms.TabPage();
            this.buttonAdvSaveSnippet = new System.Windows.Forms.Button();
            this.labelAdvTabWrapper = new System.Windows.Forms.Label();
            this.comboboxAdvTabWrapper = new System.Windows.Forms.ComboBox();
            this.buttonAdvRevert = new System.Windows.Forms.Button();
            this.buttonAdvReplace = new System.Windows.Forms.Button();
            this.buttonAdvReset = new System.Windows.Forms.Button();
            this.textboxAdvCode = new System.Windows.Forms.TextBox();
            this.buttonAdvInsert = new System.Windows.Forms.Button();
            this.tabSimple = new System.Windows.Forms.TabPage();
            this.buttonSimpleSaveSnippet = new System.Windows.Forms.Button();
            this.labelSimpleTabWrapper = new System.Windows.Forms.Label();
            this.comboboxSimpleTabWrapper = new System.Windows.Forms.ComboBox();
            this.buttonRevert = new System.Windows.Forms.Button();
            this.buttonReplace = new System.Windows.Forms.Button();
            this.buttonReset = new System.Windows.Forms.Button();
            this.textboxCode = new System.Windows.Forms.TextBox();
            this.buttonInsert = new System.Windows.Forms.Button();
            this.tabGroupEditors = new System.Windows.Forms.TabControl();
            this.tabSnippets = new System.Windows.Forms.TabPage();
            this.checkboxDefaultWrapper = new System.Windows.Forms.CheckBox();
            this.labelSnippetEditorNag = new System.Windows.Forms.Label();
            this.buttonInsertPlaceholderTag = new System.Windows.Forms.Button();
            this.radioWrapperSnippet = new System.Windows.Forms.RadioButton();
            this.radioTemplateSnippet = new System.Windows.Forms.RadioButton();
            this.buttonImportSnippets = new System.Windows.Forms.Button();
            this.buttonExportSnippets = new System.Windows.Forms.Button();
            this.radioSimpleSnippet = new System.Windows.Forms.RadioButton();
            this.radioAdvSnippet = new System.Windows.Forms.RadioButton();
            this.textboxSnippetEditor = new System.Windows.Forms.TextBox();
            this.listboxSnippets = new System.Windows.Forms.ListBox();
            this.buttonRemoveSnippet = new System.Windows.Forms.Button();
            this.buttonNewSnippet = new System.Windows.Forms.Button();
            this.buttonCopySnippet = new System.Windows.Forms.Button();
            this.tabExperimental = new System.Windows.Forms.TabPage();
            this.button30Images = new System.Windows.Forms.Button();
            this.buttonTestSequence = new System.Windows.Forms.Button();
            this.buttonConvertTagging = new System.Windows.Forms.Button();
            this.buttonListImagesViaXML = new System.Windows.Forms.Button();
            this.buttonPasteTest = new System.Windows.Forms.Button();
            this.buttonPasteNewTest = new System.Windows.Forms.Button();
            this.buttonCopyCutTest = new System.Windows.Forms.Button();
            this.buttonCopyCutNewTest = new System.Windows.Forms.Button();
            this.buttonCleanUpImagesTest = new System.Windows.Forms.Button();
            this.buttonAltTextEqualityLocalTest = new System.Windows.Forms.Button();
            this.buttonAltTextEqualityTest = new System.Windows.Forms.Button();
            this.buttonIsMsLilyImageAltTest = new System.Windows.Forms.Button();
            this.buttonIsMsLilyImageTest = new System.Windows.Forms.Button();
            this.buttonGetIndexFromStringTest = new System.Windows.Forms.Button();
            this.buttonRemoveMsLilyCode = new System.Windows.Forms.Button();
            this.buttonInsertUndoButton = new System.Windows.Forms.Button();
            this.flowLayoutStaffSize = new System.Windows.Forms.FlowLayoutPanel();
            this.flowLayoutLinks = new System.Windows.Forms.FlowLayoutPanel();
            this.linkTutorials = new System.Windows.Forms.LinkLabel();
            this.linkUpgrade = new System.Windows.Forms.LinkLabel();
            this.checkBoxPageAttach = new System.Windows.Forms.CheckBox();
            this.checkBoxCropImages = new System.Windows.Forms.CheckBox();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.checkBoxRaggedRight = new System.Windows.Forms.CheckBox();
            this.checkBoxVerticalAlign = new System.Windows.Forms.CheckBox();
            this.toolTipsPanel = new System.Windows.Forms.ToolTip(this.components);
            this.checkboxToolTips = new System.Windows.Forms.CheckBox();
            this.toolTipsButton = new System.Windows.Forms.ToolTip(this.components);
            this.checkboxFollowFontSize = new System.Windows.Forms.CheckBox();
            this.tabAdv.SuspendLayout();
            this.tabSimple.SuspendLayout();
            this.tabGroupEditors.SuspendLayout();
            this.tabSnippets.SuspendLayout();
            this.tabExperimental.SuspendLayout();
            this.flowLayoutStaffSize.SuspendLayout();
            this.flowLayoutLinks.SuspendLayout();
            this.SuspendLayout();
            // 
            // linkLyReference
            // 
            this.linkLyReference.AutoSize = true;
            this.linkLyReference.Location = new System.Drawing.Point(86, 0);
            this.linkLyReference.Name = "linkLyReference";
            this.linkLyReference.Size = new System.Drawing.Size(100, 13);
            this.linkLyReference.TabIndex = 2;
            this.linkLyReference.TabStop = true;
            this.linkLyReference.Text = "LilyPond Reference";
            this.linkLyReference.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLyReference_LinkClicked);
            // 
            // linkLyLearning
            // 
            this.linkLyLearning.AutoSize = true;
            this.linkLyLearning.Location = new System.Drawing.Point(3, 0);
            this.linkLyLearning.Name = "linkLyLearning";
            this.linkLyLearning.Size = new System.Drawing.Size(77, 13);
            this.linkLyLearning.TabIndex = 1;
            this.linkLyLearning.TabStop = true;
            this.linkLyLearning.Text = "Learn LilyPond";
            this.linkLyLearning.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLyLearning_LinkClicked);
            // 
            // labelEditing
            // 
            this.labelEditing.AutoSize = true;
            this.labelEditing.Location = new System.Drawing.Point(7, 12);
            this.labelEditing.Name = "labelEditing";
            this.labelEditing.Size = new System.Drawing.Size(0, 13);
            this.labelEditing.TabIndex = 6;
            this.labelEditing.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // buttonPanelSettings
            // 
            this.buttonPanelSettings.Location = new System.Drawing.Point(269, 491);
            this.buttonPanelSettings.Margin = new System.Windows.Forms.Padding(1);
            this.buttonPanelSettings.Name = "buttonPanelSettings";
            this.buttonPanelSettings.Size = new System.Drawing.Size(68, 23);
            this.buttonPanelSettings.TabIndex = 19;
            this.buttonPanelSettings.Text = "Settings";
            this.buttonPanelSettings.UseVisualStyleBackColor = true;
            this.buttonPanelSettings.Click += new System.EventHandler(this.buttonPanelSettings_Click);
            // 
            // labelStaffSize
            // 
            this.labelStaffSize.AutoSize = true;
            this.labelStaffSize.Location = new System.Drawing.Point(1, 1);
            this.labelStaffSize.Margin = new System.Windows.Forms.Padding(1);
            this.labelStaffSize.Name = "labelStaffSize";
            this.labelStaffSize.Size = new System.Drawing.Size(52, 13);
            this.labelStaffSize.TabIndex = 5;
            this.labelStaffSize.Text = "Staff Size";
            // 
            // comboboxStaffSize
            // 
            this.comboboxStaffSize.CausesValidation = false;
            this.comboboxStaffSize.FormatString = "N0";
            this.comboboxStaffSize.FormattingEnabled = true;
            this.comboboxStaffSize.Items.AddRange(new object[] {
            "",
            "8",
            "9",
            "10",
            "11",
            "12",
            "14",
            "16",
            "18",
            "20",
            "22",
            "24",
            "26",
            "28",
            "36",
            "48",
            "72",
            "84"});
            this.comboboxStaffSize.Location = new System.Drawing.Point(55, 1);
            this.comboboxStaffSize.Margin = new System.Windows.Forms.Padding(1);
            this.comboboxStaffSize.Name = "comboboxStaffSize";
            this.comboboxStaffSize.Size = new System.Drawing.Size(39, 21);
            this.comboboxStaffSize.TabIndex = 5;
            this.comboboxStaffSize.SelectedValueChanged += new System.EventHandler(this.comboboxStaffSize_TextChanged);
            this.comboboxStaffSize.TextChanged += new System.EventHandler(this.comboboxStaffSize_TextChanged);
            // 
            // tabAdv
            // 
            this.tabAdv.Controls.Add(this.buttonAdvSaveSnippet);
            this.tabAdv.Controls.Add(this.labelAdvTabWrapper);
            this.tabAdv.Controls.Add(this.comboboxAdvTabWrapper);
            this.tabAdv.Controls.Add(this.buttonAdvRevert);
            this.tabAdv.Controls.Add(this.buttonAdvReplace);
            this.tabAdv.Controls.Add(this.buttonAdvReset);
            this.tabAdv.Controls.Add(this.textboxAdvCode);
            this.tabAdv.Controls.Add(this.buttonAdvInsert);
            this.tabAdv.Location = new System.Drawing.Point(4, 22);
            this.tabAdv.Name = "tabAdv";
            this.tabAdv.Padding = new System.Windows.Forms.Padding(3);
            this.tabAdv.Size = new System.Drawing.Size(413, 389);
            this.tabAdv.TabIndex = 1;
            this.tabAdv.Text = "Advanced";
            this.tabAdv.UseVisualStyleBackColor = true;
            // 
            // buttonAdvSaveSnippet
            // 
            this.buttonAdvSaveSnippet.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.buttonAdvSaveSnippet.Location = new System.Drawing.Point(347, 355);
            this.buttonAdvSaveSnippet.Name = "buttonAdvSaveSnippet";
            this.buttonAdvSaveSnippet.Size = new System.Drawing.Size(64, 29);
            this.buttonAdvSaveSnippet.TabIndex = 12;
            this.buttonAdvSaveSnippet.Text = "Save Snippet";
            this.buttonAdvSaveSnippet.UseVisualStyleBackColor = true;
            this.buttonAdvSaveSnippet.Click += new System.EventHandler(this.buttonAdvSaveSnippet_Click);
            // 
            // labelAdvTabWrapper
            // 
            this.labelAdvTabWrapper.AutoSize = true;
            this.labelAdvTabWrapper.Location = new System.Drawing.Point(5, 24);
            this.labelAdvTabWrapper.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelAdvTabWrapper.Name = "labelAdvTabWrapper";
            this.labelAdvTabWrapper.Size = new System.Drawing.Size(51, 13);
            this.labelAdvTabWrapper.TabIndex = 11;
            this.labelAdvTabWrapper.Text = "Wrapper:";
            // 
            // comboboxAdvTabWrapper
            // 
            this.comboboxAdvTabWrapper.CausesValidation = false;
            this.comboboxAdvTabWrapper.FormatString = "N0";
            this.comboboxAdvTabWrapper.FormattingEnabled = true;
            this.comboboxAdvTabWrapper.Items.AddRange(new object[] {
            "MsLily Default"});
            this.comboboxAdvTabWrapper.Location = new System.Drawing.Point(58, 24);
            this.comboboxAdvTabWrapper.Margin = new System.Windows.Forms.Padding(1);
            this.comboboxAdvTabWrapper.Name = "comboboxAdvTabWrapper";
            this.comboboxAdvTabWrapper.Size = new System.Drawing.Size(143, 21);
            this.comboboxAdvTabWrapper.TabIndex = 10;
            this.comboboxAdvTabWrapper.Text = "Select Wrapper ...";
            // 
            // buttonAdvRevert
            // 
            this.buttonAdvRevert.Location = new System.Drawing.Point(259, 355);
            this.buttonAdvRevert.Name = "buttonAdvRevert";
            this.buttonAdvRevert.Size = new System.Drawing.Size(64, 29);
            this.buttonAdvRevert.TabIndex = 8;
            this.buttonAdvRevert.Text = "Revert";
            this.buttonAdvRevert.UseVisualStyleBackColor = true;
            this.buttonAdvRevert.Click += new System.EventHandler(this.OnButtonAdvRevert);
            // 
            // buttonAdvReplace
            // 
            this.buttonAdvReplace.Location = new System.Drawing.Point(146, 355);
            this.buttonAdvReplace.Name = "buttonAdvReplace";
            this.buttonAdvReplace.Size = new System.Drawing.Size(64, 29);
            this.buttonAdvReplace.TabIndex = 7;
            this.buttonAdvReplace.Text = "Replace";
            this.buttonAdvReplace.UseVisualStyleBackColor = true;
            this.buttonAdvReplace.Click += new System.EventHandler(this.OnButtonReplace);
            // 
            // buttonAdvReset
            // 
            this.buttonAdvReset.Location = new System.Drawing.Point(6, 355);
            this.buttonAdvReset.Name = "buttonAdvReset";
            this.buttonAdvReset.Size = new System.Drawing.Size(64, 29);
            this.buttonAdvReset.TabIndex = 6;
            this.buttonAdvReset.Text = "Reset";
            this.buttonAdvReset.UseVisualStyleBackColor = true;
            this.buttonAdvReset.Click += new System.EventHandler(this.OnButtonReset);
            // 
            // textboxAdvCode
            // 
            this.textboxAdvCode.AcceptsReturn = true;
            this.textboxAdvCode.AcceptsTab = true;
            this.textboxAdvCode.AllowDrop = true;
            this.textboxAdvCode.Font = new System.Drawing.Font("Courier New", 10.125F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.textboxAdvCode.Location = new System.Drawing.Point(6, 53);
            this.textboxAdvCode.MaxLength = 262143;
            this.textboxAdvCode.Multiline = true;
            this.textboxAdvCode.Name = "textboxAdvCode";
            this.textboxAdvCode.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textboxAdvCode.Size = new System.Drawing.Size(406, 297);
            this.textboxAdvCode.TabIndex = 5;
            this.textboxAdvCode.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnTextBoxKey);
            this.textboxAdvCode.LostFocus += new System.EventHandler(this.textboxAdvCode_LostFocus);
            // 
            // buttonAdvInsert
            // 
            this.buttonAdvInsert.Location = new System.Drawing.Point(76, 355);
            this.buttonAdvInsert.Name = "buttonAdvInsert";
            this.buttonAdvInsert.Size = new System.Drawing.Size(64, 29);
            this.buttonAdvInsert.TabIndex = 3;
            this.buttonAdvInsert.Text = "Insert";
            this.buttonAdvInsert.UseVisualStyleBackColor = true;
            this.buttonAdvInsert.Click += new System.EventHandler(this.OnButtonInsert);
            // 
            // tabSimple
            // 
            this.tabSimple.Controls.Add(this.buttonSimpleSaveSnippet);
            this.tabSimple.Controls.Add(this.labelSimpleTabWrapper);
            this.tabSimple.Controls.Add(this.comboboxSimpleTabWrapper);
            this.tabSimple.Controls.Add(this.buttonRevert);
            this.tabSimple.Controls.Add(this.buttonReplace);
            this.tabSimple.Controls.Add(this.buttonReset);
            this.tabSimple.Controls.Add(this.textboxCode);
            this.tabSimple.Controls.Add(this.buttonInsert);
            this.tabSimple.Location = new System.Drawing.Point(4, 22);
            this.tabSimple.Name = "tabSimple";
            this.tabSimple.Padding = new System.Windows.Forms.Padding(3);
            this.tabSimple.Size = new System.Drawing.Size(413, 389);
            this.tabSimple.TabIndex = 0;
            this.tabSimple.Text = "Simple";
            this.tabSimple.UseVisualStyleBackColor = true;
            // 
            // buttonSimpleSaveSnippet
            // 
            this.buttonSimpleSaveSnippet.Location = new System.Drawing.Point(347, 355);
            this.buttonSimpleSaveSnippet.Name = "buttonSimpleSaveSnippet";
            this.buttonSimpleSaveSnippet.Size = new System.Drawing.Size(64, 29);
            this.buttonSimpleSaveSnippet.TabIndex = 14;
            this.buttonSimpleSaveSnippet.Text = "Save Snippet";
            this.buttonSimpleSaveSnippet.UseVisualStyleBackColor = true;
            this.buttonSimpleSaveSnippet.Click += new System.EventHandler(this.OnButtonSimpleSaveSnippet);
            // 
            // labelSimpleTabWrapper
            // 
            this.labelSimpleTabWrapper.AutoSize = true;
            this.labelSimpleTabWrapper.Location = new System.Drawing.Point(6, 5);
            this.labelSimpleTabWrapper.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelSimpleTabWrapper.Name = "labelSimpleTabWrapper";
            this.labelSimpleTabWrapper.Size = new System.Drawing.Size(51, 13);
            this.labelSimpleTabWrapper.TabIndex = 8;
            this.labelSimpleTabWrapper.Text = "Wrapper:";
            // 
            // comboboxSimpleTabWrapper
            // 
            this.comboboxSimpleTabWrapper.CausesValidation = false;
            this.comboboxSimpleTabWrapper.FormatString = "N0";
            this.comboboxSimpleTabWrapper.FormattingEnabled = true;
            this.comboboxSimpleTabWrapper.Items.AddRange(new object[] {
            "MsLily Default"});
            this.comboboxSimpleTabWrapper.Location = new System.Drawing.Point(59, 5);
            this.comboboxSimpleTabWrapper.Margin = new System.Windows.Forms.Padding(1);
            this.comboboxSimpleTabWrapper.Name = "comboboxSimpleTabWrapper";
            this.comboboxSimpleTabWrapper.Size = new System.Drawing.Size(143, 21);
            this.comboboxSimpleTabWrapper.TabIndex = 8;
            this.comboboxSimpleTabWrapper.Tag = "";
            this.comboboxSimpleTabWrapper.Text = "Select Wrapper ...";
            // 
            // buttonRevert
            // 
            this.buttonRevert.Location = new System.Drawing.Point(259, 355);
            this.buttonRevert.Name = "buttonRevert";
            this.buttonRevert.Size = new System.Drawing.Size(64, 29);
            this.buttonRevert.TabIndex = 13;
            this.buttonRevert.Text = "Revert";
            this.buttonRevert.UseVisualStyleBackColor = true;
            this.buttonRevert.Click += new System.EventHandler(this.OnButtonRevert);
            // 
            // buttonReplace
            // 
            this.buttonReplace.Location = new System.Drawing.Point(146, 355);
            this.buttonReplace.Name = "buttonReplace";
            this.buttonReplace.Size = new System.Drawing.Size(64, 29);
            this.buttonReplace.TabIndex = 12;
            this.buttonReplace.Text = "Replace";
            this.buttonReplace.UseVisualStyleBackColor = true;
            this.buttonReplace.Click += new System.EventHandler(this.OnButtonReplace);
            // 
            // buttonReset
            // 
            this.buttonReset.Location = new System.Drawing.Point(6, 355);
            this.buttonReset.Name = "buttonReset";
            this.buttonReset.Size = new System.Drawing.Size(64, 29);
            this.buttonReset.TabIndex = 10;
            this.buttonReset.Text = "Reset";
            this.buttonReset.UseVisualStyleBackColor = true;
            this.buttonReset.Click += new System.EventHandler(this.OnButtonReset);
            // 
            // textboxCode
            // 
            this.textboxCode.AcceptsReturn = true;
            this.textboxCode.AcceptsTab = true;
            this.textboxCode.AllowDrop = true;
            this.textboxCode.Font = new System.Drawing.Font("Courier New", 10.125F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.textboxCode.ImeMode = System.Windows.Forms.ImeMode.On;
            this.textboxCode.Location = new System.Drawing.Point(2, 38);
            this.textboxCode.MaxLength = 65535;
            this.textboxCode.Multiline = true;
            this.textboxCode.Name = "textboxCode";
            this.textboxCode.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textboxCode.Size = new System.Drawing.Size(316, 311);
            this.textboxCode.TabIndex = 9;
            this.textboxCode.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnTextBoxKey);
            // 
            // buttonInsert
            // 
            this.buttonInsert.Location = new System.Drawing.Point(76, 355);
            this.buttonInsert.Name = "buttonInsert";
            this.buttonInsert.Size = new System.Drawing.Size(64, 29);
            this.buttonInsert.TabIndex = 11;
            this.buttonInsert.Text = "Insert";
            this.buttonInsert.UseVisualStyleBackColor = true;
            this.buttonInsert.Click += new System.EventHandler(this.OnButtonInsert);
            // 
            // tabGroupEditors
            // 
            this.tabGroupEditors.Controls.Add(this.tabSimple);
            this.tabGroupEditors.Controls.Add(this.tabAdv);
            this.tabGroupEditors.Controls.Add(this.tabSnippets);
            this.tabGroupEditors.Controls.Add(this.tabExperimental);
            this.tabGroupEditors.Location = new System.Drawing.Point(10, 75);
            this.tabGroupEditors.Name = "tabGroupEditors";
            this.tabGroupEditors.SelectedIndex = 0;
            this.tabGroupEditors.Size = new System.Drawing.Size(421, 415);
            this.tabGroupEditors.TabIndex = 7;
            // 
            // tabSnippets
            // 
            this.tabSnippets.Controls.Add(this.checkboxDefaultWrapper);
            this.tabSnippets.Controls.Add(this.labelSnippetEditorNag);
            this.tabSnippets.Controls.Add(this.buttonInsertPlaceholderTag);
            this.tabSnippets.Controls.Add(this.radioWrapperSnippet);
            this.tabSnippets.Controls.Add(this.radioTemplateSnippet);
            this.tabSnippets.Controls.Add(this.buttonImportSnippets);
            this.tabSnippets.Controls.Add(this.buttonExportSnippets);
            this.tabSnippets.Controls.Add(this.radioSimpleSnippet);
            this.tabSnippets.Controls.Add(this.radioAdvSnippet);
            this.tabSnippets.Controls.Add(this.textboxSnippetEditor);
            this.tabSnippets.Controls.Add(this.listboxSnippets);
            this.tabSnippets.Controls.Add(this.buttonRemoveSnippet);
            this.tabSnippets.Controls.Add(this.buttonNewSnippet);
            this.tabSnippets.Controls.Add(this.buttonCopySnippet);
            this.tabSnippets.Location = new System.Drawing.Point(4, 22);
            this.tabSnippets.Margin = new System.Windows.Forms.Padding(2);
            this.tabSnippets.Name = "tabSnippets";
            this.tabSnippets.Padding = new System.Windows.Forms.Padding(2);
            this.tabSnippets.Size = new System.Drawing.Size(413, 389);
            this.tabSnippets.TabIndex = 3;
            this.tabSnippets.Text = "Snippets";
            this.tabSnippets.UseVisualStyleBackColor = true;
            // 
            // checkboxDefaultWrapper
            // 
            this.checkboxDefaultWrapper.AutoSize = true;
            this.checkboxDefaultWrapper.Location = new System.Drawing.Point(253, 101);
            this.checkboxDefaultWrapper.Margin = new System.Windows.Forms.Padding(2);
            this.checkboxDefaultWrapper.Name = "checkboxDefaultWrapper";
            this.checkboxDefaultWrapper.Size = new System.Drawing.Size(60, 17);
            this.checkboxDefaultWrapper.TabIndex = 24;
            this.checkboxDefaultWrapper.Text = "Default";
            this.checkboxDefaultWrapper.UseVisualStyleBackColor = true;
            this.checkboxDefaultWrapper.CheckedChanged += new System.EventHandler(this.checkboxDefaultWrapper_CheckedChanged);
            // 
            // labelSnippetEditorNag
            // 
            this.labelSnippetEditorNag.AutoSize = true;
            this.labelSnippetEditorNag.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.labelSnippetEditorNag.Location = new System.Drawing.Point(2, 5);
            this.labelSnippetEditorNag.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelSnippetEditorNag.Name = "labelSnippetEditorNag";
            this.labelSnippetEditorNag.Size = new System.Drawing.Size(266, 17);
            this.labelSnippetEditorNag.TabIndex = 23;
            this.labelSnippetEditorNag.Text = "For more ... get MsLily SE (cheap!).";
            this.labelSnippetEditorNag.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelSnippetEditorNag.Visible = false;
            // 
            // buttonInsertPlaceholderTag
            // 
            this.buttonInsertPlaceholderTag.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.buttonInsertPlaceholderTag.Location = new System.Drawing.Point(311, 94);
            this.buttonInsertPlaceholderTag.Name = "buttonInsertPlaceholderTag";
            this.buttonInsertPlaceholderTag.Size = new System.Drawing.Size(67, 29);
            this.buttonInsertPlaceholderTag.TabIndex = 22;
            this.buttonInsertPlaceholderTag.Text = "Placeholder";
            this.buttonInsertPlaceholderTag.UseVisualStyleBackColor = true;
            this.buttonInsertPlaceholderTag.Click += new System.EventHandler(this.buttonInsertPlaceholderTag_Click);
            // 
            // radioWrapperSnippet
            // 
            this.radioWrapperSnippet.AutoSize = true;
            this.radioWrapperSnippet.Location = new System.Drawing.Point(186, 101);
            this.radioWrapperSnippet.Margin = new System.Windows.Forms.Padding(2);
            this.radioWrapperSnippet.Name = "radioWrapperSnippet";
            this.radioWrapperSnippet.Size = new System.Drawing.Size(66, 17);
            this.radioWrapperSnippet.TabIndex = 21;
            this.radioWrapperSnippet.TabStop = true;
            this.radioWrapperSnippet.Text = "Wrapper";
            this.radioWrapperSnippet.UseVisualStyleBackColor = true;
            this.radioWrapperSnippet.CheckedChanged += new System.EventHandler(this.radioSnippetTab_Click);
            // 
            // radioTemplateSnippet
            // 
            this.radioTemplateSnippet.AutoSize = true;
            this.radioTemplateSnippet.Location = new System.Drawing.Point(186, 81);
            this.radioTemplateSnippet.Margin = new System.Windows.Forms.Padding(2);
            this.radioTemplateSnippet.Name = "radioTemplateSnippet";
            this.radioTemplateSnippet.Size = new System.Drawing.Size(69, 17);
            this.radioTemplateSnippet.TabIndex = 20;
            this.radioTemplateSnippet.TabStop = true;
            this.radioTemplateSnippet.Text = "Template";
            this.radioTemplateSnippet.UseVisualStyleBackColor = true;
            this.radioTemplateSnippet.CheckedChanged += new System.EventHandler(this.radioSnippetTab_Click);
            // 
            // buttonImportSnippets
            // 
            this.buttonImportSnippets.Location = new System.Drawing.Point(74, 359);
            this.buttonImportSnippets.Name = "buttonImportSnippets";
            this.buttonImportSnippets.Size = new System.Drawing.Size(64, 29);
            this.buttonImportSnippets.TabIndex = 19;
            this.buttonImportSnippets.Text = "Import";
            this.buttonImportSnippets.UseVisualStyleBackColor = true;
            this.buttonImportSnippets.Click += new System.EventHandler(this.buttonImportSnippets_Click);
            // 
            // buttonExportSnippets
            // 
            this.buttonExportSnippets.Location = new System.Drawing.Point(5, 359);
            this.buttonExportSnippets.Name = "buttonExportSnippets";
            this.buttonExportSnippets.Size = new System.Drawing.Size(64, 29);
            this.buttonExportSnippets.TabIndex = 18;
            this.buttonExportSnippets.Text = "Export";
            this.buttonExportSnippets.UseVisualStyleBackColor = true;
            this.buttonExportSnippets.Click += new System.EventHandler(this.buttonExportSnippets_Click);
            // 
            // radioSimpleSnippet
            // 
            this.radioSimpleSnippet.AutoSize = true;
            this.radioSimpleSnippet.Location = new System.Drawing.Point(187, 42);
            this.radioSimpleSnippet.Margin = new System.Windows.Forms.Padding(2);
            this.radioSimpleSnippet.Name = "radioSimpleSnippet";
            this.radioSimpleSnippet.Size = new System.Drawing.Size(56, 17);
            this.radioSimpleSnippet.TabIndex = 17;
            this.radioSimpleSnippet.TabStop = true;
            this.radioSimpleSnippet.Text = "Simple";
            this.radioSimpleSnippet.UseVisualStyleBackColor = true;
            this.radioSimpleSnippet.CheckedChanged += new System.EventHandler(this.radioSnippetTab_Click);
            // 
            // radioAdvSnippet
            // 
            this.radioAdvSnippet.AutoSize = true;
            this.radioAdvSnippet.Location = new System.Drawing.Point(187, 62);
            this.radioAdvSnippet.Margin = new System.Windows.Forms.Padding(2);
            this.radioAdvSnippet.Name = "radioAdvSnippet";
            this.radioAdvSnippet.Size = new System.Drawing.Size(74, 17);
            this.radioAdvSnippet.TabIndex = 16;
            this.radioAdvSnippet.TabStop = true;
            this.radioAdvSnippet.Text = "Advanced";
            this.radioAdvSnippet.UseVisualStyleBackColor = true;
            this.radioAdvSnippet.CheckedChanged += new System.EventHandler(this.radioSnippetTab_Click);
            // 
            // textboxSnippetEditor
            // 
            this.textboxSnippetEditor.AcceptsReturn = true;
            this.textboxSnippetEditor.AcceptsTab = true;
            this.textboxSnippetEditor.AllowDrop = true;
            this.textboxSnippetEditor.Font = new System.Drawing.Font("Courier New", 10.125F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.textboxSnippetEditor.ImeMode = System.Windows.Forms.ImeMode.On;
            this.textboxSnippetEditor.Location = new System.Drawing.Point(5, 122);
            this.textboxSnippetEditor.MaxLength = 65535;
            this.textboxSnippetEditor.Multiline = true;
            this.textboxSnippetEditor.Name = "textboxSnippetEditor";
            this.textboxSnippetEditor.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textboxSnippetEditor.Size = new System.Drawing.Size(408, 232);
            this.textboxSnippetEditor.TabIndex = 9;
            this.textboxSnippetEditor.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnTextBoxKey);
            // 
            // listboxSnippets
            // 
            this.listboxSnippets.FormattingEnabled = true;
            this.listboxSnippets.Location = new System.Drawing.Point(5, 5);
            this.listboxSnippets.Margin = new System.Windows.Forms.Padding(2);
            this.listboxSnippets.Name = "listboxSnippets";
            this.listboxSnippets.Size = new System.Drawing.Size(175, 108);
            this.listboxSnippets.Sorted = true;
            this.listboxSnippets.TabIndex = 8;
            this.listboxSnippets.SelectedIndexChanged += new System.EventHandler(this.listboxSnippets_SelectedIndexChanged);
            // 
            // buttonRemoveSnippet
            // 
            this.buttonRemoveSnippet.Location = new System.Drawing.Point(347, 5);
            this.buttonRemoveSnippet.Name = "buttonRemoveSnippet";
            this.buttonRemoveSnippet.Size = new System.Drawing.Size(64, 29);
            this.buttonRemoveSnippet.TabIndex = 7;
            this.buttonRemoveSnippet.Text = "Remove";
            this.buttonRemoveSnippet.UseVisualStyleBackColor = true;
            this.buttonRemoveSnippet.Click += new System.EventHandler(this.buttonRemoveSnippet_Click);
            // 
            // buttonNewSnippet
            // 
            this.buttonNewSnippet.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.buttonNewSnippet.Location = new System.Drawing.Point(187, 5);
            this.buttonNewSnippet.Name = "buttonNewSnippet";
            this.buttonNewSnippet.Size = new System.Drawing.Size(64, 29);
            this.buttonNewSnippet.TabIndex = 6;
            this.buttonNewSnippet.Text = "New";
            this.buttonNewSnippet.UseVisualStyleBackColor = true;
            this.buttonNewSnippet.Click += new System.EventHandler(this.buttonNewSnippet_Click);
            // 
            // buttonCopySnippet
            // 
            this.buttonCopySnippet.Location = new System.Drawing.Point(257, 5);
            this.buttonCopySnippet.Name = "buttonCopySnippet";
            this.buttonCopySnippet.Size = new System.Drawing.Size(64, 29);
            this.buttonCopySnippet.TabIndex = 5;
            this.buttonCopySnippet.Text = "Copy";
            this.buttonCopySnippet.UseVisualStyleBackColor = true;
            this.buttonCopySnippet.Click += new System.EventHandler(this.buttonCopySnippet_Click);
            // 
            // tabExperimental
            // 
            this.tabExperimental.Controls.Add(this.button30Images);
            this.tabExperimental.Controls.Add(this.buttonTestSequence);
            this.tabExperimental.Controls.Add(this.buttonConvertTagging);
            this.tabExperimental.Controls.Add(this.buttonListImagesViaXML);
            this.tabExperimental.Controls.Add(this.buttonPasteTest);
            this.tabExperimental.Controls.Add(this.buttonPasteNewTest);
            this.tabExperimental.Controls.Add(this.buttonCopyCutTest);
            this.tabExperimental.Controls.Add(this.buttonCopyCutNewTest);
            this.tabExperimental.Controls.Add(this.buttonCleanUpImagesTest);
            this.tabExperimental.Controls.Add(this.buttonAltTextEqualityLocalTest);
            this.tabExperimental.Controls.Add(this.buttonAltTextEqualityTest);
            this.tabExperimental.Controls.Add(this.buttonIsMsLilyImageAltTest);
            this.tabExperimental.Controls.Add(this.buttonIsMsLilyImageTest);
            this.tabExperimental.Controls.Add(this.buttonGetIndexFromStringTest);
            this.tabExperimental.Controls.Add(this.buttonRemoveMsLilyCode);
            this.tabExperimental.Controls.Add(this.buttonInsertUndoButton);
            this.tabExperimental.Location = new System.Drawing.Point(4, 22);
            this.tabExperimental.Margin = new System.Windows.Forms.Padding(2);
            this.tabExperimental.Name = "tabExperimental";
            this.tabExperimental.Padding = new System.Windows.Forms.Padding(2);
            this.tabExperimental.Size = new System.Drawing.Size(413, 389);
            this.tabExperimental.TabIndex = 2;
            this.tabExperimental.Text = "Experimental";
            this.tabExperimental.UseVisualStyleBackColor = true;
            // 
            // button30Images
            // 
            this.button30Images.Location = new System.Drawing.Point(133, 327);
            this.button30Images.Margin = new System.Windows.Forms.Padding(2);
            this.button30Images.Name = "button30Images";
            this.button30Images.Size = new System.Drawing.Size(125, 42);
            this.button30Images.TabIndex = 17;
            this.button30Images.Text = "Insert 30 images";
            this.button30Images.UseVisualStyleBackColor = true;
            this.button30Images.Click += new System.EventHandler(this.button30Images_Click);
            // 
            // buttonTestSequence
            // 
            this.buttonTestSequence.Location = new System.Drawing.Point(136, 281);
            this.buttonTestSequence.Margin = new System.Windows.Forms.Padding(2);
            this.buttonTestSequence.Name = "buttonTestSequence";
            this.buttonTestSequence.Size = new System.Drawing.Size(125, 42);
            this.buttonTestSequence.TabIndex = 16;
            this.buttonTestSequence.Text = "Run Test Sequence";
            this.buttonTestSequence.UseVisualStyleBackColor = true;
            this.buttonTestSequence.Click += new System.EventHandler(this.buttonTestSequence_Click);
            // 
            // buttonConvertTagging
            // 
            this.buttonConvertTagging.Location = new System.Drawing.Point(136, 235);
            this.buttonConvertTagging.Margin = new System.Windows.Forms.Padding(2);
            this.buttonConvertTagging.Name = "buttonConvertTagging";
            this.buttonConvertTagging.Size = new System.Drawing.Size(125, 42);
            this.buttonConvertTagging.TabIndex = 15;
            this.buttonConvertTagging.Text = "Convert Tagging";
            this.buttonConvertTagging.UseVisualStyleBackColor = true;
            this.buttonConvertTagging.Click += new System.EventHandler(this.buttonConvertTagging_Click);
            // 
            // buttonListImagesViaXML
            // 
            this.buttonListImagesViaXML.Location = new System.Drawing.Point(135, 188);
            this.buttonListImagesViaXML.Margin = new System.Windows.Forms.Padding(2);
            this.buttonListImagesViaXML.Name = "buttonListImagesViaXML";
            this.buttonListImagesViaXML.Size = new System.Drawing.Size(125, 42);
            this.buttonListImagesViaXML.TabIndex = 14;
            this.buttonListImagesViaXML.Text = "Prof: list images (XML)";
            this.buttonListImagesViaXML.UseVisualStyleBackColor = true;
            this.buttonListImagesViaXML.Click += new System.EventHandler(this.buttonListImagesViaXML_Click);
            // 
            // buttonPasteTest
            // 
            this.buttonPasteTest.Location = new System.Drawing.Point(135, 142);
            this.buttonPasteTest.Margin = new System.Windows.Forms.Padding(2);
            this.buttonPasteTest.Name = "buttonPasteTest";
            this.buttonPasteTest.Size = new System.Drawing.Size(125, 42);
            this.buttonPasteTest.TabIndex = 13;
            this.buttonPasteTest.Text = "Prof: stock Paste";
            this.buttonPasteTest.UseVisualStyleBackColor = true;
            this.buttonPasteTest.Click += new System.EventHandler(this.buttonPasteTest_Click);
            // 
            // buttonPasteNewTest
            // 
            this.buttonPasteNewTest.Location = new System.Drawing.Point(135, 96);
            this.buttonPasteNewTest.Margin = new System.Windows.Forms.Padding(2);
            this.buttonPasteNewTest.Name = "buttonPasteNewTest";
            this.buttonPasteNewTest.Size = new System.Drawing.Size(125, 42);
            this.buttonPasteNewTest.TabIndex = 12;
            this.buttonPasteNewTest.Text = "Prof: new Paste";
            this.buttonPasteNewTest.UseVisualStyleBackColor = true;
            this.buttonPasteNewTest.Click += new System.EventHandler(this.buttonPasteNewTest_Click);
            // 
            // buttonCopyCutTest
            // 
            this.buttonCopyCutTest.Location = new System.Drawing.Point(135, 50);
            this.buttonCopyCutTest.Margin = new System.Windows.Forms.Padding(2);
            this.buttonCopyCutTest.Name = "buttonCopyCutTest";
            this.buttonCopyCutTest.Size = new System.Drawing.Size(125, 42);
            this.buttonCopyCutTest.TabIndex = 11;
            this.buttonCopyCutTest.Text = "Prof: stock Copy/Cut";
            this.buttonCopyCutTest.UseVisualStyleBackColor = true;
            this.buttonCopyCutTest.Click += new System.EventHandler(this.buttonCopyCutTest_Click);
            // 
            // buttonCopyCutNewTest
            // 
            this.buttonCopyCutNewTest.Location = new System.Drawing.Point(135, 4);
            this.buttonCopyCutNewTest.Margin = new System.Windows.Forms.Padding(2);
            this.buttonCopyCutNewTest.Name = "buttonCopyCutNewTest";
            this.buttonCopyCutNewTest.Size = new System.Drawing.Size(125, 42);
            this.buttonCopyCutNewTest.TabIndex = 10;
            this.buttonCopyCutNewTest.Text = "Prof: new Copy/Cut";
            this.buttonCopyCutNewTest.UseVisualStyleBackColor = true;
            this.buttonCopyCutNewTest.Click += new System.EventHandler(this.buttonCopyCutTesting_Click);
            // 
            // buttonCleanUpImagesTest
            // 
            this.buttonCleanUpImagesTest.Location = new System.Drawing.Point(4, 321);
            this.buttonCleanUpImagesTest.Margin = new System.Windows.Forms.Padding(2);
            this.buttonCleanUpImagesTest.Name = "buttonCleanUpImagesTest";
            this.buttonCleanUpImagesTest.Size = new System.Drawing.Size(125, 42);
            this.buttonCleanUpImagesTest.TabIndex = 9;
            this.buttonCleanUpImagesTest.Text = "Prof: CleanUpDoc() Image Step";
            this.buttonCleanUpImagesTest.UseVisualStyleBackColor = true;
            this.buttonCleanUpImagesTest.Click += new System.EventHandler(this.buttonCleanUpImagesTest_Click);
            // 
            // buttonAltTextEqualityLocalTest
            // 
            this.buttonAltTextEqualityLocalTest.Location = new System.Drawing.Point(4, 275);
            this.buttonAltTextEqualityLocalTest.Margin = new System.Windows.Forms.Padding(2);
            this.buttonAltTextEqualityLocalTest.Name = "buttonAltTextEqualityLocalTest";
            this.buttonAltTextEqualityLocalTest.Size = new System.Drawing.Size(125, 42);
            this.buttonAltTextEqualityLocalTest.TabIndex = 7;
            this.buttonAltTextEqualityLocalTest.Text = "Prof: AltTextEqualityLocal()";
            this.buttonAltTextEqualityLocalTest.UseVisualStyleBackColor = true;
            this.buttonAltTextEqualityLocalTest.Click += new System.EventHandler(this.buttonAltTextEqualityLocalTest_Click);
            // 
            // buttonAltTextEqualityTest
            // 
            this.buttonAltTextEqualityTest.Location = new System.Drawing.Point(4, 235);
            this.buttonAltTextEqualityTest.Margin = new System.Windows.Forms.Padding(2);
            this.buttonAltTextEqualityTest.Name = "buttonAltTextEqualityTest";
            this.buttonAltTextEqualityTest.Size = new System.Drawing.Size(125, 42);
            this.buttonAltTextEqualityTest.TabIndex = 6;
            this.buttonAltTextEqualityTest.Text = "Prof: AltTextEquality()";
            this.buttonAltTextEqualityTest.UseVisualStyleBackColor = true;
            this.buttonAltTextEqualityTest.Click += new System.EventHandler(this.buttonAltTextEqualityTest_Click);
            // 
            // buttonIsMsLilyImageAltTest
            // 
            this.buttonIsMsLilyImageAltTest.Location = new System.Drawing.Point(4, 188);
            this.buttonIsMsLilyImageAltTest.Margin = new System.Windows.Forms.Padding(2);
            this.buttonIsMsLilyImageAltTest.Name = "buttonIsMsLilyImageAltTest";
            this.buttonIsMsLilyImageAltTest.Size = new System.Drawing.Size(125, 42);
            this.buttonIsMsLilyImageAltTest.TabIndex = 5;
            this.buttonIsMsLilyImageAltTest.Text = "Prof: IsMsLilyImageAlt()";
            this.buttonIsMsLilyImageAltTest.UseVisualStyleBackColor = true;
            this.buttonIsMsLilyImageAltTest.Click += new System.EventHandler(this.buttonIsMsLilyImageAltTest_Click);
            // 
            // buttonIsMsLilyImageTest
            // 
            this.buttonIsMsLilyImageTest.Location = new System.Drawing.Point(4, 142);
            this.buttonIsMsLilyImageTest.Margin = new System.Windows.Forms.Padding(2);
            this.buttonIsMsLilyImageTest.Name = "buttonIsMsLilyImageTest";
            this.buttonIsMsLilyImageTest.Size = new System.Drawing.Size(125, 42);
            this.buttonIsMsLilyImageTest.TabIndex = 4;
            this.buttonIsMsLilyImageTest.Text = "Prof: IsMsLilyImage()";
            this.buttonIsMsLilyImageTest.UseVisualStyleBackColor = true;
            this.buttonIsMsLilyImageTest.Click += new System.EventHandler(this.buttonIsMsLilyImageTest_Click);
            // 
            // buttonGetIndexFromStringTest
            // 
            this.buttonGetIndexFromStringTest.Location = new System.Drawing.Point(4, 96);
            this.buttonGetIndexFromStringTest.Margin = new System.Windows.Forms.Padding(2);
            this.buttonGetIndexFromStringTest.Name = "buttonGetIndexFromStringTest";
            this.buttonGetIndexFromStringTest.Size = new System.Drawing.Size(125, 42);
            this.buttonGetIndexFromStringTest.TabIndex = 3;
            this.buttonGetIndexFromStringTest.Text = "Prof: GetIndexFromString()";
            this.buttonGetIndexFromStringTest.UseVisualStyleBackColor = true;
            this.buttonGetIndexFromStringTest.Click += new System.EventHandler(this.buttonGetIndexFromStringTest_Click);
            // 
            // buttonRemoveMsLilyCode
            // 
            this.buttonRemoveMsLilyCode.Location = new System.Drawing.Point(4, 50);
            this.buttonRemoveMsLilyCode.Margin = new System.Windows.Forms.Padding(2);
            this.buttonRemoveMsLilyCode.Name = "buttonRemoveMsLilyCode";
            this.buttonRemoveMsLilyCode.Size = new System.Drawing.Size(125, 42);
            this.buttonRemoveMsLilyCode.TabIndex = 1;
            this.buttonRemoveMsLilyCode.Text = "Remove MsLily Code";
            this.buttonRemoveMsLilyCode.UseVisualStyleBackColor = true;
            this.buttonRemoveMsLilyCode.Click += new System.EventHandler(this.buttonRemoveMsLilyCode_Click);
            // 
            // buttonInsertUndoButton
            // 
            this.buttonInsertUndoButton.Location = new System.Drawing.Point(4, 4);
            this.buttonInsertUndoButton.Margin = new System.Windows.Forms.Padding(2);
            this.buttonInsertUndoButton.Name = "buttonInsertUndoButton";
            this.buttonInsertUndoButton.Size = new System.Drawing.Size(125, 42);
            this.buttonInsertUndoButton.TabIndex = 0;
            this.buttonInsertUndoButton.Text = "Insert Undo";
            this.buttonInsertUndoButton.UseVisualStyleBackColor = true;
            this.buttonInsertUndoButton.Click += new System.EventHandler(this.OnButtonInsertUndo);
            // 
            // flowLayoutStaffSize
            // 
            this.flowLayoutStaffSize.AutoSize = true;
            this.flowLayoutStaffSize.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flowLayoutStaffSize.Controls.Add(this.labelStaffSize);
            this.flowLayoutStaffSize.Controls.Add(this.comboboxStaffSize);
            this.flowLayoutStaffSize.Location = new System.Drawing.Point(303, 53);
            this.flowLayoutStaffSize.Margin = new System.Windows.Forms.Padding(2);
            this.flowLayoutStaffSize.Name = "flowLayoutStaffSize";
            this.flowLayoutStaffSize.Size = new System.Drawing.Size(95, 23);
            this.flowLayoutStaffSize.TabIndex = 5;
            // 
            // flowLayoutLinks
            // 
            this.flowLayoutLinks.AutoSize = true;
            this.flowLayoutLinks.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flowLayoutLinks.Controls.Add(this.linkLyLearning);
            this.flowLayoutLinks.Controls.Add(this.linkLyReference);
            this.flowLayoutLinks.Controls.Add(this.linkTutorials);
            this.flowLayoutLinks.Controls.Add(this.linkUpgrade);
            this.flowLayoutLinks.Location = new System.Drawing.Point(13, 36);
            this.flowLayoutLinks.Margin = new System.Windows.Forms.Padding(2);
            this.flowLayoutLinks.Name = "flowLayoutLinks";
            this.flowLayoutLinks.Size = new System.Drawing.Size(324, 13);
            this.flowLayoutLinks.TabIndex = 9;
            // 
            // linkTutorials
            // 
            this.linkTutorials.AutoSize = true;
            this.linkTutorials.Location = new System.Drawing.Point(192, 0);
            this.linkTutorials.Name = "linkTutorials";
            this.linkTutorials.Size = new System.Drawing.Size(79, 13);
            this.linkTutorials.TabIndex = 3;
            this.linkTutorials.TabStop = true;
            this.linkTutorials.Text = "MsLily Tutorials";
            this.linkTutorials.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkTutorials_LinkClicked);
            // 
            // linkUpgrade
            // 
            this.linkUpgrade.AutoSize = true;
            this.linkUpgrade.Location = new System.Drawing.Point(277, 0);
            this.linkUpgrade.Name = "linkUpgrade";
            this.linkUpgrade.Size = new System.Drawing.Size(44, 13);
            this.linkUpgrade.TabIndex = 4;
            this.linkUpgrade.TabStop = true;
            this.linkUpgrade.Text = "Get SE!";
            this.linkUpgrade.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkUpgrade_LinkClicked);
            // 
            // checkBoxPageAttach
            // 
            this.checkBoxPageAttach.AutoSize = true;
            this.checkBoxPageAttach.Location = new System.Drawing.Point(57, 495);
            this.checkBoxPageAttach.Margin = new System.Windows.Forms.Padding(2);
            this.checkBoxPageAttach.Name = "checkBoxPageAttach";
            this.checkBoxPageAttach.Size = new System.Drawing.Size(97, 17);
            this.checkBoxPageAttach.TabIndex = 16;
            this.checkBoxPageAttach.Text = "Attach to Page";
            this.checkBoxPageAttach.UseVisualStyleBackColor = true;
            // 
            // checkBoxCropImages
            // 
            this.checkBoxCropImages.AutoSize = true;
            this.checkBoxCropImages.Location = new System.Drawing.Point(10, 495);
            this.checkBoxCropImages.Margin = new System.Windows.Forms.Padding(2);
            this.checkBoxCropImages.Name = "checkBoxCropImages";
            this.checkBoxCropImages.Size = new System.Drawing.Size(48, 17);
            this.checkBoxCropImages.TabIndex = 15;
            this.checkBoxCropImages.Text = "Crop";
            this.checkBoxCropImages.UseVisualStyleBackColor = true;
            // 
            // saveFileDialog1
            // 
            this.saveFileDialog1.FileOk += new System.ComponentModel.CancelEventHandler(this.saveFileDialog1_FileOk);
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            this.openFileDialog1.FileOk += new System.ComponentModel.CancelEventHandler(this.openFileDialog1_FileOk);
            // 
            // checkBoxRaggedRight
            // 
            this.checkBoxRaggedRight.AutoSize = true;
            this.checkBoxRaggedRight.Location = new System.Drawing.Point(152, 495);
            this.checkBoxRaggedRight.Margin = new System.Windows.Forms.Padding(2);
            this.checkBoxRaggedRight.Name = "checkBoxRaggedRight";
            this.checkBoxRaggedRight.Size = new System.Drawing.Size(64, 17);
            this.checkBoxRaggedRight.TabIndex = 17;
            this.checkBoxRaggedRight.Text = "Ragged";
            this.checkBoxRaggedRight.UseVisualStyleBackColor = true;
            this.checkBoxRaggedRight.CheckedChanged += new System.EventHandler(this.checkBoxRaggedRight_CheckedChanged);
            // 
            // checkBoxVerticalAlign
            // 
            this.checkBoxVerticalAlign.AutoSize = true;
            this.checkBoxVerticalAlign.Location = new System.Drawing.Point(216, 495);
            this.checkBoxVerticalAlign.Margin = new System.Windows.Forms.Padding(2);
            this.checkBoxVerticalAlign.Name = "checkBoxVerticalAlign";
            this.checkBoxVerticalAlign.Size = new System.Drawing.Size(87, 17);
            this.checkBoxVerticalAlign.TabIndex = 18;
            this.checkBoxVerticalAlign.Text = "Vertical Align";
            this.checkBoxVerticalAlign.UseVisualStyleBackColor = true;
            // 
            // checkboxToolTips
            // 
            this.checkboxToolTips.Appearance = System.Windows.Forms.Appearance.Button;
            this.checkboxToolTips.AutoSize = true;
            this.checkboxToolTips.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.checkboxToolTips.Cursor = System.Windows.Forms.Cursors.Help;
            this.checkboxToolTips.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.checkboxToolTips.Location = new System.Drawing.Point(402, 54);
            this.checkboxToolTips.Margin = new System.Windows.Forms.Padding(2);
            this.checkboxToolTips.Name = "checkboxToolTips";
            this.checkboxToolTips.Size = new System.Drawing.Size(24, 23);
            this.checkboxToolTips.TabIndex = 6;
            this.checkboxToolTips.Text = "?";
            this.checkboxToolTips.UseVisualStyleBackColor = true;
            this.checkboxToolTips.CheckedChanged += new System.EventHandler(this.checkboxToolTips_CheckedChanged);
            // 
            // checkboxFollowFontSize
            // 
            this.checkboxFollowFontSize.AutoSize = true;
            this.checkboxFollowFontSize.Location = new System.Drawing.Point(309, 76);
            this.checkboxFollowFontSize.Margin = new System.Windows.Forms.Padding(2);
            this.checkboxFollowFontSize.Name = "checkboxFollowFontSize";
            this.checkboxFollowFontSize.Size = new System.Drawing.Size(103, 17);
            this.checkboxFollowFontSize.TabIndex = 20;
            this.checkboxFollowFontSize.Text = "Follow Font Size";
            this.checkboxFollowFontSize.UseVisualStyleBackColor = true;
            this.checkboxFollowFontSize.CheckedChanged += new System.EventHandler(this.checkboxFollowFontSize_CheckedChanged);
            // 
            // MsLilyPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.Controls.Add(this.checkboxFollowFontSize);
            this.Controls.Add(this.checkboxToolTips);
            this.Controls.Add(this.checkBoxVerticalAlign);
            this.Controls.Add(this.checkBoxRaggedRight);
            this.Controls.Add(this.checkBoxCropImages);
            this.Controls.Add(this.checkBoxPageAttach);
            this.Controls.Add(this.flowLayoutLinks);
            this.Controls.Add(this.flowLayoutStaffSize);
            this.Controls.Add(this.buttonPanelSettings);
            this.Controls.Add(this.labelEditing);
            this.Controls.Add(this.tabGroupEditors);
            this.DoubleBuffered = true;
            this.Name = "MsLilyPanel";
            this.Size = new System.Drawing.Size(445, 562);
            this.tabAdv.ResumeLayout(false);
            this.tabAdv.PerformLayout();
            this.tabSimple.ResumeLayout(false);
            this.tabSimple.PerformLayout();
            this.tabGroupEditors.ResumeLayout(false);
            this.tabSnippets.ResumeLayout(false);
            this.tabSnippets.PerformLayout();
            this.tabExperimental.ResumeLayout(false);
            this.flowLayoutStaffSize.ResumeLayout(false);
            this.flowLayoutStaffSize.PerformLayout();
            this.flowLayoutLinks.ResumeLayout(false);
            this.flowLayoutLinks.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// Container for the non-control components; both ToolTips are constructed with it and are
        /// disposed with it in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.LinkLabel linkLyReference;
        private System.Windows.Forms.LinkLabel linkLyLearning;
        private System.Windows.Forms.Label labelEditing;
        private System.Windows.Forms.Button buttonPanelSettings;
        private System.Windows.Forms.Label labelStaffSize;
        /// <summary>
        /// Staff size entry. Its preset list starts with an empty item, and both its TextChanged
        /// and SelectedValueChanged events go to comboboxStaffSize_TextChanged.
        /// </summary>
        private System.Windows.Forms.ComboBox comboboxStaffSize;
        private System.Windows.Forms.TabPage tabAdv;
        private System.Windows.Forms.Button buttonAdvReplace;
        private System.Windows.Forms.Button buttonAdvReset;
        /// <summary>
        /// Advanced editor, with a MaxLength of 262143 characters, against 65535 for the Simple
        /// editor and the snippet editor.
        /// </summary>
        private System.Windows.Forms.TextBox textboxAdvCode;
        private System.Windows.Forms.Button buttonAdvInsert;
        private System.Windows.Forms.TabPage tabSimple;
        private System.Windows.Forms.Button buttonReplace;
        private System.Windows.Forms.Button buttonReset;
        private System.Windows.Forms.TextBox textboxCode;
        private System.Windows.Forms.Button buttonInsert;
        /// <summary>
        /// Holds the Simple, Advanced, Snippets and Experimental tab pages in that order; the
        /// constructor removes Experimental.
        /// </summary>
        private System.Windows.Forms.TabControl tabGroupEditors;
        private System.Windows.Forms.Button buttonRevert;
        private System.Windows.Forms.Button buttonAdvRevert;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutStaffSize;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutLinks;
        private System.Windows.Forms.CheckBox checkBoxPageAttach;
        private System.Windows.Forms.TabPage tabExperimental;
        private System.Windows.Forms.Button buttonInsertUndoButton;
        private System.Windows.Forms.Button buttonRemoveMsLilyCode;
        private System.Windows.Forms.CheckBox checkBoxCropImages;
        private System.Windows.Forms.LinkLabel linkTutorials;
        private System.Windows.Forms.LinkLabel linkUpgrade;
        private System.Windows.Forms.TabPage tabSnippets;
        private System.Windows.Forms.TextBox textboxSnippetEditor;
        private System.Windows.Forms.ListBox listboxSnippets;
        private System.Windows.Forms.Button buttonRemoveSnippet;
        private System.Windows.Forms.Button buttonNewSnippet;
        private System.Windows.Forms.Button buttonCopySnippet;
        private System.Windows.Forms.RadioButton radioSimpleSnippet;
        private System.Windows.Forms.RadioButton radioAdvSnippet;
        private System.Windows.Forms.Button buttonImportSnippets;
        private System.Windows.Forms.Button buttonExportSnippets;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.RadioButton radioWrapperSnippet;
        private System.Windows.Forms.RadioButton radioTemplateSnippet;
        private System.Windows.Forms.Button buttonInsertPlaceholderTag;
        /// <summary>
        /// Both wrapper combo boxes start with the single item 'MsLily Default' and must keep
        /// matching items for SelectDefaultWrapperSnippet.
        /// </summary>
        private System.Windows.Forms.ComboBox comboboxSimpleTabWrapper;
        /// <summary>
        /// Starts hidden; LayoutTabSnippets makes it visible.
        /// </summary>
        private System.Windows.Forms.Label labelSnippetEditorNag;
        private System.Windows.Forms.ComboBox comboboxAdvTabWrapper;
        private System.Windows.Forms.CheckBox checkboxDefaultWrapper;
        private System.Windows.Forms.Label labelAdvTabWrapper;
        private System.Windows.Forms.Label labelSimpleTabWrapper;
        private System.Windows.Forms.Button buttonAdvSaveSnippet;
        private System.Windows.Forms.Button buttonSimpleSaveSnippet;
        private System.Windows.Forms.Button buttonGetIndexFromStringTest;
        private System.Windows.Forms.Button buttonIsMsLilyImageTest;
        private System.Windows.Forms.Button buttonIsMsLilyImageAltTest;
        private System.Windows.Forms.Button buttonAltTextEqualityTest;
        private System.Windows.Forms.Button buttonAltTextEqualityLocalTest;
        private System.Windows.Forms.Button buttonCleanUpImagesTest;
        private System.Windows.Forms.Button buttonCopyCutNewTest;
        private System.Windows.Forms.Button buttonCopyCutTest;
        private System.Windows.Forms.Button buttonPasteTest;
        private System.Windows.Forms.Button buttonPasteNewTest;
        private System.Windows.Forms.Button buttonListImagesViaXML;
        private System.Windows.Forms.Button buttonConvertTagging;
        private System.Windows.Forms.Button buttonTestSequence;
        private System.Windows.Forms.CheckBox checkBoxRaggedRight;
        private System.Windows.Forms.Button button30Images;
        private System.Windows.Forms.CheckBox checkBoxVerticalAlign;
        /// <summary>
        /// Tool tips for the panel's controls, active only while checkboxToolTips is checked.
        /// </summary>
        private System.Windows.Forms.ToolTip toolTipsPanel;
        private System.Windows.Forms.CheckBox checkboxToolTips;
        /// <summary>
        /// Tool tip for checkboxToolTips itself, made active in every layout pass.
        /// </summary>
        private System.Windows.Forms.ToolTip toolTipsButton;
        private System.Windows.Forms.CheckBox checkboxFollowFontSize;
    }
}
