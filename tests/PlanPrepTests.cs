/*
 * Runs FLATTEN on ALL entities of a 3D plan fixture, then checks that each listed kind of entity
 * ends up at zero height.
 */
using Xunit;

public class PlanPrepTests
{
    [Fact]
    public void FlattenLaysSelectedEntitiesOnZeroHeight()
    {
        // The empty entry answers the prompt that follows ALL.
        var output = Host.Run("plan3d.dwg.txt", "FLATTEN", "ALL", "", "LIST");
        Assert.Contains("StartPoint=(0,0,0) EndPoint=(1000,0,0)", output);
        Assert.Contains("Center=(500,500,0)", output);
        Assert.Contains("Ellipse layer=0 Center=(800,800,0)", output);
        Assert.Contains("Position=(100,900,0)", output);
        Assert.Contains("Polyline2d layer=0 Elevation=0 ", output);
        Assert.Contains("Points=[p3 (0,3000,0) (500,3000,0) (1000,3000,0)]", output);
        Assert.Contains("Normal=<0,0,-1>", output);
    }
}
