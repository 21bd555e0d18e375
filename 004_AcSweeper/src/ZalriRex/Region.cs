/*
 * Region wrapper tracked by Disposer: CreationSite comes from GetCallingFrame, the default
 * constructor registers with Add and the copy constructor with AutoDispose, an explicit Dispose
 * calls TryRemove and the finalizer calls CheckFinalize.
 */
using Autodesk.AutoCAD.DatabaseServices;
using System;
using System.Diagnostics;

namespace ZalriRex;

public class Region : Autodesk.AutoCAD.DatabaseServices.Region, INSVCustomWrapper
{
    private readonly StackFrame ctor = AcSweeper.Core.Disposer.GetCallingFrame();
    public Region() : base() => AcSweeper.Core.Disposer.Add(this);

    /// <summary>
    /// A null region is replaced by a new wrapper before ReplaceWith pairs it with this instance.
    /// </summary>
    public Region(Autodesk.AutoCAD.DatabaseServices.Region region) : base(new IntPtr(-1), true)
    {
        if (region == null)
            region = new Region();

        AcSweeper.Core.Disposer.ReplaceWith(region, this);
        if (region != null)
            AcSweeper.Core.Disposer.AutoDispose(this);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
            AcSweeper.Core.Disposer.TryRemove(this);

        base.Dispose(disposing);
    }

    public StackFrame CreationSite { get { return ctor; } }

    ~Region()
    {
        if (this == null) return;
        AcSweeper.Core.Disposer.CheckFinalize(this);
    }
}
