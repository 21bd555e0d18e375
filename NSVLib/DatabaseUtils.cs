using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using NSVLIBConstants.Enums;
using System.Collections.Generic;
using System.IO;

namespace NSVLibUtils
{
    /// <summary>Where the sprinkler heads library drawing lies: SprinklerHeads.dwg beside the library.</summary>
    public class HeadsAddress
    {
        public string Path { get; } = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(typeof(HeadsAddress).Assembly.Location), "SprinklerHeads.dwg");
    }

    /// <summary>
    /// Reads and changes a side database (a library drawing). Its named dictionary holds one
    /// dictionary per category; each entry is keyed by a block name held in the drawing, and its
    /// Xrecord starts with the head's orientation, followed by any given key and value pairs.
    /// </summary>
    public static class DatabaseUtils
    {
        /// <summary>The block names listed under the category, only those of the orientation when one is given.</summary>
        public static List<string> GetBlockNamesFromSideDb(SprinklerCategoryName category, HeadsAddress address, string namedDictionary, SprinklerOrientation? orientation = null)
        {
            var names = new List<string>();
            using (Database db = Open(address))
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                DBDictionary heads = Category(tr, db, namedDictionary, category, false);
                if (heads != null)
                    foreach (DBDictionaryEntry entry in heads)
                    {
                        TypedValue[] data = ((Xrecord)tr.GetObject(entry.Value, OpenMode.ForRead)).Data.AsArray();
                        if (orientation == null || (string)data[0].Value == orientation.ToString()) names.Add(entry.Key);
                    }
                tr.Commit();
            }
            return names;
        }

        /// <summary>
        /// Asks the user for a block reference in the active drawing and its orientation, copies its
        /// definition into the side database and lists it under the category. Returns the block
        /// name, or null when the user cancels.
        /// </summary>
        public static string AddBlockToSideDb(SprinklerCategoryName category, HeadsAddress address, string namedDictionary, Dictionary<string, string> values)
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            var options = new PromptEntityOptions("\nSelect the sprinkler head block to add: ");
            options.SetRejectMessage("\nNot a block.");
            options.AddAllowedClass(typeof(BlockReference), true);
            PromptEntityResult picked = doc.Editor.GetEntity(options);
            if (picked.Status != PromptStatus.OK) return null;
            PromptResult orientation = doc.Editor.GetKeywords(new PromptKeywordOptions("\nOrientation [Pendent/Sidewall]: ", "Pendent Sidewall"));
            if (orientation.Status != PromptStatus.OK) return null;
            string name;
            using (Database side = Open(address))
            {
                using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
                {
                    var reference = (BlockReference)tr.GetObject(picked.ObjectId, OpenMode.ForRead);
                    name = reference.Name;
                    doc.Database.WblockCloneObjects(new ObjectIdCollection(new[] { reference.BlockTableRecord }), side.BlockTableId, new IdMapping(), DuplicateRecordCloning.Replace, false);
                    tr.Commit();
                }
                using (Transaction tr = side.TransactionManager.StartTransaction())
                {
                    DBDictionary heads = Category(tr, side, namedDictionary, category, true);
                    var data = new ResultBuffer(new TypedValue((int)DxfCode.Text, orientation.StringResult));
                    foreach (var pair in values)
                    {
                        data.Add(new TypedValue((int)DxfCode.Text, pair.Key));
                        data.Add(new TypedValue((int)DxfCode.Text, pair.Value));
                    }
                    var entry = new Xrecord { Data = data };
                    heads.UpgradeOpen();
                    heads.SetAt(name, entry);
                    tr.AddNewlyCreatedDBObject(entry, true);
                    tr.Commit();
                }
                side.SaveAs(address.Path, DwgVersion.Current);
            }
            return name;
        }

        /// <summary>Takes the block name off the category's list in the side database.</summary>
        public static void RemoveBlockFromSideDb(string blockName, HeadsAddress address, SprinklerCategoryName category, string namedDictionary)
        {
            using (Database side = Open(address))
            {
                using (Transaction tr = side.TransactionManager.StartTransaction())
                {
                    DBDictionary heads = Category(tr, side, namedDictionary, category, false);
                    if (heads != null && heads.Contains(blockName))
                    {
                        heads.UpgradeOpen();
                        heads.Remove(blockName);
                    }
                    tr.Commit();
                }
                side.SaveAs(address.Path, DwgVersion.Current);
            }
        }

        internal static Database Open(HeadsAddress address)
        {
            var db = new Database(false, true);
            db.ReadDwgFile(address.Path, FileShare.Read, true, "");
            return db;
        }

        /// <summary>The category's dictionary in the named dictionary, made when missing if create is set, else null.</summary>
        static DBDictionary Category(Transaction tr, Database db, string namedDictionary, SprinklerCategoryName category, bool create)
        {
            var dictionary = (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
            foreach (string key in new[] { namedDictionary, category.ToString() })
            {
                if (!dictionary.Contains(key))
                {
                    if (!create) return null;
                    dictionary.UpgradeOpen();
                    var sub = new DBDictionary();
                    dictionary.SetAt(key, sub);
                    tr.AddNewlyCreatedDBObject(sub, true);
                }
                dictionary = (DBDictionary)tr.GetObject(dictionary.GetAt(key), OpenMode.ForRead);
            }
            return dictionary;
        }
    }
}
