// rClient's own RBSCheckedListBox: the checked list box of frmpreferences (a CheckedListBox that checks on one click).
using System.Windows.Forms;

namespace rClient
{
    public class RBSCheckedListBox : CheckedListBox
    {
        public RBSCheckedListBox()
        {
            CheckOnClick = true;
        }
    }
}
