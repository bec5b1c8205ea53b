/*
 * Drives the registration wizard's form and its advanced-settings dialog by calling their private
 * event handlers through reflection, against a backup server started in-process with a single
 * account file. The constructor starts the server on a system-chosen port, opens a ClientSettings
 * over the temp folder, clears rbClient's registration flag and shows Form1; Dispose undoes these
 * in reverse. Answering runs a handler while a WinForms timer closes any message boxes it opens
 * and fills in the settings dialog, so modal calls return without a user. The registration tests
 * then reload the client's preferences and registry values to see what the handler stored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

// rbRegWizard's Form1 and frmAdvSettings through their own handlers, over a catalog in a temp folder (the Settings
// ClientDB points there) and the backup server stand-in on a free loopback port with one account.
public class RegWizardTests : IDisposable
{
    const string Settings = ClientSettings.Key;
    readonly string dir = Path.Combine(Path.GetTempPath(), "rw-" + Guid.NewGuid().ToString("N"));
    readonly ClientSettings settings;
    readonly BackupServer.FtpServer server;
    readonly rbRegWizard.Form1 form;

    public RegWizardTests()
    {
        Directory.CreateDirectory(Path.Combine(dir, "storage"));
        // One active account in INI form. The tests register with this user and password, and a
        // different password is refused with a 530 reply.
        File.WriteAllText(Path.Combine(dir, "storage", "accounts.ini"), "[alice]\nPassword=s3cret\nStatus=Active\n");
        // Port 0 lets the system pick a free port. The tests read the chosen one back from
        // server.Port when they fill in the URL.
        server = new BackupServer.FtpServer(Path.Combine(dir, "storage"), 0);
        server.Start();
        settings = new ClientSettings(dir + "/", "LOGFolder", "UsePassive", "Timeout", "AutoConvert");
        // This static flag outlives each test in the process, so it is reset before every form is
        // created; GoodAccountLeavesTheClientRegistered checks that it stays false.
        rClient.frmRegistration.WM_Registration = false;
        form = new rbRegWizard.Form1();
        // Showing the form creates its handle and makes Visible true, which the first test
        // asserts.
        form.Show();
    }

    public void Dispose()
    {
        form.Dispose();
        server.Stop();
        settings.Dispose();
        // Any failure to delete is ignored so that cleanup never fails a test.
        try { Directory.Delete(dir, true); } catch { }
    }

    /// <summary>
    /// Takes the first method, public or not, that has this name and argument count. Exceptions
    /// thrown by the handler come back wrapped in TargetInvocationException.
    /// </summary>
    static object Call(object o, string name, params object[] args) =>
        o.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).First(m => m.Name == name && m.GetParameters().Length == args.Length).Invoke(o, args);

    /// <summary>
    /// Designer controls are private fields, so this reaches them by name. A wrong name makes
    /// GetField return null, and GetValue then throws NullReferenceException.
    /// </summary>
    static T Get<T>(object o, string name) =>
        (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);

    // modal forms the handlers open are answered by `answer` (message boxes: closed, their texts returned)
    static List<string> Answering(Action act, Action<Form> answer = null)
    {
        var texts = new List<string>();
        // A Windows Forms timer ticks on the UI thread through the message loop, which a modal
        // ShowDialog keeps pumping. The tick therefore sees the dialogs while act is still blocked
        // inside them.
        var timer = new Timer { Interval = 200 };
        timer.Tick += (s, e) =>
        {
            // ToList copies the open forms first, because closing one inside the loop changes
            // Application.OpenForms.
            foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToList())
                if (f.GetType().Name == "MessageBoxForm")
                {
                    // Message boxes are recognised by type name, and their text is read from a
                    // non-public field. If that field is absent, the null converts to an empty
                    // string.
                    texts.Add(Convert.ToString(f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(f)));
                    f.Close();
                }
                else if (f is rbRegWizard.frmAdvSettings && answer != null) answer(f);
        };
        timer.Start();
        // The timer stops even when the handler throws, so it never acts on the forms of a later
        // test.
        try { act(); } finally { timer.Stop(); }
        return texts;
    }

    void Fill(string url, string user, string pass)
    {
        // Setting Text raises the text boxes' change events, which is how cmdRegister becomes
        // enabled or stays disabled in the tests below.
        Get<TextBox>(form, "txtServerURL").Text = url;
        Get<TextBox>(form, "txtUsername").Text = user;
        Get<TextBox>(form, "txtPassword").Text = pass;
    }

    [Fact]
    public void WizardShowsWithTheAdvancedSettingsOfTheSettingsKey()
    {
        Assert.True(form.Visible);
        // With every field empty, Register starts disabled.
        Assert.False(Get<Button>(form, "cmdRegister").Enabled);
        Assert.True(rbRegWizard.Global.AO_UsePassive);
        Assert.Equal("30", rbRegWizard.Global.AO_Timeout);
    }

    void Advanced(string button)
    {
        Answering(() => Call(form, "cmdAdvanced_Click", form, EventArgs.Empty), f =>
        {
            // Unchecks the second setting and sets the timeout to 45. Both values differ from the
            // defaults of true and 30, so OK and Cancel can be told apart.
            Get<CheckBox>(f, "_chkSetting_2").Checked = false;
            Get<TextBox>(f, "txtTimeout").Text = "45";
            // Clicking the given button closes the dialog, which ends the modal call inside
            // cmdAdvanced_Click.
            Call(f, button, f, EventArgs.Empty);
        });
    }

    [Fact]
    public void AdvancedOkKeepsItsValues()
    {
        Advanced("cmdOK_Click");
        Assert.False(rbRegWizard.Global.AO_UsePassive);
        Assert.Equal("45", rbRegWizard.Global.AO_Timeout);
    }

    [Fact]
    public void AdvancedCancelDropsItsValues()
    {
        Advanced("cmdCancel_Click");
        Assert.True(rbRegWizard.Global.AO_UsePassive);
        Assert.Equal("30", rbRegWizard.Global.AO_Timeout);
    }

    [Fact]
    public void GoodAccountLeavesTheClientRegistered()
    {
        Fill("127.0.0.1:" + server.Port, "alice", "s3cret");
        Assert.True(Get<Button>(form, "cmdRegister").Enabled);
        // Success must show no message box, since any shown text would make the list non-empty.
        Assert.Empty(Answering(() => Call(form, "cmdRegister_Click", form, EventArgs.Empty)));

        // The preferences are reloaded from the catalog, so the assertions see what was stored and
        // not values left in memory by the handler.
        rClient.DBModule.LoadPreferences();
        // The host:port typed into the URL field is split into the server name and the FTP port.
        Assert.Equal("127.0.0.1", rClient.Preferences.ServerURL);
        Assert.Equal(server.Port.ToString(), rClient.Preferences.FTPPort);
        Assert.Equal("alice", rClient.Preferences.UserLogIn);
        Assert.Equal("s3cret", rClient.Preferences.FTPPassword);
        // EncryptPW becomes AUTOMATIC after a successful registration and stays DEMO after a
        // refused one.
        Assert.Equal("AUTOMATIC", rClient.Preferences.EncryptPW);
        using (RegistryKey k = Registry.LocalMachine.OpenSubKey(Settings))
            Assert.Equal(new object[] { "True", "30" }, new[] { k.GetValue("UsePassive"), k.GetValue("Timeout") });
        // rbClient's start-up gate now passes without opening its registration form
        using (rClient.frmRbclient c = new rClient.frmRbclient())
            Assert.True((bool)Call(c, "CheckAndEncryptNewDatabase", false, false));
        Assert.False(rClient.frmRegistration.WM_Registration);
    }

    [Fact]
    public void WrongPasswordIsRefused()
    {
        Fill("127.0.0.1:" + server.Port, "alice", "wrong");
        List<string> shown = Answering(() => Call(form, "cmdRegister_Click", form, EventArgs.Empty));
        // Exactly one message box is expected, showing the server's reply after the handler's
        // prefix.
        Assert.Equal(new[] { "Registration failed: 530 Login incorrect." }, shown);
        rClient.DBModule.LoadPreferences();
        Assert.Equal("DEMO", rClient.Preferences.EncryptPW);
        Assert.Equal("", rClient.Preferences.ServerURL);
    }

    [Fact]
    public void EmptyFieldKeepsRegisterDisabled()
    {
        // A password of a single space counts as empty, so Register stays disabled.
        Fill("127.0.0.1:" + server.Port, "alice", " ");
        Assert.False(Get<Button>(form, "cmdRegister").Enabled);
    }
}
