/*
 * Tests for the NAC coverage command and its ToggleACA, NTSC and merge options, each run on a room
 * fixture and checked through the LIST output. Nac holds the shared dialog script: metric units,
 * coverage 20.9, OK, then F. Listed keeps only the output lines tagged with one type, so a test
 * can count or inspect one group of entities.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class SprinklerCoverageTests
{
    static readonly string[] Nac = { "NAC", ">Unit=Metric", ">Coverage=20.9", ">OK", "F" };

    static string[] Listed(string output, string type) =>
        output.Split('\n').Where(l => l.Contains("type:" + type)).ToArray();

    [Fact]
    public void NacDrawsCoverageShownAndTheOtherGroupsHidden()
    {
        var output = Host.Run("room.dwg.txt", Nac.Concat(new[] { "LIST" }).ToArray());
        var covered = Listed(output, "CoveredHatch");
        Assert.Equal(2, covered.Length);
        Assert.All(covered, l => Assert.Contains("layer=NSVLayout", l));
        Assert.All(covered, l => Assert.Contains("Visible=true", l));
        // Exactly two bounding boxes are listed as hidden after a plain NAC run.
        Assert.Equal(2, Listed(output, "BBox").Count(l => l.Contains("Visible=false")));
        // the share of the sprinkler at (1000,1000) ends half way to its neighbour at (3000,1000)
        Assert.Contains(Listed(output, "ActualArea"), l => l.Contains("(2000,4000) (0,4000) (0,0) (2000,0)"));
        Assert.Contains(Listed(output, "Info"), l => l.Contains("S x L = 2000 x 6000"));
    }

    [Fact]
    public void ToggleAcaKeywordsReachTheirGroupsAndNtscFlipsLayoutHatches()
    {
        var output = Host.Run("room.dwg.txt", Nac.Concat(new[] { "ToggleACA", "Bounding", "ToggleACA", "Sprinkler", "NTSC", "LIST", "NTSC", "LIST" }).ToArray());
        // Splitting on the echoed LIST command gives text before the first LIST at index 0, the
        // listing after the first NTSC at index 1 and the one after the second NTSC at index 2, so
        // the two NTSC states can be compared.
        var lists = Regex.Split(output, "Command: LIST");
        Assert.All(Listed(lists[1], "BBox"), l => Assert.Contains("Visible=true", l));
        Assert.All(Listed(lists[1], "ActualArea"), l => Assert.Contains("Visible=true", l));
        Assert.All(Listed(lists[1], "CoveredHatch"), l => Assert.Contains("Visible=false", l));
        Assert.All(Listed(lists[2], "CoveredHatch"), l => Assert.Contains("Visible=true", l));
    }

    [Fact]
    public void RaisedSprinklerIsLoweredWhenTheUserAgrees()
    {
        // ">Yes" answers the prompt about the raised head, which must then list at height 0 at
        // (3000,1000) while two covered hatches are still drawn.
        var output = Host.Run("raised.dwg.txt", Nac.Concat(new[] { ">Yes", "LIST" }).ToArray());
        Assert.Contains("Position=(3000,1000,0)", output);
        Assert.Equal(2, Listed(output, "CoveredHatch").Length);
    }

    [Fact]
    public void MergeUnitesCoverageIntoOneLayoutHatch()
    {
        var output = Host.Run("room.dwg.txt", "NAC", ">Unit=Metric", ">Coverage=20.9", ">Merge hatches=on", ">OK", "F", "LIST");
        Assert.Empty(Listed(output, "CoveredHatch"));
        // With merging on, no covered hatches are listed, and exactly one hatch on NSVLayout has
        // an outline containing these corners.
        Assert.Single(output.Split('\n'), l => l.Contains("Hatch layer=NSVLayout") && l.Contains("(0,3300) (0,0) (3300,0) (5000,0)"));
    }

    [Fact]
    public void CancelledDialogDrawsNothing()
    {
        // The first NAC is cancelled and a second NAC is then started, and the output must contain
        // neither FindACA nor any exception text.
        var output = Host.Run("room.dwg.txt", "NAC", ">Cancel", "NAC", "LIST");
        Assert.DoesNotContain("FindACA", output);
        Assert.DoesNotContain("exception", output.ToLower());
    }
}
