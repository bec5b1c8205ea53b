/*
 * Restores one mailbox folder's items from backup files into the store through ExOLEDB. Init
 * derives the folder URL from the metadata href, and Restore, DirectoryExist and CreateDirectory
 * all use that URL, so Init must run first. Restore opens an ADO connection on the URL, deletes
 * the folder's visible items in Overwrite mode, then saves each *.item.rbexag file back as an
 * item. It reports failures through RestoreItemFailed rather than throwing. CreateDirectory
 * creates the folder as a collection and copies a few metadata properties onto it.
 */
namespace ExchangeBackup
{
	using System;
	using System.IO;
	using System.Runtime.InteropServices;
	using Microsoft.ApplicationBlocks.ExceptionManagement;

	/// <summary>
	/// Summary description for MailBoxFolderRestorer.
	/// </summary>
	public class MailBoxFolderRestorer : IRestorer
	{
		private Session _session;
		private Metadata _metadata;
		private string _backupPath;
		private string _folderPath;


		public MailBoxFolderRestorer()
		{

		}

		/// <summary>
		/// 
		/// </summary>
		public event RestorerItemFailedEventHandler RestoreItemFailed;

		/// <summary>
		/// 
		/// </summary>
		/// <param name="e"></param>
		protected void OnItemFailed(RestorerItemFailedEventArgs e)
		{
			if(null != RestoreItemFailed)
			{
				RestoreItemFailed(this, e);
			}
		}


		/// <summary>
		/// 
		/// </summary>
		/// <param name="backupPath"></param>
		/// <param name="metadata"></param>
		/// <param name="session"></param>
		public void Init(string backupPath, Metadata metadata, Session session)
		{
			_backupPath = backupPath;
			_metadata = metadata;
			_session = session;

			_folderPath = "";
			// Href must contain a '/' so that element 1 exists after the split.
			string tmpPath = _metadata.Href;

			//\\<SERVER>\<FOLDER>\<MAILBOX_ALIAS@DOMAIN>\<in_MAILBOX_PATH>
			string[] tmpPathes = tmpPath.Split('/');
			// Example: href "/a@d/Inbox" splits into "", "a@d", "Inbox"; the domain becomes d,
			// element 1 becomes a, and joining from index 1 gives the backofficestorage URL ending
			// in d/MBX/a/Inbox.
			if(tmpPathes[1].IndexOf("@")>0)
			{
				string tmpDomain = tmpPathes[1].Substring(tmpPathes[1].IndexOf("@")+1);
				tmpPathes[1]= tmpPathes[1].Substring(0,tmpPathes[1].IndexOf("@"));
				_folderPath = string.Format("file://./backofficestorage/{0}/MBX/{1}",
					tmpDomain, string.Join("/",tmpPathes,1,tmpPathes.Length-1));
			}
			else
				_folderPath = _session.MailBoxStorePath + _metadata.Href;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="mode"></param>
		public void Restore(RestoreMode mode)
		{
			ADODB.Connection conn = new ADODB.ConnectionClass();

			try
			{
				conn.Provider = "ExoleDb.DataSource";
				conn.Open(_folderPath,
					_session.User,
					_session.Password, 0);

				// Overwrite mode first deletes every non-hidden entry in the folder; errors here
				// only go to debug output, and the restore continues.
				if(RestoreMode.Overwrite == mode)
				{
					ADODB.Recordset delRs = new ADODB.RecordsetClass();
					try
					{
						string sql = "";
						sql += " SELECT \"DAV:href\"";
						sql += " FROM \"" + _folderPath + "\"";
						sql += " WHERE \"DAV:ishidden\" = False";

						delRs.Open(sql, (object)conn, ADODB.CursorTypeEnum.adOpenForwardOnly,
							ADODB.LockTypeEnum.adLockOptimistic, 0);

						ADODB.Record parentRecord =new ADODB.RecordClass();
						parentRecord.Open(_folderPath, conn, ADODB.ConnectModeEnum.adModeReadWrite,
							ADODB.RecordCreateOptionsEnum.adFailIfNotExists, 
							ADODB.RecordOpenOptionsEnum.adOpenSource, null, null);

						if(!delRs.EOF)
						{
							delRs.MoveFirst();
							while(!delRs.EOF)
							{	
								delRs.Delete(ADODB.AffectEnum.adAffectCurrent);
								delRs.MoveNext();
							}
						}
					}
					catch(Exception e)
					{
						System.Diagnostics.Debug.WriteLine(e.Message);
					}
					finally
					{
						Marshal.ReleaseComObject(delRs);
					}
				}

				CDO.IFolder folder = new CDO.FolderClass();
				string[] pathes = Directory.GetFiles(_backupPath,"*.item.rbexag");
				// Sorting fixes the restore order to file-name order, since GetFiles guarantees
				// none.
				Array.Sort(pathes);
				foreach(string path in pathes)
				{
					string _itemName = path.Substring(path.LastIndexOf("\\")+1);
					// Strips the 12-character ".item.rbexag" suffix to get the stored item name;
					// the metadata file shares the folder and is skipped by name, ignoring case.
					_itemName = _itemName.Substring(0, _itemName.Length-12);
					if (0 == string.Compare(Configuration.MetaDataFileName, _itemName, true))
						continue;
					CDO.IDataSource dataSource = null;
					string itemPath = _folderPath + "/" + _itemName;
					// In Append mode, an item that already opens at the target URL is kept and its
					// backup file skipped; if it fails to open, the item is restored.
					if (mode == RestoreMode.Append)
					{
						CDO.IItem item = null;
						try
						{
							item = new CDO.ItemClass();
							item.DataSource.Open(itemPath, conn,
								ADODB.ConnectModeEnum.adModeRead,
								ADODB.RecordCreateOptionsEnum.adFailIfNotExists,
								ADODB.RecordOpenOptionsEnum.adOpenSource,
								null, // username
								null); // password

							continue;
						}
						catch
						{
						}
						finally
						{
							if (null != item)
							{
								Marshal.ReleaseComObject(item);
							}
						}
					}
					try
					{
						//restore item			
						dataSource = RestoreManager.RestoreItem(System.IO.File.OpenRead(path));

						// adCreateOverwrite replaces any item already at itemPath.
						dataSource.SaveTo(itemPath, conn,
							ADODB.ConnectModeEnum.adModeWrite,
							ADODB.RecordCreateOptionsEnum.adCreateOverwrite,
							ADODB.RecordOpenOptionsEnum.adOpenSource, null, null);
						// Group items also get their member list written over WebDAV, using the
						// dlmembers value read from the metadata in the same backup file.
						if (((CDO.IItem)dataSource).ContentClass == "urn:content-classes:group")
						{
						  WebDavProp p=new WebDavProp(itemPath,new System.Net.NetworkCredential(_session.User,_session.Password,_session.Domain));
                          Metadata source = RestoreManager.GetMetadataFromZip(System.IO.File.OpenRead(path));
				
                          string propertyValue = source.GetProperty("http://schemas.microsoft.com/mapi/dlmembers");
						  p.SetResponseXml(itemPath,"dlmembers",propertyValue);
						}
					}
					catch (Exception e2)
					{
						// A failed item is reported by its file-derived name, and the loop moves
						// on to the next file.
						RestorerItemFailedEventArgs failedEventArgs = new RestorerItemFailedEventArgs(
							_itemName, e2);
						OnItemFailed(failedEventArgs);
					}
					finally
					{
						if (null != dataSource)
						{
							Marshal.ReleaseComObject(dataSource);
						}
					}
				}
			}
			catch (Exception e)
			{
				// A failure to connect or list files is reported once with the folder URL instead
				// of being thrown.
				RestorerItemFailedEventArgs failedEventArgs = new RestorerItemFailedEventArgs(
					_folderPath, e);
				OnItemFailed(failedEventArgs);
			}
			finally
			{
				// The connection is closed only if it actually opened, and its COM reference is
				// always released.
				if(Convert.ToInt32(ADODB.ObjectStateEnum.adStateOpen) == conn.State)
					conn.Close();
				Marshal.ReleaseComObject(conn);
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

		/// <summary>
		/// 
		/// </summary>
		/// <returns></returns>
		public bool DirectoryExist()
		{
			CDO.Folder folder = new CDO.FolderClass();
			try
			{
				// Opening the folder read-only is the existence test: access denied is rethrown as
				// DirectoryOpenException, and any other COM error means the folder is absent.
				folder.DataSource.Open(_folderPath,
					null,
					ADODB.ConnectModeEnum.adModeRead,
					ADODB.RecordCreateOptionsEnum.adFailIfNotExists,
					ADODB.RecordOpenOptionsEnum.adOpenSource,
					_session.User, // username
					_session.Password); // password
			}
			catch (UnauthorizedAccessException ua)
			{
				throw new DirectoryOpenException("Failed to open directory: AccessDenied", _folderPath, ua);
			}
			catch (System.Runtime.InteropServices.COMException)
			{
				return false;
			}
			finally
			{
				Marshal.ReleaseComObject(folder);
			}

			return true;
		}

		/// <summary>
		/// 
		/// </summary>
		public void CreateDirectory()
		{
			ADODB.Connection connection = new ADODB.ConnectionClass();
			ADODB.Record folder = new ADODB.RecordClass();
			try
			{
				connection.Provider = "ExoleDb.DataSource";
				connection.Open(_folderPath, _session.User, _session.Password, 0);

				// adCreateCollection creates the folder at _folderPath as a collection rather than
				// as an item.
				folder.Open(_folderPath, connection,
						ADODB.ConnectModeEnum.adModeReadWrite,
						ADODB.RecordCreateOptionsEnum.adCreateCollection,
						ADODB.RecordOpenOptionsEnum.adOpenSource,
						null, // username
						null); // password

				MetadataProperty[] properties = _metadata.Properties;
				for (int i = 0; i < properties.Length; i++)
				{
					MetadataProperty p = properties[i];
					// Only content class, comment, a true hidden flag and the Outlook folder class
					// are copied; all other properties, listed or not, are ignored.
					switch (p.Name)
					{
						case  "DAV:getcontenttype":
						case  "DAV:resourcetype":
						case  "DAV:iscollection":
						case  "DAV:isreadonly":
						case  "DAV:isstructereddocument":
						case  "DAV:path":
						case  "DAV:displayname":
						case  "DAV:getlastmodified":
						case  "DAV:isroot":
						case  "DAV:title":
						case  "DAV:supportedlocks":
						case  "DAV:getetag":
						case  "DAV:getcontentlanguage":
						case  "DAV:getcontentlength":
						case  "DAV:creationdate":
						case  "urn:schemas:mailheader:content-type":
						case  "urn:schemas:httpmail:conversationindex":
						case  "urn:schemas:httpmail:subject":
						case  "urn:schemas:httpmail:read":
						case  "urn:schemas:httpmail:normalizedsubject":
						case  "urn:schemas:httpmail:messageid":
						case  "urn:schemas:httpmail:textdescription":
						case  "urn:schemas:httpmail:flagcompleted":
						case  "urn:schemas:httpmail:flagstatus":
						case  "urn:schemas:httpmail:inreplyto":
						case  "urn:schemas:httpmail:from":

							break;
						case "DAV:contentclass":
						{
							folder.Fields["DAV:contentclass"].Value = p.Value;
							break;
						}
						case "DAV:comment":
						{
							folder.Fields["DAV:comment"].Value = p.Value;
							break;
						}
						case "DAV:ishidden":
						{
							// Hidden is only ever set to true; a false value leaves the new
							// folder's default.
							if (Convert.ToBoolean(p.Value))
								folder.Fields["DAV:ishidden"].Value = true;
							break;
						}
						case "http://schemas.microsoft.com/exchange/outlookfolderclass":
							folder.Fields[p.Name].Value = p.Value;
							break;
						default:
							break;
					}
				}
				// All field changes are committed in one Update; any failure above is wrapped in
				// RestorerCreateDirectoryException with the folder URL.
				folder.Fields.Update();
			}
			catch (Exception e)
			{
				throw new RestorerCreateDirectoryException(
					"Failed to create MailBoxFolder", _folderPath, e);
			}
			finally
			{
				if (Convert.ToInt32(ADODB.ObjectStateEnum.adStateOpen) == connection.State)
					connection.Close();

				if (Convert.ToInt32(ADODB.ObjectStateEnum.adStateOpen) == Convert.ToInt32(folder.State))
					folder.Close();

				Marshal.ReleaseComObject(connection);
				Marshal.ReleaseComObject(folder);
			}
		}
	}
}
