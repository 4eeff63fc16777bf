// Stand-in for JuDingPrinter.Common.EnumDescription: the [Description] text of an enum member.
using System;

namespace JuDingPrinter.Common
{
    public class EnumDescription
    {
        /// <summary>The member's [Description] text, "" when it has none.</summary>
        public static string GetFieldText(Enum value)
        {
            System.Reflection.FieldInfo field = value.GetType().GetField(value.ToString());
            return field == null ? string.Empty : ReflectCommon.GetDescription(field);
        }
    }
}
