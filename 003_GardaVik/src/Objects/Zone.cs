/*
 * Builds an object's intermediate and restricted zones as regions, plus hatches for those that
 * have area. The offsets and offset shape come from NSVObjectGeometrics for the unit, standard and
 * object type. Circular objects get only a restricted circle. Other objects get circular or
 * rectangular offsets through OffsetCreator, and in the second constructor trapezoidal ones
 * through TrapizoidCreator. The second constructor also stores cloned wall and soffits in
 * Structures, which TrapizoidCreator reads, and clips both regions to the wall outline.
 */
using System;
using System.Collections.Generic;
using AcSweeper.Core;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using NSVLIBConstants.Enums;
using static NSVLIBConstants.Enums.NSVObjects;
using NSVLibUtils.Welmebex;
using StandardUtils.NSVObjects;

namespace GardaVik.Objects
{
    public class Zone
    {
        /// <summary>
        /// Both regions start as new Region instances. A branch that sets only one of them, or
        /// returns early, leaves the other at that default.
        /// </summary>
        public Region IntermediateRegion { get; private set; } = new Region();
        public Region RestrictedRegion { get; private set; } = new Region();
        public Hatch IntermediateHatch;
        public Hatch RestrictedHatch;
        public Zone(Unit unit, ObjectType type, Entity entity, StandardEdition standardEdition, StandardName standardName)
        {
            InputData.Unit = unit;
            NSVObjectGeometrics NSVObjectGeometrics;
            try
            {
                // Any exception from the geometrics lookup propagates out of the constructor, so
                // no zone is built.
                NSVObjectGeometrics = new NSVObjectGeometrics(unit, standardEdition, standardName, type);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            if (type == ObjectType.Circular)
            {
                // The restricted circle has radius RestricedOffset around the object's center, not
                // the object radius plus an offset as in the Circular shape branch. A center of
                // (0,0) with offset 300 gives radius 300 whatever the object's size.
                Circle restrictedZone = new((entity as Circle).Center,
                    Vector3d.ZAxis, NSVObjectGeometrics.RestricedOffset);
                restrictedZone.AutoDispose(true);
                RestrictedRegion = restrictedZone.ToRegion();
            }
            else if (NSVObjectGeometrics.OffsetShape == OffsetShape.Circular)
            {
                IntermediateRegion = OffsetCreator.Circular(entity as Circle, NSVObjectGeometrics.IntermediateOffset);
                RestrictedRegion = OffsetCreator.Circular(entity as Circle, NSVObjectGeometrics.RestricedOffset);
            }
            else
            {
                // The rectangular offset works on a clone of the entity, which must follow the
                // vertex order that OffsetCreator.Rectangular relies on.
                IntermediateRegion = OffsetCreator.Rectangular(new ZalriRex.Polyline(entity.Clone() as Polyline), NSVObjectGeometrics.IntermediateOffset);
                RestrictedRegion = OffsetCreator.Rectangular(new ZalriRex.Polyline(entity.Clone() as Polyline), NSVObjectGeometrics.RestricedOffset);
            }
            if (IntermediateRegion != null && IntermediateRegion.Area > 0)
            {
                IntermediateHatch = IntermediateRegion.ToHatch(20, 75);
            }
            if (RestrictedRegion != null && RestrictedRegion.Area > 0)
            {
                RestrictedHatch = RestrictedRegion.ToHatch(10, 45);
            }
        }
        public Zone(Unit unit, ObjectType type, Entity entity, StandardEdition standardEdition, StandardName standardName, Polyline wallPl, List<Polyline> soffitStructures)
        {
            // The stored structures are built from clones. A null wall is allowed, but a null
            // soffit list throws in ConvertAll.
            Structures.Wall = wallPl == null ? null : new ZalriRex.Polyline(wallPl.Clone() as Polyline);
            Structures.SoffitStructures = soffitStructures.ConvertAll(static item => new ZalriRex.Polyline(item.Clone() as Polyline));

            InputData.Unit = unit;
            NSVObjectGeometrics NSVObjectGeometrics;
            try
            {
                NSVObjectGeometrics = new NSVObjectGeometrics(unit, standardEdition, standardName, type);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            if (type == ObjectType.Circular)
            {
                Circle restrictedZone = new((entity.Clone() as Circle).Center, Vector3d.ZAxis, NSVObjectGeometrics.RestricedOffset);
                restrictedZone.AutoDispose(true);
                RestrictedRegion = restrictedZone.ToRegion();
            }
            else if (NSVObjectGeometrics.OffsetShape == OffsetShape.Trapezoidal)
            {
                // The trapezoid needs a wall to measure against, so construction stops here with
                // both regions at their defaults and both hatches null.
                if (wallPl == null)
                {
                    return;
                }
                // The geometrics pairs are read as (height, base): Item1 becomes heightLength and
                // Item2 becomes baseLength.
                IntermediateRegion = TrapizoidCreator.CreateTrapezoid(new ZalriRex.Polyline(entity.Clone() as Polyline), NSVObjectGeometrics.TrapizoidIntermediate.Item2, NSVObjectGeometrics.TrapizoidIntermediate.Item1, InputData.Unit);
                RestrictedRegion = TrapizoidCreator.CreateTrapezoid(new ZalriRex.Polyline(entity.Clone() as Polyline), NSVObjectGeometrics.TrapizoidRestricted.Item2, NSVObjectGeometrics.TrapizoidRestricted.Item1, InputData.Unit);
            }
            else if (NSVObjectGeometrics.OffsetShape == OffsetShape.Circular)
            {
                IntermediateRegion = OffsetCreator.Circular(entity.Clone() as Circle, NSVObjectGeometrics.IntermediateOffset);
                RestrictedRegion = OffsetCreator.Circular(entity.Clone() as Circle, NSVObjectGeometrics.RestricedOffset);
            }
            else
            {
                IntermediateRegion = OffsetCreator.Rectangular(new ZalriRex.Polyline(entity.Clone() as Polyline), NSVObjectGeometrics.IntermediateOffset);
                RestrictedRegion = OffsetCreator.Rectangular(new ZalriRex.Polyline(entity.Clone() as Polyline), NSVObjectGeometrics.RestricedOffset);
            }
            // Intersecting with the wall region trims each zone to the room before hatching, so
            // the hatches cover only the clipped area.
            if (IntermediateRegion != null && wallPl != null)
            {
                IntermediateRegion.BooleanOperation(BooleanOperationType.BoolIntersect, wallPl.ToRegion());
            }
            if (RestrictedRegion != null && wallPl != null)
            {
                RestrictedRegion.BooleanOperation(BooleanOperationType.BoolIntersect, wallPl.ToRegion());
            }
            if (IntermediateRegion != null && IntermediateRegion.Area > 0)
            {
                IntermediateHatch = IntermediateRegion.ToHatch(20, 75);
            }
            if (RestrictedRegion != null && RestrictedRegion.Area > 0)
            {
                RestrictedHatch = RestrictedRegion.ToHatch(10, 45);
            }
        }
    }
}
