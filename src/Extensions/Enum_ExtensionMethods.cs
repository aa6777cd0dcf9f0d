using Rhino;
using System;
using System.Collections.Generic;
using System.Linq;


namespace TELSAZO.Grade.Extensions
{
   /// <summary>
   /// Small helpers for listing the values and names of enum types.
   /// </summary>
   public static class Enum_ExtensionMethods
    {
        public static IEnumerable<T> GetEnumValues<T>()
        {
            return Enum.GetValues(typeof(T)).Cast<T>();
        }

        /// <summary>
        /// Names and values come from the argument's enum type. The loop stops one short of the
        /// end, so the last name, such as UnitSystem's Unset, is never listed.
        /// </summary>
        public static List<KeyValuePair<string, int>> GetEnumArray(Enum enumeration)
        {
            var list = new List<KeyValuePair<string, int>>();
            var enum_names = Enum.GetNames(enumeration.GetType());
            var enum_values = Enum.GetValues(enumeration.GetType());
            for (int cnt = 0; cnt < enum_names.Length - 1; cnt++)
            {
                list.Add(new KeyValuePair<string, int>(enum_names[cnt], (int)enum_values.GetValue(cnt)));
            }

            return list;
        }

        /// <summary>
        /// Returns each name of the argument's enum type as both key and value, in the order
        /// Enum.GetNames gives.
        /// </summary>
        public static List<KeyValuePair<string, string>> GetEnumList(Enum enumeration)
        {
            var source = Enum.GetNames(enumeration.GetType());

            var list = new List<KeyValuePair<string, string>>();

            foreach (var value in source)
                list.Add(new KeyValuePair<string, string>(value, value));

            return list;
        }
    }
}
