using System;
using System.Reflection;

namespace Selneto.Framework.Common
{
    /// <summary>
    /// The text an enum member stands for, e.g. a token in the update manifest or an IPC message.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class StringValueAttribute : Attribute
    {
        public StringValueAttribute(string sValue)
        {
            PValue = sValue;
        }

        public string PValue { get; private set; }
    }

    /// <summary>
    /// Maps StringValue texts back to enum members. The texts are compared case-sensitively.
    /// </summary>
    public static class StringEnum
    {
        public static bool IsStringDefined(Type sEnumType, string sStringValue)
        {
            return Parse(sEnumType, sStringValue) != null;
        }

        /// <summary>
        /// Returns the member of sEnumType whose StringValue equals sStringValue, or null.
        /// </summary>
        public static object Parse(Type sEnumType, string sStringValue)
        {
            foreach (FieldInfo lField in sEnumType.GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                StringValueAttribute lAttribute = (StringValueAttribute)Attribute.GetCustomAttribute(lField, typeof(StringValueAttribute));
                if (lAttribute != null && lAttribute.PValue.Equals(sStringValue))
                {
                    return lField.GetValue(null);
                }
            }
            return null;
        }
    }
}
