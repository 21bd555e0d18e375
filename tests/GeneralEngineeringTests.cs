/*
 * Runs the NLOM, NSH and NCV commands in a separate host process on room.dwg.txt. Most checks read
 * the LIST output: NLOM counts the blocks inside a picked window into a table on layer LOM. The
 * NCV test instead reads converted values from its dialog's text boxes.
 */
using Xunit;

public class GeneralEngineeringTests
{
    [Fact]
    public void NlomCountsPickedBlocksInTheAreaIntoATable()
    {
        var output = Host.Run("room.dwg.txt", "NLOM", "-100,-100", "6000,5000", "F", "", "100", "6000,4000", "LIST");
        // The 100 answer shows up in each name cell as the \H100; height code; two SPK blocks lie
        // inside the window.
        Assert.Contains("\"\\\\H100; SPK\" \" 2\"]", output);
        Assert.Contains("Position=(6000,4000,0)", output);
        Assert.Contains("Table layer=LOM", output);
    }

    [Fact]
    public void NlomGivesTheAttributesOfAPickedBlockColumnsOfTheirOwn()
    {
        var output = Host.Run("room.dwg.txt", "NSH", ">lstBoxAllCategories=PENDENT EC", ">buttInsert", "2500,2000",
            "NLOM", "-100,-100", "6000,5000", "F", "1A", "", "100", "6000,4000", "LIST");
        // The attributes of the block placed through NSH add columns of their own, so the table
        // has nine columns.
        Assert.Contains("Table layer=LOM NumRows=4i NumColumns=9i", output);
        Assert.Contains("\"\\\\H100; PENDENT EC\" \" 1\" \"\\\\H100;\"", output);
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
        // 10 ft is 3.048 m, shown as 3.05; 5 ft 6 in is 5.5 ft, or 1.6764 m, shown as 1.68.
        Assert.Contains("target1TextBox = 3.05", output);
        Assert.Contains("target1TextBox = 1.68", output);
    }
}
