/*
 * Writes column outlines into the current space in one transaction. Each one gets the column
 * layer, transparency 70, ByLayer color, a unit-dependent width and xdata tagging it as a column.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using NSVLIBConstants;
using NSVLIBConstants.Enums;
using NSVLibUtils;
using System.Collections.Generic;

namespace GardaVik.Column
{
    internal static class ColumnFactory
	{
        internal static void CreateColumns(Unit unit, params Polyline[] columnPolylines)
		{
			Database db = Application.DocumentManager.MdiActiveDocument.Database;
			using Transaction tr = db.TransactionManager.StartTransaction();
			BlockTableRecord cur = tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord;
			foreach (Polyline item in columnPolylines)
			{
				item.Layer = BRAVOTRALayers.BRAVOTRA_COLUMN.ToString();
				item.Transparency = new Transparency(70);
				item.ColorIndex = 256;
				// 13 for feet and 6 for any other unit.
				item.ConstantWidth  = unit == Unit.FEET ? 13 : 6;
				Dictionary<string, string> data = new Dictionary<string, string>() { { "type", ObstructionType.COLUMN.ToString() } };
				cur.AppendEntity(item);
				tr.AddNewlyCreatedDBObject(item, true);
				// The xdata is set only after the entity has joined the database and the
				// transaction.
				XDataUtil.SetXdata(tr, item, "BeamRuleApp", data);
			}
			tr.Commit();
		}
    }
}
