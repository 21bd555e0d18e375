/*
 * Keeps one sprinkler's geometry as AutoCAD regions and works out its coverage with boolean
 * subtraction and intersection on those regions. SetPreviouslyCoveredArea reads hatches on the
 * NSVLayout layer, intersects each with the region of WallPolyline, and keeps the first non-empty
 * result as PreviouslyCovered. FindUncoveredRegion then takes that away from CoveredArea, so it
 * must run after SetPreviouslyCoveredArea for earlier passes to count. FindShadowlessRegion
 * subtracts WallShadow from the PCA region and needs both set by the derived class. Dispose
 * releases the regions, text and block reference held here.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Gile.AutoCAD.R20.Geometry;
using NSVLIBConstants.Enums;
using NSVLibUtils;
using System;
using System.Collections.Generic;
using System.Linq;
using Color = Autodesk.AutoCAD.Colors.Color;

namespace Design_Assistant.Sprinkler
{
    /// <summary>
    /// represent actual sprinkler
    /// </summary>
    public abstract class AbstractSprinkler : IDisposable
    {
        /// <summary>
        /// represent distance between pendent sprinkler and wall suport it.
        /// </summary>
        public double Spacing;
        public double Coverage;

        /// <summary>
        /// represent covered area in previous passes
        /// </summary>
        protected ZalriRex.Region PreviouslyCovered;
        public ZalriRex.Polyline WallPolyline;
        public ZalriRex.Region CoveredArea;
        public ZalriRex.Region UncoveredArea;

        public BlockReference BlockRef { get; protected set; }
        public SprinklerType SprinklerType { get; protected set; }
        public double DeflectorToCeiling { get; set; }
        public ZalriRex.Region InRoomPCA { get; protected set; }
        public ZalriRex.Region OutOfRoomPCA { get; protected set; }
        public ZalriRex.Region WallShadow { get; protected set; }
        public ZalriRex.Region ShadowlessRegion { get; protected set; }
        public PotentialCoverageArea.PCA PCA { get; protected set; }
        public abstract Point3d Position { get; set; }
        public DBText ShadowInfo { get; protected set; }

        /// <summary>
        /// represents ShadowlessRegion which means 
        /// the region entirely inside the room 
        /// not also is not in the region of shadow.
        /// </summary>
        protected void FindShadowlessRegion()
        {
            // Region.BooleanOperation changes the region it is called on and empties the region
            // passed in, so both PCA's region and WallShadow are cloned to leave the originals
            // intact.
            var region = new ZalriRex.Region(PCA.Region.Clone() as Region);
            region.BooleanOperation(BooleanOperationType.BoolSubtract, new ZalriRex.Region(WallShadow.Clone() as Region));
            ShadowlessRegion = region;
        }

        /// <summary>
        /// represents the region which is uncovered in recent pass.
        /// </summary>
        protected void FindUncoveredRegion()
        {
            // Cleared before the work starts, so if cloning or subtracting throws, no result from
            // an earlier call is left in UncoveredArea.
            UncoveredArea = null;
            // The clone is what gets changed, so CoveredArea keeps its full shape.
            ZalriRex.Region region = new ZalriRex.Region(CoveredArea.Clone() as Region);
            // With nothing previously covered the subtraction is skipped and the whole covered
            // area stays uncovered so far.
            if (PreviouslyCovered != null)
                region.BooleanOperation(BooleanOperationType.BoolSubtract, new ZalriRex.Region(PreviouslyCovered.Clone() as Region));
            UncoveredArea = region;
        }

        /// <summary>
        /// this obtain with selection previous covered area 
        /// and sets it to PreviouslyCovered.
        /// </summary>
        public void SetPreviouslyCoveredArea()
        {
            Autodesk.AutoCAD.ApplicationServices.Document Doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            // Nothing is written to the drawing here, so every path ends the transaction with
            // Abort rather than Commit.
            using (Transaction tr = Doc.Database.TransactionManager.StartTransaction())
            {
                try
                {
                    // These are the hatches that earlier passes left on NSVLayout, the same set
                    // the NTSC command shows and hides.
                    SelectionFilter filter = new SelectionFilter(new TypedValue[] {
                    new TypedValue((int)DxfCode.Start,"HATCH"),
                    new TypedValue((int)DxfCode.LayerName, NSVLayers.NSVLayout.ToString())});

                    var res = Doc.Editor.SelectAll(filter);
                    // When no hatch matches, the method returns and PreviouslyCovered keeps
                    // whatever value it already had.
                    if (res.Status != PromptStatus.OK) return;

                    #region if find any previous coloring area save it

                    // Each hatch intersects a fresh region of this wall, so a miss does not
                    // empty it for the hatches after it.
                    if (res.Value.Count > 0)
                    {
                        foreach (var id in res.Value.GetObjectIds())
                        {
                            ZalriRex.Region thisWall = new ZalriRex.Region(NSVLibUtils.Welmebex.Utilities.ToRegion(WallPolyline));
                            ZalriRex.Hatch hatch = new ZalriRex.Hatch(tr.GetObject(id, OpenMode.ForRead) as Hatch);

                            if (hatch != null)
                            {
                                // The hatch is first converted to a region, because the
                                // intersection works only between regions.
                                ZalriRex.Region region = HatchToRegion(new ZalriRex.Hatch(hatch.Clone() as Hatch));
                                thisWall.BooleanOperation(BooleanOperationType.BoolIntersect, region);

                                // The first hatch that overlaps this wall by a positive area wins
                                // and the loop stops. If two hatches both overlap the wall, only
                                // the one that comes first in the selection is used.
                                if (thisWall.Area > 0)
                                {
                                    PreviouslyCovered = thisWall;
                                    tr.Abort();
                                    return;
                                }
                            }
                        }
                    }
                    tr.Abort();
                    return;
                    #endregion
                }
                catch { throw new Exception("PreviousColouredRegion exception"); }
            }
        }

        /// <summary>
        /// converts hatch to region.
        /// </summary>
        /// <param name="hatch"></param>
        /// <returns></returns>
        static ZalriRex.Region HatchToRegion(ZalriRex.Hatch hatch)
        {
            // Each boundary loop of the hatch comes back as its own curve.
            List<Curve> curves = hatch.GetBoundary();

            DBObjectCollection cur = new DBObjectCollection();

            curves.ForEach(c => cur.Add(c));

            // CreateFromCurves gives one region for each closed loop it finds. If it finds none,
            // indexing the first entry below throws, and the caller turns that into its generic
            // exception.
            var regions = Region.CreateFromCurves(cur);

            // The curves can be disposed once the regions exist, because the regions are separate
            // objects.
            curves.ForEach(c => c.Dispose());

            var region = (Region)(regions[0]);

            // Every extra region is united into the first one and then disposed. With three loops,
            // regions 1 and 2 are added to region 0 and only region 0 is returned.
            if (1 < regions.Count)
            {
                for (int n = 1; n < regions.Count; n++)
                {
                    region.BooleanOperation(BooleanOperationType.BoolUnite, (Region)regions[n]);
                    regions[n].Dispose();
                }
            }

            var res = new ZalriRex.Region(region);
            return res;
        }

        /// <summary>
        /// Checks each field for null, because a sprinkler may be disposed before all of its
        /// regions have been computed.
        /// </summary>
        public virtual void Dispose()
        {
            if (CoveredArea != null) { CoveredArea.Dispose(); }

            if (ShadowInfo != null) { ShadowInfo.Dispose(); }

            if (BlockRef != null) { BlockRef.Dispose(); }

            if (PreviouslyCovered != null) { PreviouslyCovered.Dispose(); }

            if (InRoomPCA != null) { InRoomPCA.Dispose(); }

            if (OutOfRoomPCA != null) { OutOfRoomPCA.Dispose(); }

            if (UncoveredArea != null) UncoveredArea.Dispose();

            if (WallShadow != null) { WallShadow.Dispose(); }

            if (ShadowlessRegion != null) { ShadowlessRegion.Dispose(); }
        }
    }
}
