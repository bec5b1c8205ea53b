namespace ExchangeBackup
{
	using System;
	using System.Runtime.Serialization;
	using Microsoft.ApplicationBlocks.ExceptionManagement;

	/// <summary>
	/// 
	/// </summary>
	public class BackupOperationException : BaseApplicationException
	{
		/// <summary>
		/// Defaults to an empty string, so ItemPath is never null for the parameterless or
		/// serialization constructors.
		/// </summary>
		private string _itemPath = "";

		/// <summary>
		/// 
		/// </summary>
		public BackupOperationException()
		{}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="message"></param>
		/// <param name="itemPath"></param>
		public BackupOperationException(string message, string itemPath) : base (message)
		{
			_itemPath = itemPath;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="message"></param>
		/// <param name="itemPath"></param>
		/// <param name="inner"></param>
		public BackupOperationException (string message, string itemPath, Exception inner) : base (message, inner)
		{
			_itemPath = itemPath;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		protected BackupOperationException( SerializationInfo info, StreamingContext context) : base(info, context)
		{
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
	}

}
