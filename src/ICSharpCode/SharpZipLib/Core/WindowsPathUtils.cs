namespace ICSharpCode.SharpZipLib.Core
{
	/// <summary>
	/// WindowsPathUtils provides simple utilities for handling windows paths.
	/// </summary>
	public abstract class WindowsPathUtils
	{
		
		#region Constructors
		/// <summary>
		/// Initialise a default instance of <see cref="WindowsPathUtils"></see>
		/// </summary>
		internal WindowsPathUtils()
		{
			// Do nothing
		}
		#endregion
		
		/// <summary>
		/// Remove any path root present in the path
		/// </summary>
		/// <param name="path">A <see cref="string"/> containing path information.</param>
		/// <returns>The path with the root removed if it was present.</returns>
		static public string DropPathRoot(string path)
		{
			// Examples: "\\server\share\dir\file" gives "dir\file", "C:\dir" and "C:dir" both give
			// "dir", and "/x" is returned unchanged.
			string result = path;
			
			if ((path != null) && (path.Length > 0)) {
				if ((path[0] == '\\') || (path[0] == '/')) {
					if ((path.Length > 1) && ((path[1] == '\\') || (path[1] == '/'))) {
						int index = 2;
						int elements = 2;
						// Skips past the server name and then stops at the separator after the
						// share. The elements counter lets exactly one separator pass.
						while ((index < path.Length) && (((path[index] != '\\') && (path[index] != '/')) || (--elements > 0))) {
							index += 1;
						}
						index += 1;
						// "\\server" with no share leaves nothing after the root, so the result is
						// empty.
						if (index < path.Length) {
							result = path.Substring(index);
						} else {
							result = string.Empty;
						}
					}
				} else if ((path.Length > 1) && (path[1] == ':')) {
					int dropCount = 2;
					if (path.Length > 2) {
						if ((path[2] == '\\') || (path[2] == '/')) {
							dropCount = 3;
						}
					}

					result = result.Remove(0, dropCount);
				}
			}
			
			return result;
		}
	}
}
