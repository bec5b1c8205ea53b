/*
 * Restores this form's screen position from the "x,y" text in Global.FrmMain_Location, and falls
 * back to the fixed point 333,138 when that text is empty or not positive.
 */
namespace rClient
{
    using System;
    using System.Windows.Forms;

    public partial class frmSchedule : Form
    {
        private void ReloadForm()
        {
            frmRbclient f = new frmRbclient( );
            // If the text has no comma or a part is not a number, the exception is swallowed and
            // the form keeps its current location.
            try
            {
                if (!string.IsNullOrEmpty(Global.FrmMain_Location))
                {
                    string[] args = Global.FrmMain_Location.Split(',');
                    int xPosition = Convert.ToInt32(args[0]);
                    int yPosition = Convert.ToInt32(args[1]);

                    // A zero or negative coordinate on either axis, for example "0,200", uses the
                    // default point instead.
                    if (xPosition > 0 && yPosition > 0)
                    {
                        this.Location = new System.Drawing.Point(xPosition, yPosition);
                    }
                    else
                    {
                        this.Location = new System.Drawing.Point(333, 138);
                    }
                }
                else
                    this.Location = new System.Drawing.Point(333, 138);
            }
            catch (Exception)
            {

            }
        }

    }
}
