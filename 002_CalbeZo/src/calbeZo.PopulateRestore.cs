/*
 * Builds a fuller restore record for one catalog entry by querying the catalog database over the
 * form's shared OLE DB connection. PopulateRestore first copies the caller's cRestore values.
 * Then, by patch type or dependent folder, it finds the base catalog row that a patch or dependent
 * file rests on, and the Patch table row that names its base patch file, and checks whether that
 * file exists under the patch reference path. For the SQL Server plug-in it also reads the set's
 * instance name and decrypted credentials. Everything goes into a new cRestore whose
 * HasFullInformation is 1 on success and 2 when an error reaches the outer handler; all queries
 * share one command object, so in the normal flow each reader is closed before the next query
 * runs.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.VisualBasic.PowerPacks;
using Restore.UIControls;


namespace CalbeZo
{
	public partial class calbeZo : CatalogForm
	{

		/// <summary>
		/// Returns a new record and never writes to cRestCopy. The caller's own values pass
		/// unchanged into the main part of the result, and the lookups only add base-row data, the
		/// version location, BaseExists and SQL credentials. Patch type 1 only sets bBaseExists.
		/// Type 2, or a DependentFolder other than "Full", also loads the base row through
		/// AddBaseInfo. Errors inside the body are logged and returned as HasFullInformation = 2,
		/// so callers must test that flag.
		/// </summary>
		private Restore.UIControls.cRestore PopulateRestore(Restore.UIControls.cRestore cRestCopy)
		{
			Restore.UIControls.Manager.WriteLog("CALLING PopulateRestore(cRestore)...");

			// These hold the base row's values. They keep their defaults when no base row is read
			// and are only used by AddBaseInfo for type 2 and dependent records.
			string vFilename = null;
			string vExtension = null;
			long vCatalogID = 0;
			long vSetNameID = 0;
			DateTime dateStamp = default(DateTime);
			string vAttributes = null;
			int vStoreMethod = 0;
			string vStoreName = null;
			int vEncryptMethod = 0;
			double vOrigSize = 0;
			double vPrepSize = 0;
			string vBasePatchFilename = null;
			string vVersionLocation = null;
			string vSubfolder = null;
			string vBackupLocation = "";
			bool BaseExists = false;
            // lngPatch first holds the base row's LPathID; in the dependent branch it is then
            // reused for the row's Patch column.
            long lngPatch = 0;
			bool vPatchExists = false;
			bool vHasDependent = false;
			string sPatchFile = null;
			string sVersionInstance = "";
			string sVersionUser = "";
			string sVersionPass = "";
			Restore.UIControls.cRestore cRest;
			// A local command bound to the form's shared connection. Each query replaces its
			// CommandText, and the finally block disposes the command while the connection itself
			// is left open.
			System.Data.OleDb.OleDbCommand oleDb = new System.Data.OleDb.OleDbCommand();
			System.Data.OleDb.OleDbDataReader oleReader1 = null;
			System.Data.OleDb.OleDbDataReader oleReader2 = null;

			try {

				oleDb.Connection = oleDB;

				// Local copies of the caller's fields; these, not the base row, become the main
				// constructor arguments of the returned record.
				long vRecordID = cRestCopy.RcdID;
				bool blnUseDepricatedDBPath = cRestCopy.bPathID;
				string sfile = cRestCopy.FileName;
				string sFileOnly = cRestCopy.File;
				string vExt = cRestCopy.Ext;
				long vSetID = cRestCopy.SNID;
				DateTime dtR = cRestCopy.DateStamp;
				string vAttrib = cRestCopy.Attrib;
				int vSMethod = cRestCopy.StoreMethod;
				string vStoreN = cRestCopy.StoreName;
				int vEncrypt = cRestCopy.EncryptMethod;
				string vSubF = cRestCopy.SubFolder;
				double vOrgSize = cRestCopy.OrigSize;
				double vPrepS = cRestCopy.PrepSize;
				long vPType = cRestCopy.PatchType;
				string vPlug = cRestCopy.PlugIn;
				string vDep = cRestCopy.DependentFolder;
				string vFullPF = cRestCopy.FullPFolder;
				vPatchExists = cRestCopy.bPatchExists;
				long vLPathID = cRestCopy.LPathID;
				Restore.UIControls.Manager.WriteLog("PatchType - " + vPType.ToString(), 4);
				Restore.UIControls.Manager.WriteLog("FileName - " + cRestCopy.FileName, 4);
				Restore.UIControls.Manager.WriteLog("File - " + cRestCopy.File, 4);
				Restore.UIControls.Manager.WriteLog("LPathID - " + cRestCopy.LPathID, 4);

				string odbcQuery;
				// Type 1 only settles BaseExists. It looks for the Patch row with PatchStatus 0
				// for this name and set whose CatalogID equals the record's own ID, and checks
				// that row's base patch file.
				if (vPType == 1) {
					try {

						// Names over 255 characters are matched through LongPaths256 by comparing
						// SourceFolder + '\' + SourceFile with the full name, taking the first
						// row. A 300-character path uses this join; a 200-character one is
						// compared with Patch.FileName directly. Quotes are doubled, so O'Neil.doc
						// becomes O''Neil.doc in the SQL text.
						if (sfile.Length > 255) {
							odbcQuery = "SELECT Top 1 P.* FROM ((Patch P " + " LEFT JOIN [Catalog] C ON C.SetNameID = P.SetNameID AND P.FileName = C.FileName) " + " LEFT JOIN LongPaths256 L ON L.SetNameID = C.SetNameID AND L.LPathID = C.LPathID) " + " WHERE (L.SourceFolder + '\\' + L.SourceFile) = '" + sfile.Replace("'", "''") + "' AND L.SetNameID = " + vSetID + " AND P.PatchStatus = 0";

						} else {
							odbcQuery = "SELECT * FROM Patch WHERE FileName = '" + sfile.Replace("'", "''") + "' AND SetNameID = " + vSetID + " AND PatchStatus = 0";
						}

						oleDb.CommandText = odbcQuery;
						Restore.UIControls.Manager.WriteLog("QUERY 1 - " + oleDb.CommandText);

						// The shared connection is opened on demand before each query; this method
						// never closes it.
						if (oleDb.Connection.State != System.Data.ConnectionState.Open) {
							oleDb.Connection.Open();
						}

						oleReader1 = oleDb.ExecuteReader();

						Restore.UIControls.Manager.WriteLog("oleReader1.HasRows - " + oleReader1.HasRows);

						if (oleReader1.HasRows) {

							while (oleReader1.Read()) {
								Restore.UIControls.Manager.WriteLog("step 1");

								// Only the row whose CatalogID is this record's ID decides the
								// result, and reading stops at that row.
								if (vRecordID == Convert.ToInt32(oleReader1["CatalogID"])) {
									Restore.UIControls.Manager.WriteLog("step 2");
									// Version location is the patch reference path from
									// getPatchRefPath, joined by AppendBS, followed by
									// BasePatchName; BaseExists then follows File.Exists on that
									// path.
									vVersionLocation = NGrestoreUI.AppendBS(getPatchRefPath()) + oleReader1.GetString(oleReader1.GetOrdinal("BasePatchName"));
									Restore.UIControls.Manager.WriteLog("step 3 - " + vVersionLocation);

									if (File.Exists(vVersionLocation)) {
										BaseExists = true;
									} else {
										BaseExists = false;
									}
									break;
								} else {
									// Every non-matching row resets BaseExists to false, so if no
									// row matches, the loop ends with false.
									BaseExists = false;
								}
							}

						} else {
							BaseExists = false;
						}

						Restore.UIControls.Manager.WriteLog("BaseExists - " + BaseExists);
						oleReader1.Close();
					} catch (Exception exp) {
						oleReader1.Close();
						Restore.UIControls.Manager.WriteLog("Excp - " + exp.Message.ToString());
					}

				}

				// Type 2 takes the newest FullCatalog row marked Patch = 1 for the same file and
				// set as the base, reads it, then checks its base patch file. The else-if further
				// down hangs on this test, so every other type, type 1 included, can still take
				// the dependent-folder branch.
				if (vPType == 2) {
					Restore.UIControls.Manager.WriteLog("FullPFolder - " + vFullPF);
					//*******************************************************************

					try {

						if (!string.IsNullOrEmpty(vFullPF)) {

							// vFullPF is replaced by a SQL fragment. "Docs/Reports" yields
							// SubFolder LIKE 'Docs/Reports' OR LIKE 'Docs/Reports/', so both
							// spellings match; "Docs/Reports/" yields only its own form.
							if (!vFullPF.EndsWith("/")) {
								vFullPF = " (([SubFolder] LIKE '" + vFullPF.Replace("'", "''") + "') OR " + "([SubFolder] LIKE '" + vFullPF.Replace("'", "''") + "/')) ";
							} else {
								vFullPF = " ([SubFolder] LIKE '" + vFullPF.Replace("'", "''") + "') ";
							}

							// With a long path ID, the bare file name (cRestCopy.File) is matched;
							// otherwise the full name sfile is used.
							if (vLPathID > 0)
								odbcQuery = "SELECT * FROM FullCatalog " + " WHERE [Filename] = '" + cRestCopy.File.Replace("'", "''") + "' AND SetNameID = " + vSetID + " AND " + vFullPF + " AND Patch = 1 ORDER BY DateStamp DESC";
							else
								odbcQuery = "SELECT * FROM FullCatalog " + " WHERE [Filename] = '" + sfile.Replace("'", "''") + "' AND SetNameID = " + vSetID + " AND " + vFullPF + " AND Patch = 1 ORDER BY DateStamp DESC";
						} else if (vLPathID > 0) {
							// Without a folder, only rows with a lower ID than this record count,
							// so the base is the newest earlier Patch = 1 row by DateStamp. For
							// record 120, row 95 can be chosen but row 130 cannot.
							odbcQuery = "SELECT * FROM FullCatalog " + " WHERE [Filename] = '" + cRestCopy.File.Replace("'", "''") + "' AND SetNameID = " + vSetID + " AND ID < " + vRecordID + " AND Patch = 1 ORDER BY DateStamp DESC";
						} else {
							odbcQuery = "SELECT * FROM FullCatalog " + " WHERE [Filename] = '" + sfile.Replace("'", "''") + "' AND SetNameID = " + vSetID + " AND ID < " + vRecordID + " AND Patch = 1 ORDER BY DateStamp DESC";
						}

						oleDb.CommandText = odbcQuery;
						Restore.UIControls.Manager.WriteLog("QUERY 2 - " + oleDb.CommandText);

						if (oleDb.Connection.State != System.Data.ConnectionState.Open) {
							oleDb.Connection.Open();
						}

						oleReader1 = oleDb.ExecuteReader();

						try {

							//basically covering the scenario where the folder is full path and the file is not patch...
							//...be default the first query will return empty result so try the second...
							if (!oleReader1.HasRows) {
								Restore.UIControls.Manager.WriteLog("sqlReader1.HasRows(1) - " + oleReader1.HasRows);

								if (!string.IsNullOrEmpty(vFullPF)) {
									//we have to retain the first check querying for subfolder and filename
									//...as if it returns 0 rows, go for subfolder and no filename check...
									string mFullPF = FirstSlash(cRestCopy.FullPFolder);

									// This fallback compares SubFolder exactly with FirstSlash of
									// the caller's FullPFolder, because vFullPF now holds the SQL
									// fragment. Long-path records match on LPathID instead of the
									// file name.
									if (vLPathID > 0)
										odbcQuery = "SELECT * FROM FullCatalog WHERE LPathID = " + vLPathID + " AND SetNameID = " + vSetID + " AND SubFolder = '" + mFullPF.Replace("'", "''") + "' AND Patch = 1 ORDER BY DateStamp DESC";
									else
										odbcQuery = "SELECT * FROM FullCatalog WHERE [Filename] = '" + sfile.Replace("'", "''") + "' AND SetNameID = " + vSetID + " AND " + "SubFolder = '" + mFullPF.Replace("'", "''") + "' AND Patch = 1 ORDER BY DateStamp DESC";

								} else if (vLPathID > 0) {
									odbcQuery = "SELECT * FROM FullCatalog WHERE LPathID = " + vLPathID + " AND SetNameID = " + vSetID + " AND ID < " + vRecordID + " AND Patch = 1 ORDER BY DateStamp DESC";
								} else {
									odbcQuery = "SELECT * FROM FullCatalog WHERE [Filename] = '" + sfile.Replace("'", "''") + "' AND SetNameID = " + vSetID + " AND " + "ID < " + vRecordID + " AND Patch = 1 ORDER BY DateStamp DESC";
								}
								// The empty reader must be closed before the command runs again,
								// because an open data reader keeps its connection busy.
								oleReader1.Close();

								oleDb.CommandText = odbcQuery;
								Restore.UIControls.Manager.WriteLog("QUERY 3 - " + oleDb.CommandText);

								if (oleDb.Connection.State != System.Data.ConnectionState.Open) {
									oleDb.Connection.Open();
								}

								oleReader1 = oleDb.ExecuteReader();
							}

						} catch (Exception exp) {
							oleReader1.Close();
							Restore.UIControls.Manager.WriteLog("Excp - " + exp.Message.ToString());
						}

					} catch (Exception exp) {
						oleReader1.Close();
						Restore.UIControls.Manager.WriteLog("Excp - " + exp.Message.ToString());
					}

					//*******************************************************************
					if (oleReader1.HasRows) {
						Restore.UIControls.Manager.WriteLog("sqlReader1.HasRows(2) - " + oleReader1.HasRows);

						if (oleReader1.Read()) {

							lngPatch = 0;
							Restore.UIControls.Manager.WriteLog("step - 1");

							// Missing numeric columns fall back to 0 and a missing SubFolder to
							// "". Extension, SetNameID, DateStamp and Attributes are read
							// directly.
							if (oleReader1["ID"] == null || oleReader1["ID"] == DBNull.Value) {
								vCatalogID = 0;
							} else {
								vCatalogID = Convert.ToInt32(oleReader1["ID"]);
							}

							if (oleReader1.GetValue(oleReader1.GetOrdinal("Filename")) == DBNull.Value) {
								if (oleReader1["LPathID"] == null || oleReader1["LPathID"] == DBNull.Value) {
									lngPatch = 0;
								} else {
									lngPatch = Convert.ToInt32(oleReader1["LPathID"]);
								}
							} else {
								vFilename = oleReader1.GetString(oleReader1.GetOrdinal("Filename"));
							}

							Restore.UIControls.Manager.WriteLog("step - 2");

							// lngPatch is set from LPathID whether or not Filename was present. So
							// the LongPaths lookup below runs for any row with a positive LPathID,
							// and then replaces vFilename.
							if (oleReader1["LPathID"] == null || oleReader1["LPathID"] == DBNull.Value) {
								lngPatch = 0;
							} else {
								lngPatch = Convert.ToInt32(oleReader1["LPathID"]);
							}

							vExtension = oleReader1.GetString(oleReader1.GetOrdinal("Extension"));
							vSetNameID = oleReader1.GetInt32(oleReader1.GetOrdinal("SetNameID"));
							dateStamp = oleReader1.GetDateTime(oleReader1.GetOrdinal("DateStamp"));

							Restore.UIControls.Manager.WriteLog("step - 3");
							// Attributes are read as text and passed through
							// NGrestoreUI.DecryptString before being kept.
							vAttributes = NGrestoreUI.DecryptString(oleReader1.GetString(oleReader1.GetOrdinal("Attributes")));

							if (oleReader1["StoreMethod"] == null || oleReader1["StoreMethod"] == DBNull.Value) {
								vStoreMethod = 0;
							} else {
								vStoreMethod = Convert.ToInt32(oleReader1["StoreMethod"]);
							}

							if (oleReader1["EncryptMethod"] == null || oleReader1["EncryptMethod"] == DBNull.Value) {
								vEncryptMethod = 0;
							} else {
								vEncryptMethod = Convert.ToInt32(oleReader1["EncryptMethod"]);
							}

							Restore.UIControls.Manager.WriteLog("step - 4");

							if (oleReader1["SubFolder"] == null || oleReader1["SubFolder"] == DBNull.Value) {
								vSubfolder = "";
							} else {
								vSubfolder = Convert.ToString(oleReader1["SubFolder"]);
							}

							// Store method 0 stores the file under its own name plus the caller's
							// extension (vExt), not the base row's Extension. A long-path row has no
							// Filename, so its name is taken from LongPaths below.
							if (vStoreMethod == 0) {
								if (vFilename != null) {
									vStoreName = vFilename + "." + vExt;
								}
							} else {
								vStoreName = oleReader1.GetString(oleReader1.GetOrdinal("StoreName"));
							}

							Restore.UIControls.Manager.WriteLog("step - 5");

							if (oleReader1["OrigSize"] == null || oleReader1["OrigSize"] == DBNull.Value) {
								vOrigSize = 0;
							} else {
								vOrigSize = Convert.ToDouble(oleReader1["OrigSize"]);
							}

							if (oleReader1["PrepSize"] == null || oleReader1["PrepSize"] == DBNull.Value) {
								vPrepSize = 0;
							} else {
								vPrepSize = Convert.ToDouble(oleReader1["PrepSize"]);
							}

							// Closed here because the LongPaths and Patch queries that follow
							// reuse the same command and connection.
							oleReader1.Close();

							Restore.UIControls.Manager.WriteLog("PatchType - " + vPType.ToString());
							Restore.UIControls.Manager.WriteLog("FileName - " + cRestCopy.FileName);
							Restore.UIControls.Manager.WriteLog("File - " + cRestCopy.File);
							Restore.UIControls.Manager.WriteLog("LPathID - " + cRestCopy.LPathID);

							// vFilename becomes the LongPath text. The store name is only built
							// from it when store method 0 left none: a null Filename with LongPath
							// C:\Data\Report and vExt docx gives C:\Data\Report.docx.
							if (lngPatch > 0) {
								oleDb.CommandText = "SELECT * FROM LongPaths WHERE PathID = " + lngPatch;
								Restore.UIControls.Manager.WriteLog("QUERY 4 - " + oleDb.CommandText);

								if (oleDb.Connection.State != System.Data.ConnectionState.Open) {
									oleDb.Connection.Open();
								}

								try {
									oleReader2 = oleDb.ExecuteReader();

									if (oleReader2.Read()) {
										vFilename = oleReader2.GetString(oleReader2.GetOrdinal("LongPath"));
										if (vStoreMethod == 0 && vStoreName == null) {
											vStoreName = vFilename + "." + vExt;
										}
									}

									oleReader2.Close();
								} catch (Exception exp) {
									oleReader2.Close();
									Restore.UIControls.Manager.WriteLog("Excp - " + exp.Message.ToString());
								}

							}

							// Same length rule as for type 1, but applied to the base row's name
							// and not the record's.
							if (vFilename.Length > 255) {
								odbcQuery = "SELECT Top 1 P.* FROM ((Patch P " + " LEFT JOIN [Catalog] C ON C.SetNameID = P.SetNameID AND P.FileName = C.FileName) " + " LEFT JOIN LongPaths256 L ON L.SetNameID = C.SetNameID AND L.LPathID = C.LPathID) " + " WHERE (L.SourceFolder + '\\' + L.SourceFile) = '" + vFilename.Replace("'", "''") + "' AND L.SetNameID = " + vSetID + " AND P.PatchStatus = 0";
							} else {
								odbcQuery = "SELECT * FROM Patch WHERE FileName = '" + vFilename.Replace("'", "''") + "'" + " AND SetNameID = " + vSetID + " AND PatchStatus = 0";
							}

							oleDb.CommandText = odbcQuery;
							Restore.UIControls.Manager.WriteLog("QUERY 5 - " + oleDb.CommandText);

							if (oleDb.Connection.State != System.Data.ConnectionState.Open) {
								oleDb.Connection.Open();
							}

							try {
								// The Patch row whose CatalogID equals the base row's ID
								// (vCatalogID), not the record's ID, names the base patch file.
								oleReader2 = oleDb.ExecuteReader();

								if (oleReader2.HasRows) {

									while (oleReader2.Read()) {
										// Only the patch row whose CatalogID is the base row's ID
										// counts, and reading stops at that row.
										if (vCatalogID == Convert.ToInt32(oleReader2["CatalogID"])) {
											vVersionLocation = NGrestoreUI.AppendBS(getPatchRefPath()) + oleReader2.GetString(oleReader2.GetOrdinal("BasePatchName"));

											if (File.Exists(vVersionLocation)) {
												BaseExists = true;
											} else {
												BaseExists = false;
											}
											break;
										} else {
											BaseExists = false;
										}
									}
								} else {
									BaseExists = false;
								}

								oleReader2.Close();

							} catch (Exception exp) {
								oleReader2.Close();
								Restore.UIControls.Manager.WriteLog("Excp - " + exp.Message.ToString());
							}
						}

						// Covers the case where HasRows was true but Read returned false; closing
						// an already closed reader has no further effect.
						oleReader1.Close();
					} else {
						// No base row was found, so this falls back to the Patch row for the
						// record's own name and set. The first row is taken with no CatalogID
						// match, and no base details are loaded.
						oleReader1.Close();

						if (sfile.Length > 255) {
							odbcQuery = "SELECT Top 1 P.* FROM ((Patch P " + " LEFT JOIN [Catalog] C ON C.SetNameID = P.SetNameID AND P.FileName = C.FileName) " + " LEFT JOIN LongPaths256 L ON L.SetNameID = C.SetNameID AND L.LPathID = C.LPathID) " + " WHERE (L.SourceFolder + '\\' + L.SourceFile) = '" + sfile.Replace("'", "''") + "' AND " + " L.SetNameID = " + vSetID + " AND P.PatchStatus = 0";

						} else {
							odbcQuery = "SELECT * FROM Patch WHERE FileName = '" + sfile.Replace("'", "''") + "'" + " AND SetNameID = " + vSetID + " AND PatchStatus = 0";
						}

						oleDb.CommandText = odbcQuery;
						Restore.UIControls.Manager.WriteLog("QUERY 6 - " + oleDb.CommandText);

						if (oleDb.Connection.State != System.Data.ConnectionState.Open) {
							oleDb.Connection.Open();
						}

						try {
							oleReader2 = oleDb.ExecuteReader();

							if (oleReader2.HasRows) {
								if (oleReader2.Read()) {
									vVersionLocation = NGrestoreUI.AppendBS(getPatchRefPath()) + oleReader2.GetString(oleReader2.GetOrdinal("BasePatchName"));

									if (File.Exists(vVersionLocation)) {
										BaseExists = true;
									} else {
										BaseExists = false;
									}
								} else {
									BaseExists = false;
								}
							} else {
								BaseExists = false;
							}

							oleReader2.Close();

						} catch (Exception exp) {
							oleReader2.Close();
							Restore.UIControls.Manager.WriteLog("Excp - " + exp.Message.ToString());
						}

					}
				} else if (!string.IsNullOrEmpty(vDep) & vDep != "Full") {
					vHasDependent = true;

					if (blnUseDepricatedDBPath) {
						odbcQuery = "SELECT * FROM FullCatalog" + " WHERE LongPathID = " + vLPathID + " AND SetNameID = " + vSetID + " AND " + "SubFolder LIKE '" + vDep.Replace("'", "''") + "' ORDER BY DateStamp DESC";
					} else {
						odbcQuery = "SELECT * FROM FullCatalog" + " WHERE Filename = '" + sfile.Replace("'", "''") + "' AND SetNameID = " + vSetID + " AND " + "SubFolder LIKE '" + vDep.Replace("'", "''") + "' ORDER BY DateStamp DESC";
					}

					oleDb.CommandText = odbcQuery;
					Restore.UIControls.Manager.WriteLog("QUERY 7 - " + oleDb.CommandText);

					if (oleDb.Connection.State != System.Data.ConnectionState.Open) {
						oleDb.Connection.Open();
					}

					try {
						oleReader1 = oleDb.ExecuteReader();
					} catch (Exception) {
					}

					string PlugIn = "((PLUGIN = '') Or (PLUGIN IS NULL)) ";

					// If the dependent folder gives no row, the query is retried with SubFolder
					// equal to FirstSlash of the full folder. vFullPF is still the caller's raw
					// value here, because the type 2 branch did not run.
					if (!oleReader1.HasRows) {
						string mFullPF = FirstSlash(vFullPF);

						if (blnUseDepricatedDBPath) {
							odbcQuery = "SELECT * FROM FullCatalog" + " WHERE LongPathID = " + vLPathID + " AND SetNameID = " + vSetID + " AND SubFolder = '" + mFullPF.Replace("'", "''") + "' ORDER BY DateStamp DESC";
						} else {
							odbcQuery = "SELECT * FROM FullCatalog" + " WHERE Filename = '" + sfile.Replace("'", "''") + "' AND SetNameID = " + vSetID + " AND SubFolder = '" + mFullPF.Replace("'", "''") + "' ORDER BY DateStamp DESC";

						}
						oleReader1.Close();

						oleDb.CommandText = odbcQuery;
						Restore.UIControls.Manager.WriteLog("QUERY 8 - " + oleDb.CommandText);
                        Restore.UIControls.Manager.WriteLog("PR : RestoreAll - " + Restore.UIControls.Manager.RestoreAll + "; PlugIn - " + PlugIn);

						if (oleDb.Connection.State != System.Data.ConnectionState.Open) {
							oleDb.Connection.Open();
						}

						oleReader1 = oleDb.ExecuteReader();
					}

					// Only the newest row is read; fields default as in the type 2 branch.
					if (oleReader1.Read()) {

						lngPatch = 0;

						if (oleReader1["ID"] == null || oleReader1["ID"] == DBNull.Value) {
							vCatalogID = 0;
						} else {
							vCatalogID = Convert.ToInt32(oleReader1["ID"]);
						}

						if (oleReader1.GetValue(oleReader1.GetOrdinal("Filename")) == DBNull.Value) {
							if (oleReader1["LPathID"] == null || oleReader1["LPathID"] == DBNull.Value) {
								lngPatch = 0;
							} else {
								lngPatch = Convert.ToInt32(oleReader1["LPathID"]);
							}
						} else {
							vFilename = oleReader1.GetString(oleReader1.GetOrdinal("Filename"));
						}

						if (oleReader1["LPathID"] == null || oleReader1["LPathID"] == DBNull.Value) {
							lngPatch = 0;
						} else {
							lngPatch = Convert.ToInt32(oleReader1["LPathID"]);
						}

						vExtension = oleReader1.GetString(oleReader1.GetOrdinal("Extension"));
						vSetNameID = oleReader1.GetInt32(oleReader1.GetOrdinal("SetNameID"));
						dateStamp = oleReader1.GetDateTime(oleReader1.GetOrdinal("DateStamp"));
						vAttributes = NGrestoreUI.DecryptString(oleReader1.GetString(oleReader1.GetOrdinal("Attributes")));

						if (oleReader1["StoreMethod"] == null || oleReader1["StoreMethod"] == DBNull.Value) {
							vStoreMethod = 0;
						} else {
							vStoreMethod = Convert.ToInt32(oleReader1["StoreMethod"]);
						}

						if (oleReader1["EncryptMethod"] == null || oleReader1["EncryptMethod"] == DBNull.Value) {
							vEncryptMethod = 0;
						} else {
							vEncryptMethod = Convert.ToInt32(oleReader1["EncryptMethod"]);
						}

						if (oleReader1["SubFolder"] == null || oleReader1["SubFolder"] == DBNull.Value) {
							vSubfolder = "";
						} else {
							vSubfolder = Convert.ToString(oleReader1["SubFolder"]);
						}

						// A null BackupLocation defaults to the string "1000". Only this branch
						// reads the column, so type 2 records keep the empty default.
						if (oleReader1["BackupLocation"] == null || oleReader1["BackupLocation"] == DBNull.Value) {
							vBackupLocation = "1000";
						} else {
							vBackupLocation = Convert.ToString(oleReader1["BackupLocation"]);
						}

						// A long-path row has no Filename: its store name is set from LongPaths below.
						if (vStoreMethod == 0) {
							if (vFilename != null) {
								vStoreName = vFilename + "." + vExt;
							}
						} else {
							vStoreName = oleReader1.GetString(oleReader1.GetOrdinal("StoreName"));
						}

						if (oleReader1["OrigSize"] == null || oleReader1["OrigSize"] == DBNull.Value) {
							vOrigSize = 0;
						} else {
							vOrigSize = Convert.ToDouble(oleReader1["OrigSize"]);
						}

						if (oleReader1["PrepSize"] == null || oleReader1["PrepSize"] == DBNull.Value) {
							vPrepSize = 0;
						} else {
							vPrepSize = Convert.ToDouble(oleReader1["PrepSize"]);
						}

						// lngPatch switches from the long path ID to the row's Patch flag, so the
						// long path ID is saved first. A null Patch column gives 0.
						long lngLongPath = lngPatch;
						if (oleReader1.GetValue(oleReader1.GetOrdinal("Patch")) == DBNull.Value) {
							lngPatch = 0;
						} else {
							lngPatch = oleReader1.GetInt32(oleReader1.GetOrdinal("Patch"));
						}

						// Unlike type 2, the LongPaths lookup runs only when the row had no
						// Filename. The reader is closed first because the command is reused.
						if (vFilename == null && lngLongPath > 0) {
							oleReader1.Close();
							oleDb.CommandText = "SELECT * FROM LongPaths WHERE PathID = " + lngLongPath;
							oleReader2 = oleDb.ExecuteReader();
							if (oleReader2.Read()) {
								vFilename = oleReader2.GetString(oleReader2.GetOrdinal("LongPath"));
								if (vStoreMethod == 0) {
									vStoreName = vFilename + "." + vExt;
								}
							}
							oleReader2.Close();
						}

						// Names over 255 characters are cut to their first 250, so a 300-character
						// name keeps characters 0 to 249.
						if (vFilename.Length > 255) {
							sPatchFile = vFilename.Substring(0, 250);
						} else {
							sPatchFile = vFilename;
						}

						oleReader1.Close();
					}
					oleReader1.Close();

					// When the base row's Patch flag is 1, the Patch table is searched by the
					// record's own name, cut the same way and replacing sPatchFile. Only rows
					// whose CatalogID matches the base row are looked at.
					if (lngPatch == 1) {
						if (cRestCopy.FileName.Length > 255) {
							sPatchFile = cRestCopy.FileName.Substring(0, 250);
						} else {
							sPatchFile = cRestCopy.FileName;
						}

						odbcQuery = "SELECT * FROM Patch WHERE FileName = '" + sPatchFile.Replace("'", "''") + "' AND SetNameID = " + vSetID + " AND PatchStatus = 0";
						oleDb.CommandText = odbcQuery;
						Restore.UIControls.Manager.WriteLog("QUERY 9 - " + oleDb.CommandText);

						if (oleDb.Connection.State != System.Data.ConnectionState.Open) {
							oleDb.Connection.Open();
						}

						oleReader1 = oleDb.ExecuteReader();

						if (oleReader1.HasRows) {
							while (oleReader1.Read()) {
								if (vCatalogID == Convert.ToInt32(oleReader1["CatalogID"])) {
									//Here the Patch exists check is not done as this patch belongs to Differential...
									string ssBasePather = NGrestoreUI.AppendBS(getPatchRefPath()) + oleReader1.GetString(oleReader1.GetOrdinal("BasePatchName"));
									File.Exists(ssBasePather);
								}
							}

						}

						oleReader1.Close();

					}

				}

				// Plug-in data: only the SQL Server plug-in reads anything into the result.
				if (vPlug == "Active Directory") {

					if (NGrestoreUI.hasActDir(System.Environment.MachineName)) {
						//just checking to see if the domain can be reached...
					}

				} else if (vPlug == "SQL Server") {
					//OLE DB
					odbcQuery = "SELECT * FROM SetNames WHERE ID = " + vSetID;
					// SetNames is looked up by the set ID. Null columns give empty strings, and
					// SQLUser and SQLPass are passed through NGrestoreUI.StringDecrypt before
					// being stored.
					oleDb.CommandText = odbcQuery;
					Restore.UIControls.Manager.WriteLog("QUERY 10 - " + oleDb.CommandText);

					if (oleDb.Connection.State != System.Data.ConnectionState.Open) {
						oleDb.Connection.Open();
					}

					oleReader2 = oleDb.ExecuteReader();

					if (oleReader2.HasRows) {

						if (oleReader2.Read()) {
							if (oleReader2.GetValue(oleReader2.GetOrdinal("SQLInstance")) == DBNull.Value) {
								sVersionInstance = "";
							} else {
								sVersionInstance = oleReader2.GetString(oleReader2.GetOrdinal("SQLInstance"));
							}

							if (oleReader2.GetValue(oleReader2.GetOrdinal("SQLUser")) == DBNull.Value) {
								sVersionUser = "";
							} else {
								sVersionUser = NGrestoreUI.StringDecrypt(oleReader2.GetString(oleReader2.GetOrdinal("SQLUser")));
							}

							if (oleReader2.GetValue(oleReader2.GetOrdinal("SQLPass")) == DBNull.Value) {
								sVersionPass = "";
							} else {
								sVersionPass = NGrestoreUI.StringDecrypt(oleReader2.GetString(oleReader2.GetOrdinal("SQLPass")));
							}
						}

					}

					oleReader2.Close();

					Restore.UIControls.Manager.WriteLog("SQLInstance - " + sVersionInstance.ToString());
					Restore.UIControls.Manager.WriteLog("SQLUser - " + sVersionUser.ToString());
					// The password is masked in the log, which shows only ******** or an empty
					// string.
					Restore.UIControls.Manager.WriteLog("SQLPass - " + (string.IsNullOrEmpty(sVersionPass) ? "" : "********"));

				}

				Restore.UIControls.Manager.WriteLog("cRest - sfile : " + sfile.ToString());
				Restore.UIControls.Manager.WriteLog("cRest - sFileOnly : " + sFileOnly.ToString());

				// The main record is built from the caller's values, with sfile passed twice. The
				// base row's values are added separately below.
				cRest = new Restore.UIControls.cRestore(vRecordID, sfile, vExt, vSubF, vSetID, dtR, vAttrib, sfile, vSMethod, vStoreN, vEncrypt, vPlug, sFileOnly, vOrgSize, vPrepS, vPType, vBasePatchFilename, vPatchExists, vVersionLocation, vLPathID, vBackupLocation);
				cRest.SQLInstance = sVersionInstance;
				cRest.SQLUser = sVersionUser;
				cRest.SQLPass = sVersionPass;

				// Base details are attached for type 2 and dependent records, with BaseExists as
				// the last argument and vFilename passed twice. Type 1 records only get
				// bBaseExists.
				if (vPType == 2 || vHasDependent == true) {
					cRest.AddBaseInfo(vCatalogID, vFilename, vExtension, vSubfolder, vSetNameID, dateStamp, vAttributes, vFilename, vStoreMethod, vStoreName, vEncryptMethod, vOrigSize, vPrepSize, BaseExists);
				} else if (vPType == 1) {
					cRest.bBaseExists = BaseExists;
				}

				if (vHasDependent == true) {
					cRest.HasDependentFile = true;
					cRest.DependentFolder = vDep;
				}

				// 1 marks a fully populated record; the catch below uses 2.
				cRest.HasFullInformation = 1;

			} catch (Exception exp) {
				Restore.UIControls.Manager.WriteLog("Error in PopulateRestore(cRestore) - " + exp.Message);
				// An empty record with HasFullInformation = 2 tells callers that population
				// failed.
				cRest = new Restore.UIControls.cRestore();
				cRest.HasFullInformation = 2;
			} finally {
				// Readers left open by an early exception are closed here. The command is
				// disposed, but the shared connection stays open for later calls.
				if (oleReader1 != null && !oleReader1.IsClosed) oleReader1.Close();
				if (oleReader2 != null && !oleReader2.IsClosed) oleReader2.Close();
				oleDb.Dispose();
			}

			return cRest;
		}
	}

}
