using System;
using System.IO;
using UnityEngine;

// Reads and writes the player files by name in Application.persistentDataPath, where
// Ixtefen.FileUtils.IsFileExists looks for them. All player files share that one folder, so the
// folder flags of SaveFile and RenameFile leave the place unchanged.
public static class UserDataIO
{
	static string GetPath(string fileName)
	{
		return Path.Combine(Application.persistentDataPath, fileName);
	}

	// The file's text, or null if it is missing or cannot be read.
	public static string LoadFile(string fileName)
	{
		if (string.IsNullOrEmpty(fileName))
			return null;

		string path = GetPath(fileName);
		if (!File.Exists(path))
			return null;

		try
		{
			return File.ReadAllText(path);
		}
		catch (Exception e)
		{
			Debug.Log("UserDataIO: cannot read " + fileName + ": " + e.Message);
			return null;
		}
	}

	public static void SaveFile(string content, string fileName, bool saveInFriendFolder)
	{
		if (string.IsNullOrEmpty(fileName))
			return;

		try
		{
			File.WriteAllText(GetPath(fileName), content ?? string.Empty);
		}
		catch (Exception e)
		{
			Debug.Log("UserDataIO: cannot write " + fileName + ": " + e.Message);
		}
	}

	// Moves the file to its new name, replacing a file already there.
	public static void RenameFile(string fromFileName, string toFileName, bool saveInFriendFolder)
	{
		if (string.IsNullOrEmpty(fromFileName) || string.IsNullOrEmpty(toFileName) || fromFileName == toFileName)
			return;

		string from = GetPath(fromFileName);
		string to = GetPath(toFileName);
		if (!File.Exists(from))
			return;

		try
		{
			if (File.Exists(to))
				File.Delete(to);
			File.Move(from, to);
		}
		catch (Exception e)
		{
			Debug.Log("UserDataIO: cannot rename " + fromFileName + " to " + toFileName + ": " + e.Message);
		}
	}
}
