using System.IO;

namespace PrivaTor
{
	public partial class Genral
	{
		/// <summary>
		/// Adds a trailing directory separator unless the path already ends with one; an empty
		/// string gives the separator alone.
		/// </summary>
		public string AppendBS(string s)
		{
			if (!s.EndsWith(Path.DirectorySeparatorChar.ToString()))
			{
				s += Path.DirectorySeparatorChar;
			}
			return s;
		}
	}
}
