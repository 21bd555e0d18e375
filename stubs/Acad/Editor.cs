// Stand-in for the CAD host's editor (Autodesk.AutoCAD.EditorInput): prompts read their answers
// from HostIO lines (a handle for an entity, "x,y[,z]" for a point, a keyword, handles or "all"
// for a selection; "*cancel*" or the end of input cancels), and selections run real filters and
// window / crossing tests on the drawing's geometry.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.EditorInput
{
    public enum PromptStatus { None = 5000, Modeless = 5027, Other = 5028, OK = 5100, Keyword = -5005, Cancel = -5002, Error = -5001 }

    public class Keyword
    {
        internal Keyword(string g, string l, string d) { GlobalName = g; LocalName = l; DisplayName = d; }
        public string GlobalName { get; }
        public string LocalName { get; }
        public string DisplayName { get; }
        public bool Visible { get; set; } = true;
        public bool Enabled { get; set; } = true;
    }

    public class KeywordCollection : IEnumerable
    {
        private readonly List<Keyword> l = new List<Keyword>();
        public void Add(string globalName) => Add(globalName, globalName, globalName);
        public void Add(string globalName, string localName) => Add(globalName, localName, localName);
        public void Add(string globalName, string localName, string displayName)
        {
            // As in the host, a keyword's global and local names are one word.
            if ((globalName + localName).Contains(" ")) throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput, "keyword name with a space: " + globalName);
            l.Add(new Keyword(globalName, localName, displayName));
        }
        /// <summary>
        /// The visible and enabled arguments are dropped here and the keyword keeps both flags
        /// true, unlike AutoCAD, where this overload sets Keyword.Visible and Keyword.Enabled from
        /// them.
        /// </summary>
        public void Add(string globalName, string localName, string displayName, bool visible, bool enabled) => Add(globalName, localName, displayName);
        public void Clear() => l.Clear();
        public int Count => l.Count;
        public Keyword this[int i] => l[i];
        public string Default { get; set; }
        public string GetDisplayString(bool showNoDefault) => l.Count == 0 ? "" : " [" + string.Join("/", l.Select(k => k.DisplayName)) + "]";
        /// <summary>Whole-word match first, then a unique prefix.</summary>
        internal Keyword Match(string s)
        {
            s = s.Trim();
            var k = l.FirstOrDefault(x => string.Equals(x.LocalName, s, StringComparison.OrdinalIgnoreCase) || string.Equals(x.GlobalName, s, StringComparison.OrdinalIgnoreCase));
            if (k != null) return k;
            var p = l.Where(x => x.LocalName.StartsWith(s, StringComparison.OrdinalIgnoreCase)).ToList();
            return s.Length > 0 && p.Count == 1 ? p[0] : null;
        }
        public IEnumerator GetEnumerator() => l.GetEnumerator();
    }

    public abstract class PromptOptions
    {
        protected PromptOptions(string message) { Message = message; }
        public string Message { get; set; }
        public KeywordCollection Keywords { get; } = new KeywordCollection();
        public bool AppendKeywordsToMessage { get; set; } = true;
        public bool AllowNone { get; set; }
        public bool AllowArbitraryInput { get; set; }
        public void SetMessageAndKeywords(string messageAndKeywords, string globalKeywords)
        {
            var m = Regex.Match(messageAndKeywords, @"^(.*?)\[(.*)\]", RegexOptions.Singleline);
            Message = m.Success ? m.Groups[1].Value : messageAndKeywords;
            var locals = m.Success ? m.Groups[2].Value.Split('/') : new string[0];
            var globals = globalKeywords.Split(' ');
            for (int i = 0; i < globals.Length; i++) Keywords.Add(globals[i], i < locals.Length ? locals[i] : globals[i]);
        }
        internal string Text => Message + (AppendKeywordsToMessage ? Keywords.GetDisplayString(true) : "") + (Keywords.Default != null ? " <" + Keywords.Default + ">" : "") + ": ";
    }

    public class PromptEntityOptions : PromptOptions
    {
        public PromptEntityOptions(string message) : base(message) { }
        internal string RejectMessage = "\nInvalid object.";
        internal readonly List<(Type type, bool exact)> Allowed = new List<(Type, bool)>();
        public void SetRejectMessage(string m) => RejectMessage = m;
        // A managed subclass stands for the host class it derives from.
        public void AddAllowedClass(Type type, bool exactMatch) => Allowed.Add((Autodesk.AutoCAD.Runtime.RXObject.NativeType(type), exactMatch));
        public void RemoveAllowedClass(Type type) => Allowed.RemoveAll(a => a.type == type);
        /// <summary>
        /// This stub never checks this flag, so GetEntity accepts entities on locked layers. In
        /// AutoCAD, such entities are rejected unless this is set true.
        /// </summary>
        public bool AllowObjectOnLockedLayer { get; set; }
    }
    public class PromptNestedEntityOptions : PromptOptions
    {
        public PromptNestedEntityOptions(string message) : base(message) { }
        public bool AllowNone { get; set; }
        public bool UseNonInteractivePickPoint { get; set; }
        public Point3d NonInteractivePickPoint { get; set; }
    }
    public class PromptPointOptions : PromptOptions
    {
        public PromptPointOptions(string message) : base(message) { }
        public PromptPointOptions(string message, string globalKeywords) : base(message) { SetMessageAndKeywords(message, globalKeywords); }
        public Point3d BasePoint { get; set; }
        public bool UseBasePoint { get; set; }
        public bool UseDashedLine { get; set; }
        public bool LimitsChecked { get; set; }
    }
    public class PromptCornerOptions : PromptPointOptions
    {
        public PromptCornerOptions(string message, Point3d basePoint) : base(message) { BasePoint = basePoint; UseBasePoint = true; }
        public bool UseDashedLine { get; set; }
    }
    public class PromptKeywordOptions : PromptOptions
    {
        public PromptKeywordOptions(string message) : base(message) { }
        public PromptKeywordOptions(string message, string globalKeywords) : base(message) { SetMessageAndKeywords(message, globalKeywords); }
    }
    public class PromptStringOptions : PromptOptions
    {
        public PromptStringOptions(string message) : base(message) { }
        /// <summary>
        /// This stub ignores the flag and takes the whole answer line, spaces included. In AutoCAD,
        /// without AllowSpaces, a space ends the string input.
        /// </summary>
        public bool AllowSpaces { get; set; }
        public string DefaultValue { get; set; }
        public bool UseDefaultValue { get; set; }
    }
    public class PromptDoubleOptions : PromptOptions
    {
        public PromptDoubleOptions(string message) : base(message) { }
        public double DefaultValue { get; set; }
        public bool UseDefaultValue { get; set; }
        public bool AllowNegative { get; set; } = true;
        public bool AllowZero { get; set; } = true;
    }
    public class PromptIntegerOptions : PromptOptions
    {
        public PromptIntegerOptions(string message) : base(message) { }
        public int DefaultValue { get; set; }
        public bool UseDefaultValue { get; set; }
        public bool AllowNegative { get; set; } = true;
        public bool AllowZero { get; set; } = true;
        public int LowerLimit { get; set; } = int.MinValue;
        public int UpperLimit { get; set; } = int.MaxValue;
    }
    public class PromptSelectionOptions
    {
        public string MessageForAdding { get; set; } = "Select objects";
        public string MessageForRemoval { get; set; }
        public bool SingleOnly { get; set; }
        public bool SinglePickInSpace { get; set; }
        public bool RejectObjectsOnLockedLayers { get; set; }
        public bool AllowDuplicates { get; set; }
        public KeywordCollection Keywords { get; } = new KeywordCollection();
    }
    public class PromptSaveFileOptions : PromptOptions
    {
        public PromptSaveFileOptions(string message) : base(message) { }
        public string Filter { get; set; }
        public int FilterIndex { get; set; }
        public string InitialFileName { get; set; }
        public string InitialDirectory { get; set; }
        public string DialogCaption { get; set; }
    }

    public class PromptResult
    {
        internal PromptResult(PromptStatus s, string str) { Status = s; StringResult = str; }
        public PromptStatus Status { get; }
        public string StringResult { get; }
        public override string ToString() => $"({Status},{StringResult})";
    }
    public class PromptEntityResult : PromptResult
    {
        internal PromptEntityResult(PromptStatus s, string str, ObjectId id, Point3d p) : base(s, str) { ObjectId = id; PickedPoint = p; }
        public ObjectId ObjectId { get; }
        public Point3d PickedPoint { get; }
    }
    public class PromptNestedEntityResult : PromptEntityResult
    {
        internal PromptNestedEntityResult(PromptStatus s, string str, ObjectId id, Point3d p, ObjectId[] containers, Matrix3d t) : base(s, str, id, p) { this.containers = containers; Transform = t; }
        private readonly ObjectId[] containers;
        public ObjectId[] GetContainers() => containers;
        public Matrix3d Transform { get; }
    }
    public class PromptPointResult : PromptResult
    {
        internal PromptPointResult(PromptStatus s, string str, Point3d v) : base(s, str) { Value = v; }
        public Point3d Value { get; }
    }
    public class PromptDoubleResult : PromptResult
    {
        internal PromptDoubleResult(PromptStatus s, string str, double v) : base(s, str) { Value = v; }
        public double Value { get; }
    }
    public class PromptIntegerResult : PromptResult
    {
        internal PromptIntegerResult(PromptStatus s, string str, int v) : base(s, str) { Value = v; }
        public int Value { get; }
    }
    public class PromptFileNameResult : PromptResult
    {
        internal PromptFileNameResult(PromptStatus s, string str) : base(s, str) { }
        public bool ReadOnly => false;
    }
    public class PromptSelectionResult
    {
        internal PromptSelectionResult(PromptStatus s, SelectionSet v) { Status = s; Value = v; }
        public PromptStatus Status { get; }
        public SelectionSet Value { get; }
    }

    public class SelectedObject
    {
        internal SelectedObject(ObjectId id) { ObjectId = id; }
        public ObjectId ObjectId { get; }
    }

    public class SelectionSet : IEnumerable
    {
        private readonly ObjectId[] ids;
        private SelectionSet(ObjectId[] ids) { this.ids = ids; }
        public static SelectionSet FromObjectIds(ObjectId[] ids) => new SelectionSet(ids.ToArray());
        public ObjectId[] GetObjectIds() => ids.ToArray();
        public int Count => ids.Length;
        public SelectedObject this[int i] => new SelectedObject(ids[i]);
        public IEnumerator GetEnumerator() => ids.Select(i => new SelectedObject(i)).GetEnumerator();
    }

    public class SelectionFilter
    {
        public SelectionFilter(TypedValue[] values) { Values = values; }
        internal TypedValue[] Values { get; }
        internal static bool WcMatch(string s, string pattern)
        {
            foreach (var alt in pattern.Split(','))
            {
                var rx = "^" + Regex.Escape(alt).Replace("\\*", ".*").Replace("\\?", ".").Replace("\\#", "[0-9]").Replace("@", "[A-Za-z]") + "$";
                if (Regex.IsMatch(s ?? "", rx, RegexOptions.IgnoreCase)) return true;
            }
            return false;
        }
        /// <summary>Type (0), text (1), block name (2), layer (8), colour (62), xdata application (1001) and xdata strings (1000); all must match.</summary>
        internal bool Matches(Entity e)
        {
            string app = null;
            foreach (var tv in Values)
            {
                switch (tv.TypeCode)
                {
                    case 0: if (!WcMatch(DxfNames.Of(Autodesk.AutoCAD.Runtime.RXObject.NativeType(e.GetType())), Convert.ToString(tv.Value))) return false; break;
                    case 1: if (!WcMatch(e is DBText t ? t.TextString : e is MText m ? m.Contents : null, Convert.ToString(tv.Value))) return false; break;
                    case 2: if (!(e is BlockReference br) || !WcMatch(br.Name, Convert.ToString(tv.Value))) return false; break;
                    case 8: if (!WcMatch(e.Layer, Convert.ToString(tv.Value))) return false; break;
                    case 62: if (e.ColorIndex != Convert.ToInt32(tv.Value)) return false; break;
                    case 1001: app = Convert.ToString(tv.Value); if (e.GetXDataForApplication(app) == null) return false; break;
                    case 1000:
                        var x = app == null ? e.XData : e.GetXDataForApplication(app);
                        if (x == null || !x.AsArray().Any(v => v.TypeCode == 1000 && WcMatch(v.Value as string, Convert.ToString(tv.Value)))) return false;
                        break;
                }
            }
            return true;
        }
    }

    public abstract class Jig
    {
        protected internal abstract SamplerStatus Sampler(JigPrompts prompts);
    }
    public enum SamplerStatus { OK = 0, NoChange = 1, Cancel = 2 }
    public enum UserInputControls { GovernedByOrthoMode = 1, NullResponseAccepted = 8, DoNotEchoCancelForCtrlC = 4, DoNotUpdateLastPoint = 16, Accept3dCoordinates = 128, GovernedByUCSDetect = 1024, NoZeroResponseAccepted = 32, NoNegativeResponseAccepted = 64 }
    public class JigPromptPointOptions : PromptPointOptions
    {
        public JigPromptPointOptions() : base("") { }
        public JigPromptPointOptions(string message) : base(message) { }
        public UserInputControls UserInputControls { get; set; }
    }
    public class JigPrompts
    {
        internal Editor Ed;
        internal PromptPointResult Last;
        public PromptPointResult AcquirePoint(JigPromptPointOptions o) => Last = Ed.GetPoint(o);
        public PromptPointResult AcquirePoint(string message) => Last = Ed.GetPoint(message);
    }
    public abstract class EntityJig : Jig
    {
        protected EntityJig(Entity e) { Entity = e; }
        public Entity Entity { get; }
        protected abstract bool Update();
        internal bool DoUpdate() => Update();
    }
    public abstract class DrawJig : Jig
    {
        protected abstract bool WorldDraw(Autodesk.AutoCAD.GraphicsInterface.WorldDraw draw);
    }

    public class EditorUserInteraction : IDisposable { public void Dispose() { } }

    public class Editor
    {
        internal Editor(Document doc) { Document = doc; }
        public Document Document { get; }
        public Matrix3d CurrentUserCoordinateSystem { get; set; } = Matrix3d.Identity;
        private ViewTableRecord view = new ViewTableRecord { CenterPoint = new Point2d(0, 0), Height = 100, Width = 200 };
        public ViewTableRecord GetCurrentView() => new ViewTableRecord { CenterPoint = view.CenterPoint, Height = view.Height, Width = view.Width };
        public void SetCurrentView(ViewTableRecord v) { view = new ViewTableRecord { CenterPoint = v.CenterPoint, Height = v.Height, Width = v.Width }; }
        /// <summary>
        /// Empty in this stub, unlike AutoCAD, where Regen regenerates the drawing's display.
        /// </summary>
        public void Regen() { }
        /// <summary>
        /// Empty in this stub, unlike AutoCAD, where UpdateScreen refreshes the display.
        /// </summary>
        public void UpdateScreen() { }
        public void WriteMessage(string message) => HostIO.Output(message);
        public void WriteMessage(string format, params object[] args) => HostIO.Output(string.Format(format, args));
        /// <summary>
        /// This stub does nothing with the ids, unlike AutoCAD, where they become the pickfirst
        /// selection.
        /// </summary>
        public void SetImpliedSelection(ObjectId[] ids) { }
        /// <summary>
        /// This stub always returns Error with no set. In AutoCAD, SelectImplied gives OK and the
        /// pickfirst set when objects are already selected.
        /// </summary>
        public PromptSelectionResult SelectImplied() => new PromptSelectionResult(PromptStatus.Error, null);
        /// <summary>Lets a modal dialog prompt in the drawing; there is no window to hide here.</summary>
        public EditorUserInteraction StartUserInteraction(IntPtr hwnd) => new EditorUserInteraction();

        /// <summary>Reads one answer; null when cancelled or the input has ended.</summary>
        private string Ask(string prompt)
        {
            var s = HostIO.Input(prompt);
            if (s == null || s.Trim().Equals("*cancel*", StringComparison.OrdinalIgnoreCase)) return null;
            return s.Trim();
        }
        static readonly CultureInfo C = CultureInfo.InvariantCulture;
        internal static bool TryPoint(string s, out Point3d p)
        {
            p = default;
            var parts = s.Split(',');
            if (parts.Length < 2 || parts.Length > 3) return false;
            var v = new double[3];
            for (int i = 0; i < parts.Length; i++) if (!double.TryParse(parts[i], NumberStyles.Float, C, out v[i])) return false;
            p = new Point3d(v[0], v[1], v[2]);
            return true;
        }
        private bool TryHandle(string s, out ObjectId id)
        {
            id = ObjectId.Null;
            return long.TryParse(s.TrimStart('#'), NumberStyles.HexNumber, C, out var h) && Document.Database.TryGetObjectId(new Handle(h), out id) && !id.IsErased;
        }

        public PromptPointResult GetPoint(string message) => GetPoint(new PromptPointOptions(message));
        public PromptPointResult GetPoint(PromptPointOptions o)
        {
            while (true)
            {
                var s = Ask(o.Text);
                if (s == null) return new PromptPointResult(PromptStatus.Cancel, null, default);
                if (s == "") { if (o.Keywords.Default != null) return new PromptPointResult(PromptStatus.Keyword, o.Keywords.Default, default); if (o.AllowNone) return new PromptPointResult(PromptStatus.None, "", default); continue; }
                if (TryPoint(s, out var p)) return new PromptPointResult(PromptStatus.OK, null, p);
                var k = o.Keywords.Match(s);
                if (k != null) return new PromptPointResult(PromptStatus.Keyword, k.GlobalName, default);
                if (o.AllowArbitraryInput) return new PromptPointResult(PromptStatus.Keyword, s, default);
                WriteMessage("\nInvalid point.");
            }
        }
        public PromptPointResult GetCorner(PromptCornerOptions o) => GetPoint(o);
        public PromptPointResult GetCorner(string message, Point3d basePoint) => GetPoint(new PromptCornerOptions(message, basePoint));

        public PromptResult GetKeywords(string message, params string[] keywords) { var o = new PromptKeywordOptions(message); foreach (var k in keywords) o.Keywords.Add(k); return GetKeywords(o); }
        public PromptResult GetKeywords(PromptKeywordOptions o)
        {
            while (true)
            {
                var s = Ask(o.Text);
                if (s == null) return new PromptResult(PromptStatus.Cancel, null);
                if (s == "") { if (o.Keywords.Default != null) return new PromptResult(PromptStatus.OK, o.Keywords.Default); if (o.AllowNone) return new PromptResult(PromptStatus.None, ""); continue; }
                var k = o.Keywords.Match(s);
                if (k != null) return new PromptResult(PromptStatus.OK, k.GlobalName);
                WriteMessage("\nInvalid option keyword.");
            }
        }

        public PromptResult GetString(string message) => GetString(new PromptStringOptions(message));
        public PromptResult GetString(PromptStringOptions o)
        {
            var s = Ask(o.Text);
            if (s == null) return new PromptResult(PromptStatus.Cancel, null);
            if (s == "" && o.UseDefaultValue) s = o.DefaultValue;
            return new PromptResult(PromptStatus.OK, s);
        }
        public PromptDoubleResult GetDouble(string message) => GetDouble(new PromptDoubleOptions(message));
        public PromptDoubleResult GetDouble(PromptDoubleOptions o)
        {
            while (true)
            {
                var s = Ask(o.Text);
                if (s == null) return new PromptDoubleResult(PromptStatus.Cancel, null, 0);
                if (s == "" && o.UseDefaultValue) return new PromptDoubleResult(PromptStatus.OK, null, o.DefaultValue);
                if (s == "" && o.AllowNone) return new PromptDoubleResult(PromptStatus.None, "", 0);
                if (double.TryParse(s, NumberStyles.Float, C, out var d) && (o.AllowNegative || d >= 0) && (o.AllowZero || d != 0)) return new PromptDoubleResult(PromptStatus.OK, null, d);
                var k = o.Keywords.Match(s);
                if (k != null) return new PromptDoubleResult(PromptStatus.Keyword, k.GlobalName, 0);
                WriteMessage("\nRequires a number.");
            }
        }
        public PromptIntegerResult GetInteger(string message) => GetInteger(new PromptIntegerOptions(message));
        /// <summary>
        /// The AllowNone, AllowNegative, AllowZero and Keywords options are not consulted here. An
        /// empty answer without a default, or a keyword, just prompts again. In AutoCAD, keywords
        /// give the Keyword status, AllowNone makes Enter give None, and negatives or zero can be
        /// refused.
        /// </summary>
        public PromptIntegerResult GetInteger(PromptIntegerOptions o)
        {
            while (true)
            {
                var s = Ask(o.Text);
                if (s == null) return new PromptIntegerResult(PromptStatus.Cancel, null, 0);
                if (s == "" && o.UseDefaultValue) return new PromptIntegerResult(PromptStatus.OK, null, o.DefaultValue);
                if (int.TryParse(s, NumberStyles.Integer, C, out var d) && d >= o.LowerLimit && d <= o.UpperLimit) return new PromptIntegerResult(PromptStatus.OK, null, d);
                WriteMessage("\nRequires an integer.");
            }
        }
        public PromptFileNameResult GetFileNameForSave(PromptSaveFileOptions o)
        {
            var s = Ask(o.Message + " <" + System.IO.Path.Combine(o.InitialDirectory ?? "", o.InitialFileName ?? "") + ">: ");
            if (s == null) return new PromptFileNameResult(PromptStatus.Cancel, null);
            return new PromptFileNameResult(PromptStatus.OK, s == "" ? System.IO.Path.Combine(o.InitialDirectory ?? "", o.InitialFileName ?? "") : s);
        }

        /// <summary>An entity is picked by its handle, optionally followed by "@x,y" for the pick point.</summary>
        public PromptEntityResult GetEntity(string message) => GetEntity(new PromptEntityOptions(message));
        public PromptEntityResult GetEntity(PromptEntityOptions o)
        {
            while (true)
            {
                var s = Ask(o.Text);
                if (s == null) return new PromptEntityResult(PromptStatus.Cancel, null, ObjectId.Null, default);
                if (s == "") { if (o.AllowNone) return new PromptEntityResult(PromptStatus.None, "", ObjectId.Null, default); continue; }
                var k = o.Keywords.Match(s);
                if (k != null) return new PromptEntityResult(PromptStatus.Keyword, k.GlobalName, ObjectId.Null, default);
                var parts = s.Split('@');
                if (!TryHandle(parts[0], out var id)) { WriteMessage("\n" + (o.RejectMessage ?? "").Trim('\n') + " (no such entity)"); continue; }
                var t = id.ObjectClass;
                if (o.Allowed.Count > 0 && !o.Allowed.Any(a => a.exact ? a.type == RxType(t) : a.type.IsAssignableFrom(RxType(t)))) { WriteMessage(o.RejectMessage); continue; }
                Point3d pick = default;
                if (parts.Length < 2 || !TryPoint(parts[1], out pick))
                    using (var tr = Document.Database.TransactionManager.StartOpenCloseTransaction())
                    {
                        var e = (Entity)tr.GetObject(id, OpenMode.ForRead);
                        pick = e is BlockReference br ? br.Position : e is Curve c ? c.StartPoint : Point3d.Origin;
                    }
                return new PromptEntityResult(PromptStatus.OK, null, id, pick);
            }
        }
        static Type RxType(Autodesk.AutoCAD.Runtime.RXClass c) => c?.Type;

        /// <summary>A nested pick: "handle" of a block reference in model space, then "/handle" of the entity inside its definition.</summary>
        public PromptNestedEntityResult GetNestedEntity(PromptNestedEntityOptions o)
        {
            var s = Ask(o.Text);
            if (s == null) return new PromptNestedEntityResult(PromptStatus.Cancel, null, ObjectId.Null, default, new ObjectId[0], Matrix3d.Identity);
            var parts = s.Split('/');
            var ids = new List<ObjectId>();
            foreach (var p in parts) { if (!TryHandle(p, out var id)) return new PromptNestedEntityResult(PromptStatus.Error, null, ObjectId.Null, default, new ObjectId[0], Matrix3d.Identity); ids.Add(id); }
            var m = Matrix3d.Identity;
            using (var tr = Document.Database.TransactionManager.StartOpenCloseTransaction())
                for (int i = 0; i < ids.Count - 1; i++) m = m * ((BlockReference)tr.GetObject(ids[i], OpenMode.ForRead)).BlockTransform;
            var containers = ids.Take(ids.Count - 1).Reverse().ToArray();
            return new PromptNestedEntityResult(PromptStatus.OK, null, ids.Last(), default, containers, m);
        }

        private IEnumerable<(ObjectId id, Entity e)> ModelSpace(Transaction tr)
        {
            var ms = (BlockTableRecord)tr.GetObject(Document.Database.CurrentSpaceId, OpenMode.ForRead);
            foreach (ObjectId id in ms)
            {
                var e = tr.GetObject(id, OpenMode.ForRead) as Entity;
                if (e == null) continue;
                var layer = e.LayerId.IsNull ? null : (LayerTableRecord)tr.GetObject(e.LayerId, OpenMode.ForRead);
                if (layer != null && (layer.IsFrozen)) continue;
                yield return (id, e);
            }
        }
        private PromptSelectionResult Select(Func<Entity, bool> test, SelectionFilter filter)
        {
            var ids = new List<ObjectId>();
            using (var tr = Document.Database.TransactionManager.StartOpenCloseTransaction())
                foreach (var (id, e) in ModelSpace(tr))
                    if ((filter == null || filter.Matches(e)) && test(e)) ids.Add(id);
            return ids.Count == 0 ? new PromptSelectionResult(PromptStatus.Error, null) : new PromptSelectionResult(PromptStatus.OK, SelectionSet.FromObjectIds(ids.ToArray()));
        }
        public PromptSelectionResult SelectAll() => SelectAll(null);
        public PromptSelectionResult SelectAll(SelectionFilter filter) => Select(e => true, filter);

        static List<Point2d> Outline(Entity e)
        {
            try { return Geo.Polygon(Geo.SegsOf(e)).Concat(e is Curve || e is Region ? new Point2d[0] : e.ExtentPoints().Select(p => p.Convert2d())).ToList(); }
            catch (Autodesk.AutoCAD.Runtime.Exception) { return new List<Point2d>(); }
        }
        static List<Seg> Edges(Entity e)
        {
            var s = Geo.SegsOf(e);
            if (s.Count > 0) return s;
            if (e is BlockReference br) { var c = new DBObjectCollection(); br.Explode(c); return c.L.OfType<Entity>().SelectMany(Edges).ToList(); }
            if (e is Hatch h) return Enumerable.Range(0, h.NumberOfLoops).SelectMany(h.LoopSegs).ToList();
            return new List<Seg>();
        }
        static bool Inside(List<Point2d> poly, Point2d p)
        {
            bool c = false;
            for (int i = 0, j = poly.Count - 1; i < poly.Count; j = i++)
                if ((poly[i].Y > p.Y) != (poly[j].Y > p.Y) && p.X < (poly[j].X - poly[i].X) * (p.Y - poly[i].Y) / (poly[j].Y - poly[i].Y) + poly[i].X) c = !c;
            return c;
        }
        static List<Point2d> Points(Entity e)
        {
            var pts = Edges(e).SelectMany(s => s.Discretize()).ToList();
            if (pts.Count == 0) try { pts = e.ExtentPoints().Select(p => p.Convert2d()).ToList(); } catch (Autodesk.AutoCAD.Runtime.Exception) { }
            return pts;
        }
        static bool WindowTest(Entity e, List<Point2d> poly, bool crossing)
        {
            var pts = Points(e);
            if (pts.Count == 0) return false;
            if (!crossing) return pts.All(p => Inside(poly, p));
            if (pts.Any(p => Inside(poly, p))) return true;
            var edges = Geo.LoopSegs(poly).ToList();
            return Geo.Intersections(Edges(e), edges, Intersect.OnBothOperands, false, false).Count > 0;
        }
        static List<Point2d> Box(Point3d a, Point3d b) => new List<Point2d> { new Point2d(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y)), new Point2d(Math.Max(a.X, b.X), Math.Min(a.Y, b.Y)), new Point2d(Math.Max(a.X, b.X), Math.Max(a.Y, b.Y)), new Point2d(Math.Min(a.X, b.X), Math.Max(a.Y, b.Y)) };
        public PromptSelectionResult SelectCrossingPolygon(Point3dCollection pts, SelectionFilter filter = null) { var poly = pts.L.Select(p => p.Convert2d()).ToList(); return Select(e => WindowTest(e, poly, true), filter); }
        public PromptSelectionResult SelectWindowPolygon(Point3dCollection pts, SelectionFilter filter = null) { var poly = pts.L.Select(p => p.Convert2d()).ToList(); return Select(e => WindowTest(e, poly, false), filter); }
        public PromptSelectionResult SelectCrossingWindow(Point3d a, Point3d b, SelectionFilter filter = null) => Select(e => WindowTest(e, Box(a, b), true), filter);
        public PromptSelectionResult SelectWindow(Point3d a, Point3d b, SelectionFilter filter = null) => Select(e => WindowTest(e, Box(a, b), false), filter);

        /// <summary>Answered by handles separated by spaces, "all", or "w x1,y1 x2,y2" / "c x1,y1 x2,y2" windows.</summary>
        public PromptSelectionResult GetSelection() => GetSelection(new PromptSelectionOptions(), null);
        public PromptSelectionResult GetSelection(SelectionFilter filter) => GetSelection(new PromptSelectionOptions(), filter);
        public PromptSelectionResult GetSelection(PromptSelectionOptions o) => GetSelection(o, null);
        public PromptSelectionResult GetSelection(PromptSelectionOptions o, SelectionFilter filter)
        {
            var s = Ask((o.MessageForAdding ?? "Select objects") + ": ");
            if (s == null) return new PromptSelectionResult(PromptStatus.Cancel, null);
            var words = s.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return new PromptSelectionResult(PromptStatus.Error, null);
            PromptSelectionResult r;
            if (words[0].Equals("all", StringComparison.OrdinalIgnoreCase)) r = SelectAll(filter);
            else if (words.Length == 3 && (words[0] == "w" || words[0] == "c") && TryPoint(words[1], out var a) && TryPoint(words[2], out var b))
                r = words[0] == "w" ? SelectWindow(a, b, filter) : SelectCrossingWindow(a, b, filter);
            else
            {
                var ids = new List<ObjectId>();
                foreach (var w in words) if (TryHandle(w, out var id)) ids.Add(id);
                r = Select(e => ids.Contains(e.ObjectId), filter);
            }
            if (o.SingleOnly && r.Status == PromptStatus.OK && r.Value.Count > 1) r = new PromptSelectionResult(PromptStatus.OK, SelectionSet.FromObjectIds(new[] { r.Value.GetObjectIds()[0] }));
            return r;
        }

        /// <summary>Runs a jig: its sampler acquires points from the input until it has what it needs.</summary>
        public PromptResult Drag(Jig jig)
        {
            var prompts = new JigPrompts { Ed = this };
            var st = jig.Sampler(prompts);
            if (jig is EntityJig ej && st == SamplerStatus.OK) ej.DoUpdate();
            var last = prompts.Last;
            if (last == null) return new PromptResult(st == SamplerStatus.Cancel ? PromptStatus.Cancel : PromptStatus.OK, null);
            return new PromptPointResult(last.Status, last.StringResult, last.Value);
        }
    }
}

namespace Autodesk.AutoCAD.GraphicsInterface
{
    public class WorldDraw { public WorldGeometry Geometry { get; } = new WorldGeometry(); }
    public class WorldGeometry { public bool Draw(Autodesk.AutoCAD.DatabaseServices.Entity e) => true; }
}
