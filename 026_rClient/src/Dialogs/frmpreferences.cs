// Until frmpreferences*.cs join the build (issue 10: their InitializeComponent and helpers are missing), the main
// window opens this empty form in their place; issue 10 deletes this file when the real form builds.
using System.Windows.Forms;

namespace rClient
{
    public class frmpreferences : Form
    {
    }
}
