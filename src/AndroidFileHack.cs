using System.IO;
using UnityEngine;

/// <summary>
/// Last-resort save store that UserProfile falls back on when its own file cannot be used: the
/// bytes go to a file of their own in the persistent data folder.
/// </summary>
public class AndroidFileHack
{
	static string GetPath(string name)
	{
		return Path.Combine(Application.persistentDataPath, "backup_" + name);
	}

	/// <summary>
	/// Null when nothing was saved under that name.
	/// </summary>
	public static byte[] LoadData(string name)
	{
		string path = GetPath(name);
		return File.Exists(path) ? File.ReadAllBytes(path) : null;
	}

	public static bool SaveData(string name, byte[] bytes)
	{
		try
		{
			File.WriteAllBytes(GetPath(name), bytes);
			return true;
		}
		catch (System.Exception)
		{
			// UserProfile reports the failure.
			return false;
		}
	}
}
