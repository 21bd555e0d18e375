/*
 * Converts a number typed as text between the length units m, mm, ft, ft-in and in, or the area
 * units m², mm², ft² and in², and returns the result as strings. Unit names must match these
 * literals exactly. A length paired with an area unit, an unknown name or a direction other than 1
 * or 2 leaves both strings empty. Most results are rounded to two decimals; same-unit m, mm and ft
 * results and every area result into m² keep full precision. For direction 1 ft-in targets, the
 * first string holds whole feet and the second whole inches.
 */
using System;

namespace GeneralEngineering
{
    internal class convertUnit
    {
        /// <summary>
        /// When direction is 1, originUnit is the source and targetUnit the destination. When
        /// direction is 2, the switches run the other way, keyed first on targetUnit. The second
        /// item is filled only for ft-in results and holds the inches. originUnit2 is not read.
        /// </summary>
        public static (String, String) Convert(string input, String originUnit,string originUnit2, String targetUnit,int direction)
        {
            // Text that does not parse leaves number at 0, so a valid unit pair then returns 0
            // rather than an error. Parsing follows the current culture.
            double.TryParse(input, out double number);
            String result = "";
            String result2 = "";
            // An empty unit name on either side returns two empty strings.
            if (originUnit != "" && targetUnit != "")
            {


                // Direction 1 reads the value in originUnit and writes the result in targetUnit.
                if (direction == 1)
                {
                    //linear
                    switch (originUnit)
                    {
                        // Metre source: the target picks one of five factors, and a target that
                        // matches no case leaves the result empty.
                        case "m":
                            switch (targetUnit)
                            {
                                case "mm":
                                    // 1.25 m gives 1250.
                                    result = (Math.Round(number * 1000, 2)).ToString();
                                    break;
                                case "m":
                                    // Same-unit results are the parsed input printed again,
                                    // without rounding.
                                    result = number.ToString();
                                    break;
                                case "ft":
                                    // 3.28084 feet per metre: 2 m gives 6.56168, shown as 6.56.
                                    result = (Math.Round(number * 3.28084, 2)).ToString();
                                    break;
                                case "ft-in":
                                    // Converts to inches first, rounded to two decimals. 1 m gives
                                    // 39.37 in, which splits into 3 ft and 3.37 in, shown as 3 and
                                    // 3.
                                    var totalInches = Math.Round(number * 39.37, 2);
                                    // The cast binds before the division, so whole inches are
                                    // divided by 12 as integers: 39.37 becomes 39, then 3 feet,
                                    // while the fraction stays in inches.
                                    int feet = (int)totalInches / 12;
                                    double inches = totalInches - (feet * 12);
                                    // A remainder that rounds to 12 inches carries into the feet;
                                    // for example, 71.6 in shows as 6 ft 0 in.
                                    if (Math.Round(inches, MidpointRounding.AwayFromZero) == 12) { feet++; inches = 0; }

                                    result = feet.ToString();
                                    // Inches are shown whole, with halves rounded up, so 4.5 shows
                                    // as 5.
                                    result2 = Math.Round(inches, MidpointRounding.AwayFromZero).ToString();
                                    break;
                                case "in":
                                    // 39.37 inches per metre: 2 m gives 78.74.
                                    result = (Math.Round(number * 39.37, 2)).ToString();
                                    break;
                            }
                            break;
                        // Millimetre source: each factor is the metre one divided by 1000.
                        case "mm":
                            switch (targetUnit)
                            {
                                case "m":
                                    // 1234 mm gives 1.234, shown as 1.23.
                                    result = (Math.Round(number / 1000, 2)).ToString();
                                    break;
                                case "mm":
                                    result = number.ToString();
                                    break;
                                case "ft":
                                    // 100 mm gives 0.328084, shown as 0.33.
                                    result = (Math.Round(number * 0.00328084, 2)).ToString();
                                    break;
                                case "ft-in":
                                    // 0.03937 inches per millimetre: 1000 mm gives 39.37 in, shown
                                    // as 3 ft 3 in.
                                    var totalInches = Math.Round(number * 0.03937, 2);
                                    int feet = (int)totalInches / 12;
                                    double inches = totalInches - (feet * 12);
                                    if (Math.Round(inches, MidpointRounding.AwayFromZero) == 12) { feet++; inches = 0; }

                                    result = feet.ToString();
                                    result2 = Math.Round(inches, MidpointRounding.AwayFromZero).ToString();
                                    break;
                                case "in":
                                    // 254 mm gives 9.99998, which rounds and shows as 10.
                                    result = (Math.Round(number * 0.03937, 2)).ToString();
                                    break;
                            }
                            break;
                        case "ft":
                            switch (targetUnit)
                            {
                                case "m":
                                    // 0.3048 m and 304.8 mm per foot.
                                    result = (Math.Round(number * 0.3048, 2)).ToString();
                                    break;
                                case "mm":
                                    // 2 ft gives 609.6 mm.
                                    result = (Math.Round(number * 304.8, 2)).ToString();
                                    break;
                                case "ft":
                                    result = number.ToString();
                                    break;
                                case "ft-in":
                                    // Feet are rounded to two decimals before splitting, and the
                                    // fractional part times 12 gives the inches: 5.5 ft shows as 5
                                    // ft 6 in.
                                    var roundedFeet = Math.Round(number, 2);
                                    int feet = (int)roundedFeet;
                                    double inches = roundedFeet * 12 - (feet * 12);
                                    if (Math.Round(inches, MidpointRounding.AwayFromZero) == 12) { feet++; inches = 0; }

                                    result = feet.ToString();
                                    result2 = Math.Round(inches, MidpointRounding.AwayFromZero).ToString();
                                    break;
                                case "in":
                                    // 12 inches per foot: 1.5 ft gives 18.
                                    result = (Math.Round(number * 12, 2)).ToString();
                                    break;
                            }
                            break;
                        // An ft-in source shares the inch branch, so the single typed value is
                        // read as total inches.
                        case "in":
                        case "ft-in":
                            switch (targetUnit)
                            {

                                case "m":
                                    // 0.0254 m per inch: 100 in gives 2.54.
                                    result = (Math.Round(number * 0.0254, 2)).ToString();
                                    break;
                                case "mm":
                                    // 25.4 mm per inch: 2 in gives 50.8.
                                    result = (Math.Round(number * 25.4, 2)).ToString();
                                    break;
                                case "ft":
                                    // 30 in gives 2.5 ft.
                                    result = (Math.Round(number / 12, 2)).ToString();
                                    break;
                                case "ft-in":
                                    // Only the feet use the rounded value; inches come from the
                                    // unrounded input. 30 in gives 2 ft 6 in. 35.8 in gives 2 ft
                                    // 11.8 in, whose inches round to 12 and carry to 3 ft 0 in.
                                    int feet = (int)Math.Round(number, 2) / 12;
                                    double inches = number - (feet * 12);
                                    if (Math.Round(inches, MidpointRounding.AwayFromZero) == 12) { feet++; inches = 0; }

                                    result = feet.ToString();
                                    result2 = Math.Round(inches, MidpointRounding.AwayFromZero).ToString();
                                    break;
                                case "in":
                                    // Inch to inch rounds to two decimals, unlike the metre and
                                    // foot same-unit cases.
                                    result = (Math.Round(number, 2)).ToString();
                                    break;
                            }
                            break;
                        /*-----------------------*/
                        case "m²":
                            // Area units carry the superscript two character, which a caller's
                            // strings must match.
                            switch (targetUnit)
                            {
                                case "mm²":
                                    // One square metre is a million square millimetres: 0.5 m²
                                    // gives 500000.
                                    result = (Math.Round(number * 1000 * 1000, 2)).ToString();
                                    break;
                                case "m²":
                                    result = number.ToString();
                                    break;
                                case "ft²":
                                    // 10.7639104 ft² and 1550.0031 in² per square metre.
                                    result = (Math.Round(number * 10.7639104, 2)).ToString();
                                    break;
                                case "in²":
                                    result = (Math.Round(number * 1550.0031, 2)).ToString();
                                    break;
                            }
                            break;
                        case "mm²":
                            switch (targetUnit)
                            {
                                case "mm²":
                                    // Unlike the linear same-unit cases, this one is rounded to
                                    // two decimals.
                                    result = Math.Round(number, 2).ToString();
                                    break;
                                case "m²":
                                    // Not rounded, so 500 mm² gives 0.0005.
                                    result = (number / 1000000).ToString();
                                    break;
                                case "ft²":
                                    // 1.076391e-5 ft² per mm²; after rounding, inputs below about
                                    // 465 mm² show as 0.
                                    result = (Math.Round(number * 1.076391 * Math.Pow(10, -5), 2)).ToString();
                                    break;
                                case "in²":
                                    // 0.00155000031 in² per mm²: 1000 mm² gives 1.55.
                                    result = (Math.Round(number * 0.00155000031, 2)).ToString();
                                    break;
                            }
                            break;
                        case "ft²":
                            switch (targetUnit)
                            {
                                case "mm²":
                                    // 92903.04 mm² per square foot, and below, 0.09290304 m²
                                    // unrounded.
                                    result = (Math.Round(number * 92903.04, 2)).ToString();
                                    break;
                                case "m²":
                                    // 2 ft² gives 0.18580608 in full.
                                    result = (number * 0.09290304).ToString();
                                    break;
                                case "ft²":
                                    result = Math.Round(number, 2).ToString();
                                    break;
                                case "in²":
                                    // 144 in² per ft².
                                    result = (Math.Round(number * 144, 2)).ToString();
                                    break;
                            }
                            break;
                        case "in²":
                            switch (targetUnit)
                            {
                                case "mm²":
                                    // 645.16 mm² per in², the square of 25.4.
                                    result = (Math.Round(number * 645.16, 2)).ToString();
                                    break;
                                case "m²":
                                    // Not rounded: 10 in² gives 0.0064516.
                                    result = (number * 0.00064516).ToString();
                                    break;
                                case "ft²":
                                    // The factor approximates 1/144, and rounding hides the gap:
                                    // 144 in² gives 0.99999936, shown as 1.
                                    result = (Math.Round(number * 0.00694444, 2)).ToString();
                                    break;
                                case "in²":
                                    result = Math.Round(number, 2).ToString();
                                    break;
                            }
                            break;
                    }
                }
                // Direction 2 switches on targetUnit first and reuses the direction 1 formulas
                // with the roles swapped. The value is read in targetUnit and the result is in
                // originUnit: target m with origin mm turns 2 into 2000.
                if (direction == 2)
                {
                    switch (targetUnit)
                    {
                        case "m":
                            switch (originUnit)
                            {
                                case "mm":
                                    // Target m, origin mm: 0.75 typed as metres gives 750.
                                    result = (Math.Round(number * 1000, 2)).ToString();
                                    break;
                                case "m":
                                    result = number.ToString();
                                    break;
                                case "ft":
                                    // Target m, origin ft: 2 gives 6.56.
                                    result = (Math.Round(number * 3.28084, 2)).ToString();
                                    break;
                                case "ft-in":
                                    // Only whole feet are returned here, and the second string
                                    // stays empty: 2 m gives 78.74 in, shown as 6.
                                    var totalInches = Math.Round(number * 39.37, 2);
                                    int feet = (int)totalInches / 12;

                                    result = feet.ToString();
                                    break;
                                case "in":
                                    // Target m, origin in: 1 gives 39.37.
                                    result = (Math.Round(number * 39.37, 2)).ToString();
                                    break;
                            }
                            break;
                        case "mm":
                            switch (originUnit)
                            {
                                case "m":
                                    result = (Math.Round(number / 1000, 2)).ToString();
                                    break;
                                case "mm":
                                    result = number.ToString();
                                    break;
                                case "ft":
                                    result = (Math.Round(number * 0.00328084, 2)).ToString();
                                    break;
                                case "ft-in":
                                    // 1000 mm gives 39.37 in, shown as 3 ft.
                                    var totalInches = Math.Round(number * 0.03937, 2);
                                    int feet = (int)totalInches / 12;

                                    result = feet.ToString();
                                    break;
                                case "in":
                                    result = (Math.Round(number * 0.03937, 2)).ToString();
                                    break;
                            }
                            break;
                        case "ft":
                            switch (originUnit)
                            {
                                case "m":
                                    // Target ft, origin m: 10 gives 3.05.
                                    result = (Math.Round(number * 0.3048, 2)).ToString();
                                    break;
                                case "mm":
                                    result = (Math.Round(number * 304.8, 2)).ToString();
                                    break;
                                case "ft":
                                    result = number.ToString();
                                    break;
                                case "ft-in":

                                    // The feet are turned to inches, rounded, cast, then divided
                                    // by 12 as integers: 5.5 ft gives 66 in and 5 whole feet.
                                    var feet = (int)Math.Round(number * 12, 2) / 12;
                                    result = feet.ToString();
                                    break;
                                case "in":
                                    result = (Math.Round(number * 12, 2)).ToString();
                                    break;
                            }
                            break;
                        // A target of ft-in also reads the typed value as inches, as in the first
                        // direction.
                        case "in":
                        case "ft-in":
                            switch (originUnit)
                            {

                                case "m":
                                    // Target in, origin m: 100 gives 2.54.
                                    result = (Math.Round(number * 0.0254, 2)).ToString();
                                    break;
                                case "mm":
                                    result = (Math.Round(number * 25.4, 2)).ToString();
                                    break;
                                case "ft":
                                    // Target in, origin ft: 30 gives 2.5.
                                    result = (Math.Round(number / 12, 2)).ToString();
                                    break;
                                case "ft-in":
                                    // 30 in gives 2 whole feet, with no inch part.
                                    result = ((int)Math.Round(number, 2) / 12).ToString();
                                    break;
                                case "in":
                                    result = (Math.Round(number, 2)).ToString();
                                    break;

                            }
                            break;
                        /*-----------------------*/
                        case "m²":
                            // The area cases mirror direction 1 with origin and target swapped,
                            // including which results skip rounding.
                            switch (originUnit)
                            {
                                case "mm²":
                                    // Target m², origin mm²: 0.5 gives 500000.
                                    result = (Math.Round(number * 1000 * 1000, 2)).ToString();
                                    break;
                                case "m²":
                                    result = number.ToString();
                                    break;
                                case "ft²":
                                    result = (Math.Round(number * 10.7639104, 2)).ToString();
                                    break;
                                case "in²":
                                    result = (Math.Round(number * 1550.0031, 2)).ToString();
                                    break;
                            }
                            break;
                        case "mm²":
                            switch (originUnit)
                            {
                                case "mm²":
                                    result = Math.Round(number, 2).ToString();
                                    break;
                                case "m²":
                                    // Target mm², origin m²: left unrounded, 500 gives 0.0005.
                                    result = (number / 1000000).ToString();
                                    break;
                                case "ft²":
                                    result = (Math.Round(number * 1.076391 * Math.Pow(10, -5), 2)).ToString();
                                    break;
                                case "in²":
                                    result = (Math.Round(number * 0.00155000031, 2)).ToString();
                                    break;
                            }
                            break;
                        case "ft²":
                            switch (originUnit)
                            {
                                case "mm²":
                                    result = (Math.Round(number * 92903.04, 2)).ToString();
                                    break;
                                case "m²":
                                    result = (number * 0.09290304).ToString();
                                    break;
                                case "ft²":
                                    result = Math.Round(number, 2).ToString();
                                    break;
                                case "in²":
                                    result = (Math.Round(number * 144, 2)).ToString();
                                    break;
                            }
                            break;
                        case "in²":
                            switch (originUnit)
                            {
                                case "mm²":
                                    result = (Math.Round(number * 645.16, 2)).ToString();
                                    break;
                                case "m²":
                                    result = (number * 0.00064516).ToString();
                                    break;
                                case "ft²":
                                    result = (Math.Round(number * 0.00694444, 2)).ToString();
                                    break;
                                case "in²":
                                    result = Math.Round(number, 2).ToString();
                                    break;
                            }
                            break;
                    }
                }
            }
            // The second string is empty in every case except a direction 1 conversion into ft-in.
            return (result, result2);
        }
    }
}
