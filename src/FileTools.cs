using System.IO;

/// <summary>
/// Thin wrappers over File. Missing paths and IO errors throw to the caller, and Write replaces any
/// existing contents.
/// </summary>
public static class FileTools
{
	/// <summary>
	/// Reads the file contents as a string
	/// </summary>
	public static string Read(string path)
	{
		return File.ReadAllText(path);
	}

	/// <summary>
	/// Writes the file contents as a string
	/// </summary>
	public static void Write(string path, string contents)
	{
		File.WriteAllText(path, contents);
	}
	
	/// <summary>
	/// Checks if the file exists
	/// </summary>
	/// <returns><c>true</c>, if exists was files, <c>false</c> otherwise.</returns>
	/// <param name="path">Path.</param>
	public static bool Exists(string path)
	{
		return File.Exists(path);
	}
}
