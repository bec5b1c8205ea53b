using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using Xunit;
using ZalroVel;

namespace Zalrovel.Tests
{
    /// <summary>Rules the file backup rests on, through the form's own methods.</summary>
    public class RuleTests
    {
        static object Call(object form, string method, params object[] args)
            => typeof(frmBackupProgress).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, args);

        /// <summary>The global WILDCARDS filter (CheckGlobalFilters): *name*, *.ext* and *.ext forms keep a file out, and a
        /// folder name (Preferences' ?name?) every file under such a folder, also in the path Mono gives.</summary>
        [Fact]
        public void GlobalWildcardsExcludeByNamePartAndExtension()
        {
            frmBackupProgress form = (frmBackupProgress)FormatterServices.GetUninitializedObject(typeof(frmBackupProgress));
            typeof(frmBackupProgress).GetField("arrWildCards", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(form, new ArrayList { "*cache*", "*.tmp", "?old?" });
            Assert.True((bool)Call(form, "CheckGlobalFilters", @"C:\Users\a\BrowserCache1.db"));
            Assert.True((bool)Call(form, "CheckGlobalFilters", @"C:\Users\a\work.TMP"));
            Assert.False((bool)Call(form, "CheckGlobalFilters", @"C:\Users\a\report.docx"));
            Assert.True((bool)Call(form, "CheckGlobalFilters", "/home/a/old/report.docx"));
        }

        /// <summary>Without the set and mode arguments the engine does not run: it exits with code 1.</summary>
        [Fact]
        public void WithoutSetAndModeArgumentsTheProgramExits()
        {
            string exe = Path.Combine(Path.GetDirectoryName(typeof(RuleTests).Assembly.Location), "Zalrovel.exe");
            string reg = Path.Combine(Path.GetTempPath(), "Zalrovel_reg_" + Guid.NewGuid().ToString("N"));
            ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + exe + "\" 1") { UseShellExecute = false };
            psi.EnvironmentVariables["MONO_REGISTRY_PATH"] = reg;
            using (Process p = Process.Start(psi))
            {
                Assert.True(p.WaitForExit(60000));
                Assert.Equal(1, p.ExitCode);
            }
            try { Directory.Delete(reg, true); } catch (IOException) { }
        }
    }
}
