using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NSVLibUtils
{
    /// <summary>
    /// The spec of sprinkler heads, kept in the attributes of their block references. A spec key
    /// is held under the tag of its upper-case name with spaces as underscores ("K Factor" is K_FACTOR).
    /// </summary>
    public static class AttributeUtils
    {
        static readonly string[] SpecKeys = { "Make", "Temperature", "Size", "K Factor", "Finish", "Response" };

        static string Tag(string key) => key.Replace(' ', '_').ToUpperInvariant();

        /// <summary>
        /// The spec of the first reference to the block in the active drawing that has attributes,
        /// or null when none has. Throws when the drawing holds no such block.
        /// </summary>
        public static Dictionary<string, string> GetSimilarBlockRefAttributes(string blockName)
        {
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var blocks = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                if (!blocks.Has(blockName)) throw new Exception("Current Database dose not contain this block!");
                foreach (List<AttributeReference> attributes in References(tr, blocks[blockName]))
                    if (attributes.Count > 0)
                        return SpecKeys.ToDictionary(k => k, k => attributes.FirstOrDefault(a => a.Tag == Tag(k))?.TextString ?? "");
                return null;
            }
        }

        /// <summary>Writes the values into the matching attributes of every reference to the block in the active drawing.</summary>
        public static void UpdatePreviousAttributes(string blockName, Dictionary<string, string> values)
        {
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var blocks = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                if (blocks.Has(blockName))
                    foreach (List<AttributeReference> attributes in References(tr, blocks[blockName]))
                        foreach (AttributeReference attribute in attributes)
                            foreach (var pair in values.Where(p => Tag(p.Key) == attribute.Tag))
                            {
                                attribute.UpgradeOpen();
                                attribute.TextString = pair.Value;
                            }
                tr.Commit();
            }
        }

        static IEnumerable<List<AttributeReference>> References(Transaction tr, ObjectId blockId)
        {
            var block = (BlockTableRecord)tr.GetObject(blockId, OpenMode.ForRead);
            foreach (ObjectId id in block.GetBlockReferenceIds(true, false))
                yield return ((BlockReference)tr.GetObject(id, OpenMode.ForRead)).AttributeCollection.Cast<ObjectId>()
                    .Select(a => (AttributeReference)tr.GetObject(a, OpenMode.ForRead)).ToList();
        }
    }
}
