/*
 * Holds one detected object: its position, zone and type, plus a message. The message comes from
 * the standard for that unit, edition, name and type, unless the caller supplies its own title and
 * message.
 */
using NSVLIBConstants.Enums;

using StandardUtils.NSVObjects;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace GardaVik.Objects
{
    public class NSVObject : INSVObject
    {
        public Zone Zone { get; }
        public Point3d Position { get; }
        public NSVObjects.ObjectType ObjectType { get; }


        public ObjectMessage Message { get; }


        public NSVObject(Point3d position, Zone zone, NSVObjects.ObjectType objectType, StandardEdition standardEdition, StandardName standardName, string? message = null, string? title = null)
        {
            ObjectType = objectType;
            Position = position;
            Zone = zone;

            // A custom message is used only when both message and title are given; passing just
            // one falls back to the standard text.
            if (message is null || title is null)
            {
                var nsvObjectMessage = new StandardUtils.NSVObjects.NSVObjectMessage(InputData.Unit, standardEdition, standardName, objectType);
                Message = nsvObjectMessage.Message;
            }
            else
            {
                Message = new(title, message);
            }
        }
    }
}
