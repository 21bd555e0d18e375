using Autodesk.AutoCAD.DatabaseServices;

namespace NSVLibUtils
{
    public static class ObjectsUtils
    {
        /// <summary>
        /// Appends the entities to the current space, inside the top transaction when one is open,
        /// and returns their new ids in order. Null entities are skipped.
        /// </summary>
        public static ObjectIdCollection DrawObjects(this Database db, params Entity[] entities)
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

        /// <summary>Appends the entities to the current space of the active drawing.</summary>
        public static ObjectIdCollection DrawObjects(params Entity[] entities) =>
            DrawObjects(Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database, entities);

        /// <summary>Erases the objects, inside the top transaction when one is open.</summary>
        public static void RemoveObject(this Database db, ObjectIdCollection ids)
        {
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                foreach (ObjectId id in ids) tr.GetObject(id, OpenMode.ForWrite).Erase();
                tr.Commit();
            }
        }
    }
}
