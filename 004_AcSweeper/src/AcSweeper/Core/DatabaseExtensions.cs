using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Internal;
using System;

namespace AcSweeper.Core;

/// <summary>
/// Put the returned object in a using block so recording resumes on every exit path, including
/// exceptions.
/// </summary>
public static class DatabaseExtensions
{


    // Utility method to disable undo recording and return an IDisposable to re-enable it at the end of the scope
    public static IDisposable DisableUndoRecording(this Database database)
    {
        // Disable undo recording
        bool wasRecording = database.UndoRecording;
        Utils.DisableUndoRecording(database, true);

        // Return an IDisposable that will re-enable undo recording when disposed
        return new DisposeAction(() =>
        {
            // Re-enable undo recording when the object is disposed, if it was on before
            if (wasRecording) Utils.DisableUndoRecording(database, false);
        });
    }
}

// Helper class to execute an action on Dispose
internal class DisposeAction : IDisposable
{
    private Action action;

    public DisposeAction(Action action)
    {
        this.action = action;
    }

    public void Dispose()
    {
        // Call the action on disposal
        if (action != null)
        {
            try
            {
                action();
            }
            finally
            {
                // Cleared even if the action throws, so a second Dispose does nothing.
                action = null;
            }
        }
    }
}
