/*
 * Static helpers that turn flat "key,count,key,count" strings into string-to-int dictionaries and
 * back, as used for the session statistics fields.
 */
using UnityEngine;
using System.Collections.Generic;// Required when Using Dictionary.


public class UserStatsTools : MonoBehaviour 
{

	/// <summary>
	/// Like ConvertStringToDictionary, but each key is cut to the text after its last dot, so
	/// "a.b.pack,2" gives {"pack": 2}. An odd number of fields returns an empty dictionary, and
	/// int.Parse throws on a count that is not a number.
	/// </summary>
	public static Dictionary<string, int> ConvertIAPStringToDictionary(string items)
	{
		Dictionary<string, int> dict = new Dictionary<string, int>();
		if(string.IsNullOrEmpty(items))
		{
			return dict;	// Empty Array
		}
		
		string[] list = items.Split(',');
		if (list.Length > 0 && list.Length % 2 == 0)
		{
			// real "item key - count"
			for (int i = 0 ; i < list.Length - 1 ; i += 2) 
			{
				dict[GetIAPPackageName(list[i])] = int.Parse(list[i+1]);
			}
		}
		return dict;
	}

	public static Dictionary<string, int> ConvertStringToDictionary(string items)
	{
		Dictionary<string, int> dict = new Dictionary<string, int>();
		if(string.IsNullOrEmpty(items))
		{
			return dict;	// Empty Array
		}
		
		string[] list = items.Split(',');
		if (list.Length > 0 && list.Length % 2 == 0)
		{
			// real "item key - count"
			for (int i = 0 ; i < list.Length - 1 ; i += 2) 
			{
				dict[list[i]] = int.Parse(list[i+1]);
			}
		}
		return dict;
	}
	
	/// <summary>
	/// Returns null for a null or empty dictionary. Otherwise it joins the pairs in enumeration
	/// order, so {"a":1, "b":2} becomes "a,1,b,2".
	/// </summary>
	public static string ConvertDictionaryToString(Dictionary<string, int> dict)
	{
		if(null == dict || dict.Count == 0)
		{
			return null;
		}
		
		string result = string.Empty;
		int t = 0;
		foreach (KeyValuePair<string, int> pair in dict) 
		{
			if(t > 0)
			{
				result += ",";
			}
			result += pair.Key + "," + pair.Value;
			t++;
		}
		
		return result;
	}

	public static string GetIAPPackageName(string uniformId)
	{
		if(string.IsNullOrEmpty(uniformId))
		{
			return null;
		}
		
		int idx = uniformId.LastIndexOf('.');
		return (idx > 0) ? uniformId.Substring(idx+1) : uniformId;
	}
}
