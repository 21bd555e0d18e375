// The object creator dialog is not among this project's files; this stand-in keeps the calls
// and refuses to open, with that reason.
using NSVLIBConstants.Enums;
using System;
using System.Windows.Forms;

namespace GardaVik.Objects
{
    public class ObjectCreatorForm : Form
    {
        public ObjectCreatorForm(Unit unit, bool withWall) => throw new NotSupportedException("The object creator dialog is not part of this project.");
    }
}
