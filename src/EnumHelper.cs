using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace DragonflyFileSorter
{
    /// <summary>
    /// Enum Helper class
    /// </summary>
    public static class EnumHelper
    {
        /// <summary>
        /// Gets the KeyValuePair for combo binds etc.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static KeyValuePair<string, string> GetEnumKeyValuePair(this System.Enum value)
        {
            // Key is the member name, so Enum.Parse can turn a selected item back into the value.
            // The displayed text is the description.
            return new KeyValuePair<string, string>(value.ToString(), GetEnumDescription(value));
        }

        /// <summary>
        /// Gets the description from DescriptionAttribute
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string GetEnumDescription(this System.Enum value)
        {
            // GetField finds only named members, so a value with no member of its own yields null
            // here.
            System.Reflection.FieldInfo fi = value.GetType().GetField(value.ToString());

            object[] attributes = fi.GetCustomAttributes(typeof(DescriptionAttribute), false);

            // Without a DescriptionAttribute the member name is shown instead.
            if (attributes.Length > 0)
            {
                return ((DescriptionAttribute)attributes[0]).Description;
            }
            else
            {
                return value.ToString();
            }
        }

        /// <summary>
        /// Gets the string from StringValueAttribute
        /// </summary>
        /// <param name="value"></param> 
        /// <returns></returns>
        public static string GetStringValue(this System.Enum value)
        {
            // Get the type
            Type type = value.GetType();

            // Get fieldinfo for this type
            System.Reflection.FieldInfo fieldInfo = type.GetField(value.ToString());

            // Get the stringvalue attributes
            StringValue[] attribs = fieldInfo.GetCustomAttributes(
                typeof(StringValue), false) as StringValue[];

            // Return the first if there was a match.
            return attribs.Length > 0 ? attribs[0].Value : null;
        }
    }

    /// <summary>
    /// Attribute to add StringValue to the enum
    /// </summary>
    public class StringValue : System.Attribute
    {
        /// <summary>
        /// Holds the text GetStringValue returns for the enum member it is placed on. A member
        /// without it gives null.
        /// </summary>
        public StringValue(string value)
        {
            _value = value;
        }

        private string _value;

        public string Value
        {
            get { return _value; }
        }
    }
}
