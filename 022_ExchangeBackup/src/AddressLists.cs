/*
 * Lists the address-book containers directly below a directory path as AddressList objects that
 * share this session and parent. Each enumeration binds to the path with the session's user and
 * password under secure authentication. It then rebuilds the list from scratch, keeping only
 * children whose schema class is addressBookContainer. The path indexer returns null.
 */
namespace ExchangeBackup
{
using System.Collections;
using System.DirectoryServices;

/// <summary>
/// Summary description for AddressLists.
/// </summary>
public class AddressLists : IDirectories
{
	/// <summary>
	/// Rebuilt on every GetEnumerator call, and null until the first enumeration.
	/// </summary>
	private ArrayList _items;
	private string _path;
	private Session _session;
	private IDirectory _parent;

	/// <summary>
	/// 
	/// </summary>
	/// <param name="path"></param>
	/// <param name="session"></param>
	public AddressLists(string path, Session session, IDirectory parent)
	{
		_path = path;
		_session = session;
		_parent = parent;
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
		_items = new System.Collections.ArrayList();
		DirectoryEntry entry = new DirectoryEntry(
			_path,
			_session.User,
			_session.Password,
			AuthenticationTypes.Secure);

		foreach (DirectoryEntry de in entry.Children)
		{
			if ("addressBookContainer" == de.SchemaClassName)
			{
				_items.Add(new AddressList(de.Path, _session, _parent));
			}
		}
		entry.Close();
	}
}
}
