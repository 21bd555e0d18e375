/*
 * Builds a List of Materials AutoCAD table. Row 0 holds a title and row 1 the headers Symbol,
 * Block Name and Quantity. Each later row holds one dictionary entry: the block's symbol, name,
 * count and its attribute definition texts in added columns. Widths are measured by creating a
 * real MText for each string in the current space and reading its actual size. Those ids are
 * collected, and the constructor erases them all once the table is built. Every fill method walks
 * the dictionary in the same order from row 2, so the cells of one block share a row.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection.Emit;
using static System.Net.Mime.MediaTypeNames;

namespace GeneralEngineering
{
    public class CreateTable
    {
        Document _doc;
        Database _db;
        Editor _ed;
        /// <summary>
        /// Ids of every measuring MText created by CalculateMtextWidth; they stay in the drawing
        /// until EraseMtexts runs at the end of the constructor.
        /// </summary>
        private List<ObjectId> _mTexts = new List<ObjectId>();
        /// <summary>
        /// When the dictionary is empty, this is a new Table that was never added to the database.
        /// </summary>
        public Table Table;
        public CreateTable(Document doc, Dictionary<string, string> blkNameWithCount, double txtHeight)
        {
            this._doc = doc;
            this._db = doc.Database;
            this._ed = doc.Editor;

            this.Table = FillandInsertTableOnScreen(blkNameWithCount, txtHeight);

            // Must follow the fill step, because measuring during that step is what adds ids to
            // the list.
            EraseMtexts(_mTexts);
        }
        private void EraseMtexts(List<ObjectId> mTexts)
        {
            using (Transaction tr = this._db.TransactionManager.StartTransaction())
            {
                foreach (ObjectId item in mTexts)
                {
                    var mText = tr.GetObject(item, OpenMode.ForWrite);
                    mText.Erase();
                }
                tr.Commit();
            }
        }
        /// <summary>
        /// Returns the width and height, in drawing units, of the string as rendered at txtHeight.
        /// Each call leaves one more MText in the current space, recorded for later erasure.
        /// </summary>
        private SizeF CalculateMtextWidth(string str, double txtHeight)
        {
            ObjectId mTextid = this.CreateMText(str, txtHeight);
            this._mTexts.Add(mTextid);
            float width = 0.00f;
            float height = 0.00f;
            using (Transaction tr = this._db.TransactionManager.StartTransaction())
            {
                var mText = (MText)tr.GetObject(mTextid, OpenMode.ForWrite);
                width = (float)mText.ActualWidth;
                height = (float)mText.ActualHeight;

                tr.Commit();
            }
            return new SizeF(width, height);
        }
        private ObjectId CreateMText(string name, double txtHeight)
        {
            using (Transaction trans = this._db.TransactionManager.StartTransaction())
            {
                TextStyleTable txtSty = (TextStyleTable)trans.GetObject(this._db.TextStyleTableId, OpenMode.ForWrite);
                TextStyleTableRecord styRec = (TextStyleTableRecord)trans.GetObject(txtSty["Standard"], OpenMode.ForWrite);

                //Creates an MText object and assigns it a text value and text style.
                MText objText = new MText();
                objText.TextStyleId = styRec.ObjectId;
                // Set the MText properties
                objText.SetDatabaseDefaults();
                objText.Height = txtHeight;
                // The \H code sets the text height inline, so txtHeight 2.5 and the name Pump give
                // the contents \H2.5;Pump.
                objText.Contents = "\\H" + txtHeight.ToString() + ";" + name;

                //Adds the new objects to the current space, assigns it to a mtextId
                ObjectId mTextid = ((BlockTableRecord)trans.GetObject(this._db.CurrentSpaceId, OpenMode.ForWrite)).AppendEntity(objText);
                trans.AddNewlyCreatedDBObject(objText, true);

                //Commit and dispose the transaction
                trans.Commit();
                return mTextid;
            }
        }
        private Table FillandInsertTableOnScreen(Dictionary<string, string> blkNameWithCount, double txtHeight)
        {
            //Generate a table using AutoCAD
            using (Transaction tr = _db.TransactionManager.StartTransaction())
            {
                BlockTable bt = (BlockTable)tr.GetObject(_db.BlockTableId, OpenMode.ForWrite);

                var TblObj = new Table();

                TblObj.TableStyle = _db.Tablestyle;


                var (columnCount, colTitles) = FindColumnCountandTitles(bt, blkNameWithCount);
                // An empty dictionary gives (0, null). The first test fails, so the null list is
                // never touched, and the transaction ends uncommitted so nothing is added.
                if (columnCount > 0 && colTitles.Count > 0)
                {
                    // Two rows for title and headers, plus one per block: 3 blocks give 5 rows.
                    TblObj.SetSize(blkNameWithCount.Count + 2, columnCount);
                    TblObj.Layer = AssignLayer();
                    InsertHeaders(TblObj, txtHeight, colTitles);

                    InsertBlockIntoTable(TblObj, txtHeight, blkNameWithCount, bt);
                    InsertBlockNamesIntoTable(TblObj, blkNameWithCount, txtHeight);
                    InsertBlockCountIntoTable(TblObj, blkNameWithCount, txtHeight);
                    InsertBlockAttributesIntoTable(TblObj, blkNameWithCount, txtHeight, bt);
                    // Sets every row to twice the text height, replacing the heights the fill
                    // methods chose.
                    foreach (Row item in TblObj.Rows)
                    {
                        item.Height = txtHeight * 2.0;
                    }
                    TblObj.Cells.Alignment = CellAlignment.MiddleCenter;

                    // Final width pass over the three fixed columns only. Each cell's text, title
                    // and header rows included, is measured, and the widest sets the column,
                    // replacing widths chosen earlier. Columns added for attributes keep the
                    // widths set when they were filled.
                    for (int i = 0; i < columnCount; i++)
                    {
                        double maxWidth = double.MinValue;
                        for (int j = 0; j < blkNameWithCount.Count + 2; j++)
                        {
                            var celltxt = TblObj.Cells[j, i].TextString;
                            var widthHeight = CalculateMtextWidth(celltxt, txtHeight);
                            if (widthHeight.Width > maxWidth) maxWidth = widthHeight.Width;
                        }
                        TblObj.Columns[i].Width = maxWidth;
                    }


                    ((BlockTableRecord)tr.GetObject(_db.CurrentSpaceId, OpenMode.ForWrite)).AppendEntity(TblObj);
                    tr.AddNewlyCreatedDBObject(TblObj, true);

                    tr.Commit();
                }
                return TblObj;
            }
        }
        /// <summary>
        /// Writes attribute definition text into columns from index 3 onward, one row per block,
        /// adding columns past the three fixed ones as the attributes need them.
        /// </summary>
        private void InsertBlockAttributesIntoTable(Table table, Dictionary<string, string> blkNameWithCount, double txtHeight, BlockTable bt)
        {
            using (Transaction trans = _db.TransactionManager.StartTransaction())
            {
                // Row 2 is the first block row, matching the other fill methods.
                int row = 2;
                var attrdefClss = RXObject.GetClass(typeof(AttributeDefinition));
                foreach (string blkname in blkNameWithCount.Keys)
                {
                    var blkrec = (BlockTableRecord)trans.GetObject(bt[blkname], OpenMode.ForRead);


                    if (blkrec.HasAttributeDefinitions)
                    {
                        int col = 3;
                        foreach (ObjectId attrId in blkrec)
                        {
                            // Comparing the object class filters attribute definitions before any
                            // entity is opened.
                            if (attrId.ObjectClass == attrdefClss)
                            {
                                var attrdef = (AttributeDefinition)trans.GetObject(attrId, OpenMode.ForRead);
                                // Columns are added on demand, so the table ends as wide as the
                                // block with the most attribute definitions. Each definition's
                                // default text goes one column further right, in record order.
                                if (col >= table.Columns.Count) table.InsertColumns(col, 1.0, 1);
                                table.Cells[row, col].TextString = "\\H" + txtHeight + ";" + attrdef.TextString;
                                // The last block to write a column sets its width, at 1.5 times
                                // that text's measured width.
                                table.Columns[col].Width = CalculateMtextWidth(attrdef.TextString, txtHeight).Width * 1.5;
                                table.Cells[1, col].TextHeight = txtHeight;
                                col++;
                            }
                        }
                    }
                    row++;
                }
                trans.Commit();
            }
        }
        private (int, List<string>) FindColumnCountandTitles(BlockTable bt, Dictionary<string, string> blkNameWithCount)
        {
            using (Transaction trans = _db.TransactionManager.StartTransaction())
            {
                if (blkNameWithCount.Count > 0)
                {
                    int columnCount = 3; // Symbol, Block Name, Count
                    //build column title headers
                    List<string> colTitles = new List<string> { "Symbol", "Block Name", "Quantity" };
                    return (columnCount, colTitles);
                }
                // No blocks means no columns, which tells the caller to skip building.
                return (0, null);
            }

        }
        private void InsertBlockCountIntoTable(Table table, Dictionary<string, string> blkNameWithCount, double txtHeight)
        {
            int row = 2;
            double maxWidth = double.MinValue;
            foreach (string cnt in blkNameWithCount.Values)
            {
                // Dictionary Values follow the same order as Keys, so each count lands in the row
                // of its name.
                var cell = " " + cnt;
                var sizeF = CalculateMtextWidth(cell, txtHeight);
                if (sizeF.Width > maxWidth)
                { maxWidth = sizeF.Width; }

                table.Cells[row, 2].TextString = cell;
                table.Cells[row, 2].TextHeight = txtHeight;
                table.Rows[row].Height = sizeF.Height * 1.2;
                table.Cells[row, 2].Alignment = CellAlignment.MiddleCenter;
                row++;
            }

            // The column grows to 1.2 times the widest count only if that exceeds its header
            // width.
            if (maxWidth * 1.2 > table.Columns[2].Width) table.Columns[2].Width = maxWidth * 1.2;
        }
        private void InsertBlockIntoTable(Table table, double txtHeight, Dictionary<string, string> blkNameWithCount, BlockTable bt)
        {

            int row = 2;
            foreach (string blkname in blkNameWithCount.Keys)
            {
                // A name missing from the block table leaves the symbol cell empty but still
                // advances the row, keeping later rows aligned.
                if (bt.Has(blkname))
                {
                    // The final true lets the block symbol fit the cell.
                    table.SetBlockTableRecordId(row, 0, bt[blkname], true);
                    table.Rows[row].Height = txtHeight * 1.5;
                }
                table.Cells[row, 0].Alignment = CellAlignment.MiddleCenter;
                row++;
            }
        }
        private void InsertBlockNamesIntoTable(Table table, Dictionary<string, string> blkNameWithCount, double txtHeight)
        {
            double maxWidth = double.MinValue;
            double maxheight = double.MinValue;
            int row = 2;
            foreach (string blkname in blkNameWithCount.Keys)
            {
                var txt = " " + blkname;
                var sizeF = CalculateMtextWidth(txt, txtHeight);
                table.Cells[row, 1].TextString = "\\H" + txtHeight.ToString() + ";" + txt;
                table.Cells[row, 1].Alignment = CellAlignment.MiddleCenter;
                if (sizeF.Width > maxWidth)
                    maxWidth = sizeF.Width;
                if (sizeF.Width > maxheight)
                    maxheight = sizeF.Height;
                table.Rows[row].Height = sizeF.Height * 1.5;
                row++;
            }
            // When 1.2 times the widest name exceeds the current width, the column is set to 1.5
            // times it. A widest name of 40 beats any header width below 48 and gives 60.
            if (maxWidth * 1.2 > table.Columns[1].Width)
                table.Columns[1].Width = maxWidth * 1.5;

        }
        private void InsertHeaders(Table table, double txtHeight, List<string> colTitles)
        {
            // Only cell 0,0 of the title row gets text.
            table.Cells[0, 0].TextString = "\\H" + txtHeight.ToString() + ";List of Materials";
            for (int i = 0; i < colTitles.Count; i++)
            {
                table.Cells[1, i].TextString = "\\H" + txtHeight + ";" + colTitles[i];
                // Each header column starts at 1.5 times its title's measured width.
                table.Columns[i].Width = CalculateMtextWidth(colTitles[i], txtHeight).Width * 1.5;
                table.Cells[1, i].TextHeight = txtHeight;
                table.Cells[1, i].Alignment = CellAlignment.MiddleCenter;
            }
        }
        /// <summary>
        /// Makes sure a layer named LOM exists, adding a record with default properties when it is
        /// absent, and returns that name for the table's Layer property.
        /// </summary>
        private String AssignLayer()
        {
            Autodesk.AutoCAD.DatabaseServices.LayerTableRecord layerTableRecLOM = new Autodesk.AutoCAD.DatabaseServices.LayerTableRecord();

            using (Transaction trans = this._db.TransactionManager.StartTransaction())
            {
                var layerTbl = (Autodesk.AutoCAD.DatabaseServices.LayerTable)trans.GetObject(this._db.LayerTableId, OpenMode.ForWrite);

                layerTableRecLOM.Name = "LOM";
                // An existing LOM layer is reused as is, and the unsaved new record is disposed
                // once its name is read.
                if (layerTbl.Has(layerTableRecLOM.Name) == false)
                {
                    layerTbl.Add(layerTableRecLOM);
                    trans.AddNewlyCreatedDBObject(layerTableRecLOM, true);
                }

                trans.Commit();


            }

            string layerName = layerTableRecLOM.Name;
            if (layerTableRecLOM.Database == null) layerTableRecLOM.Dispose();
            return layerName;
        }
    }
}
