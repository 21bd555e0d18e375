/*
 * Gives callers one object for two ways of getting column outlines, picking existing geometry or
 * drawing a rectangle, and records after each call whether the Show keyword was chosen.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using NSVLIBConstants.Enums;
using NSVLibUtils;
using System.Collections.Generic;

namespace GardaVik.Column
{
	public class ColumnDefiner
	{
		/// <summary>
		/// Reset at the start of each call and then set from that call's prompt, so it reflects
		/// only the latest call.
		/// </summary>
		public bool ShowForm { get; protected set; }
		private readonly Unit _unit;
		private readonly bool _enableShowForm;
		public ColumnDefiner(Unit unit, bool enableShowForm = false)
		{
			this._unit = unit;
			this._enableShowForm = enableShowForm;
		}
		public List<Autodesk.AutoCAD.DatabaseServices.Polyline> SelectColumns()
		{
			ShowForm = false;
			List<ZalriRex.Polyline> rawCols = BlockSelector.SelectRawColumns(out PromptStatus status, _enableShowForm, out bool showForm, "column");
			ShowForm = showForm;
			// Picking returns null when nothing results, while CreateColumn returns an empty list
			// in that case.
			if (rawCols == null)
			{
				return null;
			}
			return rawCols.ConvertAll(item => { return (Autodesk.AutoCAD.DatabaseServices.Polyline)item; });
		}
		public List<Autodesk.AutoCAD.DatabaseServices.Polyline> CreateColumn()
		{
			ShowForm = false;
			Autodesk.AutoCAD.DatabaseServices.Polyline col = ColumnCreator.CreateColumn(out PromptStatus status,_enableShowForm, out bool showForm);
			ShowForm = showForm;
			if (col is null)
			{
				return new List<Autodesk.AutoCAD.DatabaseServices.Polyline>();
			}
			return new List<Autodesk.AutoCAD.DatabaseServices.Polyline>() { col };
		}
	}
}
