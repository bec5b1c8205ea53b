using System;
using System.Drawing;
using System.Windows.Forms;

namespace rClient
{
    public partial class frmBackupSchedule : Form
    {
        private void Schedule_Points_Sizes_EnglishUS()
        {
           

        }

        private void Schedule_Checkboxes_Visible(bool bStatus)
        {
            try
            {
                chkEvery.Visible = false;
                // Repositioning runs on every visibility change, before any box is shown.
                position_Conrols_Based_On_Culture();
                // Weekly schedules keep the week-of-month boxes hidden even when bStatus is true,
                // while the weekday boxes always follow bStatus.
                if (rbWeekly.Checked)
                {
                    ChkFirst.Visible = false;
                    chkSecond.Visible = false;
                    chkThird.Visible = false;
                    chkFourth.Visible = false;
                    chkFifth.Visible = false;
                }
                else
                {
                    ChkFirst.Visible = bStatus;
                    chkSecond.Visible = bStatus;
                    chkThird.Visible = bStatus;
                    chkFourth.Visible = bStatus;
                    chkFifth.Visible = bStatus;
                }
                chkSunday.Visible = bStatus;
                chkMonday.Visible = bStatus;
                chkTuesday.Visible = bStatus;
                chkWednesday.Visible = bStatus;
                chkThursday.Visible = bStatus;
                chkFriday.Visible = bStatus;
                chkSaturday.Visible = bStatus;
            }
            catch (Exception ex)
            {
            }
        }

        private void position_Conrols_Based_On_Culture()
        {
            try
            {
                // The four options can differ in width, so the widest one sets the column.
                int maxValue = this.rbDaily.Width;
                if (maxValue < this.rbWeekly.Width)
                    maxValue = this.rbWeekly.Width;
                if (maxValue < this.rbMonthly.Width)
                    maxValue = this.rbMonthly.Width;
                if (maxValue < this.rbOnceOnly.Width)
                    maxValue = this.rbOnceOnly.Width;

                // The week-of-month column starts 10 pixels right of the widest option, counted
                // from x 14; a widest width of 80 puts it at x 104.
                ChkFirst.Location = new Point(14 + maxValue + 10, 55);
                chkSecond.Location = new Point(ChkFirst.Location.X, 95);
                chkThird.Location = new Point(ChkFirst.Location.X, 133);
                chkFourth.Location = new Point(ChkFirst.Location.X, 172);
                chkFifth.Location = new Point(ChkFirst.Location.X, 209);
            }
            catch (Exception ex)
            {

            }
        }

#if false // repeat: Dispose builds from frmBackupSchedule.Culture.cs
        #region "Dispose"
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) 
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
#endif
    }
}
