/*
 * Static holder for the current room's wall outline and its soffit structures, shared across the
 * object-creation code.
 */
using System.Collections.Generic;
using ZalriRex;

namespace GardaVik.Objects
{
    static class Structures
    {
        public static Polyline Wall { get; set; }
        public static List<Polyline> SoffitStructures { get; internal set; } = new List<Polyline>();
    }

}
