// The clearance rules of the design standards (zone offsets and user messages for each object
// type, unit, standard and edition) are not part of this project's files: these classes hold the
// calls the parts make and refuse every object type, so a zone or message asked for fails with
// that reason instead of with made-up distances.
using NSVLIBConstants.Enums;
using System;
using static NSVLIBConstants.Enums.NSVObjects;

namespace StandardUtils.NSVObjects
{
    public enum OffsetShape { Rectangular, Circular, Trapezoidal }

    /// <summary>A message for the user about an object: its title and text.</summary>
    public class ObjectMessage
    {
        public string Title { get; }
        public string Text { get; }
        public ObjectMessage(string title, string text) { Title = title; Text = text; }
    }

    /// <summary>The standard's message for an object type.</summary>
    public class NSVObjectMessage
    {
        public ObjectMessage Message { get; }
        public NSVObjectMessage(Unit unit, StandardEdition edition, StandardName standard, ObjectType type) => throw Missing(standard, edition, type);

        internal static NotSupportedException Missing(StandardName standard, StandardEdition edition, ObjectType type) =>
            new NotSupportedException($"The {standard} {edition} rules for {type} are not part of this project.");
    }

    /// <summary>The standard's clearance zones for an object type: offsets in drawing units and the zone shape.</summary>
    public class NSVObjectGeometrics
    {
        public OffsetShape OffsetShape { get; }
        public int RestricedOffset { get; }
        public int IntermediateOffset { get; }
        public Tuple<int, int> TrapizoidRestricted { get; }
        public Tuple<int, int> TrapizoidIntermediate { get; }
        public NSVObjectGeometrics(Unit unit, StandardEdition edition, StandardName standard, ObjectType type) => throw NSVObjectMessage.Missing(standard, edition, type);
    }
}
