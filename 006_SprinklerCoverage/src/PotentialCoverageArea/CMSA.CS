using NSVLIBConstants.Enums;
using System;

namespace PotentialCoverageArea
{
    public class CMSA
    {
        public static PCAGeometric GetResult(SprinklerOrientation orientation, string pendentCoverage, string sidewallCoverage, string pendentSpacing, string sidewallSpacing)
        {
            switch (pendentSpacing)
            {
                case "12":
                    switch (pendentCoverage)
                    {
                        case "130":
                            return new PCAGeometric
                            {
                                MaxArea = 18720.0,
                                MaxSpacing = 144.0,
                                Radius = 97.0
                            };
                        case "100":
                            return new PCAGeometric
                            {
                                MaxArea = 14400.0,
                                MaxSpacing = 144.0,
                                Radius = 86.5
                            };
                        default:
                            throw new Exception("Sprinkler data incorrect");
                    }
                case "10":
                    return new PCAGeometric
                    {
                        MaxArea = 14400.0,
                        MaxSpacing = 120.0,
                        Radius = 0.0
                    };
                case "3.7":
                    switch (pendentCoverage)
                    {
                        case "12.1":
                            return new PCAGeometric
                            {
                                MaxArea = 12100000.0,
                                MaxSpacing = 3700.0,
                                Radius = 2464.0
                            };
                        case "9.3":
                            return new PCAGeometric
                            {
                                MaxArea = 9300000.0,
                                MaxSpacing = 3700.0,
                                Radius = 2197.0
                            };
                        default:
                            throw new Exception("Sprinkler data incorrect");
                    }
                case "3":
                    return new PCAGeometric
                    {
                        MaxArea = 9300000.0,
                        MaxSpacing = 3000.0,
                        Radius = 0.0
                    };
                default:
                    throw new Exception("Sprinkler data incorrect");
            }
        }
    }
}
