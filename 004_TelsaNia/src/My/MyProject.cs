using Microsoft.VisualBasic.Devices;

namespace TelsaNia.My {
    /// <summary>
    /// The VB My.MyProject module, with only the member the code uses: My.Computer.
    /// </summary>
    internal static class MyProject {
        private static readonly Computer m_Computer = new Computer();

        internal static Computer Computer {
            get { return m_Computer; }
        }
    }
}
