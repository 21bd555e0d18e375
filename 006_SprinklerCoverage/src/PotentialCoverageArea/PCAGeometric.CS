namespace PotentialCoverageArea
{
    public class PCAGeometric
    {
        public double MaxArea { get; set; }
        public double MaxSpacing { get; set; }
        public double Radius { get; set; }
        public double Width { get; set; }
    }
}
