using System.IO;

namespace SendDiagnostics.My
{
    // The VB My namespace of SendDiagnostics.exe: My.MyProject.Application.Info.DirectoryPath, the folder of the program.
    internal static class MyProject
    {
        internal static readonly MyApplication Application = new MyApplication();
    }

    internal sealed class MyApplication
    {
        internal readonly AssemblyInfo Info = new AssemblyInfo();
    }

    internal sealed class AssemblyInfo
    {
        internal string DirectoryPath => Path.GetDirectoryName(typeof(AssemblyInfo).Assembly.Location);
    }
}
