// Stand-in for the CAD host's internal helpers (Autodesk.AutoCAD.Internal) that the plug-in calls.
using System;
using System.IO;

namespace Autodesk.AutoCAD.Internal
{
    public static class Utils
    {
        public static void DisableUndoRecording(Autodesk.AutoCAD.DatabaseServices.Database db, bool disable) => db.DisableUndoRecording(disable);
    }
    public static class CoreUtils
    {
        public static bool AreFilesSame(string a, string b)
            => !string.IsNullOrEmpty(a) && !string.IsNullOrEmpty(b) && string.Equals(Path.GetFullPath(a), Path.GetFullPath(b), StringComparison.OrdinalIgnoreCase);
    }
}
