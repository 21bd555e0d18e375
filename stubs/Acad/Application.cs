// Stand-in for the CAD host's application and document services
// (Autodesk.AutoCAD.ApplicationServices): one document at a time, system variables, alerts and
// the idle event, with all text going through HostIO so a host program can drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.ApplicationServices
{
    /// <summary>Where prompts read their answers and messages go; the host program sets these.</summary>
    public static class HostIO
    {
        public static Func<string, string> Input = prompt => { Console.Write(prompt); return Console.ReadLine(); };
        public static Action<string> Output = Console.Write;
    }

    public class Document
    {
        internal Document(Database db, string name) { Database = db; Name = name; Editor = new Editor(this); }
        public Database Database { get; }
        public Editor Editor { get; }
        public string Name { get; internal set; }
        public bool IsNamedDrawing => !string.IsNullOrEmpty(Name) && System.IO.File.Exists(Name);
        public TransactionManager TransactionManager => Database.TransactionManager;
        public Hashtable UserData { get; } = new Hashtable();
        public DocumentLock LockDocument() => new DocumentLock();
        /// <summary>
        /// Does nothing in this stub, while AutoCAD closes the document without saving it; here the
        /// document also stays in DocumentManager.
        /// </summary>
        public void CloseAndDiscard() { }
    }

    public class DocumentLock : IDisposable { public void Dispose() { } }

    public class DocumentCollection : IEnumerable
    {
        private readonly List<Document> docs = new List<Document>();
        public Document MdiActiveDocument { get; set; }
        public int Count => docs.Count;
        /// <summary>
        /// Fixed to false in this stub, while AutoCAD gives true when the code runs in the
        /// application context rather than in a document.
        /// </summary>
        public bool IsApplicationContext => false;
        /// <summary>Opens a drawing file (or a new drawing when the file does not exist) and makes it active.</summary>
        public Document Open(string fileName)
        {
            var db = new Database(true, false);
            if (System.IO.File.Exists(fileName)) db.ReadDwgFile(fileName, System.IO.FileShare.Read, true, "");
            var d = new Document(db, fileName);
            docs.Add(d); MdiActiveDocument = d;
            return d;
        }
        /// <summary>
        /// The template is ignored in this stub and the new drawing starts empty, while AutoCAD
        /// starts it from the template file.
        /// </summary>
        public Document Add(string template) => Open("");
        public Document GetDocument(Database db) => docs.Find(d => d.Database == db);
        public IEnumerator GetEnumerator() => docs.GetEnumerator();
    }

    public class Application
    {
        public static DocumentCollection DocumentManager => Core.Application.DocumentManager;
        public static object GetSystemVariable(string name) => Core.Application.GetSystemVariable(name);
        public static void SetSystemVariable(string name, object value) => Core.Application.SetSystemVariable(name, value);
        public static void ShowAlertDialog(string message) => Core.Application.ShowAlertDialog(message);
        public static event EventHandler Idle { add => Core.Application.Idle += value; remove => Core.Application.Idle -= value; }
        public static bool IsQuiescent => Core.Application.IsQuiescent;
        /// <summary>The late-bound application object: only ZoomExtents and ZoomWindow are offered.</summary>
        public static object AcadApplication { get; } = new ComApplication();
        public static System.Windows.Forms.DialogResult ShowModalDialog(System.Windows.Forms.Form form) => form.ShowDialog();
        /// <summary>
        /// Owner and persist are ignored in this stub, while AutoCAD makes the form a child of the
        /// owner and can keep its size and position.
        /// </summary>
        public static System.Windows.Forms.DialogResult ShowModalDialog(System.Windows.Forms.IWin32Window owner, System.Windows.Forms.Form form, bool persist) => form.ShowDialog();
        public static void ShowModelessDialog(System.Windows.Forms.Form form) => form.Show();
    }

    public class ComApplication
    {
        public void ZoomWindow(double[] lowerLeft, double[] upperRight) =>
            Core.Application.DocumentManager.MdiActiveDocument.Editor.SetCurrentView(new ViewTableRecord { CenterPoint = new Point2d((lowerLeft[0] + upperRight[0]) / 2, (lowerLeft[1] + upperRight[1]) / 2), Height = System.Math.Abs(upperRight[1] - lowerLeft[1]), Width = System.Math.Abs(upperRight[0] - lowerLeft[0]) });
        public void ZoomExtents()
        {
            var doc = Core.Application.DocumentManager.MdiActiveDocument;
            var ms = (BlockTableRecord)doc.Database.CurrentSpaceId.GetObject(OpenMode.ForRead);
            var e = new Extents3d(); bool any = false;
            foreach (ObjectId id in ms) { try { e.AddExtents(((Entity)id.GetObject(OpenMode.ForRead)).GeometricExtents); any = true; } catch (Autodesk.AutoCAD.Runtime.Exception) { } }
            if (any) doc.Editor.SetCurrentView(new ViewTableRecord { CenterPoint = new Point2d((e.MinPoint.X + e.MaxPoint.X) / 2, (e.MinPoint.Y + e.MaxPoint.Y) / 2), Height = e.MaxPoint.Y - e.MinPoint.Y, Width = e.MaxPoint.X - e.MinPoint.X });
        }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public class Application
    {
        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();
        private static readonly Dictionary<string, object> vars = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
        {
            { "LWDISPLAY", 0 }, { "SCREENSIZE", new Point2d(1600, 800) }, { "OSMODE", 0 }, { "CMDECHO", 1 }, { "FILEDIA", 1 }, { "PDMODE", 0 }
        };
        public static object GetSystemVariable(string name)
        {
            var view = DocumentManager.MdiActiveDocument?.Editor.GetCurrentView();
            switch (name.ToUpperInvariant())
            {
                case "VIEWSIZE": return view?.Height ?? 100.0;
                case "VIEWCTR": return view == null ? Point3d.Origin : new Point3d(view.CenterPoint.X, view.CenterPoint.Y, 0);
                case "CLAYER": { var db = DocumentManager.MdiActiveDocument.Database; return ((LayerTableRecord)db.Clayer.GetObject(OpenMode.ForRead)).Name; }
            }
            if (!vars.TryGetValue(name, out var v)) throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidInput, "unknown system variable " + name);
            return v;
        }
        public static void SetSystemVariable(string name, object value)
        {
            if (string.Equals(name, "CLAYER", StringComparison.OrdinalIgnoreCase))
            {
                var db = DocumentManager.MdiActiveDocument.Database;
                db.Clayer = ((LayerTable)db.LayerTableId.GetObject(OpenMode.ForRead))[(string)value];
                return;
            }
            if (vars.TryGetValue(name, out var cur) && cur != null && value != null && cur.GetType() != value.GetType()) value = Convert.ChangeType(value, cur.GetType());
            vars[name] = value;
        }
        /// <summary>
        /// Writes to HostIO.Output in this stub instead of showing AutoCAD's modal alert box.
        /// </summary>
        public static void ShowAlertDialog(string message) => HostIO.Output("\n** " + message + "\n");
        public static event EventHandler Idle;
        /// <summary>Called by the host between commands.</summary>
        public static void RaiseIdle() => Idle?.Invoke(null, EventArgs.Empty);
        public static bool IsQuiescent { get; set; } = true;
    }
}
