using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using Autodesk.AutoCAD;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

namespace AcSweeper.Core
{
    public static class Disposer
    {
        /// <summary>
        /// Set membership compares the native pointer, so two managed wrappers over one native
        /// object count as one entry.
        /// </summary>
        private static HashSet<DBObject> wrappers = new(new Comparer());
        private static Comparer comparer = new Comparer();
        private static bool traceDispose = false;
        private static Autodesk.AutoCAD.ApplicationServices.DocumentCollection docs = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager;
        /// <summary>
        /// Captured when the class is first touched; if that happens off the main thread this is
        /// null and Context retries later.
        /// </summary>
        private static SynchronizationContext context = SynchronizationContext.Current;

        /// <summary>
        /// Lazily picks up the current thread's context the first time it is read on a thread that
        /// has one.
        /// </summary>
        public static SynchronizationContext Context => context ??= SynchronizationContext.Current;

        /// <summary>
        /// Adds the specified wrapper to the dispose list if it is not database resident.
        /// </summary>
        /// <param name="wrapper"></param>
        public static T Add<T>(T wrapper) where T : DBObject
        {

            if (wrapper == null) { throw new ArgumentNullException(nameof(wrapper)); }
            // Objects already in a database are owned by it, so they are never queued for
            // disposal.
            if (wrapper.Database == null)
            {
                lock (wrappers)
                {
                    wrappers.Add(wrapper);
                }
            }
            return wrapper;

        }

        /// <summary>
        /// Adds the specified DBObject to the prototype dispose list if it is of the expected type and not already in a database.
        /// </summary>
        /// <typeparam name="T">The expected type of the DBObject</typeparam>
        /// <param name="wrapper">The DBObject to add</param>
        public static T TryAdd<T>(DBObject wrapper) where T : DBObject
        {
            // Anything that is not a T or is already in a database gets disposed right away and
            // yields null, so callers can filter with OfType.
            if (wrapper is T declared && wrapper.Database == null)
            {
                lock (wrappers)
                {
                    wrappers.Add(declared);
                    return declared;
                }
            }
            else
            {
                TryDispose(wrapper);
            }
            return null;
        }


        /// <summary>
        /// Removes the specified DBObject from the dispose list if it is in the list.
        /// </summary>
        /// <param name="obj">The DBObject to remove</param>
        public static void TryRemove(DBObject obj)
        {
            // Skipped while a dispose pass runs, so objects removing themselves during their own
            // Dispose do not touch the list mid-pass.
            if (!isDisposing)
            {
                Remove(obj, false);
            }

        }

        /// <summary>
        /// Removes the list of DBObject objects from the Prototype dispose list and optionally disposes it.
        /// Must NOT be called within a AutoDisposeBRAVOTRAObjects scope!
        /// </summary>
        public static void Remove(IEnumerable<DBObject> objects, bool dispose = false)
        {
            if (objects == null) { throw new ArgumentNullException(nameof(objects)); }
            lock (wrappers)
            {
                // The flag stays set for the whole loop so TryRemove calls raised by the Dispose
                // calls inside it are ignored.
                isDisposing = true;
                try
                {
                    foreach (DBObject obj in objects)
                    {
                        // Removed before disposing, since the set hashes on the native pointer
                        // that Dispose clears.
                        wrappers.Remove(obj);
                        if (dispose && obj != null && !obj.IsDisposed)
                        {
                            obj.Dispose();
                        }
                    }
                }
                finally
                {
                    isDisposing = false;
                }
            }
        }

        /// <summary>
        /// Remove the specified DBObject from the Prototype dispose list and optionally disposes it.
        /// Must NOT be called within a AutoDisposeBRAVOTRAObjects scope!
        /// </summary>
        /// <param name="dbobj">The DBObject to dispose</param>
        public static void Remove(DBObject dbobj, bool dispose = false)
        {
            // Disposal runs outside the lock, after the set removal, since the set hashes on
            // the native pointer that Dispose clears; only the set removal is locked.
            lock (wrappers)
            {
                wrappers.Remove(dbobj);
            }
            if (dispose && dbobj != null && !dbobj.IsDisposed)
            {
                isDisposing = true;
                try
                {
                    dbobj.Dispose();
                }
                finally
                {
                    isDisposing = false;
                }
            }
        }

        /// <summary>
        /// Clears the Prototype dispose list
        /// </summary>
        public static void Clear()
        {
            lock (wrappers)
            {
                wrappers.Clear();
            }
        }

        public static bool IsDisposing => isDisposing;

        /// <summary>
        /// Snapshots and clears the list under the lock, then disposes outside it, so Add and
        /// Remove from other threads cannot change the set being walked.
        /// </summary>
        public static void Dispose()
        {
            DBObject[] objects;
            lock (wrappers)
            {
                objects = wrappers.ToArray();
                wrappers.Clear();
            }
            isDisposing = true;
            try
            {
                for (int i = 0; i < objects.Length; i++) { TryDispose(objects[i]); }
            }
            finally { isDisposing = false; }
        }

        private static bool TryDispose(DBObject item)
        {
            // Only objects that still own their native memory and never joined a database are
            // disposed; everything else is just dropped from the list.
            if (null != item && !item.IsDisposed && item.AutoDelete && item.Database == null)
            {
                if (traceDispose) { Trace(item); }
                try
                {
                    item.Dispose();
                    return true;
                }
                catch (System.Exception ex)
                {
                    WriteMsg(item.GetType().Name + ": Dispose() failed: " + ex.Message);
                }
            }
            return false;

        }

        /// <summary>
        /// Read without the lock, so the value may be stale when other threads are adding.
        /// </summary>
        public static int Count => wrappers.Count;

        public static bool TraceDispose
        {
            set => traceDispose = value;
            get => traceDispose;
        }

        private static void Trace(DBObject obj)
        {
            if (obj != null) { WriteMsg($"<<Disposing {obj.GetType().Name} (0x{obj.GetHashCode():X})>>"); }
        }

        public static void WriteMsg(string msg)
        {
        }


        /// <summary>
        /// Begins a scope where objects added to the prototype disposer will be automatically disposed at the end of the scope.
        /// Must NOT contain into a transaction due to undesirable elevation before disposal!
        /// </summary>
        /// <param name="flush">if true, prototype objects remaining from the previous scope - if any - will be also disposed</param>
        /// <returns>An IDisposable object which ends the scope when disposed</returns>
        public static IDisposable BeginScope(bool flush = true)
        {
            // With flush set, leftovers from an earlier scope are disposed before the new scope
            // starts.
            if (flush)
            {
                Dispose();
            }
            return new DisposeAction(Dispose);

        }

        /// <summary>
        /// Subscribes to Idle at most once; repeated calls before the next quiescent idle add
        /// nothing.
        /// </summary>
        public static void DisposeAsync()
        {
            lock (wrappers)
            {
                if (!idleHandled)
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.Idle += idle;
                    idleHandled = true;
                }
            }
        }

        private static bool isDisposing = false;

        private static bool idleHandled = false;

        private static void idle(object sender, EventArgs e)
        {
            // Idle can fire while a command is running; the handler waits for a quiescent state
            // and stays attached until then.
            if (Autodesk.AutoCAD.ApplicationServices.Core.Application.IsQuiescent)
            {
                // The flag is reset before disposing so a DisposeAsync call during the pass
                // subscribes again.
                idleHandled = false;
                Autodesk.AutoCAD.ApplicationServices.Core.Application.Idle -= idle;
                Dispose();
            }
        }

        /// <summary>
        /// Add this object to the prototype dispose list or removes if from that list, setting is disposability on and off.The behavior is specified by <paramref name="add"/> parameter
        /// </summary>
        /// <param name="obj">This object</param>
        /// <param name="add">If true, the object is added to the prototype dispose list. The object will be disposed after the current scope. If false, object is removed from the prototype dispose list.</param>
        /// <returns>The same object</returns>    
        public static T AutoDispose<T>(this T obj, bool add = true) where T : DBObject
        {
            if (add)
            {
                Add(obj);
            }
            else
            {
                Remove(obj);
            }
            return obj;
        }

        /// <summary>
        /// Read without the lock; equality is by native pointer, as in Comparer.
        /// </summary>
        public static bool IsAutoDispose(this DBObject obj) => wrappers.Contains(obj);


        [SkipFrame]
        public static T[] AutoDispose<T>(this DBObjectCollection source)
        where T : DBObject
        {
            if (source == null) { throw new ArgumentNullException(nameof(source)); }
            // Items that are not T or are database resident are disposed and dropped, so the
            // result can be shorter than the source.
            return source.Cast<DBObject>().Select(TryAdd<T>).OfType<T>().ToArray();
        }

        [SkipFrame]
        public static DBObject[] AutoDispose(this DBObjectCollection source, bool replace)
        {
            if (source == null) { throw new ArgumentNullException(nameof(source)); }
            return AutoDispose(source.Cast<DBObject>(), replace);
        }

        [SkipFrame]
        public static DBObject[] AutoDispose(this IEnumerable<DBObject> source, bool replace)
        {
            if (source == null) { throw new ArgumentNullException(nameof(source)); }
            DBObject[] origin = source as DBObject[] ?? source.Cast<DBObject>().ToArray();
            DBObject[] disposed = new DBObject[origin.Length];
            for (int i = 0; i < origin.Length; i++)
            {
                DBObject dbobj = origin[i];
                // With replace set, a registered type is wrapped in its ZalriRex counterpart
                // instead of being queued; other types are queued as they are.
                if (replace && converters.TryGetValue(dbobj.GetType(), out var convert))
                {
                    disposed[i] = convert.Invoke(dbobj);
                }
                else
                {
                    disposed[i] = dbobj.AutoDispose();
                }
            }
            return disposed;
        }

        [SkipFrame]
        public static DBObject[] GetObjects(this DBObjectCollection source)
        {
            return source.Cast<DBObject>().GetObjects();
        }

        [SkipFrame]
        public static DBObject[] GetObjects(this IEnumerable<DBObject> source)
        {
            DBObject[] origin = source as DBObject[] ?? source.Cast<DBObject>().ToArray();
            DBObject[] disposed = new DBObject[origin.Length];
            for (int i = 0; i < origin.Length; i++)
            {
                DBObject dbobj = origin[i];
                disposed[i] = dbobj.AutoDispose();
            }
            return disposed;
        }

        private static Dictionary<Type, Type> wrapperMap = new()
        {
            { typeof(Line), typeof(ZalriRex.Line) },
            { typeof(Arc), typeof(ZalriRex.Arc) },
            { typeof(Polyline), typeof(ZalriRex.Polyline) },
            { typeof(Region), typeof(ZalriRex.Region) },
            { typeof(Hatch), typeof(ZalriRex.Hatch) }
        };
        private static Dictionary<Type, Func<DBObject, DBObject>> converters = new()
        {
            {typeof(Line),e=>new ZalriRex.Line((Line)e) },
            {typeof(Arc),e=>new ZalriRex.Arc((Arc)e)},
            {typeof(Polyline),e=>new ZalriRex.Polyline((Polyline)e)},
            {typeof(Region),e=>new ZalriRex.Region((Region)e)},
            {typeof(Hatch),e=>new ZalriRex.Hatch((Hatch)e)},
        };

        /// <summary>
        /// Replaces the original wrapper with another one: detaches the pointers and transfers them to the replacement object.
        /// AutoDelete state is transferred too.
        /// The original object becomes disposed. Its state becomes invalid to use.<para/>
        /// The method supports changing AcDbEntity to its derived types - this may be sometimes useful.
        /// </summary>
        /// <param name="original"></param>
        /// <param name="replacement"></param>
        internal static void ReplaceWith<T>(this T original, T replacement) where T : DisposableWrapper
        {
            if (original == null) { throw new ArgumentNullException(nameof(original)); }
            if (replacement == null) { throw new ArgumentNullException(nameof(replacement)); }
            // The replacement must not own a native object yet, or that object would be lost when
            // it is detached below.
            if (replacement.UnmanagedObject.ToInt64() > 0) { throw new InvalidOperationException("Invalid replacmement"); }
            bool state = original.AutoDelete;
            IntPtr ptr = original.UnmanagedObject;
            if (ptr.ToInt64() < 1L) { throw new InvalidOperationException("Invalid original wrapper"); }
            // Order matters: the replacement takes the pointer and AutoDelete state first, then
            // the original lets go with AutoDelete off so neither its Dispose nor its finalizer
            // frees the shared native object.
            Interop.DetachUnmanagedObject(replacement);
            Interop.AttachUnmanagedObject(replacement, ptr, state);
            Interop.DetachUnmanagedObject(original);
            Interop.SetAutoDelete(original, false);
            GC.SuppressFinalize(original);
        }

        internal static void WriteAsync(string msg)
        {
            Invoke<string>((arg) => { WriteMsg(arg); }, msg);
        }

        internal static bool Invoke<T>(Action<T> action, T arg, bool forceAsync = false)
        {
            if (action == null) { throw new ArgumentNullException(nameof(action)); }
            // On the main thread the action runs right away and true is returned; otherwise it is
            // posted and false is returned even when posting succeeds.
            if (IsMainThread && !forceAsync)
            {
                action.Invoke(arg);
                return true;
            }
            Context.TryPost(action, arg);
            return false;
        }

        private static bool TryPost<T>(this SynchronizationContext ctx, Action<T> action, T arg)
        {
            if (ctx != null)
            {
                // Exceptions from posted actions are swallowed so a failure cannot surface on the
                // UI thread's message loop.
                ctx.Post((o) => { try { action.Invoke((T)o); } catch (System.Exception) { } }, arg);
                return true;
            }
            return false;
        }

        private static bool SendOrPost<T>(this SynchronizationContext ctx, Action<T> action, T arg)
        {
            if (IsMainThread)
            {
                action.Invoke(arg);
                return true;
            }
            if (ctx != null)
            {
                ctx.Post((o) => { try { action.Invoke((T)o); } catch (System.Exception) { } }, arg);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Treats any thread with a synchronization context as the main thread.
        /// </summary>
        public static bool IsMainThread => SynchronizationContext.Current != null;

        class Comparer : IEqualityComparer<DBObject>
        {
            public bool Equals(DBObject x, DBObject y)
            {
                if (x != null) { return null != y && x.UnmanagedObject == y.UnmanagedObject; }
                return y == null;
            }

            public int GetHashCode(DBObject obj)
            {
                if (obj == null) { return 0; }
                return obj.UnmanagedObject.GetHashCode();
            }
        }

        internal static void AlertFailedToDispose(DBObject obj, StackFrame ctor)
        {
            string ctorPos = "";
            if (ctor != null)
            {
                ctorPos = $"at {ctor.GetMethod().Name}() in {ctor.GetFileName()} " +
                                $"at line {ctor.GetFileLineNumber()}";
            }
            string ctorSite = ctor != null ? "  created " + ctorPos + "\n" : string.Empty;
            Type type = obj.GetNativeType();
            string dispInfo = $"{type.Name}(0x{ obj.GetHashCode():X})";
            string warning = ">>> Failed to dispose " + dispInfo + "!\n" + ctorSite;
            WriteAsync(warning);
        }

        static List<string> failedToDisposeAlerts = new List<string>();

        private static void CachedWriteAsync(string msg)
        {
        }

        private static Type GetNativeType(this RXObject obj)
        {
            Assembly acdbmd = typeof(DBObject).Assembly;
            Type type = obj.GetType();
            // Walks up to the first base type defined in the managed AutoCAD database assembly, so
            // derived wrappers report the native class name.
            while (type.Assembly != acdbmd)
            {
                type = type.BaseType;
            }
            return type;
        }

        private static void TraceCallSite()
        {
            var trace = new StackTrace(true);
            WriteAsync(trace.ToString());

        }

        private static MethodInfo method = typeof(RXObject).GetMethod("Create", BindingFlags.Static | BindingFlags.Public);
        private static Assembly acdbmgd = typeof(DBObject).Assembly;
        private static MethodInfo getCallingFrame = ((Func<StackFrame>)GetCallingFrame).GetMethodInfo();

        internal static StackFrame GetCallingFrame()
        {
            var st = new StackTrace(true);
            WriteMsg(st.ToString());
            StackFrame[] frames = st.GetFrames();
            StackFrame f = null;
            // Picks the first frame outside this method, compiler-generated types, ZalriRex wrapper
            // constructors, methods marked SkipFrame and the AutoCAD assembly; if none qualifies,
            // the last frame with a method is returned.
            for (int i = 0; i < frames.Length; i++)
            {
                StackFrame frame = frames[i];
                if (frame.HasMethod())
                {
                    f = frame;
                    MethodBase method = frame.GetMethod();
                    if (method != getCallingFrame && method.DeclaringType.GetCustomAttribute<CompilerGeneratedAttribute>()==null &&
                        !(typeof(ZalriRex.INSVCustomWrapper).IsAssignableFrom(method.DeclaringType) && method.IsConstructor) &&
                        method.GetCustomAttribute<SkipFrameAttribute>() == null &&
                        method.DeclaringType.Assembly != acdbmgd)
                    {
                        break;
                    }
                }
            }
            return f;
        }

        internal static void CheckFinalize(DBObject obj)
        {
            // Custom wrappers alert only while they still own native memory; plain wrappers alert
            // whenever they are not disposed.
            if (obj is ZalriRex.INSVCustomWrapper dis)
            {
                if (!obj.IsDisposed && obj.AutoDelete)
                {
                    AlertFailedToDispose(obj, dis.CreationSite);

                }
            }
            else
            {
                if (!obj.IsDisposed)
                {
                    AlertFailedToDispose(obj, null);
                }
            }
        }

    }
}
