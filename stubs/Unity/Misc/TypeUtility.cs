// Stand-in for Unity (Visual Scripting package, TypeUtility.ToShortString): floats get "0.##", anything else ToString().
using System.Globalization;

namespace Unity.VisualScripting
{
    public static class TypeUtility
    {
        public static string ToShortString(this object o, int maxLength = 20)
        {
            if (o is float f)
                return f.ToString("0.##", CultureInfo.InvariantCulture);
            return o.ToString();
        }
    }
}
