using System.Runtime.InteropServices;

namespace ScanLibrary
{
    /// <summary>
    /// Static entry points into two native patch engines: the PWCE2G library builds patch files and
    /// the PWCE2A library applies them.
    /// </summary>
    public class draterel
{
    /// <summary>
    /// The attribute binds to the extern declaration below it, so the doc comment between them does
    /// not break the binding. Each parameter is a C# long, which the marshaller passes as 64 bits.
    /// </summary>
    [DllImport("PWCE2G.DLL")]

 /**
* @brief PwgSetMaxMemoryUsage - Set the maximum amount of memory by generating
patch data. This function is used to change the generate algorithm and the
performance. If enough memory is provided, PWCE will generate the patch data
as fast as possible, otherwise, PWCE will create partial patch one by one to
save memory.
* @param[in]  nMegabytes -  Set the maximum megabytes PWCE could use when generating
patch file. Integer type, nMegabytes>=0. The default memory size used by PWCE is 16M.
*/
    public static extern void PwgSetMaxMemoryUsage(long nMegabytes);

    /// <summary>
    /// The speed level trades memory for speed, so raising it also raises the memory the generator
    /// needs.
    /// </summary>
    [DllImport("PWCE2G.DLL")]

 /**
* @brief PwgSetSpeedLevel - Set the speed level. The higher speed will
need more memory.
* @param[in]  nSpeed -  Set speed level. Integer type, 0<=nSpeed<=8
*/
    public static extern void PwgSetSpeedLevel(long nSpeed);

    /// <summary>
    /// In thread mode PwgGeneratePatch returns before the patch is written. The caller then has to
    /// poll PwgGetRunningStatus before using the patch file.
    /// </summary>

 /**
* @brief PwgEnableThreadMode - Set the generatePatch process as a thread in the
program, otherwise, we will call the generatePatch process directly.
* @param[in]  bEnable -  A true value will let the PWCE run in thread mode.
* @remarks If the thread function is enabled, after calling PwgGeneratePatch(), it
will return immediately instead of stopping, and you could check the progress of
processing by using PwgGetRunningStatus().
*/
    public static void PwgEnableThreadMode(long bEnable) => PWCE2G.PwgEnableThreadMode(bEnable);

    /// <summary>
    /// A nonzero value turns the switch on.
    /// </summary>
    [DllImport("PWCE2G.DLL")]

 /**
* @brief PwgEnableChecksum - Enable the validation of the patch file, when
apply the patch file to its original file, it will load the whole
patch file to check to make sure the patch file is not broken. If this
option is enabled, the below progress should go two stages (validating and
applying) and need more time to handle. Disabled in default.
* @param[in]  bEnable -  A true value will let the PWCE run in validating mode.
* @remarks This option provided for advanced users, please use it carefully when
you really need it.
*/
    public static extern void PwgEnableChecksum(long bEnable);

    /// <summary>
    /// This only has an effect when thread mode is on. The return value is the previous priority,
    /// so a caller can restore it afterwards.
    /// </summary>

 /**
* @brief PwgSetThreadPriority - Set the thread priority for the process by generating
patch file. This option is available only when the sub process (thread) is enabled. By
default, it runs with normal priority. idle-lowest, normal, high, real-time - highest.
* @param[in]  nPriority -  An integer Specify the thread priority. THREAD_PRIORITY_IDLE (-15),
THREAD_PRIORITY_LOWEST(-2), THREAD_PRIORITY_BELOW_NORMAL(-1), THREAD_PRIORITY_NORMAL(0),
THREAD_PRIORITY_ABOVE_NORMAL(1), THREAD_PRIORITY_HIGHEST(2), THREAD_PRIORITY_TIME_CRITICAL(15).
* @remarks  Returns the previous value of the thread priority level. The file transfer could be
failure with incorrect priority setting.
*/
    public static long PwgSetThreadPriority(long nPriority) => PWCE2G.PwgSetThreadPriority(nPriority);

    /// <summary>
    /// Returns 1 on success and 0 on failure. An empty original path makes the whole output a new
    /// file.
    /// </summary>

 /**
* @brief PwgGeneratePatch - Generate the binary patch file according to the original
and modified files.
* @param[in]  pszOriginalFilePath -  Where is the original file, it could be EMPTY string, on case all patch is new file. Before update, it's might old file which need be updated to new version.
* @param[in]  pszModifiedFilePath -  Where is the modified file will save to, it's should be a valid path.
* @param[in]  pszPatchFilePath -  Where is the patch path that want save to.
* @retval  0 Failure
* @retval  1 Success
* @remarks If the thread function is enabled, after calling PwgGeneratePatch(), it
will return immediately instead of stopping. If it's "" empty string, make sure pszPatchFilePath path must be fully path. For example: c:\patchfile.pat
     BackupStatus: 0 = Success
                   1 = Output file is non-exist
                   2 = Can not find Patch file
                   3 = Can not find original file
                   4 = Can not create temp file
                   5 = Can not create patch file
                   6 = Out of memory
 */
    public static long PwgGeneratePatch(string pszOriginalFilePath, string pszModifiedFilePath, string pszPatchFilePath) => PWCE2G.PwgGeneratePatch(pszOriginalFilePath, pszModifiedFilePath, pszPatchFilePath);

    /// <summary>
    /// Reports the bytes processed so far for the current file. It is only useful while a threaded
    /// generation is running.
    /// </summary>

 /**
* @brief PwgGetRunningStatus - Retrieve the output file progress size.
* @remarks  Number of bytes processed so far during the processing of the current file.
*/
    public static long PwgGetRunningStatus() => PWCE2G.PwgGetRunningStatus();

    /// <summary>
    /// This is the apply-side counterpart of PwgEnableThreadMode and lives in a separate library.
    /// </summary>

 /**
* @brief PwaEnableThreadMode - Set the applyPatch process as a thread in the
program, otherwise, we will call the applyPatch process directly.
* @param[in]  bEnable -  A true value will let the PWCE run in thread mode.
* @remarks If the thread function is enabled, after calling PwaApplyPatch(), it
will return immediately instead of stopping, and you could check the progress of
processing by using PwaGetRunningStatus().
*/
    public static void PwaEnableThreadMode(long bEnable) => PWCE2A.PwaEnableThreadMode(bEnable);

    /// <summary>
    /// This only has an effect when apply thread mode is on. It returns the previous priority.
    /// </summary>

 /**
* @brief PwaSetThreadPriority - Set the thread priority for the process by applying
patch file. This option is available only when the sub process (thread) is enabled.By
default, it runs with normal priority. idle-lowest, normal, high, real-time - highest..
* @param[in]  nPriority -  An integer Specify the thread priority. THREAD_PRIORITY_IDLE (-15),
THREAD_PRIORITY_LOWEST(-2), THREAD_PRIORITY_BELOW_NORMAL(-1), THREAD_PRIORITY_NORMAL(0),
THREAD_PRIORITY_ABOVE_NORMAL(1), THREAD_PRIORITY_HIGHEST(2), THREAD_PRIORITY_TIME_CRITICAL(15).
* @remarks  Returns the previous value of the thread priority level. The file transfer could be
failure with incorrect priority setting.
*/
    public static long PwaSetThreadPriority(long nPriority) => PWCE2A.PwaSetThreadPriority(nPriority);

    /// <summary>
    /// The parameter order here is patch, original, output. This differs from PwgGeneratePatch,
    /// which takes original, modified, patch.
    /// </summary>

 /**
* @brief PwaApplyPatch - Apply the patch file to restore the modified file.
* @param[in]  pszPatchFilePath - Where is the saved patch file.
* @param[in]  pszOriginalFilePath -  Where is the original file, it could be EMPTY string, on case all patch is new file. Before update, it's might old file which need be updated to new version.
* @param[in]  pszOutputFilePath Where is the modified file will save to, it's should be a valid path.
* @remarks If it's "" empty string, make sure pszPatchFilePath path must be fully path. For example: c:\patchfile.pat
     BackupStatus: 0 = Success
                   2 = Can not find Patch file
                   3 = Can not find original file
                   4 = Can not create temp file
                   5 = Can not create patch file
                   6 = Out of memory.
*/
    public static long PwaApplyPatch(string pszPatchFilePath, string pszOriginalFilePath, string pszOutputFilePath) => PWCE2A.PwaApplyPatch(pszPatchFilePath, pszOriginalFilePath, pszOutputFilePath);

    /// <summary>
    /// Reports the bytes processed so far by a threaded apply.
    /// </summary>

 /**
* @brief PwaGetRunningStatus - Retrieve the output file progress size.
* @remarks  Number of bytes processed so far during the processing of the current file.
*/
    public static long PwaGetRunningStatus() => PWCE2A.PwaGetRunningStatus();
}
}
