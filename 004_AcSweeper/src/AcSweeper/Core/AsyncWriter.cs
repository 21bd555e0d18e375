/*
 * Queues text from any thread and writes it to the active document's editor on a captured
 * synchronization context. Write adds each message under the lock and posts at most one flush at a
 * time, guarded by pending. WriteMessages then drains the whole list and clears pending.
 * Initialize forces the context capture, so calling it from the UI thread fixes the context later
 * Write calls post to.
 */
using System.Collections.Generic;
using System.Threading;
using Autodesk.AutoCAD;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;

namespace AcSweeper.Core
{ 
    public static class AsyncWriter
    {
        static List<string> messages = new();
        static bool pending = false;
        static DocumentCollection docs = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager;
        static void WriteMessages()
        {
            Editor ed = docs.MdiActiveDocument?.Editor;
            if (ed != null)
            {
                lock (messages)
                {
                    foreach (string msg in messages)
                    {
                        ed.WriteMessage(NewLine? "\n" + msg : msg);
                    }
                    messages.Clear();
                    pending = false;
                }
            }
        }
        public static bool NewLine { get; set; } = true;
        static SynchronizationContext context = SynchronizationContext.Current;
        /// <summary>
        /// Falls back to the calling thread's current context when none was captured at type
        /// initialization; once non-null it is kept.
        /// </summary>
        static SynchronizationContext Context => context ??= SynchronizationContext.Current;

        public static void Write(string msg)
        {
            lock (messages)
            {
                messages.Add(msg);
                // With no context yet, messages only accumulate; the first Write after one is
                // found posts a flush for all of them.
                if (!pending && Context != null)
                {
                    pending = true;
                    Context.Post(o => WriteMessages(), null);
                }
            }
        }
        public static void Initialize()
        {
            _ = Context;
        }
    }
}
