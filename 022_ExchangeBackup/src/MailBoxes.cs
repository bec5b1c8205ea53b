/*
 * Lists every Active Directory user with a homeMDB value as a MailBox, searching from the
 * session's directory object. Each enumeration rebuilds the list. The registry AllowMultiple
 * setting, reloaded for every user, decides whether the mailbox is built from the mail attribute
 * alone or from the user principal name. Users whose processing throws, or whose MailBox has a
 * null Email, are left out.
 */
namespace ExchangeBackup
{
	using System;
	using System.Collections;
	using System.DirectoryServices;

	/// <summary>
	/// Summary description for MailBoxes.
	/// </summary>
	public class MailBoxes : IDirectories
	{
		private ArrayList _items;
		private string _path;
		private Session _session;
		private IDirectory _parent;

		/// <summary>
		/// 
		/// </summary>
		/// <param name="session"></param>
		public MailBoxes(Session session)
		{
			_session = session;
		}
		/// <summary>
		/// 
		/// </summary>
		public IDirectory this[string path]
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		public IDirectory Parent
		{
			get
			{
				return null;
			}
		}

		

		/// <summary>
		/// 
		/// </summary>
		/// <returns></returns>
		public IEnumerator GetEnumerator()
		{
			FillMailBoxes();
			return _items.GetEnumerator();
		}


		/// <summary>
		/// 
		/// </summary>
		private void FillMailBoxes()
		{
			Logger.WriteLog("MailBox.cs FillMailBoxes()", 0);

			_items = new ArrayList();

			MailBox mailbox;

			ArrayList a = new ArrayList();

			DirectoryEntry root =  _session.ActiveDirectoryObject;
			DirectorySearcher searcher = new DirectorySearcher();
			searcher.SearchRoot = root;
			searcher.Filter = "(&(objectClass=user)(homeMDB=*))";

			SearchResultCollection resultCol = searcher.FindAll();

			foreach (SearchResult searchResult in resultCol)
			{
				try
				{
					Logger.LoadRegistry();
					string address = "";
					address = GetProperty(searchResult, "mail");
					mailbox = new MailBox(address, _session, null);

			
					// 当RBS中已经备份了一个常规账号的前提下，当AllowMultiple/Past1为真时（同时备份共享账号），列出邮件账户
					if (Logger.bAllowMultiple)
					{
						// With AllowMultiple true, the first MailBox is replaced by one built from
						// userPrincipalName, with the mail attribute passed as its second
						// argument.
						address = GetProperty(searchResult, "userprincipalname");
						//the user principal uses the format 'account_name'@'domain'. However you need to list the account_name using the format 'account_name'@'host_name'.
						string domain = GetProperty(searchResult, "mail");
						mailbox = new MailBox(address, domain, _session, null);
					}

					if (null != mailbox.Email) //example: a@%first-exchangeorganization%.com
						_items.Add(mailbox);
				}
				catch (Exception ex)
				{
				}
			}
		}


		/// <summary>
		/// 
		/// </summary>
		/// <param name="searchResult"></param>
		/// <param name="PropertyName"></param>
		/// <returns></returns>
		private static string GetProperty(SearchResult searchResult,string PropertyName)
		{
			// Returns the first value of the property, or an empty string when the result lacks
			// it, so a missing attribute does not throw here.
			if (searchResult.Properties.Contains(PropertyName))
			{
				return searchResult.Properties[PropertyName][0].ToString();
			}
			else
			{
				return string.Empty;
			}
		}
	}
}
