/*
 * Polyline wrapper tracked by Disposer: records CreationSite via GetCallingFrame, calls
 * AutoDispose from both constructors, calls TryRemove on explicit Dispose and calls CheckFinalize
 * from the finalizer.
 */
using Autodesk.AutoCAD.DatabaseServices;
using System;
using System.Diagnostics;

namespace ZalriRex;

public class Polyline : Autodesk.AutoCAD.DatabaseServices.Polyline, INSVCustomWrapper
{
    private readonly StackFrame ctor = AcSweeper.Core.Disposer.GetCallingFrame();

    public Polyline() : base() => AcSweeper.Core.Disposer.AutoDispose(this);

    /// <summary>
    /// Starts from a placeholder handle, replaces a null argument with a new wrapper, then passes
    /// both to ReplaceWith.
    /// </summary>
    public Polyline(Autodesk.AutoCAD.DatabaseServices.Polyline pline) : base(new IntPtr(-1), false)
    {
        if (pline == null)
            pline = new Polyline();

        AcSweeper.Core.Disposer.ReplaceWith(pline, this);

        if (pline != null)
            AcSweeper.Core.Disposer.AutoDispose(this);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
            AcSweeper.Core.Disposer.TryRemove(this);
        
            base.Dispose(disposing);
    }

    public StackFrame CreationSite { get { return ctor; } }

    ~Polyline()
    {
        if (this == null) return;
        AcSweeper.Core.Disposer.CheckFinalize(this);
    }
}
