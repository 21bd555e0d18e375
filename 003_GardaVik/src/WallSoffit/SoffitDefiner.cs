using System;
using AcMgdLib.Diagnostics;
using ZalriRex;
using NSVLibUtils;
using GardaVik.Properties;
using NSVJigPolyline;

#if !_ZWCAD
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Document = Autodesk.AutoCAD.ApplicationServices.Document;
using Polyline = Autodesk.AutoCAD.DatabaseServices.Polyline;
#else
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using Document = ZwSoft.ZwCAD.ApplicationServices.Document;
using Polyline = ZwSoft.ZwCAD.DatabaseServices.Polyline;
#endif

#if _ZWCAD
using ZwSoft.ZwCAD.Runtime;
#else
using Autodesk.AutoCAD.DatabaseServices;
#endif

namespace GardaVik.WallSoffit
{
    public class SoffitDefiner
    {
        readonly Document _doc;
        readonly NSVLIBConstants.Enums.Unit _unit;
        readonly ZalriRex.Polyline _wallPl;

        public SoffitDefiner(NSVLIBConstants.Enums.Unit unit, Polyline wallPl)
        {
            _doc = Application.DocumentManager.MdiActiveDocument;
            _unit = unit;
            if (!wallPl.Closed)
            {
                _doc.Editor.WriteMessage($"Wall shall be closed");
                return;
            }
            _wallPl = new ZalriRex.Polyline(wallPl);
        }
        public Polyline DefineAlignedSoffit()
        {
            // An open wall was refused when the definer was made.
            if (_wallPl == null) return null;

            var result = new ZalriRex.Polyline(new CreateAlignedSoffit(_unit, _wallPl, false).Move());
            if (!IsValidSoffit(result))
            {
                _doc.Editor.WriteMessage("\nCreated soffit is not valid!");
                return null;
            }
            ObjectsUtils.DrawObjects(_doc.Database, result);
            BuildSingleSoffitStructure.ChooseStructure(_doc, result, _wallPl);
            return result.Clone() as Polyline;
        }
        bool IsValidSoffit(ZalriRex.Polyline pl)
        {
            if (pl == null || pl.NumberOfVertices <= 1) return false;
            if (pl.Closed) return true; //we have wall that we test against already
            Point3dCollection intersectPoints = new Point3dCollection();
            pl.IntersectWith(_wallPl, Intersect.OnBothOperands, intersectPoints, IntPtr.Zero, IntPtr.Zero);
            if (intersectPoints.Count != 2) return false;
            if (!Check.IsPointOnPolyline(_wallPl, pl.GetPoint3dAt(0))) return false;
            if (!Check.IsPointOnPolyline(_wallPl, pl.GetPoint3dAt(pl.NumberOfVertices - 1))) return false;
            return true;

        }
    }
}
