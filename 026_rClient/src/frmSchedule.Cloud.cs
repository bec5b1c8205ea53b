/*
 * Drives the cloud side of the backup schedule form. Cloud_Activated reads the provider flag
 * string in Global.stCloudBackupLocation and shows one icon per enabled provider, packing some of
 * them into culture-specific slots. It then sets chkCloud, chkC2D, chkLocal and the purge combo
 * from Global settings and the destination checkboxes. chkC2DLocation places chkCloud for the
 * current culture, depending on whether chkC2D is visible. cbSplit_Click keeps image-set backups
 * to the server split into chunks. pbDropbox_Click opens the cloud locations dialog, but only
 * after a logon fills Global.mLoggedInPW.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using Microsoft.Win32.TaskScheduler;
using System.Data.Odbc;
using System.ServiceProcess;

namespace rClient
{
	/// <summary>
	///  Schedule a Backup job.
	/// </summary>
	public partial class frmSchedule : Form
	{
		/// <summary>
		/// Rebuilds the provider icon strip, then sets the destination checkboxes and the purge
		/// combo. The icon and checkbox part runs only while bCldActivated is false. The purge part
		/// at the end runs on every call.
		/// </summary>
		public void Cloud_Activated()
		{
			// The flag is true while the block below runs. A nested call made during that time
			// skips the icon rebuild and runs only the purge section.
			if (!bCldActivated)
			{
				bCldActivated = true;
				try
				{
					// Every icon is hidden first, so each call starts from a blank strip. Only the
					// providers enabled right now end up visible.
					pbAmazonS3.Visible = false;
					pbGoogleDrive.Visible = false;
					pbOneDrive.Visible = false;
					pbLocalDrive.Visible = false;
                    pbWasabi.Visible = false;
                    pbDropbox.Visible = false;
                    
					// Counts the icons made visible so far. That count picks the slot for the next
					// icon: slot 0 is leftmost, and each further icon goes one slot to the right.
					int icount = 0;
					// Each case repeats the same provider checks with its own coordinates. A
					// culture string that matches no case leaves every icon hidden, so btnCloud
					// and chkCloud are not touched.
					switch (Global.strCulture)
					{
						case "English US":
							// With a null or empty flag string no cloud provider is shown. The
							// local-drive check after this block still runs.
							if (!string.IsNullOrEmpty(Global.stCloudBackupLocation))
							{
								// Each position in the flag string holds one provider, and '1'
								// means enabled: 0 is Amazon S3, 1 is Google Drive, 2 is OneDrive,
								// 3 is Wasabi and 4 is Dropbox. A non-empty string shorter than
								// five characters makes Substring throw. The catch below then logs
								// it, and any icons already made visible stay visible.
								if (Global.stCloudBackupLocation.Substring(0, 1) == "1")
								{
									pbAmazonS3.Visible = true;
									icount += 1;
								}
                                // Dropbox and Wasabi, like Amazon S3, only add to the count. Their
                                // positions are never changed here, so they keep their designer
                                // locations.
                                if (Global.stCloudBackupLocation.Substring(4, 1) == "1")
                                {
                                    pbDropbox.Visible = true;
                                    icount += 1;
                                }
                                if (Global.stCloudBackupLocation.Substring(3, 1) == "1")
                                {
                                    pbWasabi.Visible = true;
                                    icount += 1;
                                }
                                // Google Drive is moved only when zero or one icon comes before
                                // it. With two or three icons before it, it keeps its current
                                // location.
                                if (Global.stCloudBackupLocation.Substring(1, 1) == "1")
								{
									pbGoogleDrive.Visible = true;
									if (icount == 1)
									{
										pbGoogleDrive.Location = new System.Drawing.Point(144, 27);
									}
									else if (icount == 0)
									{
										pbGoogleDrive.Location = new System.Drawing.Point(110, 25);
									}
									icount += 1;
								}

									// OneDrive takes slot 0, 1 or 2 according to how many icons
									// come before it. In English US the X values are 110, 144 and
									// 174.
									if (Global.stCloudBackupLocation.Substring(2, 1) == "1")
									{
										pbOneDrive.Visible = true;
									if (icount == 2)
									{
										pbOneDrive.Location = new System.Drawing.Point(174, 26);
									}
									else if (icount == 1)
									{
										pbOneDrive.Location = new System.Drawing.Point(144, 27);
									}
									else if (icount == 0)
									{
										pbOneDrive.Location = new System.Drawing.Point(110, 25);
									}
									icount += 1;
								}


							}
							
							// The local drive icon needs cloud services turned on and a non-empty
							// services path. In this culture, getBackupLoc(stBackupLocation, 3)
							// must also return true.
							if (Global.CloudServices == true && Global.CloudServicesPath != "")
							{
								if ((getBackupLoc(stBackupLocation, 3) == true)) { 
								pbLocalDrive.Visible = true;
								// Example: with the flag string "11000", S3 makes the count 1 and
								// Google Drive goes to (144,27), which makes the count 2. The
								// local drive then lands at (174,26). A count of 4 or more matches
								// no branch, so the local drive keeps its location.
								if (icount == 3)
								{
									pbLocalDrive.Location = new System.Drawing.Point(209, 27);
								}
								else if (icount == 2)
								{
									pbLocalDrive.Location = new System.Drawing.Point(174, 26);
								}
								else if (icount == 1)
								{
									pbLocalDrive.Location = new System.Drawing.Point(144, 27);
								}
								else if (icount == 0)
								{
									pbLocalDrive.Location = new System.Drawing.Point(110, 25);
								}
								icount += 1;
								}
							}
							break;

						// Same sequence as English US, with slot X values 154, 188, 218 and 253.
						case "French (Canadian)":
							if (! string.IsNullOrEmpty(Global.stCloudBackupLocation))
							{
								if (Global.stCloudBackupLocation.Substring(0, 1) == "1")
								{
									pbAmazonS3.Visible = true;
									icount += 1;
								}
                                if (Global.stCloudBackupLocation.Substring(4, 1) == "1")
                                {
                                    pbDropbox.Visible = true;
                                    icount += 1;
                                }
                                if (Global.stCloudBackupLocation.Substring(3, 1) == "1")
                                {
                                    pbWasabi.Visible = true;
                                    icount += 1;
                                }
                                if (Global.stCloudBackupLocation.Substring(1, 1) == "1")
								{
									pbGoogleDrive.Visible = true;
									if (icount == 1)
									{
										pbGoogleDrive.Location = new System.Drawing.Point(188, 25);
									}
									else if (icount == 0)
									{
										pbGoogleDrive.Location = new System.Drawing.Point(154, 23);
									}
									icount += 1;
								}

									if (Global.stCloudBackupLocation.Substring(2, 1) == "1")
									{
										pbOneDrive.Visible = true;
									if (icount == 2)
									{
										pbOneDrive.Location = new System.Drawing.Point(218, 24);
									}
									else if (icount == 1)
									{
										pbOneDrive.Location = new System.Drawing.Point(188, 25);
									}
									else if (icount == 0)
									{
										pbOneDrive.Location = new System.Drawing.Point(154, 23);
									}
									icount += 1;
								}



							}
							
							// This culture shows the local drive icon from the cloud services
							// setting and path alone, without calling getBackupLoc.
							if (Global.CloudServices == true && Global.CloudServicesPath != "")
							{
								pbLocalDrive.Visible = true;
								if (icount == 3)
								{
									pbLocalDrive.Location = new System.Drawing.Point(253, 25);
								}
								else if (icount == 2)
								{
									pbLocalDrive.Location = new System.Drawing.Point(218, 24);
								}
								else if (icount == 1)
								{
									pbLocalDrive.Location = new System.Drawing.Point(188, 25);
								}
								else if (icount == 0)
								{
									pbLocalDrive.Location = new System.Drawing.Point(154, 23);
								}
								icount += 1;
							}
							break;

						// Same sequence, with slot X values 151, 185, 215 and 250.
						case "German":
							if (!string.IsNullOrEmpty(Global.stCloudBackupLocation))
							{
								if (Global.stCloudBackupLocation.Substring(0, 1) == "1")
								{
									pbAmazonS3.Visible = true;
									icount += 1;
								}
                                if (Global.stCloudBackupLocation.Substring(4, 1) == "1")
                                {
                                    pbDropbox.Visible = true;
                                    icount += 1;
                                }
                                if (Global.stCloudBackupLocation.Substring(3, 1) == "1")
                                {
                                    pbWasabi.Visible = true;
                                    icount += 1;
                                }
                                if (Global.stCloudBackupLocation.Substring(1, 1) == "1")
								{
									pbGoogleDrive.Visible = true;
									if (icount == 1)
									{
										pbGoogleDrive.Location = new System.Drawing.Point(185, 26);
									}
									else if (icount == 0)
									{
										pbGoogleDrive.Location = new System.Drawing.Point(151, 24);
									}
									icount += 1;
								}

									if (Global.stCloudBackupLocation.Substring(2, 1) == "1")
									{
										pbOneDrive.Visible = true;
									if (icount == 2)
									{
										pbOneDrive.Location = new System.Drawing.Point(215, 25);
									}
									else if (icount == 1)
									{
										pbOneDrive.Location = new System.Drawing.Point(185, 26);
									}
									else if (icount == 0)
									{
										pbOneDrive.Location = new System.Drawing.Point(151, 24);
									}
									icount += 1;
								}



							}
							
							if (Global.CloudServices == true && Global.CloudServicesPath != "")
							{
								pbLocalDrive.Visible = true;
								if (icount == 3)
								{
									pbLocalDrive.Location = new System.Drawing.Point(250, 26);
								}
								else if (icount == 2)
								{
									pbLocalDrive.Location = new System.Drawing.Point(215, 25);
								}
								else if (icount == 1)
								{
									pbLocalDrive.Location = new System.Drawing.Point(185, 26);
								}
								else if (icount == 0)
								{
									pbLocalDrive.Location = new System.Drawing.Point(151, 24);
								}
								icount += 1;
							}
							break;

						// Same sequence, with slot X values 132, 166, 196 and 231.
						case "Hungarian":
							if (!string.IsNullOrEmpty(Global.stCloudBackupLocation))
							{
								if (Global.stCloudBackupLocation.Substring(0, 1) == "1")
								{
									pbAmazonS3.Visible = true;
									icount += 1;
								}
                                if (Global.stCloudBackupLocation.Substring(4, 1) == "1")
                                {
                                    pbDropbox.Visible = true;
                                    icount += 1;
                                }
                                if (Global.stCloudBackupLocation.Substring(3, 1) == "1")
                                {
                                    pbWasabi.Visible = true;
                                    icount += 1;
                                }
                                if (Global.stCloudBackupLocation.Substring(1, 1) == "1")
								{
									pbGoogleDrive.Visible = true;
									if (icount == 1)
									{
										pbGoogleDrive.Location = new System.Drawing.Point(166, 26);
									}
									else if (icount == 0)
									{
										pbGoogleDrive.Location = new System.Drawing.Point(132, 24);
									}
									icount += 1;
								}

									if (Global.stCloudBackupLocation.Substring(2, 1) == "1")
									{
										pbOneDrive.Visible = true;
									if (icount == 2)
									{
										pbOneDrive.Location = new System.Drawing.Point(196, 25);
									}
									else if (icount == 1)
									{
										pbOneDrive.Location = new System.Drawing.Point(166, 26);
									}
									else if (icount == 0)
									{
										pbOneDrive.Location = new System.Drawing.Point(132, 24);
									}
									icount += 1;
								}



							 }
							
							if (Global.CloudServices == true && Global.CloudServicesPath != "")
							{
								pbLocalDrive.Visible = true;
								if (icount == 3)
								{
									pbLocalDrive.Location = new System.Drawing.Point(231, 26);
								}
								else if (icount == 2)
								{
									pbLocalDrive.Location = new System.Drawing.Point(196, 25);
								}
								else if (icount == 1)
								{
									pbLocalDrive.Location = new System.Drawing.Point(166, 26);
								}
								else if (icount == 0)
								{
									pbLocalDrive.Location = new System.Drawing.Point(132, 24);
								}
								icount += 1;
							}
							break;

						// Same sequence, with slot X values 146, 180, 210 and 245.
						case "Italian":
							if (!string.IsNullOrEmpty(Global.stCloudBackupLocation))
							{
								if (Global.stCloudBackupLocation.Substring(0, 1) == "1")
								{
									pbAmazonS3.Visible = true;
									icount += 1;
								}
                                if (Global.stCloudBackupLocation.Substring(4, 1) == "1")
                                {
                                    pbDropbox.Visible = true;
                                    icount += 1;
                                }
                                if (Global.stCloudBackupLocation.Substring(3, 1) == "1")
                                {
                                    pbWasabi.Visible = true;
                                    icount += 1;
                                }
                                if (Global.stCloudBackupLocation.Substring(1, 1) == "1")
								{
									pbGoogleDrive.Visible = true;
									if (icount == 1)
									{
										pbGoogleDrive.Location = new System.Drawing.Point(180, 26);
									}
									else if (icount == 0)
									{
										pbGoogleDrive.Location = new System.Drawing.Point(146, 24);
									}
									icount += 1;
								}

									if (Global.stCloudBackupLocation.Substring(2, 1) == "1")
									{
										pbOneDrive.Visible = true;
									if (icount == 2)
									{
										pbOneDrive.Location = new System.Drawing.Point(210, 25);
									}
									else if (icount == 1)
									{
										pbOneDrive.Location = new System.Drawing.Point(180, 26);
									}
									else if (icount == 0)
									{
										pbOneDrive.Location = new System.Drawing.Point(146, 24);
									}
									icount += 1;
								}




							}
							
							if (Global.CloudServices == true && Global.CloudServicesPath != "")
							{
								pbLocalDrive.Visible = true;
								if (icount == 3)
								{
									pbLocalDrive.Location = new System.Drawing.Point(245, 26);
								}
								else if (icount == 2)
								{
									pbLocalDrive.Location = new System.Drawing.Point(210, 25);
								}
								else if (icount == 1)
								{
									pbLocalDrive.Location = new System.Drawing.Point(180, 26);
								}
								else if (icount == 0)
								{
									pbLocalDrive.Location = new System.Drawing.Point(146, 24);
								}
								icount += 1;
							}
							break;

						// Same sequence, with slot X values 187, 221, 251 and 286.
						case "Portuguese":
							if (!string.IsNullOrEmpty(Global.stCloudBackupLocation))
							{
								if (Global.stCloudBackupLocation.Substring(0, 1) == "1")
								{
									pbAmazonS3.Visible = true;
									icount += 1;
								}
                                if (Global.stCloudBackupLocation.Substring(4, 1) == "1")
                                {
                                    pbDropbox.Visible = true;
                                    icount += 1;
                                }
                                if (Global.stCloudBackupLocation.Substring(3, 1) == "1")
                                {
                                    pbWasabi.Visible = true;
                                    icount += 1;
                                }
                                if (Global.stCloudBackupLocation.Substring(1, 1) == "1")
								{
									pbGoogleDrive.Visible = true;
									if (icount == 1)
									{
										pbGoogleDrive.Location = new System.Drawing.Point(221, 26);
									}
									else if (icount == 0)
									{
										pbGoogleDrive.Location = new System.Drawing.Point(187, 24);
									}
									icount += 1;
								}

									if (Global.stCloudBackupLocation.Substring(2, 1) == "1")
									{
										pbOneDrive.Visible = true;
									if (icount == 2)
									{
										pbOneDrive.Location = new System.Drawing.Point(251, 25);
									}
									else if (icount == 1)
									{
										pbOneDrive.Location = new System.Drawing.Point(221, 26);
									}
									else if (icount == 0)
									{
										pbOneDrive.Location = new System.Drawing.Point(187, 24);
									}
									icount += 1;
								}




							}
							
							if (Global.CloudServices == true && Global.CloudServicesPath != "")
							{
								pbLocalDrive.Visible = true;
								if (icount == 3)
								{
									pbLocalDrive.Location = new System.Drawing.Point(286, 26);
								}
								else if (icount == 2)
								{
									pbLocalDrive.Location = new System.Drawing.Point(251, 25);
								}
								else if (icount == 1)
								{
									pbLocalDrive.Location = new System.Drawing.Point(221, 26);
								}
								else if (icount == 0)
								{
									pbLocalDrive.Location = new System.Drawing.Point(187, 24);
								}
								icount += 1;
							}
							break;

						// Same sequence, with slot X values 189, 223, 253 and 288.
						case "Spanish (Spanish)":
							if (!string.IsNullOrEmpty(Global.stCloudBackupLocation))
							{
								if (Global.stCloudBackupLocation.Substring(0, 1) == "1")
								{
									pbAmazonS3.Visible = true;
									icount += 1;
								}
                                if (Global.stCloudBackupLocation.Substring(4, 1) == "1")
                                {
                                    pbDropbox.Visible = true;
                                    icount += 1;
                                }
                                if (Global.stCloudBackupLocation.Substring(3, 1) == "1")
                                {
                                    pbWasabi.Visible = true;
                                    icount += 1;
                                }
                                if (Global.stCloudBackupLocation.Substring(1, 1) == "1")
								{
									pbGoogleDrive.Visible = true;
									if (icount == 1)
									{
										pbGoogleDrive.Location = new System.Drawing.Point(223, 26);
									}
									else if (icount == 0)
									{
										pbGoogleDrive.Location = new System.Drawing.Point(189, 24);
									}
									icount += 1;
								}

									if (Global.stCloudBackupLocation.Substring(2, 1) == "1")
									{
										pbOneDrive.Visible = true;
									if (icount == 2)
									{
										pbOneDrive.Location = new System.Drawing.Point(253, 25);
									}
									else if (icount == 1)
									{
										pbOneDrive.Location = new System.Drawing.Point(223, 26);
									}
									else if (icount == 0)
									{
										pbOneDrive.Location = new System.Drawing.Point(189, 24);
									}
									icount += 1;
								}




							}
							
							if (Global.CloudServices == true && Global.CloudServicesPath != "")
							{
								pbLocalDrive.Visible = true;
								if (icount == 3)
								{
									pbLocalDrive.Location = new System.Drawing.Point(288, 26);
								}
								else if (icount == 2)
								{
									pbLocalDrive.Location = new System.Drawing.Point(253, 25);
								}
								else if (icount == 1)
								{
									pbLocalDrive.Location = new System.Drawing.Point(223, 26);
								}
								else if (icount == 0)
								{
									pbLocalDrive.Location = new System.Drawing.Point(189, 24);
								}
								icount += 1;
							}
							break;

						// Same sequence, with slot X values 143, 177, 207 and 242, set slightly
						// higher on the form.
						case "Swedish":
							if (!string.IsNullOrEmpty(Global.stCloudBackupLocation))
							{
								if (Global.stCloudBackupLocation.Substring(0, 1) == "1")
								{
									pbAmazonS3.Visible = true;
									icount += 1;
								}
                                if (Global.stCloudBackupLocation.Substring(4, 1) == "1")
                                {
                                    pbDropbox.Visible = true;
                                    icount += 1;
                                }
                                if (Global.stCloudBackupLocation.Substring(3, 1) == "1")
                                {
                                    pbWasabi.Visible = true;
                                    icount += 1;
                                }
                                if (Global.stCloudBackupLocation.Substring(1, 1) == "1")
								{
									pbGoogleDrive.Visible = true;
									if (icount == 1)
									{
										pbGoogleDrive.Location = new System.Drawing.Point(177, 24);
									}
									else if (icount == 0)
									{
										pbGoogleDrive.Location = new System.Drawing.Point(143, 22);
									}
									icount += 1;
								}

									if (Global.stCloudBackupLocation.Substring(2, 1) == "1")
									{
										pbOneDrive.Visible = true;
									if (icount == 2)
									{
										pbOneDrive.Location = new System.Drawing.Point(207, 23);
									}
									else if (icount == 1)
									{
										pbOneDrive.Location = new System.Drawing.Point(177, 24);
									}
									else if (icount == 0)
									{
										pbOneDrive.Location = new System.Drawing.Point(143, 22);
									}
									icount += 1;
								}


							}
							
							if (Global.CloudServices == true && Global.CloudServicesPath != "")
							{
								pbLocalDrive.Visible = true;
								if (icount == 3)
								{
									pbLocalDrive.Location = new System.Drawing.Point(242, 24);
								}
								else if (icount == 2)
								{
									pbLocalDrive.Location = new System.Drawing.Point(207, 23);
								}
								else if (icount == 1)
								{
									pbLocalDrive.Location = new System.Drawing.Point(177, 24);
								}
								else if (icount == 0)
								{
									pbLocalDrive.Location = new System.Drawing.Point(143, 22);
								}
								icount += 1;
							}
							break;
					}
					// If at least one provider icon is shown, the cloud button appears and cloud
					// backup is checked. If none is shown, both controls keep whatever state they
					// already had.
					if (pbAmazonS3.Visible == true ||
						pbGoogleDrive.Visible == true ||
						pbOneDrive.Visible == true ||
						pbLocalDrive.Visible == true || 
                        pbWasabi.Visible == true ||
                        pbDropbox.Visible == true)
					{
						btnCloud.Visible = true;
						chkCloud.Checked = true;
					}
				}
				catch (Exception ex)
				{
					// An exception skips the rest of the try block, including the btnCloud step.
					// The flag reset and the checkbox settings below still run.
					Logs.WriteLog("Excp(Cloud_Activated()) - Ex : " + ex.Message.ToString(), 0, 0);
				}
				// Clearing the flag here lets the next call rebuild the strip again.
				bCldActivated = false;
			
				// Checking server backup also clears and locks chkC2D. Unchecking server backup
				// only re-enables it and leaves its checked state alone.
				if (chkServer.Checked == true)
				{
					chkC2D.Checked = false;
					chkC2D.Enabled = false;
				}
				else
				{
					chkC2D.Enabled = true;
				}

				// Local mirroring can be chosen only when Global enables it and gives a non-empty
				// path.
				if (Global.LocalMirror == true && Global.LocalMirrorPath != "")
				{
					chkLocal.Enabled = true;
				}
				else
				{
					chkLocal.Enabled = false;
				}

			    // Enabled checkboxes use FONT_LABEL and disabled ones use FONT_LABEL_NORMAL, so
			    // the font shows whether the option can be changed.
			    if (chkLocal.Enabled == true)
					chkLocal.Font = colors.FONT_LABEL;
				else
					chkLocal.Font = colors.FONT_LABEL_NORMAL;

				if (chkC2D.Enabled == true)
					chkC2D.Font = colors.FONT_LABEL;
				else
					chkC2D.Font = colors.FONT_LABEL_NORMAL;
			}
			// The purge index is forced by the destinations: server only gives index 0, no server
			// with local or cloud gives index 1, and nothing checked gives index 0. In all three
			// cases the combo is locked. Only server plus local or cloud leaves it editable.
			if (chkServer.Checked == true && chkLocal.Checked == false && chkCloud.Checked == false)
			{
				cmbpurge.SelectedIndex = 0;
				cmbpurge.Enabled = false;
			}
			else if (chkServer.Checked == false && (chkLocal.Checked == true || chkCloud.Checked == true))
			{
				cmbpurge.SelectedIndex = 1;
				cmbpurge.Enabled = false;
			}
			else if (chkServer.Checked == false && chkLocal.Checked == false && chkCloud.Checked == false)
			{
				cmbpurge.SelectedIndex = 0;
				cmbpurge.Enabled = false;
			}
			else
				cmbpurge.Enabled = true;

			// The purge label follows the combo's enabled state, so both show the same font.
			if (cmbpurge.Enabled == true)
			{
				cmbpurge.Font = colors.FONT_LABEL;
				lblPurge.Font = colors.FONT_LABEL;
			}
			else
			{
				cmbpurge.Font = colors.FONT_LABEL_NORMAL;
				lblPurge.Font = colors.FONT_LABEL_NORMAL;
			}
		}

		/// <summary>
		/// Places chkCloud on its row for the current culture. When chkC2D is visible, chkCloud
		/// moves further right to leave room for it. An unlisted culture leaves chkCloud where it
		/// is, and any exception is only logged.
		/// </summary>
		private void chkC2DLocation()
		{
			try
			{
				switch (Global.strCulture)
				{
					case "English US":
						// English US: X is 233 with chkC2D shown and 139 without it.
						if (chkC2D.Visible == true)
							chkCloud.Location = new Point(233, 4);
						else
							chkCloud.Location = new Point(139, 4);
						break;

					case "French (Canadian)":
						if (chkC2D.Visible == true)
							chkCloud.Location = new System.Drawing.Point(286, 4);
						else
							chkCloud.Location = new System.Drawing.Point(144, 4);
						break;

					case "German":
						if (chkC2D.Visible == true)
							chkCloud.Location = new System.Drawing.Point(356, 4);
						else
							chkCloud.Location = new System.Drawing.Point(162, 4);
						break;

					case "Hungarian":
						if (chkC2D.Visible == true)
							chkCloud.Location = new System.Drawing.Point(308, 5);
						else
							chkCloud.Location = new System.Drawing.Point(185, 5);
						break;

					case "Italian":
						if (chkC2D.Visible == true)
							chkCloud.Location = new System.Drawing.Point(298, 5);
						else
							chkCloud.Location = new System.Drawing.Point(174, 5);
						break;

					case "Portuguese":
						if (chkC2D.Visible == true)
							chkCloud.Location = new System.Drawing.Point(324, 4);
						else
							chkCloud.Location = new System.Drawing.Point(181, 4);
						break;

					case "Spanish (Spanish)":
						if (chkC2D.Visible == true)
							chkCloud.Location = new System.Drawing.Point(287, 4);
						else
							chkCloud.Location = new System.Drawing.Point(163, 4);
						break;

					case "Swedish":
						if (chkC2D.Visible == true)
							chkCloud.Location = new System.Drawing.Point(290, 4);
						else
							chkCloud.Location = new System.Drawing.Point(164, 4);
						break;

				}
			}
			catch (Exception ex)
			{
				Logs.WriteLog("Excp(chkC2DLocation()) - Ex : " + ex.Message.ToString(), 0, 0);
			}
		}

		/// <summary>
		/// Applies only when the selected set name equals BMR.BackupSetNameBMR, compared
		/// case-insensitively with ToLower.
		/// </summary>
		private void cbSplit_Click(object sender, EventArgs e)
		{
			if (cmbBackupSet.Text.ToLower() == BMR.BackupSetNameBMR.ToLower())
			{
				// Reacts only when split ends up cleared while server backup is checked. Other
				// combinations pass without a prompt.
				if (cbSplit.Checked == false && chkServer.Checked == true)
				{
					// The prompt text and caption are read from objINI under the Schedule section.
					// OK and Cancel choose which of the two checkboxes gives way.
					DialogResult result = MessageBox.Show(objINI.IniReadValue("Schedule", "SplitFullImage", "Full Image Backup file needs to be chunked for online transfer"), objINI.IniReadValue("Schedule", "strMSG39", "Image Backup"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
					// OK checks split again, so server backup stays on and the image is still
					// chunked.
					if (result == DialogResult.OK)
					{
						cbSplit.Checked = true;
					}
					else
					{
						// Cancel keeps split cleared and turns off server backup instead, so an
						// unsplit image set never stays paired with the server.
						chkServer.Checked = false;
					}
				}
			}
		}

        /// <summary>
        /// Requires a logon before the cloud locations dialog opens with Dropbox preselected. The
        /// logon is judged by whether frmLogon leaves Global.mLoggedInPW non-empty.
        /// </summary>
        private void pbDropbox_Click(object sender, EventArgs e)
        {
            frmLogon fLogon = new frmLogon();
            fLogon.ShowInTaskbar = false;
            // The logon dialog is modal, so the password check below runs only after it closes.
            fLogon.ShowDialog();
            if (!string.IsNullOrEmpty(Global.mLoggedInPW))
            {
                Global.bCBClosing = false;
                // These globals are set before frmCloudLocations is created, which makes them
                // available to it when it opens.
                Global.intSelectedCloud = 1;
                Global.CLOUD_SELECTED_INDEX = 4;
                // This form is hidden while the modal cloud dialog is open and shown again when
                // that dialog closes. Focus then returns to the backup set combo.
                this.Hide();
                frmCloudLocations fCloudLoc = new frmCloudLocations();
                fCloudLoc.ShowInTaskbar = false;
                fCloudLoc.ShowDialog();
                this.Show();

                this.ActiveControl = cmbBackupSet;
            }
            // The password is cleared on every path, including a cancelled logon, so each click
            // needs a fresh logon.
            Global.mLoggedInPW = string.Empty;

        }

		/// <summary>
		/// Disposes the designer's components container only on an explicit dispose, when it
		/// exists, and then lets the base form release the rest.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
    }
}
