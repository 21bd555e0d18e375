using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using NSVLIBConstants.Enums;
using NSVLibUtils;
using ZalriRex;
using System;

namespace PotentialCoverageArea
{
    public class Residential
    {
        public PCAGeometric Result { get; private set; }

        public static PCAGeometric GetResult(SprinklerOrientation sprinklerOrientation, string pendentCoverage, string sidewallCoverage, string pendentSpacing, string sidewallSpacing)
        {
            switch (sprinklerOrientation)
            {
                case SprinklerOrientation.Pendent:
                    switch (pendentSpacing)
                    {
                        case "20 x 20":
                            return new PCAGeometric()
                            {
                                MaxArea = 57600,
                                MaxSpacing = 240,
                                Radius = 0
                            };

                        case "18 x 18":
                            return new PCAGeometric()
                            {
                                MaxArea = 46656,
                                MaxSpacing = 216,
                                Radius = 0
                            };

                        case "16 x 16":
                            return new PCAGeometric()
                            {
                                MaxArea = 36864,
                                MaxSpacing = 192,
                                Radius = 0
                            };

                        case "14 x 14":
                            return new PCAGeometric()
                            {
                                MaxArea = 28224,
                                MaxSpacing = 168,
                                Radius = 0
                            };

                        case "12 x 12":
                            return new PCAGeometric()
                            {
                                MaxArea = 20736,
                                MaxSpacing = 144,
                                Radius = 0
                            };

                        case "6.1 x 6.1":
                            return new PCAGeometric()
                            {
                                MaxArea = 37209999.99999999,
                                MaxSpacing = 6100,
                                Radius = 0
                            };

                        case "5.5 x 5.5":
                            return new PCAGeometric()
                            {
                                MaxArea = 30250000,
                                MaxSpacing = 5500,
                                Radius = 0
                            };

                        case "4.9 x 4.9":
                            return new PCAGeometric()
                            {
                                MaxArea = 24010000.000000004,
                                MaxSpacing = 4900,
                                Radius = 0
                            };

                        case "4.3 x 4.3":
                            return new PCAGeometric()
                            {
                                MaxArea = 18490000,
                                MaxSpacing = 4300,
                                Radius = 0
                            };

                        case "3.6 x 3.6":
                            return new PCAGeometric()
                            {
                                MaxArea = 12960000,
                                MaxSpacing = 3600,
                                Radius = 0
                            };

                        default:
                            throw new Exception("Sprinkler data is incorrect");
                    }
                case SprinklerOrientation.Sidewall:
                    switch (sidewallSpacing)
                    {
                        case "18 x 20":
                            return new PCAGeometric()
                            {
                                MaxArea = 51840,
                                MaxSpacing = 240,
                                Radius = 0,
                                Width = 216
                            };

                        case "18 x 18":
                            return new PCAGeometric()
                            {
                                MaxArea = 46656,
                                MaxSpacing = 216,
                                Radius = 0,
                                Width = 216
                            };

                        case "16 x 20":
                            return new PCAGeometric()
                            {
                                MaxArea = 46080,
                                MaxSpacing = 240,
                                Radius = 0,
                                Width = 192
                            };

                        case "16 x 18":
                            return new PCAGeometric()
                            {
                                MaxArea = 41472,
                                MaxSpacing = 216,
                                Radius = 0,
                                Width = 192
                            };

                        case "16 x 16":
                            return new PCAGeometric()
                            {
                                MaxArea = 36864,
                                MaxSpacing = 192,
                                Radius = 0,
                                Width = 192
                            };

                        case "14 x 14":
                            return new PCAGeometric()
                            {
                                MaxArea = 28224,
                                MaxSpacing = 168,
                                Radius = 0,
                                Width = 168
                            };

                        case "12 x 12":
                            return new PCAGeometric()
                            {
                                MaxArea = 20736,
                                MaxSpacing = 144,
                                Radius = 0,
                                Width = 144
                            };

                        case "5.5 x 6.1":
                            return new PCAGeometric()
                            {
                                MaxArea = 33550000,
                                MaxSpacing = 6100,
                                Radius = 0,
                                Width = 5500
                            };

                        case "5.5 x 5.5":
                            return new PCAGeometric()
                            {
                                MaxArea = 30250000,
                                MaxSpacing = 5500,
                                Radius = 0,
                                Width = 5500
                            };

                        case "4.9 x 6.1":
                            return new PCAGeometric()
                            {
                                MaxArea = 29890000,
                                MaxSpacing = 6100,
                                Radius = 0,
                                Width = 4900
                            };

                        case "4.9 x 5.5":
                            return new PCAGeometric()
                            {
                                MaxArea = 26950000.000000004,
                                MaxSpacing = 5500,
                                Radius = 0,
                                Width = 4900
                            };

                        case "4.9 x 4.9":
                            return new PCAGeometric()
                            {
                                MaxArea = 24010000.000000004,
                                MaxSpacing = 4900,
                                Radius = 0,
                                Width = 4900
                            };

                        case "4.3 x 4.3":
                            return new PCAGeometric()
                            {
                                MaxArea = 18490000,
                                MaxSpacing = 4300,
                                Radius = 0,
                                Width = 4300
                            };

                        case "3.6 x 3.6":
                            return new PCAGeometric()
                            {
                                MaxArea = 12960000,
                                MaxSpacing = 3600,
                                Radius = 0,
                                Width = 3600
                            };

                        default:
                            throw new Exception("Sprinkler data is incorrect");
                    }
                default:
                    throw new Exception("Sprinkler data incorect");
            }
        }
    }
}
