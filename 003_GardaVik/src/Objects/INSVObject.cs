namespace GardaVik.Objects
{
    /// <summary>An object of the drawing with its clearance zone.</summary>
    public interface INSVObject
    {
        Zone Zone { get; }
    }
}
