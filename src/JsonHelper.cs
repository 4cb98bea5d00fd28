/*
 * Wraps arrays in a serializable object with an items field, because JsonUtility handles objects,
 * not top-level arrays. The JSON read must be an object holding "items".
 */
using System;
using UnityEngine;

public static class JsonHelper
{
	
	public static T[] FromJson<T>(string json)
	{
		return FromJsonWrapped<T>(json);
	}
	
	public static T[] FromJsonWrapped<T>(string jsonObject)
	{
		// Any JSON without an "items" array leaves wrapper.items unset.
		Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>(jsonObject);
		return wrapper.items;
	}
	
	public static string ToJson<T>(T[] array)
	{
		Wrapper<T> wrapper = new Wrapper<T>();
		wrapper.items = array;
		return JsonUtility.ToJson(wrapper);
	}
	
	public static string ToJson<T>(T[] array, bool prettyPrint)
	{
		Wrapper<T> wrapper = new Wrapper<T>();
		wrapper.items = array;
		return JsonUtility.ToJson(wrapper, prettyPrint);
	}

	[Serializable]
	private class Wrapper<T>
	{
		public T[] items;
	}
}
