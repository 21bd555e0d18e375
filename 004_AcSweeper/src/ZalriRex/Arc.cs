/*
 * Wraps the AutoCAD Arc so that Disposer tracks each instance: the creation frame comes from
 * GetCallingFrame and is exposed as CreationSite, constructors register with AutoDispose, an
 * explicit Dispose calls TryRemove, and the finalizer calls CheckFinalize.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Diagnostics;

namespace ZalriRex;

public class Arc : Autodesk.AutoCAD.DatabaseServices.Arc, INSVCustomWrapper
{
    private readonly StackFrame ctor = AcSweeper.Core.Disposer.GetCallingFrame();

    public Arc() : base () => AcSweeper.Core.Disposer.AutoDispose(this);

    public Arc(Point3d center, double radius, double startAngle, double endAngle)
        : base(center, radius, startAngle, endAngle) => AcSweeper.Core.Disposer.AutoDispose(this);

    public Arc(Point3d center, Vector3d normal, double radius, double startAngle, double endAngle)
        : base(center, normal, radius, startAngle, endAngle) => AcSweeper.Core.Disposer.AutoDispose(this);

    /// <summary>
    /// Builds on a placeholder handle and passes it to ReplaceWith with the given arc; a null arc
    /// is first swapped for a new wrapper.
    /// </summary>
    public Arc(Autodesk.AutoCAD.DatabaseServices.Arc arc) : base(new IntPtr(-1), false)
    {
        if (arc == null)
            arc = new Arc();

        AcSweeper.Core.Disposer.ReplaceWith(arc, this);

        if (arc != null)
            AcSweeper.Core.Disposer.AutoDispose(this);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
            AcSweeper.Core.Disposer.TryRemove(this);

        base.Dispose(disposing);
    }

    public StackFrame CreationSite { get { return ctor; } }

    ~Arc()
    {
        if (this == null) return;
        AcSweeper.Core.Disposer.CheckFinalize(this);
    }
}
