/*
 * Hatch counterpart of the tracked wrappers: records CreationSite through
 * Disposer.GetCallingFrame, registers with Disposer.Add in both constructors, calls TryRemove on
 * explicit Dispose and calls CheckFinalize from the finalizer.
 */
using Autodesk.AutoCAD.DatabaseServices;
using System;
using System.Diagnostics;

namespace ZalriRex;

public class Hatch : Autodesk.AutoCAD.DatabaseServices.Hatch, INSVCustomWrapper
{
    private readonly StackFrame ctor = AcSweeper.Core.Disposer.GetCallingFrame();
    public Hatch()
       : base()
    { AcSweeper.Core.Disposer.Add(this); }

    /// <summary>
    /// A null hatch is swapped for a new wrapper before ReplaceWith links it to this
    /// placeholder-based instance.
    /// </summary>
    public Hatch(Autodesk.AutoCAD.DatabaseServices.Hatch hatch) : base(new IntPtr(-1), false)
    {
        if (hatch == null)
            hatch = new Hatch();
        AcSweeper.Core.Disposer.ReplaceWith(hatch, this);
        if (hatch != null)
            AcSweeper.Core.Disposer.Add(this);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
            AcSweeper.Core.Disposer.TryRemove(this);

        base.Dispose(disposing);
    }

    public StackFrame CreationSite { get { return ctor; } }

    ~Hatch()
    {
        if (this == null) return;
        AcSweeper.Core.Disposer.CheckFinalize(this);
    }
}
