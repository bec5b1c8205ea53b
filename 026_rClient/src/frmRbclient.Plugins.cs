/*
 * Loads the backup plugins listed in Global.lstPlugIn into the form's folder tree and file list,
 * and fills the file list with database names from SQL Server, PostgreSQL or MySQL. LoadPlugins
 * calls RKey.InitPlugIns to fill that list. For each plugin it checks for the DLL unless the
 * plugin is exempt, detects the product through the registry, a host-name check or a VSS writer
 * check, and adds a tree node with its icon. It records icon indexes and plugin names in Global
 * fields. LoadExchIcons fills the Exchange icon slots once Exchange is found, and
 * getEXEPath_OtherSQL locates mysqldump or pg_restore. LoadSQLDatabases and LoadDatabases list
 * databases into filevw; LoadDatabases reads them through GetData, which shares the Global MySQL
 * and PostgreSQL connections.
 */
#region Imports

using Microsoft.VisualBasic;
using Delimon.Win32.IO;
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Management;
using System.Net;
using System.Windows.Forms;

using LogicNP.FileViewControl;
using LogicNP.FolderViewControl;

#endregion Imports

namespace rClient
{
    #region Public Classes

    public partial class frmRbclient : Form
    {
        #region Private Methods

        /// <summary>
        /// Registers six Exchange tree icons and six Exchange list icons, storing each returned
        /// index in Global.ixTreeObjects[0..5] and Global.ixListObjects[0..5]. Any exception, such
        /// as a missing .ico file, is logged and stops the remaining registrations. Slots before
        /// the failure keep their new index, and later slots keep whatever they held before.
        /// </summary>
        private void LoadExchIcons()
        {
            try
            {
                Icon icoTmp;
                // Tree slot ixIcon takes image ixIcon + 1 from imgExchList, so images 1 to 6 are
                // used and image 0 is skipped; the image list must hold at least seven images or
                // the indexer throws.
                for (int ixIcon = 0; ixIcon <= 5; ixIcon++)
                {
                    // GetHicon makes a native icon handle from the bitmap, and Icon.FromHandle
                    // wraps that handle so folderView1 can accept it as an Icon.
                    icoTmp = Icon.FromHandle(((Bitmap)imgExchList.Images[ixIcon + 1]).GetHicon());
                    Global.ixTreeObjects[ixIcon] = folderView1.AddCustomIcon(icoTmp);
                }
                // List icons come from .ico files in the images folder under
                // Application.StartupPath and go only into filevw's large image list, in the fixed
                // slot order 0 to 5 used here.
                icoTmp = new Icon(Common.AppendBS(Application.StartupPath) + "images\\public folders.ico");
                Global.ixListObjects[0] = filevw.AddCustomIcon(icoTmp, FileViewImageLists.LargeImageList);
                icoTmp = new Icon(Common.AppendBS(Application.StartupPath) + "images\\addresslist.ico");
                Global.ixListObjects[1] = filevw.AddCustomIcon(icoTmp, FileViewImageLists.LargeImageList);
                icoTmp = new Icon(Common.AppendBS(Application.StartupPath) + "images\\mailboxes.ico");
                Global.ixListObjects[2] = filevw.AddCustomIcon(icoTmp, FileViewImageLists.LargeImageList);
                icoTmp = new Icon(Common.AppendBS(Application.StartupPath) + "images\\public folder.ico");
                Global.ixListObjects[3] = filevw.AddCustomIcon(icoTmp, FileViewImageLists.LargeImageList);
                icoTmp = new Icon(Common.AppendBS(Application.StartupPath) + "images\\mailbox.ico");
                Global.ixListObjects[4] = filevw.AddCustomIcon(icoTmp, FileViewImageLists.LargeImageList);
                icoTmp = new Icon(Common.AppendBS(Application.StartupPath) + "images\\error.ico");
                Global.ixListObjects[5] = filevw.AddCustomIcon(icoTmp, FileViewImageLists.LargeImageList);
            }
            catch (Exception ex)
            {
                // The exception never reaches the caller, so LoadPlugins still goes on to add the
                // Exchange node when some icons failed to load.
                Logs.WriteLog("Excp in LoadExchIcons(): " + ex.Message.ToString(), 0, 0);
            }
        }

        /// <summary>
        /// Builds the plugin tree nodes. Each entry of Global.lstPlugIn is routed by its ClassName,
        /// or by its FriendlyName for the two VSS plugins, to a branch that detects the product,
        /// inserts a node, registers its icon in both folderView1 and filevw, and checks the
        /// plugin's cache folder. The whole loop sits inside one try, so an exception not caught
        /// inside a branch is logged and ends loading for every plugin after it.
        /// </summary>
        private void LoadPlugins()
        {
            string sKeyResult = "";
            string sKeyValue = "";
            int iSysRoot;
            Icon icoTmp;
            FOVTreeNode nodTreeNode;
            FOVTreeNode nextNodTreeNode;
            string strWindowsVersion = "Win NT/2000/XP";

            try
            {
                // The addll branch below runs only when this result equals 1.
                iSysRoot = Common.Instr(Global.WindowsVersion, strWindowsVersion, 1);

                RKey.InitPlugIns();

                // A null or empty plugin list loads nothing and leaves the tree unchanged.
                if (Global.lstPlugIn != null
                    && Global.lstPlugIn.Count > 0)

                {
                    for (int ixLP = 0; ixLP < Global.lstPlugIn.Count; ixLP++)
                    {
                        // Each plugin is logged before its checks, so a logged failure can be
                        // matched to the plugin being loaded.
                        Logs.WriteLog("Loading " + Global.lstPlugIn[ixLP].FriendlyName + " Plugin...", 0, 0);
                        // Plugins named OFA or SharePointBackup, or whose first 10 characters are
                        // VssLibrary, skip the DLL check. Every other plugin needs <ClassName>.dll
                        // in the ClientDB folder (its name in any case, as on Windows), or it drops to
                        // the missing-DLL branch below. All names are compared case-insensitively.
                        if (Global.lstPlugIn[ixLP].ClassName.ToLower() == "OFA".ToLower()
                                    || Global.lstPlugIn[ixLP].ClassName.ToLower() == "SharePointBackup".ToLower()
                                    || Common.Left(Global.lstPlugIn[ixLP].ClassName.ToLower(), 10) == "VssLibrary".ToLower()
                                    || System.IO.Directory.GetFiles(Global.ClientDB).Any(f => System.IO.Path.GetFileName(f).ToLower() == Global.lstPlugIn[ixLP].ClassName.ToLower() + ".dll"))
                        {
                            // Extra trace lines are written only when Global.DLog equals rclient,
                            // in any case.
                            if (Global.DLog.ToLower() == "rclient")
                            {
                                Logs.WriteLog("[Trace_LoadPlugins]  CurrPlugIn.ClassName = " + Global.lstPlugIn[ixLP].ClassName, 0, 0);
                            }

                            // The addll plugin needs iSysRoot equal to 1 and a false
                            // Common.Switch(15). If either fails, its ClassName matches none of
                            // the later branches, so it loads nothing and its cache folder is not
                            // checked.
                            if (Global.lstPlugIn[ixLP].ClassName.ToLower() == "addll" && iSysRoot == 1
                                && !Common.Switch(15))
                            {
                                // The host name comes from DNS first, and from
                                // Environment.MachineName only if DNS throws or returns empty.
                                // Each failure is only logged and does not stop the plugin loop.
                                string ComputerName = "";
                                try
                                {
                                    ComputerName = System.Net.Dns.GetHostName();
                                }
                                catch (Exception ex)
                                {
                                    Logs.WriteLog("Excp(System.Net.Dns.GetHostName()): " + ex.Message.ToString(), 0, 0);
                                }
                                if (string.IsNullOrEmpty(ComputerName))
                                {
                                    try
                                    {
                                        ComputerName = System.Environment.MachineName;
                                    }
                                    catch (Exception ex)
                                    {
                                        Logs.WriteLog("Excp(Environment.MachineName): " + ex.Message.ToString(), 0, 0);
                                    }
                                }
                                if (Global.DLog.ToLower() == "rclient")
                                {
                                    Logs.WriteLog("[Trace_LoadPlugins] Computer Name: " + ComputerName, 0, 0);
                                }

                                // With no host name at all, no node is added and
                                // CheckADCacheFolder is skipped.
                                if (!string.IsNullOrEmpty(ComputerName))
                                {
                                    // Global.bADLoaded is shared with the Active Directory(VSS)
                                    // branch below, so only the first of the two to load adds an
                                    // Active Directory node. Global.OverrideAD adds it even when
                                    // HasActiveDirectory returns false.
                                    if ((HasActiveDirectory(ComputerName) || Global.OverrideAD) && !Global.bADLoaded)
                                    {
                                        icoTmp = new Icon(Common.AppendBS(Application.StartupPath) + "images\\active_directory_32.ico");
                                        int iIconIndex1 = folderView1.AddCustomIcon(icoTmp);
                                        // Selecting the first node's path and then adding After
                                        // the selected node places the new plugin node directly
                                        // after the tree's first node; every branch that adds a
                                        // node repeats these three steps.
                                        folderView1.SelectNode(folderView1.GetFirstNode().Path, true);
                                        nodTreeNode = folderView1.SelectedNode;
                                        nextNodTreeNode = folderView1.AddCustomNode((FOVTreeNode)nodTreeNode, NodeAddRelationTypes.After, Global.lstPlugIn[ixLP].FriendlyName, iIconIndex1, iIconIndex1);
                                        // An empty UserData marks a plain plugin node; the VSS
                                        // branches set VSS instead.
                                        nextNodTreeNode.UserData = "";
                                        // The same icon is also registered in filevw's large image
                                        // list, and that index is kept in Global for this plugin's
                                        // list items.
                                        Global.customiconadix = filevw.AddCustomIcon(icoTmp, FileViewImageLists.LargeImageList);
                                        Global.ADPlugName = Global.lstPlugIn[ixLP].FriendlyName;
                                        Logs.WriteLog(Global.lstPlugIn[ixLP].FriendlyName + " Plugin Loaded Successfully", 0, 0);
                                        Global.bADLoaded = true;
                                    }

                                    // Runs whether or not a node was added here, including when
                                    // bADLoaded was already true.
                                    CheckADCacheFolder(Global.lstPlugIn[ixLP].FriendlyName);
                                }
                            }
                            else if (Global.lstPlugIn[ixLP].ClassName.ToLower() == "rdll" && !Common.Switch(14))
                            {
                                // The rdll plugin has no detection step; only a true
                                // Common.Switch(14) keeps it out, and its cache folder is checked
                                // only when it loads.
                                icoTmp = new Icon(Common.AppendBS(Application.StartupPath) + "images\\system_state 32.ico");
                                int iIconIndex1 = folderView1.AddCustomIcon(icoTmp);
                                folderView1.SelectNode(folderView1.GetFirstNode().Path, true);
                                nodTreeNode = folderView1.SelectedNode;
                                nextNodTreeNode = folderView1.AddCustomNode((FOVTreeNode)nodTreeNode, NodeAddRelationTypes.After, Global.lstPlugIn[ixLP].FriendlyName, iIconIndex1, iIconIndex1);
                                nextNodTreeNode.UserData = "";
                                Global.customiconsysix = filevw.AddCustomIcon(icoTmp, FileViewImageLists.LargeImageList);
                                Global.SysStatePlugName = Global.lstPlugIn[ixLP].FriendlyName;
                                CheckSysCacheFolder(Global.lstPlugIn[ixLP].FriendlyName);
                                Logs.WriteLog(Global.lstPlugIn[ixLP].FriendlyName + " Plugin Loaded Successfully", 0, 0);
                            }
                            else if (Global.lstPlugIn[ixLP].ClassName.ToLower() == "sqlbackupagent" && !Common.Switch(16))
                            {
                                sKeyResult = "";
                                // A non-empty InstalledInstances value under the SQL Server
                                // registry key counts as SQL Server being installed;
                                // Global.OverrideSQL adds the node otherwise.
                                sKeyResult = rKey.GetRegKeyValue("Microsoft\\Microsoft SQL Server", "InstalledInstances", "");

                                if (!string.IsNullOrEmpty(sKeyResult) || Global.OverrideSQL)
                                {
                                    icoTmp = new Icon(Common.AppendBS(Application.StartupPath) + "images\\sql_32.ico");
                                    int iIconIndex1 = folderView1.AddCustomIcon(icoTmp);
                                    folderView1.SelectNode(folderView1.GetFirstNode().Path, true);
                                    nodTreeNode = folderView1.SelectedNode;
                                    nextNodTreeNode = folderView1.AddCustomNode((FOVTreeNode)nodTreeNode, NodeAddRelationTypes.After, Global.lstPlugIn[ixLP].FriendlyName, iIconIndex1, iIconIndex1);
                                    nextNodTreeNode.UserData = "";
                                    Global.customiconsqlix = filevw.AddCustomIcon(icoTmp, FileViewImageLists.LargeImageList);
                                    // Global.SQLPlugName is also written by the PostgreSQL and
                                    // MySQL branches, so it holds the FriendlyName of whichever of
                                    // these three loaded last.
                                    Global.SQLPlugName = Global.lstPlugIn[ixLP].FriendlyName;
                                    Logs.WriteLog(Global.lstPlugIn[ixLP].FriendlyName + " Plugin Loaded Successfully", 0, 0);
                                }
                                // The SQL cache folder is checked even when SQL Server was not
                                // found and no node was added.
                                CheckSQLCacheFolder(Global.lstPlugIn[ixLP].FriendlyName);
                            }
                            else
                            if (Global.lstPlugIn[ixLP].ClassName.ToLower() == "npgsql")
                            {
                                sKeyResult = "";
                                try
                                {
                                    // Scans the service names under
                                    // SYSTEM\CurrentControlSet\Services for the first one that
                                    // starts with postgresql, in any case, and takes its
                                    // DisplayName as evidence of an installed server.
                                    Microsoft.Win32.RegistryKey key1 = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services");
                                    foreach (string sKey in key1.GetSubKeyNames())
                                    {
                                        if (sKey.ToLower().StartsWith("postgresql"))
                                        {
                                            Microsoft.Win32.RegistryKey key2 = key1.OpenSubKey(sKey);
                                            sKeyResult = key2.GetValue("DisplayName").ToString();
                                            break;
                                        }
                                    }
                                }
                                catch { }

                                // sKeyResult stays empty if the Services key cannot be opened, no
                                // service matches, or the matching service has no DisplayName,
                                // because the resulting exception is swallowed. In that case only
                                // Global.OverridePSQL adds the node.
                                if (!string.IsNullOrEmpty(sKeyResult) || Global.OverridePSQL)
                                {
                                    try
                                    {
                                        // A failure while adding this node is logged here and does
                                        // not end the plugin loop, unlike a failure in the SQL
                                        // Server branch.
                                        icoTmp = new Icon(Common.AppendBS(Application.StartupPath) + "images\\psql_32.ico");
                                        int iIconIndex1 = folderView1.AddCustomIcon(icoTmp);
                                        folderView1.SelectNode(folderView1.GetFirstNode().Path, true);
                                        nodTreeNode = folderView1.SelectedNode;
                                        nextNodTreeNode = folderView1.AddCustomNode((FOVTreeNode)nodTreeNode, NodeAddRelationTypes.After, Global.lstPlugIn[ixLP].FriendlyName, iIconIndex1, iIconIndex1);
                                        nextNodTreeNode.UserData = "";
                                        Global.customiconpsqlix = filevw.AddCustomIcon(icoTmp, FileViewImageLists.LargeImageList);
                                        Global.SQLPlugName = Global.lstPlugIn[ixLP].FriendlyName;
                                        Logs.WriteLog(Global.lstPlugIn[ixLP].FriendlyName + " Plugin Loaded Successfully", 0, 0);
                                    }
                                    catch (Exception ex)
                                    {
                                        Logs.WriteLog("Excp(LoadPlugins(PSQL)) - Ex : " + ex.Message.ToString(), 0, 0);
                                    }
                                }
                                // As in the SQL Server branch, the cache folder check runs whether
                                // or not the node was added.
                                CheckPSQLCacheFolder(Global.lstPlugIn[ixLP].FriendlyName);
                            }
                            else
                            if (Global.lstPlugIn[ixLP].ClassName.ToLower() == "mysqlbackup")
                            {
                                sKeyResult = "";

                                try
                                {
                                    // Same service scan as for PostgreSQL, matching service names
                                    // that start with mysql in any case; any failure leaves
                                    // sKeyResult empty.
                                    Microsoft.Win32.RegistryKey key1 = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services");
                                    foreach (string sKey in key1.GetSubKeyNames())
                                    {
                                        if (sKey.ToLower().StartsWith("mysql"))
                                        {
                                            Microsoft.Win32.RegistryKey key2 = key1.OpenSubKey(sKey);
                                            sKeyResult = key2.GetValue("DisplayName").ToString();
                                            break;
                                        }
                                    }
                                }
                                catch { }

                                // Global.OverrideMySQL adds the node when no MySQL service was
                                // found.
                                if (!string.IsNullOrEmpty(sKeyResult) || Global.OverrideMySQL)
                                {
                                    try
                                    {
                                        icoTmp = new Icon(Common.AppendBS(Application.StartupPath) + "images\\mysql_32.ico");
                                        int iIconIndex1 = folderView1.AddCustomIcon(icoTmp);
                                        folderView1.SelectNode(folderView1.GetFirstNode().Path, true);
                                        nodTreeNode = folderView1.SelectedNode;
                                        nextNodTreeNode = folderView1.AddCustomNode((FOVTreeNode)nodTreeNode, NodeAddRelationTypes.After, Global.lstPlugIn[ixLP].FriendlyName, iIconIndex1, iIconIndex1);
                                        nextNodTreeNode.UserData = "";
                                        Global.customiconmysqlix = filevw.AddCustomIcon(icoTmp, FileViewImageLists.LargeImageList);
                                        Global.SQLPlugName = Global.lstPlugIn[ixLP].FriendlyName;
                                        Logs.WriteLog(Global.lstPlugIn[ixLP].FriendlyName + " Plugin Loaded Successfully", 0, 0);
                                    }
                                    catch (Exception ex)
                                    {
                                        Logs.WriteLog("Excp(LoadPlugins(MySQL)) - Ex : " + ex.Message.ToString(), 0, 0);
                                    }
                                }
                                CheckMySQLCacheFolder(Global.lstPlugIn[ixLP].FriendlyName);
                            }
                            else if (Global.lstPlugIn[ixLP].ClassName.ToLower() == "rbs exchangebackup" && !Common.Switch(17))
                            {
                                sKeyResult = "";
                                // Exchange is probed in a fixed order: Exchange\Setup, then
                                // ExchangeServer v14, v16 and v15. Each is tried only while every
                                // earlier Services value came back empty. The first non-empty
                                // value decides the Global flags and the exch values written under
                                // Global.REMOTE_BACKUP_EXCHANGE_SERVER.
                                sKeyResult = rKey.GetRegKeyValue("Microsoft\\Exchange\\Setup", "Services", "");

                                if (string.IsNullOrEmpty(sKeyResult))
                                {
                                    sKeyResult = rKey.GetRegKeyValue("Microsoft\\ExchangeServer\\v14\\Setup", "Services", "");
                                    if (!string.IsNullOrEmpty(sKeyResult))
                                    {
                                        // A v14 hit sets only Exch2010 and stores exch2010 as
                                        // True.
                                        Global.Exch2010 = true;
                                        rKey.SetRegKeyValue(Global.REMOTE_BACKUP_EXCHANGE_SERVER, "exch2010", "True");
                                    }
                                }

                                if (string.IsNullOrEmpty(sKeyResult))
                                {
                                    sKeyResult = rKey.GetRegKeyValue("Microsoft\\ExchangeServer\\v16\\Setup", "Services", "");
                                    if (!string.IsNullOrEmpty(sKeyResult))
                                    {
                                        // A v16 hit sets both Exch2010 and Exch2016, stores
                                        // exch2016 as True and clears exch2010 to an empty string.
                                        Global.Exch2010 = true;
                                        Global.Exch2016 = true;
                                        rKey.SetRegKeyValue(Global.REMOTE_BACKUP_EXCHANGE_SERVER, "exch2016", "True");
                                        rKey.SetRegKeyValue(Global.REMOTE_BACKUP_EXCHANGE_SERVER, "exch2010", "");
                                    }
                                }

                                if (string.IsNullOrEmpty(sKeyResult))
                                {
                                    sKeyResult = rKey.GetRegKeyValue("Microsoft\\ExchangeServer\\v15\\Setup", "Services", "");
                                    if (!string.IsNullOrEmpty(sKeyResult))
                                    {
                                        string ownaver = "";
                                        string[] stArrayVer;
                                        int iOWAVersion = 0;
                                        // Under v15, the second dotted part of OwaBasicVersion
                                        // picks the flags. For example, 15.1.2 splits into 15, 1
                                        // and 2, giving 1, which is treated like v16. 15.0.1 gives
                                        // 0 and, like a value with no dot, is treated as 2013.
                                        ownaver = rKey.GetRegKeyValue("Microsoft\\ExchangeServer\\v15\\Setup", "OwaBasicVersion", "");
                                        stArrayVer = Strings.Split(ownaver, ".", -1, CompareMethod.Binary);
                                        if (stArrayVer != null && !(stArrayVer.Length < 2))
                                        {
                                            // A non-numeric second part makes Convert.ToInt32
                                            // throw; the outer handler catches it and stops the
                                            // remaining plugins.
                                            iOWAVersion = Convert.ToInt32(stArrayVer[1]);
                                        }

                                        if (iOWAVersion > 0)
                                        {
                                            Global.Exch2010 = true;
                                            Global.Exch2016 = true;
                                            rKey.SetRegKeyValue(Global.REMOTE_BACKUP_EXCHANGE_SERVER, "exch2016", "True");
                                            rKey.SetRegKeyValue(Global.REMOTE_BACKUP_EXCHANGE_SERVER, "exch2010", "");
                                        }
                                        else
                                        {
                                            // Exch2010 stays true alongside Exch2013, while the
                                            // stored exch2010 value is cleared and exch2013 is
                                            // stored as True.
                                            Global.Exch2010 = true;
                                            Global.Exch2013 = true;
                                            rKey.SetRegKeyValue(Global.REMOTE_BACKUP_EXCHANGE_SERVER, "exch2013", "True");
                                            rKey.SetRegKeyValue(Global.REMOTE_BACKUP_EXCHANGE_SERVER, "exch2010", "");
                                        }
                                    }
                                }
                                // Global.OverrideExch adds the node even when no version was
                                // found; in that case no Exch flags are set here.
                                if (!string.IsNullOrEmpty(sKeyResult) || Global.OverrideExch)
                                {
                                    // The tree icon index comes from GetPluginIconIndex before
                                    // LoadExchIcons registers the Exchange icon slots.
                                    int iIconIndex1 = GetPluginIconIndex("Exchange Server");
                                    LoadExchIcons();
                                    folderView1.SelectNode(folderView1.GetFirstNode().Path, true);
                                    nodTreeNode = folderView1.SelectedNode;
                                    nextNodTreeNode = folderView1.AddCustomNode((FOVTreeNode)nodTreeNode, NodeAddRelationTypes.After, Global.lstPlugIn[ixLP].FriendlyName, iIconIndex1, iIconIndex1);
                                    nextNodTreeNode.UserData = "";
                                    Logs.WriteLog(Global.lstPlugIn[ixLP].FriendlyName + " Plugin Loaded Successfully", 0, 0);
                                }

                                // Runs whether or not Exchange was found.
                                CheckExchCacheFolder(Global.lstPlugIn[ixLP].FriendlyName);
                            }
                            else if (Global.lstPlugIn[ixLP].ClassName.ToLower() == "ofa")
                            {

                            }
                            else if (Global.lstPlugIn[ixLP].ClassName.ToLower() == "sharepointbackup" && !Common.Switch(19))
                            {
                                // Unlike the empty ofa branch above, which passes the DLL check
                                // but adds nothing, SharePoint gets a node when
                                // IsSharePointAvailable returns true and Common.Switch(19) is
                                // false.
                                if (IsSharePointAvailable())
                                {
                                    icoTmp = new Icon(Common.AppendBS(Application.StartupPath) + "images\\SPOffice16.ico");
                                    // Here the tree icon index itself is kept in
                                    // Global.customiconspix, and the list index in
                                    // Global.customiconlistspix.
                                    Global.customiconspix = folderView1.AddCustomIcon(icoTmp);
                                    folderView1.SelectNode(folderView1.GetFirstNode().Path, true);
                                    nodTreeNode = folderView1.SelectedNode;
                                    nextNodTreeNode = folderView1.AddCustomNode((FOVTreeNode)nodTreeNode, NodeAddRelationTypes.After, Global.lstPlugIn[ixLP].FriendlyName, Global.customiconspix, Global.customiconspix);
                                    nextNodTreeNode.UserData = "";
                                    Global.customiconlistspix = filevw.AddCustomIcon(icoTmp, FileViewImageLists.LargeImageList);
                                    Logs.WriteLog(Global.lstPlugIn[ixLP].FriendlyName + " Plugin Loaded Successfully", 0, 0);
                                }

                                CheckSPointCacheFolder(Global.lstPlugIn[ixLP].FriendlyName);
                            }
                            else if ((Global.lstPlugIn[ixLP].FriendlyName.ToLower() == "exchange server(vss)" && Global.ServerOS)
                                || (Global.lstPlugIn[ixLP].FriendlyName.ToLower() == "active directory(vss)" && Global.ServerOS && !Global.bADLoaded)
                            )
                            {
                                sKeyResult = "";
                                // The two VSS plugins are matched by FriendlyName and need
                                // Global.ServerOS. Their registry entries under the plugin's own
                                // key supply the writer id and a stored WriterAvailable flag.
                                sKeyResult = rKey.GetRegKeyValue("Quantum Tech, Inc.\\Remote Backup\\Plugins\\" + Global.lstPlugIn[ixLP].FriendlyName, "WriterId", "");
                                sKeyValue = rKey.GetRegKeyValue("Quantum Tech, Inc.\\Remote Backup\\Plugins\\" + Global.lstPlugIn[ixLP].FriendlyName, "WriterAvailable", "");

                                // A node is considered only when a writer id exists and either
                                // WriterAvailable already reads true in any case or
                                // Common.HasWriterInstalled confirms the writer; a missing id
                                // skips the plugin.
                                if (!string.IsNullOrEmpty(sKeyResult)
                                    && (sKeyValue.ToLower() == "true" || Common.HasWriterInstalled(sKeyResult))
                                    )
                                {
                                    // Common.Switch(17) blocks this node just as it blocks the
                                    // file-level Exchange branch, but WriterAvailable is still
                                    // written as True below.
                                    if (Global.lstPlugIn[ixLP].FriendlyName.ToLower() == "exchange server(vss)" && !Common.Switch(17))
                                    {
                                        icoTmp = new Icon(Common.AppendBS(Application.StartupPath) + "images\\exchangevss16.ico");
                                        int iIconIndex1 = folderView1.AddCustomIcon(icoTmp);
                                        folderView1.SelectNode(folderView1.GetFirstNode().Path, true);
                                        nodTreeNode = folderView1.SelectedNode;
                                        // The node caption is fixed text rather than the plugin's
                                        // FriendlyName, and UserData VSS sets these nodes apart
                                        // from plain plugin nodes.
                                        nextNodTreeNode = folderView1.AddCustomNode((FOVTreeNode)nodTreeNode, NodeAddRelationTypes.After, "Exchange Server-Database Level", iIconIndex1, iIconIndex1);
                                        nextNodTreeNode.UserData = "VSS";

                                        Global.customiconexvssix = filevw.AddCustomIcon(icoTmp, FileViewImageLists.LargeImageList);
                                        Logs.WriteLog(Global.lstPlugIn[ixLP].FriendlyName + " Plugin Loaded Successfully", 0, 0);
                                    }
                                    else if (Global.lstPlugIn[ixLP].FriendlyName.ToLower() == "active directory(vss)" && !Common.Switch(15))
                                    {
                                        icoTmp = new Icon(Common.AppendBS(Application.StartupPath) + "images\\advss16.ico");
                                        int iIconIndex1 = folderView1.AddCustomIcon(icoTmp);
                                        folderView1.SelectNode(folderView1.GetFirstNode().Path, true);
                                        nodTreeNode = folderView1.SelectedNode;
                                        nextNodTreeNode = folderView1.AddCustomNode((FOVTreeNode)nodTreeNode, NodeAddRelationTypes.After, "Active Directory(VSS)", iIconIndex1, iIconIndex1);
                                        nextNodTreeNode.UserData = "VSS";

                                        Global.customiconadvssix = filevw.AddCustomIcon(icoTmp, FileViewImageLists.LargeImageList);
                                        // Setting bADLoaded here stops a later addll entry from
                                        // adding a second Active Directory node.
                                        Global.bADLoaded = true;
                                        Logs.WriteLog(Global.lstPlugIn[ixLP].FriendlyName + " Plugin Loaded Successfully", 0, 0);
                                    }

                                    // Once True is stored, later runs pass the condition above
                                    // without calling HasWriterInstalled.
                                    rKey.SetRegKeyValue("Quantum Tech, Inc.\\Remote Backup\\Plugins\\" + Global.lstPlugIn[ixLP].FriendlyName, "WriterAvailable", "True");
                                }

                                // Runs for either VSS plugin whenever this branch was entered,
                                // even if no writer was found.
                                CheckVSSCacheFolder(Global.lstPlugIn[ixLP].FriendlyName);
                            }
                        }
                        else
                        {
                            // A plugin whose DLL is missing gets a warning log, except bmr. bmr is
                            // exempt from the warning and only gets its list icon registered in
                            // Global.customiconfibix. Neither case adds a tree node.
                            if (Global.lstPlugIn[ixLP].FriendlyName.ToLower() != "bmr")
                            {
                                Logs.WriteLog("The " + Global.lstPlugIn[ixLP].FriendlyName + " Plugin DLL doesn't exist in the \"" + Common.AppendBS(Global.ClientDB) + "\" Folder, DLL Name \"" + Global.lstPlugIn[ixLP].ClassName + ".dll\"", 2, 0);
                            }

                            if (Global.lstPlugIn[ixLP].FriendlyName.ToLower() == "bmr")
                            {
                                icoTmp = new Icon(Common.AppendBS(Application.StartupPath) + "images\\fib.ico");
                                Global.customiconfibix = filevw.AddCustomIcon(icoTmp, FileViewImageLists.LargeImageList);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp in LoadPlugins(): " + ex.Message.ToString(), 0, 0);
            }
        }

        /// <summary>
        /// Finds mysqldump.exe when sPlugIn is exactly MySQL (case-sensitive), and pg_restore.exe
        /// for any other value. It tries the BackupSetUp.ini Restore entry first, then the
        /// service's ImagePath in the registry, then a fixed default. The Global path is assigned
        /// only if the chosen file exists, so otherwise it keeps its earlier value.
        /// Global.BkupSetUp_INI_Path is also set to the file under the startup folder.
        /// </summary>
        private void getEXEPath_OtherSQL(string sPlugIn)
        {
            string strKeyVal = "";

            try
            {
                Global.BkupSetUp_INI_Path = System.IO.Path.Combine(Application.StartupPath, "BackupSetUp.ini");
                INIFile inifile = new INIFile(Global.BkupSetUp_INI_Path);

                if (sPlugIn == "MySQL")
                {
                    try
                    {
                        strKeyVal = inifile.IniReadValue("Restore", "MySQLDumpExePath");
                        // An INI path that names no existing file is discarded, so the registry
                        // lookup is tried instead.
                        if (!string.IsNullOrEmpty(strKeyVal) && !File.Exists(strKeyVal)) strKeyVal = "";
                        if (string.IsNullOrEmpty(strKeyVal))
                            strKeyVal = rKey.ReadRegistry(Microsoft.Win32.Registry.LocalMachine, @"SYSTEM\CurrentControlSet\Services\MYSQL80", "ImagePath", "");
                        if (!string.IsNullOrEmpty(strKeyVal))
                        {
                            // Expects an ImagePath of the form "path" --options. Substring starts
                            // after the opening quote, and its length, IndexOf("--") - 3, drops
                            // the closing quote and the space. For "C:\m\mysqld.exe" --x the
                            // dashes sit at index 18, giving length 15 and C:\m\mysqld.exe, so the
                            // result is C:\m\mysqldump.exe. A value without -- gives a negative
                            // length, throws, and the catch uses the default path.
                            strKeyVal = strKeyVal.Substring(1, strKeyVal.IndexOf("--") - 3);
                            strKeyVal = Common.AppendBS(System.IO.Path.GetDirectoryName(strKeyVal)) + "mysqldump.exe";
                        }
                        else
                        {
                            strKeyVal = @"C:\Program Files\MySQL\MySQL Server 8.0\bin\mysqldump.exe";
                        }
                    }
                    catch
                    {
                        strKeyVal = @"C:\Program Files\MySQL\MySQL Server 8.0\bin\mysqldump.exe";
                    }

                    // Covers any value that ended up empty; the default, too, is kept only if that
                    // file exists.
                    if (string.IsNullOrEmpty(strKeyVal)) strKeyVal = @"C:\Program Files\MySQL\MySQL Server 8.0\bin\mysqldump.exe";
                    if (File.Exists(strKeyVal)) Global.MySQLDumpExePath = strKeyVal;
                }
                else
                {
                    try
                    {
                        strKeyVal = inifile.IniReadValue("Restore", "PSQLRestoreExePath");
                        if (!string.IsNullOrEmpty(strKeyVal) && !File.Exists(strKeyVal)) strKeyVal = "";
                        if (string.IsNullOrEmpty(strKeyVal))
                        {
                            Microsoft.Win32.RegistryKey key1 = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services");
                            foreach (string sKey in key1.GetSubKeyNames())
                            {
                                if (sKey.ToLower().StartsWith("postgresql"))
                                {
                                    Microsoft.Win32.RegistryKey key2 = key1.OpenSubKey(sKey);
                                    // Only the first service whose name starts with postgresql is
                                    // used. A missing ImagePath makes ToString throw, and the
                                    // catch then uses the default path.
                                    strKeyVal = key2.GetValue("ImagePath").ToString();
                                    if (!string.IsNullOrEmpty(strKeyVal))
                                    {
                                        // Same trimming as for MySQL, cut before runservice. For
                                        // "C:\p\pg_ctl.exe" runservice -N x, runservice sits at
                                        // 18, the length is 15, and the result is
                                        // C:\p\pg_restore.exe.
                                        strKeyVal = strKeyVal.Substring(1, strKeyVal.IndexOf("runservice") - 3);
                                        strKeyVal = Common.AppendBS(System.IO.Path.GetDirectoryName(strKeyVal)) + "pg_restore.exe";
                                    }
                                    else
                                    {
                                        strKeyVal = @"C:\Program Files\MySQL\MySQL Server 8.0\bin\pg_restore.exe";
                                    }
                                    break;
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                        strKeyVal = @"C:\Program Files\MySQL\MySQL Server 8.0\bin\pg_restore.exe";
                    }

                    // Reached with an empty value when no service name starts with postgresql.
                    if (string.IsNullOrEmpty(strKeyVal)) strKeyVal = @"C:\Program Files\MySQL\MySQL Server 8.0\bin\pg_restore.exe";
                    if (File.Exists(strKeyVal)) Global.PSQLRestoreExePath = strKeyVal;
                }
            }
            catch (Exception ex)
            {
                // Errors outside the inner try blocks, such as a failure constructing the INIFile,
                // are logged and leave both Global paths unchanged.
                Logs.WriteLog("Excp(getEXEPath_OtherSQL) - " + ex.Message.ToString(), 0, 0);
            }
        }

        /// <summary>
        /// Deletes every item from filevw, whatever FolderTree holds, reading items by 1-based
        /// index.
        /// </summary>
        private void LoadNullFolders(FOVTreeNode FolderTree)
        {
            try
            {
                LogicNP.FileViewControl.ListItem nodNullList;
                int ixList = 1;
                while (ixList <= filevw.ItemCount)
                {
                    try
                    {
                        nodNullList = filevw.GetListItem(ixList);
                        nodNullList.Delete();
                        filevw.Refresh();
                        // After a deletion the remaining items shift down, so the index steps back
                        // and the ++ below returns to the same slot. With three items, slot 1 is
                        // deleted three times, and the loop ends when ItemCount reaches 0. A
                        // failed delete skips this step, so the loop moves past that item instead
                        // of retrying it.
                        ixList = ixList - 1;
                    }
                    catch (Exception ex)
                    {
                        Logs.WriteLog("Excp in LoadNullFolders()-Delete(): " + ex.Message.ToString(), 0, 0);
                    }

                    ixList++;
                }
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp in LoadNullFolders(): " + ex.Message.ToString(), 0, 0);
            }
        }

        /// <summary>
        /// Adds one filevw item per SQL Server database, with CustomIconix as its icon; FolderTree
        /// is not used, and existing items are not cleared here. Nothing is listed unless
        /// Global.ADODBConnection exists and its State equals 1. The catalog list is read over a
        /// separate OleDb connection built from Global.SQL_ConnectionString, which the using block
        /// closes.
        /// </summary>
        private void LoadSQLDatabases(FOVTreeNode FolderTree, int CustomIconix)
        {
            string strConnString = "";
            string strDBName = "";
            DataTable dtbl = null;

            try
            {
                if (Global.ADODBConnection != null
                        && Global.ADODBConnection.State == 1
                    )
                {
                    strConnString = Global.SQL_ConnectionString;
                    using (System.Data.OleDb.OleDbConnection cnn = new System.Data.OleDb.OleDbConnection(strConnString))
                    {
                        // GetSchema with Catalogs returns one row per database, with the name in
                        // the CATALOG_NAME column read below.
                        cnn.Open();
                        //Retrieve the data from DB
                        dtbl = cnn.GetSchema("Catalogs");
                    }
                }

                if (dtbl != null)
                {
                    if (dtbl.Rows.Count > 0)
                    {
                        // Extract Column from table
                        for (int i = 0; i < dtbl.Rows.Count; i++)
                        {
                            // Each name is logged before filtering, so skipped names still appear
                            // in the log.
                            strDBName = Convert.ToString(dtbl.Rows[i]["CATALOG_NAME"]);
                            Logs.WriteLog("SQL Databases(): " + strDBName.ToString(), 2, 0);
                            // System databases are hidden, as is any name containing rbbackup in
                            // any case, for example MyRbBackup2.
                            if (strDBName.ToLower() != "master"
                                    && strDBName.ToLower() != "model"
                                    && strDBName.ToLower() != "tempdb"
                                    && strDBName.ToLower() != "msdb"
                                    && strDBName.ToLower() != "rbbackup"
                                    && !(strDBName.ToLower().Contains("rbbackup"))
                                )
                            {
                                filevw.AddCustomItem(strDBName, CustomIconix);
                                // Each added item gets an empty UserData, as the plugin tree nodes
                                // do.
                                filevw.GetItemFromName(strDBName).UserData = "";
                            }
                        }
                    }
                }

                // The count is every item in filevw, not just the databases added here. With an
                // en-US culture, 1234 items format with n0 as 1,234, followed by a space and the
                // INI text, which defaults to Object(s). With no items, the Ready text is shown
                // instead. inifile here is the form's own field.
                if (filevw.ItemCount > 0)
                {
                    ShowStatusBarMessage(string.Format("{0:n0}", filevw.ItemCount).ToString() + Common.Chr(32).ToString() + inifile.IniReadValue("MainForm", "tlstrpStatusMessage6", " Object(s)."));
                }
                else
                {
                    ShowStatusBarMessage(inifile.IniReadValue("MainForm", "tlstrpStatusMessage7", "Ready"));
                }
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp in LoadSQLDatabases(): " + ex.Message.ToString(), 0, 0);
            }
        }

        /// <summary>
        /// Lists PostgreSQL or MySQL databases into filevw. PostgreSQL is chosen whenever
        /// Global.PSQLServer is set, even if MySQLServer is also set, which matches the choice in
        /// GetData. Each shared Global connection is created and opened only when it is null, and
        /// the query runs through GetData. With neither flag set, or no rows, a message box says
        /// there is nothing to show; FolderTree is not used.
        /// </summary>
        private void LoadDatabases(FOVTreeNode FolderTree, int CustomIconix)
        {
            string strConnString = "";
            string strDBName = "";
            DataTable dtbl_list = null;
            DataTable dtbl = null;

            try
            {
                if (Global.PSQLServer)
                {
                    if (Global.PSQLConnection == null)
                    {
                        Global.PSQLConnection = new Npgsql.NpgsqlConnection(Global.PSQL_ConnectionString);
                        Global.PSQLConnection.Open();
                    }

                    // Excludes template databases, databases that refuse connections and the
                    // postgres database, returning a single datname column.
                    string cmdQuery = "SELECT datname FROM pg_database WHERE datistemplate IS FALSE AND datallowconn IS TRUE AND datname!='postgres';";
                    dtbl_list = GetData(cmdQuery);
                }
                else if (Global.MySQLServer)
                {
                    if (Global.MySQLConnection == null)
                    {
                        Global.MySQLConnection = new MySql.Data.MySqlClient.MySqlConnection(Global.MySQL_ConnectionString);
                        Global.MySQLConnection.Open();
                    }

                    // SHOW DATABASES lists every MySQL schema, including the system ones that the
                    // filter below removes.
                    string cmdQuery = "Show databases;";
                    dtbl_list = GetData(cmdQuery);
                }

                if (dtbl_list != null)
                {
                    if (dtbl_list.Rows.Count > 0)
                    {
                        // Extract Column from table
                        for (int i = 0; i < dtbl_list.Rows.Count; i++)
                        {
                            // Column 0 holds the name for both servers. The filtered names are
                            // MySQL system schemas, but the filter applies to PostgreSQL results
                            // as well.
                            strDBName = Convert.ToString(dtbl_list.Rows[i][0].ToString());
                            if (strDBName.ToLower() != "mysql"
                                    && strDBName.ToLower() != "sys"
                                    && strDBName.ToLower() != "information_schema"
                                    && strDBName.ToLower() != "performance_schema"
                                )
                            {
                                // Only kept databases are logged, with their row index i, so the
                                // logged indexes can have gaps.
                                Logs.WriteLog("Database(s) - [" + i.ToString() + "] : " + strDBName, 3, 0);
                                filevw.AddCustomItem(strDBName, CustomIconix);
                                filevw.GetItemFromName(strDBName).UserData = "";
                            }
                        }
                    }
                    else
                    {
                        MessageBox.Show("No Database to Show", Global.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
                else
                {
                    MessageBox.Show("No Database to Show", Global.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }

                // The status bar text follows the same rule as in LoadSQLDatabases: the total item
                // count, or the Ready text when filevw is empty.
                if (filevw.ItemCount > 0)
                {
                    ShowStatusBarMessage(string.Format("{0:n0}", filevw.ItemCount).ToString() + Common.Chr(32).ToString() + inifile.IniReadValue("MainForm", "tlstrpStatusMessage6", " Object(s)."));
                }
                else
                {
                    ShowStatusBarMessage(inifile.IniReadValue("MainForm", "tlstrpStatusMessage7", "Ready"));
                }
            }
            catch (Exception ex)
            {
                Logs.WriteLog("Excp in LoadDatabases(): " + ex.Message.ToString(), 0, 0);
            }
        }

        /// <summary>
        /// Runs strQuery on MySQL when MySQLServer is set and PSQLServer is not, otherwise on
        /// PostgreSQL, creating the Global connection if needed. DataAdapter.Fill opens a closed connection and restores its
        /// state afterward. Returns the first result table, or null if the query fails or returns
        /// none; errors are only logged.
        /// </summary>
        public DataTable GetData(string strQuery)
        {
            DataSet DS = new DataSet();

            try
            {
                // PostgreSQL is used whenever this condition fails, including when neither server
                // flag is set.
                if (Global.MySQLServer && !Global.PSQLServer)
                {
                    if (Global.MySQLConnection == null)
                        Global.MySQLConnection = new MySql.Data.MySqlClient.MySqlConnection(Global.MySQL_ConnectionString);
                    var da = new MySql.Data.MySqlClient.MySqlDataAdapter(strQuery, Global.MySQLConnection);
                    da.Fill(DS);
                }
                else
                {
                    if (Global.PSQLConnection == null)
                    {
                        Global.PSQLConnection = new Npgsql.NpgsqlConnection(Global.PSQL_ConnectionString);
                    }

                    var da = new Npgsql.NpgsqlDataAdapter(strQuery, Global.PSQLConnection);
                    da.Fill(DS);
                }
            }
            catch (Exception excp)
            {
                Logs.WriteLog("Excp(GetData) - " + excp.Message.ToString(), 0, 0);
            }

            return DS.Tables.Count > 0 ? DS.Tables[0] : null;
        }

        #endregion Private Methods
    }

    #endregion Public Classes
}
