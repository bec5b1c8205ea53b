/*
 * Restores the backup set choice when a restore is resumed. It reads the distinct set names of
 * catalog rows marked for restore. The query runs through OLE DB when Manager.DBType is MSACCESS,
 * or through SqlClient when it is SQLSERVER, and the results go into one DataSet. A name is passed
 * to NGrestoreUI.setBackupSet only when exactly one comes back. Every exception is logged and
 * swallowed, so callers never see one.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Windows.Forms;
using System.Xml.XPath;
using System.Net.Sockets;
using System.Data.OleDb;
using System.Data.SqlClient;

using Microsoft.Win32;

using Restore.UIControls;

namespace CalbeZo
{
    public partial class calbeZo : CatalogForm
    {
        #region " Functions "

        private void getBackupSetNameWhileResume()
        {
            DataSet sDataSet = new DataSet();
            string sSetName = "";
            try
            {
                Manager.WriteLog("CALLING getBackupSetNameWhileResume()...");
                // When _ConnString is empty, InitiateConnection is called first, because both
                // provider branches open their connection from that field.
                if (string.IsNullOrEmpty(_ConnString))
                {
                    InitiateConnection();
                }
                // Both -1 and 1 count as marked. Access stores True as -1, and a SQL Server bit
                // stores it as 1.
                string sQuery = "SELECT Distinct(SetName) FROM FullCatalog WHERE [Restore] = -1 OR [Restore]=1";

                if (Manager.DBType == enumDatabase.MSACCESS)
                {
                    try
                    {
                        using (OleDbConnection connect = new OleDbConnection(this._ConnString))
                        {
                            OleDbCommand cmd = new OleDbCommand(sQuery, connect);
                            // A CommandTimeout of 0 removes the time limit, so a long scan of
                            // FullCatalog is never cut off.
                            cmd.CommandTimeout = 0;
                            connect.Open();
                            OleDbDataAdapter Adapter = new OleDbDataAdapter();
                            Adapter.SelectCommand = cmd;
                            Adapter.Fill(sDataSet);
                            connect.Close();
                            cmd = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        Manager.WriteLog("Excp(getBackupSetNameWhileResume) - " + ex.Message.ToString());
                    }
                }
                else if (Manager.DBType == enumDatabase.SQLSERVER)
                {
                    try
                    {
                        using (SqlConnection connect = new SqlConnection(this._ConnString))
                        {
                            SqlCommand cmd = new SqlCommand(sQuery, connect);
                            cmd.CommandTimeout = 0;
                            connect.Open();
                            SqlDataAdapter Adapter = new SqlDataAdapter();
                            Adapter.SelectCommand = cmd;
                            Adapter.Fill(sDataSet);
                            connect.Close();
                            cmd = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        Manager.WriteLog("Excp(getBackupSetNameWhileResume) - " + ex.Message.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                Manager.WriteLog("Excp(getBackupSetNameWhileResume) - " + ex.Message.ToString());
            }
            try
            {
                if (sDataSet != null)
                {
                    // The DataSet has no table if neither provider branch ran or Fill failed. In
                    // that case Tables[0] throws, the catch below logs it, and the set choice
                    // stays as it was. Zero rows or several distinct names also change nothing.
                    if (sDataSet.Tables[0].Rows.Count == 1)
                    {
                        // Convert.ToString turns DBNull into an empty string, so the next check
                        // skips a null set name.
                        sSetName = Convert.ToString(sDataSet.Tables[0].Rows[0]["SetName"] ?? "");
                        if (!string.IsNullOrEmpty(sSetName))
                        {
                            this.NGrestoreUI.setBackupSet(sSetName);
                        }
                    }
                }
                sDataSet = null;
            }
            catch (Exception ex)
            {
                Manager.WriteLog("Excp(getBackupSetNameWhileResume) - " + ex.Message.ToString());
            }
        }
        #endregion
    }
}
