using System;
using System.Reflection;

namespace Virtual_Console
{
    /// <summary>
    /// Text attached to an enum value, such as the command header a setting is sent with.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class EnumDescriptionAttribute : Attribute
    {
        public EnumDescriptionAttribute(string description)
        {
            Description = description;
        }

        public string Description { get; private set; }
    }

    public static class EnumHelper
    {
        /// <summary>
        /// The EnumDescription text of the value, or the value's name when it has none.
        /// </summary>
        public static string GetDescription(Enum value)
        {
            FieldInfo field = value.GetType().GetField(value.ToString());
            EnumDescriptionAttribute attr = field == null ? null
                : (EnumDescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(EnumDescriptionAttribute));
            return attr != null ? attr.Description : value.ToString();
        }
    }
}
