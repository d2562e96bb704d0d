/*
 * Maps enum values to their DescriptionAttribute text and back, using reflection on the enum's
 * fields. When a value has no description, its name stands in. The list helpers apply that mapping
 * element by element. ParseKaiMasteryLevel finds the first Kai mastery description found in a
 * piece of text and maps it back through EnumValueOf.
 */
using LoneWolf.Droid.BL;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace LoneWolf.Droid.Helpers
{
    public static class EnumUtils
    {
        /// <summary>
        /// Method return description of enum.
        /// </summary>
        public static string StringValueOf(this Enum value)
        {
            // Looks up the field whose name matches the value, so that attributes on that field
            // can be read.
            FieldInfo fi = value.GetType().GetField(value.ToString());
            DescriptionAttribute[] attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (attributes.Length > 0)
            {
                return attributes[0].Description;
            }
            else
            {
                // Without a description, the enum member name is returned.
                return value.ToString();
            }
        }

        /// <summary>
        /// Method returns description of disciplines.
        /// </summary>
        public static List<string> StringValuesOfDisciplines(List<Disciplines> values)
        {
            List<string> StringValues = new List<string>();
            foreach (Disciplines enumValue in values)
            {
                StringValues.Add(StringValueOf(enumValue));
            }
            return StringValues;
        }

        /// <summary>
        /// Method return description of weapon types.
        /// </summary>
        public static List<string> StringValuesOfWeaponTypes(this List<WeaponType> values)
        {
            List<string> StringValues = new List<string>();
            foreach (WeaponType enumValue in values)
            {
                StringValues.Add(StringValueOf(enumValue));
            }
            return StringValues;
        }

        /// <summary>
        /// Method return description of kai mastery levels.
        /// </summary>
        public static List<string> StringValuesOfKaiMasteryLevels(List<KaiMasteryLevels> values)
        {
            List<string> StringValues = new List<string>();
            foreach (KaiMasteryLevels enumValue in values)
            {
                StringValues.Add(StringValueOf(enumValue));
            }
            return StringValues;
        }

        public static KaiMasteryLevels ParseKaiMasteryLevel(string sectionChoice)
        {
            var values = Enum.GetValues(typeof(KaiMasteryLevels)).Cast<KaiMasteryLevels>().ToList();

            // Each description is used as a regular expression pattern against sectionChoice, and
            // the first match in declaration order wins. If nothing matches, foundMatch is null
            // and EnumValueOf throws ArgumentException.
            var foundMatch = StringValuesOfKaiMasteryLevels(values).FirstOrDefault(name => Regex.IsMatch(sectionChoice, name));
            return (KaiMasteryLevels)EnumValueOf(foundMatch, typeof(KaiMasteryLevels));
        }

        /// <summary>
        /// Method return enum of description.
        /// </summary>
        public static object EnumValueOf(this string value, Type enumType)
        {
            string[] names = Enum.GetNames(enumType);
            foreach (string name in names)
            {
                // Compares the description, or the name for members without one, with the given
                // text. The first member in GetNames order that is equal wins.
                if (StringValueOf((Enum)Enum.Parse(enumType, name)).Equals(value))
                {
                    return Enum.Parse(enumType, name);
                }
            }
            // Reached when no member's description or name equals the text, including when the
            // text is null.
            throw new ArgumentException("The string is not a description or value of the specified enum.");
        }
    }
}
