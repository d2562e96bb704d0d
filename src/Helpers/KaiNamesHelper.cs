/*
 * Builds text from the KaiNamePrefix and KaiNameSuffix enums: a single "prefix suffix" title from
 * two indexes, or a numbered listing of every value of a given enum type.
 */
using System;
using System.Text;

namespace LoneWolf.Droid.Helpers
{
    public static class KaiNamesHelper
    {
        public static string GetKaiName(int prefixIndex, int suffixIndex)
        {
            // An index that the enum does not define is printed as its number.
            return $"{(KaiNamePrefix)prefixIndex} {(KaiNameSuffix)suffixIndex}";
        }

        public static string GetAllKaiNames(Type enumType)
        {
            Array values = Enum.GetValues(enumType);
            StringBuilder sb = new StringBuilder();
            for (int index = 0; index < values.Length; index++)
            {
                var item = values.GetValue(index);
                // The number shown is the position in GetValues order, not the enum's underlying
                // value, and only entries after the first are preceded by a newline.
                sb.Append($"{(index == 0 ? "" : Environment.NewLine)}{index} = {item}");
            }
            return sb.ToString();
        }
    }
}
