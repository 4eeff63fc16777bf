// Stand-in for JuDingPrinter.Common.ReflectCommon: reads a result class's counters by reflection.
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace JuDingPrinter.Common
{
    public class ReflectCommon
    {
        /// <summary>"Name:Value:Description" for each public property, in declaration order.</summary>
        public static ArrayList GetClassProperties<T>(T obj)
        {
            ArrayList list = new ArrayList();
            foreach (PropertyInfo prop in obj.GetType().GetProperties().OrderBy(p => p.MetadataToken))
            {
                list.Add(prop.Name + ":" + prop.GetValue(obj, null) + ":" + GetDescription(prop));
            }
            return list;
        }

        /// <summary>Adds delta to the property whose [Description] is descriptionText; does nothing when none has it.</summary>
        public static void AddClassFieldValue<T>(T obj, string descriptionText, int delta)
        {
            AddToProperty(obj, p => GetDescription(p) == descriptionText, delta);
        }

        /// <summary>Adds delta to the first public int property that matches; false when none does.</summary>
        internal static bool AddToProperty(object obj, Func<PropertyInfo, bool> match, int delta)
        {
            PropertyInfo prop = obj.GetType().GetProperties().FirstOrDefault(match);
            if (prop == null)
            {
                return false;
            }
            prop.SetValue(obj, Convert.ToInt32(prop.GetValue(obj, null)) + delta, null);
            return true;
        }

        public static string GetDescription(MemberInfo member)
        {
            DescriptionAttribute attr = (DescriptionAttribute)member.GetCustomAttributes(typeof(DescriptionAttribute), false).FirstOrDefault();
            return attr == null ? string.Empty : attr.Description;
        }
    }
}
