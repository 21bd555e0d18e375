using NSVLIBConstants.Enums;
using System;

namespace PotentialCoverageArea
{
    public class StandardSpray
    {
        public static PCAGeometric GetResult(SprinklerOrientation sprinklerOrientation, string pendentCoverage, string sidewallCoverage, string pendentSpacing, string sidewallSpacing)
        {
            if (sprinklerOrientation == SprinklerOrientation.Pendent)
            {
                switch (pendentCoverage)
                {
                    case "225":
                        return new PCAGeometric()
                        {
                            MaxArea = 32400,
                            MaxSpacing = 180,
                            Radius = 0
                        };
                    case "200":
                        return new PCAGeometric()
                        {
                            MaxArea = 28800,
                            MaxSpacing = 180,
                            Radius = 120
                        };
                    case "168":
                        return new PCAGeometric()
                        {
                            MaxArea = 24192,
                            MaxSpacing = 180,
                            Radius = 111.5
                        };
                    case "130":
                        return new PCAGeometric()
                        {
                            MaxArea = 18720,
                            MaxSpacing = 180,
                            Radius = 101
                        };
                    case "100":
                        return new PCAGeometric()
                        {
                            MaxArea = 14400,
                            MaxSpacing = 144,
                            Radius = 86.5
                        };
                    case "90":
                        return new PCAGeometric()
                        {
                            MaxArea = 12960,
                            MaxSpacing = 144,
                            Radius = 83
                        };
                    case "20.9":
                        return new PCAGeometric()
                        {
                            MaxArea = 20900000,
                            MaxSpacing = 4600,
                            Radius = 2962
                        };
                    case "18.6":
                        return new PCAGeometric()
                        {
                            MaxArea = 18600000,
                            MaxSpacing = 4600,
                            Radius = 3060
                        };
                    case "15.6":
                        return new PCAGeometric()
                        {
                            MaxArea = 15600000,
                            MaxSpacing = 4600,
                            Radius = 2829
                        };
                    case "12.1":
                        return new PCAGeometric()
                        {
                            MaxArea = 12100000,
                            MaxSpacing = 4600,
                            Radius = 2579
                        };
                    case "9.3":
                        return new PCAGeometric()
                        {
                            MaxArea = 9300000,
                            MaxSpacing = 3700,
                            Radius = 2197
                        };
                    case "8.4":
                        return new PCAGeometric()
                        {
                            MaxArea = 8400000,
                            MaxSpacing = 3700,
                            Radius = 2112
                        };
                    default:
                        throw new Exception("Sprinkler data is incorrect");
                }
            }
            else
            {
                switch (sidewallCoverage)
                {
                    case "196":
                        return new PCAGeometric()
                        {
                            MaxArea = 28224,
                            MaxSpacing = 168,
                            Radius = 0,
                            Width = 168
                        };
                    case "120":
                        return new PCAGeometric()
                        {
                            MaxArea = 17280,
                            MaxSpacing = 144,
                            Radius = 159.5,
                            Width = 168
                        };
                    case "100":
                        return new PCAGeometric
                        {
                            MaxArea = 14400,
                            MaxSpacing = 120,
                            Radius = 0,
                            Width = 120
                        };
                    case "80":
                        return new PCAGeometric
                        {
                            MaxArea = 11520,
                            MaxSpacing = 120,
                            Radius = 150,
                            Width = 120
                        };
                    case "18.2":
                        return new PCAGeometric
                        {
                            MaxArea = 18200000,
                            MaxSpacing = 4300,
                            Radius = 0,
                            Width = 4300
                        };
                    case "11.1":
                        return new PCAGeometric
                        {
                            MaxArea = 11100000,
                            MaxSpacing = 3700,
                            Radius = 4219,
                            Width = 4300
                        };
                    case "9.3":
                        return new PCAGeometric()
                        {
                            MaxArea = 9300000,
                            MaxSpacing = 3000,
                            Radius = 0,
                            Width = 3000
                        };
                    case "7.4":
                        return new PCAGeometric()
                        {
                            MaxArea = 7400000,
                            MaxSpacing = 3000,
                            Radius = 4019,
                            Width = 3000
                        };
                    default:
                        throw new Exception("Sprinkler data is incorrect");
                }
            }
        }
    }
}
