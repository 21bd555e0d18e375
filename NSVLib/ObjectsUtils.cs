using Autodesk.AutoCAD.DatabaseServices;

namespace NSVLibUtils
{
    public static class ObjectsUtils
    {
        /// <summary>
        /// Appends the entities to the current space, inside the top transaction when one is open,
        /// and returns their new ids in order. Null entities are skipped.
        /// </summary>
        public static ObjectIdCollection DrawObjects(Database db, params Entity[] entities)
        {
            var ids = new ObjectIdCollection();
            Transaction top = db.TransactionManager.TopTransaction;
            Transaction tr = top ?? db.TransactionManager.StartTransaction();
            try
            {
                var space = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
                foreach (Entity entity in entities)
                {
                    if (entity == null) continue;
                    ids.Add(space.AppendEntity(entity));
                    tr.AddNewlyCreatedDBObject(entity, true);
                }
                if (top == null) tr.Commit();
            }
            finally
            {
                if (top == null) tr.Dispose();
            }
            return ids;
        }
    }
}
