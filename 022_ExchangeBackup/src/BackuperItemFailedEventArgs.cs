namespace ExchangeBackup
{
	using System;

	/// <summary>
	/// Summary description for BackuperItemFailedEventArgs.
	/// </summary>
	public class BackuperItemFailedEventArgs : EventArgs
	{
		/// <summary>
		/// Carries the path of the item that failed and the exception that caused it.
		/// </summary>
		private string _itemPath;
		private Exception _ex;

		/// <summary>
		/// Initializes a new instance of the BackuperItemFailedEventArgs class.
		/// </summary>
		/// <param name="itemPath">Item Path.</param>
		/// <param name="ex">Exception.</param>
		public BackuperItemFailedEventArgs(string itemPath, Exception ex)
		{
			_itemPath = itemPath;
			_ex = ex;
		}

		/// <summary>
		/// 
		/// </summary>
		public string ItemPath
		{
			get
			{
				return _itemPath;
			}
		}
		/// <summary>
		/// 
		/// </summary>
		public Exception Exception
		{
			get
			{
				return _ex;
			}
		}
	}
}
