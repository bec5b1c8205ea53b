/*
 * Enumerates the subfolders directly under one mailbox folder URL as MailBoxFolder objects, and
 * looks up a single child folder by relative path. Each enumeration opens an ExOLEDB connection
 * with the session credentials, queries for entries whose DAV:isfolder is true, and rebuilds the
 * list. Query errors are rethrown as a plain Exception carrying the original text.
 */
namespace ExchangeBackup
{
	using System;
	using System.Collections;
	using CDO;
	using ADODB;
	using System.DirectoryServices;
	using System.Runtime.InteropServices;
	using Microsoft.ApplicationBlocks.ExceptionManagement;

	/// <summary>
	/// Summary description for MailBoxFolders.
	/// </summary>
	public class MailBoxFolders : IDirectories
	{
		private ArrayList _items;
		private string _path;
		private Session _session;
		private IDirectory _parent;

		/// <summary>
		/// 实质是从Root文件夹存储结构中分解而来
		/// </summary>
		/// <param name="path"></param>
		/// <param name="session"></param>
		public MailBoxFolders(string path, Session session, IDirectory parent)
		{
			_path = path;
			_session = session;
			_parent =  parent;
		}


		/// <summary>
		/// 
		/// </summary>
		public int Count
		{
			get
			{
				return 0;
			}
		}


		/// <summary>
		/// 
		/// </summary>
		public IDirectory this[string path]
		{
			get
			{
				// The relative path is appended to _path directly, so _path needs a trailing '/';
				// the result is a PublicFolder only when the item is a collection, otherwise
				// InvalidCastException is thrown.
				string itemPath = _path + path;

				CDO.IItem item= new CDO.ItemClass();
				CDO.IDataSource idsr= (CDO.IDataSource) item;
				idsr.Open(itemPath, null,
					ADODB.ConnectModeEnum.adModeRead, 
					ADODB.RecordCreateOptionsEnum.adOpenIfExists,
					ADODB.RecordOpenOptionsEnum.adOpenSource, _session.User, _session.Password);

				if (item.IsCollection == true)
				{
					return new PublicFolder(itemPath, _session, _parent);
				}
				else
				{
					throw new InvalidCastException(itemPath + " is not a folder");
				}
			}
		}

		/// <summary>
		/// 
		/// </summary>
		public IDirectory Parent
		{
			get
			{
				return _parent;
			}
		}

		

		/// <summary>
		/// 
		/// </summary>
		/// <returns></returns>
		public IEnumerator GetEnumerator()
		{
			FillFolders();
			return _items.GetEnumerator();
		}


		/// <summary>
		/// 
		/// </summary>
		private void FillFolders()
		{
			string path = _path;
			// The connection URL drops a trailing slash, while the query's FROM clause uses _path
			// as given.
			if (path.EndsWith("/"))
				path = path.Substring(0, path.Length-1);

			ADODB.Connection conn = new ADODB.ConnectionClass();
			ADODB.Recordset rs = new ADODB.RecordsetClass();

			try
			{
				conn.Provider = "ExoleDb.DataSource";
				conn.Open(path, _session.User, _session.Password, 0);

				_items = new System.Collections.ArrayList();

				string sql = "";
				sql += " SELECT \"DAV:href\"";
				sql += " FROM \"" + _path + "\"";
				sql += " WHERE \"DAV:isfolder\" = true";
				rs.Open(sql, (object)conn, ADODB.CursorTypeEnum.adOpenForwardOnly,
					ADODB.LockTypeEnum.adLockUnspecified, 0);

				if (!rs.EOF)
				{
					rs.MoveFirst();

					while (!rs.EOF)
					{
						// Each child href gets a trailing slash, the form that the indexer expects
						// of a base path.
						MailBoxFolder pf = new MailBoxFolder(rs.Fields[(object) 0].Value + "/", _session, _parent);
						_items.Add(pf);
						rs.MoveNext();
					}
				}
			}
			catch (Exception e)
			{
				_items.Clear();
				throw new Exception(e.ToString());
			}
			finally
			{
				if (Convert.ToInt32(ADODB.ObjectStateEnum.adStateOpen) == conn.State)
				{
					conn.Close();
				}

				if (Convert.ToInt32(ADODB.ObjectStateEnum.adStateOpen) == rs.State)
				{
					rs.Close();
				}


				Marshal.ReleaseComObject(conn);
				Marshal.ReleaseComObject(rs);
			}
		}
	}
}
