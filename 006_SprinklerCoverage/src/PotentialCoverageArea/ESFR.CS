using NSVLIBConstants.Enums;
using System;

namespace PotentialCoverageArea
{
    public class ESFR
    {
        public static PCAGeometric GetResult(SprinklerOrientation sprinklerOrientation, string pendentCoverage, string sidewallCoverage, string pendentSpacing, string sidewallSpacing)
        {
            if (sprinklerOrientation == SprinklerOrientation.Pendent)
            {
                switch (pendentSpacing)
                {
                    case "3.7":
                        return new PCAGeometric
                        {
                            MaxArea = 9300000.0,
                            MaxSpacing = 3700.0,
                            Radius = 2197.0
                        };
                    case "3":
                        return new PCAGeometric
                        {
                            MaxArea = 9300000.0,
                            MaxSpacing = 3000.0,
                            Radius = 0.0
                        };
                    case "12":
                        return new PCAGeometric
                        {
                            MaxArea = 14400.0,
                            MaxSpacing = 144.0,
                            Radius = 86.5
                        };
                    case "10":
                        return new PCAGeometric
                        {
                            MaxArea = 14400.0,
                            MaxSpacing = 120.0,
                            Radius = 0.0
                        };
                    default:
                        throw new Exception("Sprinkler data is incorrect");
                }
            }
            throw new ArgumentNullException("ESFR cant be sidewall");
        }
    }
}
