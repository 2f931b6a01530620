/*
 * Converts strings or integers to members of an enum type parameter, checking that the type is an
 * enum and the value is defined, and lists all members, caching that list per enum type so
 * repeated calls reuse one instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DalriVex.FlatArmy2
{
    public static class EnumHelper<TEnum> where TEnum : struct, IConvertible
    {
        /// <summary>
        /// Static in a generic class, so each closed TEnum has its own cache; callers share this
        /// instance, so changing a returned list changes later results.
        /// </summary>
        private static List<TEnum> enumList;

        public static TEnum Parse(string value)
        {
            Type enumType = typeof(TEnum);


            if (!enumType.IsEnum)
            {
                throw new ArgumentException("<TEnum> must be an enumerated type");
            }

            if (!Enum.IsDefined(typeof(TEnum), value))
            {

                throw new ArgumentException(string.Format("<TEnum> doesn`t contain value='{0}'", value));
            }

            return (TEnum)Enum.Parse(typeof(TEnum), value, true);
        }

        public static TEnum Parse(int value)
        {
            Type enumType = typeof(TEnum);


            if (!enumType.IsEnum)
            {
                throw new ArgumentException("<TEnum> must be an enumerated type");
            }

            if (!Enum.IsDefined(typeof(TEnum), value))
            {
                throw new ArgumentException(string.Format("<TEnum> doesn`t contain value='{0}'", value));
            }

            return (TEnum)Enum.Parse(typeof(TEnum), value.ToString(), true);
        }


        public static List<TEnum> GetList()
        {
            if (enumList != null) return enumList;
            var type = typeof(TEnum);

            if (!type.IsEnum)
            {
                throw new ArgumentException("<TEnum> must be an enumerated type");
            }

            var values = Enum.GetValues(type);
            enumList = new List<TEnum>();
            foreach (var val in values)
                enumList.Add((TEnum)val);
            return enumList;
        }

        public static List<TEnum> GetList(params TEnum[] except)
        {
            // Except also drops duplicates, so members sharing a value appear once; e.g. excluding
            // A from {A, B, C} gives {B, C}.
            return GetList().Except(except).ToList();
        }
    }
}
