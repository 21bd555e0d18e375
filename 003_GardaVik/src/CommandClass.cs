/*
 * Declares a public class in the GardaVik namespace whose only member is a parameterless
 * constructor that does nothing.
 */
using Autodesk.AutoCAD.Runtime;
using Acap = Autodesk.AutoCAD.ApplicationServices.Application;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using NSVLibUtils;

namespace GardaVik
{
    public class CommandClass
    {
        public CommandClass()
        {
            
        }
    }
}
