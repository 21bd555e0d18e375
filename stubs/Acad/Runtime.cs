// Stand-in for the CAD host's managed runtime (Autodesk.AutoCAD.Runtime): wrappers over an
// in-memory "native" object table, the command attribute and the host's exception type.
using System;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.Runtime
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName) { GlobalName = globalName; }
        /// <summary>
        /// Both constructors that take flags drop them, along with the group, and keep only
        /// GlobalName; the host's attribute also keeps them in its Flags and GroupName properties.
        /// </summary>
        public CommandMethodAttribute(string globalName, CommandFlags flags) : this(globalName) { }
        public CommandMethodAttribute(string group, string globalName, CommandFlags flags) : this(globalName) { }
        public string GlobalName { get; }
    }

    [Flags] public enum CommandFlags { Modal = 0, Transparent = 1, UsePickSet = 2, Redraw = 4, Session = 8 }

    public enum ErrorStatus { OK = 0, InvalidInput = 3, NullObjectId = 5, NotOpenForWrite = 12, WasErased = 34, KeyNotFound = 63, DuplicateKey = 64, InvalidKey = 65, NotApplicable = 71, FileNotFound = 90, UserBreak = 127 }

    public class Exception : System.Exception
    {
        /// <summary>
        /// The message here is the bare status name, such as WasErased, while the host's exception
        /// gives the prefixed form, such as eWasErased.
        /// </summary>
        public Exception(ErrorStatus status) : base(status.ToString()) { ErrorStatus = status; }
        public Exception(ErrorStatus status, string message) : base(message) { ErrorStatus = status; }
        public ErrorStatus ErrorStatus { get; }
    }

    /// <summary>The host's "native" object: a typed property bag found by its pointer.</summary>
    public class NativeObject
    {
        public Type Type;
        public Dictionary<string, object> P = new Dictionary<string, object>();
        public long Ptr;
        public DatabaseServices.Database Db;
        public long Handle;
        public long OwnerHandle;
        public bool Erased;
        internal bool WriteOpen; // opened for write by a transaction, so every wrapper of it may write
        internal static readonly Dictionary<long, NativeObject> Table = new Dictionary<long, NativeObject>();
        private static long next = 1;
        public static NativeObject Create(Type type)
        {
            lock (Table) { var n = new NativeObject { Type = type, Ptr = next++ }; Table[n.Ptr] = n; return n; }
        }
        public static NativeObject Find(IntPtr p) { lock (Table) { Table.TryGetValue(p.ToInt64(), out var n); return n; } }
        public static object DeepCopy(object v)
        {
            if (v is System.Collections.IList l && !(v is Array))
            {
                var c = (System.Collections.IList)Activator.CreateInstance(v.GetType());
                foreach (var o in l) c.Add(DeepCopy(o));
                return c;
            }
            if (v is Dictionary<string, string> d) return new Dictionary<string, string>(d);
            return v;
        }
        public Dictionary<string, object> CopyProps()
        {
            var c = new Dictionary<string, object>();
            foreach (var kv in P) c[kv.Key] = DeepCopy(kv.Value);
            return c;
        }
    }

    public class DisposableWrapper : IDisposable
    {
        private IntPtr ptr;
        protected DisposableWrapper() { }
        protected DisposableWrapper(IntPtr unmanagedPointer, bool autoDelete) { ptr = unmanagedPointer; AutoDelete = autoDelete; }
        public IntPtr UnmanagedObject => ptr;
        public bool AutoDelete { get; internal set; }
        public bool IsDisposed { get; private set; }
        public NativeObject Native
        {
            get
            {
                var n = NativeObject.Find(ptr);
                if (n == null) throw new Exception(ErrorStatus.NullObjectId, "wrapper has no object");
                return n;
            }
        }
        internal void Attach(IntPtr p, bool autoDelete) { ptr = p; AutoDelete = autoDelete; IsDisposed = false; }
        internal void Detach() { ptr = IntPtr.Zero; }
        public void Dispose()
        {
            if (IsDisposed) return;
            Dispose(true);
            IsDisposed = true;
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Disposing does nothing to the native object here; in the host, disposing a wrapper with
        /// AutoDelete set deletes the object it wraps.
        /// </summary>
        protected virtual void Dispose(bool disposing) { }
    }

    public class RXClass
    {
        internal RXClass(Type t) { Type = t; }
        internal Type Type { get; }
        public string Name => "AcDb" + Type.Name;
        public string DxfName => DatabaseServices.DxfNames.Of(Type);
        public bool IsDerivedFrom(RXClass other) => other.Type.IsAssignableFrom(Type);
        // As in the host, two wrappers of one class compare equal.
        public static bool operator ==(RXClass a, RXClass b) => a?.Type == b?.Type;
        public static bool operator !=(RXClass a, RXClass b) => !(a == b);
        public override bool Equals(object o) => o is RXClass c && c == this;
        public override int GetHashCode() => Type.GetHashCode();
    }

    public class RXObject : DisposableWrapper
    {
        protected RXObject() { }
        protected internal RXObject(IntPtr p, bool autoDelete) : base(p, autoDelete) { }
        public static RXClass GetClass(Type t) => new RXClass(t);
        public RXClass GetRXClass() => new RXClass(NativeType(GetType()));
        internal static Type NativeType(Type t)
        {
            while (t.Assembly != typeof(RXObject).Assembly) t = t.BaseType;
            return t;
        }
    }

    public static class Interop
    {
        public static void DetachUnmanagedObject(DisposableWrapper w) => w.Detach();
        public static void AttachUnmanagedObject(DisposableWrapper w, IntPtr p, bool autoDelete) => w.Attach(p, autoDelete);
        public static void SetAutoDelete(DisposableWrapper w, bool autoDelete) => w.AutoDelete = autoDelete;
    }
}
