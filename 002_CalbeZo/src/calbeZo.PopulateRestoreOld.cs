/*
 * Builds a fully populated restore record from a partial one by looking up related rows in the
 * catalog database through the form's OleDb connection. It copies the incoming cRestore's fields,
 * then, depending on the patch type and the dependent-folder value, queries the Patch, FullCatalog
 * and LongPaths tables to find the base file entry and whether its patch file exists on disk. For
 * sets using the "SQL Server" plug-in it also reads and decrypts the instance credentials from
 * SetNames. All queries share one command object and reopen the connection when needed. Any
 * exception thrown during the lookups yields an empty cRestore marked with HasFullInformation 2
 * instead of propagating.
 */
using System;
using System.IO;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Resources;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Dart.PowerTCP.Ftp;
using Restore.UIControls;
using System.Data;

namespace CalbeZo
{
	public partial class calbeZo : CatalogForm
	{
		// NGrestoreUI and oleDB: declared in CatalogForm.cs (the copy that builds)

		/// <summary>
		/// Populate the restore object with information from the
		/// current record in the catalog.
		/// </summary>
		private Restore.UIControls.cRestore PopulateRestore_Old(
			Restore.UIControls.cRestore cRestCopy)
		{
			Restore.UIControls.Manager.WriteLog("CALLING PopulateRestore(cRestore)...");

			string sFileName;
			long lRcdID;
			long lSetNameID;
			DateTime dtDate;
			string sAttrib = "";
			int iStoreMethod = 0;
			string sStoreName;
			int iEncryptMethod = 0;
			string sSubFolder;
			string sFullPFolder;
			string sSqlQuery = "";
			string sExt = "";
			double dOrigSize = 0;
			double dPrepSize = 0;
			long lCount = 0;
			// Only the patch type 1 and type 2 lookups set this, so it stays false on the
			// dependent-folder path and for any other patch type.
			bool bBaseExists = false;
			string sBackupSetName = null;
			long lPathID = 0;
			// Catalog ID of the base row read from FullCatalog. It is matched against
			// Patch.CatalogID and passed to AddBaseInfo, and stays 0 when no base row is read.
			long lFileID = 0;
			// Set from the base row's LongpathID only when that row's Filename is null.
			long lLPathID = 0;
			string sTmpFileName;

			//Base file variables
			string sBaseExt = null;
			long lBaseSetNameID = 0;
			DateTime dtBaseDate = default(DateTime);
			string sBaseAttrib = null;
			int iBaseStoreMethod = 0;
			string sBaseStoreName = null;
			int iBaseEncryptMethod = 0;
			string sBaseSubFolder = null;
			double dBaseOrigSize = 0;
			double dBasePrepSize = 0;

			//Device variables
			string sOrigPath = null;
			string sPlugIn;
			long lPatchType;
			string sPatchFilePath = null;
			string sDependentPatchPath = null;
			string sFile;
			bool bFullDeviceName = false;
			bool bPatchExists = false;
			//SQL Server Variables
			string sSQLInstance = "";
			string sSQLUser = "";
			string sSQLPass = "";

			Restore.UIControls.cRestore cRet;

			// One command is reused for every query, so each reader must be closed before the next
			// CommandText is executed on the same connection.
			System.Data.OleDb.OleDbCommand oleCommand = new System.Data.OleDb.OleDbCommand();
			oleCommand.Connection = oleDB;

			bool bDependentFile = false;
			string sDependentFolder = null;

			try
			{
				// The result is a new cRestore built from these copied values plus the looked-up
				// base and patch data.
				lRcdID = cRestCopy.RcdID;
				bFullDeviceName = cRestCopy.bPathID;
				lPathID = cRestCopy.LPathID;
				sFileName = cRestCopy.FileName;
				sFile = cRestCopy.File;
				sExt = cRestCopy.Ext;
				lSetNameID = cRestCopy.SNID;
				dtDate = cRestCopy.DateStamp;
				sAttrib = cRestCopy.Attrib;
				iStoreMethod = cRestCopy.StoreMethod;
				sStoreName = cRestCopy.StoreName;
				iEncryptMethod = cRestCopy.EncryptMethod;
				sSubFolder = cRestCopy.SubFolder;
				dOrigSize = cRestCopy.OrigSize;
				dPrepSize = cRestCopy.PrepSize;
				lPatchType = cRestCopy.PatchType;
				sPlugIn = cRestCopy.PlugIn;
				sDependentFolder = cRestCopy.DependentFolder;
				sFullPFolder = cRestCopy.FullPFolder;
				bPatchExists = cRestCopy.bPatchExists;

				//If a file only, file selected.
				if (lPatchType == 1)
				{
					// Names longer than 255 characters are cut to their first 250, so a
					// 300-character name is queried by its first 250 characters, while a
					// 255-character name is used whole.
					if (sFileName.Length > 255)
					{
						sTmpFileName = sFileName.Substring(0, 250);
					}
					else
					{
						sTmpFileName = sFileName;
					}

					// Single quotes are doubled so the name fits inside the SQL literal, for
					// example O'Brien becomes O''Brien. Only Patch rows with PatchStatus 0 in the
					// same set are considered.
					oleCommand.CommandText = "SELECT * FROM Patch WHERE FileName = '" +
						sTmpFileName.Replace("'", "''") + "' AND SetNameID = " + lSetNameID +
						" AND PatchStatus = 0";
					Restore.UIControls.Manager.WriteLog("QUERY 1 - " + oleCommand.CommandText);

					// The connection is opened only if it is not already open. On success the
					// method never closes it, so later queries and callers find it open.
					if (oleCommand.Connection.State != System.Data.ConnectionState.Open)
					{
						oleCommand.Connection.Open();
					}

					System.Data.OleDb.OleDbDataReader oreader = oleCommand.ExecuteReader();
					if (oreader.HasRows)
					{
						// Reading stops once a row matching the catalog ID has an existing patch
						// file, so a later row cannot reset bBaseExists.
						while (!bBaseExists && oreader.Read())
						{
							if (lRcdID == oreader.GetInt32(oreader.GetOrdinal("CatalogID")))
							{
								// The candidate patch file path joins the folder returned by
								// getPatchRefPath with the row's BasePatchName, and bBaseExists
								// records whether that file is present on disk.
								sPatchFilePath = NGrestoreUI.AppendBS(getPatchRefPath()) + oreader.GetString(oreader.GetOrdinal("BasePatchName"));
								if (System.IO.File.Exists(sPatchFilePath))
								{
									bBaseExists = true;
								}
								else
								{
									bBaseExists = false;
								}
							}
							else
							{
								bBaseExists = false;
							}
						}
					}
					else
					{
						bBaseExists = false;
					}

					oreader.Close();
				}

				// Patch type 2 searches FullCatalog for the newest earlier entry of the same file
				// flagged Patch = 1, then checks the Patch table for that entry's patch file.
				if (lPatchType == 2)
				{
					//Check to see if Star file. Look for base file.
					if (sFullPFolder != "")
					{
						// bFullDeviceName (copied from bPathID) switches matching from Filename to
						// LongPathID. Without a folder, "ID < lRcdID" limits the search to catalog
						// entries created before the selected record.
						if (bFullDeviceName)
						{
							sSqlQuery = "SELECT * FROM FullCatalog WHERE LongPathID = " + lPathID +
								" AND SetNameID = " + lSetNameID + " AND SubFolder LIKE '" +
								sFullPFolder.Replace("'", "''") + "' AND Patch = 1 ORDER BY DateStamp DESC";
						}
						else
						{
							sSqlQuery = "SELECT * FROM FullCatalog WHERE Filename = '" +
								sFileName.Replace("'", "''") + "' AND SetNameID = " + lSetNameID +
								" AND SubFolder LIKE '" + sFullPFolder.Replace("'", "''") + "' AND Patch = 1 ORDER BY DateStamp DESC";
						}
					}
					else
					{
						if (bFullDeviceName)
						{
							sSqlQuery = "SELECT * FROM FullCatalog WHERE LongPathID = " + lPathID +
								" AND SetNameID = " + lSetNameID + " AND ID < " + lRcdID +
								" AND Patch = 1 ORDER BY DateStamp DESC";
						}
						else
						{
							sSqlQuery = "SELECT * FROM FullCatalog WHERE Filename = '" +
								sFileName.Replace("'", "''") + "' AND SetNameID = " + lSetNameID +
								" AND ID < " + lRcdID + " AND Patch = 1 ORDER BY DateStamp DESC";
						}
					}

					oleCommand.CommandText = sSqlQuery;
					Restore.UIControls.Manager.WriteLog("QUERY 2 - " + oleCommand.CommandText);

					if (oleCommand.Connection.State != System.Data.ConnectionState.Open)
					{
						oleCommand.Connection.Open();
					}

					System.Data.OleDb.OleDbDataReader oreader = oleCommand.ExecuteReader();
					// When the first search finds nothing and a folder was given, the retry
					// matches SubFolder exactly against the value FirstSlash derives from
					// sFullPFolder instead of using LIKE.
					if (!oreader.HasRows)
					{
						if (sFullPFolder != "")
						{
							string sTopLevel = FirstSlash(sFullPFolder);
							if (bFullDeviceName)
							{
								sSqlQuery = "SELECT * FROM FullCatalog WHERE LongPathID = " + lPathID +
									" AND SetNameID = " + lSetNameID + " AND SubFolder = '" +
									sTopLevel.Replace("'", "''") + "' AND Patch = 1 ORDER BY DateStamp DESC";
							}
							else
							{
								sSqlQuery = "SELECT * FROM FullCatalog WHERE Filename = '" +
									sFileName.Replace("'", "''") + "' AND SetNameID = " + lSetNameID +
									" AND SubFolder = '" + sTopLevel.Replace("'", "''") + "' AND Patch = 1 ORDER BY DateStamp DESC";
							}
						}
						else
						{
							if (bFullDeviceName)
							{
								sSqlQuery = "SELECT * FROM FullCatalog WHERE LongPathID = " + lPathID +
									" AND SetNameID = " + lSetNameID + " AND ID < " + lRcdID +
									" AND Patch = 1 ORDER BY DateStamp DESC";
							}
							else
							{
								sSqlQuery = "SELECT * FROM FullCatalog WHERE Filename = '" +
									sFileName.Replace("'", "''") + "' AND SetNameID = " + lSetNameID +
									" AND ID < " + lRcdID + " AND Patch = 1 ORDER BY DateStamp DESC";
							}
						}

						// The empty first reader is closed before the retry runs on the same
						// connection.
						oreader.Close();

						oleCommand.CommandText = sSqlQuery;
						Restore.UIControls.Manager.WriteLog("QUERY 3 - " + oleCommand.CommandText);

						if (oleCommand.Connection.State != System.Data.ConnectionState.Open)
						{
							oleCommand.Connection.Open();
						}

						oreader = oleCommand.ExecuteReader();
					}

					if (oreader.HasRows)
					{
						// Only the first row is read; because of ORDER BY DateStamp DESC it is the
						// newest match.
						if (oreader.Read())
						{
							lLPathID = 0;
							lFileID = oreader.GetInt32(oreader.GetOrdinal("ID"));

							// A null Filename means the name is stored in LongPaths and is
							// resolved from LongpathID further down.
							if (oreader.GetValue(oreader.GetOrdinal("Filename")) == DBNull.Value)
							{
								lLPathID = oreader.GetInt32(oreader.GetOrdinal("LongpathID"));
							}
							else
							{
								sBackupSetName = oreader.GetString(oreader.GetOrdinal("Filename"));
							}

							sBaseExt = oreader.GetString(oreader.GetOrdinal("Extension"));
							lBaseSetNameID = oreader.GetInt32(oreader.GetOrdinal("SetNameID"));
							dtBaseDate = oreader.GetDateTime(oreader.GetOrdinal("DateStamp"));
							// Attributes are stored encrypted and are decrypted before being
							// passed on as base information.
							sBaseAttrib = NGrestoreUI.DecryptString(oreader.GetString(oreader.GetOrdinal("Attributes")));

							// A null StoreMethod is treated as 0, which selects the
							// name-plus-extension store name below.
							if (oreader.GetValue(oreader.GetOrdinal("StoreMethod")) == DBNull.Value)
							{
								iBaseStoreMethod = 0;
							}
							else
							{
								iBaseStoreMethod = oreader.GetInt32(oreader.GetOrdinal("StoreMethod"));
							}

							// Store method 0 means the base is stored under its Filename plus the
							// selected file's extension (sExt), not the base's own Extension. A
							// long-path row has no Filename; its name is set after query 4 below.
							if (iBaseStoreMethod == 0)
							{
								sBaseStoreName = sBackupSetName + "." + sExt;
							}
							else
							{
								sBaseStoreName = oreader.GetString(oreader.GetOrdinal("StoreName"));
							}

							if (oreader.GetValue(oreader.GetOrdinal("EncryptMethod")) == DBNull.Value)
							{
								iBaseEncryptMethod = 0;
							}
							else
							{
								iBaseEncryptMethod = oreader.GetInt32(oreader.GetOrdinal("EncryptMethod"));
							}

							if (oreader.GetValue(oreader.GetOrdinal("SubFolder")) == DBNull.Value)
							{
								sBaseSubFolder = "";
							}
							else
							{
								sBaseSubFolder = oreader.GetString(oreader.GetOrdinal("SubFolder"));
							}

							if (oreader["OrigSize"] == null | oreader["OrigSize"] == DBNull.Value)
							{
								dBaseOrigSize = 0;
							}
							else
							{
								dBaseOrigSize = Convert.ToDouble(oreader["OrigSize"]);
							}

							if (oreader["PrepSize"] == null | oreader["PrepSize"] == DBNull.Value)
							{
								dBasePrepSize = 0;
							}
							else
							{
								dBasePrepSize = Convert.ToDouble(oreader["PrepSize"]);
							}

							// This reader is closed here because the LongPaths and Patch queries
							// below reuse the same command.
							oreader.Close();

							// The long path replaces the backup set name, and the Patch query
							// below uses sTmpFileName taken from that name.
							if (lLPathID > 0)
							{
								oleCommand.CommandText = "SELECT * FROM LongPaths WHERE PathID = " + lLPathID;
								Restore.UIControls.Manager.WriteLog("QUERY 4 - " + oleCommand.CommandText);

								if (oleCommand.Connection.State != System.Data.ConnectionState.Open)
								{
									oleCommand.Connection.Open();
								}

								System.Data.OleDb.OleDbDataReader oldreader = oleCommand.ExecuteReader();
								if (oldreader.Read())
								{
									sBackupSetName = oldreader.GetString(oldreader.GetOrdinal("LongPath"));
									// For store method 0 the store name is rebuilt from the long
									// path, for example "dir\name" with sExt "doc" gives
									// "dir\name.doc".
									if (iBaseStoreMethod == 0)
									{
										sBaseStoreName = sBackupSetName + "." + sExt;
									}
								}
								oldreader.Close();
							}

							if (sBackupSetName.Length > 255)
							{
								sTmpFileName = sBackupSetName.Substring(0, 250);
							}
							else
							{
								sTmpFileName = sBackupSetName;
							}

							// The base name is looked up in Patch but is still filtered by the
							// selected record's lSetNameID, not by lBaseSetNameID.
							oleCommand.CommandText = "SELECT * FROM Patch WHERE FileName = '" +
							sTmpFileName.Replace("'", "''") + "' AND SetNameID = " + lSetNameID +
							" AND PatchStatus = 0";
							Restore.UIControls.Manager.WriteLog("QUERY 5 - " + oleCommand.CommandText);

							if (oleCommand.Connection.State != System.Data.ConnectionState.Open)
							{
								oleCommand.Connection.Open();
							}

							var pReader = oleCommand.ExecuteReader();
							if (pReader.HasRows)
							{
								while (!bBaseExists && pReader.Read())
								{
									// Rows are matched against the base row's ID (lFileID), not
									// the selected record's lRcdID.
									if (lFileID == pReader.GetInt32(pReader.GetOrdinal("CatalogID")))
									{
										sPatchFilePath = NGrestoreUI.AppendBS(getPatchRefPath()) + pReader.GetString(pReader.GetOrdinal("BasePatchName"));
										if (System.IO.File.Exists(sPatchFilePath))
										{
											bBaseExists = true;
										}
										else
										{
											bBaseExists = false;
										}
									}
									else
									{
										bBaseExists = false;
									}
								}
							}
							else
							{
								bBaseExists = false;
							}

							pReader.Close();
						}
						else
						{
							oreader.Close();
						}
					}
					else
					{
						// If no base row is found even after the retry, the selected file's own
						// name is looked up in Patch instead.
						oreader.Close();

						if (sFileName.Length > 255)
						{
							sTmpFileName = sFileName.Substring(0, 250);
						}
						else
						{
							sTmpFileName = sFileName;
						}

						oleCommand.CommandText = "SELECT * FROM Patch WHERE FileName = '" +
						sTmpFileName.Replace("'", "''") + "' AND SetNameID = " + lSetNameID +
						" AND PatchStatus = 0";
						Restore.UIControls.Manager.WriteLog("QUERY 6 - " + oleCommand.CommandText);

						if (oleCommand.Connection.State != System.Data.ConnectionState.Open)
						{
							oleCommand.Connection.Open();
						}

						System.Data.OleDb.OleDbDataReader pReader = oleCommand.ExecuteReader();
						if (pReader.HasRows)
						{
							// Only the first Patch row is used here, and its CatalogID is not
							// compared with any record ID.
							if (pReader.Read())
							{
								sPatchFilePath = NGrestoreUI.AppendBS(getPatchRefPath()) + pReader.GetString(pReader.GetOrdinal("BasePatchName"));
								if (System.IO.File.Exists(sPatchFilePath))
								{
									bBaseExists = true;
								}
								else
								{
									bBaseExists = false;
								}
							}
							else
							{
								bBaseExists = false;
							}
						}
						else
						{
							bBaseExists = false;
						}

						pReader.Close();
					}
				}
				else if (sDependentFolder != "" && sDependentFolder != null)
				{
					//Dependent files
					if (sDependentFolder != "Full")
					{
						// This path runs only when the patch type is not 2 and the dependent
						// folder is non-empty and not "Full". Unlike the type 2 queries, these do
						// not require Patch = 1.
						bDependentFile = true;
						if (bFullDeviceName)
						{
							sSqlQuery = "SELECT * FROM FullCatalog WHERE LongPathID = " + lPathID +
							" AND SetNameID = " + lSetNameID + " AND SubFolder LIKE '" +
							sDependentFolder.Replace("'", "''") + "' ORDER BY DateStamp DESC";
						}
						else
						{
							sSqlQuery = "SELECT * FROM FullCatalog WHERE Filename = '" +
							sFileName.Replace("'", "''") + "' AND SetNameID = " + lSetNameID +
							" AND SubFolder LIKE '" + sDependentFolder.Replace("'", "''") + "' ORDER BY DateStamp DESC";
						}

						oleCommand.CommandText = sSqlQuery;
						Restore.UIControls.Manager.WriteLog("QUERY 7 - " + oleCommand.CommandText);

						if (oleCommand.Connection.State != System.Data.ConnectionState.Open)
						{
							oleCommand.Connection.Open();
						}

						System.Data.OleDb.OleDbDataReader oreader = oleCommand.ExecuteReader();
						// The fallback uses the top-level value FirstSlash derives from
						// sFullPFolder, not from sDependentFolder.
						if (!oreader.HasRows)
						{
							string sTopLevel = FirstSlash(sFullPFolder);
							if (bFullDeviceName)
							{
								sSqlQuery = "SELECT * FROM FullCatalog WHERE LongPathID = " + lPathID +
									" AND SetNameID = " + lSetNameID + " AND SubFolder = '" +
									sTopLevel.Replace("'", "''") + "' ORDER BY DateStamp DESC";
							}
							else
							{
								sSqlQuery = "SELECT * FROM FullCatalog WHERE Filename = '" +
									sFileName.Replace("'", "''") + "' AND SetNameID = " + lSetNameID +
									" AND SubFolder = '" + sTopLevel.Replace("'", "''") + "' ORDER BY DateStamp DESC";
							}

							oreader.Close();

							oleCommand.CommandText = sSqlQuery;
							Restore.UIControls.Manager.WriteLog("QUERY 8 - " + oleCommand.CommandText);

							if (oleCommand.Connection.State != System.Data.ConnectionState.Open)
							{
								oleCommand.Connection.Open();
							}

							oreader = oleCommand.ExecuteReader();
						}

						// Read returns false on an empty result, so no HasRows check is needed
						// before it.
						if (oreader.Read())
						{
							lLPathID = 0;
							lFileID = oreader.GetInt32(oreader.GetOrdinal("ID"));

							if (oreader.GetValue(oreader.GetOrdinal("Filename")) == DBNull.Value)
							{
								lLPathID = oreader.GetInt32(oreader.GetOrdinal("LongpathID"));
							}
							else
							{
								sBackupSetName = oreader.GetString(oreader.GetOrdinal("Filename"));
							}

							sBaseExt = oreader.GetString(oreader.GetOrdinal("Extension"));
							lBaseSetNameID = oreader.GetInt32(oreader.GetOrdinal("SetNameID"));
							dtBaseDate = oreader.GetDateTime(oreader.GetOrdinal("DateStamp"));
							sBaseAttrib = NGrestoreUI.DecryptString(oreader.GetString(oreader.GetOrdinal("Attributes")));

							if (oreader.GetValue(oreader.GetOrdinal("StoreMethod")) == DBNull.Value)
							{
								iBaseStoreMethod = 0;
							}
							else
							{
								iBaseStoreMethod = oreader.GetInt32(oreader.GetOrdinal("StoreMethod"));
							}

							if (iBaseStoreMethod == 0)
							{
								sBaseStoreName = sBackupSetName + "." + sExt;
							}
							else
							{
								sBaseStoreName = oreader.GetString(oreader.GetOrdinal("StoreName"));
							}

							if (oreader.GetValue(oreader.GetOrdinal("EncryptMethod")) == DBNull.Value)
							{
								iBaseEncryptMethod = 0;
							}
							else
							{
								iBaseEncryptMethod = oreader.GetInt32(oreader.GetOrdinal("EncryptMethod"));
							}

							if (oreader.GetValue(oreader.GetOrdinal("SubFolder")) == DBNull.Value)
							{
								sBaseSubFolder = "";
							}
							else
							{
								sBaseSubFolder = oreader.GetString(oreader.GetOrdinal("SubFolder"));
							}

							if (oreader["OrigSize"] == null | oreader["OrigSize"] == DBNull.Value)
							{
								dBaseOrigSize = 0;
							}
							else
							{
								dBaseOrigSize = Convert.ToDouble(oreader["OrigSize"]);
							}

							if (oreader["PrepSize"] == null | oreader["PrepSize"] == DBNull.Value)
							{
								dBasePrepSize = 0;
							}
							else
							{
								dBasePrepSize = Convert.ToDouble(oreader["PrepSize"]);
							}

							// The base row's Patch column decides below whether a dependent patch
							// is looked up; null counts as 0.
							if (oreader.GetValue(oreader.GetOrdinal("Patch")) == DBNull.Value)
							{
								lCount = 0;
							}
							else
							{
								lCount = oreader.GetInt32(oreader.GetOrdinal("Patch"));
							}

							// The null check is needed because this path never queries LongPaths,
							// so a long-path base row leaves sBackupSetName null.
							if (sBackupSetName != null && sBackupSetName.Length > 255)
							{
								sTmpFileName = sBackupSetName.Substring(0, 250);
							}
							else
							{
								sTmpFileName = sBackupSetName;
							}

							oreader.Close();
						}
						else
						{
							oreader.Close();
						}

						// When the base row is flagged Patch = 1, the Patch table is searched by
						// the selected file's own name for a row belonging to the base entry.
						if (lCount == 1)
						{
							if (cRestCopy.FileName.Length > 255)
							{
								sTmpFileName = cRestCopy.FileName.Substring(0, 250);
							}
							else
							{
								sTmpFileName = cRestCopy.FileName;
							}

							oleCommand.CommandText = "SELECT * FROM Patch WHERE FileName = '" +
							sTmpFileName.Replace("'", "''") + "' AND SetNameID = " + lSetNameID +
							" AND PatchStatus = 0";
							Restore.UIControls.Manager.WriteLog("QUERY 9 - " + oleCommand.CommandText);

							if (oleCommand.Connection.State != System.Data.ConnectionState.Open)
							{
								oleCommand.Connection.Open();
							}

							oreader = oleCommand.ExecuteReader();
							if (oreader.HasRows)
							{
								// All rows are read without stopping early, so when several rows
								// match lFileID, the last one sets sDependentPatchPath.
								while (oreader.Read())
								{
									if (lFileID == oreader.GetInt32(oreader.GetOrdinal("CatalogID")))
									{
										sDependentPatchPath = NGrestoreUI.AppendBS(getPatchRefPath()) + oreader.GetString(oreader.GetOrdinal("BasePatchName"));
									}
								}
							}

							oreader.Close();
						}
					}
				}

				// Plug-in names are compared as exact, case-sensitive strings.
				if (sPlugIn == "Active Directory")
				{
					if (NGrestoreUI.hasActDir(System.Environment.MachineName))
					{
					}
				}
				else if (sPlugIn == "SQL Server")
				{
					// Credentials are kept per backup set, so the SetNames row is chosen by the
					// selected record's lSetNameID.
					oleCommand.CommandText = "SELECT * FROM SetNames WHERE ID = " + lSetNameID;
					Restore.UIControls.Manager.WriteLog("QUERY 10 - " + oleCommand.CommandText);

					if (oleCommand.Connection.State != System.Data.ConnectionState.Open)
					{
						oleCommand.Connection.Open();
					}
					System.Data.OleDb.OleDbDataReader oreader = oleCommand.ExecuteReader();
					if (oreader.HasRows)
					{
						if (oreader.Read())
						{
							// Null columns become empty strings so the logging and the properties
							// set below never receive null.
							if (oreader.GetValue(oreader.GetOrdinal("SQLInstance")) == DBNull.Value)
							{
								sSQLInstance = "";
							}
							else
							{
								sSQLInstance = oreader.GetString(oreader.GetOrdinal("SQLInstance"));
							}

							if (oreader.GetValue(oreader.GetOrdinal("SQLUser")) == DBNull.Value)
							{
								sSQLUser = "";
							}
							else
							{
								// User and password are stored encrypted and are decrypted with
								// StringDecrypt, not the DecryptString used for attributes.
								sSQLUser = NGrestoreUI.StringDecrypt(oreader.GetString(oreader.GetOrdinal("SQLUser")));
							}

							if (oreader.GetValue(oreader.GetOrdinal("SQLPass")) == DBNull.Value)
							{
								sSQLPass = "";
							}
							else
							{
								sSQLPass = NGrestoreUI.StringDecrypt(oreader.GetString(oreader.GetOrdinal("SQLPass")));
							}
						}
					}

					oreader.Close();
					Restore.UIControls.Manager.WriteLog("SQLInstance - " + sSQLInstance.ToString());
					Restore.UIControls.Manager.WriteLog("SQLUser - " + sSQLUser.ToString());
					// The password is written to the log only as asterisks, and only when it is
					// non-empty.
					Restore.UIControls.Manager.WriteLog("SQLPass - " + (sSQLPass.Length > 0 ? "********" : ""));
				}

				Restore.UIControls.Manager.WriteLog("cRest - sfile : " + sFileName.ToString());
				Restore.UIControls.Manager.WriteLog("cRest - bsFile : " + sBackupSetName);
				// sOrigPath is always null here. sPatchFilePath is whatever the last Patch lookup
				// set, or null when no lookup ran or matched.
				cRet = new Restore.UIControls.cRestore(lRcdID, sFileName, sExt, sSubFolder, lSetNameID, dtDate, sAttrib,
					sFileName, iStoreMethod, sStoreName, iEncryptMethod, sPlugIn, sFile, dOrigSize, dPrepSize,
					lPatchType, sOrigPath, bPatchExists, sPatchFilePath, lPathID, "");

				// These stay empty strings unless the "SQL Server" branch read a SetNames row.
				cRet.SQLInstance = sSQLInstance;
				cRet.SQLUser = sSQLUser;
				cRet.SQLPass = sSQLPass;

				// Base information is attached for patch type 2 and for dependent files. When no
				// base row was read, the values passed are their defaults (0, null, default
				// DateTime, false).
				if (lPatchType == 2 | bDependentFile == true)
				{
					cRet.AddBaseInfo(lFileID, sBackupSetName, sBaseExt, sBaseSubFolder, lBaseSetNameID, dtBaseDate, sBaseAttrib, sBackupSetName,
						iBaseStoreMethod, sBaseStoreName, iBaseEncryptMethod, dBaseOrigSize, dBasePrepSize, bBaseExists);
				}
				else if (lPatchType == 1)
				{
					// Patch type 1 has no separate base row, so only the existence flag from the
					// first Patch lookup is passed on.
					cRet.bBaseExists = bBaseExists;
				}

				if (bDependentFile)
				{
					cRet.HasDependentFile = true;
					cRet.DependentFolder = sDependentFolder;
				}

				// 1 is set only after every lookup succeeds; the catch block sets 2 instead.
				cRet.HasFullInformation = 1;
			}
			catch (System.Exception e)
			{
				// The exception is logged and swallowed, so callers tell failure apart by
				// HasFullInformation, not by an exception.
				Restore.UIControls.Manager.WriteLog("Error in PopulateRestore(cRestore) - " + e.Message);
				// Closing the connection also closes any reader still open on it; the
				// commands here reopen the connection when needed.
				if (oleCommand.Connection.State != System.Data.ConnectionState.Closed)
				{
					oleCommand.Connection.Close();
				}
				// The failure result is a fresh default cRestore, so none of the values gathered
				// before the error are returned.
				cRet = new Restore.UIControls.cRestore();
				cRet.HasFullInformation = 2;
			}

			return cRet;
		}
	}
}
