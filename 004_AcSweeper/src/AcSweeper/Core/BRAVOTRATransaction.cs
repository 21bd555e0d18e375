/*
 * An OpenCloseTransaction that switches off its database's undo recording for its lifetime if
 * recording was on, and switches it back on in Dispose. Its TransactionManager is the database's
 * own.
 */
using Autodesk.AutoCAD;
using Autodesk.AutoCAD.DatabaseServices;

namespace AcSweeper.Core
{
    public abstract class BRAVOTRATransaction : OpenCloseTransaction
    {
        private Database db;
        private bool wasEnabled;
        public BRAVOTRATransaction(Database db) { this.db = db;
            wasEnabled = db.UndoRecording;
            if (wasEnabled)
            { db.DisableUndoRecording(true); }
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (null != db) && wasEnabled)
            {
                db.DisableUndoRecording(false);
                // Clearing db makes a second Dispose skip re-enabling recording.
                db = null;
            }
            base.Dispose(disposing);
        }
        public override TransactionManager TransactionManager
        {
            get { return db.TransactionManager; }
        }
    }
}
