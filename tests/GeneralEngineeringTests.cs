using Xunit;

public class GeneralEngineeringTests
{
    [Fact]
    public void NlomCountsPickedBlocksInTheAreaIntoATable()
    {
        var output = Host.Run("room.dwg.txt", "NLOM", "-100,-100", "6000,5000", "F", "", "100", "6000,4000", "LIST");
        Assert.Contains("\"\\\\H 100 SPK\" \" 2\"]", output);
        Assert.Contains("Position=(6000,4000,0)", output);
        Assert.Contains("Table layer=LOM", output);
    }

    [Fact]
    public void NlomOnAnEmptyAreaSaysNoBlockFound()
    {
        var output = Host.Run("room.dwg.txt", "NLOM", "-100,-100", "10,10", "LIST");
        Assert.Contains("No Block Found in selected area", output);
        Assert.DoesNotContain("Table", output);
    }

    [Fact]
    public void NcvConvertsFeetAndFeetInchesToMetres()
    {
        var output = Host.Run("room.dwg.txt", "NCV", ">convertTypeComboBox=Length", ">originComboBox=ft", ">targetComboBox=m",
            ">origin1TextBox=10", ">target1TextBox?", ">originComboBox=ft-in", ">origin1TextBox=5", ">origin2TextBox=6", ">target1TextBox?");
        Assert.Contains("target1TextBox = 3.05", output);
        Assert.Contains("target1TextBox = 1.68", output);
    }
}
