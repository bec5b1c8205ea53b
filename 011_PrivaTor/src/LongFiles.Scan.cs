using System;
using System.Data;
using System.IO;

namespace PrivaTor
{
	public partial class LongFiles
	{
		private string AppendBS(string s)
		{
			if (!s.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
			{
				s += System.IO.Path.DirectorySeparatorChar;
			}
			return s;
		}

		/// <summary>
		/// Adds a row to dt (ID, FileName, DirectoryName) for every file directly in sDir whose
		/// full path is longer than 255 characters.
		/// </summary>
		private void GetLongFilesfromDir(string sDir)
		{
			DataTable dtFiles = (DataTable)dt;
			foreach (string f in Microsoft.Experimental.IO.LongPathDirectory.EnumerateFiles(sDir, "*.*"))
			{
				if (f.Length > 255)
				{
					dtFiles.Rows.Add(dtFiles.Rows.Count + 1, f.Substring(f.LastIndexOf(System.IO.Path.DirectorySeparatorChar) + 1), GetDirNamefromFilePath(f));
				}
			}
		}

		/// <summary>
		/// Scans Path and its sub-folders for files with paths over 255 characters, records each
		/// one in LongPaths256 for this set and extension unless it is there already, and puts
		/// their full paths in Coleccion. LFStatus is "Running", then "Completed" or "Failed"
		/// (with LFError); LFProgress counts up to 100.
		/// </summary>
		private void GetAll256FilesfromDirectories(string Path)
		{
			LFStatus = "Running";
			LFError = "";
			LFProgress = 0;
			try
			{
				if (((DataTable)dt).Columns.Count == 0)
				{
					DynamicDataTable();
				}
				((DataTable)dt).Rows.Clear();
				TreeScan(Path);

				// TreeScan lists each sub-folder twice, so each file is taken once.
				DataTable dtUnique = GetDistinctRecords((DataTable)dt, new string[] { "DirectoryName", "FileName" });
				string[] files = new string[dtUnique.Rows.Count];
				for (int i = 0; i < dtUnique.Rows.Count; i++)
				{
					string sFolder = dtUnique.Rows[i]["DirectoryName"].ToString();
					string sFile = dtUnique.Rows[i]["FileName"].ToString();
					files[i] = sFolder + sFile;
					if (!CheckDataExists(sFolder, sFile, Convert.ToInt32(lngSetID), Ext))
					{
						Insert256Records(sFolder, sFile, "", "", Convert.ToInt32(lngSetID), Ext);
					}
					LFProgress = (i + 1) * 100 / dtUnique.Rows.Count;
				}
				Coleccion = files;
				LFProgress = 100;
				LFStatus = "Completed";
			}
			catch (Exception ex)
			{
				LFError = ex.Message;
				LFStatus = "Failed";
				throw;
			}
		}
	}
}
