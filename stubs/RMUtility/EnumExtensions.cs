// Stand-in for the GetDescription extension of RMUtility (outside library, not available here).
// Written from its callers in this repository.
using System;
using System.ComponentModel;
using System.Reflection;

namespace RMUtility
{
    public static class EnumExtensions
    {
        /// <summary>
        /// The text of the value's [Description] attribute, or the value's name when it has none.
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            FieldInfo field = value.GetType().GetField(value.ToString());
            DescriptionAttribute attribute = field?.GetCustomAttribute<DescriptionAttribute>();
            return attribute != null ? attribute.Description : value.ToString();
        }
    }
}
