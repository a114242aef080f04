/*
 * Supplies the Office ribbon with its markup and handles its callbacks, forwarding presses to the
 * add-in's Dispatcher as CoreMessage values. The IRibbonUI received in Ribbon_Load is kept so that
 * later refreshes can call Invalidate, which makes Office query the callbacks again. The dynamic
 * menu is rebuilt from templates_ on each query, and OnMenuItem maps a pressed button's id back to
 * an index in the add-in's template list. Copy and cut are handled by the add-in and suppress
 * Word's built-in command, while paste only sets a flag and lets Word paste.
 */
using System;

using System.Collections.Generic;
using System.Linq;

using Microsoft.Office.Core;
using System.Reflection;
using System.IO;

using System.Drawing;
using MsLily.Properties;

namespace MsLily
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public class MsLilyRibbon : Microsoft.Office.Core.IRibbonExtensibility
    {
        /// <summary>
        /// This is null until Office calls Ribbon_Load, and OnMenuRefresh and Update dereference
        /// it, so they depend on that call having happened.
        /// </summary>
        private Microsoft.Office.Core.IRibbonUI ribbon;
        private List<MsLilyTemplate> templates_;
        public List<MsLilyTemplate> templates
        {
            get { return templates_; }
        }

        public MsLilyRibbon(List<MsLilyTemplate> templates)
        {
            templates_ = templates;
        }

        #region IRibbonExtensibility Members

        public string GetCustomUI(string ribbonID)
        {
            // GetResourceText matches this name against the embedded resources ignoring case; if
            // none matches, null is returned to Office.
            return GetResourceText("MsLily.MsLilyRibbon.xml");
        }

        public List<MsLilyTemplate> Templates()
        {
            return templates_;
        }


        public void Ribbon_Load(Microsoft.Office.Core.IRibbonUI ribbonUI)
        {
            ribbon = ribbonUI;
        }

        public void OnRibbonButton_Editor(Microsoft.Office.Core.IRibbonControl control)
        {
            // With no open document the press is ignored and nothing is dispatched.
            if (Globals.MsLilyAddIn.Application.Documents.Count == 0)
                return;

            Globals.MsLilyAddIn.Dispatcher( CoreMessage.RibbonButton_Editor);
        }

        public void OnButtonSettings(Microsoft.Office.Core.IRibbonControl control)
        {
            Globals.MsLilyAddIn.ShowSettingsDialog();
        }

        public void OnButtonCopy(Microsoft.Office.Core.IRibbonControl control, ref bool CancelDefault)
        {
            // InsertLock is tumbled before dispatching, and CancelDefault = true then stops Word's
            // own copy from also running.
            Globals.MsLilyAddIn.InsertLock.Tumble(InsertStepType.RibbonCopyCut, null);
            Globals.MsLilyAddIn.Dispatcher( CoreMessage.RibbonButton_Copy);
            CancelDefault = true;
        }

        public void OnButtonCut(Microsoft.Office.Core.IRibbonControl control, ref bool CancelDefault)
        {
            Globals.MsLilyAddIn.InsertLock.Tumble(InsertStepType.RibbonCopyCut, null);
            Globals.MsLilyAddIn.Dispatcher( CoreMessage.RibbonButton_Cut);
            CancelDefault = true;
        }

        public void OnButtonPaste(Microsoft.Office.Core.IRibbonControl control, ref bool CancelDefault)
        {
            // Unlike copy and cut, nothing is dispatched here: the flag is set and CancelDefault
            // stays false, so Word performs the paste itself.
            Globals.MsLilyAddIn.InsertLock.Tumble(InsertStepType.RibbonPaste, null);
            Globals.MsLilyAddIn.msl_FlagPasting = true;
            CancelDefault = false;
        }

        public void OnContextMenuSelectText(Microsoft.Office.Core.IRibbonControl control)
        {
            Globals.MsLilyAddIn.Dispatcher( CoreMessage.ContextMenu_SendToMsLily);
        }

        public Bitmap GetImage_ButtonEditor(Microsoft.Office.Core.IRibbonControl control)
        {
            return new Bitmap(global::MsLily.Properties.Resources.ImageButtonEditor);
        }

        public void OnMenuRefresh(Microsoft.Office.Core.IRibbonControl c)
        {
            ribbon.Invalidate();
        }

        public void OnMenuItem(Microsoft.Office.Core.IRibbonControl c)
        {
            int btnNum = -1;
            // check if its the refresh button
            if (string.Equals(c.Id, "menurefresh"))
            {
                // Refresh takes the add-in's current template list rather than the cached
                // templates_, then invalidates the ribbon so the menu is rebuilt.
                Update(Globals.MsLilyAddIn.templates);
                return;
            }

            if (Globals.MsLilyAddIn.Application.Documents.Count == 0)
                return;

            // otherwise, try find the button index
            try
            {
                // Ids are built as "menubutton" plus an index, so "menubutton3" yields 3; an id
                // that is too short or not numeric throws inside the try, is logged and is
                // ignored.
                btnNum = Convert.ToInt32(c.Id.Substring("menubutton".Length));
            }
            catch (Exception e)
            {
                Globals.MsLilyAddIn.LogError("MsLilyRibbon::OnMenuItem()", "Convert.ToInt32() threw exception: " + e.Message);
                return;
            }

            // if invalid
            if (btnNum < 0 || btnNum >= Globals.MsLilyAddIn.templates.Count)
                return;

            // The index is applied to the add-in's list, so that list must hold the same order as
            // the templates_ the menu was built from.
            Globals.MsLilyAddIn.Dispatcher( CoreMessage.RibbonButton_TemplateSelected, 
                Globals.MsLilyAddIn.templates[btnNum]);
        }

        /// <summary>
        /// Built in templates_ order so that ids line up with list indexes. Labels are XML-escaped so
        /// names containing &amp; or " keep the markup valid.
        /// </summary>
        public string GetDynamicMenuContent(Microsoft.Office.Core.IRibbonControl c)
        {
            string ret = "<menu xmlns=\"http://schemas.microsoft.com/office/2006/01/customui\">";

            // always have this thing
            ret = ret + Environment.NewLine
                    + "<button id=\"menurefresh\" label=\"Refresh\" onAction=\"OnMenuItem\"/>";
            // The refresh button and separator always come first, but template buttons are still
            // numbered from 0.
            ret += "<menuSeparator id=\"separator\" />";

            int counter = 0;
            foreach (MsLilyTemplate item in templates_)
            {
                // With two templates this emits menubutton0 and menubutton1, which OnMenuItem
                // parses back to indexes 0 and 1.
                ret = ret + Environment.NewLine + "<button id=\"menubutton" + counter + "\" label=\""
                    + System.Security.SecurityElement.Escape(item.name) + "\" onAction=\"OnMenuItem\"/>";
                counter++;
            }
            ret = ret + Environment.NewLine + "</menu>";
            return ret;
        }

        public void Update(List<MsLilyTemplate> templates)
        {
            templates_ = templates;
            // Invalidate makes Office query the ribbon's callbacks again, so GetDynamicMenuContent
            // runs on the new list.
            ribbon.Invalidate();
        }

        #endregion

        #region Helpers

        private string GetResourceText(string resourceName)
        {
            System.Reflection.Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();
            // Every manifest resource name is scanned so that the comparison can ignore case, and
            // the first match is read whole as text.
            string[] resourceNames = asm.GetManifestResourceNames();
            for (int i = 0; i < resourceNames.Length; ++i)
            {
                if (string.Compare(resourceName, resourceNames[i], StringComparison.OrdinalIgnoreCase) == 0)
                {
                    using (StreamReader resourceReader = new StreamReader(asm.GetManifestResourceStream(resourceNames[i])))
                    {
                        if (resourceReader != null)
                        {
                            return resourceReader.ReadToEnd();
                        }
                    }
                }
            }
            return null;
        }
        #endregion
    }
}
