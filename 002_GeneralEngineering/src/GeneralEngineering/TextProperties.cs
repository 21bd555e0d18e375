/*
 * Holds an export target choice together with text style, layer and height settings, plus lists of
 * style and layer names.
 */
using Autodesk.AutoCAD.DatabaseServices;
using System.Collections.Generic;

namespace GeneralEngineering
{
    public enum ExportType
    {
        InCAD,
        Form,
        Both,
    }
    public class TextProperties
    {
        public List<string> TextStyleNameList { get; set; }
        public List<string> LayerNameList { get; set; }
        public string TextStyle { get; set; }
        public ObjectId TextStyleId { get; set; }
        public string LayerName { get; set; }
        public double TextHeight { get; set; }
    }
}
