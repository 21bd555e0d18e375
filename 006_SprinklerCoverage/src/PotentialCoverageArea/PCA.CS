using Autodesk.AutoCAD.Geometry;
using Gile.AutoCAD.R20.Geometry;
using NSVLIBConstants.Enums;
using NSVLibUtils;
using NSVLibUtils.Welmebex;
using ZalriRex;
using System;

namespace PotentialCoverageArea
{
    public class PCA
    {
        private PCAGeometric _pcaGeometric;
        protected readonly Unit _unit;
        private readonly SprinklerType _sprinklerType;
        private readonly SprinklerOrientation _sprinklerOrientation;
        private Point3d _position { get; set; }

        public Point3d Position
        {
            get
            {
                return _position;
            }
            set
            {
                var vector = this._position.GetVectorTo(value);
                Polyline.TransformBy(Matrix3d.Displacement(vector));
                Region.TransformBy(Matrix3d.Displacement(vector));
                _position = value;
                if (SmallRoomExtensionLine != null)
                {
                    SmallRoomExtensionLine.TransformBy(Matrix3d.Displacement(vector));
                }
            }
        }

        public double Rotation
        {
            set
            {
                Polyline.TransformBy(Matrix3d.Rotation(value, Vector3d.ZAxis, _position));
                Region.TransformBy(Matrix3d.Rotation(value, Vector3d.ZAxis, _position));
                if (SmallRoomExtensionLine != null)
                {
                    SmallRoomExtensionLine.TransformBy(Matrix3d.Rotation(value, Vector3d.ZAxis, _position));
                }
            }
        }

        public bool ModifySidewallPCAForBase
        {
            set
            {
                if (value)
                {
                    var requiredLength = this._unit == Unit.Imperial ? 8 : 200;
                    var vector = Polyline.GetPoint2dAt(2).GetVectorTo(Polyline.GetPoint2dAt(1)).GetNormal() * requiredLength;
                    this.Polyline.SetPointAt(1, Polyline.GetPoint2dAt(1).Add(vector));
                    vector = Polyline.GetPoint2dAt(Polyline.NumberOfVertices - 2).GetVectorTo(Polyline.GetPoint2dAt(Polyline.NumberOfVertices - 1)).GetNormal() * requiredLength;
                    this.Polyline.SetPointAt(Polyline.NumberOfVertices - 1, Polyline.GetPoint2dAt(Polyline.NumberOfVertices - 1).Add(vector));
                    var middleLine = new Line(Polyline.GetPoint3dAt(1), Polyline.GetPoint3dAt(Polyline.NumberOfVertices - 1));
                    var proj = middleLine.GetClosestPointTo(Polyline.GetPoint3dAt(0), false);
                    Polyline.SetPointAt(0, proj.Convert2d());
                    Region = new Region(Polyline.ToRegion());
                }
            }
        }

        public Polyline Polyline { get; set; }

        public Region Region { get; private set; }

        public Line SmallRoomExtensionLine { get; set; }

        public PCA(Unit unit, SprinklerType sprinklerType, SprinklerOrientation sprinklerOrientation, string pendentSpacing = "dontConsider", string sidewallSpacing = "dontConsider", string pendentCoverage = "dontConsider", string sidewallCoverage = "dontConsider")
        {
            this._pcaGeometric = new PCAGeometric();
            this._unit = unit;
            this._sprinklerType = sprinklerType;
            this._sprinklerOrientation = sprinklerOrientation;
            switch (sprinklerType)
            {
                case SprinklerType.StandardSpray:
                    _pcaGeometric = StandardSpray.GetResult(sprinklerOrientation, pendentCoverage, sidewallCoverage, pendentSpacing, sidewallSpacing);
                    break;
                case SprinklerType.Residential:
                    _pcaGeometric = Residential.GetResult(sprinklerOrientation, pendentCoverage, sidewallCoverage, pendentSpacing, sidewallSpacing);
                    break;
                case SprinklerType.Extended:
                    _pcaGeometric = Extended.GetResult(sprinklerOrientation, pendentCoverage, sidewallCoverage, pendentSpacing, sidewallSpacing);
                    break;

                case SprinklerType.ESFR:
                    _pcaGeometric = ESFR.GetResult(sprinklerOrientation, pendentCoverage, sidewallCoverage, pendentSpacing, sidewallSpacing);
                    break;

                case SprinklerType.CMSA:
                    _pcaGeometric = CMSA.GetResult(sprinklerOrientation, pendentCoverage, sidewallCoverage, pendentSpacing, sidewallSpacing);
                    break;
                default:
                    break;
            }

            switch(_sprinklerOrientation)
            {
                case SprinklerOrientation.Pendent:
                    Polyline = DrawPolyLinePendent();
                    _position = Polyline.Centroid();
                    break;
                case SprinklerOrientation.Sidewall:
                    Polyline = DrawPolyLineSidewall();
                    _position = this.Polyline.GetPoint3dAt(0);
                    break;
                default:
                    break;
            }
            Region = new Region(Polyline.ToRegion());
        }

        private Polyline DrawPolyLinePendent()
        {
            Polyline _polyline = new Polyline();
            Point2d point = Point2d.Origin;
            var sideLength = this._pcaGeometric.MaxSpacing;
            if (_pcaGeometric.Radius == 0)
            {
                point = new Point2d(-sideLength / 2, -sideLength / 2);
                _polyline.AddVertexAt(0, point, 0, 0, 0);

                point = point + new Vector2d(sideLength, 0);
                _polyline.AddVertexAt(1, point, 0, 0, 0);

                point = point + new Vector2d(0, sideLength);
                _polyline.AddVertexAt(2, point, 0, 0, 0);

                point = point + new Vector2d(-sideLength, 0);
                _polyline.AddVertexAt(3, point, 0, 0, 0);

                _polyline.Closed = true;
            }
            else
            {
                var height = this._pcaGeometric.MaxArea / this._pcaGeometric.MaxSpacing;
                var offset = (_pcaGeometric.MaxSpacing - height) / 2;
                var adjacentSide = Math.Pow(2, 0.5) * offset;
                var buldge = BuldgeUtils.GetBuldge(this._pcaGeometric.Radius, adjacentSide);
                point = new Point2d(-sideLength / 2 + offset, -sideLength / 2);
                _polyline.AddVertexAt(0, point, 0, 0, 0);

                point = point + new Vector2d(sideLength - offset * 2, 0);
                _polyline.AddVertexAt(1, point, -buldge, 0, 0);

                point = point + new Vector2d(offset, offset);
                _polyline.AddVertexAt(2, point, 0, 0, 0);

                point = point + new Vector2d(0, sideLength - offset * 2);
                _polyline.AddVertexAt(3, point, -buldge, 0, 0);

                point = point + new Vector2d(-offset, offset);
                _polyline.AddVertexAt(4, point, 0, 0, 0);

                point = point + new Vector2d(-(sideLength - offset * 2), 0);
                _polyline.AddVertexAt(5, point, -buldge, 0, 0);

                point = point + new Vector2d(-offset, -offset);
                _polyline.AddVertexAt(6, point, 0, 0, 0);

                point = point + new Vector2d(0, -(sideLength - offset * 2));
                _polyline.AddVertexAt(7, point, -buldge, 0, 0);

                _polyline.Closed = true;
            }
            return _polyline;
        }

        private Polyline DrawPolyLineSidewall()
        {
            Polyline _polyline = new Polyline();
            Point2d point = Point2d.Origin;
            var spacingForArea = this._pcaGeometric.MaxSpacing;
            if (_pcaGeometric.Radius == 0)
            {
                if (_pcaGeometric.Width == _pcaGeometric.MaxSpacing)
                {
                    _polyline.AddVertexAt(0, Point2d.Origin, 0, 0, 0);

                    point = point + new Vector2d(spacingForArea / 2, 0);
                    _polyline.AddVertexAt(1, point, 0, 0, 0);

                    point = point + new Vector2d(0, spacingForArea);
                    _polyline.AddVertexAt(2, point, 0, 0, 0);

                    point = point + new Vector2d(-spacingForArea, 0);
                    _polyline.AddVertexAt(3, point, 0, 0, 0);

                    point = point + new Vector2d(0, -spacingForArea);
                    _polyline.AddVertexAt(4, point, 0, 0, 0);
                    _polyline.Closed = true;
                }
                else
                {
                    var length = _pcaGeometric.MaxSpacing;
                    var width = _pcaGeometric.Width;

                    _polyline.AddVertexAt(0, point, 0, 0, 0);

                    point = point + new Vector2d(width / 2, 0);
                    _polyline.AddVertexAt(1, point, 0, 0, 0);

                    point = point + new Vector2d(0, length);
                    _polyline.AddVertexAt(2, point, 0, 0, 0);

                    point = point + new Vector2d(-width, 0);
                    _polyline.AddVertexAt(3, point, 0, 0, 0);

                    point = point + new Vector2d(0, -length);
                    _polyline.AddVertexAt(4, point, 0, 0, 0);
                    _polyline.Closed = true;
                }
            }
            else
            {
                var height = this._pcaGeometric.MaxArea / this._pcaGeometric.Width;
                var offsetHeight = this._pcaGeometric.MaxSpacing - height;
                var length = this._pcaGeometric.MaxArea / this._pcaGeometric.MaxSpacing;
                var offsetLength = (_pcaGeometric.MaxSpacing - length) / 2;
                var hypot = Math.Pow(Math.Pow(offsetLength, 2) + Math.Pow(offsetHeight, 2), 0.5);
                var buldge = BuldgeUtils.GetBuldge(this._pcaGeometric.Radius, hypot);
                var width = _pcaGeometric.Width;

                _polyline.AddVertexAt(0, point, 0, 0, 0);

                point = point + new Vector2d(width / 2, 0);
                _polyline.AddVertexAt(1, point, 0, 0, 0);

                point = point + new Vector2d(0, spacingForArea - offsetHeight);
                _polyline.AddVertexAt(2, point, -buldge, 0, 0);

                point = point + new Vector2d(-offsetLength, offsetHeight);
                _polyline.AddVertexAt(3, point, 0, 0, 0);

                point = point + new Vector2d(-(width - offsetLength * 2), 0);
                _polyline.AddVertexAt(4, point, -buldge, 0, 0);

                point = point + new Vector2d(-offsetLength, -offsetHeight);
                _polyline.AddVertexAt(5, point, 0, 0, 0);

                point = point + new Vector2d(0, -(spacingForArea - offsetHeight));
                _polyline.AddVertexAt(6, point, 0, 0, 0);
                _polyline.Closed = true;
            }
            return _polyline;
        }
    }
}
