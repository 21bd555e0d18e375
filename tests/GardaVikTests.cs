/*
 * Runs the NWALL, NSOFFIT, NCOLUMN and NOBJECT commands in a separate host process on
 * room.dwg.txt. Each script feeds the prompt answers and '>' dialog lines, then ends with LIST.
 * Each test matches LIST lines for the layer, closed flag, bulges, vertices and xdata of the drawn
 * entities.
 */
using System.Linq;
using Xunit;

public class GardaVikTests
{
    [Fact]
    public void AlignedWallRunsEachSegmentAlongAnAxis()
    {
        var output = Host.Run("room.dwg.txt", "NWALL", "Metric", "6000,0", "9000,100", "9000,3000", "6000,3000", "", "LIST");
        // The second pick, (9000,100), is stored as (9000,0), so the first segment runs along the
        // x axis; the empty answer ends the wall, which comes out closed with four vertices.
        Assert.Contains("layer=NSVWall Closed=true Bulges=[d 0 0 0 0] Pts=[p2 (6000,0) (9000,0) (9000,3000) (6000,3000)]", output);
    }

    [Fact]
    public void SoffitAcrossTheRoomKeepsTheSmallerSide()
    {
        var output = Host.Run("room.dwg.txt", "NSOFFIT", "", "B", "0,1500", "2000,1600", "2000,-100", "", "", "LIST");
        // (2000,1600) is squared to (2000,1500) and (2000,-100) is brought back to (2000,0),
        // giving an open three-point outline tagged as the smaller area.
        Assert.Contains("layer=Defuser_Soffit Closed=false Bulges=[d 0 0 0] Pts=[p2 (0,1500) (2000,1500) (2000,0)] XData=[tv {1001:\"Layout App\"} {1000:\"smaller area\"}]", output);
    }

    [Fact]
    public void RectangleWallWaitsForItsFirstCorner()
    {
        var output = Host.Run("room.dwg.txt", "NWALL", "", "Rectangle", "Rectangle", "1000,1000", "LIST");
        // Answering Rectangle a second time must not start a rectangle from (0,0); with one corner
        // picked, no such wall appears.
        Assert.DoesNotContain("(0,0) (1000,0) (1000,1000) (0,1000)", output);
    }

    [Fact]
    public void SoffitMayEndOnTheWallsFirstVertex()
    {
        // The wall starts and ends at (2500,0); the soffit's last pick, (2500,-100), is brought to
        // that same first vertex.
        var output = Host.Run("room.dwg.txt", "NWALL", "", "2500,0", "5000,0", "5000,4000", "0,4000", "0,0", "",
            "NSOFFIT", "", "11", "0,1500", "2500,1600", "2500,-100", "", "", "LIST");
        Assert.Contains("Pts=[p2 (0,1500) (2500,1500) (2500,0)] XData=[tv {1001:\"Layout App\"} {1000:\"smaller area\"}]", output);
        Assert.DoesNotContain("exception", output);
    }

    [Fact]
    public void SoffitOnAnOpenWallIsRefused()
    {
        var output = Host.Run("room.dwg.txt", "NSOFFIT", "", "B", "0,1500", "2000,1600", "2000,-100", "", "", "NSOFFIT", "", "11", "100,100");
        // The second soffit is aimed at an open outline, so the command stops with its message
        // rather than throwing.
        Assert.Contains("Wall shall be closed", output);
        Assert.DoesNotContain("exception", output);
    }

    [Fact]
    public void ColumnsAreDrawnOrTakenFromOnePickedBlock()
    {
        var output = Host.Run("room.dwg.txt", "NCOLUMN", "", "Draw", "1300,3300", "1000,3000", "NCOLUMN", "", "Select", "10", "10/E", ">confirmButton", "No", "LIST");
        // The corners were picked top-right first, yet the vertices start from the lower-left,
        // (1000,3000).
        Assert.Contains("layer=BRAVOTRA_COLUMN Bulges=[d 0 0 0 0] Pts=[p2 (1000,3000) (1300,3000) (1300,3300) (1000,3300)]", output);
        // Selecting adds a 100 by 100 outline around (3000,1000) with width 6 and the COLUMN tag,
        // and no outline starting at (950,950).
        Assert.Contains("layer=BRAVOTRA_COLUMN Bulges=[d 0 0 0 0] Pts=[p2 (2950,950) (3050,950) (3050,1050) (2950,1050)] Closed=true", output);
        Assert.Contains("ConstantWidth=6 XData=[tv {1001:\"BeamRuleApp\"} {1000:\"type\"} {1000:\"COLUMN\"}]", output);
        Assert.DoesNotContain("(950,950)", output);
    }

    [Fact]
    public void SimilarColumnsAreFoundPastADissimilarOneAndAtAnyOffset()
    {
        // In drawing order, the 500 by 600 column comes before two 300 by 300 ones, one of them at
        // a fractional offset of 0.2.
        var output = Host.Run("room.dwg.txt", "NCOLUMN", "", "Draw", "100,100", "600,700", "NCOLUMN", "", "Draw", "1000,3000", "1300,3300",
            "NCOLUMN", "", "Draw", "2000.2,3000.2", "2300.2,3300.2", "NCOLUMN", "", "Select", "13", "", "LIST");
        // Each of the two similar columns must be listed exactly twice after the Select pass.
        Assert.Equal(2, output.Split('\n').Count(l => l.Contains("Pts=[p2 (2000.2,3000.2) (2300.2,3000.2) (2300.2,3300.2) (2000.2,3300.2)]")));
        Assert.Equal(2, output.Split('\n').Count(l => l.Contains("Pts=[p2 (1000,3000) (1300,3000) (1300,3300) (1000,3300)]")));
    }

    [Fact]
    public void BoxDrawnNearTheWallIsMarkedAgainstIt()
    {
        var output = Host.Run("room.dwg.txt", "NOBJECT", "", "", "2500,2000", ">typeComboBox=CABox", ">thicknessTextBox=2", ">drawButton", "4480,3500", "4980,3980", "S", "LIST");
        // The box is shifted by 20 on each axis, so its far corner (4980,3980) becomes
        // (5000,4000). The thickness answer 2 is stored as 50.8, which is 2 × 25.4.
        Assert.Contains("layer=NSVConstCoveredArea Bulges=[d 0 0 0 0] Pts=[p2 (4500,3520) (5000,3520) (5000,4000) (4500,4000)] Closed=true LineWeight=60i Visible=false XData=[tv {1001:\"NSVXdata\"} {1000:\"type\"} {1000:\"CABox\"} {1000:\"ToCeiling\"} {1000:\"0\"} {1000:\"Thickness\"} {1000:\"50.8\"}]", output);
    }
}
