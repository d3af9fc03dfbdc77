using System.Globalization;

namespace WELSANIA.Core
{
    public class Utils : Singleton<Utils>
    {
        /// <summary>
        /// Dead zone for analog axes: readings smaller than this in magnitude count as no input.
        /// </summary>
        public static float axis_min_value = 0.1f;

        /// <summary>
        /// Turns text parameters into SmartFormat arguments: "3" becomes the int 3, "0.5" the float
        /// 0.5, anything else stays a string. Numbers are read with the invariant culture. A null
        /// array gives an empty one.
        /// </summary>
        public static object[] ConvertParams(string[] parameters)
        {
            if (parameters == null)
                return new object[0];

            var result = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                string param = parameters[i];
                if (int.TryParse(param, NumberStyles.Integer, CultureInfo.InvariantCulture, out int intValue))
                    result[i] = intValue;
                else if (float.TryParse(param, NumberStyles.Float, CultureInfo.InvariantCulture, out float floatValue))
                    result[i] = floatValue;
                else
                    result[i] = param;
            }

            return result;
        }
    }
}
