/*
 * Builds one restore record (cRestore) from the catalog row that a caller-supplied reader is
 * positioned on, then enriches it through follow-up queries on a second command. All of the row's
 * columns are read first, and then the passed reader is closed, so the caller cannot keep
 * iterating it. The row's Patch value picks the path. For 1, the Patch table is checked for a base
 * patch file on disk. For 2, the newest matching base row (Patch = 1) is found in Catalog, and its
 * fields, plus whether its base patch file exists, are attached to the record. The Plugin value
 * can stop the restore for Active Directory or read instance and credentials for SQL Server. Any
 * exception shows a message box and yields an empty cRestore.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.IO;
using System.Security.Cryptography;
using Restore;
using Restore.UIControls;
using System.Text;

namespace CalbeZo
{
	public partial class calbeZo : CatalogForm
	{
		#region " Code Added... "

		#region "Populate Restore..."

		/// <summary>
		/// Returns null only when the Active Directory check refuses the restore. Any exception
		/// instead returns a cRestore made by its parameterless constructor, so callers can tell
		/// the two outcomes apart.
		/// </summary>
		private cRestore PopulateRestore(SqlDataReader sqlReader)
		{
			Restore.UIControls.Manager.WriteLog("CALLING PopulateRestore(sqlReader)...");
			string sFileName = null;
			string sExtension;
			long lID, lSetID;
			DateTime dStamp;
			string sAttributes;
			int iFileType;
			string sStoreName;
			int iEncryptType;
			string sPath;
			string sType;
			string sFile;
			double dOrigSize, dPrepSize;
            // Filled from this row, but overwritten by the base row's BackupLocation when a
            // patch-type 2 base row is found, so in that case the record carries the base's value.
            string sBkupLoc = "";
            string sName = null;
            string sEXtension = null;
            // The *_base locals hold the base row's fields for AddBaseInfo and keep these defaults
            // when no base row is found.
            long lID_base = 0;
            long lSetID_base = 0;
            DateTime dStampBase = default(DateTime);
            string sAttributesBase = null;
            int lType_base = 0;
            string sStore_base = null;
            int lEncrypt_base = 0;
            double dOrg_base = 0;
            double dPre_base = 0;
            string sFilePath = null;
            string sFilePath_base = null;
            string sSubfolder = null;
            string sSubfolder_base = null;
            string sWhere1 = null;
            string sUser = null;
            string sPass = null;
            string sSInstance = null;
            string sBPath;
            string sBFile;
            string sFile_Override = null;
            long lPatchLongID = 0;
            long lPatchType;
            // Ends up holding only the verdict of the last Patch row examined; it is copied to the
            // record as the base-exists flag.
            bool bMade = false;
            string sQuery;
            bool bOverRide;
            long lBaseLongID = 0;
            bool bUseLongpath = false;

            string sNameLongPath;

			// A single command object is reused for every follow-up query, and its parameters are
			// cleared before each new query text.
			SqlCommand sqlComm = new SqlCommand();

			sqlComm.Connection = getSQLConnection();
			SqlDataReader cReader;
			cRestore restoreFile;
			//Long path change
			try {
				lID = sqlReader.GetInt32(sqlReader.GetOrdinal("ID"));
                // A NULL LongPathID means the row uses its short name; otherwise lPatchLongID
                // stands in for the file name in the patch-type 2 base searches.
                if (sqlReader.GetValue(sqlReader.GetOrdinal("LongPathID")) == System.DBNull.Value)
                {
                    bUseLongpath = false;
                }
                else
                {
                    bUseLongpath = true;
                    lPatchLongID = sqlReader.GetInt32(sqlReader.GetOrdinal("LongPathID"));
                }

				sFileName = sqlReader.GetString(sqlReader.GetOrdinal("OrigName"));
                sFile = sqlReader.GetString(sqlReader.GetOrdinal("File"));
				sExtension = sqlReader.GetString(sqlReader.GetOrdinal("Extension"));
				lSetID = sqlReader.GetInt32(sqlReader.GetOrdinal("SetNameID"));
				dStamp = sqlReader.GetDateTime(sqlReader.GetOrdinal("DateStamp"));
				// The Attributes column is stored encrypted and is decrypted here with
				// NGrestoreUI.DecryptString.
				sAttributes = NGrestoreUI.DecryptString(sqlReader.GetString(sqlReader.GetOrdinal("Attributes")));
				if (sqlReader.GetValue(sqlReader.GetOrdinal("StoreMethod")) == DBNull.Value) {
					iFileType = 0;
				} else {
					iFileType = sqlReader.GetInt32(sqlReader.GetOrdinal("StoreMethod"));
				}
				// StoreMethod 0, NULL included, builds the stored name from the Filename column
				// plus this row's extension, e.g. "report" and "doc" give "report.doc". Any other
				// value takes StoreName as it is.
				if (iFileType == 0) {
					sStoreName = sqlReader.GetString(sqlReader.GetOrdinal("Filename")) + "." + sExtension;
				} else {
					sStoreName = sqlReader.GetString(sqlReader.GetOrdinal("StoreName"));
				}

				if (sqlReader.GetValue(sqlReader.GetOrdinal("EncryptMethod")) == DBNull.Value) {
					iEncryptType = 0;
				} else {
					iEncryptType = sqlReader.GetInt32(sqlReader.GetOrdinal("EncryptMethod"));
				}
				if (sqlReader.GetValue(sqlReader.GetOrdinal("SubFolder")) == DBNull.Value) {
					sPath = "";
				} else {
					sPath = sqlReader.GetString(sqlReader.GetOrdinal("SubFolder"));
				}
                if (sqlReader.GetValue(sqlReader.GetOrdinal("BackupLocation")) == DBNull.Value)
                {
                    // A NULL BackupLocation falls back to the literal "1000"; the base row below
                    // uses the same fallback.
                    sBkupLoc = "1000";
                }
                else
                {
					sBkupLoc = sqlReader.GetString(sqlReader.GetOrdinal("BackupLocation"));
				}
                if (sqlReader["OrigSize"] == null || sqlReader["OrigSize"] == System.DBNull.Value)
                {
                    dOrigSize = 0;
                } 
                else 
                {
                    dOrigSize = Convert.ToDouble(sqlReader["OrigSize"]);
                }

                if (sqlReader["PrepSize"] == null || sqlReader["PrepSize"] == System.DBNull.Value)
                {
                    dPrepSize = 0;
                } 
                else 
                {
                    dPrepSize = Convert.ToDouble(sqlReader["PrepSize"]);
                }
                if (sqlReader.GetValue(sqlReader.GetOrdinal("Patch")) == System.DBNull.Value) {
                    lPatchType = 0;
                } else {
                    lPatchType = sqlReader.GetInt32(sqlReader.GetOrdinal("Patch"));
                }

                if (sqlReader.GetValue(sqlReader.GetOrdinal("Plugin")) == DBNull.Value) {
                    sType = "";
                } else {
                    sType = sqlReader.GetString(sqlReader.GetOrdinal("Plugin"));
                }

                if (sqlReader.GetValue(sqlReader.GetOrdinal("FullPFolder")) == System.DBNull.Value) {
                    sSubfolder = "";
				} else {
					sSubfolder = sqlReader.GetString(sqlReader.GetOrdinal("FullPFolder"));
				}
				// Every value needed from the passed reader has been copied to locals before this
				// point, so nothing reads it after it is closed.
				sqlReader.Close();

                // Patch type 1: this row is itself a base, so look for open (PatchStatus 0) Patch
                // rows with its name in the same set.
                if (lPatchType == 1) {
                    // Names longer than 255 characters are compared on their first 250 only, e.g.
                    // a 300-character name is sent as its first 250 characters.
                    if (sFileName.Length > 255) {
                        sNameLongPath = sFileName.Substring(0, 250);
					} else {
						sNameLongPath = sFileName;
					}
					sQuery = "SELECT * FROM Patch WHERE FileName = @FileName AND SetNameID = " + lSetID + " AND PatchStatus = 0";
					sqlComm.CommandText = sQuery;
					sqlComm.Parameters.Clear();
					sqlComm.Parameters.AddWithValue("@FileName", sNameLongPath);
					Restore.UIControls.Manager.WriteLog("QUERY 1 - " + sqlComm.CommandText);
					if (sqlComm.Connection.State != System.Data.ConnectionState.Open) {
						sqlComm.Connection.Open();
					}
					cReader = sqlComm.ExecuteReader();
					if (cReader.HasRows) {
						// Each row overwrites bMade, so only the last row counts. It is true only
						// if that row's CatalogID equals this ID and the BasePatchName file exists
						// under getPatchRefPath().
						while (cReader.Read()) {
							if (lID == cReader.GetInt32(cReader.GetOrdinal("CatalogID"))) {
								sBFile = getPatchRefPath();
								sFile_Override = NGrestoreUI.AppendBS(sBFile) + cReader.GetString(cReader.GetOrdinal("BasePatchName"));
								if ((File.Exists(sFile_Override))) {
									bMade = true;
								} else {
									bMade = false;
								}
							} else {
								bMade = false;
							}
						}
					} else {
						bMade = false;
					}
					cReader.Close();
				}
				bOverRide = false;
				sFilePath = "";
                // Patch type 2: this row is a patch, so search Catalog for its base, a Patch = 1
                // row in the same set, newest DateStamp first.
                if (lPatchType == 2) {
                    //Check to see if there is a base file
                    if (sSubfolder != "") {
                        // Without a trailing slash, the clause matches the stored subfolder with
                        // or without one, e.g. "docs" matches "docs" and "docs/". No wildcards are
                        // added, so LIKE compares the whole value.
                        if (!sSubfolder.EndsWith("/")) {
                            sWhere1 = " (([SubFolder] LIKE @SubFolder) OR ([SubFolder] LIKE @SubFolderSlash)) ";
                        } else {
                            sWhere1 = " ([SubFolder] LIKE @SubFolder) ";
                        }
                        if (bUseLongpath) {
                            sQuery = "SELECT * FROM Catalog WHERE LongPathID = " + lPatchLongID + " AND SetNameID = " + lSetID + " AND " + sWhere1 + " AND Patch = 1" + " ORDER BY DateStamp DESC";
                        } else {
                            sQuery = "SELECT * FROM Catalog WHERE Filename = @FileName AND SetNameID = " + lSetID + " AND " + sWhere1 + " AND Patch = 1" + " ORDER BY DateStamp DESC";
                        }
                    } else {
                        if (bUseLongpath) {
                            // With no subfolder, only rows with a lower ID than this one can be
                            // the base.
                            sQuery = "SELECT * FROM Catalog WHERE LongPathID = " + lPatchLongID + " AND SetNameID = " + lSetID + " AND ID < " + lID + " AND Patch = 1" + " ORDER BY DateStamp DESC";
                        } else {
                            sQuery = "SELECT * FROM Catalog WHERE Filename = @FileName AND SetNameID = " + lSetID + " AND ID < " + lID + " AND Patch = 1" + " ORDER BY DateStamp DESC";
                        }
                    }
					sqlComm.CommandText = sQuery;
					sqlComm.Parameters.Clear();
					// All three parameters are added whichever query text was chosen; unused ones
					// are simply not referenced.
					sqlComm.Parameters.AddWithValue("@FileName", sFileName);
					sqlComm.Parameters.AddWithValue("@SubFolder", sSubfolder);
					sqlComm.Parameters.AddWithValue("@SubFolderSlash", sSubfolder + "/");
					Restore.UIControls.Manager.WriteLog("QUERY 2 - " + sqlComm.CommandText);
					if (sqlComm.Connection.State != System.Data.ConnectionState.Open) {
						sqlComm.Connection.Open();
					}
					cReader = sqlComm.ExecuteReader();
					// Fallback when the first search finds nothing. With a subfolder, it retries
					// with an exact SubFolder match on FirstSlash(sSubfolder). Without one, it
					// reruns the same ID-below-this-row query.
					if (!(cReader.HasRows)) {
						if (sSubfolder != "") {
							sFilePath_base = FirstSlash(sSubfolder);
							if (bUseLongpath) {
								sQuery = "SELECT * FROM Catalog WHERE LongPathID = " + lPatchLongID + " AND SetNameID = " + lSetID + " AND SubFolder = @BaseFolder AND Patch = 1" + " ORDER BY DateStamp DESC";
							} else {
								sQuery = "SELECT * FROM Catalog WHERE Filename = @FileName AND SetNameID = " + lSetID + " AND SubFolder = @BaseFolder AND Patch = 1" + " ORDER BY DateStamp DESC";
							}
						} else {
							if (bUseLongpath) {
								sQuery = "SELECT * FROM Catalog WHERE LongPathID = " + lPatchLongID + " AND SetNameID = " + lSetID + " AND ID < " + lID + " AND Patch = 1" + " ORDER BY DateStamp DESC";
							} else {
								sQuery = "SELECT * FROM Catalog WHERE Filename = @FileName AND SetNameID = " + lSetID + " AND ID < " + lID + " AND Patch = 1" + " ORDER BY DateStamp DESC";
							}
						}
						cReader.Close();
						sqlComm.CommandText = sQuery;
						sqlComm.Parameters.Clear();
						sqlComm.Parameters.AddWithValue("@FileName", sFileName);
						// sFilePath_base is still null on the no-subfolder branch, so DBNull.Value
						// is sent in its place.
						sqlComm.Parameters.AddWithValue("@BaseFolder", (object)sFilePath_base ?? DBNull.Value);
						Restore.UIControls.Manager.WriteLog("QUERY 3 - " + sqlComm.CommandText);
						if (sqlComm.Connection.State != System.Data.ConnectionState.Open) {
							sqlComm.Connection.Open();
						}
						cReader = sqlComm.ExecuteReader();
					}
					if (cReader.HasRows) {
						// Only the first row is used, which is the newest because of the DateStamp
						// DESC ordering.
						if (cReader.Read()) {
							lID_base = cReader.GetInt32(cReader.GetOrdinal("ID"));
                            // A NULL Filename means the base's name is kept in LongPaths, so it is
                            // fetched by PathID using the base row's LongpathID.
                            if (cReader.GetValue(cReader.GetOrdinal("Filename")) == System.DBNull.Value) {
                                lBaseLongID = cReader.GetInt32(cReader.GetOrdinal("LongpathID"));
                                sqlComm.CommandText = "SELECT * FROM LongPaths WHERE PathID = " + lBaseLongID;
								Restore.UIControls.Manager.WriteLog("QUERY 4 - " + sqlComm.CommandText);
								if (sqlComm.Connection.State != System.Data.ConnectionState.Open) {
									sqlComm.Connection.Open();
								}
								SqlDataReader drLong = sqlComm.ExecuteReader();
								if (drLong.Read()) {
									sName = drLong.GetString(drLong.GetOrdinal("LongPath"));
								}
								drLong.Close();
							} else {
								sName = cReader.GetString(cReader.GetOrdinal("Filename"));
							}
							sEXtension = cReader.GetString(cReader.GetOrdinal("Extension"));
							lSetID_base = cReader.GetInt32(cReader.GetOrdinal("SetNameID"));
							dStampBase = cReader.GetDateTime(cReader.GetOrdinal("DateStamp"));
							sAttributesBase = NGrestoreUI.DecryptString(cReader.GetString(cReader.GetOrdinal("Attributes")));
							if (cReader.GetValue(cReader.GetOrdinal("StoreMethod")) == DBNull.Value) {
								lType_base = 0;
							} else {
								lType_base = cReader.GetInt32(cReader.GetOrdinal("StoreMethod"));
							}
							if (lType_base == 0) {
								// The stored name of the base file (or of its LongPaths name) uses
								// this row's extension, not the base row's extension.
								sStore_base = sName + "." + sExtension;
							} else {
								sStore_base = cReader.GetString(cReader.GetOrdinal("StoreName"));
							}

							if (cReader.GetValue(cReader.GetOrdinal("EncryptMethod")) == DBNull.Value) {
								lEncrypt_base = 0;
							} else {
								lEncrypt_base = cReader.GetInt32(cReader.GetOrdinal("EncryptMethod"));
							}
							if (cReader.GetValue(cReader.GetOrdinal("SubFolder")) == DBNull.Value) {
								sSubfolder_base = "";
							} else {
								sSubfolder_base = cReader.GetString(cReader.GetOrdinal("SubFolder"));
							}
							if (cReader.GetValue(cReader.GetOrdinal("BackupLocation")) == DBNull.Value) {
								sBkupLoc = "1000";
							} else {
								sBkupLoc = cReader.GetString(cReader.GetOrdinal("BackupLocation"));
							}
							//=== Base ====
							if (cReader["OrigSize"] == null || cReader["OrigSize"] == System.DBNull.Value) {
								dOrg_base = 0;
							} else {
								dOrg_base = Convert.ToDouble(cReader["OrigSize"]);
							}

							if (cReader["PrepSize"] == null || cReader["PrepSize"] == System.DBNull.Value) {
								dPre_base = 0;
							} else {
								dPre_base = Convert.ToDouble(cReader["PrepSize"]);
							}
							// The same 250-character cut as above, applied to the base's name
							// before matching Patch.FileName.
							if (sName.Length > 255) {
								sNameLongPath = sName.Substring(0, 250);
							} else {
								sNameLongPath = sName;
							}
							// The Patch lookup uses this row's set ID, and the CatalogID test
							// below compares against the base row's ID rather than this row's.
							sQuery = "SELECT * FROM Patch WHERE FileName = @FileName AND SetNameID = " + lSetID + " AND PatchStatus = 0";
							sqlComm.CommandText = sQuery;
							sqlComm.Parameters.Clear();
							sqlComm.Parameters.AddWithValue("@FileName", sNameLongPath);
							Restore.UIControls.Manager.WriteLog("QUERY 5 - " + sqlComm.CommandText);
							if (sqlComm.Connection.State != System.Data.ConnectionState.Open) {
								sqlComm.Connection.Open();
							}
							SqlDataReader drPatch = sqlComm.ExecuteReader();
							if (drPatch.HasRows) {
								// As with type 1, the last row read decides bMade.
								while (drPatch.Read()) {
									if (lID_base == drPatch.GetInt32(drPatch.GetOrdinal("CatalogID"))) {
										sBPath = getPatchRefPath();
										sFile_Override = NGrestoreUI.AppendBS(sBPath) + drPatch.GetString(drPatch.GetOrdinal("BasePatchName"));
										if (File.Exists(sFile_Override)) {
											bMade = true;
										} else {
											bMade = false;
										}
									} else {
										bMade = false;
									}
								}
							} else {
								bMade = false;
							}
							drPatch.Close();
						}
					} else {
						// No base row was found even after the fallback, so the Patch table is
						// searched by this row's own name. Only the first row is checked, with no
						// CatalogID comparison.
						if (sFileName.Length > 255) {
							sNameLongPath = sFileName.Substring(0, 250);
						} else {
							sNameLongPath = sFileName;
						}
						sQuery = "SELECT * FROM Patch WHERE FileName = @FileName AND SetNameID = " + lSetID + " AND PatchStatus = 0";
						sqlComm.CommandText = sQuery;
						sqlComm.Parameters.Clear();
						sqlComm.Parameters.AddWithValue("@FileName", sNameLongPath);
						Restore.UIControls.Manager.WriteLog("QUERY 6 - " + sqlComm.CommandText);
						if (sqlComm.Connection.State != System.Data.ConnectionState.Open) {
							sqlComm.Connection.Open();
						}
						SqlDataReader drPatch = sqlComm.ExecuteReader();
						if (drPatch.HasRows) {
							if (drPatch.Read()) {
								sBFile = getPatchRefPath();
								sFile_Override = NGrestoreUI.AppendBS(sBFile) + drPatch.GetString(drPatch.GetOrdinal("BasePatchName"));
								if (File.Exists(sFile_Override)) {
									bMade = true;
								} else {
									bMade = false;
								}
							} else {
								bMade = false;
							}
						} else {
							bMade = false;
						}
						drPatch.Close();
					}
					// Closes whichever base-search reader is current: the first query's reader or,
					// after the fallback, the second one.
					cReader.Close();
				}

				// The Plugin column decides the extra handling: Active Directory may block the
				// restore, and SQL Server loads connection details for the set.
				if (sType == "Active Directory") {
					sNameLongPath = System.Environment.MachineName;
					// When hasActDir reports Active Directory for this machine, a message is shown
					// and null is returned, with no record built.
					if ((NGrestoreUI.hasActDir(sNameLongPath))) {
						// When bLoadCustom is set, the message text comes from getcultureText with
						// langfile, and the English text is passed as its default.
						if ((bLoadCustom)) {
							MessageBox.Show(getcultureText(langfile, "NGRestore", "sMsg45", "Active Directory is Online, please restart the System in Safe Mode: Directory Services Repair Mode to restore Active Directory"));
						} else {
							MessageBox.Show("Active Directory is Online, please restart the System in Safe Mode: Directory Services Repair Mode to restore Active Directory");
						}
						return null;
					}
				} else if (sType == "SQL Server") {
					// Reads the set's SQLInstance, and the SQLUser and SQLPass values decrypted
					// with NGrestoreUI.StringDecrypt, into locals; NULL columns leave them null.
					sQuery = "SELECT * FROM SetNames WHERE ID = " + lSetID;
					sqlComm.CommandText = sQuery;
					Restore.UIControls.Manager.WriteLog("QUERY 7 - " + sqlComm.CommandText);
					if (sqlComm.Connection.State != System.Data.ConnectionState.Open) {
						sqlComm.Connection.Open();
					}
					cReader = sqlComm.ExecuteReader();
					if (cReader.HasRows) {
						if (cReader.Read()) {
							if (cReader.GetValue(cReader.GetOrdinal("SQLInstance")) != System.DBNull.Value) {
								sSInstance = cReader.GetString(cReader.GetOrdinal("SQLInstance"));
							}
							if (cReader.GetValue(cReader.GetOrdinal("SQLUser")) != System.DBNull.Value) {
								sUser = NGrestoreUI.StringDecrypt(cReader.GetString(cReader.GetOrdinal("SQLUser")));
							}
							if (cReader.GetValue(cReader.GetOrdinal("SQLUser")) != System.DBNull.Value) {
								sPass = NGrestoreUI.StringDecrypt(cReader.GetString(cReader.GetOrdinal("SQLPass")));
							}
						}
					}
					cReader.Close();
				}
				// sFileName is passed for both name arguments. At this point bOverRide is always
				// false and sFilePath is always empty.
				restoreFile = new cRestore(lID, sFileName, sExtension, sPath, lSetID, dStamp, sAttributes, sFileName, iFileType, sStoreName, iEncryptType, sType, sFile, dOrigSize, dPrepSize, lPatchType, sFilePath, bOverRide, sFile_Override, lPatchLongID, sBkupLoc);
                // Base details are attached only for type 2, while type 1 stores the existence
                // check straight on bBaseExists. Other patch types get neither.
                if (lPatchType == 2) {
                    restoreFile.AddBaseInfo(lID_base, sName, sEXtension, sSubfolder_base, lSetID_base, dStampBase, sAttributesBase, sName, lType_base, sStore_base, lEncrypt_base, dOrg_base, dPre_base, bMade);
                }
                else if (lPatchType == 1) {
                    restoreFile.bBaseExists = bMade;
                }
                return restoreFile;
			} catch (Exception ex) {
                // Any failure in reading or querying, on any path above, is reported with
                // ex.Message, localized the same way as the Active Directory message.
                if (bLoadCustom) {
                    MessageBox.Show(getcultureText(langfile, "NGRestore", "sMsg38", "Error in retriving file information from the catalog, Error Information:") + " " + ex.Message);
                } else {
                    MessageBox.Show("Error in retriving file information from the catalog, Error Information: " + ex.Message);
                }
                restoreFile = new cRestore();
				return restoreFile;
			}
		}

		#endregion

		#endregion

	}
}
