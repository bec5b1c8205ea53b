namespace ExchangeBackup
{
	using System;
	using System.Runtime.Serialization;
	using Microsoft.ApplicationBlocks.ExceptionManagement;

	/// <summary>
	/// 
	/// </summary>
	public class BackupException : BaseApplicationException
	{
		/// <summary>
		/// 
		/// </summary>
		public BackupException()
		{}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="message"></param>
		public BackupException(string message) : base (message)
		{
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="message"></param>
		/// <param name="inner"></param>
		public BackupException (string message, Exception inner) : base (message, inner)
		{
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		protected BackupException( SerializationInfo info, StreamingContext context) : base(info, context)
		{

		}
	}

}
