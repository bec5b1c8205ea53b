/*
 * Builds a fully populated restore record from a partial one by running a series of catalog
 * queries over the form's shared sqlConn connection. For patch type 1 it checks whether a base
 * patch file exists for this exact catalog entry. For type 2 it finds the newest full-backup
 * catalog row for the same file, resolves that row's name, and checks for its base patch. For a
 * dependent (differential) folder it loads that folder's catalog row and its patch. For the SQL
 * Server plug-in it also reads the set's instance and decrypted credentials, then packs everything
 * into a new cRestore.
 */
namespace CalbeZo {
	public partial class calbeZo    : CatalogForm
	{
		
		#region Restore Routines
		
		
		/// <summary>
		/// Reads cRestCopy's fields and returns a new cRestore built from them; the input object is
		/// only read here. HasFullInformation on the result tells the caller which path was taken:
		/// 1 after the lookups ran, 2 when an exception reached the outer catch, in which case the
		/// returned object carries none of the input's fields.
		/// </summary>
		private Restore.UIControls.cRestore PopulateRestore_forSQLDB_Old(Restore.UIControls.cRestore cRestCopy)
		{
			// The log text and the error message at the end both say PopulateRestore_SQLDB, so log
			// searches for this method must use that name.
			Restore.UIControls.Manager.WriteLog("CALLING PopulateRestore_SQLDB(cRestore)...");
			
			string FileName = null;
			string Ext;
			long RCDid;
			bool tPathID;
			string SubFolder;
			
			System.DateTime DateStamp;
			string Attribs;
			int StoreMethod;
			string StoreName= null;
			int EncryptMethod;
			double OrigSize, PrepSize;
			
			string PlugIn;
			string ExtPath = null;
			
			// Full File info
			string ExtF = null;
			// The F-suffixed locals keep these defaults (0, null, an empty DateTime) unless a
			// full-backup or dependent row is read, and they are passed to AddBaseInfo as they
			// stand.
			long SetNameIDF = 0;
			System.DateTime DateStampF = new System.DateTime();
			string AttribsF = null;
			int StoreMethodF = 0;
			string StoreNameF = null;
			int EncryptMethodF = 0;
			string SubFolderF = null;
			double OrigSizeF = 0;
			double PrepSizeF = 0;
			string tFP = null;
			
			string ServerName;
			string tSubFolder;
			string sFile;
			long PatchType;
			
			
			// bIsPatch ends true only when a matching Patch row names a BasePatchName file that
			// exists on disk; havepFile is copied from the input's bPatchExists and passed through
			// unchanged.
			bool havepFile = false;
			bool bIsPatch = false;
			string PatchBaseName = null;
			
			string FullPath;
			string DependentFolder;
			// Holds the ID of the full-backup or dependent catalog row; queries 5 and 9 match
			// Patch.CatalogID against it.
			long ID_NotPatch = 0;
			
			string tFileName;
			long PreviousLongPathID = 0;
			
			bool hasDependent = false;
			long ID_Dependent = 0;
			// The record's long path ID, which the LongPathID queries below match.
			long tFullPath = 0;
			string toUse = null;
			
			try {
				// These stay empty unless the plug-in is "SQL Server" and a SetNames row is found,
				// and they are copied to the result either way.
				string chosenInstance = "";
				string chosenUsername = "";
				string chosenPassword = "";
				
				// One command on the shared sqlConn is reused for every query, with CommandText
				// overwritten before each ExecuteReader; each reader is closed before the next
				// query starts.
				System.Data.SqlClient.SqlCommand tCmdx = new System.Data.SqlClient.SqlCommand();
				
				tCmdx.Connection = sqlConn;
				RCDid = cRestCopy.RcdID;
				tPathID = cRestCopy.bPathID;
				tFullPath = cRestCopy.LPathID;
				FileName = cRestCopy.FileName;
				sFile = cRestCopy.File;
				Ext = cRestCopy.Ext;
				long SNid = cRestCopy.SNID;
				DateStamp = cRestCopy.DateStamp;
				Attribs = cRestCopy.Attrib;
				StoreMethod = cRestCopy.StoreMethod;
				StoreName = cRestCopy.StoreName;
				EncryptMethod = cRestCopy.EncryptMethod;
				SubFolder = cRestCopy.SubFolder;
				OrigSize = cRestCopy.OrigSize;
				PrepSize = cRestCopy.PrepSize;
				PatchType = cRestCopy.PatchType;
				PlugIn = cRestCopy.PlugIn;
				DependentFolder = cRestCopy.DependentFolder;
				FullPath = cRestCopy.FullPFolder;
				havepFile = cRestCopy.bPatchExists;
				string tFilename;
				string q;
				if (PatchType == 1) { //Filename based
					// A 300-character name is queried by its first 250 characters, while a name of
					// 251 to 255 characters is used whole.
					if (FileName.Length > 255) {
						tFilename = FileName.Substring(0, 250);
					} else {
						tFilename = FileName;
					}
					// Single quotes are doubled so a name such as it's.txt is sent as it''s.txt
					// inside the string literal.
					q = "SELECT * FROM Patch WHERE FileName = '" + tFilename.Replace("'", "''") + "' AND SetNameID = " + SNid + " AND PatchStatus = 0";
					tCmdx.CommandText = q;
					Restore.UIControls.Manager.WriteLog("QUERY 1 - " + tCmdx.CommandText);
					// The connection is opened on demand and is not closed by this method, so it
					// is left open for later calls.
					if (tCmdx.Connection.State != System.Data.ConnectionState.Open) {
						tCmdx.Connection.Open();
					}
					System.Data.SqlClient.SqlDataReader czReaderx = tCmdx.ExecuteReader();
					try {
						if (czReaderx.HasRows) {
							// Loop through and show patch for this exact version
							while (czReaderx.Read()) {
								// Rows are visited until the row whose CatalogID matches, and
								// that row decides bIsPatch. Earlier non-matching rows set it
								// false.
								if (RCDid == czReaderx.GetInt32(czReaderx.GetOrdinal("CatalogID"))) {
									// The base patch path is the folder from getPatchRefPath(),
									// passed through NGrestoreUI.AppendBS, followed by
									// BasePatchName; only a file that exists on disk makes
									// bIsPatch true.
									PatchBaseName = NGrestoreUI.AppendBS(getPatchRefPath()) + czReaderx.GetString(czReaderx.GetOrdinal("BasePatchName"));
									if (System.IO.File.Exists(PatchBaseName)) {
										bIsPatch = true;
									} else {
										bIsPatch = false;
									}
									break;
								} else {
									bIsPatch = false;
								}
							}	
						} else {
							bIsPatch = false;
						}
						czReaderx.Close();
					} catch (System.Exception) {
						czReaderx.Close();
					}
				}
				
				// If it's an incremental, we need to find the full backup
				if (PatchType == 2) {
					
					//If SubFolder is not empty, use it
					if (FullPath != "") {
						if (tPathID) {
							q = "SELECT * FROM FullCatalog WHERE LongPathID = " + tFullPath + " AND SetNameID = " + SNid + " AND SubFolder LIKE '" + (FullPath ?? "").Replace("'", "''") + "' AND Patch = 1 ORDER BY DateStamp DESC";
						} else {
							q = "SELECT * FROM FullCatalog WHERE Filename = '" + FileName.Replace("'", "''") + "' AND SetNameID = " + SNid + " AND SubFolder LIKE '" + (FullPath ?? "").Replace("'", "''") + "' AND Patch = 1 ORDER BY DateStamp DESC";
						}
					} else {
						// With no folder to match, only rows with a lower ID than this record are
						// searched; for RCDid 500 that is rows with ID up to 499 and Patch = 1,
						// newest DateStamp first.
						if (tPathID) {
							q = "SELECT * FROM FullCatalog WHERE LongPathID = " + tFullPath + " AND SetNameID = " + SNid + " AND ID < " + RCDid + " AND Patch = 1 ORDER BY DateStamp DESC";
						} else {
							q = "SELECT * FROM FullCatalog WHERE Filename = '" + FileName.Replace("'", "''") + "' AND SetNameID = " + SNid + " AND ID < " + RCDid + " AND Patch = 1 ORDER BY DateStamp DESC";
						}
					}
					tCmdx.CommandText = q;
					Restore.UIControls.Manager.WriteLog("QUERY 2 - " + tCmdx.CommandText);
					if (tCmdx.Connection.State != System.Data.ConnectionState.Open) {
						tCmdx.Connection.Open();
					}
					// Query 2 is only probed for HasRows and no row is read from it; when it has
					// rows, q is left as it is and query 3 runs the same text again.
					System.Data.SqlClient.SqlDataReader czReaderx = tCmdx.ExecuteReader();
					try {
						if (!czReaderx.HasRows) {// Try the first folder up
							// The fallback swaps the LIKE pattern for an exact match on
							// FirstSlash(FullPath). When FullPath is empty, the fallback text is
							// identical to query 2.
							if (FullPath != "") {
								tSubFolder = FirstSlash(FullPath);
								if (tPathID) {
									q = "SELECT * FROM FullCatalog WHERE LongPathID = " + tFullPath + " AND SetNameID = " + SNid + " AND SubFolder = '" + tSubFolder.Replace("'", "''") + "' AND Patch = 1 ORDER BY DateStamp DESC";
								} else {
									q = "SELECT * FROM FullCatalog WHERE Filename = '" + FileName.Replace("'", "''") + "' AND SetNameID = " + SNid + " AND SubFolder = '" + tSubFolder.Replace("'", "''") + "' AND Patch = 1 ORDER BY DateStamp DESC";
								}
							} else {
								if (tPathID) {
									q = "SELECT * FROM FullCatalog WHERE LongPathID = " + tFullPath + " AND SetNameID = " + SNid + " AND ID < " + RCDid + " AND Patch = 1 ORDER BY DateStamp DESC";
								} else {
									q = "SELECT * FROM FullCatalog WHERE Filename = '" + FileName.Replace("'", "''") + "' AND SetNameID = " + SNid + " AND ID < " + RCDid + " AND Patch = 1 ORDER BY DateStamp DESC";
								}
							}
						}
						czReaderx.Close();
					} catch (System.Exception) {
						czReaderx.Close();
					}
					
					tCmdx.CommandText = q;
					Restore.UIControls.Manager.WriteLog("QUERY 3 - " + tCmdx.CommandText);
					if (tCmdx.Connection.State != System.Data.ConnectionState.Open) {
						tCmdx.Connection.Open();
					}
					// Only the first row is read, which is the newest DateStamp among the matches,
					// so that row is taken as the full backup for this file.
					czReaderx = tCmdx.ExecuteReader();
					
					try {
						if (czReaderx.HasRows) {
							if (czReaderx.Read()) {
								PreviousLongPathID = 0;
								ID_NotPatch = czReaderx.GetInt32(czReaderx.GetOrdinal("ID"));
								// A null Filename means the name is held in LongPaths under
								// LongpathID. In that case ExtPath stays null until query 4 fills
								// it in, so the name for query 5 is taken only after that.
								if (czReaderx.GetValue(czReaderx.GetOrdinal("Filename")) == System.DBNull.Value) {
									PreviousLongPathID = czReaderx.GetInt32(czReaderx.GetOrdinal("LongpathID"));
								} else {
									ExtPath = czReaderx.GetString(czReaderx.GetOrdinal("Filename"));
								}
								// Extension, SetNameID, DateStamp and Attributes are read without
								// DBNull checks; a null in any of them throws, and the catch
								// closing this block leaves the remaining base fields at their
								// defaults.
								ExtF = czReaderx.GetString(czReaderx.GetOrdinal("Extension"));
								SetNameIDF = czReaderx.GetInt32(czReaderx.GetOrdinal("SetNameID"));
								DateStampF = czReaderx.GetDateTime(czReaderx.GetOrdinal("DateStamp"));
								// The catalog's Attributes column is decrypted through
								// NGrestoreUI.DecryptString, while the input's own Attrib value
								// goes to the result as received.
								AttribsF = NGrestoreUI.DecryptString(czReaderx.GetString(czReaderx.GetOrdinal("Attributes")));
								// A null StoreMethod counts as 0, so such a row gets its store
								// name built from ExtPath rather than from the StoreName column.
								if (czReaderx.GetValue(czReaderx.GetOrdinal("StoreMethod")) == System.DBNull.Value) {
									StoreMethodF = 0;
								} else {
									StoreMethodF = czReaderx.GetInt32(czReaderx.GetOrdinal("StoreMethod"));
								}
								if (StoreMethodF == 0) {
									// For StoreMethod 0, the stored object's name is built from
									// the catalog file name plus the extension of the file being
									// restored, not the extension of the full backup. A long-path
									// row takes its name from query 4 below.
									if (ExtPath != null) {
										StoreNameF = ExtPath + "." + Ext;
									}
								} else {
									StoreNameF = czReaderx.GetString(czReaderx.GetOrdinal("StoreName"));
								}
								if (czReaderx.GetValue(czReaderx.GetOrdinal("EncryptMethod")) == System.DBNull.Value) {
									EncryptMethodF = 0;
								} else {
									EncryptMethodF = czReaderx.GetInt32(czReaderx.GetOrdinal("EncryptMethod"));
								}
								if (czReaderx.GetValue(czReaderx.GetOrdinal("SubFolder")) == System.DBNull.Value) {
									SubFolderF = "";
								} else {
									SubFolderF = czReaderx.GetString(czReaderx.GetOrdinal("SubFolder"));
								}
								if (czReaderx["OrigSize"] == null || czReaderx["OrigSize"] == System.DBNull.Value) {
									OrigSizeF = 0;
								} else {
									OrigSizeF = System.Convert.ToDouble(czReaderx["OrigSize"]);
								}
								if (czReaderx["PrepSize"] == null || czReaderx["PrepSize"] == System.DBNull.Value) {
									PrepSizeF = 0;
								} else {
									PrepSizeF = System.Convert.ToDouble(czReaderx["PrepSize"]);
								}
								czReaderx.Close();
								
								// The long path is resolved only after the catalog reader is
								// closed. tFileName is taken after it, so query 5 uses the
								// resolved long path.
								if (PreviousLongPathID > 0) {
									tCmdx.CommandText = "SELECT * FROM LongPaths WHERE PathID = " + PreviousLongPathID;
									Restore.UIControls.Manager.WriteLog("QUERY 4 - " + tCmdx.CommandText);
									if (tCmdx.Connection.State != System.Data.ConnectionState.Open) {
										tCmdx.Connection.Open();
									}
									System.Data.SqlClient.SqlDataReader czReaderx4 = tCmdx.ExecuteReader();
									try {
										if (czReaderx4.Read()) {
											ExtPath = czReaderx4.GetString(czReaderx4.GetOrdinal("LongPath"));
											if (StoreMethodF == 0) {
												StoreNameF = ExtPath + "." + Ext;
											}
										}
										czReaderx4.Close();
									} catch (System.Exception) {
										czReaderx4.Close();
									}
								}
								
								// This uses the same 255/250 cut as query 1. If neither Filename
								// nor a LongPaths row supplied a name, ExtPath is still null, the
								// Length call throws, and the block's catch ends the lookup with
								// bIsPatch unchanged.
								if (ExtPath.Length > 255) {
									tFileName = ExtPath.Substring(0, 250);
								} else {
									tFileName = ExtPath;
								}
								
								// This patch
								q = "SELECT * FROM Patch WHERE FileName = '" + tFileName.Replace("'", "''") + "' AND SetNameID = " + SNid + " AND PatchStatus = 0";
								tCmdx.CommandText = q;
								Restore.UIControls.Manager.WriteLog("QUERY 5 - " + tCmdx.CommandText);
								if (tCmdx.Connection.State != System.Data.ConnectionState.Open) {
									tCmdx.Connection.Open();
								}
								System.Data.SqlClient.SqlDataReader czReader4 = tCmdx.ExecuteReader();
								try {
									if (czReader4.HasRows) {
										while (czReader4.Read()) {
											// Only a Patch row whose CatalogID is the full
											// backup's ID counts; rows for other versions with the
											// same name are passed over.
											if (ID_NotPatch == czReader4.GetInt32(czReader4.GetOrdinal("CatalogID"))) {
												PatchBaseName = NGrestoreUI.AppendBS(getPatchRefPath()) + czReader4.GetString(czReader4.GetOrdinal("BasePatchName"));
												if (System.IO.File.Exists(PatchBaseName)) {
													bIsPatch = true;
												} else {
													bIsPatch = false;
												}
												break;
											} else {
												bIsPatch = false;
											}
										}
									} else {
										bIsPatch = false;
									}
									czReader4.Close();
								} catch (System.Exception) {
									czReader4.Close();
								}
							} else {
								czReaderx.Close();
							}
						} else {
							// Query 3 found no full-backup row, so the file is checked against
							// patches stored under its own name.
							czReaderx.Close();
							// No Backup - Just patches
							if (FileName.Length > 255) {
								tFileName = FileName.Substring(0, 250);
							} else {
								tFileName = FileName;
							}
							// Unlike queries 1 and 5, only the first Patch row is examined here,
							// and its CatalogID is not compared.
							q = "SELECT * FROM Patch WHERE FileName = '" + tFileName.Replace("'", "''") + "' AND SetNameID = " + SNid + " AND PatchStatus = 0";
							tCmdx.CommandText = q;
							Restore.UIControls.Manager.WriteLog("QUERY 6 - " + tCmdx.CommandText);
							if (tCmdx.Connection.State != System.Data.ConnectionState.Open) {
								tCmdx.Connection.Open();
							}
							System.Data.SqlClient.SqlDataReader czReaderyq = tCmdx.ExecuteReader();
							try {
								if (czReaderyq.HasRows) {
									if (czReaderyq.Read()) {
										PatchBaseName = NGrestoreUI.AppendBS(getPatchRefPath()) + czReaderyq.GetString(czReaderyq.GetOrdinal("BasePatchName"));
										if (System.IO.File.Exists(PatchBaseName)) {
											bIsPatch = true;
										} else {
											bIsPatch = false;
										}
									} else {
										bIsPatch = false;
									}
								} else {
									bIsPatch = false;
								}
								czReaderyq.Close();
							} catch (System.Exception) {
								czReaderyq.Close();
							}
						}
					} catch (System.Exception) {
						// This catch covers reading the full-backup row and queries 4 to 6, so any
						// base fields filled before an exception are kept.
						czReaderx.Close();
					}
				}
				
				// If this is a Diff Backup, we want to populate the dependent folder, so we can
				// restore a combination of patches at a later time
				if (PatchType != 2 && ! string.IsNullOrEmpty(DependentFolder)) {
					if (DependentFolder != "Full") {
						hasDependent = true;
						
						//SubFolder Based (Current)
						if (tPathID) {
							// Unlike the full-backup search, these queries have no Patch = 1
							// filter, and they match DependentFolder rather than FullPath.
							q = "SELECT * FROM FullCatalog WHERE LongPathID = " + tFullPath + " AND SetNameID = " + SNid + " AND SubFolder LIKE '" + DependentFolder.Replace("'", "''") + "' ORDER BY DateStamp DESC";
				
						} else {
							q = "SELECT * FROM FullCatalog WHERE Filename = '" + FileName.Replace("'", "''") + "' AND SetNameID = " + SNid + " AND SubFolder LIKE '" + DependentFolder.Replace("'", "''") + "' ORDER BY DateStamp DESC";
				
						}
					tCmdx.CommandText = q;
						Restore.UIControls.Manager.WriteLog("QUERY 7 - " + tCmdx.CommandText);
						if (tCmdx.Connection.State != System.Data.ConnectionState.Open) {
							tCmdx.Connection.Open();
						}
						System.Data.SqlClient.SqlDataReader czReader2x = tCmdx.ExecuteReader();
						try {
							// Try the first folder up
							if (!czReader2x.HasRows) {
								// The fallback takes FirstSlash of FullPath, not of
								// DependentFolder, and it is built even when FullPath is empty.
								tSubFolder = FirstSlash(FullPath);
								if (tPathID) {
									q = "SELECT * FROM FullCatalog WHERE LongPathID = " + tFullPath + " AND SetNameID = " + SNid + " AND SubFolder = '" + tSubFolder.Replace("'", "''") + "' ORDER BY DateStamp DESC";
				
								} else {
									q = "SELECT * FROM FullCatalog WHERE Filename = '" + FileName.Replace("'", "''") + "' AND SetNameID = " + SNid + " AND SubFolder = '" + tSubFolder.Replace("'", "''") + "' ORDER BY DateStamp DESC";
								}
							}
							czReader2x.Close();
						} catch (System.Exception) {
							czReader2x.Close();
						}
						tCmdx.CommandText = q;
						Restore.UIControls.Manager.WriteLog("QUERY 8 - " + tCmdx.CommandText);
						if (tCmdx.Connection.State != System.Data.ConnectionState.Open) {
							tCmdx.Connection.Open();
						}
						// Query 8 reruns query 7's text when that had rows, and the fallback text
						// otherwise; the first, newest row fills the base fields.
						czReader2x = tCmdx.ExecuteReader();
						
						try {
							if (czReader2x.Read()) {
								PreviousLongPathID = 0;
								ID_NotPatch = czReader2x.GetInt32(czReader2x.GetOrdinal("ID"));
								if (czReader2x.GetValue(czReader2x.GetOrdinal("Filename")) == System.DBNull.Value) {
									PreviousLongPathID = czReader2x.GetInt32(czReader2x.GetOrdinal("LongpathID"));
								} else {
									ExtPath = czReader2x.GetString(czReader2x.GetOrdinal("Filename"));
								}
								ExtF = czReader2x.GetString(czReader2x.GetOrdinal("Extension"));
								SetNameIDF = czReader2x.GetInt32(czReader2x.GetOrdinal("SetNameID"));
								DateStampF = czReader2x.GetDateTime(czReader2x.GetOrdinal("DateStamp"));
								AttribsF = NGrestoreUI.DecryptString(czReader2x.GetString(czReader2x.GetOrdinal("Attributes")));
								if (czReader2x.GetValue(czReader2x.GetOrdinal("StoreMethod")) == System.DBNull.Value) {
									StoreMethodF = 0;
								} else {
									StoreMethodF = czReader2x.GetInt32(czReader2x.GetOrdinal("StoreMethod"));
								}
								// A long-path row has no Filename and keeps StoreNameF null.
								if (StoreMethodF == 0) {
									if (ExtPath != null) {
										StoreNameF = ExtPath + "." + Ext;
									}
								} else {
									StoreNameF = czReader2x.GetString(czReader2x.GetOrdinal("StoreName"));
								}
								if (czReader2x.GetValue(czReader2x.GetOrdinal("EncryptMethod")) == System.DBNull.Value) {
									EncryptMethodF = 0;
								} else {
									EncryptMethodF = czReader2x.GetInt32(czReader2x.GetOrdinal("EncryptMethod"));
								}
								if (czReader2x.GetValue(czReader2x.GetOrdinal("SubFolder")) == System.DBNull.Value) {
									SubFolderF = "";
								} else {
									SubFolderF = czReader2x.GetString(czReader2x.GetOrdinal("SubFolder"));
								}
								if (czReader2x["OrigSize"] == null || czReader2x["OrigSize"] == System.DBNull.Value) {
									OrigSizeF = 0;
								} else {
									OrigSizeF = System.Convert.ToDouble(czReader2x["OrigSize"]);
								}
								if (czReader2x["PrepSize"] == null || czReader2x["PrepSize"] == System.DBNull.Value) {
									PrepSizeF = 0;
								} else {
									PrepSizeF = System.Convert.ToDouble(czReader2x["PrepSize"]);
								}
								if (czReader2x.GetValue(czReader2x.GetOrdinal("Patch")) == System.DBNull.Value) {
									ID_Dependent = 0;
								} else {
									// The row's Patch column is kept in ID_Dependent, and only a
									// value of 1 leads to the patch search below.
									ID_Dependent = czReader2x.GetInt32(czReader2x.GetOrdinal("Patch"));
								}
								if (ExtPath.Length > 255) {
									tFileName = ExtPath.Substring(0, 250);
								} else {
									tFileName = ExtPath;
								}
							}
							czReader2x.Close();
						} catch (System.Exception) {
							czReader2x.Close();
						}
						
						if (ID_Dependent == 1) {
							
							// The patch search uses the restored file's own name from cRestCopy,
							// while the CatalogID must match the dependent row's ID.
							if (cRestCopy.FileName.Length > 255) {
								tFileName = cRestCopy.FileName.Substring(0, 250);
							} else {
								tFileName = cRestCopy.FileName;
							}
							q = "SELECT * FROM Patch WHERE FileName = '" + tFileName.Replace("'", "''") + "' AND SetNameID = " + SNid + " AND PatchStatus = 0";
							tCmdx.CommandText = q;
							Restore.UIControls.Manager.WriteLog("QUERY 9 - " + tCmdx.CommandText);
							if (tCmdx.Connection.State != System.Data.ConnectionState.Open) {
								tCmdx.Connection.Open();
							}
							System.Data.SqlClient.SqlDataReader czReader = tCmdx.ExecuteReader();
							try {
								if (czReader.HasRows) {
									// Loop through and show patch for this exact version
									while (czReader.Read()) {
										if (ID_NotPatch == czReader.GetInt32(czReader.GetOrdinal("CatalogID"))) {
											toUse = NGrestoreUI.AppendBS(getPatchRefPath()) + czReader.GetString(czReader.GetOrdinal("BasePatchName"));
										}
									}
								}
								czReader.Close();
							} catch (System.Exception) {
								czReader.Close();
							}
						}
					}
				}
				
				if (PlugIn == "Active Directory") {
					
					ServerName = System.Environment.MachineName;
					if (NGrestoreUI.hasActDir(ServerName)) {
					}
				} else if (PlugIn == "SQL Server") {
					// SetNames is looked up by the set ID. SQLUser and SQLPass are decrypted with
					// NGrestoreUI.StringDecrypt, while SQLInstance is used as stored, and a null
					// column gives "".
					q = "SELECT * FROM SetNames WHERE ID = " + SNid;
					tCmdx.CommandText = q;
					Restore.UIControls.Manager.WriteLog("QUERY 10 - " + tCmdx.CommandText);
					if (tCmdx.Connection.State != System.Data.ConnectionState.Open) {
						tCmdx.Connection.Open();
					}
					System.Data.SqlClient.SqlDataReader czReader3 = tCmdx.ExecuteReader();
					try {
						if (czReader3.HasRows) {
							if (czReader3.Read()) {
								if (czReader3.GetValue(czReader3.GetOrdinal("SQLInstance")) == System.DBNull.Value) {
									chosenInstance = "";
								} else {
									chosenInstance = czReader3.GetString(czReader3.GetOrdinal("SQLInstance"));
								}
								if (czReader3.GetValue(czReader3.GetOrdinal("SQLUser")) == System.DBNull.Value) {
									chosenUsername = "";
								} else {
									chosenUsername = NGrestoreUI.StringDecrypt(czReader3.GetString(czReader3.GetOrdinal("SQLUser")));
								}
								if (czReader3.GetValue(czReader3.GetOrdinal("SQLPass")) == System.DBNull.Value) {
									chosenPassword = "";
								} else {
									chosenPassword = NGrestoreUI.StringDecrypt(czReader3.GetString(czReader3.GetOrdinal("SQLPass")));
								}
							}
						}
						czReader3.Close();
					} catch (System.Exception) {
						czReader3.Close();
					}
				}
				// The result is built from the input's own fields: FileName fills two parameters,
				// tFP is null at this point, and the long path ID goes in as tFullPath.
				Restore.UIControls.cRestore cRestR = new Restore.UIControls.cRestore(RCDid, FileName, Ext, SubFolder, SNid, DateStamp, Attribs, FileName, StoreMethod, StoreName, EncryptMethod, PlugIn, sFile, OrigSize, PrepSize, PatchType, tFP, havepFile, PatchBaseName, tFullPath, "");
				cRestR.SQLInstance = chosenInstance;
				cRestR.SQLUser = chosenUsername;
				cRestR.SQLPass = chosenPassword;
				// Base info is attached for type 2 or a dependent entry, with ExtPath as both name
				// arguments. For type 1 only the base-exists flag is set, and other types with no
				// dependent get neither.
				if (PatchType == 2 || hasDependent == true) {
					cRestR.AddBaseInfo( ID_NotPatch, ExtPath, ExtF, SubFolderF, SetNameIDF, DateStampF, AttribsF, ExtPath, StoreMethodF, StoreNameF, EncryptMethodF, OrigSizeF, PrepSizeF, bIsPatch);
				} else if (PatchType == 1) {
					cRestR.bBaseExists = bIsPatch;
				}
				// Dependent File
				if (hasDependent == true) {
					cRestR.HasDependentFile = hasDependent;
					cRestR.DependentFolder = DependentFolder;
				}
				if (PlugIn != "SQL Server") {
					if (PlugIn == "Active Directory") {
						ServerName = System.Environment.MachineName;
					}
				}
				
				cRestR.HasFullInformation = 1;
				return cRestR;
			} catch (System.Exception ex) {
				// Exceptions that escape the inner catches, such as a failing ExecuteReader or
				// connection Open, land here. The message is logged and a blank record with
				// HasFullInformation 2 is returned instead of rethrowing.
				Restore.UIControls.Manager.WriteLog("Error in PopulateRestore_SQLDB() - " + ex.Message.ToString());
				Restore.UIControls.cRestore cRestReturnx = new Restore.UIControls.cRestore();
				cRestReturnx.HasFullInformation = 2;
				return cRestReturnx;
			}
		}
		
		#endregion
	}
}
