using System;
using System.ComponentModel;
using System.Reflection;

namespace CyroNix.Utility
{
    /// <summary>
    /// Up to three strings attached to an enum member, read back with GetCustomDescription.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class CustomDescriptionAttribute : Attribute
    {
        public string Value1 { get; private set; }
        public string Value2 { get; private set; }
        public string Value3 { get; private set; }

        public CustomDescriptionAttribute(string value1)
        {
            Value1 = value1;
        }

        public CustomDescriptionAttribute(string value1, string value2) : this(value1)
        {
            Value2 = value2;
        }

        public CustomDescriptionAttribute(string value1, string value2, string value3) : this(value1, value2)
        {
            Value3 = value3;
        }
    }

    public static class EnumHelper
    {
        /// <summary>
        /// The member's Description text, or its name when it has none.
        /// </summary>
        public static string GetDescriptionValue<T>(this T value) where T : struct, Enum
        {
            DescriptionAttribute attribute = GetAttribute<T, DescriptionAttribute>(value);
            return attribute != null ? attribute.Description : value.ToString();
        }

        /// <summary>
        /// The member's CustomDescription, or null when it has none.
        /// </summary>
        public static CustomDescriptionAttribute GetCustomDescription<T>(this T value) where T : struct, Enum
        {
            return GetAttribute<T, CustomDescriptionAttribute>(value);
        }

        /// <summary>
        /// Where several members share a value, the first one declared with the attribute wins.
        /// </summary>
        private static A GetAttribute<T, A>(T value) where T : struct, Enum where A : Attribute
        {
            foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                A attribute = field.GetCustomAttribute<A>();
                if (attribute != null && value.Equals(field.GetValue(null)))
                {
                    return attribute;
                }
            }
            return null;
        }
    }
}
