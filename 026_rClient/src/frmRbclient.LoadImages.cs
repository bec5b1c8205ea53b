/*
 * Assigns the window icon, the picture box icon and the images of the top tool strip and the
 * vertical menu, preferring SVG artwork and falling back to PNG and ICO files. LoadImages_New runs
 * a loop of at most two passes. When Global.bOverrideSVGImages is false, the first pass converts
 * SVG files through SVGParser; any exception that escapes it is logged and starts a second pass
 * that loads raster files with Image.FromFile. When the flag is true, raster loading runs from the
 * first pass. The custom icon comes from the Global.ClientDB folder, and the toolbar and menu
 * images come from the images folder under Application.StartupPath.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using RBCommon;

namespace rClient
{
    public partial class frmRbclient : Form
    {
        /// <summary>
        /// Failures never reach the caller: every exception is either swallowed or written through
        /// Logs.WriteLog. Controls assigned before a failure keep the image they already got. After
        /// a failed SVG pass, the raster pass reassigns every toolbar and menu image in its list.
        /// </summary>
        private void LoadImages_New()
        {
            // Pass counter: 0 for the first attempt and 1 for the single retry set by the outer
            // catch. It picks between the SVG branch and the raster branch only when the override
            // flag is false.
            int i = 0;

            //To avoid 'System.ArgumentException' (image file is not in correct format or is corrupted), added To check SVG first!
            while (true)
            {
                // Any exception from either branch lands in the catch below, which decides whether
                // to retry. The only exceptions that don't are those caught by the inner try
                // blocks.
                try
                {
                    // With the flag false, the pass counter selects SVG files (i == 0) or raster
                    // files (i == 1). With the flag true, the raster branch further down runs on
                    // every pass regardless of i.
                    if (Global.bOverrideSVGImages == false)
                    {
                        // SVG pass. Order matters here: SVGParser.MaximumSize is reset before each
                        // group of GetBitmapFromSVG calls, so each group is converted with the
                        // size of the control it is meant for.
                        if (i == 0)
                        {
                            // rbicon.svg takes precedence over rbicon.ico. If neither file exists
                            // in the ClientDB folder, the window icon and pictureBoxIcon are left
                            // as they were.
                            if (System.IO.File.Exists(Common.AppendBS(Global.ClientDB) + "rbicon.svg") == true)
                            {
                                // The window icon is converted with the form's current Icon size
                                // as the bound. The picture box copy is converted again a few
                                // lines down with the picture box size, so the same file is parsed
                                // twice at two sizes.
                                SVGParser.MaximumSize = new Size(Icon.Width, Icon.Height);
                                System.Drawing.Image imageIcon;
                                System.Drawing.Bitmap bitmapIcon;
                                imageIcon = SVGParser.GetBitmapFromSVG(Common.AppendBS(Global.ClientDB) + "rbicon.svg");
                                // The converted image is copied into a Bitmap so GetHicon can
                                // produce a native icon handle, which Icon.FromHandle then wraps
                                // as the form icon.
                                bitmapIcon = new System.Drawing.Bitmap(imageIcon);
                                Icon = System.Drawing.Icon.FromHandle(bitmapIcon.GetHicon());
                                SVGParser.MaximumSize = new Size(pictureBoxIcon.Width, pictureBoxIcon.Height);
                                pictureBoxIcon.Image = SVGParser.GetBitmapFromSVG(Common.AppendBS(Global.ClientDB) + "rbicon.svg");
                            }
                            else if (System.IO.File.Exists(Common.AppendBS(Global.ClientDB) + "rbicon.ico") == true)
                            {
                                // The ICO file is opened as an Icon with width cCaption and height
                                // 32, then turned into a Bitmap through its handle. Image.FromFile
                                // would instead keep the file open for the life of the image.
                                pictureBoxIcon.Image = Bitmap.FromHicon(new Icon(Common.AppendBS(Global.ClientDB) + "rbicon.ico", new Size(cCaption, 32)).Handle); //new code with no lock
                                Icon oImage;
                                // A second Icon is built from the same file for the window icon,
                                // this time without a requested size.
                                oImage = new Icon(Common.AppendBS(Global.ClientDB) + "rbicon.ico");
                                Icon = oImage;
                            }

                            // The three toolbar SVG buttons use toolStripTop.ImageScalingSize as
                            // their bound, so resizing that strip's scaling size changes how these
                            // images are converted.
                            SVGParser.MaximumSize = new Size(toolStripTop.ImageScalingSize.Width, toolStripTop.ImageScalingSize.Height);
                            ToolStripbtnNewSet.Image = SVGParser.GetBitmapFromSVG(Application.StartupPath + @"\images\new_backupset.svg");
                            ToolStripbtnSave.Image = SVGParser.GetBitmapFromSVG(Application.StartupPath + @"\images\save_backupset.svg");
                            ToolStripbtnPreferences.Image = SVGParser.GetBitmapFromSVG(Application.StartupPath + @"\images\preferences.svg");
                            // Inner try: a missing or unreadable eh_warn.svg leaves picBoxEH_Alert
                            // without an image but does not abort the SVG pass. This file alone
                            // never forces the switch to raster files.
                            try
                            {
                                SVGParser.MaximumSize = new Size(picBoxEH_Alert.Width, picBoxEH_Alert.Height);
                                picBoxEH_Alert.Image = SVGParser.GetBitmapFromSVG(Application.StartupPath + @"\images\eh_warn.svg");
                            }
                            catch (Exception ex)
                            {

                            }
                            // These seven buttons use raster files even in the SVG pass, loaded
                            // through ImageFromFile. The raster pass loads the same seven files
                            // with Image.FromFile.
                            ToolStripbtnViewDetails.Image = ImageFromFile(Application.StartupPath + @"\images\viewdetails.png");
                            ToolStripbtnInclude.Image = ImageFromFile(Application.StartupPath + @"\images\includefiles.ico");
                            ToolStripbtnExclude.Image = ImageFromFile(Application.StartupPath + @"\images\excludefiles.ico");
                            ToolStripbtnClear.Image = ImageFromFile(Application.StartupPath + @"\images\clearselection.ico");
                            ToolStripbtnBack.Image = ImageFromFile(Application.StartupPath + @"\images\gobacknavigator.png");
                            ToolStripbtnIncludePermission.Image = ImageFromFile(Application.StartupPath + @"\images\permission.png");
                            ToolStripbtnRefresh.Image = ImageFromFile(Application.StartupPath + @"\images\refresh.png");

                            // The bound is set again because menu images use
                            // menuStripVertical.ImageScalingSize, which can differ from the
                            // toolbar's. That is why new_backupset.svg, save_backupset.svg and
                            // preferences.svg are converted a second time below.
                            SVGParser.MaximumSize = new Size(menuStripVertical.ImageScalingSize.Width, menuStripVertical.ImageScalingSize.Height);

                            // Every menu item gets the result of its own GetBitmapFromSVG call.
                            // Items that share a file, such as mnuCloudServicesOptions,
                            // mnuOneDrive and mnuOneDriveOptions with cloudmirror.svg, each
                            // trigger a separate conversion.
                            mnuSetMenu.Image = SVGParser.GetBitmapFromSVG(Application.StartupPath + @"\images\backupset.svg");
                            mnuNewSet.Image = SVGParser.GetBitmapFromSVG(Application.StartupPath + @"\images\new_backupset.svg");
                            mnuSaveSet.Image = SVGParser.GetBitmapFromSVG(Application.StartupPath + @"\images\save_backupset.svg");
                            mnuRenameSet.Image = SVGParser.GetBitmapFromSVG(Application.StartupPath + @"\images\rename_backupset.svg");
                            mnuDeleteSet.Image = SVGParser.GetBitmapFromSVG(Application.StartupPath + @"\images\delete_backupset.svg");
                            mnuAutoSelect.Image = SVGParser.GetBitmapFromSVG(Application.StartupPath + @"\images\schedule_backupset.svg");
                            mnuSchedule.Image = SVGParser.GetBitmapFromSVG(Application.StartupPath + @"\images\schedule.svg");
                            mnuAutoSelectToggle.Image = SVGParser.GetBitmapFromSVG(Application.StartupPath + @"\images\autoselect.svg");
                            mnuGlobalFilter.Image = SVGParser.GetBitmapFromSVG(Application.StartupPath + @"\images\rename_backupset.svg");
                            mnuRunMenu.Image = SVGParser.GetBitmapFromSVG(Application.StartupPath + @"\images\run_backupset.svg");
                            mnuRunNow.Image = SVGParser.GetBitmapFromSVG(Application.StartupPath + @"\images\runnow.svg");
                            mnuLocal.Image = SVGParser.GetBitmapFromSVG(Application.StartupPath + @"\images\copytodisk.svg");
                            mnuCancelLast.Image = SVGParser.GetBitmapFromSVG(Application.StartupPath + @"\images\cancel_backupset.svg");
                            mnuResumeLast.Image = SVGParser.GetBitmapFromSVG(Application.StartupPath + @"\images\resume_backupset.svg");
                            mnuSynch.Image = SVGParser.GetBitmapFromSVG(Application.StartupPath + @"\images\sync.svg");
                            mnuTC2.Image = SVGParser.GetBitmapFromSVG(Application.StartupPath + @"\images\test_connection.svg");
                            mnuScheduler.Image = SVGParser.GetBitmapFromSVG(Application.StartupPath + @"\images\configuration.svg");
                            mnuPreferences.Image = SVGParser.GetBitmapFromSVG(Application.StartupPath + @"\images\preferences.svg");
                            mnuCloudServicesOptions.Image = SVGParser.GetBitmapFromSVG(Application.StartupPath + @"\images\cloudmirror.svg");
                            mnuConvertDB.Image = SVGParser.GetBitmapFromSVG(Application.StartupPath + @"\images\sql.svg");
                            mnuLocalMirror.Image = SVGParser.GetBitmapFromSVG(Application.StartupPath + @"\images\localmirror.svg");
                            mnuOneDrive.Image = SVGParser.GetBitmapFromSVG(Application.StartupPath + @"\images\cloudmirror.svg");
                            mnuOneDriveOptions.Image = SVGParser.GetBitmapFromSVG(Application.StartupPath + @"\images\cloudmirror.svg");
                            mnuChangeKey.Image = SVGParser.GetBitmapFromSVG(Application.StartupPath + @"\images\printrecovery.svg");
                            mnuDelete.Image = SVGParser.GetBitmapFromSVG(Application.StartupPath + @"\images\deletefromserver.svg");
                            mnuSendDiagnostics.Image = SVGParser.GetBitmapFromSVG(Application.StartupPath + @"\images\senddiag.svg");
                            mnuSelectRestore.Image = SVGParser.GetBitmapFromSVG(Application.StartupPath + @"\images\restore.svg");
                            mnuSelectiveRestore.Image = SVGParser.GetBitmapFromSVG(Application.StartupPath + @"\images\restoreselective.svg");
                            mnuRestoreAll.Image = SVGParser.GetBitmapFromSVG(Application.StartupPath + @"\images\restoreall.svg");
                            mnuView.Image = SVGParser.GetBitmapFromSVG(Application.StartupPath + @"\images\log.svg");
                            mnuHelpMenu.Image = SVGParser.GetBitmapFromSVG(Application.StartupPath + @"\images\info.svg");
                            mnuExit.Image = SVGParser.GetBitmapFromSVG(Application.StartupPath + @"\images\exit.svg");
                            networkDrivesToolStripMenuItem.Image = SVGParser.GetBitmapFromSVG(Application.StartupPath + @"\images\networkdrives.svg");
                            // An exception at any SVG call above, except inside the eh_warn block,
                            // skips the remaining items and sends control to the outer catch and
                            // the retry.
                            mnuSimple.Image = SVGParser.GetBitmapFromSVG(Application.StartupPath + @"\images\simpleui.svg");

                        }
                        else
                        {
                            // Raster pass, reached only as the retry after a failed SVG pass. The
                            // numbered log markers trace progress, so the last marker written
                            // shows the step at which loading stopped.
                            Logs.WriteLog("(LoadImages() - 1 :", 0, 0);
                            // Only the ICO file is consulted here and rbicon.svg is ignored.
                            // pictureBoxIcon is not set in this pass, so it keeps any image the
                            // failed SVG pass already gave it.
                            if (System.IO.File.Exists(Common.AppendBS(Global.ClientDB) + "rbicon.ico") == true)
                            {
                                // The window icon has its own try block. An unreadable rbicon.ico
                                // is logged with its message, and loading of the toolbar and menu
                                // images still goes ahead.
                                try
                                {
                                    Logs.WriteLog("(LoadImages() - 1.1 :", 0, 0);
                                    Icon oImage;
                                    Logs.WriteLog("(LoadImages() - 1.2 :", 0, 0);
                                    oImage = new Icon(Common.AppendBS(Global.ClientDB) + "rbicon.ico");
                                    Logs.WriteLog("(LoadImages() - 1.3 :", 0, 0);

                                    Icon = oImage;
                                    Logs.WriteLog("(LoadImages() - 1.4 :", 0, 0);
                                }
                                catch (Exception ex)
                                {
                                    Logs.WriteLog("(LoadImages() - 2 :" + ex.Message.ToString(), 0, 0);
                                }
                            }
                            // From here the raster list runs whether or not rbicon.ico exists and
                            // whether or not the icon load above succeeded.
                            Logs.WriteLog("(LoadImages() - 2 :", 0, 0);
                            // Every SVG file from the first pass has a PNG counterpart with the
                            // same base name. Image.FromFile keeps each file open while its image
                            // is in use and throws if the file is missing. Such an exception here
                            // is logged by the outer catch and ends the method with no further
                            // retry, leaving the remaining controls unchanged.
                            ToolStripbtnNewSet.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\new_backupset.png");
                            Logs.WriteLog("(LoadImages() - 3 :", 0, 0);
                            ToolStripbtnSave.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\save_backupset.png");
                            ToolStripbtnPreferences.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\preferences.png");
                            ToolStripbtnViewDetails.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\viewdetails.png");
                            ToolStripbtnInclude.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\includefiles.ico");
                            ToolStripbtnExclude.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\excludefiles.ico");
                            ToolStripbtnClear.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\clearselection.ico");
                            ToolStripbtnBack.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\gobacknavigator.png");
                            ToolStripbtnIncludePermission.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\permission.png");
                            ToolStripbtnRefresh.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\refresh.png");

                            // No SVGParser.MaximumSize bound applies in this branch; menu images
                            // are used as they are stored in the files.
                            mnuSetMenu.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\backupset.png");
                            mnuNewSet.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\new_backupset.png");
                            mnuSaveSet.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\save_backupset.png");
                            mnuRenameSet.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\rename_backupset.png");
                            mnuDeleteSet.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\delete_backupset.png");
                            mnuAutoSelect.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\schedule_backupset.png");
                            mnuSchedule.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\schedule.png");
                            mnuAutoSelectToggle.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\autoselect.png");
                            mnuGlobalFilter.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\rename_backupset.png");
                            mnuRunMenu.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\run_backupset.png");
                            mnuRunNow.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\runnow.png");
                            mnuLocal.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\copytodisk.png");
                            mnuCancelLast.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\cancel_backupset.png");
                            mnuResumeLast.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\resume_backupset.png");
                            mnuSynch.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\sync.png");
                            mnuTC2.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\test_connection.png");
                            mnuScheduler.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\configuration.png");
                            mnuPreferences.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\preferences.png");
                            mnuCloudServicesOptions.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\cloudmirror.png");
                            mnuConvertDB.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\sql.png");
                            mnuLocalMirror.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\localmirror.png");
                            mnuOneDrive.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\cloudmirror.png");
                            mnuOneDriveOptions.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\cloudmirror.png");
                            mnuChangeKey.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\printrecovery.png");
                            mnuDelete.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\deletefromserver.png");
                            mnuSendDiagnostics.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\senddiag.png");
                            mnuSelectRestore.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\restore.png");
                            mnuSelectiveRestore.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\restoreselective.png");
                            mnuRestoreAll.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\restoreall.png");
                            mnuView.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\log.png");
                            mnuHelpMenu.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\info.png");
                            mnuExit.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\exit.png");
                            networkDrivesToolStripMenuItem.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\networkdrives.png");
                            // Reaching this line completes the raster pass. Control then leaves
                            // the try, and the break ends the loop.
                            mnuSimple.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\simpleui.png");

                        }
                    }
                    else
                    {
                        // Override branch: raster files are used without trying SVG. Unlike the
                        // retry branch, it also loads rbicon.ico into pictureBoxIcon. It has no
                        // inner try around the icon, so a bad icon file reaches the outer catch.
                        Logs.WriteLog("(LoadImages() - 1 :", 0, 0);
                        if (System.IO.File.Exists(Common.AppendBS(Global.ClientDB) + "rbicon.ico") == true)
                        {
                            // The picture box image is loaded with Image.FromFile, so rbicon.ico
                            // stays open while that image is in use. The SVG pass avoids this by
                            // loading through an icon handle.
                            pictureBoxIcon.Image = System.Drawing.Image.FromFile(Common.AppendBS(Global.ClientDB) + "rbicon.ico");
                            Icon oImage;
                            oImage = new Icon(Common.AppendBS(Global.ClientDB) + "rbicon.ico");
                            Icon = oImage;
                        }
                        Logs.WriteLog("(LoadImages() - 2 :", 0, 0);
                        // Same file list as the retry branch. Because this branch does not look at
                        // i, an exception on the first pass sets i to 1 and the loop runs this
                        // same branch once more before stopping.
                        ToolStripbtnNewSet.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\new_backupset.png");
                        Logs.WriteLog("(LoadImages() - 3 :", 0, 0);
                        ToolStripbtnSave.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\save_backupset.png");
                        ToolStripbtnPreferences.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\preferences.png");
                        ToolStripbtnViewDetails.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\viewdetails.png");
                        ToolStripbtnInclude.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\includefiles.ico");
                        ToolStripbtnExclude.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\excludefiles.ico");
                        ToolStripbtnClear.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\clearselection.ico");
                        ToolStripbtnBack.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\gobacknavigator.png");
                        ToolStripbtnIncludePermission.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\permission.png");
                        ToolStripbtnRefresh.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\refresh.png");

                        mnuSetMenu.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\backupset.png");
                        mnuNewSet.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\new_backupset.png");
                        mnuSaveSet.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\save_backupset.png");
                        mnuRenameSet.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\rename_backupset.png");
                        mnuDeleteSet.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\delete_backupset.png");
                        mnuAutoSelect.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\schedule_backupset.png");
                        mnuSchedule.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\schedule.png");
                        mnuAutoSelectToggle.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\autoselect.png");
                        mnuGlobalFilter.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\rename_backupset.png");
                        mnuRunMenu.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\run_backupset.png");
                        mnuRunNow.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\runnow.png");
                        mnuLocal.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\copytodisk.png");
                        mnuCancelLast.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\cancel_backupset.png");
                        mnuResumeLast.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\resume_backupset.png");
                        mnuSynch.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\sync.png");
                        mnuTC2.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\test_connection.png");
                        mnuScheduler.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\configuration.png");
                        mnuPreferences.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\preferences.png");
                        mnuCloudServicesOptions.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\cloudmirror.png");
                        mnuConvertDB.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\sql.png");
                        mnuLocalMirror.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\localmirror.png");
                        mnuOneDrive.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\cloudmirror.png");
                        mnuOneDriveOptions.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\cloudmirror.png");
                        mnuChangeKey.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\printrecovery.png");
                        mnuDelete.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\deletefromserver.png");
                        mnuSendDiagnostics.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\senddiag.png");
                        mnuSelectRestore.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\restore.png");
                        mnuSelectiveRestore.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\restoreselective.png");
                        mnuRestoreAll.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\restoreall.png");
                        mnuView.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\log.png");
                        mnuHelpMenu.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\info.png");
                        mnuExit.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\exit.png");
                        networkDrivesToolStripMenuItem.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\networkdrives.png");
                        mnuSimple.Image = System.Drawing.Image.FromFile(Application.StartupPath + @"\images\simpleui.png");

                    }
                }
                catch (Exception ex)
                {
                    // Catches anything the passes throw and logs its message. Whether the loop
                    // repeats depends only on i, not on the kind of exception.
                    Logs.WriteLog("Excp(LoadImages()) - Ex : " + ex.Message.ToString(), 0, 0);
                    // Example: with the override flag false, suppose GetBitmapFromSVG throws on
                    // pass 0. i becomes 1, and continue restarts the loop in the raster branch. If
                    // backupset.png is then missing, pass 1 throws, i is already 1, and control
                    // falls through to the break.
                    if (i == 0)
                    {
                        i = 1;
                        continue;
                    }
                }
                // Reached after a pass finishes with no escaping exception, or after a failed
                // second pass, so the loop runs at most twice.
                break;
            }
        }
    }
}
