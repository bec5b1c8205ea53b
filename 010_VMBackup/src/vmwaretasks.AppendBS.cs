namespace VMBackup
{
	public partial class vmwaretasks
	{
		/// <summary>
		/// Function to end a path with a backslash
		/// </summary>
		/// <param name="strA"></param>
		public string AppendBS(string strA)
		{
			if (strA.EndsWith("\\"))
				return strA;
			return strA + "\\";
		}
	}
}
