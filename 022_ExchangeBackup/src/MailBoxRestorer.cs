/*
 * Recreates a user's mailbox. DirectoryExist checks Active Directory for a user with the href's
 * mail address. CreateDirectory creates the mailbox on the session's home mailbox database, fixes
 * the mail attribute and waits until the mailbox folder URL opens. Init stores the href, session
 * and backup path these read, so it must run first. Restore does nothing.
 */
namespace ExchangeBackup
{
	using System;
	using System.Web.Mail;
	using System.DirectoryServices;
	using System.Runtime.InteropServices;
	using System.Threading;
	using Microsoft.ApplicationBlocks.ExceptionManagement;
	using CDO;
	using CDOEXM;
	using Microsoft.Win32;
	/// <summary>
	/// Summary description for MailBoxRestorer.
	/// </summary>
	public class MailBoxRestorer : IRestorer
	{
		private Session _session;
		private Metadata _metadata;
		private string _BackupPath;


		public MailBoxRestorer()
		{
            
		}
		/// <summary>
		/// 
		/// </summary>
		public event RestorerItemFailedEventHandler RestoreItemFailed;

		/// <summary>
		/// 
		/// </summary>
		/// <param name="mode"></param>
		public void Restore(RestoreMode mode)
		{
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="backupPath"></param>
		/// <param name="metadata"></param>
		/// <param name="session"></param>
		public void Init(string backupPath, Metadata metadata, Session session)
		{

			_session = session;
			_metadata = metadata;
			_BackupPath = backupPath;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <returns></returns>
		public bool DirectoryExist()
		{
			DirectorySearcher ds = new DirectorySearcher();
			ds.SearchRoot = _session.ActiveDirectoryObject;
            
			string email = _metadata.Href;
			try
			{
				Logger.WriteLog("MailBoxRestorer.cs DirectoryExist() email: " + email, 0);
			}
			catch (Exception ex)
			{
			}

			// A bare alias gets the session domain appended, so "a" is searched as "a@" plus
			// Domain.
			if(email.IndexOf("@")<0)
			{
				email += "@" + _session.Domain;
			}
			try
			{
				Logger.WriteLog("MailBoxRestorer.cs DirectoryExist() email1: " + email, 0);
			}
			catch (Exception ex)
			{
			}
			// Escaping makes backslash, asterisk, parentheses and NUL match literally instead of
			// being read as LDAP filter syntax.
			ds.Filter = string.Format("(&(objectClass=user)(mail={0}))", EscapeLdapFilterValue(email));
			SearchResult result = ds.FindOne();

			if (result != null)
				return true;
			return false;
		}

		/// <summary>
		/// 
		/// </summary>
		public void CreateDirectory()
		{
			try
			{
				Logger.WriteLog("MailBoxRestorer.cs CreateDirectory()", 0);
			}
			catch (Exception ex)
			{
			}

			//find user in ad

			DirectorySearcher ds = new DirectorySearcher();
			ds.SearchRoot = _session.ActiveDirectoryObject;
			// The user is found by the name property from the backup metadata; no match stops
			// creation with an exception.
			ds.Filter = string.Format("(&(objectClass=user)(name={0}))", EscapeLdapFilterValue(_metadata.GetProperty("name")));
			SearchResult sr = ds.FindOne();
			if (sr == null)
				throw new RestorerCreateDirectoryException("Can't create malbox, because user" + _metadata.GetProperty("name") + " not exist", "MailBox");

			DirectoryEntry de = sr.GetDirectoryEntry();

			//cretae "homeMDB"
			IMailboxStore mailboxStore = (IMailboxStore)de.NativeObject;
			// The mailbox is created on HomeMDB through CDOEXM before the mail attribute is
			// changed and committed.
			mailboxStore.CreateMailbox(_session.HomeMDB);

			string mailNickName ;
			string domain;
			string mailboxPath;
			//将email属性设置正确的值
			//同时计算mailboxPath
			if(_metadata.Href.IndexOf("@")>0)
			{
				mailNickName = _metadata.Href.Substring(0, _metadata.Href.IndexOf("@"));
				domain = _metadata.Href.Substring(_metadata.Href.IndexOf("@")+1);
				mailboxPath = string.Format("file://backofficestorage/{0}/MBX/{1}/", domain, mailNickName);
				try
				{
					Logger.WriteLog("MailBoxRestorer.cs CreateDirectory() mailNickName: " + mailNickName, 0);
					Logger.WriteLog("MailBoxRestorer.cs CreateDirectory() domain: " + domain, 0);
					Logger.WriteLog("MailBoxRestorer.cs CreateDirectory() mailboxPath: " + mailboxPath, 0);
				}
				catch (Exception ex)
				{
				}
			}
			else
			{
				mailNickName = _metadata.Href;
				domain = _session.Domain;
				mailboxPath = _session.MailBoxStorePath + "/" + _metadata.Href + "/";
				try
				{
					Logger.WriteLog("MailBoxRestorer.cs CreateDirectory() mailNickName1: " + mailNickName, 0);
					Logger.WriteLog("MailBoxRestorer.cs CreateDirectory() domain1: " + domain, 0);
					Logger.WriteLog("MailBoxRestorer.cs CreateDirectory() mailboxPath1: " + mailboxPath, 0);
				}
				catch (Exception ex)
				{
				}
			}
			de.Properties["mail"].Value = mailNickName + "@" + domain;
			de.CommitChanges();

			// Both values are reread from the committed entry, so the test message goes to the
			// address the directory now holds.
			mailNickName = de.Properties["mailnickname"].Value.ToString();
			string email = de.Properties["mail"].Value.ToString();
			try
			{
				Logger.WriteLog("MailBoxRestorer.cs CreateDirectory() email: " + email, 0);
			}
			catch (Exception ex)
			{
			}

			de.Close();

			SmtpMail.SmtpServer = Environment.MachineName;
			MailMessage msg = new MailMessage();
			msg.From = _session.User + "@" + _session.Domain;
			msg.To = email;
			msg.Subject = "test message";
			msg.Fields.Add("http://schemas.microsoft.com/cdo/configuration/smtpauthenticate", "1");
			msg.Fields.Add("http://schemas.microsoft.com/cdo/configuration/sendusername", _session.User);
			msg.Fields.Add("http://schemas.microsoft.com/cdo/configuration/sendpassword", _session.Password);

			//发送邮件，保证目录被创建
			bool isDirCreated = false;
			// Six retries allow seven attempts, each sending a message, waiting 30 seconds and
			// opening mailboxPath, so about 210 seconds can pass before
			// RestorerCreateDirectoryException.
			int retryCount = 6;
			while (!isDirCreated)
			{
				CDO.IFolder folder = new CDO.FolderClass();
				try
				{
					SmtpMail.Send(msg);
					Thread.Sleep(30000);

					folder.DataSource.Open(mailboxPath,
						null,
						ADODB.ConnectModeEnum.adModeRead,
						ADODB.RecordCreateOptionsEnum.adFailIfNotExists,
						ADODB.RecordOpenOptionsEnum.adOpenSource,
						_session.User, // username
						_session.Password); // password

					isDirCreated = true;
				}
				catch (Exception e)
				{
					if (--retryCount < 0)
						throw new RestorerCreateDirectoryException("Failed to create mailbox.Timeout", "mailboxPath", e);
				}
				finally
				{
					Marshal.ReleaseComObject(folder);
				}
			}
		}

		/// <summary>
		/// 
		/// </summary>
		public Metadata Metadata
		{
			get
			{
				return _metadata;
			}
		}

		private static string EscapeLdapFilterValue(string value)
		{
			if (value == null)
				return value;
			// Backslash is replaced first so the backslashes added by the later replacements are
			// not escaped again; null passes through unchanged.
			return value.Replace("\\", "\\5c").Replace("*", "\\2a").Replace("(", "\\28").Replace(")", "\\29").Replace("\0", "\\00");
		}

	}
}
