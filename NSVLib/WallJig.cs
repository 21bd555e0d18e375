using System;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using NSVLIBConstants.Enums;

namespace NSVJigPolyline
{
    /// <summary>
    /// Lets the user draw a wall outline point by point, each segment at any angle. The outline
    /// always holds the vertex being placed, so a drawing ended before the second point has one
    /// vertex.
    /// </summary>
    public class CreateUnAlignedWall
    {
        protected readonly Unit _unit;
        protected readonly bool _closed;
        private Point3d? _start;

        public CreateUnAlignedWall(Unit unit, bool closed)
        {
            _unit = unit;
            _closed = closed;
        }

        /// <summary>Starts the outline at this point instead of asking for the first one.</summary>
        public void FixStartPoint(Point3d point) => _start = point;

        /// <summary>Asks for points until Enter or cancel and returns the outline drawn so far.</summary>
        public Polyline Move()
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            var pline = new Polyline { Closed = _closed, Layer = Layer.ToString() };
            Point3d last = _start ?? Point3d.Origin;
            if (_start == null)
            {
                PromptPointResult first = ed.GetPoint("\nFirst point of the wall:");
                if (first.Status == PromptStatus.OK) last = first.Value;
                else { pline.AddVertexAt(0, Point2d.Origin, 0, 0, 0); return pline; }
            }
            pline.AddVertexAt(0, new Point2d(last.X, last.Y), 0, 0, 0);
            while (true)
            {
                var options = new PromptPointOptions("\nNext point or Enter to finish:") { BasePoint = last, UseBasePoint = true, AllowNone = true };
                PromptPointResult next = ed.GetPoint(options);
                if (next.Status != PromptStatus.OK) return pline;
                last = Place(pline.GetPoint3dAt(pline.NumberOfVertices - 1), next.Value);
                pline.AddVertexAt(pline.NumberOfVertices, new Point2d(last.X, last.Y), 0, 0, 0);
            }
        }

        /// <summary>The layer the outline is drawn on.</summary>
        protected virtual NSVLayers Layer => NSVLayers.NSVWall;

        /// <summary>Where the next vertex goes for a picked point.</summary>
        protected virtual Point3d Place(Point3d previous, Point3d picked) => picked;
    }

    /// <summary>Like the unaligned wall, but each segment runs along X or along Y, whichever the pick is nearer.</summary>
    public class CreateAlignedWall : CreateUnAlignedWall
    {
        public CreateAlignedWall(Unit unit, bool closed) : base(unit, closed) { }

        protected override Point3d Place(Point3d previous, Point3d picked) =>
            Math.Abs(picked.X - previous.X) >= Math.Abs(picked.Y - previous.Y)
                ? new Point3d(picked.X, previous.Y, previous.Z)
                : new Point3d(previous.X, picked.Y, previous.Z);
    }

    /// <summary>An aligned outline across the room whose first and last vertices are put on the wall.</summary>
    public class CreateAlignedSoffit : CreateAlignedWall
    {
        private readonly Polyline _wall;

        public CreateAlignedSoffit(Unit unit, Polyline wall, bool closed) : base(unit, closed) => _wall = wall;

        protected override NSVLayers Layer => NSVLayers.Defuser_Soffit;

        public new Polyline Move()
        {
            Polyline pline = base.Move();
            foreach (int i in new[] { 0, pline.NumberOfVertices - 1 })
            {
                Point3d onWall = _wall.GetClosestPointTo(pline.GetPoint3dAt(i), false);
                pline.SetPointAt(i, new Point2d(onWall.X, onWall.Y));
            }
            return pline;
        }
    }
}
