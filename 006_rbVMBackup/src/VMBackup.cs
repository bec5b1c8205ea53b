/*
 * A form that acts on a one-letter command-line mode. "I" and "A" record in VMInstances.ini
 * whether this machine is a VM, and "I" also calls GetRunningVirtualMachines first. "C" cancels a
 * backup. Any other argument starts a snapshot, after which a timer polls the VM status. Each tick
 * writes the status to the ini file and shows it in the label. The form closes when the backup
 * completes, errors or is cancelled, or when the rbclient process is gone. It also closes at once
 * when there is no argument, and after the "I", "A" and "C" modes.
 */
using System;
using System.Windows.Forms;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.VisualBasic;

namespace rbVMBackup
{
	[DesignerGenerated]
	public partial class
		VMBackup : System.Windows.Forms.Form
	{
		public VMBackup()
		{

			Load += VMBackup_Load;

			objVM = new global::VMBackup.vmwaretasks();
			x = 0;
			// All ini and marker paths are built from this folder, with the default used when the
			// registry value is absent.
			AppFolder = new RKey().GetRegKeyValue(RKey.REMOTE_BACKUP_SETTINGS, "ApplicationFolder", "C:\\Program Files (x86)\\Remote Backup");

			//This call is required by the designer.
			InitializeComponent();
		}
		private global::VMBackup.vmwaretasks objVM;
		private string[] Coleccion;
		System.Threading.Thread BackupThread;
		private int x;
		private string AppFolder;

		private void tmrStatus_Tick(System.Object sender, System.EventArgs e)
		{
			// The first tick fires at the timer's default interval, because the designer sets
			// none; later ticks fire every 10 seconds.
			tmrStatus.Interval = 10000;
			objVM.GetVMStatus();
			var MySettings = new INIFile(AppFolder + "\\VMInstances.ini");


			if (objVM.IsProcessOpen("rbclient") == false)
			{
				objVM.VMStatus = "Cancelled";
				MySettings.IniWriteValue("VM", "BackupStatus", "Cancelled");
				objVM.VM_CancelBackup();
				tmrStatus.Enabled = false;
				// Close does not leave this handler, so the checks below still run in this tick.
				Close();
			}

			if (System.IO.File.Exists(AppFolder + "\\VMCancelled.ini"))
			{
				objVM.VMStatus = "Cancelled";
				MySettings.IniWriteValue("VM", "BackupStatus", "Cancelled");
				objVM.VM_CancelBackup();
				tmrStatus.Enabled = false;
				if (System.IO.File.Exists(AppFolder + "\\VMCancelled.ini"))
					System.IO.File.Delete(AppFolder + "\\VMCancelled.ini");
				Close();
			}


			// Deleting the file here throws away anything written earlier in this tick before the
			// current status is written.
			if (System.IO.File.Exists(AppFolder + "\\VMInstances.ini"))
				System.IO.File.Delete(AppFolder + "\\VMInstances.ini");

			MySettings.IniWriteValue("VM", "BackupStatus", objVM.VMStatus.ToString());

			if (objVM.VMStatus != "Ready")
			{
				lblStatus.Text = objVM.VMStatus.ToString();
			}

			if (objVM.VMStatus == "Completed")
			{
				tmrStatus.Enabled = false;
				Close();
			}
			else if (objVM.VMStatus == "Error")
			{
				MySettings.IniWriteValue("VM", "ErrorMessage2", objVM.VMError.ToString());
				tmrStatus.Enabled = false;
				Close();
			}



			if (objVM.VMStatus == "Running")
			{
				// The label was reset to the bare status above unless it is Ready, so x gives the
				// dots: 1 adds ".", 2 adds "..", 3 adds "...", and 0 adds none.
				if (x == 1)
					lblStatus.Text = lblStatus.Text + ".";
				else if (x == 2)
					lblStatus.Text = lblStatus.Text + "..";
				else if (x == 3)
					lblStatus.Text = lblStatus.Text + "...";
			}

			// x cycles 0, 1, 2, 3, 0.
			x += 1;
			if (x > 3)
				x = 0;
		}



		private void VMBackup_Load(System.Object sender, System.EventArgs e)
		{
			// The timer runs only in snapshot mode.
			tmrStatus.Enabled = false;

			string[] args = System.Environment.GetCommandLineArgs();
			if (args != null && args.Length > 1)
			{
				if (args[1] == "I")
				{
					try
					{
						if (System.IO.File.Exists(AppFolder + "\\VMInstances.ini"))
							System.IO.File.Delete(AppFolder + "\\VMInstances.ini");
					}
					catch (Exception ex)
					{
					}


					objVM.GetRunningVirtualMachines();
					var MySettings = new INIFile(AppFolder + "\\VMInstances.ini");
					if (objVM.IsVM())
					{
						MySettings.IniWriteValue("VM", "IsVM", "True");
					}
					else
					{
						MySettings.IniWriteValue("VM", "IsVM", "False");
					}

					Close();
				}
				else if (args[1] == "C")
				{
					objVM.VM_CancelBackup();
					Close();
				}
				else if (args[1] == "A")
				{
					var MySettings = new INIFile(AppFolder + "\\VMInstances.ini");
					try
					{
						if (System.IO.File.Exists(AppFolder + "\\VMInstances.ini"))
							System.IO.File.Delete(AppFolder + "\\VMInstances.ini");
					}
					catch (Exception ex)
					{
					}

					if (objVM.IsVM())
					{
						MySettings.IniWriteValue("VM", "IsVM", "True");
					}
					else
					{
						MySettings.IniWriteValue("VM", "IsVM", "False");
					}

					Close();
				}
				else
				{

					string strFilename = "";
					string strFilename2 = "";
					int cont = 0;
					// For example "a$$$b" gives strFilename "a" and strFilename2 "b". Parts after
					// the second are ignored, and with no "$$$" strFilename2 stays empty.
					string[] Variables = args[1].ToString().Split(new[] { "$$$" }, StringSplitOptions.None);
					if (Variables != null && Variables.Length > 0)
					{
						foreach (string Variable in Variables)
						{
							if (cont == 0)
							{
								strFilename = Variable;
							}
							else if (cont == 1)
							{
								strFilename2 = Variable;
							}

							cont += 1;
						}

						var MySettings = new INIFile(AppFolder + "\\VMInstances.ini");
						try
						{
							MySettings.IniWriteValue("VM", "BackupStatus", "Ready");
							if (System.IO.File.Exists(AppFolder + "\\VMInstances.ini"))
								System.IO.File.Delete(AppFolder + "\\VMInstances.ini");
						}
						catch (Exception ex)
						{
						}

						objVM.CreateSnapShot(strFilename, strFilename2);
						// From here tmrStatus_Tick follows the snapshot until it ends.
						tmrStatus.Enabled = true;
					}
					else
					{
						Close();
					}
				}

			}
			else
			{
				Close();
			}
		}
	}
}
