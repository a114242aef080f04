/*
 * Detects text or images inserted into Word documents by stepping small state machines on named
 * events. DNDTumbler matches one selection change followed by three document changes that keep the
 * same selection length, and then raises DNDEvent. PasteTumbler raises PasteEvent after a ribbon
 * paste, or after a selection change that lands the remembered copy length past a right-click
 * point. Both hand their handlers one reused InsertDetails object and then reset their state. That
 * object holds the source and destination document names, the inserted length and position, and a
 * slice of the document's WordOpenXML.
 */
using System;
using System.Windows.Forms;
using Microsoft.Office.Interop.Word;
using Microsoft.Office.Tools.Word;
using Word=Microsoft.Office.Interop.Word;
using MsLily;
using System.Linq;

namespace MsLily
{
    /// <summary>
    /// State is kept across calls to Tumble. A step that does not match the expected one resets the
    /// sequence, and only a selection change restarts it.
    /// </summary>
    public class DNDTumbler
    {
        private Microsoft.Office.Interop.Word.Application app;
        /// <summary>
        /// The same instance goes to every handler and is then partly reset. A handler that keeps
        /// it sees sellen and selstart return to -1, while src and dest keep their values.
        /// </summary>
        public InsertDetails eventdetails;
        private EventHandler<InsertDetails> dndEventHandlers;
        /// <summary>
        /// Handlers are combined in a compare-and-swap loop. If another thread replaced the
        /// delegate between the read and the swap, the combine is retried against the new value, so
        /// no subscription is dropped.
        /// </summary>
        public event EventHandler<InsertDetails> DNDEvent
        {
            add
            {
                EventHandler<InsertDetails> originalHandler, newHandler;
                do
                {
                    originalHandler = this.dndEventHandlers;
                    newHandler = (EventHandler<InsertDetails>)Delegate.Combine(originalHandler, value);
                }
                while (System.Threading.Interlocked.CompareExchange(ref this.dndEventHandlers, newHandler, originalHandler) != originalHandler);
            }
            remove
            {
                EventHandler<InsertDetails> originalHandler, newHandler;
                do
                {
                    originalHandler = this.dndEventHandlers;
                    newHandler = (EventHandler<InsertDetails>)Delegate.Remove(originalHandler, value);
                }
                while (System.Threading.Interlocked.CompareExchange(ref this.dndEventHandlers, newHandler, originalHandler) != originalHandler);
            }
        }

        /// <summary>
        /// Index into Teeth of the next expected step, from 0 to 3.
        /// </summary>
        private int currentstep;

        /// <summary>
        /// Source name held before src last changed. It is reported as the source when src and dest
        /// turn out to be the same document.
        /// </summary>
        private string prevsrcdoc = "";

        /// <summary>
        /// Marks the range with a bookmark, serialises the whole document to WordOpenXML, and
        /// returns the text from the bookmark name up to, but not including, the next closing run
        /// tag. Any failure returns the empty string.
        /// </summary>
        private string RangeToXML(Word.Range rng)
        {
            string xml="";
            Word.Bookmark b = null;
            try
            {
                // The tick count makes the name vary between calls, so IndexOf can find this
                // marker in the package.
                string mkr = "DNDTumblerData" + DateTime.Now.Ticks;
                b = rng.Document.Bookmarks.Add(mkr,rng);
                string pkg = rng.Document.WordOpenXML;
                int start = pkg.IndexOf(mkr);
                int end = pkg.IndexOf("</w:r>", start+1);
                xml = pkg.Substring(start, end-start);
            }
            catch
            {

            }
            finally
            {
                // The bookmark is removed after the markup is read, even if reading it failed.
                if (b != null) b.Delete();
            }
            return xml;
        }

        private void Reset()
        {
            // src, dest and XML are not cleared, so the next sequence compares against the last
            // source name.
            currentstep=0;
            eventdetails.sellen=-1;
            eventdetails.selstart=-1;
            Report(-1,null);
        }

        private void Report(int step, Word.Selection sel)
        {
            Globals.MsLilyAddIn.Log(LogLevels.InsertionTumbler, "DNDTumbler step " + step + (sel == null ? "" : " at " + sel.Start + " in " + sel.Document.Name));
        }

        /// <summary>
        /// Expected step for each value of currentstep: a selection change, then three document
        /// changes.
        /// </summary>
        private InsertStepType[] Teeth = new InsertStepType[]{InsertStepType.SelectionChange, InsertStepType.DocumentChange, InsertStepType.DocumentChange, InsertStepType.DocumentChange};

        public DNDTumbler(Microsoft.Office.Interop.Word.Application application)
        {
            app = application;
            eventdetails = new InsertDetails();
            Reset();
        }

        public bool Tumble(InsertStepType step, Word.Selection sel=null)
        {
            // If the caller gives no selection, the application's current selection is used.
            if (sel==null)
                sel = app.Selection;

            int startmove = -1;
            try
            {
                // If the selection length can't be read, the step is ignored and the state is left
                // unchanged.
                startmove = sel.Range.End - sel.Range.Start;
            }
            catch
            {
                return false;
            }
            // Example: a selection change in A sets src to A. A document change in B with 5
            // characters selected sets dest to B and sellen to 5. Two more document changes in B
            // with 5 selected raise DNDEvent. A different name or length at step 2 or 3 resets.
            if (step==Teeth[currentstep]) // the tumble advances!
            {
                switch(currentstep)
                {
                case 0:
                    // src changes only when the selection moves to another document, which keeps
                    // prevsrcdoc one name behind.
                    if (eventdetails.src != sel.Document.Name)
                    {
                        prevsrcdoc = eventdetails.src;
                        eventdetails.src = sel.Document.Name;
                    }

                    currentstep=1;
                    break;
                case 1:
                    eventdetails.dest = sel.Document.Name;
                    eventdetails.sellen = startmove;
                    currentstep++;
                    break;
                case 2:
                    if (String.Equals(sel.Document.Name,eventdetails.dest) && startmove==eventdetails.sellen)
                        currentstep++;
                    else
                        Reset();
                    break;
                case 3:
                    if (String.Equals(sel.Document.Name,eventdetails.dest) && startmove==eventdetails.sellen)
                    {
                        // When source and destination match, the name held before src last changed
                        // is reported as the source instead.
                        if (String.Equals(eventdetails.src,eventdetails.dest))
                        {
                            eventdetails.src = prevsrcdoc;
                        }
                        // Position and markup come from the application's selection at this moment
                        // rather than from sel.
                        eventdetails.selstart = app.Selection.Start;
                        eventdetails.XML = RangeToXML(app.Selection.Range);
                        // Handlers run synchronously before Reset, so they see the filled details.
                        if (dndEventHandlers!=null) dndEventHandlers(this,eventdetails);
                        Reset();
                        return true;
                    }
                    else
                        Reset();
                    break;
                default:
                    break;;
                }
            }
            else
            {
                // A mismatched selection change starts a new sequence at step 1 rather than 0,
                // since it already counts as the first tooth.
                Reset();
                if (step==InsertStepType.SelectionChange)
                {
                    if (eventdetails.src != sel.Document.Name)
                    {
                        prevsrcdoc = eventdetails.src;
                        eventdetails.src = sel.Document.Name;
                    }

                    eventdetails.src=sel.Document.Name;
                    currentstep=1;
                }
            }
            return false;
        }

        /// <summary>
        /// Adds to the existing handlers through the event accessor.
        /// </summary>
        public void Handler(EventHandler<InsertDetails> dndhandler)
        {
            DNDEvent+= dndhandler;
        }
    }

    /// <summary>
    /// Remembers the length of the last copy or cut and the position of a right-click. It treats
    /// the next paste command, or a cursor move to that position plus the length, as a paste.
    /// </summary>
    public class PasteTumbler
    {
        private Microsoft.Office.Interop.Word.Application app;
        public InsertDetails eventdetails;
        private EventHandler<InsertDetails> pasteEventHandlers;
        public event EventHandler<InsertDetails> PasteEvent
        {
            add
            {
                EventHandler<InsertDetails> originalHandler, newHandler;
                do
                {
                    originalHandler = this.pasteEventHandlers;
                    newHandler = (EventHandler<InsertDetails>)Delegate.Combine(originalHandler, value);
                }
                while (System.Threading.Interlocked.CompareExchange(ref this.pasteEventHandlers, newHandler, originalHandler) != originalHandler);
            }
            remove
            {
                EventHandler<InsertDetails> originalHandler, newHandler;
                do
                {
                    originalHandler = this.pasteEventHandlers;
                    newHandler = (EventHandler<InsertDetails>)Delegate.Remove(originalHandler, value);
                }
                while (System.Threading.Interlocked.CompareExchange(ref this.pasteEventHandlers, newHandler, originalHandler) != originalHandler);
            }
        }

        int prerightclicksize=-1;
        /// <summary>
        /// Cursor start at the last tracked right-click, or -1 when there is none.
        /// </summary>
        int prerightclicklocation = -1;
        /// <summary>
        /// Set by a ribbon paste or by a matching selection change. The next selection change then
        /// reports the paste.
        /// </summary>
        bool postpaste = false;
        /// <summary>
        /// True from a right-click with a known copy length until a later step does not match it.
        /// </summary>
        bool postrightclick = false;

        /// <summary>
        /// Unlike DNDTumbler's version, this finds the next run start tag after the bookmark name
        /// and returns that whole run element. The +6 adds the six characters of the closing tag.
        /// </summary>
        private string RangeToXML(Word.Range rng)
        {
            string xml="";
            Word.Bookmark b = null;
            try
            {
                string mkr = "DNDTumblerData" + DateTime.Now.Ticks;
                b = rng.Document.Bookmarks.Add(mkr,rng);
                string pkg = rng.Document.WordOpenXML;
                int start = pkg.IndexOf(mkr);
                start = pkg.IndexOf("<w:r ",start);
                int end = pkg.IndexOf("</w:r>", start+1);
                end+=6;
                xml = pkg.Substring(start, end-start);
            }
            catch
            {

            }
            finally
            {
                if (b != null) b.Delete();
            }
            return xml;
        }

        /// <summary>
        /// sellen is not cleared, so the last copy length carries over to later pastes.
        /// </summary>
        private void Reset()
        {
            eventdetails.selstart=-1;
            postpaste = false;
            postrightclick = false;
            prerightclicklocation = -1;
            Report(InsertStepType.Unknown,null);
        }

        private void Report(InsertStepType step, Word.Selection sel)
        {
            Globals.MsLilyAddIn.Log(LogLevels.InsertionTumbler, "PasteTumbler step " + step + (sel == null ? "" : " at " + sel.Start + " in " + sel.Document.Name));
        }

        public PasteTumbler(Microsoft.Office.Interop.Word.Application application)
        {
            app = application;
            eventdetails = new InsertDetails();
            Reset();
            // The clipboard seeds the expected paste length: an image counts as 1, and text counts
            // its characters without carriage returns, so "ab\r\ncd" gives 5. Otherwise sellen
            // stays -1.
            if (Clipboard.ContainsImage())
            {
                eventdetails.sellen = 1; // image
            }
            else if (Clipboard.ContainsText())
            {
                eventdetails.sellen = Clipboard.GetText().Replace("\r","").Count();
            }
        }

        public bool Tumble(InsertStepType step, Word.Selection sel=null)
        {
            if (sel==null)
                sel = app.Selection;

            Range rng;

            switch(step)
            {
            case InsertStepType.RightClick:
                // Right-clicks are tracked only when a copy length is known.
                if (eventdetails.sellen>0)
                {
                    Report(step,sel);
                    prerightclicksize = app.ActiveDocument.Characters.Count;
                    prerightclicklocation = sel.Range.Start;
                    postrightclick = true;
                }
                break;
            case InsertStepType.RibbonPaste:
                postpaste=true;
                break;
            case InsertStepType.RibbonCopyCut:
                // A copy or cut records the selected length as the size of the next paste.
                eventdetails.sellen = sel.Range.End - sel.Range.Start;
                break;
            case InsertStepType.SelectionChange:
                // Example: a right-click at 100 with sellen 5, followed by a cursor move to 105,
                // is taken as a paste. Any other move ends the right-click tracking.
                if (postrightclick&&sel.Range.Start==prerightclicklocation+eventdetails.sellen)
                {
                    postpaste=true;
                }
                else
                {
                    postrightclick=false;
                }
                if (postpaste)
                {
                    Report(step,sel);
                    // get inserted range
                    Microsoft.Office.Interop.Word.Document doc=app.ActiveDocument;
                    // The inserted range is taken as the sellen characters just before the cursor,
                    // which assumes the paste left the cursor at its end. An unknown (-1) or stale
                    // length is kept between 0 and the cursor position.
                    rng = doc.Range(app.Selection.Start-Math.Max(0,Math.Min(eventdetails.sellen,app.Selection.Start)),app.Selection.Start);
                    eventdetails.XML = RangeToXML(rng);
                    // dest is set before the event is raised, so handlers see the document pasted
                    // into.
                    eventdetails.dest = sel.Document.Name;
                    // Handlers run before Reset clears selstart and the flags.
                    if (pasteEventHandlers!=null) pasteEventHandlers(this,eventdetails);
                    Reset();
                    return true;
                }
                break;
            default:
                // Any other step ends the right-click tracking but leaves a pending ribbon paste
                // in place.
                postrightclick=false;
                break;
            }
            return false;
        }

        /// <summary>
        /// This assigns rather than combines, so it replaces every handler added through
        /// PasteEvent.
        /// </summary>
        public void Handler(EventHandler<InsertDetails> pastehandler)
        {
            pasteEventHandlers = pastehandler;
        }
    }

    /// <summary>
    /// Details shared with handlers. A value of -1 in sellen or selstart means not known, and the
    /// names and XML start empty.
    /// </summary>
    public class InsertDetails : EventArgs
    {
        public string dest;
        public string src="";
        public int sellen;
        public int selstart;
        public string XML;

        public InsertDetails()
        {
            dest = src = XML = "";
            sellen = selstart = -1;
        }
    }
}
