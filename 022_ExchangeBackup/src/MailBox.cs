using System;
using System.Collections;
using System.DirectoryServices;
using System.Runtime.InteropServices;
using ADODB;
using CDO;
using ExchangeBackup;

namespace ExchangeBackup
{
	/// <summary>
	/// Represents MailBox
	/// </summary>
	public class MailBox : IDirectory
	{
		private string _path;
		private string _name;
		private string _email;
		private string _userprincipalname;
		private bool _isOpened;
		private Session _session;
		private CDO.PersonClass _person;
		private IDirectory _parent;
		private Metadata _metadata;

		/// <summary>
		/// Constructs a new instance of MailBox class
		/// </summary>
		/// <param name="email">Email of the mailBox</param>
		/// <param name="session">Connection to the exchange server</param>
		/// <param name="parent">Parent do not use yet</param>
		/// <exception cref="System.ArgumentNullException">Occurs when some arguments are invalid</exception>
		public MailBox(string email, Session session, IDirectory parent)
		{
			if (email == null)
				throw new ArgumentNullException("email");
			if (session == null)
				throw new ArgumentNullException("session");
			if (!session.IsOpened)
				throw new ArgumentException("Session is not opened", "session");

			if (email.IndexOf("@") > 0)
			{
				_path = null;
				_email = email;
				_name = email.Substring(0, email.IndexOf("@"));
				_session = session;
				_parent = parent;
			}
			else
			{
				_name = null;
				_email = null;
			}
		}
		public MailBox(string email, string userprincipal, Session session, IDirectory parent)
		{
			Logger.WriteLog("MailBox.cs MailBox() email: " + email, (int)Logger.LogLevel.ERROR);
			Logger.WriteLog("MailBox.cs MailBox() userprincipal: " + userprincipal, (int)Logger.LogLevel.ERROR);
			if (email == null)
				throw new ArgumentNullException("email");
			if (session == null)
				throw new ArgumentNullException("session");
			if (!session.IsOpened)
				throw new ArgumentException("Session is not opened", "session");

			if (email.IndexOf("@") > 0)
			{
				_path = null;
				_email = email;
				_userprincipalname = userprincipal;
				
				_name = email.Substring(0, email.IndexOf("@"));
				_session = session;
				_parent = parent;
			}
			else
			{
				_name = null;
				_email = null;
			}
		}
		/// <summary>
		/// Open connection to the mailBox
		/// </summary>
		/// <exception cref="DirectoryOpenException">Occurs when domain with specified name is not found in Active Directory</exception>
		public void Open()
		{
			Logger.WriteLog("MailBox.cs Open(): " , (int)Logger.LogLevel.ERROR);
			
			_person = new CDO.PersonClass();
			CDO.IDataSource dataSource = _person;
			try
			{
				Logger.LoadRegistry();
				Logger.WriteLog("MailBox.cs Open() AllowMultiple: " + Logger.bAllowMultiple, (int)Logger.LogLevel.ERROR);
				// When multiple mailboxes are allowed, the mailbox is resolved by user principal
				// name. _email is overwritten permanently, which changes Email, Href and the mail
				// filter in FillMetadata. With the first constructor the principal name is null.
				if (Logger.bAllowMultiple)
				{
					Logger.WriteLog("MailBox.cs Open(): _email: " + _email, (int)Logger.LogLevel.ERROR);
					Logger.WriteLog("MailBox.cs Open(): _userprincipalname: " + _userprincipalname, (int)Logger.LogLevel.ERROR);
					_email = _userprincipalname;
					Logger.WriteLog("MailBox.cs Open(): correct email: " + _email, (int)Logger.LogLevel.ERROR);
				}
				dataSource.Open("MAILTO:" + _email, null, ADODB.ConnectModeEnum.adModeRead, ADODB.RecordCreateOptionsEnum.adFailIfNotExists, ADODB.RecordOpenOptionsEnum.adOpenSource, "", "");
				_path = _person.BaseFolder;
				// If there is no base folder, the path is the root folder minus its last segment,
				// e.g. "a/b/c" gives "a/b". A root folder with no '/' leaves the path empty.
				if (_path == "")
				{
					string tempPath = _person.RootFolder;
					int lastSegStart = tempPath.LastIndexOf("/");
					if (lastSegStart >= 0)
					{
						_path = tempPath.Substring(0, lastSegStart);
					}
				}
				FillMetadata();
				
				// Set only after the metadata is filled, so a mailbox missing from Active
				// Directory stays unopened and GetDirectories throws.
				_isOpened = true;
			}
			catch (Exception e)
			{
				throw new DirectoryOpenException("Failed to open mailbox:" + e.ToString(), _email, e);
			}
			finally
			{
				// The COM objects are released whether or not opening succeeded, so _person must
				// not be used after Open returns.
				Marshal.ReleaseComObject(_person);
				Marshal.ReleaseComObject(dataSource);
			}

		}
		/// <summary>
		/// Gets child directories of the MailBox
		/// </summary>
		public IDirectories GetDirectories()
		{
			if (!_isOpened)
				throw new DirectoryNotOpenException("Mailbox is not opened", _email);
			return new MailBoxFolders(_path, _session, this);
		}
		/// <summary>
		/// Returns a parent of the MailBox
		/// </summary>
		public IDirectory Parent { get { return _parent; } }
		/// <summary>
		/// Gets a path to the mailBox
		/// </summary>
		public string Path { get { return _path; } }
		/// <summary>
		/// Gets a name of the mailBox
		/// </summary>
		public string Name { get { return _name; } }
		/// <summary>
		/// Returns the email od the Person
		/// </summary>
		public string Email { get { return _email; } }
		/// <summary>
		/// Gets a current Exchange server session
		/// </summary>
		public ExchangeBackup.Session Session { get { return _session; } }
		/// <summary>
		/// Gets a meta data of the mailBox
		/// </summary>
		public Metadata Metadata
		{
			get
			{
				return _metadata;
			}
		}

		private void FillMetadata()
		{
			DirectorySearcher query = new DirectorySearcher();
			query.SearchRoot = _session.ActiveDirectoryObject;

			_metadata = new Metadata();
			if (_parent != null)
			{
				_metadata.Parent = _parent.Metadata;
			}
			_metadata.ContentType = "MailBox";
			if (0 == String.Compare(_email.Substring(_email.IndexOf("@") + 1), _session.Domain, true))
				_metadata.Href = _name;
			else _metadata.Href = _email;

			query.Filter = string.Format("(&(objectClass=user)(mail={0}))", _email);
			SearchResult result = query.FindOne();
			
			ArrayList propList = new ArrayList();
			if (null!= result)
			{
				foreach (DictionaryEntry entry in result.Properties)
				{
					// Only the first value of each multi-valued attribute is kept.
					propList.Add(new MetadataProperty(entry.Key.ToString(), ((ResultPropertyValueCollection)entry.Value)[0].ToString()));
				}
			}
			else
			{
				_metadata = null;
				throw new DirectoryOpenException("User with specified email in not found in Active Directory", _email,null);
			}
			_metadata.Properties = (MetadataProperty[])propList.ToArray(typeof(MetadataProperty));

		}
	}
}
