/*
 * Tests for the NSH head-insert command, each running Host.Run on a drawing fixture with a script
 * of inputs and checking the text it returns. Entries starting with '>' work named dialog
 * controls: '=' sets a value, a bare name presses a button, and '?' reads a value back into the
 * output.
 */
using System.IO;
using Xunit;

public class InsertBlocksTests
{
    [Fact]
    public void InsertedHeadKeepsItsSpecForTheNextInsert()
    {
        // The second NSH reopens the same category and reads makeCombo and kfactorCombo with '?',
        // so the Acme and 5.6 choices must still be there after the head was placed at 2500,2000
        // with scale 2.
        var output = Host.Run("room.dwg.txt", "NSH", ">lstBoxAllCategories=PENDENT EC", ">makeCombo=Acme", ">kfactorCombo=5.6",
            ">txtBoxScale=2", ">buttInsert", "2500,2000", "LIST", "NSH", ">lstBoxAllCategories=PENDENT EC", ">makeCombo?", ">kfactorCombo?");
        Assert.Contains("Position=(2500,2000,0) Btr=", output);
        Assert.Contains("ScaleFactors=s(2,2,2) Atts=[h", output);
        Assert.Contains("makeCombo = Acme", output);
        Assert.Contains("kfactorCombo = 5.6", output);
    }

    [Fact]
    public void EditedSpecReachesTheHeadsAlreadyPlaced()
    {
        var output = Host.Run("room.dwg.txt", "NSH", ">lstBoxAllCategories=DRY PENDENT", ">makeCombo=Acme", ">buttInsert", "100,100",
            "NSH", ">lstBoxAllCategories=DRY PENDENT", ">EditButton", ">OK", ">makeCombo=Other", ">applyButton",
            "NSH", ">lstBoxAllCategories=DRY PENDENT", ">makeCombo?");
        Assert.Contains("makeCombo = Other", output);
    }

    [Fact]
    public void AddingAndDeletingExtendedCoverageHeadsChangeThatCategoryInTheLibrary()
    {
        var library = Path.Combine(System.AppContext.BaseDirectory, "SprinklerHeads.dwg");
        // The add and delete actions rewrite the library file, so its text is saved first and
        // written back in finally, even when an assertion fails.
        var saved = File.ReadAllText(library);
        try
        {
            Host.Run("room.dwg.txt", "NSH", ">waterButton", ">addButton", "F", "Sidewall", ">removeButton", ">checkedlstbox_valves=PENDENT EC", ">deleteButton");
            var text = File.ReadAllText(library);
            Assert.Contains("_name=\"ExtendedCoverage\" Keys=[s \"SPK\"]", text);
            Assert.Contains("Data=[tv {1:\"Sidewall\"}] _name=\"SPK\"", text);
        }
        finally { File.WriteAllText(library, saved); }
    }
}
