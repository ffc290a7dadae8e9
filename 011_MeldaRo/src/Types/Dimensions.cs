using System;

namespace MeldaRo.Types
{
    /// <summary>
    /// Product dimensions read from the Dimensions element of the product's extended properties,
    /// e.g. &lt;Dimensions&gt;&lt;width&gt;120&lt;/width&gt;&lt;height&gt;80&lt;/height&gt;&lt;depth&gt;5&lt;/depth&gt;&lt;unit&gt;mm&lt;/unit&gt;&lt;/Dimensions&gt;.
    /// Without a unit the values are taken as centimetres.
    /// </summary>
    [Serializable]
    public class Dimensions
    {
        public decimal width;
        public decimal height;
        public decimal depth;
        public string unit = "cm";

        /// <summary>
        /// Converts the values in place from mm or m to cm; 120 mm becomes 12 cm.
        /// </summary>
        public void CalculateToCentimeters()
        {
            decimal factor;
            switch ((unit ?? "cm").Trim().ToLower())
            {
                case "mm": factor = 0.1m; break;
                case "cm": factor = 1m; break;
                case "m": factor = 100m; break;
                default: throw new Exception("Nieznana jednostka wymiarów '" + unit + "'");
            }
            width *= factor;
            height *= factor;
            depth *= factor;
            unit = "cm";
        }
    }
}
