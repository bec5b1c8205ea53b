// The smallest dlgAddTypes the main window needs to compile (issue 9 writes the dialog itself): only the members its callers use.
using System.Windows.Forms;

namespace rClient
{
    public class dlgAddTypes : Form
    {
        public bool bEditMode;
        public TextBox txtFileName = new TextBox();
        public TextBox txtExtension = new TextBox();
    }
}
