// Stand-in for the CAD host's database API (Autodesk.AutoCAD.DatabaseServices): an in-memory
// drawing database with handles, symbol tables, dictionaries, transactions (with undo on abort)
// and a plain text drawing file (see DrawingFile.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// Keeps a drawing database in memory as NativeObjects keyed by handle. An ObjectId pairs a
    /// database with a handle and looks the object up again on each use. Transactions snapshot each
    /// object they open, so that Abort restores it. Drawings are read and saved as plain text
    /// through DrawingFile, not as DWG.
    /// </summary>
    public enum OpenMode { ForRead = 0, ForWrite = 1, ForNotify = 2 }
    public enum BooleanOperationType { BoolUnite = 0, BoolIntersect = 1, BoolSubtract = 2 }
    public enum Intersect { OnBothOperands = 0, ExtendThis = 1, ExtendArgument = 2, ExtendBoth = 3 }
    public enum SegmentType { Line = 0, Arc = 1, Coincident = 2, Point = 3, Empty = 4 }
    public enum DwgVersion { Current = 0, Newest = 0, AC1024 = 29 }
    public enum LineWeight
    {
        ByLineWeightDefault = -3, ByBlock = -2, ByLayer = -1, LineWeight000 = 0, LineWeight005 = 5, LineWeight009 = 9, LineWeight013 = 13,
        LineWeight015 = 15, LineWeight018 = 18, LineWeight020 = 20, LineWeight025 = 25, LineWeight030 = 30, LineWeight035 = 35, LineWeight040 = 40,
        LineWeight050 = 50, LineWeight053 = 53, LineWeight060 = 60, LineWeight070 = 70, LineWeight080 = 80, LineWeight090 = 90, LineWeight100 = 100,
        LineWeight106 = 106, LineWeight120 = 120, LineWeight140 = 140, LineWeight158 = 158, LineWeight200 = 200, LineWeight211 = 211
    }
    public enum DxfCode
    {
        Invalid = -9999, Operator = -4, Start = 0, Text = 1, BlockName = 2, LayerName = 8, Color = 62,
        ExtendedDataAsciiString = 1000, ExtendedData = 1000, ExtendedDataRegAppName = 1001, ExtendedDataReal = 1040, ExtendedDataInteger32 = 1071
    }

    public struct Handle
    {
        public Handle(long v) { Value = v; }
        public long Value { get; }
        public override string ToString() => Value.ToString("X");
    }

    public struct ObjectId : IComparable<ObjectId>
    {
        internal readonly Database Db;
        internal readonly long H;
        internal ObjectId(Database db, long h) { Db = db; H = h; }
        public static ObjectId Null => default;
        public bool IsNull => Db == null || H == 0;
        internal NativeObject N => IsNull ? null : Db.Find(H);
        public bool IsValid => N != null;
        public bool IsErased => N?.Erased ?? false;
        public bool IsEffectivelyErased => IsErased;
        public Database Database => Db;
        public Handle Handle => new Handle(H);
        public RXClass ObjectClass => N == null ? null : new RXClass(N.Type);
        public DBObject GetObject(OpenMode mode) => GetObject(mode, false);
        /// <summary>
        /// With no active transaction this stub opens the object directly, whereas AutoCAD's
        /// GetObject throws when no transaction is active.
        /// </summary>
        public DBObject GetObject(OpenMode mode, bool openErased)
        {
            var tr = Db?.TransactionManager.TopTransaction;
            return tr != null ? tr.GetObject(this, mode, openErased) : Db.Open(this, openErased);
        }
        /// <summary>
        /// The mode is ignored here and nothing needs closing; AutoCAD's Open opens in the given
        /// mode and expects a matching Close.
        /// </summary>
        public DBObject Open(OpenMode mode) => Db.Open(this, false);
        public int CompareTo(ObjectId o) => H.CompareTo(o.H);
        public static bool operator ==(ObjectId a, ObjectId b) => a.H == b.H && (a.H == 0 || a.Db == b.Db);
        public static bool operator !=(ObjectId a, ObjectId b) => !(a == b);
        public override bool Equals(object o) => o is ObjectId i && i == this;
        public override int GetHashCode() => H.GetHashCode();
        public override string ToString() => "(" + H.ToString("X") + ")";
    }

    public class ObjectIdCollection : IEnumerable
    {
        internal readonly List<ObjectId> L = new List<ObjectId>();
        public ObjectIdCollection() { }
        public ObjectIdCollection(ObjectId[] ids) { L.AddRange(ids); }
        public int Count => L.Count;
        public ObjectId this[int i] { get => L[i]; set => L[i] = value; }
        public int Add(ObjectId id) { L.Add(id); return L.Count - 1; }
        public void Remove(ObjectId id) => L.Remove(id);
        public void RemoveAt(int i) => L.RemoveAt(i);
        public bool Contains(ObjectId id) => L.Contains(id);
        public int IndexOf(ObjectId id) => L.IndexOf(id);
        public void Insert(int i, ObjectId id) => L.Insert(i, id);
        public void Clear() => L.Clear();
        public void CopyTo(ObjectId[] a, int i) => L.CopyTo(a, i);
        public void Dispose() { }
        public IEnumerator GetEnumerator() => L.GetEnumerator();
    }

    public class DBObjectCollection : IEnumerable, IDisposable
    {
        internal readonly List<DBObject> L = new List<DBObject>();
        public int Count => L.Count;
        public DBObject this[int i] { get => L[i]; set => L[i] = value; }
        public int Add(DBObject o) { L.Add(o); return L.Count - 1; }
        public void Remove(DBObject o) => L.Remove(o);
        public bool Contains(DBObject o) => L.Contains(o);
        public void Clear() => L.Clear();
        public void Dispose() { }
        public IEnumerator GetEnumerator() => L.GetEnumerator();
    }

    public class Database : IDisposable
    {
        internal readonly Dictionary<long, NativeObject> Objects = new Dictionary<long, NativeObject>();
        private long nextHandle = 1;
        public Database() : this(true, false) { }
        /// <summary>
        /// noDocument is ignored here; in AutoCAD it decides whether the new database is tied to
        /// the current document.
        /// </summary>
        public Database(bool buildDefaultDrawing, bool noDocument)
        {
            TransactionManager = new TransactionManager(this);
            if (buildDefaultDrawing) BuildDefault();
        }
        internal void BuildDefault()
        {
            BlockTableId = AddTable(new BlockTable());
            LayerTableId = AddTable(new LayerTable());
            RegAppTableId = AddTable(new RegAppTable());
            TextStyleTableId = AddTable(new TextStyleTable());
            NamedObjectsDictionaryId = AddToDatabase(new DBDictionary(), 0);
            var bt = (BlockTable)Open(BlockTableId, false);
            bt.AddRecord(new BlockTableRecord { Name = BlockTableRecord.ModelSpace });
            bt.AddRecord(new BlockTableRecord { Name = BlockTableRecord.PaperSpace });
            ((LayerTable)Open(LayerTableId, false)).AddRecord(new LayerTableRecord { Name = "0" });
            ((TextStyleTable)Open(TextStyleTableId, false)).AddRecord(new TextStyleTableRecord { Name = "Standard" });
            Clayer = ((LayerTable)Open(LayerTableId, false))["0"];
        }
        private ObjectId AddTable(DBObject t) => AddToDatabase(t, 0);
        public string Filename { get; internal set; } = "";
        public TransactionManager TransactionManager { get; }
        public ObjectId BlockTableId { get; internal set; }
        public ObjectId LayerTableId { get; internal set; }
        public ObjectId RegAppTableId { get; internal set; }
        public ObjectId TextStyleTableId { get; internal set; }
        public ObjectId NamedObjectsDictionaryId { get; internal set; }
        /// <summary>
        /// Always model space in this stub, whereas AutoCAD gives the paper space block while a
        /// paper space layout is current.
        /// </summary>
        public ObjectId CurrentSpaceId => ((BlockTable)Open(BlockTableId, false))[BlockTableRecord.ModelSpace];
        public ObjectId Clayer { get; set; }
        /// <summary>
        /// Textstyle always gives Standard and Tablestyle always Null here, unlike AutoCAD, which
        /// returns the current text and table styles.
        /// </summary>
        public ObjectId Textstyle => ((TextStyleTable)Open(TextStyleTableId, false))["Standard"];
        public ObjectId Tablestyle => ObjectId.Null;
        public int Pdmode { get; set; }
        public double Pdsize { get; set; }
        public bool UndoRecording { get; private set; } = true;
        public void DisableUndoRecording(bool disable) => UndoRecording = !disable;
        /// <summary>
        /// Always the default value here, unlike AutoCAD, where Extmin holds the lower corner of
        /// the drawing extents.
        /// </summary>
        public Extents3d Extmin => default;

        internal NativeObject Find(long h) => Objects.TryGetValue(h, out var n) ? n : null;
        internal ObjectId AddToDatabase(DBObject o, long owner)
        {
            var n = o.Native;
            if (n.Db != null) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidInput, "object already in a database");
            n.Db = this; n.Handle = nextHandle++; n.OwnerHandle = owner;
            Objects[n.Handle] = n;
            o.AutoDelete = false;
            TransactionManager.TopTransaction?.Added.Add(n);
            return new ObjectId(this, n.Handle);
        }
        internal void Remove(NativeObject n) { Objects.Remove(n.Handle); n.Db = null; }
        internal DBObject Open(ObjectId id, bool openErased)
        {
            var n = id.N ?? throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NullObjectId);
            if (n.Erased && !openErased) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.WasErased);
            return DBObject.Wrap(n);
        }
        internal long NextHandle { get => nextHandle; set => nextHandle = Math.Max(nextHandle, value); }
        internal void SetHandle(NativeObject n, long h) { Objects.Remove(n.Handle); n.Handle = h; Objects[h] = n; NextHandle = h + 1; }

        public bool TryGetObjectId(Handle h, out ObjectId id) { id = Find(h.Value) != null ? new ObjectId(this, h.Value) : ObjectId.Null; return !id.IsNull; }
        /// <summary>
        /// createIfNotFound is ignored and an unknown handle always throws, whereas AutoCAD can
        /// create an id for it when the flag is set.
        /// </summary>
        public ObjectId GetObjectId(bool createIfNotFound, Handle h, int reserved) => TryGetObjectId(h, out var id) ? id : throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidInput, "unknown handle");

        /// <summary>Reads a plain text drawing file (see DrawingFile).</summary>
        public void ReadDwgFile(string fileName, System.IO.FileShare share, bool allowCPConversion, string password)
        {
            // Share mode, code page conversion and password are ignored, and the file is parsed as
            // text rather than as DWG.
            DrawingFile.Read(this, fileName);
            Filename = fileName;
        }
        public void ReadDwgFile(string fileName, FileOpenMode mode, bool allowCPConversion, string password) => ReadDwgFile(fileName, System.IO.FileShare.Read, allowCPConversion, password);
        public void SaveAs(string fileName, DwgVersion version) { DrawingFile.Write(this, fileName); Filename = fileName; }
        public void SaveAs(string fileName, bool bBakAndRename, DwgVersion version, object security) => SaveAs(fileName, version);
        /// <summary>
        /// Does nothing here because Read has already loaded every object; in AutoCAD it finishes
        /// loading the file's objects.
        /// </summary>
        public void CloseInput(bool closeFile) { }

        /// <summary>Copies entities (with the block definitions they use) into another database's owner.</summary>
        public void WblockCloneObjects(ObjectIdCollection ids, ObjectId ownerId, IdMapping map, DuplicateRecordCloning cloning, bool deferXlation)
        {
            // deferXlation is ignored, and map gets entries only for the ids passed in, not for
            // nested copies such as a block's entities.
            var dest = ownerId.Database;
            foreach (ObjectId id in ids)
            {
                var src = Open(id, false);
                var owner = dest.Open(ownerId, false);
                var copy = CloneInto(src, dest, cloning);
                if (owner is BlockTableRecord btr && copy is Entity e) btr.AppendEntity(e);
                else if (owner is SymbolTable st && copy is SymbolTableRecord r)
                {
                    // MangleName acts like Ignore here, keeping and mapping the existing record,
                    // whereas AutoCAD gives the incoming duplicate a new name.
                    if (st.Has(r.Name) && cloning != DuplicateRecordCloning.Replace) { map.Map[id] = st[r.Name]; continue; }
                    if (st.Has(r.Name)) { var old = dest.Open(st[r.Name], false); old.Erase(); st.RemoveName(r.Name); }
                    st.AddRecord(r);
                    if (src is BlockTableRecord sb)
                        foreach (ObjectId eid in sb) ((BlockTableRecord)r).AppendEntity((Entity)CloneInto(Open(eid, false), dest, cloning));
                }
                else if (owner is DBDictionary d && src.Native.P.TryGetValue("_name", out var nm)) d.SetAt((string)nm, copy);
                map.Map[id] = copy.ObjectId;
            }
        }
        internal DBObject CloneInto(DBObject src, Database dest, DuplicateRecordCloning cloning)
        {
            var copy = (DBObject)src.Clone();
            if (copy is BlockTableRecord r) r.Native.P.Remove("Ents");
            if (copy is BlockReference br)
            {
                var def = (BlockTableRecord)Open(br.BlockTableRecord, false);
                var bt = (BlockTable)dest.Open(dest.BlockTableId, false);
                if (!bt.Has(def.Name))
                {
                    var m = new IdMapping();
                    WblockCloneObjects(new ObjectIdCollection(new[] { def.ObjectId }), dest.BlockTableId, m, cloning, false);
                }
                br.Native.P["Btr"] = bt[def.Name].H;
            }
            if (copy is Entity e && e.Native.P.TryGetValue("Layer", out var ln))
            {
                var lt = (LayerTable)dest.Open(dest.LayerTableId, false);
                if (!lt.Has((string)ln)) lt.AddRecord(new LayerTableRecord { Name = (string)ln });
            }
            return copy;
        }
        public ObjectId Insert(string blockName, Database source, bool preserveSourceDatabase)
        {
            var bt = (BlockTable)Open(BlockTableId, false);
            var btr = new BlockTableRecord { Name = blockName };
            var id = bt.AddRecord(btr);
            var ms = (BlockTableRecord)source.Open(source.CurrentSpaceId, false);
            // preserveSourceDatabase is ignored; only the source's model space entities, with the
            // blocks and layers they use, are copied.
            foreach (ObjectId eid in ms) btr.AppendEntity((Entity)source.CloneInto(source.Open(eid, false), this, DuplicateRecordCloning.Ignore));
            return id;
        }
        public void Dispose() { }
    }

    public enum FileOpenMode { OpenForReadAndReadShare = 1, OpenForReadAndAllShare = 3 }
    public enum DuplicateRecordCloning { NotApplicable = 0, Ignore = 1, Replace = 2, MangleName = 5 }
    public class IdMapping : IDisposable
    {
        internal readonly Dictionary<ObjectId, ObjectId> Map = new Dictionary<ObjectId, ObjectId>();
        public void Dispose() { }
    }

    public class TransactionManager
    {
        internal readonly Database Database;
        internal readonly List<Transaction> Stack = new List<Transaction>();
        internal TransactionManager(Database db) { Database = db; }
        public Transaction TopTransaction => Stack.Count == 0 ? null : Stack[Stack.Count - 1];
        public int NumberOfActiveTransactions => Stack.Count;
        public Transaction StartTransaction() { var t = new Transaction(Database); Stack.Add(t); return t; }
        public OpenCloseTransaction StartOpenCloseTransaction() => new OpenCloseTransaction(Database);
        public void AddNewlyCreatedDBObject(DBObject obj, bool add) => TopTransaction?.AddNewlyCreatedDBObject(obj, add);
        public DBObject GetObject(ObjectId id, OpenMode mode) => GetObject(id, mode, false);
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased) => (TopTransaction ?? throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotApplicable, "no transaction")).GetObject(id, mode, openErased);
        /// <summary>
        /// Both do nothing here; in AutoCAD they update the display.
        /// </summary>
        public void QueueForGraphicsFlush() { }
        public void FlushGraphics() { }
    }

    /// <summary>Keeps a snapshot of every object it opens, so Abort (or Dispose without Commit) undoes the changes.</summary>
    public class Transaction : DisposableWrapper
    {
        private Database db;
        private readonly Dictionary<NativeObject, (Dictionary<string, object> props, bool erased, long owner)> snaps = new Dictionary<NativeObject, (Dictionary<string, object>, bool, long)>();
        internal readonly List<NativeObject> Added = new List<NativeObject>();
        private bool done;
        protected Transaction() { }
        internal Transaction(Database db) { this.db = db; }
        public virtual TransactionManager TransactionManager => db.TransactionManager;
        private Database Db => db ?? (db = TransactionManager.Database);
        public virtual DBObject GetObject(ObjectId id, OpenMode mode) => GetObject(id, mode, false);
        /// <summary>
        /// forceOpenOnLockedLayer is ignored and layer locks are not checked, while AutoCAD refuses
        /// a write open on a locked layer unless forced; ForNotify is treated as a write open.
        /// </summary>
        public virtual DBObject GetObject(ObjectId id, OpenMode mode, bool openErased, bool forceOpenOnLockedLayer = false)
        {
            var o = id.Db.Open(id, openErased);
            Track(o.Native);
            // An open-close transaction opens each wrapper on its own; a transaction opens the object.
            if (mode == OpenMode.ForRead) o.ReadOnly = true; else if (!(this is OpenCloseTransaction)) o.Native.WriteOpen = true;
            return o;
        }
        internal void Track(NativeObject n) { if (!snaps.ContainsKey(n)) snaps[n] = (n.CopyProps(), n.Erased, n.OwnerHandle); }
        public void AddNewlyCreatedDBObject(DBObject obj, bool add) { if (obj.Native.Db != null && !Added.Contains(obj.Native)) Added.Add(obj.Native); }
        public virtual void Commit() { Finish(); }
        public virtual void Abort()
        {
            if (done) return;
            foreach (var kv in snaps) { kv.Key.P = kv.Value.props; kv.Key.Erased = kv.Value.erased; }
            foreach (var n in Added) n.Db?.Remove(n);
            Finish();
        }
        private void Finish()
        {
            if (done) return;
            done = true;
            var stack = Db.TransactionManager.Stack;
            var i = stack.IndexOf(this);
            if (i >= 0)
            {
                // an outer transaction keeps what its inner transactions touched, so its own abort undoes them too
                if (i > 0) { var outer = stack[i - 1]; foreach (var kv in snaps) if (!outer.snaps.ContainsKey(kv.Key)) outer.snaps[kv.Key] = kv.Value; outer.Added.AddRange(Added); }
                stack.RemoveAt(i);
            }
        }
        protected override void Dispose(bool disposing) { if (!done) Abort(); }
    }

    public class OpenCloseTransaction : Transaction
    {
        public OpenCloseTransaction() { }
        internal OpenCloseTransaction(Database db) : base(db) { }
    }

    public static class DxfNames
    {
        public static string Of(Type t)
        {
            switch (t.Name)
            {
                case "Polyline": return "LWPOLYLINE";
                case "BlockReference": return "INSERT";
                case "DBText": return "TEXT";
                case "AttributeReference": return "ATTRIB";
                case "AttributeDefinition": return "ATTDEF";
                case "DBPoint": return "POINT";
                case "Table": return "ACAD_TABLE";
                case "DBDictionary": return "DICTIONARY";
                default: return t.Name.ToUpperInvariant();
            }
        }
    }
}
