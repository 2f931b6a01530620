/*
 * Converts names and integers to values of the enum type parameter and lists its members, keeping
 * the full list in a static field that each closed TEnum type holds separately.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DalriVex.FlatArmy
{
	public static class EnumHelper<TEnum> where TEnum : struct, IConvertible
	{
		static List<TEnum> enumList;
		
		public static TEnum Parse(string value)
		{
			var type = typeof(TEnum);
			if (!type.IsEnum)throw new ArgumentException("<TEnum> must be an enumerated type");
			// Enum.IsDefined matches names exactly, so only a defined name with the right case
			// passes this check.
			if (!Enum.IsDefined(typeof(TEnum), value))throw new ArgumentException(string.Format("<TEnum> doesn`t contain value='{0}'", value));

			return (TEnum)Enum.Parse(typeof(TEnum), value, true);
		}

		public static TEnum Parse(Int32 value)
		{
			var type = typeof(TEnum);
			if (!type.IsEnum)throw new ArgumentException("<TEnum> must be an enumerated type");
			if (!Enum.IsDefined(typeof(TEnum), value))throw new ArgumentException(string.Format("<TEnum> doesn`t contain value='{0}'", value));

			return (TEnum)Enum.Parse(typeof(TEnum), value.ToString(), true);
		}

		public static List<TEnum> GetList()
		{
			// Every call returns the same cached list instance, so a caller that changes it
			// changes what later callers get.
			if (enumList != null)return enumList;

			var type = typeof(TEnum);
			if (!type.IsEnum)throw new ArgumentException("<TEnum> must be an enumerated type");
			
			var values = Enum.GetValues(type);

			enumList = new List<TEnum>();
			foreach (var item in values)
			{
				enumList.Add((TEnum)item);
			}

			return enumList;
		}

		public static List<TEnum> GetList(params TEnum[] except)
		{
			// Except yields distinct values into a new list and leaves the cache untouched;
			// excluding one of three members gives two.
			return EnumHelper<TEnum>.GetList().Except(except).ToList();
		}

	}
}
