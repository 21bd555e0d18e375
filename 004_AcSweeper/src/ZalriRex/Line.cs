/*
 * Line wrapper tracked by Disposer in the same way as the other wrappers: CreationSite is taken by
 * GetCallingFrame, each constructor calls AutoDispose, an explicit Dispose calls TryRemove and the
 * finalizer calls CheckFinalize.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Diagnostics;

namespace ZalriRex;

public class Line : Autodesk.AutoCAD.DatabaseServices.Line, INSVCustomWrapper
{
    private readonly StackFrame ctor = AcSweeper.Core.Disposer.GetCallingFrame();

    public Line() : base() => AcSweeper.Core.Disposer.AutoDispose(this);

    public Line(Point3d startPoint, Point3d endPoint)
        : base(startPoint, endPoint) => AcSweeper.Core.Disposer.AutoDispose(this);

    public Line(Autodesk.AutoCAD.DatabaseServices.Line line) : base(new IntPtr(-1), false)
    {
        if (line == null)
            line = new Line();
        AcSweeper.Core.Disposer.ReplaceWith(line, this);

        if (line != null)
            AcSweeper.Core.Disposer.AutoDispose(this);
    }

    /// <summary>
    /// Only an explicit Dispose, where disposing is true, calls TryRemove; the base dispose runs in
    /// both cases.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
            AcSweeper.Core.Disposer.TryRemove(this);

        base.Dispose(disposing);
    }

    public StackFrame CreationSite { get { return ctor; } }

    ~Line()
    {
        if (this == null) return;
        AcSweeper.Core.Disposer.CheckFinalize(this);
    }
}
