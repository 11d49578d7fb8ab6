// File helpers for the player files, which are kept by name in Application.persistentDataPath.
using System.IO;
using UnityEngine;

namespace Ixtefen
{
    public static class FileUtils
    {
        public static bool IsFileExists(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                return false;
            return File.Exists(Path.Combine(Application.persistentDataPath, fileName));
        }
    }
}
