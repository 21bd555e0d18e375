using Autodesk.AutoCAD.EditorInput;

namespace AcSweeper.Core
{
    public static class EditorExtensions
    {
        /// <summary>
        /// Extension method to drag a view representation of an entity. Temporary disables undo recording
        /// of the host database while dragging and restores the state after.
        /// </summary>
        /// <param name="editor">The source editor reference.</param>
        /// <param name="jig">The jig to perform dragging of an entity.</param>
        /// <param name="disableUndoRecording">true to disable undo recording database while dragging temporarily;
        /// otherwise, the current state is not changed.</param>
        /// <returns>Result of the drag jig operation.</returns>
        public static PromptResult Drag(this Editor editor, Jig jig,bool disableUndoRecording)
        {
            var dwg = editor.Document.Database;
            // Undo recording is switched off and back on only when it was on and the caller asked,
            // so a database with recording off is left as it was.
            bool state = dwg.UndoRecording & disableUndoRecording;
            if (state) { dwg.DisableUndoRecording(true); }
            try
            {
                return editor.Drag(jig);
            }
            finally
            {
                if (state) { dwg.DisableUndoRecording(false); }
            }
        }

    }
}
