// Stand-in for the CAD host's drawing file: a plain text file, one object a line.
// A file the stand-in wrote starts with "#drawing" and keeps every object with its handle:
//   <handle> <Type> ^<owner handle> [erased] Key=value ...
// A file written by hand has no header: each line "<Type> Key=value ..." is added to a new
// drawing (layers, regapps and block definitions to their tables, entities to model space, or to
// the block definition above them when the line is indented; "Block=name" on a BlockReference
// names its definition). Values: 1.5 (double), 3i (int), #1F (handle), true/false, "text",
// (x,y) (x,y,z) points, <x,y,z> vector, s(x,y,z) scale, c:7 / c:BYLAYER / c:r,g,b colour,
// t:255 transparency, {1000:"text"} typed value, and lists [tag item item ...] where tag is
// p2, p3, d, i, h, s, tv, lp2 (list of point lists) or ld (list of double lists).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// Saves a Database as text and reads it back, standing in for DWG input and output. Write
    /// dumps every object with its handle, owner and properties, and Val encodes each property
    /// value. Read picks ReadDump for such a dump, which clears the database and restores objects
    /// and handles exactly. Otherwise it picks ReadAuthored, which builds new objects through the
    /// normal table and block APIs. Props and Parse decode values for both paths.
    /// </summary>
    public static class DrawingFile
    {
        static readonly CultureInfo C = CultureInfo.InvariantCulture;
        static readonly Dictionary<string, Type> Types = typeof(DBObject).Assembly.GetTypes().Where(t => typeof(DBObject).IsAssignableFrom(t) && t.Namespace == typeof(DBObject).Namespace).ToDictionary(t => t.Name);

        public static void Write(Database db, string path)
        {
            var sb = new StringBuilder();
            sb.Append("#drawing BlockTable=").Append(H(db.BlockTableId.H)).Append(" LayerTable=").Append(H(db.LayerTableId.H))
              .Append(" RegAppTable=").Append(H(db.RegAppTableId.H)).Append(" TextStyleTable=").Append(H(db.TextStyleTableId.H))
              .Append(" Nod=").Append(H(db.NamedObjectsDictionaryId.H)).Append(" Clayer=").Append(H(db.Clayer.H)).Append('\n');
            foreach (var n in db.Objects.Values.OrderBy(o => o.Handle))
            {
                sb.Append(n.Handle.ToString("X")).Append(' ').Append(n.Type.Name).Append(" ^").Append(n.OwnerHandle.ToString("X"));
                if (n.Erased) sb.Append(" erased");
                foreach (var kv in n.P) { var v = Val(kv.Value); if (v != null) sb.Append(' ').Append(kv.Key).Append('=').Append(v); }
                sb.Append('\n');
            }
            File.WriteAllText(path, sb.ToString());
        }

        static string H(long h) => "#" + h.ToString("X");
        static string D(double d) => d.ToString("R", C);
        public static string Val(object v)
        {
            switch (v)
            {
                case null: return null;
                case string s: return "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n") + "\"";
                case double d: return D(d);
                case int i: return i.ToString(C) + "i";
                case long l: return H(l);
                case short sh: return sh.ToString(C) + "i";
                case bool b: return b ? "true" : "false";
                case Point2d p: return "(" + D(p.X) + "," + D(p.Y) + ")";
                case Point3d p: return "(" + D(p.X) + "," + D(p.Y) + "," + D(p.Z) + ")";
                case Vector3d p: return "<" + D(p.X) + "," + D(p.Y) + "," + D(p.Z) + ">";
                case Scale3d p: return "s(" + D(p.X) + "," + D(p.Y) + "," + D(p.Z) + ")";
                case Colors.Color c: return "c:" + c;
                case Colors.Transparency t: return "t:" + t.Alpha;
                case TypedValue tv: return "{" + tv.TypeCode + ":" + Val(tv.Value) + "}";
                case IList l:
                    var tag = Tag(l.GetType());
                    if (tag == null) return null;
                    return "[" + tag + string.Concat(l.Cast<object>().Select(o => " " + Val(o))) + "]";
                default: return null;
            }
        }
        static readonly Dictionary<string, Type> ListTags = new Dictionary<string, Type>
        {
            { "p2", typeof(List<Point2d>) }, { "p3", typeof(List<Point3d>) }, { "d", typeof(List<double>) }, { "i", typeof(List<int>) }, { "h", typeof(List<long>) },
            { "s", typeof(List<string>) }, { "tv", typeof(List<TypedValue>) }, { "lp2", typeof(List<List<Point2d>>) }, { "ld", typeof(List<List<double>>) },
        };
        static string Tag(Type t) => ListTags.FirstOrDefault(kv => kv.Value == t).Key;

        public static void Read(Database db, string path)
        {
            var lines = File.ReadAllLines(path);
            if (lines.Length > 0 && lines[0].StartsWith("#drawing")) ReadDump(db, lines); else ReadAuthored(db, lines);
        }

        static void ReadDump(Database db, string[] lines)
        {
            db.Objects.Clear();
            var head = Props(lines[0].Substring(8));
            foreach (var line in lines.Skip(1))
            {
                if (string.IsNullOrWhiteSpace(line)) continue;
                var sp = line.Trim().Split(new[] { ' ' }, 4);
                var n = NativeObject.Create(Types[sp[1]]);
                n.Db = db; n.Handle = long.Parse(sp[0], NumberStyles.HexNumber); n.OwnerHandle = long.Parse(sp[2].Substring(1), NumberStyles.HexNumber);
                var rest = sp.Length > 3 ? sp[3] : "";
                if (rest.StartsWith("erased")) { n.Erased = true; rest = rest.Substring(6); }
                n.P = Props(rest);
                db.Objects[n.Handle] = n;
                db.NextHandle = n.Handle + 1;
            }
            db.BlockTableId = new ObjectId(db, (long)head["BlockTable"]); db.LayerTableId = new ObjectId(db, (long)head["LayerTable"]);
            db.RegAppTableId = new ObjectId(db, (long)head["RegAppTable"]); db.TextStyleTableId = new ObjectId(db, (long)head["TextStyleTable"]);
            db.NamedObjectsDictionaryId = new ObjectId(db, (long)head["Nod"]); db.Clayer = new ObjectId(db, (long)head["Clayer"]);
        }

        /// <summary>
        /// A hand-written file is added to the tables the database already holds, so it needs a
        /// database built with its default drawing.
        /// </summary>
        static void ReadAuthored(Database db, string[] lines)
        {
            BlockTableRecord block = null;
            var bt = (BlockTable)db.Open(db.BlockTableId, false);
            foreach (var raw in lines)
            {
                if (string.IsNullOrWhiteSpace(raw) || raw.TrimStart().StartsWith("//")) continue;
                var line = raw.Trim(); var sp = line.Split(new[] { ' ' }, 2);
                if (!Types.TryGetValue(sp[0], out var type)) throw new FormatException("unknown object type: " + sp[0]);
                var props = Props(sp.Length > 1 ? sp[1] : "");
                var o = DBObject.Wrap(NativeObject.Create(RXObject.NativeType(type)));
                if (props.TryGetValue("Block", out var bn)) { props.Remove("Block"); props["Btr"] = bt[(string)bn].H; }
                foreach (var kv in props) o.Native.P[kv.Key] = kv.Value;
                bool indented = char.IsWhiteSpace(raw[0]);
                switch (o)
                {
                    case BlockTableRecord r: bt.AddRecord(r); block = r; break;
                    case LayerTableRecord r: ((LayerTable)db.Open(db.LayerTableId, false)).AddRecord(r); break;
                    case RegAppTableRecord r: ((RegAppTable)db.Open(db.RegAppTableId, false)).AddRecord(r); break;
                    case Entity e:
                        var owner = indented && block != null ? block : (BlockTableRecord)db.Open(db.CurrentSpaceId, false);
                        var layers = (LayerTable)db.Open(db.LayerTableId, false);
                        if (!layers.Has(e.Layer)) layers.AddRecord(new LayerTableRecord { Name = e.Layer });
                        owner.AppendEntity(e);
                        if (e is BlockReference br) AddAttributes(db, br);
                        break;
                    default: throw new FormatException("cannot place " + sp[0]);
                }
            }
        }

        /// <summary>Gives an inserted block the attributes its definition declares, as INSERT does.</summary>
        internal static void AddAttributes(Database db, BlockReference br)
        {
            var def = (BlockTableRecord)db.Open(br.BlockTableRecord, false);
            foreach (ObjectId id in def)
                if (db.Open(id, false) is AttributeDefinition ad && !ad.Constant)
                {
                    var ar = new AttributeReference();
                    ar.SetAttributeFromBlock(ad, br.BlockTransform);
                    br.AttributeCollection.AppendAttribute(ar);
                }
        }

        static Dictionary<string, object> Props(string s)
        {
            var d = new Dictionary<string, object>(); int i = 0;
            while (true)
            {
                while (i < s.Length && s[i] == ' ') i++;
                if (i >= s.Length) break;
                var eq = s.IndexOf('=', i);
                var key = s.Substring(i, eq - i); i = eq + 1;
                d[key] = Parse(s, ref i);
            }
            return d;
        }

        static string Token(string s, ref int i)
        {
            int st = i;
            while (i < s.Length && s[i] != ' ' && s[i] != ']' && s[i] != '}') i++;
            return s.Substring(st, i - st);
        }

        static double[] Nums(string s, ref int i, char close)
        {
            int st = i; i = s.IndexOf(close, i);
            var r = s.Substring(st, i - st).Split(',').Select(x => double.Parse(x, C)).ToArray(); i++;
            return r;
        }

        static object Parse(string s, ref int i)
        {
            char c = s[i];
            if (c == '"')
            {
                var sb = new StringBuilder(); i++;
                while (s[i] != '"') { if (s[i] == '\\') { i++; sb.Append(s[i] == 'n' ? '\n' : s[i]); } else sb.Append(s[i]); i++; }
                i++; return sb.ToString();
            }
            if (c == '(') { i++; var n = Nums(s, ref i, ')'); return n.Length == 2 ? (object)new Point2d(n[0], n[1]) : new Point3d(n[0], n[1], n[2]); }
            if (c == '<') { i++; var n = Nums(s, ref i, '>'); return new Vector3d(n[0], n[1], n[2]); }
            if (s.Substring(i).StartsWith("s(")) { i += 2; var n = Nums(s, ref i, ')'); return new Scale3d(n[0], n[1], n[2]); }
            if (c == '#') { i++; return long.Parse(Token(s, ref i), NumberStyles.HexNumber); }
            if (c == '{')
            {
                i++; var colon = s.IndexOf(':', i); var code = int.Parse(s.Substring(i, colon - i), C); i = colon + 1;
                var v = Parse(s, ref i); i++;
                if (v is int iv && code >= 60 && code < 80) v = (short)iv;
                return new TypedValue(code, v);
            }
            if (c == '[')
            {
                i++; var tag = Token(s, ref i);
                var l = (IList)Activator.CreateInstance(ListTags[tag]);
                while (true)
                {
                    while (s[i] == ' ') i++;
                    if (s[i] == ']') { i++; break; }
                    var v = Parse(s, ref i);
                    l.Add(v is double dv && tag == "h" ? (long)dv : v);
                }
                return l;
            }
            var t = Token(s, ref i);
            if (t == "true" || t == "false") return t == "true";
            if (t.StartsWith("c:"))
            {
                var v = t.Substring(2);
                if (v == "BYLAYER") return Colors.Color.FromColorIndex(Colors.ColorMethod.ByLayer, 256);
                if (v == "BYBLOCK") return Colors.Color.FromColorIndex(Colors.ColorMethod.ByBlock, 0);
                var p = v.Split(',');
                return p.Length == 3 ? Colors.Color.FromRgb(byte.Parse(p[0]), byte.Parse(p[1]), byte.Parse(p[2])) : Colors.Color.FromColorIndex(Colors.ColorMethod.ByAci, short.Parse(v));
            }
            if (t.StartsWith("t:")) return new Colors.Transparency(byte.Parse(t.Substring(2)));
            if (t.EndsWith("i")) return int.Parse(t.TrimEnd('i'), C);
            return double.Parse(t, C);
        }
    }
}
