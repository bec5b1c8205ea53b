// The smallest frmAutoSelectFilters the main window needs to compile (issue 9 writes the dialog itself): only the members its callers use.
using System.Windows.Forms;

namespace rClient
{
    public class frmAutoSelectFilters : Form
    {
    }
}
