/*
 * Wraps Unity PlayerPrefs and saves after each write. Integers go under a key prefixed with the
 * key's hash code, stored as the value's hash code, a dollar sign and the value, while strings use
 * the raw key and value.
 */
using UnityEngine;

public static class KTPlayerPrefs
{
	#region Setter Methods

	public static void SetInt(string key, int val)
	{
		PlayerPrefs.SetString(GetKey(key), GetValue(val));
		PlayerPrefs.Save();
	}

	public static void SetString(string key, string val)
	{
		PlayerPrefs.SetString(key, val);
		PlayerPrefs.Save();
	}

	#endregion

	#region Getter Methods

	public static int GetInt(string key)
	{
		return GetActualValue(key);
	}

	public static string GetString(string key)
	{
		return PlayerPrefs.GetString(key);
	}

	#endregion

	public static void Reset()
	{
		// Deletes every stored pref, including ones not written through this class.
		PlayerPrefs.DeleteAll();
		PlayerPrefs.Save();
	}

	#region Helper Methods

	static int GetActualValue(string key)
	{
		string storedValue = PlayerPrefs.GetString(GetKey(key));
		// A missing key reads as an empty string, so the split has one part and 0 is returned;
		// unparsable text also yields 0.
		if(storedValue != null)
		{
			string[] splitValue = storedValue.Split(new char[] { '$' });
			if(splitValue.Length > 1)
			{
				string actual = splitValue[1];
				int converted = 0;
				int.TryParse(actual, out converted);

				return converted;
			}
			else
			{
				return 0;
			}
		}
		else
		{
			return 0;
		}
	}

	static string GetKey(string key)
	{
		return key.GetHashCode() + key;
	}

	static string GetValue(int val)
	{
		// An int's hash code is the int itself, so 5 is stored as "5$5".
		return val.GetHashCode() + "$" + val;
	}

	#endregion
}
