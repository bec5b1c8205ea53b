/*
 * Keeps the selection of one backup set in Global.lstCBUSetItem, answers status questions about
 * its paths and keys, and writes the selection to the BackupSet table. Each entry is found by a
 * key made of path and name, built per backup type, and the key lookups lowercase both sides and
 * take the first match. HardStatus reads an entry's own status, ParentStatus walks ancestors
 * through ParentOf, and CurrentStatus combines an entry with a parent value, AutoSelect and
 * user-type extension lists. BUItemLoad, ChangeStatus and SetBackupStatus change the list only in
 * memory; SaveBUItems later inserts, updates or deletes rows and stores new row IDs in RcdID.
 * SetScheduleItems separately loads a set's schedule row into the static fields and Global flags.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.IO;
using System.Data;
namespace rClient
{
	/// <summary>
	/// All members are static, so there is no per-instance state; the methods share the schedule
	/// fields below and the list held in Global.lstCBUSetItem.
	/// </summary>
	public class CBUSet
	{
		/// <summary>
		/// One flag per weekday, index 0 for the Sun column through 6 for Sat, filled by
		/// SetScheduleItems from the first schedule row of the set.
		/// </summary>
		public static bool[] mSchDays = new bool[7];
		/// <summary>
		/// One flag per week of the month, index 0 for the First column through 4 for Fifth, filled
		/// by SetScheduleItems.
		/// </summary>
		public static bool[] mSchWeeks = new bool[5];
		/// <summary>
		/// Frequency column of the schedule row; the value 3 together with a passed SetDate clears
		/// mRunAllowed, and 3 is also stored when the set has no schedule row.
		/// </summary>
		public static int mSchFreq;
		/// <summary>
		/// Holds the time the class was first initialised until SetScheduleItems replaces it with
		/// the row's SetDate, or with a time one day back when no row exists.
		/// </summary>
		public static DateTime mSchBUDate = DateTime.Now;
		/// <summary>
		/// Stays false until SetScheduleItems finds a row that is not frequency 3 with a date
		/// already passed.
		/// </summary>
		public static bool mRunAllowed = false;
		
		public static int SetID
		{
			get;
			set;
		}
		
		/// <summary>
		/// Read by CurrentStatus, where it decides whether a node with no entry may stay at 0
		/// through OverrideAS and whether type 3 nodes get the extension-based lookup.
		/// </summary>
		public static bool AutoSelect
		{
			get;
			set;
		}
		
		public static int BUType
		{
			get;
			set;
		}
		
		public static int ConnectionType
		{
			get;
			set;
		}
		
		/// <summary>
		/// Appends one entry to Global.lstCBUSetItem without checking for an existing key, so
		/// loading the same path twice leaves two entries and the key lookups elsewhere only ever
		/// reach the first. Returns true once the entry is added and false only when an exception
		/// was caught. An RcdID of 0 marks an entry with no BackupSet row yet, which is how
		/// ChangeStatus adds new selections.
		/// </summary>
		public static bool BUItemLoad(int lngID, string sFilePath, string sFileName, string sFileExt, int intType, int intStatus)
		{
			bool bLoaded = false;
			bool result;
			try
			{
				CBUSetItem cBUSetItem = null;
				string sKey = null;
				// Type 4 entries are stored under the path DISKDRIVE with a name rebuilt from a
				// two-character slice near the end of the given name plus a backslash, passed
				// through GetStrFromBufferA; HardStatus, ChildrenMarked and VerifyEntry apply the
				// same rewrite before building their own keys.
				if (intType == 4)
				{
					sFilePath = "DISKDRIVE";
					sFileName = Common.GetStrFromBufferA(Common.Mid(sFileName, sFileName.Length - 2, 2) + "\\");
				}
				// Type 1 joins with a literal backslash even when the path already ends in one,
				// while all other types go through AppendBS; types outside 1 and 2 fall to the
				// default and are keyed like type 2.
				switch (intType)
				{
					case 1:
						sKey = sFilePath + "\\" + sFileName;
						break;
					case 2:
						sKey = Common.AppendBS(sFilePath) + sFileName;
						break;
					default:
						sKey = Common.AppendBS(sFilePath) + sFileName;
						break;
				}
				cBUSetItem = new CBUSetItem();
				cBUSetItem.key = sKey;
				cBUSetItem.RcdID = lngID;
				cBUSetItem.Filepath = sFilePath;
				cBUSetItem.Filename = sFileName;
				cBUSetItem.FileExt = sFileExt;
				cBUSetItem.BackupType = intType;
				cBUSetItem.Permanent = true;
				cBUSetItem.Status = intStatus;
				cBUSetItem.DBStatus = intStatus;
				// Status and DBStatus both start at intStatus, and every entry added here is
				// marked Permanent.
				Global.lstCBUSetItem.Add(new CBUSetItem(sKey, lngID, sFilePath, sFileName, sFileExt, intType, true, intStatus, intStatus));
				cBUSetItem = null;
				bLoaded = true;
				result = bLoaded;
			}
			catch
			{
				result = bLoaded;
			}
			return result;
		}
		
		/// <summary>
		/// Returns the status a node inherits from its ancestors, not its own status, which
		/// HardStatus reads. 0 means no ancestor on the path has a nonzero status; 2 or 5 comes
		/// from the farthest ancestor seen with those values, since the walk keeps climbing past
		/// them; any other nonzero ancestor status stops the walk with 1. For example, a parent at
		/// 2 under a grandparent at 5 gives 5, and a parent at 2 under a grandparent at 3 gives 1.
		/// Exceptions are swallowed and return whatever was found so far.
		/// </summary>
		public static int ParentStatus(string sFilePath, string sFileName, string sFileExt, int intType)
		{
			int intStatus = 0;
			try
			{
				string sKey = "";
				if (intType == 4)
				{
					if (Operators.CompareString(sFileName, "My Computer", false) == 0 || Operators.CompareString(sFileName, "Documents", false) == 0 || Operators.CompareString(sFileName, "My Documents", false) == 0)
					{
						sKey = Common.AppendBS(sFilePath) + sFileName;
					}
				}
				// Types other than 1 to 4 leave the key empty, and type 2 with an empty path uses
				// the name alone as the key.
				switch (intType)
				{
					case 1:
						sKey = sFilePath + "\\" + sFileName;
						break;
					case 2:
						if (!string.IsNullOrEmpty(sFilePath))
						{
							sKey = Common.AppendBS(sFilePath) + sFileName;
						}
						else
						{
							sKey = sFileName;
						}
						break;
					case 3:
						sKey = Common.AppendBS(sFilePath) + sFileName;
						break;
					case 4:
						sKey = Common.AppendBS(sFilePath) + sFileName;
						break;
				}
				// A node named exactly My Computer, compared case-sensitively, returns 0 without
				// any lookup.
				if (Operators.CompareString(sFileName, "My Computer", false) == 0)
				{
					return intStatus;
				}
				// ParentOf only ever sets bTop to true, so it must start false here or the walk
				// would stop after a single lookup.
				bool bTop = false;
				string searchKey = CBUSet.ParentOf(sKey, ref bTop);
				// Drive roots are stored under DISKDRIVE by BUItemLoad, so when the first parent
				// is the three-character start of the key, such as C:\ for C:\A, it is looked up
				// as DISKDRIVE\C:\ instead.
				if (Operators.CompareString(searchKey, Common.Left(sKey, 3), false) == 0)
				{
					searchKey = "DISKDRIVE\\" + searchKey;
				}
				// The walk ends only when ParentOf sets bTop. For example, "C:\A\B" looks up
				// "C:\A", then "DISKDRIVE\C:\", then "DISKDRIVE\C:", then "DISKDRIVE", and stops.
				do
				{
					// Each step looks for an entry whose key matches searchKey case-insensitively;
					// with duplicate keys only the first one is read.
					if (Global.lstCBUSetItem != null && Global.lstCBUSetItem.Count > 0 && Global.lstCBUSetItem.Exists((CBUSetItem e) => e.key.ToLower() == searchKey.ToLower()))
					{
						int index = Global.lstCBUSetItem.FindIndex((CBUSetItem e) => e.key.ToLower() == searchKey.ToLower());
						// A missing entry or one at status 0 lets the walk continue unchanged, and
						// 2 or 5 are recorded without stopping it.
						if (Global.lstCBUSetItem[index].Status == 2)
						{
							intStatus = 2;
						}
						else if (Global.lstCBUSetItem[index].Status == 5)
						{
							intStatus = 5;
						}
						else if (Global.lstCBUSetItem[index].Status != 0)
						{
							intStatus = 1;
							bTop = true;
							break;
						}
					}
					searchKey = CBUSet.ParentOf(searchKey, ref bTop);
					// Applies the drive-root rule during the climb, because ParentOf only yields a
					// root with its backslash when cutting a longer key such as C:\A; once bTop is
					// set no prefix is added.
					if (!bTop && searchKey.Length == 3 && Common.Instr(searchKey, ":", 1) > 0)
					{
						searchKey = "DISKDRIVE\\" + searchKey;
					}
				}
				while (!bTop);
			}
			catch (Exception)
			{
			}
			return intStatus;
		}
		
		/// <summary>
		/// Works out the status to show for one node, given the status already worked out for its
		/// parent. The node's own entry, if any, is combined with bsParentStatus; type 3 nodes
		/// under AutoSelect may then take their status from a user type whose extension list
		/// matches, or from an HKEY_CLASSES_ROOT entry for the file type. Exceptions are swallowed
		/// and return the status reached so far, subject to the p@ rule in the finally block.
		/// </summary>
		public static int CurrentStatus(string sFilePath, string sFileName, string sFileExt, int intType, int bsParentStatus = 0)
		{
			int intStatus = 0;
			try
			{
				string sKey = "";
				string sGivenExt = sFileExt;
				int intKeyType = 0;
				// Only one trailing backslash is removed, so C:\Data\ and C:\Data give the same
				// key; sGivenExt keeps the extension exactly as passed, before any dot is added to
				// sFileExt further down.
				if (Strings.Right(sFilePath, 1) == "\\")
				{
					sFilePath = Strings.Left(sFilePath, sFilePath.Length - 1);
				}
				// intKeyType records the kind of node: type 4 is treated as 2, and only 3 enables
				// the extension rules further down. Unlike ParentStatus and HardStatus, type 4
				// names are not rewritten to the DISKDRIVE form here.
				switch (intType)
				{
					case 1:
						sKey = sFilePath + "\\" + sFileName;
						intKeyType = 1;
						break;
					case 2:
						if (!string.IsNullOrEmpty(sFilePath))
						{
							sKey = Common.AppendBS(sFilePath) + sFileName;
						}
						else
						{
							sKey = sFileName;
						}
						intKeyType = 2;
						break;
					case 3:
						sKey = Common.AppendBS(sFilePath) + sFileName;
						intKeyType = 3;
						break;
					case 4:
						sKey = Common.AppendBS(sFilePath) + sFileName;
						intKeyType = 2;
						break;
				}
				// When the node has its own entry, both AutoSelect branches reach the same
				// outcome: an entry at 0 takes the parent value, a parent at 1 forces 1, and
				// otherwise the entry keeps its own status. For example, an entry at 2 under a
				// parent at 5 shows 2, and an entry at 0 under a parent at 5 shows 5.
				if (Global.lstCBUSetItem.Exists((CBUSetItem e) => e.key.ToLower() == sKey.ToLower()) && Global.lstCBUSetItem.Count > 0)
				{
					int index = Global.lstCBUSetItem.FindIndex((CBUSetItem e) => e.key.ToLower() == sKey.ToLower());
					if (AutoSelect)
					{
						if (Global.lstCBUSetItem[index].Status == 0)
						{
							intStatus = bsParentStatus;
						}
						else if (bsParentStatus == 1)
						{
							intStatus = 1;
						}
						else
						{
							intStatus = Global.lstCBUSetItem[index].Status;
						}
					}
					else if (Global.lstCBUSetItem[index].Status == 0 && bsParentStatus != 0)
					{
						intStatus = bsParentStatus;
					}
					else if (bsParentStatus == 1)
					{
						intStatus = 1;
					}
					else
					{
						intStatus = Global.lstCBUSetItem[index].Status;
						if (Global.lstCBUSetItem[index].Status == 0)
						{
							intStatus = bsParentStatus;
						}
					}
				}
				else if (AutoSelect && Strings.StrComp(Global.OverrideAS.ToString(), "true", Constants.vbTextCompare) == 0)
				{
				}
				else if (AutoSelect)
				{
					// A node with no entry inherits the parent value here; it stays at 0 instead
					// only when AutoSelect is on and OverrideAS prints as true in any letter case,
					// through the empty branch above.
					intStatus = bsParentStatus;
				}
				else
				{
					intStatus = bsParentStatus;
				}
				// The extension rules apply only to type 3 nodes and only under AutoSelect; at
				// this point intStatus already holds the result of the entry or inheritance step.
				if (intKeyType == 3 && AutoSelect)
				{
					// A parent at 1 wins over everything, including a user type that would give a
					// different status.
					if (bsParentStatus == 1)
					{
						intStatus = bsParentStatus;
					}
					else if (intStatus == 1)
					{
						// A node already at 1 returns at once and skips the user-type search.
						return intStatus;
					}
					else if (Strings.StrComp(Global.OverrideAS.ToString(), "true", Constants.vbTextCompare) == 0)
					{
						// With OverrideAS true, the search runs only when the parent is at 2, an
						// extension was passed and the list is not empty; any other parent value
						// keeps the status found above.
						if (bsParentStatus == 2)
						{
							string[] arrExts = null;
							if (Operators.CompareString(sGivenExt, "", false) != 0 && Global.lstCBUSetItem != null && Global.lstCBUSetItem.Count > 0)
							{
								for (int intItem = 0; intItem < Global.lstCBUSetItem.Count; intItem++)
								{
									// Only entries whose Filepath is exactly USER_TYPE describe
									// user types, and their FileExt holds a space-separated
									// extension list.
									if (Operators.CompareString(Global.lstCBUSetItem[intItem].Filepath, "USER_TYPE", false) == 0)
									{
										arrExts = null;
										if (!string.IsNullOrEmpty(Global.lstCBUSetItem[intItem].FileExt.ToString()))
										{
											// Splitting on single spaces leaves empty tokens where
											// spaces are doubled, and the IsNullOrEmpty test below
											// skips those.
											arrExts = Global.lstCBUSetItem[intItem].FileExt.Split(new char[]
											{
												' '
											});
										}
										if (arrExts != null && arrExts.Length != 0)
										{
											for (int intExt = 0; intExt < arrExts.Length; intExt++)
											{
												if (!string.IsNullOrEmpty(arrExts[intExt]))
												{
													if (Operators.CompareString(Common.Left(arrExts[intExt].ToString(), 1), ".", false) != 0)
													{
														arrExts[intExt] = "." + arrExts[intExt];
													}
													if (Operators.CompareString(Common.Left(sFileExt.ToString(), 1), ".", false) != 0)
													{
														sFileExt = "." + sFileExt;
													}
													// Both sides now start with a dot and are compared
													// in lower case, so a list of doc TXT matches a
													// passed extension of txt or .txt; the first
													// matching user type in list order decides the
													// status and returns it directly.
													if (Strings.LCase(arrExts[intExt]) == Strings.LCase(sFileExt))
													{
														intStatus = Global.lstCBUSetItem[intItem].Status;
														return intStatus;
													}
												}
											}
										}
									}
								}
								// When no user type claims the extension, the node falls back to
								// an entry keyed HKEY_CLASSES_ROOT\ plus the type name
								// Common.FileTypeName gives for the file name; without such an
								// entry the status from above stands.
								sKey = "HKEY_CLASSES_ROOT\\" + Common.FileTypeName(sFileName);
								if (Global.lstCBUSetItem.Exists((CBUSetItem e) => e.key.ToLower() == sKey.ToLower()))
								{
									int index2 = Global.lstCBUSetItem.FindIndex((CBUSetItem e) => e.key.ToLower() == sKey.ToLower());
									intStatus = Global.lstCBUSetItem[index2].Status;
								}
							}
						}
					}
					else if (Operators.CompareString(sGivenExt, "", false) != 0)
					{
						// Without OverrideAS the same user-type and HKEY_CLASSES_ROOT search runs
						// whenever an extension was passed and neither the parent nor the node is
						// at 1, whatever the parent value.
						if (Global.lstCBUSetItem != null && Global.lstCBUSetItem.Count > 0)
						{
							for (int intItem = 0; intItem < Global.lstCBUSetItem.Count; intItem++)
							{
								if (Operators.CompareString(Global.lstCBUSetItem[intItem].Filepath, "USER_TYPE", false) == 0)
								{
									string[] arrExts = null;
									if (!string.IsNullOrEmpty(Global.lstCBUSetItem[intItem].FileExt.ToString()))
									{
										arrExts = Global.lstCBUSetItem[intItem].FileExt.Split(new char[]
										{
											' '
										});
									}
									if (arrExts != null && arrExts.Length != 0)
									{
										for (int intExt = 0; intExt < arrExts.Length; intExt++)
										{
											if (!string.IsNullOrEmpty(arrExts[intExt]))
											{
												if (Operators.CompareString(Common.Left(arrExts[intExt].ToString(), 1), ".", false) != 0)
												{
													arrExts[intExt] = "." + arrExts[intExt];
												}
												if (Operators.CompareString(Common.Left(sFileExt.ToString(), 1), ".", false) != 0)
												{
													sFileExt = "." + sFileExt;
												}
												if (Strings.LCase(arrExts[intExt]) == Strings.LCase(sFileExt))
												{
													intStatus = Global.lstCBUSetItem[intItem].Status;
													return intStatus;
												}
											}
										}
									}
								}
							}
							sKey = "HKEY_CLASSES_ROOT\\" + Common.FileTypeName(sFileName);
							if (Global.lstCBUSetItem.Exists((CBUSetItem e) => e.key.ToLower() == sKey.ToLower()))
							{
								int index3 = Global.lstCBUSetItem.FindIndex((CBUSetItem e) => e.key.ToLower() == sKey.ToLower());
								intStatus = Global.lstCBUSetItem[index3].Status;
							}
						}
					}
				}
			}
			catch (Exception)
			{
			}
			finally
			{
				// This runs on every exit from the try block. In C#, however, a return inside try
				// has already captured intStatus before finally runs. So forcing a "p@" name to 2 only
				// affects the final return below; a "p@" name that leaves through one of the early
				// returns keeps the value found for it.
				if (Strings.Mid(sFileName, 1, 2) == "p@")
				{
					intStatus = 2;
				}
			}
			return intStatus;
		}
		
		/// <summary>
		/// Scans from the end for the last backslash and cuts the string there. bTop is only ever
		/// set to true and never cleared, so each caller resets it before a fresh walk; a failure
		/// inside is swallowed and returns the parent found so far, usually the empty string.
		/// </summary>
		public static string ParentOf(string sIn, ref bool bTop)
		{
			//	PURPOSE:	To parse the specified
			//				string for MY Key and provide the user with
			//				the Parent of MY Key.
			//				eg, ParentOf(HKLM\Software\Microsoft\Windows) =
			//				"HKLM\Software\Microsoft" and
			//				ParentOf(HKLM\Software) = "HKLM"
			string sParent = "";
			try
			{
				int intPos = sIn.Length;
				while (intPos >= 1)
				{
					if (Operators.CompareString(Strings.Mid(sIn, intPos, 1), "\\", false) == 0)
					{
						// A backslash at position 3 is that of a drive root such as C:\; the
						// parent of C:\A keeps it and becomes C:\, while C:\ itself has no parent
						// and sets bTop.
						if (intPos == 3)
						{
							if (sIn.Length == 3)
							{
								bTop = true;
							}
							else
							{
								sParent = Common.Left(sIn, intPos);
							}
						}
						else
						{
							sParent = Common.Left(sIn, intPos - 1);
						}

						break;
					}
					intPos--;
				}
				// Reached with intPos at 0 when the key has no backslash, as for HKLM or an empty
				// string, or at 1 or 2 when its last backslash is that close to the start; each of
				// these marks the top of the walk.
				if (intPos <= 2)
				{
					bTop = true;
				}
			}
			catch (Exception)
			{
			}
			return sParent;
		}
		
		/// <summary>
		/// Returns the node's own stored status with no inheritance: -1 when the list is null or
		/// empty or holds no entry for the key, otherwise the first matching entry's Status, which
		/// may be 0. A caught exception also yields -1.
		/// </summary>
		public static int HardStatus(string sFilePath, string sFileName, string sFileExt, int intType)
		{
			int intStatus = -1;
			try
			{
				string sKey = "";
				int intKeyType = 0;
				int index = 0;
				// My Computer keeps its own path and name and entries under ADDED_PLUGINS keep
				// theirs; any other type 4 name takes the DISKDRIVE form that BUItemLoad stores,
				// so the key can match an entry loaded there.
				if (intType == 4)
				{
					if (Operators.CompareString(sFileName, "My Computer", false) == 0)
					{
						sKey = Common.AppendBS(sFilePath) + sFileName;
					}
					else
					{
						if (Operators.CompareString(sFilePath, "ADDED_PLUGINS", false) != 0)
						{
							sFilePath = "DISKDRIVE";
							sFileName = Common.GetStrFromBufferA(Common.Mid(sFileName, sFileName.Length - 2, 2) + "\\");
						}
					}
				}
				switch (intType)
				{
					case 1:
						sKey = sFilePath + "\\" + sFileName;
						intKeyType = 1;
						break;
					case 2:
						sKey = Common.AppendBS(sFilePath) + sFileName;
						intKeyType = 2;
						break;
					case 3:
						sKey = Common.AppendBS(sFilePath) + sFileName;
						intKeyType = 3;
						break;
					case 4:
						sKey = Common.AppendBS(sFilePath) + sFileName;
						intKeyType = 2;
						break;
				}
				if (Global.lstCBUSetItem != null && Global.lstCBUSetItem.Count > 0)
				{
					if (Global.lstCBUSetItem.Exists((CBUSetItem e) => e.key.ToLower() == sKey.ToLower()))
					{
						index = Global.lstCBUSetItem.FindIndex((CBUSetItem e) => e.key.ToLower() == sKey.ToLower());
						intStatus = Global.lstCBUSetItem[index].Status;
					}
					else
					{
						intStatus = -1;
					}
				}
			}
			catch (Exception)
			{
			}
			return intStatus;
		}
		
		/// <summary>
		/// Acts only when bTopLevel is true; otherwise nothing changes and 0 is returned. A node
		/// with no entry is added through BUItemLoad only for a nonzero new status, and the status
		/// then read back is returned; a node with an entry gets bsNewStatus written into its
		/// Status, even 0, and that value is returned. For example, setting an unknown C:\Data\x to
		/// 0 adds nothing and returns 0. The change stays in memory until SaveBUItems writes it.
		/// </summary>
		public static int ChangeStatus(string sFilePath, string sFileName, string sFileExt, int intType, int bsNewStatus, int bsParentStatus, bool bTopLevel = false)
		{
			int intStatus = 0;
			try
			{
				string sKey = "";
				int intKeyType = 0;
				bool bLoaded = false;
				bool bFound = false;
				// The trailing backslash goes before keying so C:\Data\ and C:\Data map to one
				// entry, and BUItemLoad then receives the trimmed path.
				if (Strings.Right(sFilePath, 1) == "\\")
				{
					sFilePath = Strings.Left(sFilePath, sFilePath.Length - 1);
				}
				switch (intType)
				{
					case 1:
						sKey = Common.AppendBS(sFilePath) + sFileName;
						intKeyType = 1;
						break;
					case 2:
						sKey = Common.AppendBS(sFilePath) + sFileName;
						intKeyType = 2;
						break;
					case 3:
						sKey = Common.AppendBS(sFilePath) + sFileName;
						intKeyType = 3;
						break;
					case 4:
						sKey = Common.AppendBS(sFilePath) + sFileName;
						intKeyType = 2;
						break;
				}
				if (Global.lstCBUSetItem != null && Global.lstCBUSetItem.Count > 0)
				{
					if (Global.lstCBUSetItem.Exists((CBUSetItem e) => e.key.ToLower() == sKey.ToLower()))
					{
						bFound = true;
					}
				}
				if (bTopLevel)
				{
					if (!bFound)
					{
						if (bsNewStatus != 0)
						{
							// Type 4 reaches BUItemLoad as type 2 through intKeyType, so the new entry
							// keeps the given path and name rather than the DISKDRIVE form.
							bLoaded = BUItemLoad(0, sFilePath, sFileName, sFileExt, intKeyType, bsNewStatus);
							if (bLoaded)
							{
								if (Global.lstCBUSetItem != null && Global.lstCBUSetItem.Count > 0)
								{
									if (Global.lstCBUSetItem.Exists((CBUSetItem e) => e.key.ToLower() == sKey.ToLower()))
									{
										int index = Global.lstCBUSetItem.FindIndex((CBUSetItem e) => e.key.ToLower() == sKey.ToLower());
										intStatus = Global.lstCBUSetItem[index].Status;
									}
								}
							}
						}
					}
					else if (bFound)
					{
						// An existing entry keeps its RcdID, so SaveBUItems later updates or
						// deletes its stored row rather than inserting a new one.
						if (Global.lstCBUSetItem != null && Global.lstCBUSetItem.Count > 0)
						{
							if (Global.lstCBUSetItem.Exists((CBUSetItem e) => e.key.ToLower() == sKey.ToLower()))
							{
								int index2 = Global.lstCBUSetItem.FindIndex((CBUSetItem e) => e.key.ToLower() == sKey.ToLower());
								Global.lstCBUSetItem[index2].Status = bsNewStatus;
								intStatus = bsNewStatus;
							}
						}
					}
				}
			}
			catch (Exception)
			{
			}
			return intStatus;
		}
		
		/// <summary>
		/// Returns the Filename of the first USER_TYPE entry whose space-separated FileExt list
		/// contains sFileExt, matching with or without a leading dot and in any letter case; an
		/// empty extension, an empty list or no match gives an empty string, and errors are logged
		/// with the arguments.
		/// </summary>
		public static string UserTypeName(string sFilePath, string sFileName, string sFileExt, int intType)
		{
			string result = "";
			try
			{
				string[] arrExts = null;
				if (Operators.CompareString(sFileExt, "", false) != 0)
				{
					if (Global.lstCBUSetItem != null && Global.lstCBUSetItem.Count > 0)
					{
						for (int intItem = 0; intItem < Global.lstCBUSetItem.Count; intItem++)
						{
							if (Operators.CompareString(Global.lstCBUSetItem[intItem].Filepath, "USER_TYPE", false) == 0)
							{
								arrExts = null;
								if (!string.IsNullOrEmpty(Global.lstCBUSetItem[intItem].FileExt.ToString()))
								{
									arrExts = Global.lstCBUSetItem[intItem].FileExt.Split(new char[]
									{
										' '
									});
								}
								if (arrExts != null && arrExts.Length != 0)
								{
									for (int intExt = 0; intExt < arrExts.Length; intExt++)
									{
										if (!string.IsNullOrEmpty(arrExts[intExt]))
										{
											if (Operators.CompareString(Common.Left(arrExts[intExt].ToString(), 1), ".", false) != 0)
											{
												arrExts[intExt] = "." + arrExts[intExt];
											}
											if (Operators.CompareString(Common.Left(sFileExt.ToString(), 1), ".", false) != 0)
											{
												sFileExt = "." + sFileExt;
											}
											if (Strings.LCase(arrExts[intExt]) == Strings.LCase(sFileExt))
											{
												result = Global.lstCBUSetItem[intItem].Filename;
												return result;
											}
										}
									}
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				Logs.WriteLog("Excp(UserTypeName()) - Ex : " + ex.Message.ToString());
				Logs.WriteLog("UserTypeName() => sFilePath : " + sFilePath.ToString());
				Logs.WriteLog("UserTypeName() => sFileName : " + sFileName.ToString());
				Logs.WriteLog("UserTypeName() => sFileExt : " + sFileExt.ToString());
				Logs.WriteLog("UserTypeName() => intType : " + intType.ToString());
			}
			return result;
		}
		
		/// <summary>
		/// Counts entries with a nonzero status that are the node itself or lie beneath it; entries
		/// whose path is HKEY_CLASSES_ROOT are never counted. Type 4 names are first rewritten to
		/// the DISKDRIVE form, as in HardStatus. Exceptions are logged and return the count reached
		/// so far.
		/// </summary>
		public static int ChildrenMarked(string sFilePath, string sFileName, string sFileExt, int intType)
		{
			int lngCount = 0;
			try
			{
				string sEntryKey = "";
				string sItemKey = "";
				string sEntryPath = "";
				int intKeyType = 0;
				if (intType == 4)
				{
					if (Operators.CompareString(sFileName, "My Computer", false) == 0)
					{
						sEntryKey = Common.AppendBS(sFilePath) + sFileName;
					}
					else
					{
						if (Operators.CompareString(sFilePath, "ADDED_PLUGINS", false) != 0)
						{
							sFilePath = "DISKDRIVE";
							sFileName = Common.GetStrFromBufferA(Common.Mid(sFileName, sFileName.Length - 2, 2) + "\\");
						}
					}
				}
				switch (intType)
				{
					case 1:
						sEntryKey = Common.AppendBS(sFilePath) + sFileName;
						intKeyType = 1;
						break;
					case 2:
						if (!string.IsNullOrEmpty(sFilePath))
						{
							sEntryKey = Common.AppendBS(sFilePath) + sFileName;
						}
						else
						{
							sEntryKey = sFileName;
						}
						intKeyType = 2;
						break;
					case 3:
						sEntryKey = Common.AppendBS(sFilePath) + sFileName;
						intKeyType = 3;
						break;
					case 4:
						sEntryKey = Common.AppendBS(sFilePath) + sFileName;
						intKeyType = 2;
						break;
				}
				if (Global.lstCBUSetItem != null && Global.lstCBUSetItem.Count > 0)
				{
					int intItem = 0;
					while (true)
					{
						if (intItem >= Global.lstCBUSetItem.Count)
						{
							break;
						}
						if (Operators.CompareString(Global.lstCBUSetItem[intItem].Filepath, "HKEY_CLASSES_ROOT", false) != 0)
						{
							sEntryPath = Global.lstCBUSetItem[intItem].Filepath;
							sEntryKey = Global.lstCBUSetItem[intItem].key;
							// For a DISKDRIVE node the comparison key is the rewritten name alone,
							// so entries keyed by ordinary paths can match it by prefix; other
							// nodes compare with path plus name.
							if (Operators.CompareString(sFilePath, "DISKDRIVE", false) == 0)
							{
								sItemKey = sFileName;
							}
							else
							{
								sItemKey = Common.AppendBS(sFilePath) + sFileName;
							}
							// An entry shorter than the node key can be neither the node nor below
							// it and is skipped.
							if (sEntryKey.Length >= sItemKey.Length)
							{
								// When UpOneLevel gives the same result for both keys, the entry
								// counts only if it equals the node exactly, and that comparison
								// is case-sensitive.
								if (Operators.CompareString(Common.UpOneLevel(sEntryKey), Common.UpOneLevel(sItemKey), false) == 0)
								{
									if (Operators.CompareString(sEntryKey, sItemKey, false) == 0)
									{
										if (Global.lstCBUSetItem[intItem].Status != 0)
										{
											lngCount++;
										}
									}
								}
								else if (Operators.CompareString(Strings.Left(sEntryKey, sItemKey.Length).ToUpper(), sItemKey.ToUpper(), false) == 0)
								{
									if (CBUSet.CheckFolderRecursive(sEntryKey, sItemKey))
									{
										if (Global.lstCBUSetItem[intItem].Status != 0)
										{
											lngCount++;
										}
									}
								}
							}
						}
						intItem++;
					}
				}
			}
			catch (Exception ex)
			{
				Logs.WriteLog("Excp(ChildrenMarked()) - Ex : " + ex.Message.ToString());
			}
			return lngCount;
		}
		
		/// <summary>
		/// Starts with sKey itself and moves upward through Common.ReturnUpLevel, returning true as
		/// soon as a level equals sComp; the walk ends with false once ReturnUpLevel gives an empty
		/// string. Exceptions are logged and return false.
		/// </summary>
		public static bool CheckFolderRecursive(string sKey, string sComp)
		{
			bool result = false;
            string sLevel = sKey;
			try
			{
				string sThisLevel;
				do
				{
					sThisLevel = sLevel;
					// A trailing backslash is added to both sides and both are lowercased, so
					// C:\Data and c:\data\ count as the same level.
					if (Operators.CompareString(Common.AppendBS(sLevel).ToLower(), Common.AppendBS(sComp).ToLower(), false) == 0)
					{
						result = true;
						break;
					}
					sLevel = Common.ReturnUpLevel(sThisLevel);
				}
				while (Operators.CompareString(sLevel, "", false) != 0);
			}
			catch (Exception ex)
			{
				Logs.WriteLog("Excp(CheckFolderRecursive()) - Ex : " + ex.Message.ToString());
			}
			return result;
		}
		
		/// <summary>
		/// Types 1 and 4, and type 2 entries under DISKDRIVE or ADDED_PLUGINS, are accepted without
		/// touching the disk. Other entries are true only when Delimon.Win32.IO.File.Exists finds
		/// the path, or, for type 2, Delimon.Win32.IO.Directory.Exists finds it. Errors are logged
		/// and return false.
		/// </summary>
		public static bool VerifyEntry(string sFilePath, string sFileName, string sFileExt, int intType)
		{
			bool result = false;
			try
			{
				string sFullPath = null;
				int intKeyType = 0;
				if (Strings.Right(sFilePath, 1) == "\\")
				{
					sFilePath = Strings.Left(sFilePath, sFilePath.Length - 1);
				}
				if (intType == 4)
				{
					if (Operators.CompareString(sFilePath, "ADDED_PLUGINS", false) != 0)
					{
						sFilePath = "DISKDRIVE";
						sFileName = Common.GetStrFromBufferA(Common.Mid(sFileName, sFileName.Length - 2, 2) + "\\");
					}
				}
				switch (intType)
				{
					case 1:
						sFullPath = Common.AppendBS(sFilePath) + sFileName;
						intKeyType = 1;
						result = true;
						return result;
					case 2:
						if (Operators.CompareString(sFilePath, "DISKDRIVE", false) == 0 || Operators.CompareString(sFilePath, "ADDED_PLUGINS", false) == 0)
						{
							result = true;
							return result;
						}
						sFullPath = Common.AppendBS(sFilePath) + sFileName;
						intKeyType = 2;
						break;
					case 3:
						sFullPath = Common.AppendBS(sFilePath) + sFileName;
						intKeyType = 3;
						break;
					case 4:
						sFullPath = Common.AppendBS(sFilePath) + sFileName;
						intKeyType = 2;
						result = true;
						return result;
				}
				// Only type 2 may also be satisfied by a directory; a type 3 entry must exist as a
				// file.
				if (Delimon.Win32.IO.File.Exists(sFullPath) || (intKeyType == 2 && Delimon.Win32.IO.Directory.Exists(sFullPath)))
				{
					result = true;
				}
				else
				{
					result = false;
				}
			}
			catch (Exception ex)
			{
				Logs.WriteLog("Excp(VerifyEntry()) - Ex : " + ex.Message.ToString());
				Logs.WriteLog("VerifyEntry() => sFilePath : " + sFilePath.ToString());
				Logs.WriteLog("VerifyEntry() => sFileName : " + sFileName.ToString());
				Logs.WriteLog("VerifyEntry() => sFileExt : " + sFileExt.ToString());
				Logs.WriteLog("VerifyEntry() => intType : " + intType.ToString());
			}
			return result;
		}
		
		/// <summary>
		/// Reads the Schedule row of set lngSetId into the static schedule fields and sets Global
		/// transfer, encryption and compression values, using only the first row. Fields are
		/// assigned one after another, so an exception part way, such as an unparsable SetDate,
		/// leaves earlier fields updated and later ones unchanged before it is logged. The Global
		/// transfer flags are only ever set to true here, so flags left true by an earlier call
		/// remain true.
		/// </summary>
		public static void SetScheduleItems(int lngSetId)
		{
			string sSQL = "";
			try
			{
				DBModule dBModule = new DBModule();
				DataTable dataTable = new DataTable();
				// The set ID is an int, so the query text holds only digits for it.
				sSQL = "SELECT Schedule.* From Schedule WHERE (((Schedule.SetNameID) = " + lngSetId + "));";
				dataTable = dBModule.get_Data(sSQL);
				if (dataTable != null && dataTable.Rows.Count > 0)
				{
					try
					{
						// CntCTD is optional: a missing column or a value that isn't a number
						// leaves Global.cntc2d as it was.
						Global.cntc2d = Convert.ToInt32(dataTable.Rows[0]["CntCTD"].ToString());
					}
					catch
					{
					}
					// Frequency and SetDate are required: a missing column or bad value throws and
					// ends the method through the outer catch, unlike CntCTD and BackupLocation,
					// whose failures are ignored.
					mSchFreq = Convert.ToInt32(dataTable.Rows[0]["Frequency"].ToString());
					mSchBUDate = Convert.ToDateTime(dataTable.Rows[0]["SetDate"].ToString());
					// Each day and week flag is true only when the column text is exactly 1; any
					// other text, including True or an empty value, gives false.
					if (Operators.CompareString(dataTable.Rows[0]["Sun"].ToString(), "1", false) == 0)
					{
						mSchDays[0] = true;
					}
					else
					{
						mSchDays[0] = false;
					}
					if (Operators.CompareString(dataTable.Rows[0]["Mon"].ToString(), "1", false) == 0)
					{
						mSchDays[1] = true;
					}
					else
					{
						mSchDays[1] = false;
					}
					if (Operators.CompareString(dataTable.Rows[0]["Tue"].ToString(), "1", false) == 0)
					{
						mSchDays[2] = true;
					}
					else
					{
						mSchDays[2] = false;
					}
					if (Operators.CompareString(dataTable.Rows[0]["Wed"].ToString(), "1", false) == 0)
					{
						mSchDays[3] = true;
					}
					else
					{
						mSchDays[3] = false;
					}
					if (Operators.CompareString(dataTable.Rows[0]["Thu"].ToString(), "1", false) == 0)
					{
						mSchDays[4] = true;
					}
					else
					{
						mSchDays[4] = false;
					}
					if (Operators.CompareString(dataTable.Rows[0]["Fri"].ToString(), "1", false) == 0)
					{
						mSchDays[5] = true;
					}
					else
					{
						mSchDays[5] = false;
					}
					if (Operators.CompareString(dataTable.Rows[0]["Sat"].ToString(), "1", false) == 0)
					{
						mSchDays[6] = true;
					}
					else
					{
						mSchDays[6] = false;
					}
					if (Operators.CompareString(dataTable.Rows[0]["First"].ToString(), "1", false) == 0)
					{
						mSchWeeks[0] = true;
					}
					else
					{
						mSchWeeks[0] = false;
					}
					if (Operators.CompareString(dataTable.Rows[0]["Second"].ToString(), "1", false) == 0)
					{
						mSchWeeks[1] = true;
					}
					else
					{
						mSchWeeks[1] = false;
					}
					if (Operators.CompareString(dataTable.Rows[0]["Third"].ToString(), "1", false) == 0)
					{
						mSchWeeks[2] = true;
					}
					else
					{
						mSchWeeks[2] = false;
					}
					if (Operators.CompareString(dataTable.Rows[0]["Fourth"].ToString(), "1", false) == 0)
					{
						mSchWeeks[3] = true;
					}
					else
					{
						mSchWeeks[3] = false;
					}
					if (Operators.CompareString(dataTable.Rows[0]["Fifth"].ToString(), "1", false) == 0)
					{
						mSchWeeks[4] = true;
					}
					else
					{
						mSchWeeks[4] = false;
					}
					// Example: frequency 3 with a SetDate of yesterday blocks the run, while
					// frequency 3 with a later date, or any other frequency with any date, allows
					// it.
					if (mSchFreq == 3 && mSchBUDate < DateTime.Now)
					{
						mRunAllowed = false;
					}
					else
					{
						mRunAllowed = true;
					}
					// BackupLocation is optional; a missing column leaves it empty, which sets
					// bServerTransfer and skips reading EncryptMethod and CompLevel.
					string sBackupLocation = "";
					try
					{
						sBackupLocation = dataTable.Rows[0]["BackupLocation"].ToString();
					}
					catch
					{
					}
					if (string.IsNullOrEmpty(sBackupLocation))
					{
						Global.bServerTransfer = true;
					}
					else
					{
						// Read as four positions, the branches below map position 1 to
						// bServerTransfer, 2 to bLocalTransfer, 3 to bCloudService and 4 to
						// bCopy2Disk. This step clears position 4 when position 1 is set, so 1001
						// is handled as 1000 and 1111 as 1110.
						if (Operators.CompareString(sBackupLocation, "", false) != 0 && Strings.Left(sBackupLocation, 1) == "1" && Strings.Mid(sBackupLocation, 4, 1) == "1")
						{
							sBackupLocation = Strings.Left(sBackupLocation, 3) + "0";
						}
						// 0000 behaves like an empty location and sets bServerTransfer; a value
						// not listed below, such as one of a different length, sets no flag at
						// all.
						if (Operators.CompareString(sBackupLocation, "0000", false) == 0)
						{
							Global.bServerTransfer = true;
						}
						else if (Operators.CompareString(sBackupLocation, "", false) == 0)
						{
							Global.bServerTransfer = true;
						}
						else if (Operators.CompareString(sBackupLocation, "1000", false) == 0)
						{
							Global.bServerTransfer = true;
						}
						else if (Operators.CompareString(sBackupLocation, "1100", false) == 0)
						{
							Global.bServerTransfer = true;
							Global.bLocalTransfer = true;
						}
						else if (Operators.CompareString(sBackupLocation, "1110", false) == 0)
						{
							Global.bServerTransfer = true;
							Global.bLocalTransfer = true;
							Global.bCloudService = true;
						}
						else if (Operators.CompareString(sBackupLocation, "1010", false) == 0)
						{
							Global.bServerTransfer = true;
							Global.bCloudService = true;
						}
						else if (Operators.CompareString(sBackupLocation, "0100", false) == 0)
						{
							Global.bLocalTransfer = true;
						}
						else if (Operators.CompareString(sBackupLocation, "0010", false) == 0)
						{
							Global.bCloudService = true;
						}
						else if (Operators.CompareString(sBackupLocation, "0110", false) == 0)
						{
							Global.bLocalTransfer = true;
							Global.bCloudService = true;
						}
						else if (Operators.CompareString(sBackupLocation, "0111", false) == 0)
						{
							Global.bLocalTransfer = true;
							Global.bCloudService = true;
							Global.bCopy2Disk = true;
						}
						else if (Operators.CompareString(sBackupLocation, "0101", false) == 0)
						{
							Global.bLocalTransfer = true;
							Global.bCopy2Disk = true;
						}
						else if (Operators.CompareString(sBackupLocation, "0011", false) == 0)
						{
							Global.bCloudService = true;
							Global.bCopy2Disk = true;
						}
						else if (Operators.CompareString(sBackupLocation, "0001", false) == 0)
						{
							Global.bCopy2Disk = true;
						}
						// EncryptMethod and CompLevel are copied as text; only an EncryptMethod of
						// exactly 1 sets bNoEncryption, which is never cleared here.
						Global.EncryptMethod = dataTable.Rows[0]["EncryptMethod"].ToString();
						Global.CompLevel = dataTable.Rows[0]["CompLevel"].ToString();
						if (Operators.CompareString(Global.EncryptMethod, "1", false) == 0)
						{
							Global.bNoEncryption = true;
						}
					}
				}
				else
				{
					// With no schedule row, frequency 3 and yesterday's date are stored: the
					// set may not run, as for a once-only schedule whose date has passed.
					mSchFreq = 3;
					mSchBUDate = Convert.ToDateTime(DateTime.Now.AddDays(-1.0));
					mRunAllowed = false;
				}
			}
			catch (Exception ex)
			{
				Logs.WriteLog("Excp(SetScheduleItems()) - Ex : " + ex.Message.ToString());
				Logs.WriteLog("SetScheduleItems() => lngSetId : " + lngSetId.ToString());
			}
		}
		
		/// <summary>
		/// Writes one log line per entry in the form (index) key ; Filename ; FileExt; SaveBUItems
		/// calls it before saving when Global.LOG_LEVEL is 2 or more. Errors are swallowed.
		/// </summary>
		public static void ListEntries()
		{
			try
			{
				if (Global.lstCBUSetItem != null)
				{
					if (Global.lstCBUSetItem.Count > 0)
					{
						for (int i = 0; i < Global.lstCBUSetItem.Count; i++)
						{
							Logs.WriteLog(string.Concat(new object[]
							{
								"(",
								i,
								") ",
								Global.lstCBUSetItem[i].key,
								" ; ",
								Global.lstCBUSetItem[i].Filename,
								" ; ",
								Global.lstCBUSetItem[i].FileExt
							}));
						}
					}
				}
			}
			catch (Exception)
			{
			}
		}
		
		/// <summary>
		/// Writes the in-memory entries of set lngID to BackupSet, walking the list from the end.
		/// Entries with a row have it updated or deleted; at status 0 a USER_TYPE row is kept with
		/// status 0 and other rows are deleted. Marked entries without a row are inserted with
		/// Permanent Y and their RcdID is read back as the table's largest ID. Errors are logged
		/// and end the pass.
		/// </summary>
		public static void SaveBUItems_OLD(int lngID)
		{
			DBModule dBModule = new DBModule();
			try
			{
				string sSQL = "";
				DataTable dataTable = new DataTable();
				DataTable dataTable2 = new DataTable();
				int intRows = 0;
				string sLevel = "";
				if (Global.lstCBUSetItem != null)
				{
					for (int i = Global.lstCBUSetItem.Count - 1; i >= 0; i--)
					{
						if (Global.lstCBUSetItem[i].RcdID != 0)
						{
							// intDBType 0 writes IDs as bare numbers; any other value quotes them.
							if (Global.intDBType == 0)
							{
								sSQL = "SELECT * FROM BackupSet WHERE ID = " + Global.lstCBUSetItem[i].RcdID;
							}
							else
							{
								sSQL = "SELECT * FROM BackupSet WHERE ID = '" + Global.lstCBUSetItem[i].RcdID + "'";
							}
							dataTable = dBModule.get_Data(sSQL);
							if (dataTable != null && dataTable.Rows.Count > 0)
							{
								if (Global.lstCBUSetItem[i].Status == 0)
								{
									if (Operators.CompareString(dataTable.Rows[0]["FilePath"].ToString(), "USER_TYPE", false) == 0)
									{
										if (Global.intDBType == 0)
										{
											sSQL = string.Concat(new object[]
											{
												"UPDATE BackupSet SET [Status] =",
												Global.lstCBUSetItem[i].Status,
												" WHERE ID = ",
												Global.lstCBUSetItem[i].RcdID
											});
										}
										else
										{
											sSQL = string.Concat(new object[]
											{
												"UPDATE BackupSet SET [Status] =",
												Global.lstCBUSetItem[i].Status,
												" WHERE ID = '",
												Global.lstCBUSetItem[i].RcdID,
												"'"
											});
										}
										intRows = dBModule.update_Data(sSQL);
									}
									else
									{
										if (Global.intDBType == 0)
										{
											sSQL = "DELETE FROM BackupSet WHERE ID = " + Global.lstCBUSetItem[i].RcdID + " AND FilePath <> 'USER_TYPE'";
										}
										else
										{
											sSQL = "DELETE FROM BackupSet WHERE ID = '" + Global.lstCBUSetItem[i].RcdID + "' AND FilePath <> 'USER_TYPE'";
										}
										intRows = dBModule.update_Data(sSQL);
									}
								}
								else
								{
									// For an rbexag plugin entry, other ADDED_PLUGINS rows of the
									// same set and extension are fetched, and the entry's row is
									// deleted, unless Global.Exch2010 is set, when its Filename or
									// a level above it equals one of their FileNames; the status
									// updates below still run for it.
									if (Operators.CompareString(Global.lstCBUSetItem[i].Filepath, "ADDED_PLUGINS", false) == 0 && Operators.CompareString(Global.lstCBUSetItem[i].FileExt, ".rbexag", false) == 0)
									{
										if (Global.intDBType == 0)
										{
											sSQL = string.Concat(new object[]
											{
												"SELECT Backupset.ID, Backupset.SetNameID, Backupset.FileName, Backupset.FileExt, Backupset.Status, Backupset.Temp_Status From Backupset WHERE (((Backupset.FilePath) = 'ADDED_PLUGINS') AND ((Backupset.SetNameID) = ",
												lngID,
												") AND ((Backupset.FileExt) = '",
												Global.lstCBUSetItem[i].FileExt,
												"') AND ((Backupset.FileName) <> '",
												Common.ReplaceSingleQuote(Global.lstCBUSetItem[i].Filename),
												"'));"
											});
										}
										else
										{
											sSQL = string.Concat(new object[]
											{
												"SELECT Backupset.ID, Backupset.SetNameID, Backupset.FileName, Backupset.FileExt, Backupset.Status, Backupset.Temp_Status From Backupset WHERE (((Backupset.FilePath) = 'ADDED_PLUGINS') AND ((Backupset.SetNameID) = ",
												lngID,
												") AND ((Backupset.FileExt) = '",
												Global.lstCBUSetItem[i].FileExt,
												"') AND ((Backupset.FileName) <> N'",
												Common.ReplaceSingleQuote(Global.lstCBUSetItem[i].Filename),
												"'));"
											});
										}
										dataTable2 = dBModule.get_Data(sSQL);
										if (dataTable2 != null && dataTable2.Rows.Count > 0)
										{
											int intRow = 0;
											while (true)
											{
												if (intRow >= dataTable2.Rows.Count)
												{
													break;
												}
												sLevel = Global.lstCBUSetItem[i].Filename;
												do
												{
													if (Operators.CompareString(sLevel, dataTable2.Rows[intRow]["FileName"].ToString(), false) == 0)
													{
														if (!Global.Exch2010)
														{
															if (Global.intDBType == 0)
															{
																sSQL = "DELETE FROM BackupSet WHERE ID = " + Global.lstCBUSetItem[i].RcdID + " AND FilePath = 'ADDED_PLUGINS'";
															}
															else
															{
																sSQL = "DELETE FROM BackupSet WHERE ID = '" + Global.lstCBUSetItem[i].RcdID + "' AND FilePath = 'ADDED_PLUGINS'";
															}
															intRows = dBModule.update_Data(sSQL);
														}
													}
													// GetParents(1, ...) supplies each next level; the
													// walk stops on reaching ExchTempFolder or once a
													// level is shorter than it.
													sLevel = Common.GetParents(1, sLevel);
													if (sLevel.Length < Global.ExchTempFolder.Length)
													{
														break;
													}
												}
												while (Operators.CompareString(sLevel, Global.ExchTempFolder, false) != 0);
												intRow++;
											}
										}
									}
									if (Operators.CompareString(Global.lstCBUSetItem[i].Filepath, "ADDED_PLUGINS", false) == 0 && (Operators.CompareString(Global.lstCBUSetItem[i].FileExt, ".rbsql", false) == 0 || Operators.CompareString(Global.lstCBUSetItem[i].FileExt, ".pgsql", false) == 0 || Operators.CompareString(Global.lstCBUSetItem[i].FileExt, ".mysql", false) == 0 || Operators.CompareString(Global.lstCBUSetItem[i].FileExt, ".rbss", false) == 0 || Operators.CompareString(Global.lstCBUSetItem[i].FileExt, ".rbad", false) == 0 || Operators.CompareString(Global.lstCBUSetItem[i].FileExt, ".rbexvss", false) == 0 || Operators.CompareString(Global.lstCBUSetItem[i].FileExt, ".rbadvss", false) == 0))
									{
										if (Operators.CompareString(dataTable.Rows[0]["Status"].ToString(), Global.lstCBUSetItem[i].Status.ToString(), false) != 0)
										{
											if (Global.intDBType == 0)
											{
												sSQL = string.Concat(new object[]
												{
													"UPDATE BackupSet SET [Status] = ",
													Global.lstCBUSetItem[i].Status,
													" WHERE ID = ",
													Global.lstCBUSetItem[i].RcdID
												});
											}
											else
											{
												sSQL = string.Concat(new object[]
												{
													"UPDATE BackupSet SET [Status] = ",
													Global.lstCBUSetItem[i].Status,
													" WHERE ID = '",
													Global.lstCBUSetItem[i].RcdID,
													"'"
												});
											}
											intRows = dBModule.update_Data(sSQL);
										}
									}
									if (Operators.CompareString(Global.lstCBUSetItem[i].Filepath, "ADDED_PLUGINS", false) != 0 && Operators.CompareString(Global.lstCBUSetItem[i].FileExt, ".vhd", false) != 0)
									{
										if (Operators.CompareString(dataTable.Rows[0]["Status"].ToString(), Global.lstCBUSetItem[i].Status.ToString(), false) != 0)
										{
											if (Global.intDBType == 0)
											{
												sSQL = string.Concat(new object[]
												{
													"UPDATE BackupSet SET [Status] = ",
													Global.lstCBUSetItem[i].Status,
													" WHERE ID = ",
													Global.lstCBUSetItem[i].RcdID
												});
											}
											else
											{
												sSQL = string.Concat(new object[]
												{
													"UPDATE BackupSet SET [Status] = ",
													Global.lstCBUSetItem[i].Status,
													" WHERE ID = '",
													Global.lstCBUSetItem[i].RcdID,
													"'"
												});
											}
											intRows = dBModule.update_Data(sSQL);
										}
									}
									// For ordinary entries other than .vhd, a changed status is
									// written again together with NTFSFileName; dataTable still
									// holds the row read before the previous UPDATE, so both
									// statements run whenever the status differs.
									if (Operators.CompareString(Global.lstCBUSetItem[i].Filepath, "ADDED_PLUGINS", false) != 0 && Operators.CompareString(Global.lstCBUSetItem[i].FileExt, ".vhd", false) != 0)
									{
										string sFlatPath = "";
										if (Operators.CompareString(dataTable.Rows[0]["Status"].ToString(), Global.lstCBUSetItem[i].Status.ToString(), false) != 0)
										{
											int status = Global.lstCBUSetItem[i].Status;
											string sNTFSFileName;
											if (status == 5)
											{
												if (Operators.CompareString(dataTable.Rows[0]["FileName"].ToString(), "", false) != 0)
												{
													sFlatPath = Common.AppendBS(dataTable.Rows[0]["FilePath"].ToString()) + dataTable.Rows[0]["FileName"].ToString();
												}
												else
												{
													sFlatPath = dataTable.Rows[0]["FilePath"].ToString();
												}
												sFlatPath = sFlatPath.Replace("\\", "_");
												sFlatPath = sFlatPath.Replace(":", "@");
												sNTFSFileName = "p@" + sFlatPath + ".txt";
											}
											else
											{
												sNTFSFileName = "";
											}
											if (Global.intDBType == 0)
											{
												sSQL = string.Concat(new object[]
												{
													"UPDATE BackupSet SET [Status] = ",
													status,
													", NTFSFileName = '",
													Common.ReplaceSingleQuote(sNTFSFileName),
													"' WHERE ID = ",
													Global.lstCBUSetItem[i].RcdID
												});
											}
											else
											{
												sSQL = string.Concat(new object[]
												{
													"UPDATE BackupSet SET [Status] = ",
													status,
													", NTFSFileName = N'",
													Common.ReplaceSingleQuote(sNTFSFileName),
													"' WHERE ID = '",
													Global.lstCBUSetItem[i].RcdID,
													"'"
												});
											}
											intRows = dBModule.update_Data(sSQL);
										}
									}
								}
							}
						}
						else if (Global.lstCBUSetItem[i].Status != 0)
						{
							// A USER_TYPE entry without a row is only updated, never inserted, and
							// only when a row of that name exists; the UPDATE filters on the
							// entry's own RcdID as well as path and name.
							if (Operators.CompareString(Global.lstCBUSetItem[i].Filepath, "USER_TYPE", false) == 0)
							{
								if (Global.intDBType == 0)
								{
									sSQL = "SELECT Backupset.ID, Backupset.SetNameID, Backupset.FileExt, Backupset.Status, Backupset.Temp_Status From Backupset WHERE (((Backupset.FilePath) = 'USER_TYPE') AND ((Backupset.FileName) = '" + Common.ReplaceSingleQuote(Global.lstCBUSetItem[i].Filename) + "'));";
								}
								else
								{
									sSQL = "SELECT Backupset.ID, Backupset.SetNameID, Backupset.FileExt, Backupset.Status, Backupset.Temp_Status From Backupset WHERE (((Backupset.FilePath) = 'USER_TYPE') AND ((Backupset.FileName) = N'" + Common.ReplaceSingleQuote(Global.lstCBUSetItem[i].Filename) + "'));";
								}
								dataTable2 = dBModule.get_Data(sSQL);
								if (dataTable2 != null && dataTable2.Rows.Count > 0)
								{
									if (Global.intDBType == 0)
									{
										sSQL = string.Concat(new object[]
										{
											"UPDATE BackupSet SET [Status] = ",
											Global.lstCBUSetItem[i].Status,
											", Temp_Status=",
											Global.lstCBUSetItem[i].Status,
											" WHERE Backupset.ID = ",
											Global.lstCBUSetItem[i].RcdID,
											" And Backupset.FilePath = 'USER_TYPE' And Backupset.FileName = '",
											Common.ReplaceSingleQuote(Global.lstCBUSetItem[i].Filename),
											"'"
										});
									}
									else
									{
										sSQL = string.Concat(new object[]
										{
											"UPDATE BackupSet SET [Status] = ",
											Global.lstCBUSetItem[i].Status,
											", Temp_Status=",
											Global.lstCBUSetItem[i].Status,
											" WHERE Backupset.ID = '",
											Global.lstCBUSetItem[i].RcdID,
											"' And Backupset.FilePath = 'USER_TYPE' And Backupset.FileName = N'",
											Common.ReplaceSingleQuote(Global.lstCBUSetItem[i].Filename),
											"'"
										});
									}
									intRows = dBModule.update_Data(sSQL);
								}
							}
							else
							{
								// rbexag entries without a row are checked against the stored rows
								// of the same set and extension, and the insert below still
								// follows for them.
								if (Operators.CompareString(Global.lstCBUSetItem[i].Filepath, "ADDED_PLUGINS", false) == 0 && Operators.CompareString(Global.lstCBUSetItem[i].FileExt, ".rbexag", false) == 0)
								{
									sSQL = string.Concat(new object[]
									{
										"SELECT Backupset.ID, Backupset.SetNameID, Backupset.FileName, Backupset.FileExt, Backupset.Status, Backupset.Temp_Status From Backupset WHERE (((Backupset.FilePath) = 'ADDED_PLUGINS') AND ((Backupset.SetNameID) = ",
										lngID,
										") AND ((Backupset.FileExt) = '",
										Global.lstCBUSetItem[i].FileExt,
										"'));"
									});
									dataTable2 = dBModule.get_Data(sSQL);
									if (dataTable2 != null && dataTable2.Rows.Count > 0)
									{
										int intRow = 0;
										while (true)
										{
											if (intRow >= dataTable2.Rows.Count)
											{
												break;
											}
											sLevel = Global.lstCBUSetItem[i].Filename;
											do
											{
												if (Operators.CompareString(sLevel, dataTable2.Rows[intRow]["FileName"].ToString(), false) == 0)
												{
													if (!Global.Exch2010)
													{
														if (Global.intDBType == 0)
														{
															sSQL = "DELETE FROM BackupSet WHERE ID = " + Global.lstCBUSetItem[i].RcdID + " AND FilePath = 'ADDED_PLUGINS'";
														}
														else
														{
															sSQL = "DELETE FROM BackupSet WHERE ID = '" + Global.lstCBUSetItem[i].RcdID + "' AND FilePath = 'ADDED_PLUGINS'";
														}
														intRows = dBModule.update_Data(sSQL);
													}
												}
												sLevel = Common.GetParents(1, sLevel);
												if (sLevel.Length < Global.ExchTempFolder.Length)
												{
													break;
												}
											}
											while (Operators.CompareString(sLevel, Global.ExchTempFolder, false) != 0);
											intRow++;
										}
									}
								}
								string sFileName = "";
								string sFileExt = "";
								string sNTFSFileName = "";
								string sFlatPath = "";
								// Types 1 and 2 store Filename as it is; other types store only
								// what Common.FileNameOnly returns for it.
								if (Global.lstCBUSetItem[i].BackupType == 1 || Global.lstCBUSetItem[i].BackupType == 2)
								{
									sFileName = Global.lstCBUSetItem[i].Filename;
								}
								else
								{
									sFileName = Common.FileNameOnly(Global.lstCBUSetItem[i].Filename);
								}
								// Extension lists longer than 255 characters are cut to their
								// first 239 and tagged {truncated}, giving 250 characters.
								if (Global.lstCBUSetItem[i].FileExt.Length > 255)
								{
									sFileExt = Global.lstCBUSetItem[i].FileExt.Substring(0, 239) + "{truncated}";
								}
								else
								{
									sFileExt = Global.lstCBUSetItem[i].FileExt;
								}
								if (Global.lstCBUSetItem[i].Status == 5)
								{
									if (Operators.CompareString(sFileName, "", false) != 0)
									{
										sFlatPath = Common.AppendBS(Global.lstCBUSetItem[i].Filepath) + sFileName;
									}
									else
									{
										sFlatPath = Global.lstCBUSetItem[i].Filepath;
									}
									sFlatPath = sFlatPath.Replace("\\", "_");
									sFlatPath = sFlatPath.Replace(":", "@");
									sNTFSFileName = "p@" + sFlatPath + ".txt";
								}
								else
								{
									sNTFSFileName = "";
								}
								if (Global.intDBType == 0)
								{
									sSQL = string.Concat(new object[]
									{
										"Insert Into [BackupSet] ([SetNameID], [FilePath], [FileName], [FileExt], [Type], [Status], [NTFSFileName], [Permanent], [Temp_Status]) Values (",
										lngID,
										", '",
										Common.ReplaceSingleQuote(Global.lstCBUSetItem[i].Filepath),
										"', '",
										Common.ReplaceSingleQuote(sFileName),
										"', '",
										Common.ReplaceSingleQuote(sFileExt),
										"', ",
										Global.lstCBUSetItem[i].BackupType,
										", ",
										Global.lstCBUSetItem[i].Status,
										", '",
										Common.ReplaceSingleQuote(sNTFSFileName),
										"', 'Y', ",
										Global.lstCBUSetItem[i].Status,
										")"
									});
								}
								else
								{
									sSQL = string.Concat(new object[]
									{
										"Insert Into [BackupSet] ([SetNameID], [FilePath], [FileName], [FileExt], [Type], [Status], [NTFSFileName], [Permanent], [Temp_Status]) Values (",
										lngID,
										", N'",
										Common.ReplaceSingleQuote(Global.lstCBUSetItem[i].Filepath),
										"', N'",
										Common.ReplaceSingleQuote(sFileName),
										"', '",
										Common.ReplaceSingleQuote(sFileExt),
										"', ",
										Global.lstCBUSetItem[i].BackupType,
										", ",
										Global.lstCBUSetItem[i].Status,
										", N'",
										Common.ReplaceSingleQuote(sNTFSFileName),
										"', 'Y', ",
										Global.lstCBUSetItem[i].Status,
										")"
									});
								}
								intRows = dBModule.update_Data(sSQL);
								int rcdID = 0;
								string scalarValue = "";
								// The largest ID in the whole table is taken as the new row's ID;
								// a value that can't be converted leaves RcdID at 0, so the entry
								// counts as unsaved on the next pass.
								sSQL = "Select max(ID) As [mxid] FROM [BackupSet]";
								scalarValue = dBModule.get_Scalar(sSQL);
								try
								{
									rcdID = Convert.ToInt32(scalarValue);
								}
								catch
								{
								}
								Global.lstCBUSetItem[i].RcdID = rcdID;
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				Logs.WriteLog("Excp(SaveBUItems()) - Ex : " + ex.Message.ToString());
				Logs.WriteLog("SaveBUItems() => lngID : " + lngID.ToString());
			}
		}
		
		/// <summary>
		/// Writes every entry of Global.lstCBUSetItem to the BackupSet rows of set lngID. An entry
		/// with a RcdID is matched to its row: at status 0 a USER_TYPE row is kept with status 0
		/// and any other row is deleted, while a nonzero status updates the row when it differs. An
		/// entry with RcdID 0 and a nonzero status is inserted unless Global.EInclude is set or it
		/// is an rbexag plugin covered by a stored one; unsaved entries at status 0 are never
		/// written. An exception is logged and ends the pass, leaving lower-index entries
		/// unvisited.
		/// </summary>
		public static void SaveBUItems(int lngID)
		{
			DBModule dBModule = new DBModule();
			try
			{
				string sSQL = "";
				DataTable dataTable = new DataTable();
				DataTable dataTable2 = new DataTable();
				int intRows = 0;
				string sLevel = "";
				if (Global.LOG_LEVEL >= 2)
				{
					CBUSet.ListEntries();
				}
				if (Global.lstCBUSetItem != null)
				{
					// The walk runs from the last entry to the first so that removing the current
					// entry at the rbexag step cannot shift entries still to be visited.
					for (int intItem = Global.lstCBUSetItem.Count - 1; intItem >= 0; intItem--)
					{
						bool bSkip = false;
						if (Global.lstCBUSetItem[intItem].RcdID != 0)
						{
							// intDBType 0 writes IDs as bare numbers and strings without a prefix;
							// any other value quotes IDs and marks Unicode text with the N'...'
							// literal form.
							if (Global.intDBType == 0)
							{
								sSQL = "SELECT * FROM BackupSet WHERE ID = " + Global.lstCBUSetItem[intItem].RcdID;
							}
							else
							{
								sSQL = "SELECT * FROM BackupSet WHERE ID = '" + Global.lstCBUSetItem[intItem].RcdID + "'";
							}
							dataTable = dBModule.get_Data(sSQL);
							// An entry whose RcdID no longer has a row is left untouched: it is
							// neither inserted again nor cleared.
							if (dataTable != null && dataTable.Rows.Count > 0)
							{
								if (Global.lstCBUSetItem[intItem].Status == 0)
								{
									// The FilePath tested here is the stored row's, not the
									// entry's, so a USER_TYPE row keeps existing at status 0 while
									// any other row is deleted.
									if (Operators.CompareString(dataTable.Rows[0]["FilePath"].ToString(), "USER_TYPE", false) == 0)
									{
										if (Global.intDBType == 0)
										{
											sSQL = string.Concat(new object[]
											{
												"UPDATE BackupSet SET [Status] =",
												Global.lstCBUSetItem[intItem].Status,
												" WHERE ID = ",
												Global.lstCBUSetItem[intItem].RcdID
											});
										}
										else
										{
											sSQL = string.Concat(new object[]
											{
												"UPDATE BackupSet SET [Status] =",
												Global.lstCBUSetItem[intItem].Status,
												" WHERE ID = '",
												Global.lstCBUSetItem[intItem].RcdID,
												"'"
											});
										}
										intRows = dBModule.update_Data(sSQL);
									}
									else
									{
										if (Global.intDBType == 0)
										{
											sSQL = "DELETE FROM BackupSet WHERE ID = " + Global.lstCBUSetItem[intItem].RcdID + " AND FilePath <> 'USER_TYPE'";
										}
										else
										{
											sSQL = "DELETE FROM BackupSet WHERE ID = '" + Global.lstCBUSetItem[intItem].RcdID + "' AND FilePath <> 'USER_TYPE'";
										}
										intRows = dBModule.update_Data(sSQL);
										// RcdID is cleared only when the delete affected a row; if
										// the entry is marked again before the next save it is
										// then inserted as a new row.
										if (intRows != 0)
										{
											Global.lstCBUSetItem[intItem].RcdID = 0;
										}
									}
								}
								else
								{
									// For an rbexag plugin entry, the other ADDED_PLUGINS rows of
									// the same set and extension are fetched. If one has a
									// FileName equal to the entry's Filename or a level above it,
									// the entry's row is deleted and the entry removed from the
									// list unless Global.Exch2010 is set; either way bSkip ends
									// all further work on the entry.
									if (Operators.CompareString(Global.lstCBUSetItem[intItem].Filepath, "ADDED_PLUGINS", false) == 0 && Operators.CompareString(Global.lstCBUSetItem[intItem].FileExt, ".rbexag", false) == 0)
									{
										if (Global.intDBType == 0)
										{
											sSQL = string.Concat(new object[]
											{
												"SELECT Backupset.ID, Backupset.SetNameID, Backupset.FileName, Backupset.FileExt, Backupset.Status, Backupset.Temp_Status From Backupset WHERE (((Backupset.FilePath) = 'ADDED_PLUGINS') AND ((Backupset.SetNameID) = ",
												lngID,
												") AND ((Backupset.FileExt) = '",
												Global.lstCBUSetItem[intItem].FileExt,
												"') AND ((Backupset.FileName) <> '",
												Common.ReplaceSingleQuote(Global.lstCBUSetItem[intItem].Filename),
												"'));"
											});
										}
										else
										{
											sSQL = string.Concat(new object[]
											{
												"SELECT Backupset.ID, Backupset.SetNameID, Backupset.FileName, Backupset.FileExt, Backupset.Status, Backupset.Temp_Status From Backupset WHERE (((Backupset.FilePath) = 'ADDED_PLUGINS') AND ((Backupset.SetNameID) = ",
												lngID,
												") AND ((Backupset.FileExt) = '",
												Global.lstCBUSetItem[intItem].FileExt,
												"') AND ((Backupset.FileName) <> N'",
												Common.ReplaceSingleQuote(Global.lstCBUSetItem[intItem].Filename),
												"'));"
											});
										}
										dataTable2 = dBModule.get_Data(sSQL);
										if (dataTable2 != null && dataTable2.Rows.Count > 0)
										{
											for (int i = 0; i < dataTable2.Rows.Count && !bSkip; i++)
											{
												sLevel = Global.lstCBUSetItem[intItem].Filename;
												// The entry's Filename is compared first, then each
												// result of UpOneLevel, stopping when a level equals
												// ExchTempFolder or becomes shorter than it;
												// ExchTempFolder itself is never compared.
												while (sLevel != Global.ExchTempFolder)
												{
													if (Operators.CompareString(sLevel, dataTable2.Rows[i]["FileName"].ToString(), false) == 0)
													{
														if (!Global.Exch2010)
														{
															if (Global.intDBType == 0)
															{
																sSQL = "DELETE FROM BackupSet WHERE ID = " + Global.lstCBUSetItem[intItem].RcdID + " AND FilePath = 'ADDED_PLUGINS'";
															}
															else
															{
																sSQL = "DELETE FROM BackupSet WHERE ID = '" + Global.lstCBUSetItem[intItem].RcdID + "' AND FilePath = 'ADDED_PLUGINS'";
															}
															intRows = dBModule.update_Data(sSQL);
															Global.lstCBUSetItem.Remove(Global.lstCBUSetItem[intItem]);
														}
														bSkip = true;
														break;
													}
													sLevel = Common.UpOneLevel(sLevel);
													if (sLevel.Length < Global.ExchTempFolder.Length)
													{
														break;
													}
												}
											}
										}
									}
									if (bSkip)
									{
										continue;
									}
									// For these database and plugin extensions only Status is
									// written, and only when it differs from the stored row.
									if (Operators.CompareString(Global.lstCBUSetItem[intItem].Filepath, "ADDED_PLUGINS", false) == 0 && (Operators.CompareString(Global.lstCBUSetItem[intItem].FileExt, ".rbsql", false) == 0 || Operators.CompareString(Global.lstCBUSetItem[intItem].FileExt, ".pgsql", false) == 0 || Operators.CompareString(Global.lstCBUSetItem[intItem].FileExt, ".mysql", false) == 0 || Operators.CompareString(Global.lstCBUSetItem[intItem].FileExt, ".rbss", false) == 0 || Operators.CompareString(Global.lstCBUSetItem[intItem].FileExt, ".rbad", false) == 0 || Operators.CompareString(Global.lstCBUSetItem[intItem].FileExt, ".rbexvss", false) == 0 || Operators.CompareString(Global.lstCBUSetItem[intItem].FileExt, ".rbadvss", false) == 0))
									{
										if (Operators.CompareString(dataTable.Rows[0]["Status"].ToString(), Global.lstCBUSetItem[intItem].Status.ToString(), false) != 0)
										{
											if (Global.intDBType == 0)
											{
												sSQL = string.Concat(new object[]
												{
													"UPDATE BackupSet SET [Status] = ",
													Global.lstCBUSetItem[intItem].Status,
													" WHERE ID = ",
													Global.lstCBUSetItem[intItem].RcdID
												});
											}
											else
											{
												sSQL = string.Concat(new object[]
												{
													"UPDATE BackupSet SET [Status] = ",
													Global.lstCBUSetItem[intItem].Status,
													" WHERE ID = '",
													Global.lstCBUSetItem[intItem].RcdID,
													"'"
												});
											}
											intRows = dBModule.update_Data(sSQL);
										}
									}
									// For ordinary entries other than .vhd a changed Status is
									// written here first.
									if (Operators.CompareString(Global.lstCBUSetItem[intItem].Filepath, "ADDED_PLUGINS", false) != 0 && Operators.CompareString(Global.lstCBUSetItem[intItem].FileExt, ".vhd", false) != 0)
									{
										if (Operators.CompareString(dataTable.Rows[0]["Status"].ToString(), Global.lstCBUSetItem[intItem].Status.ToString(), false) != 0)
										{
											if (Global.intDBType == 0)
											{
												sSQL = string.Concat(new object[]
												{
													"UPDATE BackupSet SET [Status] = ",
													Global.lstCBUSetItem[intItem].Status,
													" WHERE ID = ",
													Global.lstCBUSetItem[intItem].RcdID
												});
											}
											else
											{
												sSQL = string.Concat(new object[]
												{
													"UPDATE BackupSet SET [Status] = ",
													Global.lstCBUSetItem[intItem].Status,
													" WHERE ID = '",
													Global.lstCBUSetItem[intItem].RcdID,
													"'"
												});
											}
											intRows = dBModule.update_Data(sSQL);
										}
									}
									// dataTable still holds the row read before the UPDATE above,
									// so whenever the status differed this second UPDATE also runs
									// and sets NTFSFileName as well.
									if (Operators.CompareString(Global.lstCBUSetItem[intItem].Filepath, "ADDED_PLUGINS", false) != 0 && Operators.CompareString(Global.lstCBUSetItem[intItem].FileExt, ".vhd", false) != 0)
									{
										string sFlatPath = "";
										if (Operators.CompareString(dataTable.Rows[0]["Status"].ToString(), Global.lstCBUSetItem[intItem].Status.ToString(), false) != 0)
										{
											int status = Global.lstCBUSetItem[intItem].Status;
											string sNTFSFileName;
											if (status == 5)
											{
												if (Operators.CompareString(dataTable.Rows[0]["FileName"].ToString(), "", false) != 0)
												{
													sFlatPath = Common.AppendBS(dataTable.Rows[0]["FilePath"].ToString()) + dataTable.Rows[0]["FileName"].ToString();
												}
												else
												{
													sFlatPath = dataTable.Rows[0]["FilePath"].ToString();
												}
												sFlatPath = sFlatPath.Replace("\\", "_");
												sFlatPath = sFlatPath.Replace(":", "@");
												sNTFSFileName = "p@" + sFlatPath + ".txt";
											}
											else
											{
												sNTFSFileName = "";
											}
											if (Global.intDBType == 0)
											{
												sSQL = string.Concat(new object[]
												{
													"UPDATE BackupSet SET [Status] = ",
													status,
													", NTFSFileName = '",
													Common.ReplaceSingleQuote(sNTFSFileName),
													"' WHERE ID = ",
													Global.lstCBUSetItem[intItem].RcdID
												});
											}
											else
											{
												sSQL = string.Concat(new object[]
												{
													"UPDATE BackupSet SET [Status] = ",
													status,
													", NTFSFileName = N'",
													Common.ReplaceSingleQuote(sNTFSFileName),
													"' WHERE ID = '",
													Global.lstCBUSetItem[intItem].RcdID,
													"'"
												});
											}
											intRows = dBModule.update_Data(sSQL);
										}
									}
								}
							}
						}
						else if (Global.lstCBUSetItem[intItem].Status != 0)
						{
							// USER_TYPE entries are never inserted here: when a row with the same
							// FileName exists in any set, its Status and Temp_Status are updated
							// through the first such row's ID. The entry's RcdID stays 0, so it
							// comes through this branch on every save.
							if (Operators.CompareString(Global.lstCBUSetItem[intItem].Filepath, "USER_TYPE", false) == 0)
							{
								if (Global.intDBType == 0)
								{
									sSQL = "SELECT Backupset.ID, Backupset.SetNameID, Backupset.FileExt, Backupset.Status, Backupset.Temp_Status From Backupset WHERE (((Backupset.FilePath) = 'USER_TYPE') AND ((Backupset.FileName) = '" + Common.ReplaceSingleQuote(Global.lstCBUSetItem[intItem].Filename) + "'));";
								}
								else
								{
									sSQL = "SELECT Backupset.ID, Backupset.SetNameID, Backupset.FileExt, Backupset.Status, Backupset.Temp_Status From Backupset WHERE (((Backupset.FilePath) = 'USER_TYPE') AND ((Backupset.FileName) = N'" + Common.ReplaceSingleQuote(Global.lstCBUSetItem[intItem].Filename) + "'));";
								}
								dataTable2 = dBModule.get_Data(sSQL);
								if (dataTable2 != null && dataTable2.Rows.Count > 0)
								{
									if (Global.intDBType == 0)
									{
										sSQL = string.Concat(new object[]
										{
											"UPDATE BackupSet SET [Status] = ",
											Global.lstCBUSetItem[intItem].Status,
											", Temp_Status=",
											Global.lstCBUSetItem[intItem].Status,
											" WHERE Backupset.ID = ",
											dataTable2.Rows[0]["ID"],
											" And Backupset.FilePath = 'USER_TYPE' And Backupset.FileName = '",
											Common.ReplaceSingleQuote(Global.lstCBUSetItem[intItem].Filename),
											"'"
										});
									}
									else
									{
										sSQL = string.Concat(new object[]
										{
											"UPDATE BackupSet SET [Status] = ",
											Global.lstCBUSetItem[intItem].Status,
											", Temp_Status=",
											Global.lstCBUSetItem[intItem].Status,
											" WHERE Backupset.ID = '",
											dataTable2.Rows[0]["ID"],
											"' And Backupset.FilePath = 'USER_TYPE' And Backupset.FileName = N'",
											Common.ReplaceSingleQuote(Global.lstCBUSetItem[intItem].Filename),
											"'"
										});
									}
									intRows = dBModule.update_Data(sSQL);
								}
							}
							else
							{
								// This search, unlike the one for saved entries, has no name
								// filter, so the stored rows of the same set and extension are all
								// candidates; if the entry's Filename or a level above it equals
								// one of their FileNames, the entry is not inserted.
								if (Operators.CompareString(Global.lstCBUSetItem[intItem].Filepath, "ADDED_PLUGINS", false) == 0 && Operators.CompareString(Global.lstCBUSetItem[intItem].FileExt, ".rbexag", false) == 0)
								{
									sSQL = string.Concat(new object[]
									{
										"SELECT Backupset.ID, Backupset.SetNameID, Backupset.FileName, Backupset.FileExt, Backupset.Status, Backupset.Temp_Status From Backupset WHERE (((Backupset.FilePath) = 'ADDED_PLUGINS') AND ((Backupset.SetNameID) = ",
										lngID,
										") AND ((Backupset.FileExt) = '",
										Global.lstCBUSetItem[intItem].FileExt,
										"'));"
									});
									dataTable2 = dBModule.get_Data(sSQL);
									if (dataTable2 != null && dataTable2.Rows.Count > 0)
									{
										for (int j = 0; j < dataTable2.Rows.Count && !bSkip; j++)
										{
											sLevel = Global.lstCBUSetItem[intItem].Filename;
											while (sLevel != Global.ExchTempFolder)
											{
												if (Operators.CompareString(sLevel, dataTable2.Rows[j]["FileName"].ToString(), false) == 0)
												{
													bSkip = true;
													break;
												}
												sLevel = Common.UpOneLevel(sLevel);
												if (sLevel.Length < Global.ExchTempFolder.Length)
												{
													break;
												}
											}
										}
									}
								}
								if (bSkip)
								{
									continue;
								}
								string sFileName = "";
								string sFileExt = "";
								string sNTFSFileName = "";
								string sFlatPath = "";
								// The stored FileName depends on BackupType: 1 and 2 keep the
								// whole Filename, other types keep only the part FileNameOnly
								// returns, while FilePath is always stored as given.
								if (Global.lstCBUSetItem[intItem].BackupType == 1 || Global.lstCBUSetItem[intItem].BackupType == 2)
								{
									sFileName = Global.lstCBUSetItem[intItem].Filename;
								}
								else
								{
									sFileName = Common.FileNameOnly(Global.lstCBUSetItem[intItem].Filename);
								}
								// FileExt is capped at 250 characters, 239 kept plus the
								// 11-character {truncated} tag.
								if (Global.lstCBUSetItem[intItem].FileExt.Length > 255)
								{
									sFileExt = Global.lstCBUSetItem[intItem].FileExt.Substring(0, 239) + "{truncated}";
								}
								else
								{
									sFileExt = Global.lstCBUSetItem[intItem].FileExt;
								}
								if (Global.lstCBUSetItem[intItem].Status == 5)
								{
									if (Operators.CompareString(sFileName, "", false) != 0)
									{
										sFlatPath = Common.AppendBS(Global.lstCBUSetItem[intItem].Filepath) + sFileName;
									}
									else
									{
										sFlatPath = Global.lstCBUSetItem[intItem].Filepath;
									}
									sFlatPath = sFlatPath.Replace("\\", "_");
									sFlatPath = sFlatPath.Replace(":", "@");
									sNTFSFileName = "p@" + sFlatPath + ".txt";
								}
								else
								{
									sNTFSFileName = "";
								}
								// When Global.EInclude is set nothing is inserted and the entry
								// keeps RcdID 0, so it remains pending for a later save.
								if (!Global.EInclude)
								{
									if (Global.intDBType == 0)
									{
										sSQL = string.Concat(new object[]
										{
											"Insert Into [BackupSet] ([SetNameID], [FilePath], [FileName], [FileExt], [Type], [Status], [NTFSFileName], [Permanent], [Temp_Status]) Values (",
											lngID,
											", '",
											Common.ReplaceSingleQuote(Global.lstCBUSetItem[intItem].Filepath),
											"', '",
											Common.ReplaceSingleQuote(sFileName),
											"', '",
											Common.ReplaceSingleQuote(sFileExt),
											"', ",
											Global.lstCBUSetItem[intItem].BackupType,
											", ",
											Global.lstCBUSetItem[intItem].Status,
											", '",
											Common.ReplaceSingleQuote(sNTFSFileName),
											"', 'Y', ",
											Global.lstCBUSetItem[intItem].Status,
											")"
										});
									}
									else
									{
										sSQL = string.Concat(new object[]
										{
											"Insert Into [BackupSet] ([SetNameID], [FilePath], [FileName], [FileExt], [Type], [Status], [NTFSFileName], [Permanent], [Temp_Status]) Values (",
											lngID,
											", N'",
											Common.ReplaceSingleQuote(Global.lstCBUSetItem[intItem].Filepath),
											"', N'",
											Common.ReplaceSingleQuote(sFileName),
											"', '",
											Common.ReplaceSingleQuote(sFileExt),
											"', ",
											Global.lstCBUSetItem[intItem].BackupType,
											", ",
											Global.lstCBUSetItem[intItem].Status,
											", N'",
											Common.ReplaceSingleQuote(sNTFSFileName),
											"', 'Y', ",
											Global.lstCBUSetItem[intItem].Status,
											")"
										});
									}
									intRows = dBModule.update_Data(sSQL);
									int rcdID = 0;
									string scalarValue = "";
									// The new row's ID is read back as the largest ID in the
									// table; if it can't be converted to an int the entry keeps 0
									// and is inserted again on the next save.
									sSQL = "Select max(ID) As [mxid] FROM [BackupSet]";
									scalarValue = dBModule.get_Scalar(sSQL);
									try
									{
										rcdID = Convert.ToInt32(scalarValue);
									}
									catch
									{
									}
									Global.lstCBUSetItem[intItem].RcdID = rcdID;
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				Logs.WriteLog("Excp(SaveBUItems()) - Ex : " + ex.Message.ToString());
				Logs.WriteLog("SaveBUItems() => lngID : " + lngID.ToString());
			}
		}
		
		/// <summary>
		/// Returns true as soon as any entry has the Filepath USER_TYPE, compared case-sensitively,
		/// and false for a null or empty list or on error.
		/// </summary>
		public static bool HasUserTypes()
		{
			bool result = false;
			try
			{
				if (Global.lstCBUSetItem != null && Global.lstCBUSetItem.Count > 0)
				{
					int intItem = 0;
					while (true)
					{
						if (intItem >= Global.lstCBUSetItem.Count)
						{
							break;
						}
						if (Operators.CompareString(Global.lstCBUSetItem[intItem].Filepath, "USER_TYPE", false) == 0)
						{
							result = true;
							break;
						}
						intItem++;
					}
				}
			}
			catch (Exception ex)
			{
				Logs.WriteLog("Excp(HasUserTypes()) - Ex : " + ex.Message.ToString());
			}
			return result;
		}
		
		/// <summary>
		/// Returns the FileExt list of the first USER_TYPE entry whose Filename equals
		/// sUserTypeName ignoring case, or an empty string when there is none.
		/// </summary>
		public static string UserTypeData(string sUserTypeName)
		{
			string result = "";
			try
			{
				if (Global.lstCBUSetItem != null && Global.lstCBUSetItem.Count > 0)
				{
					int intItem = 0;
					while (true)
					{
						if (intItem >= Global.lstCBUSetItem.Count)
						{
							break;
						}
						if (Operators.CompareString(Global.lstCBUSetItem[intItem].Filepath, "USER_TYPE", false) == 0)
						{
							if (Strings.StrComp(Global.lstCBUSetItem[intItem].Filename, sUserTypeName, Constants.vbTextCompare) == 0)
							{
								result = Global.lstCBUSetItem[intItem].FileExt;
								break;
							}
						}
						intItem++;
					}
				}
			}
			catch (Exception ex)
			{
				Logs.WriteLog("Excp(UserTypeData()) - Ex : " + ex.Message.ToString());
				Logs.WriteLog("UserTypeData() => sUserTypeName : " + sUserTypeName.ToString());
			}
			return result;
		}
		
		/// <summary>
		/// Removes from memory and from BackupSet every entry other than type 1 whose item path
		/// starts with sFilePath, ignoring case, and then saves the list with SaveBUItems for
		/// Global.StartupSetID. Returns false whether or not anything was removed, and errors are
		/// logged.
		/// </summary>
		public static bool BUBranchClear(int lngID, string sFilePath)
		{
			bool result = false;
			string sItemPath = "";
			try
			{
				if (Global.lstCBUSetItem != null)
				{
					if (Global.lstCBUSetItem.Count > 0)
					{
						for (int i = 0; i < Global.lstCBUSetItem.Count; i++)
						{
							if (Global.lstCBUSetItem[i].BackupType != 1)
							{
								// A first filter keeps entries whose key sorts after sFilePath
								// under culture-aware ordering, or whose key contains DISKDRIVE;
								// C:\Data\x passes for C:\Data because it is longer with the same
								// start.
								if (string.Compare(Global.lstCBUSetItem[i].key, sFilePath) > 0 || Common.Instr(Global.lstCBUSetItem[i].key, "DISKDRIVE", 1) > 0)
								{
									// DISKDRIVE entries are compared through the word DISKDRIVE
									// itself rather than their name, so they are cleared only when
									// sFilePath is a prefix of DISKDRIVE.
									if (Operators.CompareString(Global.lstCBUSetItem[i].Filepath, "DISKDRIVE", false) == 0)
									{
										sItemPath = Global.lstCBUSetItem[i].Filepath;
									}
									else
									{
										sItemPath = Common.AppendBS(Global.lstCBUSetItem[i].Filepath) + Global.lstCBUSetItem[i].Filename;
									}
									if (Strings.Left(sItemPath, sFilePath.Length).ToLower() == sFilePath.ToLower())
									{
										// The row is deleted by RcdID before the entry leaves the
										// list, and i is stepped back so the entry that moves into
										// this index is checked next.
										CBUSet.DeleteBackupSetRecord(Global.lstCBUSetItem[i].RcdID);
										Global.lstCBUSetItem[i].RcdID = 0;
										Global.lstCBUSetItem[i].Status = 0;
										Global.lstCBUSetItem.Remove(Global.lstCBUSetItem[i]);
										i--;
									}
								}
							}
						}
						CBUSet.SaveBUItems(Global.StartupSetID);
					}
				}
			}
			catch (Exception ex)
			{
				Logs.WriteLog("Excp(BUBranchClear()) - Ex : " + ex.Message.ToString());
			}
			return result;
		}
		
		/// <summary>
		/// Deletes the BackupSet row with this ID, writing the ID as a bare number for either
		/// database type; errors are logged.
		/// </summary>
		public static void DeleteBackupSetRecord(int ID)
		{
			DBModule dBModule = new DBModule();
			string sSQL = "";
			try
			{
				sSQL = "DELETE FROM BackupSet WHERE ID = " + ID;
				dBModule.update_Data(sSQL);
			}
			catch (Exception ex)
			{
				Logs.WriteLog("Excp(DeleteBackupSetRecord()) - Ex : " + ex.Message.ToString());
			}
		}
		
		/// <summary>
		/// Removes one trailing backslash and applies intStatus as both new and parent status to a
		/// top-level node through ChangeStatus, returning what it returns: the status now held, or
		/// 0 when an unknown node is set to 0. The change stays in memory until SaveBUItems runs.
		/// </summary>
		public static int SetBackupStatus(int ID, string sFilePath, string sFileName, string sFileExt, int intType, int intStatus)
		{
			int intHeldStatus = 0;
			try
			{
				if (Strings.Right(sFilePath, 1) == "\\")
				{
					sFilePath = Strings.Left(sFilePath, sFilePath.Length - 1);
				}
				intHeldStatus = CBUSet.ChangeStatus(sFilePath, sFileName, sFileExt, intType, intStatus, intStatus, true);
			}
			catch (Exception ex)
			{
				Logs.WriteLog("Excp(SetBackupStatus()) - Ex : " + ex.Message.ToString());
			}
			return intHeldStatus;
		}
		
		/// <summary>
		/// Removes the first USER_TYPE entry whose Filename matches sTypename ignoring case,
		/// deleting its BackupSet row by RcdID first; later entries with the same name stay.
		/// Returns false in every case.
		/// </summary>
		public static bool DeleteUserType(string sTypename)
		{
			bool result = false;
			try
			{
				if (Global.lstCBUSetItem != null && Global.lstCBUSetItem.Count > 0)
				{
					int intItem = 0;
					while (true)
					{
						if (intItem >= Global.lstCBUSetItem.Count)
						{
							break;
						}
						if (Operators.CompareString(Global.lstCBUSetItem[intItem].Filepath, "USER_TYPE", false) == 0)
						{
							if (Strings.StrComp(Global.lstCBUSetItem[intItem].Filename, sTypename, Constants.vbTextCompare) == 0)
							{
								CBUSet.DeleteBackupSetRecord(Global.lstCBUSetItem[intItem].RcdID);
								Global.lstCBUSetItem.Remove(Global.lstCBUSetItem[intItem]);
								break;
							}
						}
						intItem++;
					}
				}
			}
			catch (Exception ex)
			{
				Logs.WriteLog("Excp(DeleteUserType()) - Ex : " + ex.Message.ToString());
			}
			return result;
		}
		
		/// <summary>
		/// Replaces FileExt on every matching entry, not just the first, where Filename matches
		/// sFileName and Filepath matches sFilePath, both ignoring case. The change is in memory
		/// only.
		/// </summary>
		public static void UpdateSpec(string sFilePath, string sFileName, string sFileExt)
		{
			try
			{
				if (Global.lstCBUSetItem != null && Global.lstCBUSetItem.Count > 0)
				{
					for (int i = 0; i < Global.lstCBUSetItem.Count; i++)
					{
						if (Strings.LCase(Global.lstCBUSetItem[i].Filename) == Strings.LCase(sFileName) && Strings.StrComp(Global.lstCBUSetItem[i].Filepath, sFilePath, Constants.vbTextCompare) == 0)
						{
							Global.lstCBUSetItem[i].FileExt = sFileExt;
						}
					}
				}
			}
			catch (Exception ex)
			{
				Logs.WriteLog("Excp(UpdateSpec()) - Ex : " + ex.Message.ToString());
			}
		}
		
		/// <summary>
		/// Returns the RcdID of the first USER_TYPE entry whose extension list contains sFileExt,
		/// with the same dot and case rules as UserTypeName; 0 means no match, but also a matching
		/// user type that has not been saved yet.
		/// </summary>
		public static int UserTypeRcdID(string sFileExt)
		{
			int result = 0;
			try
			{
				string[] arrExts = null;
				if (Operators.CompareString(sFileExt, "", false) != 0)
				{
					if (Global.lstCBUSetItem != null && Global.lstCBUSetItem.Count > 0)
					{
						for (int i = 0; i < Global.lstCBUSetItem.Count; i++)
						{
							if (Operators.CompareString(Global.lstCBUSetItem[i].Filepath, "USER_TYPE", false) == 0)
							{
								arrExts = null;
								if (!string.IsNullOrEmpty(Global.lstCBUSetItem[i].FileExt.ToString()))
								{
									arrExts = Global.lstCBUSetItem[i].FileExt.Split(new char[]
									{
										' '
									});
								}
								if (arrExts != null && arrExts.Length != 0)
								{
									for (int j = 0; j < arrExts.Length; j++)
									{
										if (!string.IsNullOrEmpty(arrExts[j]))
										{
											if (Operators.CompareString(Common.Left(arrExts[j].ToString(), 1), ".", false) != 0)
											{
												arrExts[j] = "." + arrExts[j];
											}
											if (Operators.CompareString(Common.Left(sFileExt.ToString(), 1), ".", false) != 0)
											{
												sFileExt = "." + sFileExt;
											}
											if (Strings.LCase(arrExts[j]) == Strings.LCase(sFileExt))
											{
												result = Global.lstCBUSetItem[i].RcdID;
												return result;
											}
										}
									}
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				Logs.WriteLog("Excp(UserTypeName()) - Ex : " + ex.Message.ToString());
				Logs.WriteLog("UserTypeName() => sFileExt : " + sFileExt.ToString());
			}
			return result;
		}
	}
}
