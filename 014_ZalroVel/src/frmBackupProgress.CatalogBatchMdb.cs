/*
 * Moves the current backup set's Catalog rows through a Catalog_Temp table in an OleDb database,
 * one batch at a time. GetCatalogRecordsforBatch reads up to intBatchCount rows for
 * BackupSet_Info.SetNameID through getDataforBatch_OLDB. InsertCatalogforPerpBatch_MDB copies
 * those rows into Catalog_Temp, ClearCatalogforPerpBatch_MDB deletes from Catalog every ID found
 * in Catalog_Temp, GetCatalogTempRecordsforBatch reads Catalog_Temp back, and
 * ClearCatalogTempforTranspBatch_MDB empties it. The read, insert and caller-supplied delete paths
 * retry two error texts with waits of MDB_DELAY: they reopen the connection for "placed in a state
 * by user" and rerun the same command for "currently locked". Errors naming resource exhaustion,
 * an unspecified error or a lock are copied into the shared sScan_DBError field and passed to
 * WriteBackupErrorinSessioninfo. Failures are caught and logged, and some reach callers only as a
 * null table or a false result.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace ZalroVel
{
	public partial class frmBackupProgress : Form
	{
		/// <summary>
		/// Runs sQuery and returns the first table of a DataSet filled under the name tblName, or
		/// null when no table was added. The outer loop gives each attempt its own connection, and
		/// the inner loop reruns Fill on that connection. A query that matches nothing gives an
		/// empty table rather than null, and GetCatalogRecordsforBatch relies on that to tell the
		/// end of the data from a failed read.
		/// </summary>
		private DataTable getDataforBatch_OLDB(string sQuery, string tblName, string sConnString)
		{
			// Created once per call, so every attempt, including those after a reconnect, fills
			// this same DataSet.
			DataSet dataSet = new DataSet();
			// Stays null until a table is taken after Fill; every exit of the method returns this
			// variable.
			DataTable dt = null;
			int iStateRetry = 0;
			int iLockRetry = 0;
			// Two retry counters span the whole call. iStateRetry counts "placed in a state by user"
			// errors, which drop and reopen the connection. iLockRetry counts "currently locked" errors,
			// which retry on the same open connection. Each is capped by MDB_RETRY_COUNT, so one
			// call sleeps at most 2 × MDB_RETRY_COUNT times. With a count of 3 and a delay of 500
			// ms, that is 6 × 500 = 3000 ms before giving up.
			while (true)
			{
				// Set only by a state error with retries left. It makes the code after the using
				// block restart the outer loop with a new connection instead of returning.
				bool bReconnect = false;
				try
				{
					using (OleDbConnection oleDbConnection = new OleDbConnection(sConnString))
					{
						// Made once per connection and reused by every Fill retry on that
						// connection.
						OleDbCommand oleDbCommand = new OleDbCommand(sQuery, oleDbConnection);
						oleDbConnection.Open();
						while (true)
						{
							// A new adapter on each pass wraps the same command, so a lock retry
							// reruns exactly the same query.
							OleDbDataAdapter oleDbDataAdapter = new OleDbDataAdapter(oleDbCommand);
							try
							{
								oleDbDataAdapter.Fill(dataSet, tblName);
							}
							catch (Exception exception)
							{
								// Errors are told apart by their lower-cased message text. With
								// retries left, a state error waits, leaves the inner loop and
								// lets the using block dispose the connection, so the next attempt
								// reopens it. Once iStateRetry reaches MDB_RETRY_COUNT, the error
								// goes to BACKUP_LOG and handling falls through to the checks
								// below.
								if (exception.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
								{
									if (iStateRetry >= frmBackupProgress.MDB_RETRY_COUNT)
									{
										this.log.WriteLog(string.Concat("Excp(getDataforBatch_OLDB(DB)) - ", exception.ToString()), frmBackupProgress.LOG0, frmBackupProgress.BACKUP_LOG, "S");
									}
									else
									{
										Thread.Sleep(frmBackupProgress.MDB_DELAY);
										iStateRetry++;
										bReconnect = true;
										break;
									}
								}
								// A lock error retries Fill on the same open connection. With
								// MDB_RETRY_COUNT 3, the fourth lock error in one call finds
								// iLockRetry at 3, is written to BACKUP_LOG and falls through.
								if (exception.Message.ToString().ToLower().Contains("could not update; currently locked"))
								{
									if (iLockRetry < frmBackupProgress.MDB_RETRY_COUNT)
									{
										Thread.Sleep(frmBackupProgress.MDB_DELAY);
										iLockRetry++;
										continue;
									}
									else
									{
										this.log.WriteLog(string.Concat("Excp(getDataforBatch_OLDB(DB)) - ", exception.ToString()), frmBackupProgress.LOG0, frmBackupProgress.BACKUP_LOG, "S");
									}
								}
								// Only these three texts are recorded in sScan_DBError and passed
								// on. A lock error gets here only after its retries are spent,
								// because earlier ones leave through continue.
								if (exception.Message.ToString().ToLower().Contains("system resource exceeded") || exception.Message.ToString().ToLower().Contains("unspecified error") || exception.Message.ToString().ToLower().Contains("could not update; currently locked"))
								{
									this.sScan_DBError = exception.Message.ToString();
									this.WriteBackupErrorinSessioninfo(this.sScan_DBError);
								}
								// A Fill error that did not leave the loop is logged with its
								// query. Control then moves on to the cleanup and table steps, so
								// a failed read still ends in a return and not a throw.
								this.log.WriteLog(string.Concat("Excp(getDataforBatch_OLDB(adapter)). Err --- ", exception.Message.ToString()), LOG0, SESSION_LOG, "");
								this.log.WriteLog(string.Concat("Excp(getDataforBatch_OLDB(adapter)). sQuery --- ", sQuery.ToString()), LOG0, SESSION_LOG, "");
							}
							// The filled DataSet is disconnected, so the command, adapter and
							// connection can be released before the table is read from it.
							try
							{
								oleDbCommand.Dispose();
								oleDbDataAdapter.Dispose();
								oleDbConnection.Close();
								oleDbConnection.Dispose();
							}
							catch (Exception exception3)
							{
								if (exception3.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
								{
									if (iStateRetry >= frmBackupProgress.MDB_RETRY_COUNT)
									{
										this.log.WriteLog(string.Concat("Excp(getDataforBatch_OLDB(DB)) - ", exception3.ToString()), frmBackupProgress.LOG0, frmBackupProgress.BACKUP_LOG, "S");
									}
									else
									{
										Thread.Sleep(frmBackupProgress.MDB_DELAY);
										iStateRetry++;
										bReconnect = true;
										break;
									}
								}
								if (exception3.Message.ToString().ToLower().Contains("could not update; currently locked"))
								{
									if (iLockRetry < frmBackupProgress.MDB_RETRY_COUNT)
									{
										Thread.Sleep(frmBackupProgress.MDB_DELAY);
										iLockRetry++;
										continue;
									}
									else
									{
										this.log.WriteLog(string.Concat("Excp(getDataforBatch_OLDB(DB)) - ", exception3.ToString()), frmBackupProgress.LOG0, frmBackupProgress.BACKUP_LOG, "S");
									}
								}
								if (exception3.Message.ToString().ToLower().Contains("system resource exceeded") || exception3.Message.ToString().ToLower().Contains("unspecified error") || exception3.Message.ToString().ToLower().Contains("could not update; currently locked"))
								{
									this.sScan_DBError = exception3.Message.ToString();
									this.WriteBackupErrorinSessioninfo(this.sScan_DBError);
								}
							}
							try
							{
								// The DataSet holds only what Fill added under tblName, so its
								// first table is the result. If Fill failed before adding a table,
								// Tables is empty and dt stays null.
								if (dataSet != null && dataSet.Tables != null && dataSet.Tables.Count > 0)
								{
									dt = dataSet.Tables[0];
								}
								// Leaves the inner loop with bReconnect still false, so the method
								// goes on to return dt.
								break;
							}
							catch (Exception exception2)
							{
								if (exception2.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
								{
									if (iStateRetry >= frmBackupProgress.MDB_RETRY_COUNT)
									{
										this.log.WriteLog(string.Concat("Excp(getDataforBatch_OLDB(DB)) - ", exception2.ToString()), frmBackupProgress.LOG0, frmBackupProgress.BACKUP_LOG, "S");
									}
									else
									{
										Thread.Sleep(frmBackupProgress.MDB_DELAY);
										iStateRetry++;
										bReconnect = true;
										break;
									}
								}
								if (exception2.Message.ToString().ToLower().Contains("could not update; currently locked"))
								{
									if (iLockRetry < frmBackupProgress.MDB_RETRY_COUNT)
									{
										Thread.Sleep(frmBackupProgress.MDB_DELAY);
										iLockRetry++;
										continue;
									}
									else
									{
										this.log.WriteLog(string.Concat("Excp(getDataforBatch_OLDB(DB)) - ", exception2.ToString()), frmBackupProgress.LOG0, frmBackupProgress.BACKUP_LOG, "S");
									}
								}
								if (exception2.Message.ToString().ToLower().Contains("system resource exceeded") || exception2.Message.ToString().ToLower().Contains("unspecified error") || exception2.Message.ToString().ToLower().Contains("could not update; currently locked"))
								{
									this.sScan_DBError = exception2.Message.ToString();
									this.WriteBackupErrorinSessioninfo(this.sScan_DBError);
								}
								this.log.WriteLog(string.Concat("Excp(getDataforBatch_OLDB(dsData)). Err --- ", exception2.Message.ToString()), LOG0, SESSION_LOG, "");
								// Any error while taking the table forces the result to null.
								dt = null;
								break;
							}
						}
					}
					// Restarts the outer loop. Both retry counters keep their values, so the caps
					// count across reconnects.
					if (bReconnect)
					{
						continue;
					}
					try
					{
						dataSet.Dispose();
					}
					catch (Exception exception4)
					{
						// A state error while disposing the DataSet restarts the whole read from a
						// new connection.
						if (exception4.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
						{
							if (iStateRetry >= frmBackupProgress.MDB_RETRY_COUNT)
							{
								this.log.WriteLog(string.Concat("Excp(getDataforBatch_OLDB(DB)) - ", exception4.ToString()), frmBackupProgress.LOG0, frmBackupProgress.BACKUP_LOG, "S");
							}
							else
							{
								Thread.Sleep(frmBackupProgress.MDB_DELAY);
								iStateRetry++;
								continue;
							}
						}
						if (exception4.Message.ToString().ToLower().Contains("system resource exceeded") || exception4.Message.ToString().ToLower().Contains("unspecified error") || exception4.Message.ToString().ToLower().Contains("could not update; currently locked"))
						{
							this.sScan_DBError = exception4.Message.ToString();
							this.WriteBackupErrorinSessioninfo(this.sScan_DBError);
						}
					}
					// Normal exit: the taken table, an empty table when no rows matched, or null
					// when Fill added nothing.
					return dt;
				}
				catch (Exception exception1)
				{
					// Errors outside the per-step catches, such as a failed Open, are not retried.
					// They are logged, and dt is returned, which is null unless a table was
					// already taken.
					if (exception1.Message.ToString().ToLower().Contains("system resource exceeded") || exception1.Message.ToString().ToLower().Contains("unspecified error") || exception1.Message.ToString().ToLower().Contains("could not update; currently locked"))
					{
						this.sScan_DBError = exception1.Message.ToString();
						this.WriteBackupErrorinSessioninfo(this.sScan_DBError);
					}
					this.log.WriteLog(string.Concat("Excp(getDataforBatch_OLDB()). Err --- ", exception1.Message.ToString()), LOG0, SESSION_LOG, "");
					return dt;
				}
			}
		}

		/// <summary>
		/// Reads the next batch of Catalog rows for the current backup set, at most intBatchCount
		/// rows in ascending ID order. The query always starts from the lowest matching ID, so a
		/// second call returns the same rows unless they leave Catalog or the set in between.
		/// Returns null when the read failed, or an empty table when the set has no rows left. In
		/// the empty case it also removes the leftover temporary database file.
		/// </summary>
		private DataTable GetCatalogRecordsforBatch(string sConnString)
		{
			this.log.WriteLog("Calling GetCatalogRecordsforBatch()...", frmBackupProgress.LOG3, frmBackupProgress.SESSION_LOG, "");
			// The table created here is dropped at once. dataTable holds null until the read
			// returns, and that null is what the catch hands back.
			DataTable dataTable = new DataTable();
			dataTable = null;
			try
			{
				// Example: with intBatchCount 500 and SetNameID 7, the text is SELECT TOP 500 *
				// FROM [Catalog] WHERE [SetNameID] = 7 ORDER BY [ID]. It is kept in the shared
				// sQuery field, which GetCatalogTempRecordsforBatch also overwrites.
				this.sQuery = string.Concat(new object[] { "SELECT TOP ", this.intBatchCount.ToString(), " * FROM [Catalog] WHERE [SetNameID] = ", BackupSet_Info.SetNameID, " ORDER BY [ID]" });
				dataTable = this.getDataforBatch_OLDB(this.sQuery, "Catalog", sConnString);
				// Null comes back only from a failed read, so it is returned as is and the
				// temporary database is left alone.
				if (dataTable == null)
				{
					this.log.WriteLog("GetCatalogRecordsforBatch () --> dtCatTemp - null, read failed", LOG0, SESSION_LOG, "");
					return dataTable;
				}
				// An empty result is the end-of-set case, so leftover temporary database
				// files are removed here.
				if (dataTable == null || dataTable.Rows.Count <= 0)
				{
					this.log.WriteLog("GetCatalogRecordsforBatch () --> dtCatTemp.Rows.Count - 0", LOG0, SESSION_LOG, "");
					// Cleanup needs both names. If either is empty, nothing is deleted and only a
					// log line is written.
					if (string.IsNullOrEmpty(DBConn.Active_TransDB_Name))
					{
						this.log.WriteLog("GetCatalogRecordsforBatch () --> DBConn.Active_TransDB_Name - Empty", LOG0, SESSION_LOG, "");
					}
					else if (string.IsNullOrEmpty(this.sTempDBName))
					{
						this.log.WriteLog("GetCatalogRecordsforBatch () --> sTempDBName - Empty", LOG0, SESSION_LOG, "");
					}
					else
					{
						this.log.WriteLog(string.Concat("GetCatalogRecordsforBatch () --> sTempDBName - ", this.sTempDBName), LOG0, SESSION_LOG, "");
						// When the temporary name equals the active transaction database, the file
						// is deleted only once IsScanCompleted is set. A different temporary name
						// is deleted whenever its file exists.
						if (!(this.sTempDBName != DBConn.Active_TransDB_Name))
						{
							// The path joins DB_Path and sTrans_DB_Folder, each passed through
							// AppendBS, then the file name.
							if (this.IsScanCompleted && File.Exists(AppendBS(DBConn.DB_Path) + AppendBS(this.sTrans_DB_Folder) + this.sTempDBName))
							{
								File.Delete(AppendBS(DBConn.DB_Path) + AppendBS(this.sTrans_DB_Folder) + this.sTempDBName);
								// Clearing the name makes later empty batches skip the delete.
								this.sTempDBName = "";
							}
						}
						else if (File.Exists(AppendBS(DBConn.DB_Path) + AppendBS(this.sTrans_DB_Folder) + this.sTempDBName))
						{
							File.Delete(AppendBS(DBConn.DB_Path) + AppendBS(this.sTrans_DB_Folder) + this.sTempDBName);
							this.sTempDBName = "";
						}
					}
				}
				else
				{
					this.log.WriteLog(string.Concat("GetCatalogRecordsforBatch () --> dtCatTemp.Rows.Count - ", dataTable.Rows.Count.ToString()), LOG0, SESSION_LOG, "");
				}
				return dataTable;
			}
			catch (Exception exception)
			{
				// A failure here, such as a File.Delete error, is logged, and the table already
				// read is still returned.
				this.log.WriteLog(string.Concat("Excp(GetCatalogRecordsforBatch()). Err --- ", exception.Message.ToString()), LOG0, SESSION_LOG, "");
				return dataTable;
			}
		}

		/// <summary>
		/// Copies the next Catalog batch into Catalog_Temp with one INSERT per row. Returns true
		/// when the row loop ran to its end, and false when there was no batch or the connection
		/// could not be set up. A row whose INSERT fails without being retried is logged and
		/// skipped, and the method still returns true, so true does not prove every row was copied.
		/// A retried state error reconnects and starts over from a fresh batch read.
		/// </summary>
		private bool InsertCatalogforPerpBatch_MDB(string sConnString)
		{
			bool bRet;
			int iStateRetry = 0;
			int iLockRetry = 0;
			while (true)
			{
				bool bReconnect = false;
				try
				{
					this.log.WriteLog("Calling InsertCatalogforPerpBatch_MDB()...", frmBackupProgress.LOG3, frmBackupProgress.SESSION_LOG, "");
					// GetCatalogRecordsforBatch opens its own connection for the read. This one is
					// opened only when there are rows to insert.
					using (OleDbConnection oleDbConnection = new OleDbConnection(sConnString))
					{
						DataTable catalogRecordsforBatch = new DataTable();
						catalogRecordsforBatch = this.GetCatalogRecordsforBatch(sConnString);
						string sInsertQuery = "";
						// No rows and a failed read both end the method with false before any
						// connection is opened, and the result does not tell them apart.
						if (catalogRecordsforBatch == null || catalogRecordsforBatch.Rows.Count <= 0)
						{
							bRet = false;
							break;
						}
						oleDbConnection.Open();
						try
						{
							try
							{
								this.log.WriteLog("Calling InsertCatalogforPerpBatch_MDB() --> Insertion in progress.", LOG0, SESSION_LOG, "");
								for (int i = 0; i < catalogRecordsforBatch.Rows.Count; i++)
								{
									// The column list is rebuilt for each row because PatchName
									// and Plugin are listed only when that row holds a non-empty
									// value for them. When they are left out, the INSERT does not
									// set those columns.
									sInsertQuery = "INSERT INTO [Catalog_Temp] ([ID], [DateStamp], [SetNameID], [Extension], [File], [Restore], [Status], [Attributes], [Filename], [StoreMethod], [StoreName], [LongPathID], [OrigSize], [PrepSize], [PrepResult], [TrfResult], [EncryptMethod], [SubFolder], [Patch], ";
									if (!string.IsNullOrEmpty(catalogRecordsforBatch.Rows[i]["PatchName"].ToString()))
									{
										sInsertQuery = string.Concat(sInsertQuery, "[PatchName], ");
									}
									sInsertQuery = string.Concat(sInsertQuery, "[FullPFolder], ");
									if (!string.IsNullOrEmpty(catalogRecordsforBatch.Rows[i]["Plugin"].ToString()))
									{
										sInsertQuery = string.Concat(sInsertQuery, "[Plugin], ");
									}
									sInsertQuery = string.Concat(sInsertQuery, "[BackupLocation], [DependentFolder], [DependentSN], [ModifiedDate], [PatchResult], [LPathID], [PartialPurge], [ProcessStage], [DrateRelModule])");
									// The VALUES list must name the same columns in the same
									// order, under the same two conditions, as the column list
									// above.
									sInsertQuery = string.Concat(sInsertQuery, " Values (@ID, @DateStamp, @SetNameID, @Extension, @File, @Restore, @Status, @Attributes, @Filename, @StoreMethod, @StoreName, @LongPathID, @OrigSize, @PrepSize, @PrepResult, @TrfResult, @EncryptMethod, @SubFolder, @Patch, ");
									if (!string.IsNullOrEmpty(catalogRecordsforBatch.Rows[i]["PatchName"].ToString()))
									{
										sInsertQuery = string.Concat(sInsertQuery, "@PatchName, ");
									}
									sInsertQuery = string.Concat(sInsertQuery, "@FullPFolder, ");
									if (!string.IsNullOrEmpty(catalogRecordsforBatch.Rows[i]["Plugin"].ToString()))
									{
										sInsertQuery = string.Concat(sInsertQuery, "@Plugin, ");
									}
									sInsertQuery = string.Concat(sInsertQuery, "@BackupLocation, @DependentFolder, @DependentSN, @ModifiedDate, @PatchResult, @LPathID, @PartialPurge, @ProcessStage, @DrateRelModule)");
									// Each pass builds a fresh command and parameter set for the
									// current row. A lock error repeats the pass for the same row,
									// and any other way out moves to the next row.
									while (true)
									{
										using (OleDbCommand oleDbCommand = new OleDbCommand(sInsertQuery, oleDbConnection))
										{
											try
											{
												// OleDb binds parameters by position, not by name.
												// The AddWithValue calls must therefore follow the
												// column order of sInsertQuery exactly, including
												// the conditional PatchName and Plugin entries, or
												// every later value shifts into the wrong column.
												oleDbCommand.Parameters.AddWithValue("@ID", Convert.ToInt32(catalogRecordsforBatch.Rows[i]["ID"].ToString()));
												// Sent as the string ToString gives; for a DateTime
												// value that string follows the current culture, as
												// does ModifiedDate below.
												oleDbCommand.Parameters.AddWithValue("@DateStamp", catalogRecordsforBatch.Rows[i]["DateStamp"].ToString());
												// DBNull gives an empty string from ToString, and
												// empty text is sent as 0. Otherwise Convert.ToInt32
												// throws on text that is not a whole number or is
												// above 2,147,483,647; OrigSize and PrepSize are sent as a Double.
												// The catch below logs that error
												// and the row is skipped while the rest of the batch
												// goes on.
												if (catalogRecordsforBatch.Rows[i]["SetNameID"].ToString() != "")
												{
													oleDbCommand.Parameters.AddWithValue("@SetNameID", Convert.ToInt32(catalogRecordsforBatch.Rows[i]["SetNameID"].ToString()));
												}
												else
												{
													oleDbCommand.Parameters.AddWithValue("@SetNameID", 0);
												}
												oleDbCommand.Parameters.AddWithValue("@Extension", catalogRecordsforBatch.Rows[i]["Extension"].ToString());
												oleDbCommand.Parameters.AddWithValue("@File", catalogRecordsforBatch.Rows[i]["File"].ToString());
												// Always written as 0, whatever the source row
												// holds.
												oleDbCommand.Parameters.AddWithValue("@Restore", 0);
												if (catalogRecordsforBatch.Rows[i]["Status"].ToString() != "")
												{
													oleDbCommand.Parameters.AddWithValue("@Status", Convert.ToInt32(catalogRecordsforBatch.Rows[i]["Status"].ToString()));
												}
												else
												{
													oleDbCommand.Parameters.AddWithValue("@Status", 0);
												}
												oleDbCommand.Parameters.AddWithValue("@Attributes", catalogRecordsforBatch.Rows[i]["Attributes"].ToString());
												oleDbCommand.Parameters.AddWithValue("@Filename", catalogRecordsforBatch.Rows[i]["Filename"].ToString());
												if (catalogRecordsforBatch.Rows[i]["StoreMethod"].ToString() != "")
												{
													oleDbCommand.Parameters.AddWithValue("@StoreMethod", Convert.ToInt32(catalogRecordsforBatch.Rows[i]["StoreMethod"].ToString()));
												}
												else
												{
													oleDbCommand.Parameters.AddWithValue("@StoreMethod", 0);
												}
												oleDbCommand.Parameters.AddWithValue("@StoreName", catalogRecordsforBatch.Rows[i]["StoreName"].ToString());
												if (catalogRecordsforBatch.Rows[i]["LongPathID"].ToString() != "")
												{
													oleDbCommand.Parameters.AddWithValue("@LongPathID", Convert.ToInt32(catalogRecordsforBatch.Rows[i]["LongPathID"].ToString()));
												}
												else
												{
													oleDbCommand.Parameters.AddWithValue("@LongPathID", 0);
												}
												if (catalogRecordsforBatch.Rows[i]["OrigSize"].ToString() != "")
												{
													oleDbCommand.Parameters.AddWithValue("@OrigSize", Convert.ToDouble(catalogRecordsforBatch.Rows[i]["OrigSize"].ToString()));
												}
												else
												{
													oleDbCommand.Parameters.AddWithValue("@OrigSize", 0);
												}
												if (catalogRecordsforBatch.Rows[i]["PrepSize"].ToString() != "")
												{
													oleDbCommand.Parameters.AddWithValue("@PrepSize", Convert.ToDouble(catalogRecordsforBatch.Rows[i]["PrepSize"].ToString()));
												}
												else
												{
													oleDbCommand.Parameters.AddWithValue("@PrepSize", 0);
												}
												if (catalogRecordsforBatch.Rows[i]["PrepResult"].ToString() != "")
												{
													oleDbCommand.Parameters.AddWithValue("@PrepResult", Convert.ToInt32(catalogRecordsforBatch.Rows[i]["PrepResult"].ToString()));
												}
												else
												{
													oleDbCommand.Parameters.AddWithValue("@PrepResult", 0);
												}
												if (catalogRecordsforBatch.Rows[i]["TrfResult"].ToString() != "")
												{
													oleDbCommand.Parameters.AddWithValue("@TrfResult", Convert.ToInt32(catalogRecordsforBatch.Rows[i]["TrfResult"].ToString()));
												}
												else
												{
													oleDbCommand.Parameters.AddWithValue("@TrfResult", 0);
												}
												if (catalogRecordsforBatch.Rows[i]["EncryptMethod"].ToString() != "")
												{
													oleDbCommand.Parameters.AddWithValue("@EncryptMethod", Convert.ToInt32(catalogRecordsforBatch.Rows[i]["EncryptMethod"].ToString()));
												}
												else
												{
													oleDbCommand.Parameters.AddWithValue("@EncryptMethod", 0);
												}
												oleDbCommand.Parameters.AddWithValue("@SubFolder", catalogRecordsforBatch.Rows[i]["SubFolder"].ToString());
												if (catalogRecordsforBatch.Rows[i]["Patch"].ToString() != "")
												{
													oleDbCommand.Parameters.AddWithValue("@Patch", Convert.ToInt32(catalogRecordsforBatch.Rows[i]["Patch"].ToString()));
												}
												else
												{
													oleDbCommand.Parameters.AddWithValue("@Patch", 0);
												}
												// Added under the same non-empty test that put
												// @PatchName into the SQL, which keeps the positions
												// aligned.
												if (!string.IsNullOrEmpty(catalogRecordsforBatch.Rows[i]["PatchName"].ToString()))
												{
													oleDbCommand.Parameters.AddWithValue("@PatchName", catalogRecordsforBatch.Rows[i]["PatchName"].ToString());
												}
												oleDbCommand.Parameters.AddWithValue("@FullPFolder", catalogRecordsforBatch.Rows[i]["FullPFolder"].ToString());
												// Mirrors the Plugin test used when building the
												// column and VALUES lists.
												if (!string.IsNullOrEmpty(catalogRecordsforBatch.Rows[i]["Plugin"].ToString()))
												{
													oleDbCommand.Parameters.AddWithValue("@Plugin", catalogRecordsforBatch.Rows[i]["Plugin"].ToString());
												}
												oleDbCommand.Parameters.AddWithValue("@BackupLocation", catalogRecordsforBatch.Rows[i]["BackupLocation"].ToString());
												oleDbCommand.Parameters.AddWithValue("@DependentFolder", catalogRecordsforBatch.Rows[i]["DependentFolder"].ToString());
												oleDbCommand.Parameters.AddWithValue("@DependentSN", catalogRecordsforBatch.Rows[i]["DependentSN"].ToString());
												oleDbCommand.Parameters.AddWithValue("@ModifiedDate", catalogRecordsforBatch.Rows[i]["ModifiedDate"].ToString());
												if (catalogRecordsforBatch.Rows[i]["PatchResult"].ToString() != "")
												{
													oleDbCommand.Parameters.AddWithValue("@PatchResult", Convert.ToInt32(catalogRecordsforBatch.Rows[i]["PatchResult"].ToString()));
												}
												else
												{
													oleDbCommand.Parameters.AddWithValue("@PatchResult", 0);
												}
												if (catalogRecordsforBatch.Rows[i]["LPathID"].ToString() != "")
												{
													oleDbCommand.Parameters.AddWithValue("@LPathID", Convert.ToInt32(catalogRecordsforBatch.Rows[i]["LPathID"].ToString()));
												}
												else
												{
													oleDbCommand.Parameters.AddWithValue("@LPathID", 0);
												}
												// PartialPurge and ProcessStage are copied as text,
												// with no numeric conversion.
												oleDbCommand.Parameters.AddWithValue("@PartialPurge", catalogRecordsforBatch.Rows[i]["PartialPurge"].ToString());
												oleDbCommand.Parameters.AddWithValue("@ProcessStage", catalogRecordsforBatch.Rows[i]["ProcessStage"].ToString());
												if (catalogRecordsforBatch.Rows[i]["DrateRelModule"].ToString() != "")
												{
													oleDbCommand.Parameters.AddWithValue("@DrateRelModule", Convert.ToInt32(catalogRecordsforBatch.Rows[i]["DrateRelModule"].ToString()));
												}
												else
												{
													oleDbCommand.Parameters.AddWithValue("@DrateRelModule", 0);
												}
												oleDbCommand.ExecuteNonQuery();
											}
											catch (Exception exception)
											{
												// A state error with retries left gives up on the
												// rest of this pass. bReconnect leaves this loop and
												// the row loop, the finally block closes the
												// connection, and the outer loop reads the batch
												// again.
												if (exception.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
												{
													if (iStateRetry >= frmBackupProgress.MDB_RETRY_COUNT)
													{
														this.log.WriteLog(string.Concat("Excp(InsertCatalogforPerpBatch_MDB(DB)) - ", exception.ToString()), frmBackupProgress.LOG0, frmBackupProgress.BACKUP_LOG, "S");
													}
													else
													{
														Thread.Sleep(frmBackupProgress.MDB_DELAY);
														iStateRetry++;
														bReconnect = true;
														break;
													}
												}
												if (exception.Message.ToString().ToLower().Contains("could not update; currently locked"))
												{
													if (iLockRetry < frmBackupProgress.MDB_RETRY_COUNT)
													{
														Thread.Sleep(frmBackupProgress.MDB_DELAY);
														iLockRetry++;
														// iLockRetry is shared by all rows of the batch, so lock
														// retries are capped per call, not per row.
														continue;
													}
													else
													{
														this.log.WriteLog(string.Concat("Excp(InsertCatalogforPerpBatch_MDB(DB)) - ", exception.ToString()), frmBackupProgress.LOG0, frmBackupProgress.BACKUP_LOG, "S");
													}
												}
												// Reached only by errors that are not retried. The
												// text is recorded if it matches, the error is
												// logged, and the break below moves on to the next
												// row.
												if (exception.Message.ToString().ToLower().Contains("system resource exceeded") || exception.Message.ToString().ToLower().Contains("unspecified error") || exception.Message.ToString().ToLower().Contains("could not update; currently locked"))
												{
													this.sScan_DBError = exception.Message.ToString();
													this.WriteBackupErrorinSessioninfo(this.sScan_DBError);
												}
												this.log.WriteLog(string.Concat("Excp(InsertCatalogforPerpBatch_MDB(ExecuteNonQuery)). Err --- ", exception.Message.ToString()), LOG0, SESSION_LOG, "");
											}
											oleDbCommand.Dispose();
											// Leaves the retry loop after a success and after a
											// logged failure alike.
											break;
										}
									}
									// Stops the row loop so the connection is closed before
									// reconnecting.
									if (bReconnect)
									{
										break;
									}
								}
							}
							catch (Exception exception1)
							{
								// Catches errors raised outside the per-row handler, such as
								// reading the PatchName or Plugin column while building the SQL. A
								// state error here restarts the outer loop after the finally block
								// closes the connection.
								if (exception1.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
								{
									if (iStateRetry >= frmBackupProgress.MDB_RETRY_COUNT)
									{
										this.log.WriteLog(string.Concat("Excp(InsertCatalogforPerpBatch_MDB(DB)) - ", exception1.ToString()), frmBackupProgress.LOG0, frmBackupProgress.BACKUP_LOG, "S");
									}
									else
									{
										Thread.Sleep(frmBackupProgress.MDB_DELAY);
										iStateRetry++;
										continue;
									}
								}
								if (exception1.Message.ToString().ToLower().Contains("system resource exceeded") || exception1.Message.ToString().ToLower().Contains("unspecified error") || exception1.Message.ToString().ToLower().Contains("could not update; currently locked"))
								{
									this.sScan_DBError = exception1.Message.ToString();
									this.WriteBackupErrorinSessioninfo(this.sScan_DBError);
								}
								this.log.WriteLog(string.Concat("Excp(InsertCatalogforPerpBatch_MDB(command)). Err --- ", exception1.Message.ToString()), LOG0, SESSION_LOG, "");
							}
						}
						finally
						{
							// Runs on every way out of the try, including the reconnect paths, so
							// each attempt closes its connection before the next one opens.
							oleDbConnection.Close();
							oleDbConnection.Dispose();
						}
						// Restarts with a fresh batch read. No transaction wraps the inserts, so
						// rows inserted before the error stay in Catalog_Temp.
						if (bReconnect)
						{
							continue;
						}
						this.log.WriteLog("InsertCatalogforPerpBatch_MDB() --> Insertion completed.", LOG0, SESSION_LOG, "");
						try
						{
							catalogRecordsforBatch.Dispose();
						}
						catch (Exception exception2)
						{
							if (exception2.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
							{
								if (iStateRetry >= frmBackupProgress.MDB_RETRY_COUNT)
								{
									this.log.WriteLog(string.Concat("Excp(InsertCatalogforPerpBatch_MDB(DB)) - ", exception2.ToString()), frmBackupProgress.LOG0, frmBackupProgress.BACKUP_LOG, "S");
								}
								else
								{
									Thread.Sleep(frmBackupProgress.MDB_DELAY);
									iStateRetry++;
									continue;
								}
							}
							if (exception2.Message.ToString().ToLower().Contains("system resource exceeded") || exception2.Message.ToString().ToLower().Contains("unspecified error") || exception2.Message.ToString().ToLower().Contains("could not update; currently locked"))
							{
								this.sScan_DBError = exception2.Message.ToString();
								this.WriteBackupErrorinSessioninfo(this.sScan_DBError);
							}
						}
						// Reached after every row was tried, whether or not each INSERT succeeded.
						bRet = true;
						break;
					}
				}
				catch (Exception exception3)
				{
					// Errors here, such as a failed Open, are not retried and end the method with
					// false.
					this.log.WriteLog(string.Concat("Excp(InsertCatalogforPerpBatch_MDB()). Err --- ", exception3.Message.ToString()), LOG0, SESSION_LOG, "");
					bRet = false;
					break;
				}
			}
			return bRet;
		}

		/// <summary>
		/// Runs the caller's sQuery as a non-query on a new connection. Returns true when it ran,
		/// and false when it failed without a retry left. The connection string and the query are
		/// logged at LOG2 on each connection attempt. Lock errors rerun the statement on the same
		/// connection, and state errors, including those from Open, reconnect, each capped by
		/// MDB_RETRY_COUNT. Any other error returns false at once.
		/// </summary>
		private bool DeleteDublicateRecords(string sConnString, string sQuery)
		{
			int iStateRetry = 0;
			int iLockRetry = 0;
			while (true)
			{
				bool bReconnect = false;
				try
				{
					this.log.WriteLog("Calling DeleteDublicateRecords()...", frmBackupProgress.LOG2, frmBackupProgress.SESSION_LOG, "");
					this.log.WriteLog(string.Concat("DeleteDublicateRecords()... sConnString: ", sConnString), frmBackupProgress.LOG2, frmBackupProgress.SESSION_LOG, "");
					this.log.WriteLog(string.Concat("DeleteDublicateRecords()... sQuery: ", sQuery), frmBackupProgress.LOG2, frmBackupProgress.SESSION_LOG, "");
					using (OleDbConnection oleDbConnection = new OleDbConnection(sConnString))
					{
						oleDbConnection.Open();
						while (true)
						{
							using (OleDbCommand oleDbCommand = new OleDbCommand(sQuery, oleDbConnection))
							{
								try
								{
									// The affected count is only logged, so zero affected rows
									// still returns true.
									int iRecAffected = oleDbCommand.ExecuteNonQuery();
									this.log.WriteLog(string.Concat("DeleteDublicateRecords()... Deleted Count: ", iRecAffected), frmBackupProgress.LOG2, frmBackupProgress.SESSION_LOG, "");
								}
								catch (Exception exception)
								{
									if (exception.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
									{
										if (iStateRetry >= frmBackupProgress.MDB_RETRY_COUNT)
										{
											this.log.WriteLog(string.Concat("Excp(DeleteDublicateRecords(DB)) - ", exception.ToString()), frmBackupProgress.LOG0, frmBackupProgress.BACKUP_LOG, "S");
										}
										else
										{
											Thread.Sleep(frmBackupProgress.MDB_DELAY);
											iStateRetry++;
											bReconnect = true;
											// Leaves the using blocks so the connection is
											// disposed, and then the outer loop opens a new one.
											break;
										}
									}
									if (exception.Message.ToString().ToLower().Contains("could not update; currently locked"))
									{
										if (iLockRetry < frmBackupProgress.MDB_RETRY_COUNT)
										{
											Thread.Sleep(frmBackupProgress.MDB_DELAY);
											iLockRetry++;
											// Reruns the same statement on the same open
											// connection with a new command.
											continue;
										}
										else
										{
											this.log.WriteLog(string.Concat("Excp(DeleteDublicateRecords(DB)) - ", exception.ToString()), frmBackupProgress.LOG0, frmBackupProgress.BACKUP_LOG, "S");
										}
									}
									if (exception.Message.ToString().ToLower().Contains("system resource exceeded") || exception.Message.ToString().ToLower().Contains("unspecified error") || exception.Message.ToString().ToLower().Contains("could not update; currently locked"))
									{
										this.sScan_DBError = exception.Message.ToString();
										this.WriteBackupErrorinSessioninfo(this.sScan_DBError);
									}
									this.log.WriteLog(string.Concat("Excp(DeleteDublicateRecords()). Err --- ", exception.Message.ToString()), LOG0, SESSION_LOG, "");
									// Returning from inside the using blocks still disposes the
									// command and the connection.
									return false;
								}
							}
							// Success leaves the retry loop; bReconnect is false, so true is
							// returned.
							break;
						}
					}
					if (bReconnect)
					{
						continue;
					}
					return true;
				}
				catch (Exception exception1)
				{
					if (exception1.Message.ToString().ToLower().Contains("the database has been placed in a state by user"))
					{
						if (iStateRetry >= frmBackupProgress.MDB_RETRY_COUNT)
						{
							this.log.WriteLog(string.Concat("Excp(DeleteDublicateRecords(DB)) - ", exception1.ToString()), frmBackupProgress.LOG0, frmBackupProgress.BACKUP_LOG, "S");
						}
						else
						{
							Thread.Sleep(frmBackupProgress.MDB_DELAY);
							iStateRetry++;
							// An Open that fails with "placed in a state by user" is retried with
							// a new connection, counted against iStateRetry.
							continue;
						}
					}
					if (exception1.Message.ToString().ToLower().Contains("system resource exceeded") || exception1.Message.ToString().ToLower().Contains("unspecified error") || exception1.Message.ToString().ToLower().Contains("could not update; currently locked"))
					{
						this.sScan_DBError = exception1.Message.ToString();
						this.WriteBackupErrorinSessioninfo(this.sScan_DBError);
					}
					this.log.WriteLog(string.Concat("Excp(DeleteDublicateRecords()). Err --- ", exception1.Message.ToString()), LOG0, SESSION_LOG, "");
					return false;
				}
			}
		}

		/// <summary>
		/// Deletes from Catalog every row whose ID appears anywhere in Catalog_Temp, whatever its
		/// SetNameID, with no retries. Rows left in Catalog_Temp by an earlier batch are matched
		/// too, so what it removes depends on Catalog_Temp having been emptied since. A failed
		/// DELETE is logged and the method still returns true; false comes only from errors outside
		/// the command blocks, such as a failed Open.
		/// </summary>
		private bool ClearCatalogforPerpBatch_MDB(string sConnString)
		{
			bool bRet;
			try
			{
				this.log.WriteLog("Calling ClearCatalogforPerpBatch_MDB()...", frmBackupProgress.LOG3, frmBackupProgress.SESSION_LOG, "");
				using (OleDbConnection oleDbConnection = new OleDbConnection(sConnString))
				{
					string sDeleteQuery = "";
					sDeleteQuery = "Delete from [Catalog] Where [ID] in (Select [ID] from [Catalog_Temp])";
					oleDbConnection.Open();
					try
					{
						try
						{
							using (OleDbCommand oleDbCommand = new OleDbCommand(sDeleteQuery, oleDbConnection))
							{
								try
								{
									// The affected row count is not read.
									oleDbCommand.ExecuteNonQuery();
								}
								catch (Exception exception1)
								{
									Exception exception = exception1;
									if (exception.Message.ToString().ToLower().Contains("system resource exceeded") || exception.Message.ToString().ToLower().Contains("unspecified error") || exception.Message.ToString().ToLower().Contains("could not update; currently locked"))
									{
										this.sScan_DBError = exception.Message.ToString();
										this.WriteBackupErrorinSessioninfo(this.sScan_DBError);
									}
									// The error stops here, so the code after the using block
									// still logs that deletion completed and returns true.
									this.log.WriteLog(string.Concat("Excp(ClearCatalogforPerpBatch_MDB(ExecuteNonQuery)). Err --- ", exception.Message.ToString()), LOG0, SESSION_LOG, "");
								}
								oleDbCommand.Dispose();
							}
						}
						catch (Exception exception3)
						{
							Exception exception2 = exception3;
							if (exception2.Message.ToString().ToLower().Contains("system resource exceeded") || exception2.Message.ToString().ToLower().Contains("unspecified error") || exception2.Message.ToString().ToLower().Contains("could not update; currently locked"))
							{
								this.sScan_DBError = exception2.Message.ToString();
								this.WriteBackupErrorinSessioninfo(this.sScan_DBError);
							}
							this.log.WriteLog(string.Concat("Excp(ClearCatalogforPerpBatch_MDB(command)). Err --- ", exception2.Message.ToString()), LOG0, SESSION_LOG, "");
						}
					}
					finally
					{
						oleDbConnection.Close();
						oleDbConnection.Dispose();
					}
				}
				this.log.WriteLog("ClearCatalogforPerpBatch_MDB() --> Deletion completed.", LOG0, SESSION_LOG, "");
				return true;
			}
			catch (Exception exception4)
			{
				Exception exception5 = exception4;
				if (exception5.Message.ToString().ToLower().Contains("system resource exceeded") || exception5.Message.ToString().ToLower().Contains("unspecified error") || exception5.Message.ToString().ToLower().Contains("could not update; currently locked"))
				{
					this.sScan_DBError = exception5.Message.ToString();
					this.WriteBackupErrorinSessioninfo(this.sScan_DBError);
				}
				this.log.WriteLog(string.Concat("Excp(ClearCatalogforPerpBatch_MDB()). Err --- ", exception5.Message.ToString()), LOG0, SESSION_LOG, "");
				bRet = false;
			}
			// bRet is set only in the catch, because the success path returns true directly.
			return bRet;
		}

		/// <summary>
		/// Reads back every Catalog_Temp row of the current backup set in ID order, with no TOP
		/// limit, through getDataforBatch_OLDB. Returns null after a failed read, or an empty table
		/// when no rows match, and both cases log a count of 0.
		/// </summary>
		private DataTable GetCatalogTempRecordsforBatch(string sConnString)
		{
			this.log.WriteLog("Calling GetCatalogTempRecordsforBatch()...", frmBackupProgress.LOG3, frmBackupProgress.SESSION_LOG, "");
			DataTable dataTable = new DataTable();
			dataTable = null;
			try
			{
				// Overwrites the shared sQuery field, as GetCatalogRecordsforBatch does. SetNameID
				// is placed in the text, not passed as a parameter.
				this.sQuery = string.Concat("SELECT * FROM [Catalog_Temp] WHERE [SetNameID] = ", BackupSet_Info.SetNameID, " ORDER BY [ID]");
				dataTable = this.getDataforBatch_OLDB(this.sQuery, "Catalog_Temp", sConnString);
				if (dataTable != null && dataTable.Rows.Count > 0)
				{
					this.log.WriteLog(string.Concat("GetCatalogTempRecordsforBatch () --> dtCatTemp.Rows.Count - ", dataTable.Rows.Count.ToString()), LOG0, SESSION_LOG, "");
				}
				else
				{
					this.log.WriteLog("GetCatalogTempRecordsforBatch () --> dtCatTemp.Rows.Count - 0", LOG0, SESSION_LOG, "");
				}
				return dataTable;
			}
			catch (Exception exception)
			{
				this.log.WriteLog(string.Concat("Error in GetCatalogTempRecordsforBatch(). Err --- ", exception.Message.ToString()), LOG0, SESSION_LOG, "");
				return dataTable;
			}
		}

		/// <summary>
		/// Deletes every row of Catalog_Temp, for all backup sets, with no retries. As in
		/// ClearCatalogforPerpBatch_MDB, a failed DELETE is only logged and true is still returned;
		/// false comes only from failures outside the command blocks, such as Open.
		/// </summary>
		private bool ClearCatalogTempforTranspBatch_MDB(string sConnString)
		{
			bool bRet;
			try
			{
				using (OleDbConnection oleDbConnection = new OleDbConnection(sConnString))
				{
					string sDeleteQuery = "";
					sDeleteQuery = "Delete from [Catalog_Temp]";
					oleDbConnection.Open();
					try
					{
						try
						{
							using (OleDbCommand oleDbCommand = new OleDbCommand(sDeleteQuery, oleDbConnection))
							{
								try
								{
									oleDbCommand.ExecuteNonQuery();
								}
								catch (Exception exception1)
								{
									Exception exception = exception1;
									if (exception.Message.ToString().ToLower().Contains("system resource exceeded") || exception.Message.ToString().ToLower().Contains("unspecified error") || exception.Message.ToString().ToLower().Contains("could not update; currently locked"))
									{
										this.sScan_DBError = exception.Message.ToString();
										this.WriteBackupErrorinSessioninfo(this.sScan_DBError);
									}
									this.log.WriteLog(string.Concat("Excp(ClearCatalogTempforTranspBatch_MDB(ExecuteNonQuery)). Err --- ", exception.Message.ToString()), LOG0, SESSION_LOG, "");
								}
								oleDbCommand.Dispose();
							}
						}
						catch (Exception exception3)
						{
							Exception exception2 = exception3;
							if (exception2.Message.ToString().ToLower().Contains("system resource exceeded") || exception2.Message.ToString().ToLower().Contains("unspecified error") || exception2.Message.ToString().ToLower().Contains("could not update; currently locked"))
							{
								this.sScan_DBError = exception2.Message.ToString();
								this.WriteBackupErrorinSessioninfo(this.sScan_DBError);
							}
							// Errors from creating or disposing the command are logged here and do
							// not change the result.
							this.log.WriteLog(string.Concat("Excp(ClearCatalogTempforTranspBatch_MDB(command)). Err --- ", exception2.Message.ToString()), LOG0, SESSION_LOG, "");
						}
					}
					finally
					{
						oleDbConnection.Close();
						oleDbConnection.Dispose();
					}
				}
				return true;
			}
			catch (Exception exception4)
			{
				Exception exception5 = exception4;
				if (exception5.Message.ToString().ToLower().Contains("system resource exceeded") || exception5.Message.ToString().ToLower().Contains("unspecified error") || exception5.Message.ToString().ToLower().Contains("could not update; currently locked"))
				{
					this.sScan_DBError = exception5.Message.ToString();
					this.WriteBackupErrorinSessioninfo(this.sScan_DBError);
				}
				this.log.WriteLog(string.Concat("Excp(ClearCatalogTempforTranspBatch_MDB()). Err --- ", exception5.Message.ToString()), LOG0, SESSION_LOG, "");
				bRet = false;
			}
			// Set only in the catch, because the success path returns true directly.
			return bRet;
		}
	}
}
