namespace NSVLIBConstants.Enums
{
    /// <summary>The applications that initialise the library.</summary>
    public enum AppsNames { NSVBAM, NSVAUTO }

    /// <summary>Layers the applications draw on and read from; the names are the layer names.</summary>
    public enum NSVLayers { NSVWall, NSVLayout, Center, Defuser_Soffit, NSVConstCoveredArea }

    /// <summary>Registered application names for extended data.</summary>
    public enum NSVRegAppNames { NSVXdata }

    public enum Unit { Imperial, Metric }

    public enum SprinklerType { StandardSpray, Extended, Residential, ESFR, CMSA }

    public enum SprinklerOrientation { Pendent, Sidewall }

    /// <summary>Categories of the heads library; NoName is no category.</summary>
    public enum SprinklerCategoryName { NoName, StandardSpray, ExtendedCoverage, Residential, Dry }
}
