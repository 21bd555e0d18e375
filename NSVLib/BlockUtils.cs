using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System.Drawing;

namespace NSVLibUtils
{
    public static class BlockUtils
    {
        /// <summary>The preview picture of a block definition in the heads library; throws when the block is not there.</summary>
        public static Image GetBlockDefImage(string blockName, HeadsAddress address)
        {
            using (Database side = DatabaseUtils.Open(address))
            using (Transaction tr = side.TransactionManager.StartTransaction())
            {
                var blocks = (BlockTable)tr.GetObject(side.BlockTableId, OpenMode.ForRead);
                var block = (BlockTableRecord)tr.GetObject(blocks[blockName], OpenMode.ForRead);
                return new Bitmap(block.PreviewIcon);
            }
        }
    }

    /// <summary>Block definitions the applications insert, taken from the heads library when the drawing lacks them.</summary>
    public static class BlockDefs
    {
        /// <summary>The id of the named block definition in the active drawing; throws when neither the drawing nor the library has it.</summary>
        public static ObjectId GetNSVBlock(string blockName)
            => TryGetBlock(blockName, out ObjectId id) ? id : throw new System.ArgumentException("No block named " + blockName, nameof(blockName));

        public static bool TryGetBlock(string blockName, out ObjectId id)
        {
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            id = ObjectId.Null;
            if (!Has(db, blockName, ref id))
                using (Database side = DatabaseUtils.Open(new HeadsAddress()))
                {
                    ObjectId sideId = ObjectId.Null;
                    if (!Has(side, blockName, ref sideId)) return false;
                    side.WblockCloneObjects(new ObjectIdCollection(new[] { sideId }), db.BlockTableId, new IdMapping(), DuplicateRecordCloning.Ignore, false);
                    Has(db, blockName, ref id);
                }
            return true;
        }

        static bool Has(Database db, string blockName, ref ObjectId id)
        {
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var blocks = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                if (blocks.Has(blockName)) id = blocks[blockName];
                tr.Commit();
                return blocks.Has(blockName);
            }
        }
    }

    public static class BlockReferenceExtensions
    {
        /// <summary>The block's own name; for a dynamic block, the name of its dynamic definition.</summary>
        public static string TrueName(this BlockReference block) =>
            block.IsDynamicBlock ? ((BlockTableRecord)block.DynamicBlockTableRecord.GetObject(OpenMode.ForRead)).Name : block.Name;
    }

    /// <summary>Rectangular outlines of block references.</summary>
    public static class BlockBoundingBox
    {
        /// <summary>
        /// The rectangle around the reference's extents, then moved by the transform (that of the
        /// blocks holding it); null when the id is null.
        /// </summary>
        public static Polyline StandardPolylineCreator(Transaction tr, ObjectId blockReferenceId, Matrix3d transform)
        {
            if (blockReferenceId.IsNull) return null;
            Extents3d extents = ((Entity)tr.GetObject(blockReferenceId, OpenMode.ForRead)).GeometricExtents;
            var outline = new Polyline();
            outline.AddVertexAt(0, new Point2d(extents.MinPoint.X, extents.MinPoint.Y), 0, 0, 0);
            outline.AddVertexAt(1, new Point2d(extents.MaxPoint.X, extents.MinPoint.Y), 0, 0, 0);
            outline.AddVertexAt(2, new Point2d(extents.MaxPoint.X, extents.MaxPoint.Y), 0, 0, 0);
            outline.AddVertexAt(3, new Point2d(extents.MinPoint.X, extents.MaxPoint.Y), 0, 0, 0);
            outline.Closed = true;
            outline.TransformBy(transform);
            return outline;
        }
    }
}
