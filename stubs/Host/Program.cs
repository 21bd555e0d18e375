// Stand-in for the CAD host program: opens a plain text drawing, loads the plug-in assemblies
// found beside it, and reads commands from standard input. A line is a command name (any
// [CommandMethod] of a loaded assembly), or one of the host's own: LIST (entities of model
// space), SAVE [file], QUIT. The lines after a command answer its prompts; a line starting with
// '>' drives an open dialog: ">name=value" sets the control named (or labelled) name (on a
// checked list, checks that item), ">name" clicks it, ">name?" prints its text.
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
            System.Windows.Forms.WindowsFormsSynchronizationContext.AutoInstall = false;
            System.Threading.SynchronizationContext.SetSynchronizationContext(new System.Threading.SynchronizationContext());
            var file = args.Length > 0 ? args[0] : "";
            if (args.Length > 1) input = new StringReader(File.ReadAllText(args[1]));
            HostIO.Input = prompt => { Console.Write(prompt); var l = NextAnswer(); Console.WriteLine(l ?? "*cancel*"); return l; };
            HostIO.Output = Console.Write;
            System.Windows.Forms.Application.Idle += (o, e) => DriveDialogs(true);
            // A failure inside a window message (such as a Windows-only paint call) ends that message only, as on the CAD host.
            System.Windows.Forms.Application.ThreadException += (o, e) => Console.WriteLine("[window message failed: " + e.Exception.Message + "]");
            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.Open(file);
            Console.WriteLine("Drawing: " + (doc.IsNamedDrawing ? file : "(new)"));
            LoadPlugins(AppDomain.CurrentDomain.BaseDirectory);
            string line;
            while (true)
            {
                Console.Write("\nCommand: ");
                line = Read();
                if (line == null) break;
                line = line.Trim();
                Console.WriteLine(line);
                if (line == "" || line.StartsWith(">")) continue;
                var word = line.Split(' ')[0];
                if (word.Equals("QUIT", StringComparison.OrdinalIgnoreCase)) break;
                if (word.Equals("LIST", StringComparison.OrdinalIgnoreCase)) { List(doc.Database); continue; }
                if (word.Equals("SAVE", StringComparison.OrdinalIgnoreCase)) { var f = line.Length > 5 ? line.Substring(5).Trim() : file; doc.Database.SaveAs(f, DwgVersion.Current); Console.WriteLine("Saved " + f); continue; }
                Run(word);
                DriveDialogs(false);
                Autodesk.AutoCAD.ApplicationServices.Core.Application.RaiseIdle();
            }
            return 0;
        }

        static string peeked;
        static string Peek() => peeked ?? (peeked = input.ReadLine());
        static string Read() { var l = Peek(); peeked = null; return l; }

        /// <summary>The next answer for a prompt; dialog lines ('>') are left to the dialog.</summary>
        static string NextAnswer() => Peek()?.TrimStart().StartsWith(">") == true ? null : Read();

        static readonly HashSet<System.Windows.Forms.Form> driving = new HashSet<System.Windows.Forms.Form>();
        /// <summary>
        /// Applies the '>' lines to the open forms, the newest first. A modal dialog with no line
        /// left for it is cancelled, like a user closing it; a modeless one is closed after a command.
        /// A dialog opened by a line (a message box from a click) is driven in its own loop.
        /// </summary>
        static void DriveDialogs(bool modalLoop)
        {
            var forms = System.Windows.Forms.Application.OpenForms;
            while (forms.Count > 0)
            {
                var form = forms[forms.Count - 1];
                if (driving.Contains(form)) return;
                driving.Add(form);
                try
                {
                    if (modalLoop && !form.Modal) break;
                    var line = Peek()?.Trim();
                    if (line == null || !line.StartsWith(">"))
                    {
                        Console.WriteLine("[dialog " + form.Text + " closed]");
                        if (form.Modal) form.DialogResult = System.Windows.Forms.DialogResult.Cancel; else form.Close();
                        System.Windows.Forms.Application.DoEvents();
                        if (modalLoop) break;
                        continue;
                    }
                    Read();
                    Console.WriteLine(line);
                    var eq = line.IndexOf('=');
                    var name = (eq < 0 ? line.Substring(1) : line.Substring(1, eq - 1)).Trim().TrimEnd('?');
                    var control = Find(form, name);
                    if (control == null) { Console.WriteLine("No control \"" + name + "\" in " + form.Text); continue; }
                    if (eq < 0 && line.EndsWith("?")) Console.WriteLine(name + " = " + control.Text);
                    else if (eq < 0)
                    {
                        if (control is System.Windows.Forms.Button b) b.PerformClick();
                        else typeof(System.Windows.Forms.Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
                    }
                    else Set(control, line.Substring(eq + 1).Trim());
                }
                finally { driving.Remove(form); }
                System.Windows.Forms.Application.DoEvents();
                if (modalLoop) break;
            }
        }

        /// <summary>A control by its name, its text, or the text of the label just before it.</summary>
        static System.Windows.Forms.Control Find(System.Windows.Forms.Control parent, string name)
        {
            var all = new List<System.Windows.Forms.Control>();
            void Walk(System.Windows.Forms.Control c) { foreach (System.Windows.Forms.Control k in c.Controls) { all.Add(k); Walk(k); } }
            Walk(parent);
            bool Is(string s) => string.Equals(s?.Trim().TrimEnd(':').Replace("&", ""), name, StringComparison.OrdinalIgnoreCase);
            var found = all.FirstOrDefault(c => Is(c.Name)) ?? all.FirstOrDefault(c => !(c is System.Windows.Forms.Label) && Is(c.Text));
            if (found != null) return found;
            var label = all.FirstOrDefault(c => c is System.Windows.Forms.Label && Is(c.Text));
            return label == null ? null : all.Where(c => c.Parent == label.Parent && !(c is System.Windows.Forms.Label) && c.TabIndex > label.TabIndex).OrderBy(c => c.TabIndex).FirstOrDefault();
        }

        static void Set(System.Windows.Forms.Control c, string value)
        {
            switch (c)
            {
                case System.Windows.Forms.CheckBox k: k.Checked = value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase) || value.Equals("on", StringComparison.OrdinalIgnoreCase); break;
                case System.Windows.Forms.RadioButton r: r.Checked = true; break;
                case System.Windows.Forms.NumericUpDown n: n.Value = decimal.Parse(value, System.Globalization.CultureInfo.InvariantCulture); break;
                case System.Windows.Forms.CheckedListBox k: k.SetItemChecked(k.Items.IndexOf(value), true); break;
                case System.Windows.Forms.ListControl l:
                    var items = l is System.Windows.Forms.ComboBox cb ? (IList<object>)cb.Items.Cast<object>().ToList() : ((System.Windows.Forms.ListBox)l).Items.Cast<object>().ToList();
                    var i = items.ToList().FindIndex(o => l.GetItemText(o) == value);
                    if (i >= 0) l.SelectedIndex = i; else l.Text = value;
                    break;
                default: c.Text = value; break;
            }
        }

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
