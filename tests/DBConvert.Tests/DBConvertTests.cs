/*
 * Runs the DBConvert wizard in-process by invoking its private button handlers through reflection,
 * and checks that a Jet catalog filled like the client's is copied to SQL Server and that the
 * client's registry settings switch to it. The constructor saves the HKLM values it touches,
 * points ApplicationFolder at a temp folder holding backup.mdb, registers a default SQL Server
 * instance and shows the form. Dispose closes the form and puts every value, the environment
 * variable and the colors file back. Message boxes the handlers open are answered by a timer, and
 * a created RBBACKUP.mdf marks a database the wizard made.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DBConvert;
using Microsoft.Win32;
using Xunit;

// RBDBConvert's wizard in-process under Xvfb: the client settings and the SQL Server instance list in HKLM (saved and put
// back), the Access catalog backup.mdb (Jet stand-in) in a temp folder, the SQL Server stand-in's databases beside it.
public class DBConvertTests : IDisposable
{
    /// <summary>
    /// The test points ApplicationFolder here at the temp folder and, after a conversion, checks
    /// DBType, DBName and DBServer here.
    /// </summary>
    const string Settings = @"SOFTWARE\Quantum Tech, Inc.\Remote Backup\Settings";
    const string InstanceNames = @"SOFTWARE\Microsoft\Microsoft SQL Server\Instance Names\SQL";
    /// <summary>
    /// Every value the tests may change; the constructor records each one, null when absent, so
    /// Dispose can restore or delete it.
    /// </summary>
    static readonly string[] Saved = { "ApplicationFolder", "DBType", "DBName", "DBServer", "DBUser", "DBPass" };
    readonly string work = Path.Combine(Path.GetTempPath(), "dbconvert-" + Guid.NewGuid().ToString("N"));
    readonly Dictionary<string, object> old = new Dictionary<string, object>();
    /// <summary>
    /// Whether the default instance value and the colors file existed before, so Dispose removes
    /// only what this test added.
    /// </summary>
    readonly bool hadInstances, newColors;
    readonly frmDBConvert form;

    public DBConvertTests()
    {
        Directory.CreateDirectory(work);
        // Folder where the SQL Server databases are kept; RBBACKUP.mdf appearing in it is how the
        // tests see that a database was created.
        Environment.SetEnvironmentVariable("RB_SQLSERVER_DIR", Path.Combine(work, "sqlserver"));
        using (RegistryKey k = Registry.LocalMachine.CreateSubKey(Settings))
        {
            foreach (string n in Saved) old[n] = k.GetValue(n);
            k.SetValue("ApplicationFolder", work);
        }
        using (RegistryKey k = Registry.LocalMachine.CreateSubKey(InstanceNames))
        {
            hadInstances = k.GetValue("MSSQLSERVER") != null;
            // Gives the instance list a default instance; the tests then expect the server box to
            // read the machine name.
            k.SetValue("MSSQLSERVER", "MSSQL.1");
        }
        // Checked before the form is built, because the form may create the file; Dispose deletes
        // it only if it was not there before.
        newColors = !File.Exists(Path.Combine(Application.StartupPath, "ngcolors.ini"));
        form = new frmDBConvert();
        // The catalog goes into the folder ApplicationFolder names, after the form exists and
        // before it is shown.
        FillCatalog(Path.Combine(work, "backup.mdb"));
        form.Show();
    }

    public void Dispose()
    {
        form.Close();
        // A value that was absent before is deleted again; the others get their old data back.
        using (RegistryKey k = Registry.LocalMachine.CreateSubKey(Settings))
            foreach (string n in Saved)
                if (old[n] == null) k.DeleteValue(n, false); else k.SetValue(n, old[n]);
        if (!hadInstances)
            using (RegistryKey k = Registry.LocalMachine.CreateSubKey(InstanceNames)) k.DeleteValue("MSSQLSERVER", false);
        Environment.SetEnvironmentVariable("RB_SQLSERVER_DIR", null);
        if (newColors) File.Delete(Path.Combine(Application.StartupPath, "ngcolors.ini"));
        Directory.Delete(work, true);
    }

    /// <summary>
    /// Reads a private field of the form by name; a renamed field makes this fail with an
    /// exception.
    /// </summary>
    T Get<T>(string name) => (T)typeof(frmDBConvert).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);

    /// <summary>
    /// Invokes a private event handler with the form as sender, as a click would, on the test's
    /// thread, so the handler's work is done when Call returns.
    /// </summary>
    void Call(string name) => typeof(frmDBConvert).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { form, EventArgs.Empty });

    // the catalog as rbClient creates it, with rows in the tables the copy treats apart
    void FillCatalog(string mdb)
    {
        // Creates the empty catalog in the folder, then fills it through Jet with rows in every
        // table the copy is checked on and sets a name in Preferences.
        ClientCatalog.Create(Path.GetDirectoryName(mdb));
        using (var cn = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + mdb))
        {
            cn.Open();
            // The first Catalog row's ModifiedDate of 1899-01-01 is what the conversion test later
            // expects not to find in SQL Server, and set 1 owns two Catalog rows, which the
            // FullCatalog count of 2 checks.
            foreach (string q in new[] {
                "INSERT INTO SetNames (ID, Name, BUType, AutoSelect) VALUES (1, 'Documents', 1, 0)",
                "INSERT INTO SetNames (ID, Name, BUType, AutoSelect) VALUES (2, 'Mail', 1, -1)",
                "INSERT INTO BackupSet (SetNameID, FilePath, FileName, Type, Status) VALUES (1, 'C:\\Docs\\', '*.*', 1, 1)",
                "INSERT INTO Catalog (DateStamp, SetNameID, Extension, [File], Filename, StoreName, OrigSize, ModifiedDate) VALUES (#2024-05-01 10:00:00#, 1, '001', 'a.txt', 'C:\\Docs\\a.txt', 'S1', 10, #1899-01-01#)",
                "INSERT INTO Catalog (DateStamp, SetNameID, Extension, [File], Filename, StoreName, OrigSize, ModifiedDate) VALUES (#2024-05-02 10:00:00#, 1, '001', 'b.txt', 'C:\\Docs\\b.txt', 'S2', 20, #2024-04-01#)",
                "INSERT INTO Catalog (DateStamp, SetNameID, Extension, [File], Filename, StoreName, OrigSize, ModifiedDate) VALUES (#2024-05-03 10:00:00#, 2, '002', 'c.pst', 'C:\\Mail\\c.pst', 'S3', 30, #2024-04-02#)",
                "INSERT INTO LongPaths (LongPath) VALUES ('C:\\Very\\Long\\Path\\a.txt')",
                "INSERT INTO LongPaths256 (SourceFolder, SourceFile, DestFolder, DestFile, SetNameID, Extension) VALUES ('C:\\L', 'x.txt', 'D:\\T', 'x1.txt', 1, '001')",
                "INSERT INTO CloudDrive (CloudType, SetID, AccessKey, Status, CreatedDate) VALUES (1, 1, 'AK', 1, #2024-01-01#)",
                "INSERT INTO BackupAudit (SetNameID, Extension, DateStamp, Status, Transferred, Permanent) VALUES (1, '001', #2024-05-01#, 1, 2, 0)",
                "INSERT INTO Patch (SetNameID, CatalogID, FileName, LastBaseName) VALUES (1, 1, 'C:\\Docs\\a.txt', '')",
                "INSERT INTO BBCatalog (DateStamp, FileName, SetNameID, LastBaseName) VALUES (#2024-05-01#, 'C:\\Docs\\a.txt', 1, '')",
                "UPDATE Preferences SET FirstName = 'Ann', UserLogin = 'ann'" })
                new OleDbCommand(q, cn).ExecuteNonQuery();
        }
    }

    static string[] Tables = { "BackupAudit", "Backupset", "Catalog", "LongPaths", "LongPaths256", "Preferences", "SetNames", "CloudDrive", "Patch", "BBCatalog" };

    static long Count(System.Data.Common.DbConnection cn, string table)
    {
        var cmd = cn.CreateCommand();
        cmd.CommandText = "SELECT COUNT(*) FROM [" + table + "]";
        return Convert.ToInt64(cmd.ExecuteScalar());
    }

    // modal message boxes the handlers show are answered with OK; their texts are returned
    static List<string> AnsweringMessageBoxes(Action act)
    {
        // A WinForms timer ticks on the UI thread while a handler's modal box pumps messages, so
        // every 200 ms it finds open message-box forms by type name, reads their private text and
        // closes them.
        var texts = new List<string>();
        var timer = new Timer { Interval = 200 };
        timer.Tick += (s, e) =>
        {
            // ToList copies the matches first, since closing a form changes Application.OpenForms
            // during the loop.
            foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
            {
                // A missing field gives null, which Convert.ToString turns into an empty string.
                texts.Add(Convert.ToString(f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(f)));
                f.Close();
            }
        };
        timer.Start();
        // The timer stops even when the action throws, so it cannot close boxes that a later test
        // opens.
        try { act(); } finally { timer.Stop(); }
        return texts;
    }

    [Fact]
    public void ConvertCopiesEveryRowToSqlServerAndSwitchesTheClient()
    {
        // The first Next opens the server page, which defaults to this machine's name.
        Call("btnNext_Click");
        ComboBox server = Get<ComboBox>("cmbServerName");
        Assert.Equal(Environment.MachineName, server.Text);

        // The second Next runs the conversion; Finish is enabled only if it succeeded, and
        // lblError carries the reason otherwise.
        Call("btnNext_Click");

        Assert.True(Get<Button>("btnFinish").Enabled, Get<Label>("lblError").Text);
        using (var src = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + Path.Combine(work, "backup.mdb")))
        using (var dst = new SqlConnection("Server=" + server.Text + ";Integrated security=SSPI;database=RBBACKUP"))
        {
            src.Open();
            dst.Open();
            // Every table must have rows, with the same count on both sides.
            foreach (string t in Tables)
                Assert.True(Count(src, t) == Count(dst, t) && Count(src, t) > 0, t);
            var cmd = new SqlCommand("SELECT COUNT(*) FROM FullCatalog WHERE SetName = 'Documents'", dst);
            Assert.Equal(2, Convert.ToInt32(cmd.ExecuteScalar()));
            // The 1899 date from the catalog must not arrive unchanged, so no row may be dated
            // before 1900.
            cmd = new SqlCommand("SELECT COUNT(*) FROM [Catalog] WHERE ModifiedDate < '1900-01-01'", dst);
            Assert.Equal(0, Convert.ToInt32(cmd.ExecuteScalar()));
            cmd = new SqlCommand("SELECT COUNT(*) FROM sys.indexes WHERE name = 'IDX_Catalog_Filename_Storename_Ext_SetID'", dst);
            Assert.Equal(1, Convert.ToInt32(cmd.ExecuteScalar()));
        }
        using (RegistryKey k = Registry.LocalMachine.OpenSubKey(Settings))
        {
            // The client settings now name SQL Server: DBType 1, database RBBACKUP on this
            // machine.
            Assert.Equal("1", k.GetValue("DBType"));
            Assert.Equal("RBBACKUP", k.GetValue("DBName"));
            Assert.Equal(Environment.MachineName, k.GetValue("DBServer"));
        }
    }

    [Fact]
    public void CancelClosesWithoutChange()
    {
        Call("btnNext_Click");

        // Cancel from the server page disposes the form without creating the database or touching
        // DBType.
        Call("btnCancel_Click");

        Assert.True(form.IsDisposed);
        Assert.False(File.Exists(Path.Combine(work, "sqlserver", "RBBACKUP.mdf")));
        using (RegistryKey k = Registry.LocalMachine.OpenSubKey(Settings))
            Assert.Equal(old["DBType"], k.GetValue("DBType"));
    }

    [Fact]
    public void SqlLoginWithoutPasswordStopsBeforeAnythingIsCreated()
    {
        Call("btnNext_Click");
        // SQL authentication with a user name and an empty password.
        Get<RadioButton>("rbUseSQLAuthentication").Checked = true;
        Get<TextBox>("txtUsername").Text = "sa";

        // Exactly one message box is expected, and the wizard must stop before the create step.
        List<string> shown = AnsweringMessageBoxes(() => Call("btnNext_Click"));

        Assert.Equal(new[] { "The password cannot be blank. Please enter the password for the SQL username." }, shown);
        Assert.False(File.Exists(Path.Combine(work, "sqlserver", "RBBACKUP.mdf")));
        Assert.False(Get<Button>("btnFinish").Enabled);
    }

    // the SQL Server stand-in knows the login sa with its password (logins.txt in its data folder, as the test seeds it)
    [Fact]
    public void ABadSqlLoginStopsBeforeAnythingIsCreated()
    {
        Directory.CreateDirectory(Path.Combine(work, "sqlserver"));
        // logins.txt lists sa with password Right1; the wizard is then given a wrong one.
        File.WriteAllText(Path.Combine(work, "sqlserver", "logins.txt"), "sa=Right1\n");
        Call("btnNext_Click");
        Get<RadioButton>("rbUseSQLAuthentication").Checked = true;
        Get<TextBox>("txtUsername").Text = "sa";
        Get<TextBox>("txtPassword").Text = "wrong";

        Call("btnNext_Click");

        // A refused login shows only the label text, with nothing created or switched.
        Assert.Equal("Unable to connect to SQL server", Get<Label>("lblError").Text);
        Assert.False(File.Exists(Path.Combine(work, "sqlserver", "RBBACKUP.mdf")));
        Assert.False(Get<Button>("btnFinish").Enabled);
        using (RegistryKey k = Registry.LocalMachine.OpenSubKey(Settings))
            Assert.Equal(old["DBType"], k.GetValue("DBType"));

        Get<TextBox>("txtPassword").Text = "Right1";
        // The same form retries with the right password and now reaches Finish, so a failed
        // attempt leaves nothing that blocks a second one.
        Call("btnNext_Click");
        Assert.True(Get<Button>("btnFinish").Enabled, Get<Label>("lblError").Text);
    }

    [Fact]
    public void RowsPerBatchOutsideTheRangeIsRefused()
    {
        Call("btnNext_Click");
        // 40000 lies below the 50000 to 200000 range the wizard accepts.
        Get<TextBox>("txtRowsPerBatch").Text = "40000";

        List<string> shown = AnsweringMessageBoxes(() => Call("btnNext_Click"));

        Assert.Equal(new[] { "Rows Per Batch value should be Numeric and within the range. (50000-200000)" }, shown);
        Assert.False(File.Exists(Path.Combine(work, "sqlserver", "RBBACKUP.mdf")));
    }
}
