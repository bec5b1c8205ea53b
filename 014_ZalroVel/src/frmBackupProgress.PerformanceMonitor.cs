/*
 * Reads whole-system and own-process CPU and memory usage on each call, shows them on four
 * progress bars and their percent labels, and pauses or resumes the running backup when usage
 * crosses the configured thresholds. A threshold of zero means that resource is not watched, and
 * when both are zero a pause in effect is lifted at once. A pause happens only after overall usage
 * has stayed at or above a threshold for Pausetimeout seconds, timed by PauseTimeoutCounter. A
 * resume happens only after usage has stayed below for Resumetimeout seconds, timed by one of
 * three ResumeTimeoutCounter stopwatches picked by which thresholds are set. The shared resume
 * flag records whether this method paused the backup. Pausing runs a "Resource-pre" batch file and
 * grows the form to show tblpnlmemorylst; resuming runs a "Resource-post" batch file and restores
 * the compact layout.
 */
using System;
using System.Drawing;
using System.IO;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace ZalroVel
{
	public partial class frmBackupProgress
		: Form
	{
		/// <summary>
		/// One monitoring step. The resume flag and the stopwatches keep their state between calls,
		/// so both timeouts only take effect when this is invoked again and again while the backup
		/// runs. Each call reads the counters afresh, recolours the bars, and moves at most one
		/// step through the pause or resume logic. Any exception is logged rather than thrown, so
		/// the caller always gets control back.
		/// </summary>
		private void PerfomanceMonitor()
		{
			try
			{
				// Lets queued window messages run before the counters are read and the form may be
				// resized, so the progress window keeps repainting during the backup.
				Application.DoEvents();

				// With both thresholds at zero nothing is watched. The values are still shown,
				// every bar is kept in state 1 and both headings in black, and the only action
				// left is lifting a pause this method set earlier.
				if ((BackupSetUp_INI_Info.Cputhreshold == 0) && (BackupSetUp_INI_Info.Memorythreshold == 0))
				{
					lblmemmoryusage.ForeColor = colors.BACK_COLOR_BLACK;
					lblcpuusage.ForeColor = colors.BACK_COLOR_BLACK;

					// In this method state 1 marks a bar that is below its threshold or not
					// watched, and state 2 marks one at or above its threshold.
					ModifyProgressBarColor.SetState(pboverallmemory, 1);
					ModifyProgressBarColor.SetState(pbproductmemory, 1);

					ModifyProgressBarColor.SetState(pboverallcpu, 1);
					ModifyProgressBarColor.SetState(pboverallproductcpu, 1);

					int productCPU = 0;
					// The reading is truncated toward zero by the int cast, so 37.9 shows as 37%.
					// ProgressBar.Value throws ArgumentOutOfRangeException outside
					// Minimum..Maximum, and the catch below turns that into a log line.
					int overallCPU = (int)pccpuusage.NextValue();
					pboverallcpu.Value = overallCPU;
					lbloverallcpupercent.Text = overallCPU.ToString() + "%";
					// The cast binds to NextValue before the division, so the reading is truncated
					// first and then integer-divided by the logical processor count. For example,
					// 150.6 on 4 processors gives 150 / 4 = 37.
					productCPU = (int)theCurrentProcessCPUCounter.NextValue() / Environment.ProcessorCount;
					pboverallproductcpu.Value = productCPU;
					lblproductcpupercent.Text = productCPU.ToString() + "%";

					// Used memory is physicalmemory minus the free bytes, taken as a percentage of
					// GetTotalMemoryInBytes. Convert.ToInt64 rounds half to even, so 10 GB used of
					// 16 GB gives 62.5, which becomes 62.
					double overallmemory = physicalmemory - GetTotalFreeBytes();
					overallmemory = Convert.ToInt64((overallmemory / GetTotalMemoryInBytes()) * 100);
					pboverallmemory.Value = Convert.ToInt32(overallmemory);
					lbloverallmemorypercent.Text = overallmemory.ToString() + "%";

					#region "FIND PRODUCT MEMORY USAGE Winforms"
					// Both values are divided by the same 1024, so only their ratio matters. The
					// int cast truncates: 800 MB of 16 GB gives 4.88, shown as 4%.
					double pmemory = (thecurrentprocessmemory.NextValue() / 1024);
					double physicalmem = (physicalmemory / 1024);
					// productCPU is reused here to hold the process memory percentage, because its
					// CPU value has already been shown.
					productCPU = (int)((pmemory / physicalmem) * 100);
					pbproductmemory.Value = productCPU;
					lblproductmemorypercent.Text = productCPU.ToString() + "%";
					#endregion

					// A pause set earlier is still active, but monitoring is now off, so the
					// backup resumes at once without waiting for Resumetimeout.
					if (resume == true)
					{
						log.WriteLog("Backup Resumed -System Resource Under Threshold Limit.", LOG0, SESSION_LOG, "");
						log.WriteLog("Backup Resumed -System Resource Under Threshold Limit.", LOG0, BACKUP_LOG, "");

						// A post batch file named after the backup set in gsClientPath takes
						// precedence, and ResourcePOST_BACKUP_BATCH_FILE is used only when that
						// file does not exist. A zero-length file is skipped, so an empty per-set
						// file also stops the default from running.
						if (File.Exists(AppendBS(gsClientPath) + "Resource-post-" +
							BackupSet_Info.BackupSetName.ToString() + ".bat"))
						{
							PreBatchFileSize = new FileInfo(AppendBS(gsClientPath) + "Resource-post-" +
								BackupSet_Info.BackupSetName.ToString() + ".bat").Length;
							if (PreBatchFileSize > 0)
							{
								PROCWAITEXCECUTION(AppendBS(gsClientPath) + "Resource-post-" +
									BackupSet_Info.BackupSetName.ToString() + ".bat");
							}
						}
						else if (File.Exists(AppendBS(gsClientPath) + ResourcePOST_BACKUP_BATCH_FILE))
						{
							PreBatchFileSize = new FileInfo(
								AppendBS(gsClientPath) + ResourcePOST_BACKUP_BATCH_FILE).Length;
							if (PreBatchFileSize > 0)
							{
								PROCWAITEXCECUTION(AppendBS(gsClientPath) + ResourcePOST_BACKUP_BATCH_FILE);
							}
						}

						// The flag is cleared before PauseBackup("Resume"), so the next call takes
						// the not-paused path. The sizes that follow are the compact layout:
						// 650x625 window, 168-high resource panel and the list panel hidden.
						resume = false;
						PauseBackup("Resume");
						Size = new Size(650, 625);
						pnlMain.Size = new Size(642, 618);
						pnlresourcemonitor.Size = new Size(639, 168);
						tblpnlmemorylst.Visible = false;
						lblLine3.Location = new Point(10, 551);
						chkCloseBackupFinish.Location = new Point(9, 560);
						StatuslblBackup.Location = new Point(7, 591);

						// Only the x position of StatuslblTime depends on RKey.strCulture; the y
						// value here, 591, belongs to the compact layout. A culture not listed
						// leaves the label at its current x but also leaves its y as it was.
						switch (RKey.strCulture)
						{
							case "English US":
								StatuslblTime.Location = new Point(514, 591);
								break;

							case "French (Canadian)":
								StatuslblTime.Location = new Point(491, 591);
								break;

							case "German":
								StatuslblTime.Location = new Point(495, 591);
								break;

							case "Hungarian":
								StatuslblTime.Location = new Point(527, 591);
								break;

							case "Italian":
								StatuslblTime.Location = new Point(502, 591);
								break;

							case "Portuguese":
								StatuslblTime.Location = new Point(484, 591);
								break;

							case "Spanish (Spanish)":
								StatuslblTime.Location = new Point(484, 591);
								break;

							case "Swedish":
								StatuslblTime.Location = new Point(508, 591);
								break;
						}
					}
				}
				else if (BackupSetUp_INI_Info.Cputhreshold == 0)
				{
					// Only CPU is unwatched, so its bars and heading are reset each call. The
					// memory side is handled by the threshold block below.
					lblcpuusage.ForeColor = colors.BACK_COLOR_BLACK;
					ModifyProgressBarColor.SetState(pboverallcpu, 1);
					ModifyProgressBarColor.SetState(pboverallproductcpu, 1);
				}
				else if (BackupSetUp_INI_Info.Memorythreshold == 0)
				{
					// Only memory is unwatched. Resetting its heading to black on every call also
					// keeps it black in the CPU-only resume path, where the memory comparison
					// against a zero threshold can never pass.
					lblmemmoryusage.ForeColor = colors.BACK_COLOR_BLACK;
					ModifyProgressBarColor.SetState(pboverallmemory, 1);
					ModifyProgressBarColor.SetState(pbproductmemory, 1);
				}

				// At least one threshold is set, so usage is sampled, shown and compared, and the
				// pause or resume logic runs.
				if ((BackupSetUp_INI_Info.Cputhreshold > 0) || (BackupSetUp_INI_Info.Memorythreshold > 0))
				{
					Application.DoEvents();
					// myStopWatch is stopped and reset in the finally block, so it starts from
					// zero on every call.
					myStopWatch.Start();

					double memoryStatus = physicalmemory - GetTotalFreeBytes();
					// Same calculation as the unwatched case: used bytes over total bytes times
					// 100, rounded half to even by Convert.ToInt64.
					memoryStatus = Convert.ToInt64((memoryStatus / GetTotalMemoryInBytes()) * 100);
					pboverallmemory.Value = Convert.ToInt32(memoryStatus);

					int cpuStatus = (int)pccpuusage.NextValue();
					pboverallcpu.Value = cpuStatus;
					lbloverallcpupercent.Text = cpuStatus.ToString() + "%";
					lbloverallmemorypercent.Text = memoryStatus.ToString() + "%";

					#region "FIND PRODUCT MEMORY USAGE"
					double pmemory = (thecurrentprocessmemory.NextValue() / 1024);
					double physicalmem = (physicalmemory / 1024);
					int productMemorypercent = 0;
					productMemorypercent = (int)((pmemory / physicalmem) * 100);
					pbproductmemory.Value = productMemorypercent;
					lblproductmemorypercent.Text = productMemorypercent.ToString() + "%";
					#endregion 

					#region "FIND PRODUCT CPU USAGE"
					// productMemorypercent is reused here to hold the process CPU value, which is
					// truncated and then integer-divided by the processor count, as above.
					productMemorypercent = (int)theCurrentProcessCPUCounter.NextValue() / Environment.ProcessorCount;

					pboverallproductcpu.Value = productMemorypercent;
					lblproductcpupercent.Text = productMemorypercent.ToString() + "%";

					#endregion

					// Overall and process bars are compared against the same threshold. For
					// example, with Memorythreshold 80, overall 85 and process 5, the overall bar
					// goes to state 2 and the process bar stays at 1. Only the overall bars are
					// used in the pause and resume decisions below.
					if (BackupSetUp_INI_Info.Memorythreshold == 0)
					{
						ModifyProgressBarColor.SetState(pboverallmemory, 1);
						ModifyProgressBarColor.SetState(pbproductmemory, 1);
					}
					else
					{
						if (pboverallmemory.Value >= BackupSetUp_INI_Info.Memorythreshold)
							ModifyProgressBarColor.SetState(pboverallmemory, 2);
						else
							ModifyProgressBarColor.SetState(pboverallmemory, 1);
						if (pbproductmemory.Value >= BackupSetUp_INI_Info.Memorythreshold)
							ModifyProgressBarColor.SetState(pbproductmemory, 2);
						else
							ModifyProgressBarColor.SetState(pbproductmemory, 1);
					}
					if (BackupSetUp_INI_Info.Cputhreshold == 0)
					{
						ModifyProgressBarColor.SetState(pboverallcpu, 1);
						ModifyProgressBarColor.SetState(pboverallproductcpu, 1);
					}
					else
					{
						if (pboverallcpu.Value >= BackupSetUp_INI_Info.Cputhreshold)
							ModifyProgressBarColor.SetState(pboverallcpu, 2);
						else
							ModifyProgressBarColor.SetState(pboverallcpu, 1);
						if (pboverallproductcpu.Value >= BackupSetUp_INI_Info.Cputhreshold)
							ModifyProgressBarColor.SetState(pboverallproductcpu, 2);
						else
							ModifyProgressBarColor.SetState(pboverallproductcpu, 1);
					}

					// resume is false, so the backup has not been paused here and the code looks
					// for a reason to pause. With both thresholds set, either overall value
					// reaching its threshold counts; the next two branches handle memory only and
					// CPU only.
					if (resume == false)
					{
						if ((BackupSetUp_INI_Info.Memorythreshold > 0) && (BackupSetUp_INI_Info.Cputhreshold > 0))
						{
							if ((pboverallmemory.Value >= BackupSetUp_INI_Info.Memorythreshold) ||
								(pboverallcpu.Value >= BackupSetUp_INI_Info.Cputhreshold))
							{
								// The stopwatch starts on the first sample over the threshold and
								// keeps running across calls. With Pausetimeout 30, the pause
								// fires on the first call at least 30 seconds after that sample;
								// with Pausetimeout 0, it fires on the same call.
								if (!PauseTimeoutCounter.IsRunning)
								{
									PauseTimeoutCounter.Start();
								}
								if (PauseTimeoutCounter.Elapsed.TotalSeconds >= BackupSetUp_INI_Info.Pausetimeout)
								{
									// Same choice as for resuming: the per-set
									// "Resource-pre-<name>.bat" is used if it exists, otherwise
									// ResourcePRE_BACKUP_BATCH_FILE, and a zero-length file is
									// skipped. The batch file runs before PauseBackup is called.
									if (File.Exists(AppendBS(gsClientPath) + "Resource-pre-" +
										BackupSet_Info.BackupSetName.ToString() + ".bat"))
									{
										PreBatchFileSize = new FileInfo(
											AppendBS(gsClientPath) + "Resource-pre-" +
											BackupSet_Info.BackupSetName.ToString() + ".bat").Length;
										if (PreBatchFileSize > 0)
										{
											PROCWAITEXCECUTION(AppendBS(gsClientPath) + "Resource-pre-" +
												BackupSet_Info.BackupSetName.ToString() + ".bat");
										}
									}
									else if (File.Exists(AppendBS(gsClientPath) + ResourcePRE_BACKUP_BATCH_FILE))
									{
										PreBatchFileSize = new FileInfo(
											AppendBS(gsClientPath) + ResourcePRE_BACKUP_BATCH_FILE).Length;
										if (PreBatchFileSize > 0)
										{
											PROCWAITEXCECUTION
												(AppendBS(gsClientPath) + ResourcePRE_BACKUP_BATCH_FILE);
										}
									}

									// Set before anything else can fail, so the following calls
									// take the resume-watching path.
									resume = true;

									// Each resource that is over its threshold gets a highlighted
									// heading and two log entries, one with 0,0 and one with 0,1
									// as the last number arguments.
									if (BackupSetUp_INI_Info.Memorythreshold > 0)
									{
										if (pboverallmemory.Value >= BackupSetUp_INI_Info.Memorythreshold)
										{
											lblmemmoryusage.ForeColor = colors.MEMORY_USAGE_COLOR_RGB;
											log.WriteLog("Backup Paused Memory Threshold Limit Exceeded - " +
												BackupSetUp_INI_Info.Memorythreshold.ToString() + "%", 0, 0, "");
											log.WriteLog("Backup Paused Memory Threshold Limit Exceeded - " +
												BackupSetUp_INI_Info.Memorythreshold.ToString() + "%", 0, 1, "");
										}
									}
									if (BackupSetUp_INI_Info.Cputhreshold > 0)
									{
										if (pboverallcpu.Value >= BackupSetUp_INI_Info.Cputhreshold)
										{
											lblcpuusage.ForeColor = colors.MEMORY_USAGE_COLOR_RGB;
											log.WriteLog("Backup Paused, CPU Threshold Limit Exceeded - " +
												BackupSetUp_INI_Info.Cputhreshold.ToString() + "%", 0, 0, "");
											log.WriteLog("Backup Paused, CPU Threshold Limit Exceeded - " +
												BackupSetUp_INI_Info.Cputhreshold.ToString() + "%", 0, 1, "");
										}
									}
									// Only one report is produced: MemoryReport when memory is
									// over its threshold, otherwise Cpuutilization, so memory wins
									// when both are over.
									PauseBackup("Pause");
									if ((pboverallmemory.Value >= BackupSetUp_INI_Info.Memorythreshold) &&
										(BackupSetUp_INI_Info.Memorythreshold > 0))
									{
										MemoryReport();
									}
									else if ((pboverallcpu.Value >= BackupSetUp_INI_Info.Cputhreshold) &&
										(BackupSetUp_INI_Info.Cputhreshold > 0))
									{
										Cpuutilization();
									}

									// Expanded layout: 650x715 window, list panel shown, controls
									// moved down by about 96 pixels, and the resource panel grown
									// from 168 to 259 high. The compact values restored on resume
									// must stay in step with these.
									tblpnlmemorylst.Visible = true;
									Size = new Size(650, 715);
									pnlMain.Size = new Size(642, 708);
									lblLine3.Location = new Point(10, 644);
									chkCloseBackupFinish.Location = new Point(9, 656);
									StatuslblBackup.Location = new Point(7, 687);

									switch (RKey.strCulture)
									{
										case "English US":
											StatuslblTime.Location = new Point(514, 687);
											break;

										case "French (Canadian)":
											StatuslblTime.Location = new Point(491, 687);
											break;

										case "German":
											StatuslblTime.Location = new Point(495, 687);
											break;

										case "Hungarian":
											StatuslblTime.Location = new Point(527, 687);
											break;

										case "Italian":
											StatuslblTime.Location = new Point(502, 687);
											break;

										case "Portuguese":
											StatuslblTime.Location = new Point(484, 687);
											break;

										case "Spanish (Spanish)":
											StatuslblTime.Location = new Point(484, 687);
											break;

										case "Swedish":
											StatuslblTime.Location = new Point(508, 687);
											break;
									}

									pnlresourcemonitor.Size = new Size(639, 259);
									// Reset so that a later pause needs a new, full Pausetimeout
									// of continuous over-threshold samples.
									if (PauseTimeoutCounter.IsRunning)
									{
										PauseTimeoutCounter.Reset();
									}
								}
							}
							else
							{
								// Both values are below their thresholds before the timeout ran
								// out. Resetting means the time over the threshold must be
								// continuous, not added up across separate spikes.
								PauseTimeoutCounter.Reset();
							}
						}
						else if ((BackupSetUp_INI_Info.Memorythreshold > 0) &&
							(pboverallmemory.Value >= BackupSetUp_INI_Info.Memorythreshold))
						{
							// Memory-only case, reached only when CPU is unwatched, since both-set
							// is handled above. It uses the same PauseTimeoutCounter timing and
							// the same pause steps as the branch above, comparing only overall
							// memory.
							if (!PauseTimeoutCounter.IsRunning)
							{
								PauseTimeoutCounter.Start();
							}
							if (PauseTimeoutCounter.Elapsed.TotalSeconds >= BackupSetUp_INI_Info.Pausetimeout)
							{
								if (File.Exists(AppendBS(gsClientPath) + "Resource-pre-" +
									BackupSet_Info.BackupSetName.ToString() + ".bat"))
								{
									PreBatchFileSize = new FileInfo(
										AppendBS(gsClientPath) + "Resource-pre-" +
										BackupSet_Info.BackupSetName.ToString() + ".bat").Length;
									if (PreBatchFileSize > 0)
									{
										PROCWAITEXCECUTION(AppendBS(gsClientPath) + "Resource-pre-" +
											BackupSet_Info.BackupSetName.ToString() + ".bat");
									}
								}
								else if (File.Exists(AppendBS(gsClientPath) + ResourcePRE_BACKUP_BATCH_FILE))
								{
									PreBatchFileSize = new FileInfo(
										AppendBS(gsClientPath) + ResourcePRE_BACKUP_BATCH_FILE).Length;
									if (PreBatchFileSize > 0)
									{
										PROCWAITEXCECUTION
											(AppendBS(gsClientPath) + ResourcePRE_BACKUP_BATCH_FILE);
									}
								}

								resume = true;

								if (BackupSetUp_INI_Info.Memorythreshold > 0)
								{
									if (pboverallmemory.Value >= BackupSetUp_INI_Info.Memorythreshold)
									{
										lblmemmoryusage.ForeColor = colors.MEMORY_USAGE_COLOR_RGB;
										log.WriteLog("Backup Paused Memory Threshold Limit Exceeded - " +
											BackupSetUp_INI_Info.Memorythreshold.ToString() + "%", 0, 0, "");
										log.WriteLog("Backup Paused Memory Threshold Limit Exceeded - " +
											BackupSetUp_INI_Info.Memorythreshold.ToString() + "%", 0, 1, "");
									}
								}
								if (BackupSetUp_INI_Info.Cputhreshold > 0)
								{
									if (pboverallcpu.Value >= BackupSetUp_INI_Info.Cputhreshold)
									{
										lblcpuusage.ForeColor = colors.MEMORY_USAGE_COLOR_RGB;
										log.WriteLog("Backup Paused, CPU Threshold Limit Exceeded - " +
											BackupSetUp_INI_Info.Cputhreshold.ToString() + "%", 0, 0, "");
										log.WriteLog("Backup Paused, CPU Threshold Limit Exceeded - " +
											BackupSetUp_INI_Info.Cputhreshold.ToString() + "%", 0, 1, "");
									}
								}

								PauseBackup("Pause");
								if ((pboverallmemory.Value >= BackupSetUp_INI_Info.Memorythreshold) &&
									(BackupSetUp_INI_Info.Memorythreshold > 0))
								{
									MemoryReport();
								}
								else if ((pboverallcpu.Value >= BackupSetUp_INI_Info.Cputhreshold) &&
									(BackupSetUp_INI_Info.Cputhreshold > 0))
								{
									Cpuutilization();
								}
								tblpnlmemorylst.Visible = true;
								Size = new Size(650, 715);
								pnlMain.Size = new Size(642, 708);
								lblLine3.Location = new Point(10, 644);
								chkCloseBackupFinish.Location = new Point(9, 656);
								StatuslblBackup.Location = new Point(7, 687);

								switch (RKey.strCulture)
								{
									case "English US":
										StatuslblTime.Location = new Point(514, 687);
										break;

									case "French (Canadian)":
										StatuslblTime.Location = new Point(491, 687);
										break;

									case "German":
										StatuslblTime.Location = new Point(495, 687);
										break;

									case "Hungarian":
										StatuslblTime.Location = new Point(527, 687);
										break;

									case "Italian":
										StatuslblTime.Location = new Point(502, 687);
										break;

									case "Portuguese":
										StatuslblTime.Location = new Point(484, 687);
										break;

									case "Spanish (Spanish)":
										StatuslblTime.Location = new Point(484, 687);
										break;

									case "Swedish":
										StatuslblTime.Location = new Point(508, 687);
										break;
								}
								pnlresourcemonitor.Size = new Size(639, 259);
								if (PauseTimeoutCounter.IsRunning)
								{
									PauseTimeoutCounter.Reset();
								}
							}
						}
						else if ((BackupSetUp_INI_Info.Cputhreshold > 0) &&
								   (pboverallcpu.Value >= BackupSetUp_INI_Info.Cputhreshold))
						{
							// CPU-only case, reached when memory is unwatched or below its
							// threshold. It uses the same timing and pause steps, comparing only
							// overall CPU.
							if (!PauseTimeoutCounter.IsRunning)
							{
								PauseTimeoutCounter.Start();
							}
							if (PauseTimeoutCounter.Elapsed.TotalSeconds >= BackupSetUp_INI_Info.Pausetimeout)
							{
								if (File.Exists
										(AppendBS(gsClientPath) + "Resource-pre-" +
										BackupSet_Info.BackupSetName.ToString() + ".bat"))
								{
									PreBatchFileSize = new FileInfo(
										AppendBS(gsClientPath) + "Resource-pre-" +
										BackupSet_Info.BackupSetName.ToString() + ".bat").Length;
									if (PreBatchFileSize > 0)
									{
										PROCWAITEXCECUTION(AppendBS(gsClientPath) + "Resource-pre-" +
											BackupSet_Info.BackupSetName.ToString() + ".bat");
									}
								}
								else if (File.Exists(AppendBS(gsClientPath) + ResourcePRE_BACKUP_BATCH_FILE))
								{
									PreBatchFileSize = new FileInfo(
										AppendBS(gsClientPath) + ResourcePRE_BACKUP_BATCH_FILE).Length;
									if (PreBatchFileSize > 0)
									{
										PROCWAITEXCECUTION
											(AppendBS(gsClientPath) + ResourcePRE_BACKUP_BATCH_FILE);
									}
								}

								resume = true;

								if (BackupSetUp_INI_Info.Memorythreshold > 0)
								{
									if (pboverallmemory.Value >= BackupSetUp_INI_Info.Memorythreshold)
									{
										lblmemmoryusage.ForeColor = colors.MEMORY_USAGE_COLOR_RGB;
										log.WriteLog("Backup Paused, Memory Threshold Limit Exceeded - " +
											BackupSetUp_INI_Info.Memorythreshold.ToString() + "%", 0, 0, "");
										log.WriteLog("Backup Paused, Memory Threshold Limit Exceeded - " +
											BackupSetUp_INI_Info.Memorythreshold.ToString() + "%", 0, 1, "");
									}
								}
								if (BackupSetUp_INI_Info.Cputhreshold > 0)
								{
									if (pboverallcpu.Value >= BackupSetUp_INI_Info.Cputhreshold)
									{
										lblcpuusage.ForeColor = colors.MEMORY_USAGE_COLOR_RGB;
										log.WriteLog("Backup Paused, CPU Threshold Limit Exceeded - " +
											BackupSetUp_INI_Info.Cputhreshold.ToString() + "%", 0, 0, "");
										log.WriteLog("Backup Paused, CPU Threshold Limit Exceeded - " +
											BackupSetUp_INI_Info.Cputhreshold.ToString() + "%", 0, 1, "");
									}
								}
								PauseBackup("Pause");
								if ((pboverallmemory.Value >= BackupSetUp_INI_Info.Memorythreshold) &&
									(BackupSetUp_INI_Info.Memorythreshold > 0))
								{
									MemoryReport();
								}
								else if ((pboverallcpu.Value >= BackupSetUp_INI_Info.Cputhreshold) &&
									(BackupSetUp_INI_Info.Cputhreshold > 0))
								{
									Cpuutilization();
								}
								tblpnlmemorylst.Visible = true;
								Size = new Size(650, 715);
								pnlMain.Size = new Size(642, 708);
								lblLine3.Location = new Point(10, 644);
								chkCloseBackupFinish.Location = new Point(9, 656);
								StatuslblBackup.Location = new Point(7, 687);

								switch (RKey.strCulture)
								{
									case "English US":
										StatuslblTime.Location = new Point(514, 687);
										break;

									case "French (Canadian)":
										StatuslblTime.Location = new Point(491, 687);
										break;

									case "German":
										StatuslblTime.Location = new Point(495, 687);
										break;

									case "Hungarian":
										StatuslblTime.Location = new Point(527, 687);
										break;

									case "Italian":
										StatuslblTime.Location = new Point(502, 687);
										break;

									case "Portuguese":
										StatuslblTime.Location = new Point(484, 687);
										break;

									case "Spanish (Spanish)":
										StatuslblTime.Location = new Point(484, 687);
										break;

									case "Swedish":
										StatuslblTime.Location = new Point(508, 687);
										break;
								}
								pnlresourcemonitor.Size = new Size(639, 259);
								if (PauseTimeoutCounter.IsRunning)
								{
									PauseTimeoutCounter.Reset();
								}
							}
						}
						else
						{
							// No watched resource is over its threshold, so any partly run pause
							// timing is dropped.
							PauseTimeoutCounter.Reset();
						}
					}
					else
					{
						// The backup is paused, so the report is rebuilt on every call and the
						// list stays current. Memory again takes precedence over CPU.
						if ((pboverallmemory.Value >= BackupSetUp_INI_Info.Memorythreshold) &&
							(BackupSetUp_INI_Info.Memorythreshold > 0))
						{
							MemoryReport();
						}
						else if ((pboverallcpu.Value >= BackupSetUp_INI_Info.Cputhreshold) &&
							(BackupSetUp_INI_Info.Cputhreshold > 0))
						{
							Cpuutilization();
						}
						// Any pause timing left over is cleared while paused, so timing after a
						// resume starts fresh.
						if (PauseTimeoutCounter.IsRunning)
						{
							PauseTimeoutCounter.Reset();
						}

						// With both thresholds set, resuming needs both overall values below their
						// limits at the same time, timed by ResumeTimeoutCounter1. The CPU-only
						// and memory-only cases use counters 2 and 3, so each case keeps its own
						// elapsed time.
						if ((BackupSetUp_INI_Info.Memorythreshold > 0) && (BackupSetUp_INI_Info.Cputhreshold > 0))
						{
							if ((pboverallmemory.Value < BackupSetUp_INI_Info.Memorythreshold) &&
								(pboverallcpu.Value < BackupSetUp_INI_Info.Cputhreshold))
							{
								if (!ResumeTimeoutCounter1.IsRunning)
								{
									ResumeTimeoutCounter1.Start();
								}
								// With Resumetimeout 60, the resume happens on the first call at
								// least 60 seconds after usage first dropped below, provided no
								// sample in between went back over.
								if (ResumeTimeoutCounter1.Elapsed.TotalSeconds >= BackupSetUp_INI_Info.Resumetimeout)
								{
									if (File.Exists(AppendBS(gsClientPath) + "Resource-post-" +
										BackupSet_Info.BackupSetName.ToString() + ".bat"))
									{
										PreBatchFileSize = new FileInfo(
											AppendBS(gsClientPath) + "Resource-post-" +
											BackupSet_Info.BackupSetName.ToString() + ".bat").Length;
										if (PreBatchFileSize > 0)
										{
											PROCWAITEXCECUTION(AppendBS(gsClientPath) + "Resource-post-" +
												BackupSet_Info.BackupSetName.ToString() + ".bat");
										}
									}
									else if (File.Exists(AppendBS(gsClientPath) + ResourcePOST_BACKUP_BATCH_FILE))
									{
										PreBatchFileSize = new FileInfo(
											AppendBS(gsClientPath) + ResourcePOST_BACKUP_BATCH_FILE).Length;
										if (PreBatchFileSize > 0)
										{
											PROCWAITEXCECUTION
												(AppendBS(gsClientPath) + ResourcePOST_BACKUP_BATCH_FILE);
										}
									}

									// Headings are reset only for resources now under their
									// limits. In this both-set branch that is always both, because
									// of the condition above.
									if (pboverallmemory.Value < BackupSetUp_INI_Info.Memorythreshold)
									{
										lblmemmoryusage.ForeColor = colors.BACK_COLOR_BLACK;
									}
									if (pboverallcpu.Value < BackupSetUp_INI_Info.Cputhreshold)
									{
										lblcpuusage.ForeColor = colors.BACK_COLOR_BLACK;
									}
									// The resume stopwatch is reset before the flag changes, so
									// the next pause-and-resume cycle times from zero.
									ResumeTimeoutCounter1.Reset();
									resume = false;
									PauseBackup("Resume");
									log.WriteLog("Backup Resumed -System Resource Under Threshold Limit.", LOG0, SESSION_LOG, "");
									log.WriteLog("Backup Resumed -System Resource Under Threshold Limit.", LOG0, BACKUP_LOG, "");
									Size = new Size(650, 625);
									pnlMain.Size = new Size(642, 618);
									pnlresourcemonitor.Size = new Size(639, 168);
									tblpnlmemorylst.Visible = false;
									lblLine3.Location = new Point(10, 551);
									chkCloseBackupFinish.Location = new Point(9, 560);
									StatuslblBackup.Location = new Point(7, 591);

									switch (RKey.strCulture)
									{
										case "English US":
											StatuslblTime.Location = new Point(514, 591);
											break;

										case "French (Canadian)":
											StatuslblTime.Location = new Point(491, 591);
											break;

										case "German":
											StatuslblTime.Location = new Point(495, 591);
											break;

										case "Hungarian":
											StatuslblTime.Location = new Point(527, 591);
											break;

										case "Italian":
											StatuslblTime.Location = new Point(502, 591);
											break;

										case "Portuguese":
											StatuslblTime.Location = new Point(484, 591);
											break;

										case "Spanish (Spanish)":
											StatuslblTime.Location = new Point(484, 591);
											break;

										case "Swedish":
											StatuslblTime.Location = new Point(508, 591);
											break;
									}
								}
							}
							else
							{
								// One sample at or above a threshold restarts the resume wait from
								// zero on a later call.
								if (ResumeTimeoutCounter1.IsRunning)
								{
									ResumeTimeoutCounter1.Reset();
								}
							}
						}
						else if ((BackupSetUp_INI_Info.Memorythreshold == 0) &&
								 (BackupSetUp_INI_Info.Cputhreshold > 0))
						{
							// CPU-only resume: only overall CPU must stay below Cputhreshold for
							// Resumetimeout seconds, timed by ResumeTimeoutCounter2. The resume
							// steps match the both-set branch.
							if (pboverallcpu.Value < BackupSetUp_INI_Info.Cputhreshold)
							{
								if (!ResumeTimeoutCounter2.IsRunning)
								{
									ResumeTimeoutCounter2.Start();
								}
								if (ResumeTimeoutCounter2.Elapsed.TotalSeconds >= BackupSetUp_INI_Info.Resumetimeout)
								{
									if (File.Exists(AppendBS(gsClientPath) + "Resource-post-" +
										BackupSet_Info.BackupSetName.ToString() + ".bat"))
									{
										PreBatchFileSize = new FileInfo(
											AppendBS(gsClientPath) + "Resource-post-" +
											BackupSet_Info.BackupSetName.ToString() + ".bat").Length;
										if (PreBatchFileSize > 0)
										{
											PROCWAITEXCECUTION(AppendBS(gsClientPath) + "Resource-post-" +
												BackupSet_Info.BackupSetName.ToString() + ".bat");
										}
									}
									else if (File.Exists(AppendBS(gsClientPath) + ResourcePOST_BACKUP_BATCH_FILE))
									{
										PreBatchFileSize = new FileInfo(
											AppendBS(gsClientPath) + ResourcePOST_BACKUP_BATCH_FILE).Length;
										if (PreBatchFileSize > 0)
										{
											PROCWAITEXCECUTION
												(AppendBS(gsClientPath) + ResourcePOST_BACKUP_BATCH_FILE);
										}
									}

									if (pboverallmemory.Value < BackupSetUp_INI_Info.Memorythreshold)
									{
										lblmemmoryusage.ForeColor = colors.BACK_COLOR_BLACK;
									}
									if (pboverallcpu.Value < BackupSetUp_INI_Info.Cputhreshold)
									{
										lblcpuusage.ForeColor = colors.BACK_COLOR_BLACK;
									}
									// Reset here so that a later resume in CPU-only mode waits the
									// full Resumetimeout again.
									ResumeTimeoutCounter2.Reset();
									resume = false;
									PauseBackup("Resume");
									log.WriteLog("Backup Resumed -System Resource Under Threshold Limit.", LOG0, SESSION_LOG, "");
									log.WriteLog("Backup Resumed -System Resource Under Threshold Limit.", LOG0, BACKUP_LOG, "");
									Size = new Size(650, 625);
									pnlMain.Size = new Size(642, 618);
									pnlresourcemonitor.Size = new Size(639, 168);
									tblpnlmemorylst.Visible = false;
									lblLine3.Location = new Point(10, 551);
									chkCloseBackupFinish.Location = new Point(9, 560);
									StatuslblBackup.Location = new Point(7, 591);

									switch (RKey.strCulture)
									{
										case "English US":
											StatuslblTime.Location = new Point(514, 591);
											break;

										case "French (Canadian)":
											StatuslblTime.Location = new Point(491, 591);
											break;

										case "German":
											StatuslblTime.Location = new Point(495, 591);
											break;

										case "Hungarian":
											StatuslblTime.Location = new Point(527, 591);
											break;

										case "Italian":
											StatuslblTime.Location = new Point(502, 591);
											break;

										case "Portuguese":
											StatuslblTime.Location = new Point(484, 591);
											break;

										case "Spanish (Spanish)":
											StatuslblTime.Location = new Point(484, 591);
											break;

										case "Swedish":
											StatuslblTime.Location = new Point(508, 591);
											break;
									}
								}
							}
							else
							{
								// CPU is back at or above the limit, so the resume wait starts
								// over.
								if (ResumeTimeoutCounter2.IsRunning)
								{
									ResumeTimeoutCounter2.Reset();
								}
							}
						}
						else if ((BackupSetUp_INI_Info.Cputhreshold == 0) &&
								 (BackupSetUp_INI_Info.Memorythreshold > 0))
						{
							// Memory-only resume: only overall memory must stay below
							// Memorythreshold, timed by ResumeTimeoutCounter3. The CPU heading is
							// already kept black by the CPU-unwatched block above.
							if (pboverallmemory.Value < BackupSetUp_INI_Info.Memorythreshold)
							{
								if (!ResumeTimeoutCounter3.IsRunning)
								{
									ResumeTimeoutCounter3.Start();
								}
								if (ResumeTimeoutCounter3.Elapsed.TotalSeconds >= BackupSetUp_INI_Info.Resumetimeout)
								{
									if (File.Exists(AppendBS(gsClientPath) + "Resource-post-" +
										BackupSet_Info.BackupSetName.ToString() + ".bat"))
									{
										PreBatchFileSize = new FileInfo(
											AppendBS(gsClientPath) + "Resource-post-" +
											BackupSet_Info.BackupSetName.ToString() + ".bat").Length;
										if (PreBatchFileSize > 0)
										{
											PROCWAITEXCECUTION(AppendBS(gsClientPath) + "Resource-post-" +
												BackupSet_Info.BackupSetName.ToString() + ".bat");
										}
									}
									else if (File.Exists(AppendBS(gsClientPath) + ResourcePOST_BACKUP_BATCH_FILE))
									{
										PreBatchFileSize = new FileInfo(
											AppendBS(gsClientPath) + ResourcePOST_BACKUP_BATCH_FILE).Length;
										if (PreBatchFileSize > 0)
										{
											PROCWAITEXCECUTION
												(AppendBS(gsClientPath) + ResourcePOST_BACKUP_BATCH_FILE);
										}
									}

									if (pboverallmemory.Value < BackupSetUp_INI_Info.Memorythreshold)
									{
										lblmemmoryusage.ForeColor = colors.BACK_COLOR_BLACK;
									}
									if (pboverallcpu.Value < BackupSetUp_INI_Info.Cputhreshold)
									{
										lblcpuusage.ForeColor = colors.BACK_COLOR_BLACK;
									}
									// Reset here so that a later resume in memory-only mode waits
									// the full Resumetimeout again.
									ResumeTimeoutCounter3.Reset();
									resume = false;
									PauseBackup("Resume");
									log.WriteLog("Backup Resumed -System Resource Under Threshold Limit.", LOG0, SESSION_LOG, "");
									log.WriteLog("Backup Resumed -System Resource Under Threshold Limit.", LOG0, BACKUP_LOG, "");
									Size = new Size(650, 625);
									pnlMain.Size = new Size(642, 618);
									pnlresourcemonitor.Size = new Size(639, 168);
									tblpnlmemorylst.Visible = false;
									lblLine3.Location = new Point(10, 551);
									chkCloseBackupFinish.Location = new Point(9, 560);
									StatuslblBackup.Location = new Point(7, 591);

									switch (RKey.strCulture)
									{
										case "English US":
											StatuslblTime.Location = new Point(514, 591);
											break;

										case "French (Canadian)":
											StatuslblTime.Location = new Point(491, 591);
											break;

										case "German":
											StatuslblTime.Location = new Point(495, 591);
											break;

										case "Hungarian":
											StatuslblTime.Location = new Point(527, 591);
											break;

										case "Italian":
											StatuslblTime.Location = new Point(502, 591);
											break;

										case "Portuguese":
											StatuslblTime.Location = new Point(484, 591);
											break;

										case "Spanish (Spanish)":
											StatuslblTime.Location = new Point(484, 591);
											break;

										case "Swedish":
											StatuslblTime.Location = new Point(508, 591);
											break;
									}
								}
							}
							else
							{
								// Memory is back at or above the limit, so the resume wait starts
								// over.
								if (ResumeTimeoutCounter3.IsRunning)
								{
									ResumeTimeoutCounter3.Reset();
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				// The exception is logged to the session log with the "S" marker and not rethrown.
				// Anything changed before the failure, such as the resume flag or a running
				// timeout stopwatch, stays as it is for the next call.
				myStopWatch.Stop();
				log.WriteLog("Error(PerfomanceMonitor) - " + ex.Message, LOG0, SESSION_LOG, "S");
			}
			finally
			{
				// Runs on both the normal path and the error path. Stopping an already stopped
				// stopwatch has no effect, and Reset sets its elapsed time back to zero.
				myStopWatch.Stop();
				myStopWatch.Reset();
			}
		}
	}
}
