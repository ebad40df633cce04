/*
 * Parses enum names through a static cache keyed by the type name plus the lowercased name, so
 * names that differ only in case share the first parsed result; a failing Enum.Parse throws and
 * caches nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class EnumParser
{
	public static Dictionary<string, object> EnumDB = new Dictionary<string, object>();

	public static object ConvertToEnum(Type enumType, string key)
	{
		string cacheKey = enumType.Name + "." + key.ToLower();
		if (EnumDB.ContainsKey(cacheKey))
		{
			return EnumDB[cacheKey];
		}
		else
		{
			EnumDB[cacheKey] = Enum.Parse(enumType, key);
			return EnumDB[cacheKey];
		}
	}
}
