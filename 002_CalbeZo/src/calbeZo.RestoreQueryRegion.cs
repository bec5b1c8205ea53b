using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Data.OleDb;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.VisualBasic.PowerPacks;
using Microsoft.VisualBasic;
using System.IO;
using Restore.UIControls;



namespace CalbeZo
{
	/// <summary>
	/// Description of calbeZo.
	/// </summary>
	/// 
 public partial class calbeZo : CatalogForm
 {
		#region "MAIN QUERY - RestoreQuery"
        
        #endregion
	}	
}
