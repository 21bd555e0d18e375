/*
 * Builds each sprinkler from its block reference and the room's wall outline, with a potential
 * coverage area made from InputData. ShowResultOnScreen intersects and subtracts that area with
 * the room and unites the shadows behind the wall edges. It then cuts the room by a half-plane
 * toward every neighbour and hands the tagged results to EntityAppender. SetNeighbours must run
 * first or the share is the whole room.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using NSVLIBConstants.Enums;
using NSVLibUtils;
using NSVLibUtils.Bahrani;
using PotentialCoverageArea;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SprinklerCoverage.Sprinkler
{
    /// <summary>
    /// A pendent sprinkler in a room: what its potential coverage area reaches of the room in sight
    /// of the sprinkler, and its share of the room, the part nearer to it than to any neighbour.
    /// The results are drawn hidden, tagged with FindACA extended data, for Toggler to show.
    /// </summary>
    public class PendentSprinkler : Design_Assistant.Sprinkler.AbstractSprinkler
    {
        /// <summary>
        /// Registered application name of the extended data; Tag adds it to the RegApp table once
        /// per drawing.
        /// </summary>
        const string App = "FindACA";
        List<PendentSprinkler> _neighbours = new List<PendentSprinkler>();

        public override Point3d Position { get; set; }
        public MText Info { get; private set; }
        public Polyline BoundingBox { get; private set; }
        public Hatch ActualAreaToCover { get; private set; }
        public ZalriRex.Region CoveredRegion { get; private set; }
        public Hatch CoveredHatch { get; private set; }

        public PendentSprinkler(ZalriRex.Polyline wallPolyline, BlockReference blockRef)
        {
            WallPolyline = wallPolyline;
            BlockRef = blockRef;
            Position = new Point3d(blockRef.Position.X, blockRef.Position.Y, 0);
            SprinklerType = InputData.SprinklerType;
            PCA = new PCA(InputData.Unit, SprinklerType, SprinklerOrientation.Pendent, pendentSpacing: InputData.PendentSpacing, pendentCoverage: InputData.PendentCoverage);
            PCA.Position = Position;
            PCA.Rotation = blockRef.Rotation;
        }

        /// <summary>
        /// Leaves out this sprinkler and any other at the same spot (within 1e-9), since a zero
        /// distance gives Share no direction to cut along.
        /// </summary>
        public void SetNeighbours(List<PendentSprinkler> sprinklers) =>
            _neighbours = sprinklers.Where(s => s != this && s.Position.DistanceTo(Position) > 1e-9).ToList();

        /// <summary>Works out coverage and share and draws them; needs an open top transaction.</summary>
        public void ShowResultOnScreen()
        {
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            SetPreviouslyCoveredArea();
            var room = Room();
            // Boolean works on clones, so PCA.Region and the room stay whole for each following
            // operation.
            InRoomPCA = Boolean(PCA.Region, room, BooleanOperationType.BoolIntersect);
            OutOfRoomPCA = Boolean(PCA.Region, room, BooleanOperationType.BoolSubtract);
            WallShadow = Boolean(PCA.Region, Shadow(), BooleanOperationType.BoolIntersect);
            FindShadowlessRegion();
            CoveredArea = ShadowlessRegion;
            // CoveredRegion stays null when nothing is covered, and then no covered hatch is drawn
            // below.
            if (CoveredArea.Area > 0) CoveredRegion = new ZalriRex.Region(CoveredArea.Clone() as Region);

            var shareRegion = Share(room);
            ActualAreaToCover = Tag(shareRegion.ToHatch(3, 70), "ActualArea");
            var outline = Outline(shareRegion);
            // The block rotation is in radians and is converted to degrees here; e.g. 1.5708
            // becomes 90.
            BoundingBox = Tag(SprinklerCoverage.BoundingBox.GetOrientedBoundingBox(outline, Position, BlockRef.Rotation * 180 / Math.PI), "BBox");
            BoundingBox.ColorIndex = 1;
            // The box's first two edges give its sides; e.g. edges 4.5 and 3 long give "S x L = 3
            // x 4.5", shortest first.
            double s = BoundingBox.GetPoint2dAt(0).GetDistanceTo(BoundingBox.GetPoint2dAt(1));
            double l = BoundingBox.GetPoint2dAt(1).GetDistanceTo(BoundingBox.GetPoint2dAt(2));
            // Text height is a sixtieth of the coverage polyline's extents diagonal; a 60 by 80
            // extent, diagonal 100, gives about 1.67.
            Info = Tag(new MText { Location = Position, Contents = $"S x L = {Math.Min(s, l):0.##} x {Math.Max(s, l):0.##}", TextHeight = PCA.Polyline.GeometricExtents.MaxPoint.DistanceTo(PCA.Polyline.GeometricExtents.MinPoint) / 60 }, "Info");
            if (CoveredRegion != null) CoveredHatch = Tag(CoveredRegion.ToHatch(150, 60), "CoveredHatch", NSVLayers.NSVLayout);
            new EntityAppender(db).Append(this);
        }

        ZalriRex.Region Room() => new ZalriRex.Region(NSVLibUtils.Welmebex.Utilities.ToRegion(WallPolyline));

        static ZalriRex.Region Boolean(Region a, Region b, BooleanOperationType operation)
        {
            var result = new ZalriRex.Region(a.Clone() as Region);
            result.BooleanOperation(operation, b.Clone() as Region);
            return result;
        }

        /// <summary>Everything the walls hide from the sprinkler: behind each wall segment, away from it.</summary>
        ZalriRex.Region Shadow()
        {
            var shadow = new ZalriRex.Region();
            var extents = PCA.Region.GeometricExtents;
            // How far each shadow quad's outer edge is pushed along the rays from the sprinkler:
            // the coverage extents' diagonal plus the sprinkler's distance to their upper corner.
            double reach = extents.MaxPoint.DistanceTo(extents.MinPoint) + extents.MaxPoint.DistanceTo(Position);
            var p = Position.Convert2d();
            for (int i = 0; i < WallPolyline.NumberOfVertices; i++)
            {
                Point2d a = WallPolyline.GetPoint2dAt(i), b = WallPolyline.GetPoint2dAt((i + 1) % WallPolyline.NumberOfVertices);
                // A cross product near zero means the sprinkler lies on the segment's line, so the
                // quad would be flat; such segments add no shadow.
                if (Math.Abs((a - p).X * (b - p).Y - (a - p).Y * (b - p).X) < 1e-9) continue;
                // The segment plus its two ends moved away from the sprinkler along their rays,
                // enclosing what lies behind that segment.
                var quad = Quad(a, b, b + (b - p).GetNormal() * reach, a + (a - p).GetNormal() * reach);
                shadow.BooleanOperation(BooleanOperationType.BoolUnite, NSVLibUtils.Welmebex.Utilities.ToRegion(quad));
            }
            return shadow;
        }

        /// <summary>The room cut down to the points nearer to this sprinkler than to each neighbour.</summary>
        ZalriRex.Region Share(ZalriRex.Region room)
        {
            var share = new ZalriRex.Region(room.Clone() as Region);
            var extents = room.GeometricExtents;
            // Side half-length and depth of each cutting quad: twice the room's diagonal plus the
            // sprinkler's distance from the room's lower corner.
            double far = 2 * (extents.MaxPoint.DistanceTo(extents.MinPoint) + extents.MinPoint.DistanceTo(Position));
            foreach (var neighbour in _neighbours)
            {
                var p = Position.Convert2d();
                var toward = (neighbour.Position.Convert2d() - p).GetNormal();
                var middle = p + (neighbour.Position.Convert2d() - p) / 2;
                var side = toward.GetPerpendicularVector() * far;
                // The quad starts on the perpendicular bisector and extends away from the
                // neighbour, so intersecting keeps the side nearer this sprinkler; e.g. sprinkler
                // (0,0), neighbour (4,0) keeps x ≤ 2.
                var half = Quad(middle + side, middle - side, middle - side - toward * far, middle + side - toward * far);
                share.BooleanOperation(BooleanOperationType.BoolIntersect, NSVLibUtils.Welmebex.Utilities.ToRegion(half));
            }
            return share;
        }

        static Polyline Quad(params Point2d[] corners)
        {
            var quad = new Polyline();
            foreach (var corner in corners) quad.AddVertexAt(quad.NumberOfVertices, corner, 0, 0, 0);
            quad.Closed = true;
            return quad;
        }

        /// <summary>A polyline through the vertices of every loop of the region.</summary>
        static Polyline Outline(Region region)
        {
            var outline = new Polyline();
            var parts = new DBObjectCollection();
            // A region with several loops explodes into regions, which are recursed into, and a
            // single loop explodes into curves. Only each Line's start point is kept, so arcs add
            // no vertices.
            region.Explode(parts);
            foreach (DBObject part in parts)
            {
                if (part is Region piece) { var inner = Outline(piece); for (int i = 0; i < inner.NumberOfVertices; i++) outline.AddVertexAt(outline.NumberOfVertices, inner.GetPoint2dAt(i), 0, 0, 0); }
                else if (part is Line line) outline.AddVertexAt(outline.NumberOfVertices, line.StartPoint.Convert2d(), 0, 0, 0);
            }
            outline.Closed = true;
            return outline;
        }

        /// <summary>Puts the object on the layer (Center by default), hidden, with FindACA data "type:kind".</summary>
        static T Tag<T>(T entity, string kind, NSVLayers layer = NSVLayers.Center) where T : Entity
        {
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            // Nothing is committed here; the new RegApp record stands or falls with the caller's
            // transaction.
            Transaction tr = db.TransactionManager.TopTransaction;
            var apps = (RegAppTable)tr.GetObject(db.RegAppTableId, OpenMode.ForRead);
            if (!apps.Has(App))
            {
                apps.UpgradeOpen();
                var record = new RegAppTableRecord { Name = App };
                apps.Add(record);
                tr.AddNewlyCreatedDBObject(record, true);
            }
            entity.Layer = layer.ToString();
            entity.Visible = false;
            // Replaces any extended data the entity had with this one string, e.g. "type:BBox" for
            // the bounding box.
            entity.XData = new ResultBuffer(new TypedValue((int)DxfCode.ExtendedDataRegAppName, App), new TypedValue((int)DxfCode.ExtendedDataAsciiString, "type:" + kind));
            return entity;
        }
    }
}
