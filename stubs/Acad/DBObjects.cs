// Stand-in for the CAD host's database objects (Autodesk.AutoCAD.DatabaseServices): objects keep
// their state in a property bag of the "native" object, so wrappers, clones and the drawing file
// all share one representation.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public struct TypedValue
    {
        public TypedValue(int typeCode, object value) { TypeCode = (short)typeCode; Value = value; }
        public TypedValue(int typeCode) : this(typeCode, null) { }
        public short TypeCode { get; }
        public object Value { get; }
        public override string ToString() => $"({TypeCode},{Value})";
    }

    public class ResultBuffer : IEnumerable, IDisposable
    {
        internal readonly List<TypedValue> L = new List<TypedValue>();
        public ResultBuffer() { }
        public ResultBuffer(params TypedValue[] values) { L.AddRange(values); }
        public void Add(TypedValue v) => L.Add(v);
        public TypedValue[] AsArray() => L.ToArray();
        public void Dispose() { }
        public IEnumerator GetEnumerator() => L.GetEnumerator();
    }

    public abstract class Drawable : RXObject
    {
        protected Drawable() { }
        protected internal Drawable(IntPtr p, bool autoDelete) : base(p, autoDelete) { }
    }

    public class DBObject : Drawable
    {
        protected DBObject() : base(IntPtr.Zero, true)
        {
            var n = NativeObject.Create(NativeType(GetType()));
            Interop.AttachUnmanagedObject(this, new IntPtr(n.Ptr), true);
        }
        protected internal DBObject(IntPtr p, bool autoDelete) : base(p, autoDelete) { }

        internal static DBObject Wrap(NativeObject n)
            => (DBObject)Activator.CreateInstance(n.Type, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public, null, new object[] { new IntPtr(n.Ptr), false }, null);

        protected internal T G<T>(string key, T def = default) => Native.P.TryGetValue(key, out var v) && v != null ? (T)v : def;
        protected internal void S(string key, object value)
        {
            if (!IsWriteEnabled) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotOpenForWrite);
            Native.P[key] = value;
        }
        internal bool ReadOnly; // opened for read by a transaction and not upgraded
        protected internal List<T> GL<T>(string key) { if (!Native.P.TryGetValue(key, out var v) || !(v is List<T> l)) { l = new List<T>(); Native.P[key] = l; } return l; }

        public Database Database => NativeObject.Find(UnmanagedObject)?.Db;
        public ObjectId ObjectId => Database == null ? ObjectId.Null : new ObjectId(Database, Native.Handle);
        public ObjectId Id => ObjectId;
        public Handle Handle => new Handle(Native.Handle);
        public ObjectId OwnerId => Database == null || Native.OwnerHandle == 0 ? ObjectId.Null : new ObjectId(Database, Native.OwnerHandle);
        public bool IsErased => Native.Erased;
        public bool IsNewObject => Database == null;
        public bool IsWriteEnabled => !ReadOnly || Native.WriteOpen;
        public bool IsReadEnabled => true;
        public void UpgradeOpen() { ReadOnly = false; Database?.TransactionManager.TopTransaction?.Track(Native); }
        /// <summary>
        /// Does nothing in this stub, so the object stays writable, unlike AutoCAD, where
        /// DowngradeOpen turns a write-open object back into a read-open one.
        /// </summary>
        public void DowngradeOpen() { }
        public void Erase() => Erase(true);
        /// <summary>
        /// Sets the erased flag without checking IsWriteEnabled in this stub, unlike AutoCAD, which
        /// throws eNotOpenForWrite when an object opened only for read is erased.
        /// </summary>
        public virtual void Erase(bool erasing) { Native.Erased = erasing; }
        public virtual object Clone()
        {
            var n = NativeObject.Create(Native.Type);
            n.P = Native.CopyProps();
            var c = Wrap(n);
            c.AutoDelete = true;
            return c;
        }
        public ResultBuffer XData
        {
            get { var l = G<List<TypedValue>>("XData"); return l == null || l.Count == 0 ? null : new ResultBuffer(l.ToArray()); }
            // Accepts any application name in this stub, unlike AutoCAD, which throws
            // eRegappIdNotFound when a 1001 group names an application that is not registered in
            // the drawing's RegAppTable.
            set
            {
                // setting xdata replaces the data of each application named in the buffer
                var cur = G<List<TypedValue>>("XData") ?? new List<TypedValue>();
                var groups = XGroups(cur);
                foreach (var g in XGroups(value?.L ?? new List<TypedValue>())) groups[(string)g.Value[0].Value] = g.Value;
                S("XData", groups.Values.Where(g => g.Count > 1).SelectMany(g => g).ToList());
            }
        }
        internal static Dictionary<string, List<TypedValue>> XGroups(List<TypedValue> l)
        {
            var d = new Dictionary<string, List<TypedValue>>(StringComparer.OrdinalIgnoreCase);
            List<TypedValue> cur = null;
            foreach (var tv in l)
            {
                if (tv.TypeCode == 1001) { cur = new List<TypedValue> { tv }; d[(string)tv.Value] = cur; }
                else cur?.Add(tv);
            }
            return d;
        }
        public ResultBuffer GetXDataForApplication(string app)
        {
            var l = G<List<TypedValue>>("XData");
            return l != null && XGroups(l).TryGetValue(app, out var g) ? new ResultBuffer(g.ToArray()) : null;
        }
        public ObjectId ExtensionDictionary => Native.P.TryGetValue("ExtDict", out var h) && Database != null ? new ObjectId(Database, (long)h) : ObjectId.Null;
        public void CreateExtensionDictionary()
        {
            if (!ExtensionDictionary.IsNull) return;
            var d = new DBDictionary();
            S("ExtDict", Database.AddToDatabase(d, Native.Handle).H);
        }
        protected override void Dispose(bool disposing)
        {
            var n = NativeObject.Find(UnmanagedObject);
            if (n != null && AutoDelete && n.Db == null) lock (NativeObject.Table) NativeObject.Table.Remove(n.Ptr);
        }
    }

    public abstract class Entity : DBObject
    {
        protected Entity() { }
        protected internal Entity(IntPtr p, bool a) : base(p, a) { }
        public string Layer
        {
            get => G("Layer", "0");
            set
            {
                var db = Database;
                if (db != null && !((LayerTable)db.Open(db.LayerTableId, false)).Has(value)) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.KeyNotFound, "no layer " + value);
                S("Layer", value);
            }
        }
        public ObjectId LayerId
        {
            get { var db = Database; var lt = db == null ? null : (LayerTable)db.Open(db.LayerTableId, false); return lt != null && lt.Has(Layer) ? lt[Layer] : ObjectId.Null; }
            set => S("Layer", ((LayerTableRecord)value.Db.Open(value, false)).Name);
        }
        public Colors.Color Color { get => G("Color", Colors.Color.FromColorIndex(Colors.ColorMethod.ByLayer, 256)); set => S("Color", value); }
        public int ColorIndex { get => Color.ColorIndex; set => Color = Colors.Color.FromColorIndex(Colors.ColorMethod.ByAci, (short)value); }
        public string Linetype { get => G("Linetype", "ByLayer"); set => S("Linetype", value); }
        public double LinetypeScale { get => G("LinetypeScale", 1.0); set => S("LinetypeScale", value); }
        public LineWeight LineWeight { get => (LineWeight)G("LineWeight", -1); set => S("LineWeight", (int)value); }
        public bool Visible { get => G("Visible", true); set => S("Visible", value); }
        public Colors.Transparency Transparency { get => G("Transparency", new Colors.Transparency(255)); set => S("Transparency", value); }
        public ObjectId BlockId => OwnerId;
        public string BlockName => OwnerId.IsNull ? "" : ((BlockTableRecord)Database.Open(OwnerId, true)).Name;
        /// <summary>
        /// Both overloads leave layer, color, linetype and the other properties untouched in this
        /// stub, unlike AutoCAD, which copies the database's current settings onto the entity.
        /// </summary>
        public void SetDatabaseDefaults() { }
        public void SetDatabaseDefaults(Database db) { }
        /// <summary>
        /// Highlighting, unhighlighting, RecordGraphicsModified and Draw are empty in this stub,
        /// unlike AutoCAD, where they change or refresh what the editor shows.
        /// </summary>
        public void Highlight() { }
        public void Unhighlight() { }
        public void RecordGraphicsModified(bool setModified) { }
        public void Draw() { }
        public virtual Extents3d GeometricExtents => Extents3d.Of(ExtentPoints());
        public Extents3d? Bounds { get { try { return GeometricExtents; } catch (Autodesk.AutoCAD.Runtime.Exception) { return null; } } }
        internal virtual IEnumerable<Point3d> ExtentPoints() { yield break; }
        /// <summary>
        /// Entities that do not override this keep their geometry unchanged in this stub, unlike
        /// AutoCAD, where every entity applies the matrix to itself.
        /// </summary>
        public virtual void TransformBy(Matrix3d m) { }
        public virtual Plane GetPlane() => new Plane(ExtentPoints().DefaultIfEmpty(Point3d.Origin).First(), Vector3d.ZAxis);
        public Entity GetTransformedCopy(Matrix3d m) { var c = (Entity)Clone(); c.TransformBy(m); return c; }
        public virtual void Explode(DBObjectCollection result) => throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotApplicable, "cannot explode " + GetType().Name);
        public void IntersectWith(Entity other, Intersect mode, Point3dCollection points, IntPtr thisGsMarker, IntPtr otherGsMarker)
        {
            foreach (var p in Geo.Intersections(Geo.SegsOf(this), Geo.SegsOf(other), mode, this is Line, other is Line)) points.Add(p);
        }
        public void IntersectWith(Entity other, Intersect mode, Point3dCollection points, long a, long b) => IntersectWith(other, mode, points, IntPtr.Zero, IntPtr.Zero);
        /// <summary>
        /// Ignores the projection plane and passes the markers on unused in this stub, unlike
        /// AutoCAD, which projects both entities onto the given plane before intersecting.
        /// </summary>
        public void IntersectWith(Entity other, Intersect mode, Plane plane, Point3dCollection points, IntPtr a, IntPtr b) => IntersectWith(other, mode, points, a, b);
    }

    public struct Extents3d
    {
        public Extents3d(Point3d min, Point3d max) { MinPoint = min; MaxPoint = max; }
        public Point3d MinPoint { get; private set; }
        public Point3d MaxPoint { get; private set; }
        public void AddPoint(Point3d p)
        {
            if (MinPoint == MaxPoint && MinPoint == Point3d.Origin && !init) { MinPoint = MaxPoint = p; init = true; return; }
            init = true;
            MinPoint = new Point3d(Math.Min(MinPoint.X, p.X), Math.Min(MinPoint.Y, p.Y), Math.Min(MinPoint.Z, p.Z));
            MaxPoint = new Point3d(Math.Max(MaxPoint.X, p.X), Math.Max(MaxPoint.Y, p.Y), Math.Max(MaxPoint.Z, p.Z));
        }
        private bool init;
        public void AddExtents(Extents3d e) { AddPoint(e.MinPoint); AddPoint(e.MaxPoint); }
        internal static Extents3d Of(IEnumerable<Point3d> pts)
        {
            var e = new Extents3d(); bool any = false;
            foreach (var p in pts) { e.AddPoint(p); any = true; }
            if (!any) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidInput, "entity has no extents");
            return e;
        }
        public override string ToString() => $"({MinPoint},{MaxPoint})";
    }

    public class DBPoint : Entity
    {
        public DBPoint() { }
        public DBPoint(Point3d p) { Position = p; }
        protected internal DBPoint(IntPtr p, bool a) : base(p, a) { }
        public Point3d Position { get => G("Position", Point3d.Origin); set => S("Position", value); }
        internal override IEnumerable<Point3d> ExtentPoints() { yield return Position; }
        public override void TransformBy(Matrix3d m) => Position = Position.TransformBy(m);
    }

    public class DBText : Entity
    {
        public DBText() { }
        protected internal DBText(IntPtr p, bool a) : base(p, a) { }
        public Point3d Position { get => G("Position", Point3d.Origin); set => S("Position", value); }
        public Point3d AlignmentPoint { get => G("AlignmentPoint", Position); set => S("AlignmentPoint", value); }
        public string TextString { get => G("TextString", ""); set => S("TextString", value); }
        public double Height { get => G("Height", 2.5); set => S("Height", value); }
        public double Rotation { get => G("Rotation", 0.0); set => S("Rotation", value); }
        public double WidthFactor { get => G("WidthFactor", 1.0); set => S("WidthFactor", value); }
        public TextHorizontalMode HorizontalMode { get => (TextHorizontalMode)G("HorizontalMode", 0); set => S("HorizontalMode", (int)value); }
        public TextVerticalMode VerticalMode { get => (TextVerticalMode)G("VerticalMode", 0); set => S("VerticalMode", (int)value); }
        public AttachmentPoint Justify { get => (AttachmentPoint)G("Justify", 1); set => S("Justify", (int)value); }
        public ObjectId TextStyleId { get; set; }
        /// <summary>
        /// Leaves AlignmentPoint and Position as they are in this stub, unlike AutoCAD, which
        /// recomputes the text's position from its justification and alignment point.
        /// </summary>
        public void AdjustAlignment(Database db) { }
        internal override IEnumerable<Point3d> ExtentPoints()
        {
            var w = TextString.Length * Height * 0.8 * WidthFactor;
            var m = Matrix3d.Rotation(Rotation, Vector3d.ZAxis, Position);
            yield return Position.TransformBy(m);
            yield return new Point3d(Position.X + w, Position.Y + Height, Position.Z).TransformBy(m);
        }
        public override void TransformBy(Matrix3d m)
        {
            var x = new Vector3d(Math.Cos(Rotation), Math.Sin(Rotation), 0).TransformBy(m);
            Position = Position.TransformBy(m); AlignmentPoint = AlignmentPoint.TransformBy(m);
            Height *= m.ScaleFactor; Rotation = Math.Atan2(x.Y, x.X);
        }
    }

    public enum TextHorizontalMode { TextLeft = 0, TextCenter = 1, TextRight = 2, TextAlign = 3, TextMid = 4, TextFit = 5 }
    public enum TextVerticalMode { TextBase = 0, TextBottom = 1, TextVerticalMid = 2, TextTop = 3 }
    public enum AttachmentPoint { TopLeft = 1, TopCenter = 2, TopRight = 3, MiddleLeft = 4, MiddleCenter = 5, MiddleRight = 6, BottomLeft = 7, BottomCenter = 8, BottomRight = 9 }

    public class MText : Entity
    {
        public MText() { }
        protected internal MText(IntPtr p, bool a) : base(p, a) { }
        public Point3d Location { get => G("Location", Point3d.Origin); set => S("Location", value); }
        public string Contents { get => G("Contents", ""); set => S("Contents", value); }
        public string Text => System.Text.RegularExpressions.Regex.Replace(Contents.Replace("\\P", "\n"), @"\\[A-Za-z][^;]*;|[{}]", "");
        public double TextHeight { get => G("TextHeight", 2.5); set => S("TextHeight", value); }
        public double Width { get => G("Width", 0.0); set => S("Width", value); }
        public double Rotation { get => G("Rotation", 0.0); set => S("Rotation", value); }
        public AttachmentPoint Attachment { get => (AttachmentPoint)G("Attachment", 1); set => S("Attachment", (int)value); }
        public ObjectId TextStyleId { get; set; }
        public double Height { get => G("Height", 0.0); set => S("Height", value); }
        /// <summary>
        /// Both sizes come from the estimated extents in this stub, each character taken as 0.8
        /// times the height wide and each line as 1.6 times the height tall, unlike AutoCAD, which
        /// measures the laid-out text.
        /// </summary>
        public double ActualWidth => GeometricExtents.MaxPoint.X - GeometricExtents.MinPoint.X;
        public double ActualHeight => GeometricExtents.MaxPoint.Y - GeometricExtents.MinPoint.Y;
        internal override IEnumerable<Point3d> ExtentPoints()
        {
            // an inline height code (\H followed by a number) sets the height of the text after it
            var h = System.Text.RegularExpressions.Regex.Match(Contents, @"^\\H\s*([0-9.]+)");
            double height = h.Success ? double.Parse(h.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture) : TextHeight;
            var lines = (h.Success ? Contents.Substring(h.Length).TrimStart(';') : Text).Split('\n');
            var w = Math.Max(Width, lines.Max(l => l.Length) * height * 0.8);
            yield return Location;
            yield return new Point3d(Location.X + w, Location.Y - lines.Length * height * 1.6, Location.Z);
        }
        public override void TransformBy(Matrix3d m) { Location = Location.TransformBy(m); TextHeight *= m.ScaleFactor; }
    }

    public class BlockReference : Entity
    {
        public BlockReference(Point3d position, ObjectId blockTableRecord) { Position = position; S("Btr", blockTableRecord.H); }
        protected internal BlockReference(IntPtr p, bool a) : base(p, a) { }
        public Point3d Position { get => G("Position", Point3d.Origin); set => S("Position", value); }
        public double Rotation { get => G("Rotation", 0.0); set => S("Rotation", value); }
        public Scale3d ScaleFactors { get => G("ScaleFactors", new Scale3d(1)); set => S("ScaleFactors", value); }
        public Vector3d Normal { get => G("Normal", Vector3d.ZAxis); set => S("Normal", value); }
        public ObjectId BlockTableRecord => new ObjectId(Database ?? Geo.DbOfNew, G("Btr", 0L));
        public ObjectId DynamicBlockTableRecord => BlockTableRecord;
        public ObjectId AnonymousBlockTableRecord => ObjectId.Null;
        /// <summary>
        /// Dynamic blocks are never reported in this stub: IsDynamicBlock is always false, the
        /// property collection is always empty and the anonymous record is always Null, unlike
        /// AutoCAD, which reports the block's real dynamic state.
        /// </summary>
        public bool IsDynamicBlock => false;
        public string Name => ((BlockTableRecord)BlockTableRecord.Db.Open(BlockTableRecord, true)).Name;
        public DynamicBlockReferencePropertyCollection DynamicBlockReferencePropertyCollection => new DynamicBlockReferencePropertyCollection();
        public AttributeCollection AttributeCollection => new AttributeCollection(this);
        /// <summary>
        /// Uses only the X scale factor for all three axes and ignores Normal in this stub, unlike
        /// AutoCAD, whose block transform applies X, Y and Z scale separately and the reference's
        /// normal.
        /// </summary>
        public Matrix3d BlockTransform
        {
            get
            {
                var s = ScaleFactors;
                var sc = new Matrix3d();
                sc = Matrix3d.Scaling(s.X, Point3d.Origin);
                return Matrix3d.Displacement(Position.GetAsVector()) * Matrix3d.Rotation(Rotation, Vector3d.ZAxis, Point3d.Origin) * sc;
            }
        }
        public override void TransformBy(Matrix3d m)
        {
            var x = new Vector3d(Math.Cos(Rotation), Math.Sin(Rotation), 0).TransformBy(m);
            var f = m.ScaleFactor; var s = ScaleFactors;
            Position = Position.TransformBy(m); Rotation = Math.Atan2(x.Y, x.X); Normal = Normal.TransformBy(m).GetNormal(); ScaleFactors = new Scale3d(s.X * f, s.Y * f, s.Z * f);
            foreach (ObjectId id in AttributeCollection) ((Entity)id.Db.Open(id, false)).TransformBy(m);
        }
        public override void Explode(DBObjectCollection result)
        {
            var btr = (BlockTableRecord)BlockTableRecord.Db.Open(BlockTableRecord, false);
            foreach (ObjectId id in btr)
            {
                var e = (Entity)id.Db.Open(id, false);
                if (e is AttributeDefinition) continue;
                var c = (Entity)e.Clone();
                c.TransformBy(BlockTransform);
                result.Add(c);
            }
        }
        internal override IEnumerable<Point3d> ExtentPoints()
        {
            var ex = new DBObjectCollection();
            Explode(ex);
            foreach (Entity e in ex) { foreach (var p in e.ExtentPoints()) yield return p; }
        }
        public override void Erase(bool erasing)
        {
            base.Erase(erasing);
            foreach (ObjectId id in AttributeCollection) id.Db.Find(id.H).Erased = erasing;
        }
    }

    public class DynamicBlockReferencePropertyCollection : IEnumerable
    {
        public int Count => 0;
        public IEnumerator GetEnumerator() { yield break; }
    }

    public class AttributeCollection : IEnumerable
    {
        private readonly BlockReference owner;
        internal AttributeCollection(BlockReference o) { owner = o; }
        private List<long> L => owner.GL<long>("Atts");
        public int Count => L.Count;
        public ObjectId this[int i] => new ObjectId(owner.Database, L[i]);
        public ObjectId AppendAttribute(AttributeReference a)
        {
            var id = owner.Database.AddToDatabase(a, owner.Native.Handle);
            L.Add(id.H);
            return id;
        }
        public IEnumerator GetEnumerator() => L.Select(h => new ObjectId(owner.Database, h)).ToList().GetEnumerator();
    }

    public class AttributeDefinition : DBText
    {
        public AttributeDefinition() { }
        /// <summary>
        /// The style argument is ignored in this stub, so TextStyleId is left unset, unlike
        /// AutoCAD, which applies the given text style.
        /// </summary>
        public AttributeDefinition(Point3d position, string text, string tag, string prompt, ObjectId style) { Position = position; TextString = text; Tag = tag; Prompt = prompt; }
        protected internal AttributeDefinition(IntPtr p, bool a) : base(p, a) { }
        public string Tag { get => G("Tag", ""); set => S("Tag", value.ToUpperInvariant()); }
        public string Prompt { get => G("Prompt", ""); set => S("Prompt", value); }
        public bool Constant { get => G("Constant", false); set => S("Constant", value); }
        public bool Invisible { get => G("Invisible", false); set => S("Invisible", value); }
    }

    public class AttributeReference : DBText
    {
        public AttributeReference() { }
        protected internal AttributeReference(IntPtr p, bool a) : base(p, a) { }
        public string Tag { get => G("Tag", ""); set => S("Tag", value.ToUpperInvariant()); }
        public bool Invisible { get => G("Invisible", false); set => S("Invisible", value); }
        public void SetAttributeFromBlock(AttributeDefinition def, Matrix3d transform)
        {
            Tag = def.Tag; TextString = def.TextString; Height = def.Height; Position = def.Position; Rotation = def.Rotation; Invisible = def.Invisible; Layer = def.Layer;
            TransformBy(transform);
        }
    }

    public class DrawOrderTable : DBObject
    {
        public DrawOrderTable() { }
        protected internal DrawOrderTable(IntPtr p, bool a) : base(p, a) { }
        internal List<long> Order => GL<long>("Order");
        public void MoveToBottom(ObjectIdCollection ids) { var o = Order; foreach (ObjectId id in ids) o.Remove(id.H); o.InsertRange(0, ids.L.Select(i => i.H)); }
        public void MoveToTop(ObjectIdCollection ids) { var o = Order; foreach (ObjectId id in ids) { o.Remove(id.H); o.Add(id.H); } }
    }

    public class ViewTableRecord : DBObject
    {
        public ViewTableRecord() { }
        protected internal ViewTableRecord(IntPtr p, bool a) : base(p, a) { }
        public Point2d CenterPoint { get => G("CenterPoint", Point2d.Origin); set => S("CenterPoint", value); }
        public double Height { get => G("Height", 100.0); set => S("Height", value); }
        public double Width { get => G("Width", 200.0); set => S("Width", value); }
        public Point3d Target { get => G("Target", Point3d.Origin); set => S("Target", value); }
        public Vector3d ViewDirection { get => G("ViewDirection", Vector3d.ZAxis); set => S("ViewDirection", value); }
        public double ViewTwist { get => G("ViewTwist", 0.0); set => S("ViewTwist", value); }
    }

    public class Xrecord : DBObject
    {
        public Xrecord() { }
        protected internal Xrecord(IntPtr p, bool a) : base(p, a) { }
        public ResultBuffer Data { get => new ResultBuffer(GL<TypedValue>("Data").ToArray()); set => S("Data", value == null ? new List<TypedValue>() : new List<TypedValue>(value.L)); }
    }

    public class DBDictionary : DBObject, IEnumerable
    {
        public DBDictionary() { }
        protected internal DBDictionary(IntPtr p, bool a) : base(p, a) { }
        private List<string> Keys => GL<string>("Keys");
        private List<long> Vals => GL<long>("Vals");
        public int Count => Keys.Count;
        public bool Contains(string key) => IndexOf(key) >= 0;
        public bool Contains(ObjectId id) => Vals.Contains(id.H);
        private int IndexOf(string key) => Keys.FindIndex(k => string.Equals(k, key, StringComparison.OrdinalIgnoreCase));
        public ObjectId GetAt(string key) { var i = IndexOf(key); if (i < 0) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.KeyNotFound, key); return new ObjectId(Database, Vals[i]); }
        public ObjectId SetAt(string key, DBObject value)
        {
            var id = value.Database == null ? Database.AddToDatabase(value, Native.Handle) : value.ObjectId;
            value.Native.P["_name"] = key;
            var i = IndexOf(key);
            if (i >= 0) Vals[i] = id.H; else { Keys.Add(key); Vals.Add(id.H); }
            return id;
        }
        public void Remove(string key) { var i = IndexOf(key); if (i < 0) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.KeyNotFound, key); Keys.RemoveAt(i); Vals.RemoveAt(i); }
        public void Remove(ObjectId id) { var i = Vals.IndexOf(id.H); if (i >= 0) { Keys.RemoveAt(i); Vals.RemoveAt(i); } }
        public ObjectId this[string key] => GetAt(key);
        public IEnumerator GetEnumerator() => Keys.Select((k, i) => new DBDictionaryEntry(k, new ObjectId(Database, Vals[i]))).ToList().GetEnumerator();
    }

    public struct DBDictionaryEntry
    {
        public DBDictionaryEntry(string key, ObjectId value) { Key = key; Value = value; }
        public string Key { get; }
        public ObjectId Value { get; }
    }

    public abstract class SymbolTableRecord : DBObject
    {
        protected SymbolTableRecord() { }
        protected internal SymbolTableRecord(IntPtr p, bool a) : base(p, a) { }
        public string Name { get => G("Name", ""); set => S("Name", value); }
    }

    public abstract class SymbolTable : DBObject, IEnumerable
    {
        protected SymbolTable() { }
        protected internal SymbolTable(IntPtr p, bool a) : base(p, a) { }
        private List<long> Recs => GL<long>("Recs");
        private IEnumerable<NativeObject> Live => Recs.Select(h => Database.Find(h)).Where(n => n != null && !n.Erased);
        public bool Has(string name) => Find(name) != null;
        public bool Has(ObjectId id) => Recs.Contains(id.H) && !id.IsErased;
        private NativeObject Find(string name) => Live.FirstOrDefault(n => string.Equals(n.P.TryGetValue("Name", out var v) ? (string)v : "", name, StringComparison.OrdinalIgnoreCase));
        public ObjectId this[string name] { get { var n = Find(name) ?? throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.KeyNotFound, name); return new ObjectId(Database, n.Handle); } }
        public ObjectId Add(SymbolTableRecord rec) => AddRecord(rec);
        internal ObjectId AddRecord(SymbolTableRecord rec)
        {
            if (string.IsNullOrEmpty(rec.Name) || Has(rec.Name)) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.DuplicateKey, rec.Name);
            var id = Database.AddToDatabase(rec, Native.Handle);
            Recs.Add(id.H);
            return id;
        }
        internal void RemoveName(string name) { var n = Find(name); if (n != null) Recs.Remove(n.Handle); }
        public IEnumerator GetEnumerator() => Live.Select(n => new ObjectId(Database, n.Handle)).ToList().GetEnumerator();
    }

    public class BlockTable : SymbolTable
    {
        public BlockTable() { }
        protected internal BlockTable(IntPtr p, bool a) : base(p, a) { }
    }
    public class LayerTable : SymbolTable
    {
        public LayerTable() { }
        protected internal LayerTable(IntPtr p, bool a) : base(p, a) { }
    }
    public class RegAppTable : SymbolTable
    {
        public RegAppTable() { }
        protected internal RegAppTable(IntPtr p, bool a) : base(p, a) { }
    }
    public class TextStyleTable : SymbolTable
    {
        public TextStyleTable() { }
        protected internal TextStyleTable(IntPtr p, bool a) : base(p, a) { }
    }
    public class RegAppTableRecord : SymbolTableRecord
    {
        public RegAppTableRecord() { }
        protected internal RegAppTableRecord(IntPtr p, bool a) : base(p, a) { }
    }
    public class TextStyleTableRecord : SymbolTableRecord
    {
        public TextStyleTableRecord() { }
        protected internal TextStyleTableRecord(IntPtr p, bool a) : base(p, a) { }
    }

    public class LayerTableRecord : SymbolTableRecord
    {
        public LayerTableRecord() { }
        protected internal LayerTableRecord(IntPtr p, bool a) : base(p, a) { }
        public Colors.Color Color { get => G("Color", Colors.Color.FromColorIndex(Colors.ColorMethod.ByAci, 7)); set => S("Color", value); }
        public bool IsOff { get => G("IsOff", false); set => S("IsOff", value); }
        public bool IsFrozen { get => G("IsFrozen", false); set => S("IsFrozen", value); }
        public bool IsLocked { get => G("IsLocked", false); set => S("IsLocked", value); }
        public bool IsPlottable { get => G("IsPlottable", true); set => S("IsPlottable", value); }
        public bool IsHidden { get => G("IsHidden", false); set => S("IsHidden", value); }
        /// <summary>
        /// Always true in this stub, unlike AutoCAD, where IsUsed reflects the usage data from
        /// Database.GenerateUsageData.
        /// </summary>
        public bool IsUsed => true;
        public LineWeight LineWeight { get => (LineWeight)G("LineWeight", -3); set => S("LineWeight", (int)value); }
        public ObjectId LinetypeObjectId { get; set; }
        public string Description { get => G("Description", ""); set => S("Description", value); }
    }

    public class BlockTableRecord : SymbolTableRecord, IEnumerable
    {
        public const string ModelSpace = "*Model_Space";
        public const string PaperSpace = "*Paper_Space";
        public BlockTableRecord() { }
        protected internal BlockTableRecord(IntPtr p, bool a) : base(p, a) { }
        private List<long> Ents => GL<long>("Ents");
        public Point3d Origin { get => G("Origin", Point3d.Origin); set => S("Origin", value); }
        public string Comments { get => G("Comments", ""); set => S("Comments", value); }
        public bool IsLayout => Name.StartsWith("*Model", StringComparison.OrdinalIgnoreCase) || Name.StartsWith("*Paper", StringComparison.OrdinalIgnoreCase);
        public bool IsAnonymous => Name.StartsWith("*") && !IsLayout;
        public bool IsDynamicBlock => false;
        public bool IsFromExternalReference => false;
        public bool IsDependent => false;
        public bool HasAttributeDefinitions => this.Cast<ObjectId>().Any(id => id.Db.Find(id.H).Type == typeof(AttributeDefinition));
        /// <summary>
        /// Appends even when the record is opened only for read in this stub, unlike AutoCAD, which
        /// throws eNotOpenForWrite.
        /// </summary>
        public ObjectId AppendEntity(Entity e)
        {
            var id = Database.AddToDatabase(e, Native.Handle);
            Ents.Add(id.H);
            return id;
        }
        public ObjectIdCollection GetBlockReferenceIds(bool directOnly, bool includeErased)
            => new ObjectIdCollection(Database.Objects.Values.Where(n => n.Type == typeof(BlockReference) && (includeErased || !n.Erased) && n.P.TryGetValue("Btr", out var b) && (long)b == Native.Handle).Select(n => new ObjectId(Database, n.Handle)).ToArray());
        public ObjectId DrawOrderTableId
        {
            get
            {
                if (!Native.P.ContainsKey("DrawOrder")) S("DrawOrder", Database.AddToDatabase(new DrawOrderTable(), Native.Handle).H);
                return new ObjectId(Database, G("DrawOrder", 0L));
            }
        }
        /// <summary>A 150 x 90 picture of the definition's curves, drawn as the host draws block thumbnails.</summary>
        public System.Drawing.Bitmap PreviewIcon { get => G<System.Drawing.Bitmap>("Preview") ?? DrawPreview(); set => S("Preview", value); }
        System.Drawing.Bitmap DrawPreview()
        {
            var curves = this.Cast<ObjectId>().Select(id => Database.Open(id, false)).OfType<Curve>().ToList();
            var bmp = new System.Drawing.Bitmap(150, 90);
            if (curves.Count == 0) return bmp;
            var ex = Extents3d.Of(curves.SelectMany(c => c.ExtentPoints()));
            double w = ex.MaxPoint.X - ex.MinPoint.X, h = ex.MaxPoint.Y - ex.MinPoint.Y, f = Math.Min(140 / Math.Max(w, 1e-9), 80 / Math.Max(h, 1e-9));
            using (var g = System.Drawing.Graphics.FromImage(bmp))
                foreach (var c in curves)
                    g.DrawLines(System.Drawing.Pens.Black, Enumerable.Range(0, 65).Select(i => c.GetPointAtParameter(c.StartParam + (c.EndParam - c.StartParam) * i / 64))
                        .Select(p => new System.Drawing.PointF((float)(75 + (p.X - (ex.MinPoint.X + w / 2)) * f), (float)(45 - (p.Y - (ex.MinPoint.Y + h / 2)) * f))).ToArray());
            return bmp;
        }
        /// <summary>Live entities in draw order (the draw order table first, then the rest as appended).</summary>
        public IEnumerator GetEnumerator()
        {
            var live = Ents.Where(h => { var n = Database.Find(h); return n != null && !n.Erased; }).ToList();
            if (Native.P.ContainsKey("DrawOrder"))
            {
                var order = ((DrawOrderTable)Database.Open(DrawOrderTableId, false)).Order.Where(live.Contains).ToList();
                live = order.Concat(live.Except(order)).ToList();
            }
            return live.Select(h => new ObjectId(Database, h)).ToList().GetEnumerator();
        }
    }
}

namespace Autodesk.AutoCAD.Colors
{
    public struct Transparency
    {
        public Transparency(byte alpha) { Alpha = alpha; }
        public byte Alpha { get; }
    }
}
