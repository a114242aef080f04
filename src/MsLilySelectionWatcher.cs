using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Office.Interop.Word;

namespace MsLily
{

    /// <summary>
    /// A snapshot of the selection and shape counts for one poll. Every field starts at -1 or null
    /// until it is filled.
    /// </summary>
    public class DocStateRecord
    {
        // contains the bundled record info for a document at any one time.
        // eventtype is -1 yet to be determined, 1 is ordinary selection/document change, 2 is document change or DND begin, 3 is the DND insert event.
        public int eventtype;
        public int selstart;
        public int selend;
        public string fullname;
        public int ishcount;
        public int shcount;
        public int count;

        public string prevfullname;
        public int prevcount;


        public DocStateRecord()
        {
            eventtype = selstart = selend = ishcount = shcount = count = prevcount = -1;
            fullname = prevfullname = null;
        }

        /// <summary>
        /// eventtype is left out of the comparison, so two records that differ only in
        /// classification count as the same state.
        /// </summary>
        public static bool SameState(DocStateRecord a, DocStateRecord b)
        {
            if (a.selstart == b.selstart && a.selend == b.selend && string.Equals(a.fullname, b.fullname) && a.ishcount == b.ishcount && a.shcount == b.shcount && a.count == b.count
                && string.Equals(b.prevfullname, a.prevfullname) && a.prevcount == b.prevcount)
                return true;
            return false;
        }
    }


    /// <summary>
    /// Polls the Word selection on a background thread and reports each change through
    /// ProgressChanged. The progress percentage carries the event type (1, 2 or 3) and the user
    /// state carries the DocStateRecord.
    /// </summary>
    public class MsLilySelectionWatcher : IDisposable
    {
        // instance variables
        private Microsoft.Office.Interop.Word.Application app;
        public bool disposed = false;

        bool stopwatching = false;
    
        private BackgroundWorker bgnd_SelectionMonitor;


        Queue<string> logQueue;
        Stack<DocStateRecord> history;

        public event ProgressChangedEventHandler ProgressChanged;

        /* polling interval (in milliseconds) */
        int frequency=75;

        public MsLilySelectionWatcher(Microsoft.Office.Interop.Word.Application App, int pollfreq=50)
        {
            app = App;
            frequency = pollfreq;
            history = new Stack<DocStateRecord>();
            history.Push(new DocStateRecord());
            logQueue = new Queue<string>();
            logQueue.Enqueue("Begin MsLilySelectionWatcher log (default content at object creation.)" + Environment.NewLine);
            bgnd_SelectionMonitor = new BackgroundWorker();
            bgnd_SelectionMonitor.WorkerReportsProgress = true;
            bgnd_SelectionMonitor.WorkerSupportsCancellation = true;
            bgnd_SelectionMonitor.DoWork += new DoWorkEventHandler(bgnd_SelectionMonitor_DoWork);
            bgnd_SelectionMonitor.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgnd_SelectionMonitor_BackgroundCompleted);
            bgnd_SelectionMonitor.ProgressChanged += new ProgressChangedEventHandler(bgnd_SelectionMonitor_ProgressChanged);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Protect against multiple calls:
            if (disposed)
            {
                return;
            }

            // manage other objects in here; the polling loop ends at its next check
            Stop();
            bgnd_SelectionMonitor.Dispose();

            disposed = true;
        }


        ~MsLilySelectionWatcher() {
            // This will be executed by the GC before the object is removed from memory
            Dispose(false);
        }

        void Log(object sender,string message)
        {
            lock (logQueue)
            {
                logQueue.Enqueue(DateTime.Now.ToString("HH:mm:ss.fff: ") + message + Environment.NewLine);
                if (logQueue.Count > 500)
                    logQueue.Dequeue();
            }
        }

        public string GetLog()
        {
            string retval="";
            lock (logQueue)
                foreach (string s in logQueue)
                    retval += s;
            return retval;
        }

        public void Stop()
        {
            stopwatching = true;
        }

        /// <summary>
        /// Waits, handling the UI thread's messages, until the running loop has seen the stop,
        /// since RunWorkerAsync throws while the worker is still busy.
        /// </summary>
        public void Restart()
        {
            Stop();
            while (bgnd_SelectionMonitor.IsBusy)
                System.Windows.Forms.Application.DoEvents();
            Start();
        }

        public void Start()
        {	// this is pretty important!
            stopwatching = false;
            // Installs the Windows Forms context on the calling thread before starting, so the
            // BackgroundWorker raises ProgressChanged on that UI thread.
            System.Threading.SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            bgnd_SelectionMonitor.RunWorkerAsync();
        }

        /// <summary>
        /// Fills prevcount with the total shape count of the document in prev. Within the same
        /// document it just copies the current count. On failure it uses 0.
        /// </summary>
        private void GetPreviousDocImageCount(DocStateRecord rec, DocStateRecord prev)
        {
            if (string.Equals(rec.fullname,prev.fullname))
            {
                rec.prevfullname = rec.fullname;
                rec.prevcount = rec.count;
                return;
            }
            int x = 0;
            try
            {
                rec.prevfullname = prev.fullname;
                Document prevdoc = null;
                foreach (Document doc in app.Documents)
                {
                    if (doc != null && string.Equals(doc.FullName,prev.fullname))
                        prevdoc = doc;
                }
                x=1;
                // If no open document matches, prevdoc is null. This line then throws and the
                // catch sets prevcount to 0.
                InlineShapes ish = prevdoc.InlineShapes;
                Shapes sh = prevdoc.Shapes;
                x=2;
                if (ish != null && sh != null)
                {
                    rec.prevcount = ish.Count + sh.Count;
                }
                else
                {
                    rec.prevcount=0;
                }
            }
            catch (Exception e)
            {
                Log(this,"GetPreviousDocImageCount(): exception at step " + x + " during prev Document access. Message: " + e.Message);
                rec.prevcount = 0;
            }
        }

        bool DoWork_IfStartupOrIgnoring()
        {
            try
            {
                // Don't process on startup when no Word Windows are open.
                if (app.Selection == null || app.Documents.Count < 1)
                {
                    return true; // skip rest
                }
                // Return if another object has pressed off on this handler
                if (Globals.MsLilyAddIn.DisableHandlerSelectionChange)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Log(this,"Exception 0 during DoWork while(): perhaps a stale app object? Message: " + ex.Message);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns false when the selection cannot be read, so the caller skips this poll. The
        /// record then has zero shape counts.
        /// </summary>
        bool DoWork_FillDocStateRecord(Selection cursel, ref DocStateRecord prev, ref DocStateRecord rec)
        {
            try
            {
                if (cursel==null)
                {
                    Log(this,"DoWork_FillDocStateRecord(): app.Selection is null - exiting loop early - probably closing document or Word.");
                    return false;
                }
                if (cursel.Document==null)
                {
                    Log(this,"DoWork_FillDocStateRecord(): app.Selection.Document is null - exiting loop early - probably closing document or Word.");
                    return false;
                }
                rec.fullname = cursel.Document.FullName;
                if (cursel.InlineShapes != null)
                    rec.ishcount = cursel.InlineShapes.Count;
                else
                    rec.ishcount=0;
                if (cursel.ShapeRange != null)
                    rec.shcount = cursel.ShapeRange.Count;
                else
                    rec.shcount=0;
                // count is the number of shapes in the current selection, not in the whole
                // document.
                rec.count = rec.ishcount + rec.shcount;
                rec.selstart = cursel.Start;
                rec.selend = cursel.End;

                if (prev!=null)
                {
                    rec.prevcount=prev.count;
                    rec.prevfullname=prev.fullname;
                }
            }
            catch (Exception ex)
            {
                Log(this,"Exception 2 during DoWork while(): error checking shape counts. Probably an invalid current selection (no docs open)." +  ex.Message);
                rec.ishcount=0;
                rec.shcount=0;
                rec.count=rec.ishcount+rec.shcount;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Records a switch of document as event type 2 and pushes it onto the history. The very
        /// first record is not reported, since it has no earlier name.
        /// </summary>
        bool DoWork_IsDocumentChange(ref DocStateRecord prev, ref DocStateRecord rec)
        {
            // case: who cares about startup changes
            if (string.IsNullOrEmpty(prev.fullname) && string.IsNullOrEmpty(prev.prevfullname))
                return false;
            // case: no change at all
            if (prev.selstart == rec.selstart && prev.selend == rec.selend && string.Equals(prev.fullname, rec.fullname))
                return false;
            // case: document has switched
            if (!string.Equals(rec.fullname, prev.fullname))
            {
                rec.eventtype = 2; // change document event
                GetPreviousDocImageCount(rec, prev);
                history.Push(rec);
                Log(this, "Document change: " + prev.fullname + " -> " + rec.fullname + Environment.NewLine);
                return true;
            }

            return false;
        }

        /// <summary>
        /// A drop is recognised when a selection change follows a document change in the same
        /// document, and the shapes gained there equal the shapes lost from the other document. For
        /// example, count going from 1 to 2 while the source goes from 3 to 2 gives added 1, taken
        /// 1.
        /// </summary>
        bool DoWork_IsDND(ref DocStateRecord prev, ref DocStateRecord rec)
        {
            // case: possible drag and drop text box (image change) to new document with no change
            if (prev.eventtype == 2 && rec.eventtype == 1 && string.Equals(prev.fullname, rec.fullname))
            {
                /* Problems: With PNG, we get a Selection Change event from where the image was inserted,
                 * and then another for the actual placement of the cursor where the image is. That is
                 * usually appropriate for tinkering,  clicking it, or deleting it.
                 * when dragging a selection of text to a new doc, we get a selectionchange on placement.
                 * when dragging to a new doc by mouse without a selected text, we get a selection change to the doc.
                 * We need, i.e., for SVG, to detect whether a prevcount != count for 2 events, to make distinctions.
                 * About the image selection drop thing:  Ugh, we need to know that the selection isn't a
                 * 1in, 1in placement because WOXML insertion at the end of a doc put a 1 in x 1 in range from the previous point
                 * ---
                 * selchange->doc change initiates a "DND" sequence in the history record.
                 * a doc change then selection event must follow with a change in rec.count.
                 * rec.count needs to have changed with reference to the prev.
                 */
                // The shapes are counted in the document the drag came from, recorded in the
                // document change.
                Document prevdoc=null;
                foreach (Document doc in app.Documents)
                {
                    if (string.Equals(doc.FullName,prev.prevfullname))
                    {
                        prevdoc=doc;
                        break;
                    }
                }
                if (prevdoc==null)
                    return false;
                InlineShapes prevish = prevdoc.InlineShapes;
                Shapes prevsh = prevdoc.Shapes;
                rec.prevcount=0;
                if (prevish!=null)
                    rec.prevcount += prevish.Count;
                if (prevsh!=null)
                    rec.prevcount += prevsh.Count;
                int added = rec.count - prev.count;
                int taken = prev.prevcount - rec.prevcount;
                if (added==taken && added>0) // whoop whoop! go go go!
                {
                    Log(this,"Reporting DND.");
                    rec.eventtype = 3; // Determined: DND Event.
                    // side effects: this was a regular selection change occurance as far as we know now
                    // the new, previous image count is where the drag and drop took place:
                    GetPreviousDocImageCount(rec, prev);
                    history.Push(rec); // push this, and the drag and drop argument can peek it
                    return true;
                }
            }
            return false;
        }

        private void bgnd_SelectionMonitor_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;

            DocStateRecord cur=null;
            DocStateRecord rec=null;

            while (!stopwatching)
            {
                // Sleeping first, before any check, means each poll runs at least one interval
                // after the previous one.
                System.Threading.Thread.Sleep(frequency);
                cur = new DocStateRecord();
                rec = new DocStateRecord();

                if (worker.CancellationPending == true)
                {
                    return;
                }
                // Check that another handler hasn't turned off_handling - press off on ms lily text changes, etc.
                if (DoWork_IfStartupOrIgnoring())
                    continue;

                Selection cursel = app.Selection;
                if (history.Count > 0)
                {
                    cur = history.Peek();
                    // Caps the history at about one second of polls. At 50 ms that is 20 records.
                    // It then keeps only the latest record.
                    if (history.Count > 1000/frequency) // erase - we're doing nothingish
                    {
                        history.Clear();
                        history.Push(cur);
                    }
                }
                if (!DoWork_FillDocStateRecord(cursel, ref cur, ref rec))
                    continue;

                try
                {
                    // If everything is the same, skip this iteration
                    if (DocStateRecord.SameState(rec,cur))
                        continue;

                    // case: document has switched
                    if (DoWork_IsDocumentChange(ref cur,ref rec))
                    {
                        // This must come first!
                        worker.ReportProgress(2, rec);
                        continue; // check back in and deal with the selection change later
                    }
                    else
                    {
                        rec.eventtype = 1; // selection change event
                        GetPreviousDocImageCount(rec, cur);
                        history.Push(rec);
                        Log(this,"Reporting Selection Change.");
                        worker.ReportProgress(1, rec);
                        // The drag-and-drop check must run after this selection change is pushed,
                        // since it compares against the type-2 record pushed on an earlier poll.
                        if(DoWork_IsDND(ref cur,ref rec))  // Well, DND is a long form docchange boundary, so this has to be after the reportprogress(2) above
                        {
                            worker.ReportProgress(3, rec); // this is reported after the selection change.
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log(this,"Exception 3 during main while(): probably closed documents during process. Message: " + ex.Message);
                }
            }
        }

        private void bgnd_SelectionMonitor_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (ProgressChanged!=null)
                ProgressChanged(this,e); // pass e reference to e and report on this
        }

        private void bgnd_SelectionMonitor_BackgroundCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // This event fires every time the BackgroundWorker's DoWork finishes.
        }
    }
}
