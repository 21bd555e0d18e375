// Stand-in for the CAD host's table entity (Autodesk.AutoCAD.DatabaseServices.Table): a grid of
// text cells, row heights and column widths, kept in the object's properties so drawings save it.
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum CellAlignment { TopLeft = 1, TopCenter, TopRight, MiddleLeft, MiddleCenter, MiddleRight, BottomLeft, BottomCenter, BottomRight }

    public class Table : Entity
    {
        public Table() { }
        protected internal Table(System.IntPtr p, bool a) : base(p, a) { }
        public Point3d Position { get => G("Position", Point3d.Origin); set => S("Position", value); }
        /// <summary>
        /// TableStyle lives only on this wrapper, outside the property bag, so other wrappers of
        /// the same table and saved drawings do not see it; the host keeps it on the table itself.
        /// </summary>
        public ObjectId TableStyle { get; set; }
        internal int RowCount => G("NumRows", 0);
        internal int ColumnCount => G("NumColumns", 0);
        internal List<string> Texts => GL<string>("Cells");
        internal List<double> Heights => GL<double>("RowHeights");
        internal List<double> Widths => GL<double>("ColumnWidths");
        internal List<long> BlockIds => GL<long>("CellBlocks");
        public void SetSize(int rows, int columns)
        {
            S("NumRows", rows); S("NumColumns", columns);
            S("Cells", Enumerable.Repeat("", rows * columns).ToList());
            S("CellBlocks", Enumerable.Repeat(0L, rows * columns).ToList());
            S("RowHeights", Enumerable.Repeat(1.0, rows).ToList());
            S("ColumnWidths", Enumerable.Repeat(1.0, columns).ToList());
        }
        public CellRange Cells => new CellRange(this);
        public RowsCollection Rows => new RowsCollection(this);
        public ColumnsCollection Columns => new ColumnsCollection(this);
        public void InsertColumns(int column, double width, int count)
        {
            for (int r = RowCount - 1; r >= 0; r--)
            {
                Texts.InsertRange(r * ColumnCount + column, Enumerable.Repeat("", count));
                BlockIds.InsertRange(r * ColumnCount + column, Enumerable.Repeat(0L, count));
            }
            Widths.InsertRange(column, Enumerable.Repeat(width, count));
            S("NumColumns", ColumnCount + count);
        }
        /// <summary>
        /// autoFit is ignored here, whereas the host scales the block to fit the cell when it is
        /// true.
        /// </summary>
        public void SetBlockTableRecordId(int row, int column, ObjectId blockId, bool autoFit) => BlockIds[row * ColumnCount + column] = blockId.H;
        internal override IEnumerable<Point3d> ExtentPoints()
        {
            yield return Position;
            yield return new Point3d(Position.X + Widths.Sum(), Position.Y - Heights.Sum(), Position.Z);
        }
        public override void TransformBy(Matrix3d m) => Position = Position.TransformBy(m);
    }

    public class Row
    {
        readonly Table t; readonly int i;
        internal Row(Table table, int index) { t = table; i = index; }
        public double Height { get => t.Heights[i]; set => t.Heights[i] = value; }
    }
    public class Column
    {
        readonly Table t; readonly int i;
        internal Column(Table table, int index) { t = table; i = index; }
        public double Width { get => t.Widths[i]; set => t.Widths[i] = value; }
    }
    public class RowsCollection : IEnumerable<Row>
    {
        readonly Table t;
        internal RowsCollection(Table table) { t = table; }
        public Row this[int i] => new Row(t, i);
        public IEnumerator<Row> GetEnumerator() => Enumerable.Range(0, t.RowCount).Select(i => new Row(t, i)).GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
    public class ColumnsCollection
    {
        readonly Table t;
        internal ColumnsCollection(Table table) { t = table; }
        public Column this[int i] => new Column(t, i);
        public int Count => t.ColumnCount;
    }
    /// <summary>A cell, or with no index all cells; alignment and height apply to the text only and are not kept.</summary>
    public class CellRange
    {
        readonly Table t; readonly int k = -1;
        internal CellRange(Table table, int index = -1) { t = table; k = index; }
        public CellRange this[int row, int column] => row < t.RowCount && column < t.ColumnCount ? new CellRange(t, row * t.ColumnCount + column)
            : throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidInput, "cell out of range");
        public string TextString { get => t.Texts[k]; set => t.Texts[k] = value; }
        public double TextHeight { get; set; }
        public CellAlignment Alignment { get; set; }
    }
}

namespace Autodesk.AutoCAD.PlottingServices
{
    /// <summary>Only the namespace is used by the parts.</summary>
    public enum PlotProgressStatus { None }
}
