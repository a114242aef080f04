/*
 * Exposes a COM-visible object whose methods forward to the add-in instance held in
 * Globals.MsLilyAddIn, so callers outside the managed add-in can reach its template loading, path
 * checks, document lookup, compilation and panel insert. Methods that take a document name first
 * resolve it with FindMsLilyDoc, and return an empty string or false when no document matches.
 */
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace MsLily
{
    /// <summary>
    /// ClassInterfaceType.None exposes only the IAddInHelper members to COM.
    /// StandardOleMarshalObject makes calls from other apartments go through standard OLE
    /// marshaling.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None), ComVisible(true)]
    public class AddInHelper : StandardOleMarshalObject, IAddInHelper
    {
        public int MsLilyAddIn_5_LoadTemplates()
        {
            return Globals.MsLilyAddIn.LoadTemplates();
        }

        public bool MsLilyAddIn_10_CheckLilyPondPath(string filename)
        {
            return Globals.MsLilyAddIn.CheckLilyPondPath(filename);
        }

        public bool MsLilyAddIn_14_PanelCount()
        {
            return Globals.MsLilyAddIn.CheckPanelCount();
        }

        public bool MsLilyAddIn_15_FindMsLilyDoc(Document doc)
        {
            // The found document is discarded, and only the success flag is returned.
            MsLilyDoc foundDoc = null;
            return Globals.MsLilyAddIn.FindMsLilyDoc(doc, ref foundDoc);
        }

        public bool MsLilyAddIn_20_FindMsLilyDoc(string docname)
        {
            MsLilyDoc foundDoc = null;
            return Globals.MsLilyAddIn.FindMsLilyDoc(docname, ref foundDoc);
        }

        public string MsLilyAddIn_25_CompileLyCode(string docname)
        {
            MsLilyDoc doc = null;
            if (Globals.MsLilyAddIn.FindMsLilyDoc(docname, ref doc))
                return Globals.MsLilyAddIn.CompileLyCode(doc);
            else
                return "";
        }

        public bool MsLilyDoc_1000_OnPanelButtonInsert(string docname)
        {
            MsLilyDoc doc = null;
            if (Globals.MsLilyAddIn.FindMsLilyDoc(docname, ref doc))
                return doc.OnPanelButtonInsert();
            else
                return false;
        }
    }
}
