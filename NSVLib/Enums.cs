namespace NSVLIBConstants.Enums
{
    /// <summary>The applications that initialise the library.</summary>
    public enum AppsNames { NSVBAM, NSVAUTO }

    /// <summary>Layers the applications draw on and read from; the names are the layer names.</summary>
    /// <summary>Layers of the column tools; the names are the layer names.</summary>
    public enum BRAVOTRALayers { BRAVOTRA_COLUMN }

    public enum NSVLayers { NSVWall, NSVLayout, Center, Defuser_Soffit, NSVConstCoveredArea }

    /// <summary>Registered application names for extended data.</summary>
    public enum NSVRegAppNames { NSVXdata }

    /// <summary>Drawing units; FEET is the imperial unit under its other name.</summary>
    public enum Unit { Imperial, Metric, FEET = Imperial }

    public enum SprinklerType { StandardSpray, Extended, Residential, ESFR, CMSA }

    public enum SprinklerOrientation { Pendent, Sidewall }

    /// <summary>Categories of the heads library; NoName is no category.</summary>
    public enum SprinklerCategoryName { NoName, StandardSpray, ExtendedCoverage, Residential, Dry }

    /// <summary>Kinds of clearance objects; the name is stored in the object's extended data.</summary>
    public static class NSVObjects
    {
        public enum ObjectType { Circular, CWDiff, CABox }
    }

    public enum StandardEdition { MEP2023_R1 }

    public enum StandardName { NSV }
}

namespace NSVLIBConstants
{
    /// <summary>Kinds of obstruction; the name is stored in the obstruction's extended data.</summary>
    public enum ObstructionType { COLUMN }
}
