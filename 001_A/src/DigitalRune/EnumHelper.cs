/*
 * Enum helpers. GetValues lists an enum type's constants through reflection, and TryParse wraps
 * Enum.Parse, turning any exception into false with the default value.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using A;

namespace DigitalRune
{
	public static class EnumHelper
	{
		public static object[] GetValues(Type enumType)
		{
			if (enumType == null)
			{
				throw new ArgumentNullException(GX.J(7642));
			}
			if (!enumType.IsEnum)
			{
				throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, GX.J(7659), new object[]
				{
					enumType.Name
				}));
			}
			// An enum's constants are its literal static fields, and the instance value__ field is
			// not literal, so it is filtered out; GetValue ignores its argument for static fields.
			return (from field in enumType.GetFields()
			where field.IsLiteral
			select field.GetValue(enumType)).ToArray<object>();
		}

		public static bool TryParse<T>(string text, bool ignoreCase, out T value)
		{
			bool result;
			try
			{
				// Null text, an unknown name or a T that is not an enum all make Enum.Parse throw,
				// which lands in the catch below.
				value = (T)Enum.Parse(typeof(T), text, ignoreCase);
				result = true;
			}
			catch (Exception)
			{
				value = default(T);
				result = false;
			}
			return result;
		}
	}
}
