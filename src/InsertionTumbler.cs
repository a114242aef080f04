/*
 * Feeds Word events to two insertion detectors: right-clicks and document changes from the
 * application, and any step a caller passes to Tumble, go first to the paste detector and then to
 * the drag-and-drop detector. PasteHandler, DNDHandler and Handlers each add subscribers to a
 * detector's result.
 */
using System;
using System.Windows.Forms;
using Microsoft.Office.Interop.Word;
using Microsoft.Office.Tools.Word;
using Word=Microsoft.Office.Interop.Word;
using MsLily;
using System.Runtime.CompilerServices;

namespace MsLily
{
    public class InsertionTumbler
    {
        private DNDTumbler DNDLock;
        private PasteTumbler PasteLock;

        public InsertionTumbler(Microsoft.Office.Interop.Word.Application application)
        {
            DNDLock = new DNDTumbler(application);
            PasteLock = new PasteTumbler(application);
            application.WindowBeforeRightClick += new ApplicationEvents4_WindowBeforeRightClickEventHandler(Handler_WindowBeforeRightClick);
            application.DocumentChange += new ApplicationEvents4_DocumentChangeEventHandler(Handler_DocumentChange);
        }

        private void Handler_WindowBeforeRightClick(Microsoft.Office.Interop.Word.Selection Sel, ref bool Cancel)
        {
            // Cancel is left unchanged, so Word still shows its menu.
            Tumble(InsertStepType.RightClick, Sel);
        }

        private void Handler_DocumentChange()
        {
            Tumble(InsertStepType.DocumentChange);
        }


        public void PasteHandler(EventHandler<InsertDetails> pastehandler)
        {
            PasteLock.PasteEvent += pastehandler;
        }

        public void DNDHandler(EventHandler<InsertDetails> dndhandler)
        {
            DNDLock.DNDEvent += dndhandler;
        }

        public void Handlers(EventHandler<InsertDetails> pastehandler, EventHandler<InsertDetails> dndhandler)
        {
            PasteLock.PasteEvent += pastehandler;
            DNDLock.DNDEvent += dndhandler;
        }

        /// <summary>
        /// When the paste detector reports an insertion, the drag-and-drop detector is not stepped
        /// for that event. The result is true only when a detector raised its event.
        /// </summary>
        public bool Tumble(InsertStepType step, Word.Selection sel=null)
        {
            if (PasteLock.Tumble(step,sel)) return true;
            if (DNDLock.Tumble(step,sel)) return true;
            return false;
        }
    }
}
