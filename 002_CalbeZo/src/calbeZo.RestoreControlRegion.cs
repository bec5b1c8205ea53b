using System;
using System.Windows.Forms;
using SqlClient = System.Data.SqlClient;
namespace CalbeZo
{

    public partial class calbeZo : CatalogForm
    {
        #region "RBR Restore Control "


        #endregion

    }
}
