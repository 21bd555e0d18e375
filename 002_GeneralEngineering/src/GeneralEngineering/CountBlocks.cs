/*
 * Maps each distinct block name among the given ids to how many of those ids reference that block,
 * stored as a decimal string. The constructor opens every id, and for each one BlockCount rescans
 * the whole collection in a nested transaction. Only the first occurrence of a name is stored.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using System.Collections.Generic;
using System.Reflection.Emit;

namespace GeneralEngineering
{
    public class CountBlocks
    {
        Document doc = null;
        public Dictionary<string,string> BlkNameWithCountStr = new Dictionary<string,string>();
        public CountBlocks(Document doc, ObjectIdCollection blkobjectIds) 
        {
            this.doc = doc;
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction()) 
            {
                foreach (ObjectId item in blkobjectIds)
                {
                    // Every id must refer to a BlockReference; this cast throws for any other
                    // entity.
                    var blkref = (BlockReference)tr.GetObject(item, OpenMode.ForRead);
                    string blkName = blkref.Name;
                    int count = this.BlockCount(doc,blkobjectIds, blkName);
                    // For ids A, A, B the result is A → 2 and B → 1; the second A is counted but
                    // not added again.
                    if (!BlkNameWithCountStr.ContainsKey(blkName))
                    {
                        BlkNameWithCountStr.Add(blkName, count.ToString());
                    }
                }
                tr.Commit();
            }
        }
        private int BlockCount(Document doc,
            ObjectIdCollection blkobjectIds, string blkName)
        {
            Database db = doc.Database;
            int count = 0;
            // A null collection yields 0.
            if (blkobjectIds != null)
            {
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    foreach (ObjectId objId in blkobjectIds)
                    {
                        var blkref = trans.GetObject(objId, OpenMode.ForRead) as BlockReference;
                        if (blkref.Name == blkName)
                        {
                            count = count + 1;
                        }
                    }
                    trans.Commit();
                }
            }
            return count;
        }
    }
}
