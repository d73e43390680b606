// Stand-in for the device's id store (UUIDManager): keeps the id in a file in the data folder.
using System.IO;
using UnityEngine;

public static class UUIDManager
{
	static string FilePath { get { return Path.Combine(Application.persistentDataPath, "uuid"); } }

	public static string getUUID()
	{
		return File.Exists(FilePath) ? File.ReadAllText(FilePath) : null;
	}

	public static void setUUID(string uuid)
	{
		Directory.CreateDirectory(Application.persistentDataPath);
		File.WriteAllText(FilePath, uuid);
	}
}
