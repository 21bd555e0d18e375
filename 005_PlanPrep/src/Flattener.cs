/*
 * Moves drawing entities onto the world XY plane at Z 0. TryFlatten first rotates an entity so its
 * plane faces +Z through ZAxisAllign. Then, by type, it either rewrites coordinates in place or
 * records a height that one closing displacement removes. For block references,
 * FlatNestedEntitiesInBlock opens the block definition in a transaction, sends each contained
 * entity back through TryFlatten and recurses into nested references. The static document,
 * database and editor fields are shared by all three methods and are set only in TryFlatten, so a
 * TryFlatten call must come before the other two run.
 */
using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

namespace PlanPrep;

internal class Flattener
{
    /// <summary>
    /// These fields hold the document of the latest TryFlatten call; FlatNestedEntitiesInBlock
    /// reads _db, ZAxisAllign writes to _doc's editor and the MLeader case writes to _ed.
    /// </summary>
    private static Document _doc;
    private static Database _db;
    private static Editor _ed;
    /// <summary>
    /// The entity is disposed when this method returns, whether or not it succeeded, so the caller
    /// must not use it afterward; it must already be open for write, because the branches set
    /// properties or call TransformBy. Any exception, including those rethrown from
    /// FlatNestedEntitiesInBlock, ends in an alert dialog instead of reaching the caller.
    /// </summary>
    public static void TryFlatten(Entity entity, Document doc)
    {
        using (entity)
        {
            try
            {
                // The document fields are set before levelling, so a failure inside ZAxisAllign can
                // be written to the document's editor.
                _doc = doc;
                _db = doc.Database;
                _ed = doc.Editor;
                ZAxisAllign(entity);

                if (entity == null)
                {
                    throw new ArgumentNullException(nameof(entity));
                }

                // zDouble collects the height to remove; it stays 0 for types whose coordinates
                // are rewritten in place, so the closing displacement is skipped for them.
                double zDouble = 0.0;


                // The three specific dimension types must come before the general Dimension case,
                // which then takes every other dimension kind. Types not listed reach default and
                // return without any move, although ZAxisAllign has already rotated them.
                switch (entity)
                {
                    case DBPoint point:
                        point.Position = Flatten(point.Position);
                        break;
                    case Arc arc:
                        if (arc.Center.Z != 0.0)
                        {
                            zDouble = arc.Center.Z;
                        }

                        break;
                    case Circle circle:
                        zDouble = circle.Center.Z;
                        break;
                    case Ellipse ellipse:
                        zDouble = ellipse.Center.Z;

                        break;
                    case Polyline polyline:

                        // A lightweight polyline keeps two-dimensional vertices in its own plane,
                        // with its height in Elevation. The vertices are rewritten, Elevation is
                        // cleared and Normal set to +Z, and zDouble stays 0 because nothing is
                        // left to move. A polyline whose elevation is already 0 is left as
                        // ZAxisAllign left it.
                        if (polyline.Elevation != 0)
                        {
                            for (int v = 0; v < polyline.NumberOfVertices; v++)
                            {
                                Point3d vertex = polyline.GetPoint3dAt(v);
                                polyline.SetPointAt(v, new Point2d(vertex.X, vertex.Y));
                            }

                            polyline.Elevation = 0.0;
                            polyline.Normal= Vector3d.ZAxis;
                            zDouble = 0.0;
                        }

                        break;
                    case Polyline2d poly2D:
                        zDouble = poly2D.Elevation;

                        break;
                    // Each defining point gets the dimension's elevation as its Z, and the closing
                    // displacement then lowers the dimension by that same amount; with elevation 5
                    // the points are set to Z 5 and then moved by -5 to Z 0.
                    case RotatedDimension rotDim:
                        zDouble = rotDim.Elevation;
                        rotDim.XLine1Point =
                            new Point3d(rotDim.XLine1Point.X, rotDim.XLine1Point.Y, zDouble);
                        rotDim.XLine2Point =
                            new Point3d(rotDim.XLine2Point.X, rotDim.XLine2Point.Y, zDouble);
                        rotDim.DimLinePoint =
                            new Point3d(rotDim.DimLinePoint.X, rotDim.DimLinePoint.Y, zDouble);
                        break;
                    case OrdinateDimension ordDim:
                        zDouble = ordDim.Elevation;

                        ordDim.LeaderEndPoint =
                            new Point3d(ordDim.LeaderEndPoint.X, ordDim.LeaderEndPoint.Y, zDouble);
                        ordDim.Origin = new Point3d(ordDim.Origin.X, ordDim.Origin.Y, zDouble);
                        ordDim.DefiningPoint =
                            new Point3d(ordDim.DefiningPoint.X, ordDim.DefiningPoint.Y, zDouble);
                        break;
                    case AlignedDimension alDim:
                        zDouble = alDim.Elevation;
                        alDim.XLine1Point =
                            new Point3d(alDim.XLine1Point.X, alDim.XLine1Point.Y, zDouble);
                        alDim.XLine2Point =
                            new Point3d(alDim.XLine2Point.X, alDim.XLine2Point.Y, zDouble);
                        alDim.DimLinePoint =
                            new Point3d(alDim.DimLinePoint.X, alDim.DimLinePoint.Y, zDouble);

                        break;
                    // Both ends are set to Z 0 in place, so a sloped line becomes its plan
                    // projection and no height is recorded.
                    case Line lin:
                        lin.EndPoint = new Point3d(lin.EndPoint.X, lin.EndPoint.Y, 0.0);
                        lin.StartPoint = new Point3d(lin.StartPoint.X, lin.StartPoint.Y, 0.0);
                        break;

                    // Only the first vertex gives the height, so the whole multiline is shifted by
                    // it and other vertices keep their heights relative to it.
                    case Mline mline:
                        zDouble = mline.VertexAt(0).Z;
                        break;
                    case Ray ray:
                        zDouble = ray.BasePoint.Z;
                        break;
                    case Xline xline:
                        zDouble = xline.BasePoint.Z;
                        break;
                    case BlockReference blRef:
                        // The rotation is toward +Z, or past it toward -Z when that is nearer, so a
                        // reference facing downward is tipped to the nearer level orientation. The
                        // pivot is the top corner of its extents, which changes where the
                        // reference ends up in X and Y.
                        if (!blRef.Normal.IsParallelTo(Vector3d.ZAxis))
                        {
                            Vector3d rotVector = blRef.Normal.CrossProduct(Vector3d.ZAxis);

                            Matrix3d rotationMatrix = Matrix3d.Rotation(
                                blRef.Normal.GetAngleTo(Vector3d.ZAxis) > Math.PI / 2
                                    ? blRef.Normal.GetAngleTo(Vector3d.ZAxis) - Math.PI
                                    : blRef.Normal.GetAngleTo(Vector3d.ZAxis), rotVector,
                                blRef.GeometricExtents.MaxPoint);

                            blRef.TransformBy(rotationMatrix);
                        }

                        FlatNestedEntitiesInBlock(blRef);
                        break;
                    case DBText dbText:
                        zDouble = dbText.Position.Z;
                        break;
                    case MText mText:
                        zDouble = mText.Location.Z;
                        break;
                    case Dimension dimention:
                        zDouble = dimention.Elevation;
                        break;
                    // Every vertex is set to Z 0 before StartPoint is read.
                    case Leader leader:
                        for (int v = 0; v < leader.NumVertices; v++)
                        {
                            Point3d p = leader.VertexAt(v);
                            leader.SetVertexAt(v, new Point3d(p.X, p.Y, 0));
                        }

                        zDouble = leader.StartPoint.Z;
                        break;
                    case MLeader mLeader:
                        try
                        {
                            zDouble = mLeader.GetFirstVertex(0).Z;
                        }
                        catch
                        {
                            _ed.WriteMessage("There is a problem");
                        }

                        break;
                    // Once ZAxisAllign has made the region's plane horizontal, any point on that
                    // plane has the same Z.
                    case Region reg:
                        zDouble = reg.GetPlane().PointOnPlane.Z;
                        break;
                    case Solid solid:
                        zDouble = solid.GetPointAt(0).Z;
                        break;

                    // Control points and fit points are set to Z 0 in place, with no height
                    // recorded; control points are written only when their Z differs from 0, while
                    // every fit point is written.
                    case Spline spline:
                        for (int i = 0; i < spline.NumControlPoints; i++)
                        {
                            Point3d controlPoint = spline.GetControlPointAt(i);
                            if (controlPoint.Z != 0)
                            {
                                spline.SetControlPointAt(i, new Point3d(controlPoint.X, controlPoint.Y, 0));
                            }
                        }

                        for (int i = 0; i < spline.NumFitPoints; i++)
                        {
                            Point3d fitPoint = spline.GetFitPointAt(i);
                            spline.SetFitPointAt(i, new Point3d(fitPoint.X, fitPoint.Y, 0));
                        }

                        break;
                    case Hatch hatch:
                        zDouble = hatch.Elevation;
                        break;
                    case RasterImage imageItem:
                        zDouble = imageItem.Position.Z;
                        break;
                    default:
                        return;
                }

                // Example: a circle whose center is at Z 12 gives zDouble 12 and is displaced by
                // -12 along Z, which brings its center to 0.
                if (zDouble != 0.0)
                {
                    double zValue = -1.0 * zDouble;
                    entity.TransformBy(Matrix3d.Displacement(Vector3d.ZAxis * zValue));
                }
            }
            catch (Exception ex)
            {
                // The interpolated exception gives its full text, including the stack trace, in
                // the dialog.
                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog($"Operation is broken {ex}");
            }
        }
    }

    /// <summary>
    /// Lowers the reference to Z 0 and then edits its block definition. Every reference to that
    /// block shares the definition, so flattening one reference changes the contents shown by all
    /// of them. It needs _db to be set by TryFlatten, and any exception is rethrown unchanged to
    /// that caller.
    /// </summary>
    private static void FlatNestedEntitiesInBlock(BlockReference br)
    {
        try
        {
            using (Transaction tr = _db.TransactionManager.StartTransaction())
            {
                // The 1e-12 tolerance skips references whose height differs from zero only by
                // rounding noise.
                if (Math.Abs(br.Position.Z) > 0.000000000001)
                {
                    br.TransformBy(Matrix3d.Displacement(Vector3d.ZAxis * -br.Position.Z));
                }


                ObjectId id = new ObjectId();

                id = br.BlockTableRecord;

                BlockTableRecord btr;
                if (!id.IsNull)
                {
                    btr = (BlockTableRecord)tr.GetObject(id, OpenMode.ForWrite);
                    // Anonymous definitions return here before commit, so their contents are left
                    // as they are.
                    if (btr.IsAnonymous) return;
                }
                else if (br.BlockName == "*Model Space" || id.IsNull)
                {
                    // When the reference has no definition id, the anonymous and then the dynamic
                    // block records are tried; if neither exists, a new empty record is used and
                    // the loop below runs zero times.
                    id = br.AnonymousBlockTableRecord;
                    if (!id.IsNull)
                    {
                        btr = (BlockTableRecord)tr.GetObject(id, OpenMode.ForWrite);
                    }
                    else
                    {
                        id = br.DynamicBlockTableRecord;
                        if (!id.IsNull)
                        {
                            btr = (BlockTableRecord)tr.GetObject(id, OpenMode.ForWrite);
                        }
                        else
                        {
                            id = br.AnonymousBlockTableRecord;
                            if (!id.IsNull)
                            {
                                btr = (BlockTableRecord)tr.GetObject(id, OpenMode.ForWrite);
                            }
                            else
                            {
                                btr = new BlockTableRecord();
                            }
                        }
                    }
                }
                else
                {
                    btr = new BlockTableRecord();
                }

                using (btr)
                    foreach (ObjectId objId in btr)
                    {
                        using (Entity ent = (Entity)tr.GetObject(objId, OpenMode.ForWrite))
                        {
                            // Attribute definitions are skipped, so they keep their heights.
                            if (!(ent is AttributeDefinition))
                            {
                                switch (ent)
                                {
                                    // A nested reference that already faces +Z only needs its
                                    // insertion height removed, here with a 1e-5 tolerance; a
                                    // tilted one is rotated by ZAxisAllign instead. Either way the
                                    // recursive call then flattens that nested definition in a new
                                    // transaction started inside this one.
                                    case BlockReference nestedBlockRef:
                                        if (nestedBlockRef.Normal.IsParallelTo(Vector3d.ZAxis))
                                        {
                                            if (Math.Abs(nestedBlockRef.Position.Z) > 0.00001)
                                            {
                                                nestedBlockRef.TransformBy(Matrix3d.Displacement(
                                                    Vector3d.ZAxis * -nestedBlockRef.Position.Z));
                                            }
                                        }
                                        else
                                        {
                                            ZAxisAllign(nestedBlockRef);
                                        }

                                        FlatNestedEntitiesInBlock(nestedBlockRef);
                                        break;
                                    default:
                                        // Other entities go through TryFlatten, which disposes
                                        // them when done and sets the static fields again to the
                                        // same document.
                                        TryFlatten(ent, _doc);
                                        break;
                                    
                                }
                            }
                        }
                    }

                // Commit keeps the changes made to this definition's entities; if the transaction
                // were disposed without it, they would be rolled back.
                tr.Commit();
            }
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// Returns the same X and Y with Z 0; Point3d is a struct, so the caller's point changes only
    /// when it assigns the result.
    /// </summary>
    private static Point3d Flatten(Point3d point)
    {
        point = new Point3d(point.X, point.Y, 0);
        return point;
    }

    #region ZAxis Allign

    /// <summary>
    /// Rotates the entity about the world origin so the normal of its plane becomes +Z; because the
    /// pivot is the origin, an entity away from it also changes position. If GetPlane fails, for
    /// example on a non-planar entity, the entity is left unchanged and the message goes to _doc's
    /// editor, so _doc must already be set.
    /// </summary>
    public static void ZAxisAllign(Entity ent)
    {
        try
        {
            Vector3d normalVector = ent.GetPlane().Normal;
            if (!normalVector.IsParallelTo(Vector3d.ZAxis))
            {
                // The source frame uses a perpendicular P of the normal N as X and N × P as Y, so
                // P × (N × P) = N and the frame is right-handed. Mapping it onto world X, Y and Z
                // is therefore a pure rotation that takes N to Z without mirroring.
                Matrix3d aligner = Matrix3d.AlignCoordinateSystem(
                    Point3d.Origin, normalVector.GetPerpendicularVector().GetNormal(),
                    normalVector.CrossProduct(normalVector.GetPerpendicularVector()).GetNormal(),
                    normalVector, Point3d.Origin,
                    Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis);

                ent.TransformBy(aligner);
            }
        }
        catch (Exception ex)
        {
            _doc.Editor.WriteMessage($"\n{ex.Message}");
        }
    }

    #endregion
}
