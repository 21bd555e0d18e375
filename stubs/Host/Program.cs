// Stand-in for the CAD host program: opens a plain text drawing, loads the plug-in assemblies
// found beside it, and reads commands from standard input. A line is a command name (any
// [CommandMethod] of a loaded assembly), or one of the host's own: LIST (entities of model
// space), SAVE [file], QUIT. The lines after a command answer its prompts; a line starting with
// '>' drives an open dialog: ">name=value" sets the control named (or labelled) name, ">name"
// clicks it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

namespace CadHost
{
    public static class Program
    {
        static readonly Dictionary<string, MethodInfo> commands = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);
        static TextReader input = Console.In;

        [STAThread]
        public static int Main(string[] args)
        {
            // The CAD runs commands on a UI thread that has a synchronization context.
            System.Threading.SynchronizationContext.SetSynchronizationContext(new System.Threading.SynchronizationContext());
            var file = args.Length > 0 ? args[0] : "";
            if (args.Length > 1) input = new StringReader(File.ReadAllText(args[1]));
            HostIO.Input = prompt => { Console.Write(prompt); var l = NextAnswer(); Console.WriteLine(l ?? "*cancel*"); return l; };
            HostIO.Output = Console.Write;
            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.Open(file);
            Console.WriteLine("Drawing: " + (doc.IsNamedDrawing ? file : "(new)"));
            LoadPlugins(AppDomain.CurrentDomain.BaseDirectory);
            string line;
            while (true)
            {
                Console.Write("\nCommand: ");
                line = input.ReadLine();
                if (line == null) break;
                line = line.Trim();
                Console.WriteLine(line);
                if (line == "" || line.StartsWith(">")) continue;
                var word = line.Split(' ')[0];
                if (word.Equals("QUIT", StringComparison.OrdinalIgnoreCase)) break;
                if (word.Equals("LIST", StringComparison.OrdinalIgnoreCase)) { List(doc.Database); continue; }
                if (word.Equals("SAVE", StringComparison.OrdinalIgnoreCase)) { var f = line.Length > 5 ? line.Substring(5).Trim() : file; doc.Database.SaveAs(f, DwgVersion.Current); Console.WriteLine("Saved " + f); continue; }
                Run(word);
                Autodesk.AutoCAD.ApplicationServices.Core.Application.RaiseIdle();
            }
            return 0;
        }

        /// <summary>The next answer for a prompt; dialog lines ('>') are left to the dialog.</summary>
        static string NextAnswer() => input.ReadLine();

        static void LoadPlugins(string dir)
        {
            foreach (var f in Directory.GetFiles(dir, "*.dll"))
            {
                Assembly a;
                try { a = Assembly.LoadFrom(f); } catch { continue; }
                Type[] types;
                try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var t in types)
                    foreach (var m in t.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static))
                        foreach (var c in m.GetCustomAttributes<CommandMethodAttribute>())
                            commands[c.GlobalName] = m;
            }
        }

        static void Run(string name)
        {
            if (!commands.TryGetValue(name, out var m)) { Console.WriteLine("Unknown command \"" + name + "\"."); return; }
            try
            {
                var target = m.IsStatic ? null : Activator.CreateInstance(m.DeclaringType);
                m.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine("\nUnhandled exception in " + name + ": " + e.InnerException?.GetType().Name + ": " + e.InnerException?.Message);
            }
        }

        /// <summary>Prints every live entity of model space with its handle, type, layer and main values.</summary>
        public static void List(Database db)
        {
            using (var tr = db.TransactionManager.StartOpenCloseTransaction())
            {
                var ms = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForRead);
                foreach (ObjectId id in ms)
                {
                    var e = (Entity)tr.GetObject(id, OpenMode.ForRead);
                    var vals = e.Native.P.Where(kv => kv.Key != "Layer").Select(kv => kv.Key + "=" + DrawingFile.Val(kv.Value)).Where(s => !s.EndsWith("="));
                    Console.WriteLine($"{id.Handle} {e.GetType().Name} layer={e.Layer} {string.Join(" ", vals)}");
                }
            }
        }
    }
}
