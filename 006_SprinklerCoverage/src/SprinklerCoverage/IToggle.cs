namespace SprinklerCoverage
{
    /// <summary>A group of coverage objects whose visibility can be flipped.</summary>
    internal interface IToggle
    {
        void ToggleOnScreen();
    }
}
