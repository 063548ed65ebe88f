/*
 * Loads device drivers into the running system from a driver folder chosen by matching a WMI
 * property of the machine against subfolder names, showing each step in a grid and writing a
 * timestamped log. Start_Load_Drivers reads Settings.ini and extracts the bundled devcon to the
 * temp folder. For each matching folder, plus the All subfolder when enabled, it reads every .inf
 * file's Class line, takes a devcon device list for that class, runs drvload on the inf, takes the
 * list again and reports lines that appeared. Add_Row appends three-column rows using the shared
 * LineNum counter and ispair shading flag, while LogThis appends to the file in MylogfileName,
 * which must be set before any logging. The other handlers drag and resize the window in fixed
 * steps, keeping the width/height ratio and step counters in Settings_Drivers and dimming the +/-
 * buttons at their limits.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.IO;
using System.Linq;
using System.Management;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Documents;
using System.Windows.Shapes;

namespace PeShell
{
    /// <summary>
    /// Logique d'interaction pour Win_Drivers.xaml
    /// </summary>
    public partial class Win_Drivers : Window
    {
        /// <summary>
        /// Set from the TaskAddDriver key of Settings.ini through bool.Parse, so a value bool.Parse
        /// rejects throws while the ini is being read.
        /// </summary>
        private bool TaskAddDriver;
        /// <summary>
        /// Relative driver folder appended as-is to Settings.RootPath; it stays null when
        /// Settings.ini has no DriverPath key, which the empty-string test in Start_Load_Drivers
        /// does not treat as empty.
        /// </summary>
        private string Driverpath;
        /// <summary>
        /// Maximum number of leading characters of the WMI value used as the folder search string;
        /// with 4, a value "ABCD-1234" becomes "ABCD". With 0 the search string is empty, and the
        /// pattern "**" matches every subfolder.
        /// </summary>
        private int WMICar;
        /// <summary>
        /// Name of the property read from each instance of WMIClass; its value, cut to WMICar
        /// characters, is what folder names are searched for.
        /// </summary>
        private string WMIItem;
        /// <summary>
        /// WMI class name concatenated directly into the "SELECT * FROM" query run against
        /// root\CIMV2.
        /// </summary>
        private string WMIClass;
        /// <summary>
        /// When true and the All subfolder exists, that folder is loaded after all matched model
        /// folders, even when no model folder matched.
        /// </summary>
        private bool TaskFolderALL;
        /// <summary>
        /// Full log path, built once per load before the first LogThis call; LogThis appends to it
        /// and the loader opens it at the end.
        /// </summary>
        private string MylogfileName;
        /// <summary>
        /// Read by Window_SizeChanged to decide whether to force width = height × MyRatio; the
        /// resize buttons clear it while they change sizes and set it again afterwards.
        /// </summary>
        private bool Ratio_ON;
        /// <summary>
        /// Grid row index for the next Add_Row call; it starts at 1, so Add_Row never places
        /// anything in row 0, and it only grows.
        /// </summary>
        private int LineNum = 1;
        /// <summary>
        /// Flipped once per inf Class line before that inf's rows are added, so all rows of one inf
        /// share a shading and consecutive infs alternate; starting at true means the first inf's
        /// rows are unshaded.
        /// </summary>
        private bool ispair = true;

        /// <summary>
        /// Captures the starting size ratio and resets the width and height step counters, which
        /// live in Settings_Drivers rather than in this instance.
        /// </summary>
        public Win_Drivers()
        {
            // Must run first: it applies the Width and Height from the XAML, which the ratio below
            // is computed from.
            InitializeComponent();
            // USE TO MAINTAIN THE RATIO WIDTH/HEIGHT WHEN WE ADD SOME ROW IN THE GRID
            Settings_Drivers.MyRatio = this.Width / this.Height;
            // Reset val on start for + or - buttons
            Settings_Drivers.incdecwidth = 0;
            Settings_Drivers.incdecheight = 0;
            // Set to true when we don't want ratio when we switch height and width
            Ratio_ON = true;
        }

        /// <summary>
        /// Does the whole load on the UI thread: ini reading, folder searches, inf reading and the
        /// devcon/drvload runs all block it. Only some log writes are awaited through Task.Run, and
        /// each await resumes on the UI thread, so the grid can repaint at those points and the
        /// following Add_Row and progress bar updates still touch controls from the UI thread.
        /// </summary>
        async private void Start_Load_Drivers(object sender, RoutedEventArgs e)
        {
            if (File.Exists(Settings.MyPath + "\\Settings.ini"))
            {
                // Later occurrences of a key overwrite earlier ones; a missing file leaves every
                // setting at its default (null, 0 or false).
                using (StreamReader inifile = new StreamReader(Settings.MyPath + "\\Settings.ini"))
                {
                    string lineRead;
                    while ((lineRead = inifile.ReadLine()) != null)
                    {
                        // Only the text between the first and second '=' is kept as the value.
                        // Section headers such as [BootDriversSection] match no key and are
                        // skipped; a line with a known key but no '=' has no mTab[1] and throws.
                        string[] mTab = lineRead.Split('=');
                        // [BootDriversSection]
                        if (mTab[0].Trim() == "TaskAddDriver") { TaskAddDriver = bool.Parse(mTab[1]); }
                        if (mTab[0].Trim() == "DriverPath") { Driverpath = mTab[1].Trim(); }
                        // int.Parse accepts the surrounding spaces left by the split, so the value
                        // needs no Trim.
                        if (mTab[0].Trim() == "WmiCar") { WMICar = int.Parse(mTab[1]); }
                        if (mTab[0].Trim() == "WmiItem") { WMIItem = mTab[1].Trim(); }
                        if (mTab[0].Trim() == "WmiClass") { WMIClass = mTab[1].Trim(); }
                        if (mTab[0].Trim() == "TaskFolderALL") { TaskFolderALL = bool.Parse(mTab[1]); }
                    }
                    //close the file
                    inifile.Close();
                }
            }

            // Concatenated without a separator, so RootPath and Driverpath must supply one between
            // them; e.g. "X:" + "\Drivers" gives "X:\Drivers".
            string FullDriversPath = Settings.RootPath + Driverpath;
            string FullDriversAllPath = Settings.RootPath + Driverpath + "\\All";

            //Make sure we use devcon (and drvload) of the WinPE = no offlinemode of devcon
            string DevConPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "devcon.exe");
            // Overwrites any devcon.exe already in the temp folder on every load, so the bundled
            // copy is the one run below.
            File.WriteAllBytes(DevConPath, Properties.Resources.devcon);
            string sysdir = Environment.GetEnvironmentVariable("systemroot");
            string DrvLoadPath = System.IO.Path.Combine(sysdir, @"system32\drvload.exe");
            // Year, day and month, then the time with hyphens, because ':' is not allowed in
            // Windows file names; one new log file per load.
            MylogfileName = Settings.MyPath + "\\" + DateTime.Now.ToString("yyyy dd MM HH-mm-ss") + ".log";
            

            // When Driverpath is empty, FullDriversPath is just RootPath, so the else branch can
            // show the empty-path warning alone or together with the missing-folder warning.
            if (Directory.Exists(FullDriversPath) && !(Driverpath == ""))
            {
                LogThis("Folder", "Driver Path \"" + FullDriversPath + "\" exist.");
                try
                {
                    // An unknown class name makes the query fail while being enumerated, which
                    // lands in the outer catch that reports the class as missing. A valid class
                    // with no instances runs the loop zero times and reports nothing further.
                    ManagementObjectSearcher search_Wmi_Local = new ManagementObjectSearcher(@"root\CIMV2", "SELECT * FROM " + WMIClass);
                    // The folder search and full load run once per WMI instance, so a class with
                    // several instances repeats the whole process with each instance's value.
                    foreach (ManagementObject wmi in search_Wmi_Local.Get())
                    {
                        LogThis("WMI", "\"" + WMIClass + "\" class exist.");
                        try
                        {
                            // A property missing from the class makes GetPropertyValue throw, and
                            // a null value makes ToString throw; both reach the catch that reports
                            // the item as missing.
                            string ModelSearch = wmi.GetPropertyValue(WMIItem).ToString();
                            // Math.Min keeps Substring in range when the value is shorter than
                            // WMICar; e.g. "AB" with WMICar 4 stays "AB".
                            ModelSearch = ModelSearch.Substring(0, Math.Min(WMICar, ModelSearch.Length));
                            string[] directories = Directory.GetDirectories(FullDriversPath);
                            LogThis("WMI", "\"" + WMIItem + "\" item exist in \"" + WMIClass + "\" Class.");
                            // Folder search.
                            try
                            {
                                // Only the immediate subfolders of FullDriversPath are matched,
                                // with the search string anywhere in the name; e.g. "ABCD" matches
                                // "X_ABCD_64".
                                string[] MatchFolders = Directory.GetDirectories(FullDriversPath, "*" + ModelSearch + "*", SearchOption.TopDirectoryOnly);
                                // The All folder is appended after the matches, so it is still
                                // loaded when MatchFolders is empty, while the not-found warning
                                // below is shown anyway because it checks MatchFolders only.
                                foreach (string MatchFolder in (TaskFolderALL && Directory.Exists(FullDriversAllPath)) ? MatchFolders.Concat(new[] { FullDriversAllPath }) : MatchFolders)
                                {
                                    LogThis("Folder", "String \"" + ModelSearch + "\" found in \"" + MatchFolder + "\" folder name.");
                                    // Searches the whole subtree of the folder, so infs nested at
                                    // any depth are loaded.
                                    string[] Matchfiles = Directory.GetFiles(MatchFolder, "*.inf", SearchOption.AllDirectories);
                                    Inf_Type.Visibility = Visibility.Visible;
                                    Border_ProgressBar.Visibility = Visibility.Visible;
                                    ProgressBar_Full.Visibility = Visibility.Visible;
                                    ProgressBar_Empty.Visibility = Visibility.Visible;
                                    int totalinf = 0;
                                    int numberinf = 0;
                                    int ProgressSize = 0;
                                    Inf_Type.Text = "Inf Type : ";
                                    // The count equals Matchfiles.Length; because the next loop
                                    // runs only when the array is not empty, the division by
                                    // totalinf always has a non-zero divisor.
                                    foreach (string matchfile in Matchfiles)
                                    {
                                        totalinf++;
                                    }
                                    foreach (string matchfile in Matchfiles)
                                    {
                                        numberinf++;
                                        // Scales progress to a 200-pixel bar with integer math:
                                        // the 3rd of 8 infs gives 3 × 200 / 8 = 75. The bar is
                                        // only redrawn when a Class line is found.
                                        ProgressSize = numberinf * 200 / totalinf;
                                        using (StreamReader InfFile = new StreamReader(matchfile))
                                        {
                                            string InfLineRead;
                                            // Every line of the inf is scanned, so an inf with
                                            // several lines accepted below goes through the
                                            // devcon/drvload cycle once per such line, not once
                                            // per file.
                                            while ((InfLineRead = InfFile.ReadLine()) != null)
                                            {
                                                // Search Begin Line : CLASS    Net
                                                // We do not check "Class=", because can be "ClassGUID={5175D334-C371-4806-B3BA-71FD53C9258D}
                                                if (InfLineRead.IndexOf("class", StringComparison.CurrentCultureIgnoreCase) == 0)
                                                {
                                                    // Lines starting with "class" (case-insensitive, no
                                                    // indentation) pass the test above, but only those
                                                    // whose key trims to exactly CLASS continue; e.g.
                                                    // "Class = Net" gives "Net", while a ClassGuid line
                                                    // is skipped.
                                                    string[] infTab = InfLineRead.Split('=');
                                                    if (infTab[0].Trim().ToUpper() == "CLASS")
                                                    {
                                                        string ActualClass = infTab[1].Trim();
                                                        // Flipped before this inf's rows are added, so the
                                                        // "inf" row and every row that follows it share one
                                                        // shading.
                                                        ispair = !ispair;
                                                        // The log write runs on a pool thread and is
                                                        // awaited, so it never overlaps another LogThis call
                                                        // on the same file.
                                                        await Task.Run(() => LogThis(UppercaseFirst(ActualClass), matchfile));
                                                        Add_Row(18, "Loading", UppercaseFirst(ActualClass), matchfile, "inf");
                                                        Inf_Type.Text = "Inf Type : " + UppercaseFirst(ActualClass);
                                                        // The full bar grows to the new width and the empty
                                                        // bar's left margin moves by the same amount,
                                                        // keeping the two parts adjacent.
                                                        ProgressBar_Full.Width = ProgressSize + 2;
                                                        ProgressBar_Empty.Margin = new Thickness(ProgressSize + 2, 0, 0, 0);
                                                        // Preparation : Before inf load - Devcon Before
                                                        ProcessStartInfo StartDevCon = new ProcessStartInfo();
                                                        // This start info is reused unchanged for the
                                                        // after-load device list, so both lists come from
                                                        // the same devcon command.
                                                        StartDevCon.FileName = DevConPath;
                                                        // Quotes are removed from the class name so the
                                                        // argument keeps one pair of surrounding quotes.
                                                        StartDevCon.Arguments = "listclass \"" + ActualClass.Replace("\"", "") + "\"";
                                                        StartDevCon.CreateNoWindow = true;
                                                        StartDevCon.UseShellExecute = false;
                                                        StartDevCon.RedirectStandardOutput = true;
                                                        // Both lists start empty, so if a devcon run fails
                                                        // the comparison below works on an empty string.
                                                        string Devcon_Before_inf = "";
                                                        string Devcon_After_inf = "";
                                                        try
                                                        {
                                                            using (Process DevconProcess = Process.Start(StartDevCon))
                                                            {
                                                                // Standard output is read to the end before
                                                                // WaitForExit; waiting first can deadlock once the
                                                                // child fills the output pipe buffer.
                                                                using (StreamReader reader = DevconProcess.StandardOutput)
                                                                {
                                                                    Devcon_Before_inf = reader.ReadToEnd();
                                                                }
                                                                DevconProcess.WaitForExit();
                                                                // Output that starts with "There is no" is reported
                                                                // as a devcon error; output with the phrase
                                                                // elsewhere is not.
                                                                if (Devcon_Before_inf.IndexOf("There is no") == 0)
                                                                {
                                                                    await Task.Run(() => LogThis("► Devcon", "► ERROR : " + Devcon_Before_inf.Replace(Environment.NewLine, "")));
                                                                    Add_Row(18, "", "ERROR", Devcon_Before_inf.Replace(Environment.NewLine, ""), "error");
                                                                }
                                                            }
                                                        }
                                                        catch
                                                        {
                                                            // Reached when devcon cannot be started or its
                                                            // output cannot be read; the load continues with an
                                                            // empty before list.
                                                            LogThis("► Devcon", "► ERROR with \"DEVCON listclass " + ActualClass + "\".");
                                                        }
                                                        // Injection => Drvload
                                                        ProcessStartInfo StartDrvLoad = new ProcessStartInfo();
                                                        StartDrvLoad.FileName = DrvLoadPath;
                                                        // The inf path is quoted so paths containing spaces
                                                        // reach drvload as a single argument.
                                                        StartDrvLoad.Arguments = "\"" + matchfile + "\"";
                                                        StartDrvLoad.CreateNoWindow = true;
                                                        StartDrvLoad.UseShellExecute = false;
                                                        StartDrvLoad.RedirectStandardOutput = true;
                                                        // This text stays only when the process cannot be
                                                        // started, since a successful read always replaces
                                                        // it.
                                                        string After_DrvLoad = "After_DrvLoad not read !!!";
                                                        try
                                                        {
                                                            using (Process DrvLoadProcess = Process.Start(StartDrvLoad))
                                                            {
                                                                using (StreamReader reader = DrvLoadProcess.StandardOutput)
                                                                {
                                                                    After_DrvLoad = reader.ReadToEnd();
                                                                }
                                                                DrvLoadProcess.WaitForExit();
                                                                // Line breaks are removed so a multi-line result
                                                                // fits one log line and one grid cell.
                                                                After_DrvLoad = After_DrvLoad.Replace(Environment.NewLine, "");
                                                                if (After_DrvLoad != "") { LogThis("► Drvload", "► " + After_DrvLoad); }
                                                                {
                                                                    // Drvload.exe - No output if launch from windows and not PE
                                                                    if (After_DrvLoad == "")
                                                                    {
                                                                        // Empty drvload output is taken to mean it was run
                                                                        // outside WinPE.
                                                                        await Task.Run(() => LogThis("► Drvload", "► ERROR : Drvload.exe MUST be launch from WinPE operating system (Not Win7 or Win10)."));
                                                                        Add_Row(14, "", "ERROR", "Drvload.exe MUST be launch from WinPE operating system (Not Win7 or Win10).", "error");
                                                                    }
                                                                    // The checks below are independent ifs, so output
                                                                    // containing both phrases adds both kinds of rows.
                                                                    if (After_DrvLoad.IndexOf("Successfully loaded") > -1)
                                                                    {
                                                                        Add_Row(14, "", "Loaded :", After_DrvLoad, "");
                                                                    }
                                                                    if (After_DrvLoad.IndexOf("Unable to load") > -1)
                                                                    {
                                                                        Add_Row(18, "", "ERROR", After_DrvLoad, "error");
                                                                        // Returns "#NA" when no "(Error ...)" group is
                                                                        // present, which falls into the default case below.
                                                                        string ErrorNumber = GetErrorNumber(After_DrvLoad);
                                                                        // Codes are matched as exact, case-sensitive
                                                                        // strings; any other spelling or "#NA" takes the
                                                                        // default branch.
                                                                        switch (ErrorNumber)
                                                                        {
                                                                            //Existing error code
                                                                            case "0x80070070":
                                                                                Add_Row(14, "", "0x80070070 :", "There is not enough space on the disk.", "");
                                                                                LogThis("► Drvload", "► 0x80070070 : There is not enough space on the disk.");
                                                                                break;
                                                                            case "0xe000024b":
                                                                                Add_Row(14, "", "0xe000024b :", "Setup class doesn't exist or Wrong inf.", "");
                                                                                LogThis("► Drvload", "► 0xe000024b : Setup class doesn't exist or Wrong inf.");
                                                                                break;
                                                                            case "0x80070103":
                                                                                Add_Row(14, "", "0x80070103 :", "Same or Better driver is already installed. (or drv/cat compatibility issue).", "");
                                                                                LogThis("► Drvload", "► 0x80070103 : Same or Better driver is already installed. (or drv/cat compatibility issue).");
                                                                                break;
                                                                            //Not Existing error code
                                                                            default:
                                                                                Add_Row(14, "", ErrorNumber + " :", "Unknown  error - please, send log to developer.  :)", "");
                                                                                LogThis("► Drvload", "► " + ErrorNumber + " : Unknown error - please, send log to developer.  :)");
                                                                                break;
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        catch (Exception err)
                                                        {
                                                            //This exception only apear when Drvload.exe filename is good, but file is missing
                                                            int FirstNewLine = err.ToString().IndexOf(Environment.NewLine);
                                                            // Keeps only the first line of the exception text
                                                            // (type and message), dropping the stack trace.
                                                            LogThis("► Drvload", "► process failed : " + err.ToString().Substring(0, FirstNewLine));
                                                            LogThis("► Drvload", "► ERROR : \"Drvload.exe\" missing in %systemroot%system32 directory.");
                                                            // Both log lines above are written for any start
                                                            // failure, but the grid row is only added when the
                                                            // exception text contains this code.
                                                            if (err.ToString().IndexOf("0x80004005") > -1)
                                                            {
                                                                Add_Row(14, "", "ERROR", "\"Drvload.exe\" missing in %systemroot%system32 directory.", "error");
                                                            }
                                                        }

                                                        // After inf load - Devcon After
                                                        try
                                                        {
                                                            // Second devcon run with the same arguments, after
                                                            // drvload, so its output can be compared with the
                                                            // list taken before.
                                                            using (Process DevconProcess = Process.Start(StartDevCon))
                                                            {
                                                                using (StreamReader reader = DevconProcess.StandardOutput)
                                                                {
                                                                    Devcon_After_inf = reader.ReadToEnd();
                                                                }
                                                                DevconProcess.WaitForExit();
                                                                if (Devcon_After_inf.IndexOf("There is no") == 0)
                                                                {
                                                                    LogThis("► Devcon", "► ERROR : " + Devcon_After_inf.Replace(Environment.NewLine, ""));
                                                                    Add_Row(18, "", "ERROR", Devcon_After_inf.Replace(Environment.NewLine, ""), "error");
                                                                }
                                                            }
                                                        }
                                                        catch
                                                        {
                                                            LogThis("► Devcon", "► ERROR with \"DEVCON listclass " + ActualClass + "\".");
                                                        }

                                                        // BEFORE - AFTER Comparaison
                                                        string[] lines = Devcon_After_inf.Split(new string[] { Environment.NewLine }, System.StringSplitOptions.None);
                                                        // Each line containing ':' that does not appear
                                                        // anywhere in the before output counts as a new
                                                        // device. The text before the first ':' is shown as
                                                        // the hardware ID and the text between the first and
                                                        // second ':' as the device name.
                                                        foreach (string line in lines)
                                                        {
                                                            if (!(line.IndexOf(":") == -1))
                                                            {
                                                                // Plain substring search over the whole before
                                                                // output, so a new line that happens to occur inside
                                                                // a longer old line is not reported.
                                                                if (Devcon_Before_inf.IndexOf(line) == -1)
                                                                {
                                                                    string[] NewDevice = line.Split(':');
                                                                    LogThis("► Device", "► " + NewDevice[1].Trim());
                                                                    Add_Row(18, "", "New device :", NewDevice[1].Trim(), "newdevice");
                                                                    LogThis("► HwId", "► " + NewDevice[0].Trim());
                                                                    Add_Row(18, "", "(Hw Id :", NewDevice[0].Trim() + ")", "hwid");
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            //close the file
                                            InfFile.Close();
                                        }
                                    }
                                    // Runs after every folder: hides the bar and resets its
                                    // geometry so the next folder starts at zero.
                                    Border_ProgressBar.Visibility = Visibility.Hidden;
                                    ProgressBar_Full.Visibility = Visibility.Hidden;
                                    ProgressBar_Empty.Visibility = Visibility.Hidden;
                                    // numberinf counts every inf in the folder, including those
                                    // with no Class line; with several folders, the text shows the
                                    // last folder's count.
                                    Inf_Type.Text = numberinf + " INF Files Loaded.";
                                    ProgressBar_Full.Width = 0;
                                    ProgressBar_Empty.Margin = new Thickness(0, 0, 0, 0);
                                }
                                // MatchFoldersfound
                                if (MatchFolders.Length == 0)
                                {
                                    // Shown once per WMI instance whose value matched no model
                                    // folder.
                                    MessageBox.Show("\"" + ModelSearch + "\" string not found in any subfolders name" + Environment.NewLine + "of main folder \"" + FullDriversPath + "\".", "WMI Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                                    LogThis("Folder", "ERROR \"" + ModelSearch + "\" string not found in any subfolders name of main folder \"" + FullDriversPath + "\".");

                                }
                            }
                            // Main try
                            catch (Exception err)
                            {
                                // Catches anything thrown by the folder search or inf processing,
                                // including unreadable files and failures while loading, so one
                                // bad folder ends that instance's load but the log is still opened
                                // below.
                                MessageBox.Show("Unexpected error ;) with : " + FullDriversPath + " and search for " + ModelSearch + Environment.NewLine + "The process failed: " + err.ToString());
                                LogThis("Folder", "ERROR : Unexpected error ;) with : " + FullDriversPath + " and search for " + ModelSearch + ".");
                                LogThis("ERROR", "The process failed with : " + err.ToString());
                            }
                        }
                        catch
                        {
                            // Reached for exceptions from reading or cutting the WMI value or
                            // listing FullDriversPath, all reported as a missing item.
                            MessageBox.Show(WMIItem + " item doesn't exist in" + Environment.NewLine + WMIClass + " Class.", "WMI Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                            LogThis("WMI", "ERROR : " + WMIItem + " item doesn't exist in " + WMIClass + " Class. Check \"Settings\".");
                        }
                    }
                }
                catch
                {
                    // Reached when the WMI query or its enumeration throws, reported as a missing
                    // class.
                    MessageBox.Show(WMIClass + " class doesn't exist." + Environment.NewLine + "Check \"Settings\".", "WMI Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    LogThis("WMI", "ERROR : "+ WMIClass + " class doesn't exist. Check \"Settings\".");
                }
            }
            else
            {
                if (Driverpath == "") { MessageBox.Show("You need to provide Drivers path in \"Settings\".", "Folder Error", MessageBoxButton.OK, MessageBoxImage.Warning); LogThis("Folder", "ERROR : Driver Path empty in Settings."); }
                // Checked separately from the empty-path case, so both messages can appear
                // together.
                if (!Directory.Exists(FullDriversPath)) { MessageBox.Show("Drivers Path [ " + FullDriversPath + " ] doesn't exist." + Environment.NewLine + "Check \"Settings\".", "Folder Error", MessageBoxButton.OK, MessageBoxImage.Warning); LogThis("Folder", "ERROR : Driver Path [ " + FullDriversPath + " ] doesn't exist. Check \"Settings\""); }
            }
            // Opens the log with the system's default handler for .log files. Every path that gets
            // here has already called LogThis at least once, so the file exists.
            Process.Start(MylogfileName);
        }


        /// <summary>
        /// Capitalizes only the first character with the current culture; e.g. "net" becomes "Net".
        /// Null or empty input gives an empty string.
        /// </summary>
        private static string UppercaseFirst(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return string.Empty;
            }
            // Works on a copy of the characters because strings cannot be changed in place.
            char[] a = s.ToCharArray();
            a[0] = char.ToUpper(a[0]);
            return new string(a);
        }


        /// <summary>
        /// Opens, appends one line and closes the file on every call, so each entry is on disk at
        /// once. MylogfileName must be set first, otherwise FileStream throws on a null path.
        /// </summary>
        private void LogThis(string LogType, string logVAL)
        {
            // Calling the AppendAllText method to create log file and append method to it
            // and writing the text to it.
            using (FileStream fstream = new FileStream(MylogfileName, FileMode.Append, FileAccess.Write))
            using (StreamWriter writer = new StreamWriter(fstream))
            {
                // Pads the type to a fixed column: 5 spaces, the type, then 29 spaces, cut to 17
                // characters. "Folder" becomes 5 spaces + "Folder" + 6 spaces; types longer than
                // 12 characters are truncated.
                string MyTxt = "     " + LogType + "                             ";
                // en-US culture keeps the month abbreviation in English whatever the system
                // culture is.
                writer.WriteLine(DateTime.Now.ToString("yyyy dd MMM HH-mm-ss", System.Globalization.CultureInfo.CreateSpecificCulture("en-US")) + MyTxt.Substring(0,17) + logVAL);
            }
        }


        /// <summary>
        /// Appends one row of RowHight pixels to GridDrivers at index LineNum, with three text
        /// cells in columns 0–2 and, for some row types, an icon in column 0. TypeRow is compared
        /// case-insensitively: "HWID" uses a smaller font, "NEWDEVICE" semibold text and the OK
        /// icon, "ERROR" the other icon, and "INF" left-aligns column 1; other values such as "" or
        /// "error" keep the defaults.
        /// </summary>
        private void Add_Row(int RowHight, string Col1, string Col2, string Col3, string TypeRow)
        {
            // Both brushes are built from hex ARGB strings on every call.
            Brush bc = (Brush)new BrushConverter().ConvertFromString("#FF324873");
            Brush CellBackGround = (Brush)new BrushConverter().ConvertFromString("#FFe0e7ef");
            // Create A Row
            RowDefinition row = new RowDefinition();
            // Add Height in Grid
            row.Height = new GridLength(RowHight);
            // Add Row in Grid
            GridDrivers.RowDefinitions.Add(row);

            // Create TextBlocks for cells
            TextBlock TB1 = new TextBlock();
            // All three cells get the same font, padding, size, weight and color first; the
            // type-specific overrides follow.
            TextBlock TB2 = new TextBlock();
            TextBlock TB3 = new TextBlock();
            TB1.FontFamily = new FontFamily("Segoe UI");
            TB2.FontFamily = new FontFamily("Segoe UI");
            TB3.FontFamily = new FontFamily("Segoe UI");
            TB1.Padding = new Thickness(5, 0, 0, 0);
            TB2.Padding = new Thickness(5, 0, 0, 0);
            TB3.Padding = new Thickness(5, 0, 0, 0);
            TB1.FontSize = 12;
            TB2.FontSize = 12;
            TB3.FontSize = 12;
            if (TypeRow.ToUpper() == "HWID") { TB2.FontSize = 10; TB3.FontSize = 10; }
            TB1.FontWeight = FontWeights.Normal;
            TB2.FontWeight = FontWeights.Normal;
            TB3.FontWeight = FontWeights.Normal;
            if (TypeRow.ToUpper() == "NEWDEVICE") { TB2.FontWeight = FontWeights.SemiBold; TB3.FontWeight = FontWeights.SemiBold; }
            TB1.Foreground = bc;
            TB2.Foreground = bc;
            TB3.Foreground = bc;
            // Shading follows the shared ispair flag, which the loader flips per inf, not per row.
            if (ispair)
            {
                TB1.Background = CellBackGround;
                TB2.Background = CellBackGround;
                TB3.Background = CellBackGround;
            }

            // Define Colunms in Rows
            TB1.SetValue(Grid.ColumnProperty, 0);
            TB2.SetValue(Grid.ColumnProperty, 1);
            TB3.SetValue(Grid.ColumnProperty, 2);
            // Define Rows in Rows
            TB1.SetValue(Grid.RowProperty, LineNum);
            // All three cells share the same row index, which moves to the next row only after the
            // icons are placed.
            TB3.SetValue(Grid.RowProperty, LineNum);
            TB2.SetValue(Grid.RowProperty, LineNum);
            // Define TextBlock2 Text Alignment
            TB2.TextAlignment = System.Windows.TextAlignment.Right;
            // Column 1 is right-aligned so labels such as "ERROR" sit next to column 2, except for
            // inf rows, whose class name is left-aligned.
            if (TypeRow.ToUpper() == "INF") { TB2.TextAlignment = System.Windows.TextAlignment.Left; }
            // Define Text in TextBlocks
            TB1.Text = Col1;
            TB2.Text = Col2;
            TB3.Text = Col3;
            // Add TextBlocks in give coordinate.
            GridDrivers.Children.Add(TB1);
            GridDrivers.Children.Add(TB2);
            GridDrivers.Children.Add(TB3);

            // Set images only for some row type
            if (TypeRow.ToUpper() == "NEWDEVICE")
            {
                // The image is loaded from the application's resources through a pack URI, one new
                // bitmap per row.
                BitmapImage logo = new BitmapImage(new Uri("pack://application:,,,/PeShell;component/images/OK.PNG"));
                Image img_ok = new Image { Source = logo };
                img_ok.Height = 12; img_ok.HorizontalAlignment = System.Windows.HorizontalAlignment.Right; Grid.SetRow(img_ok, LineNum); Grid.SetColumn(img_ok, 0);
                GridDrivers.Children.Add(img_ok);
            }
            if (TypeRow.ToUpper() == "ERROR")
            {
                BitmapImage logo = new BitmapImage(new Uri("pack://application:,,,/PeShell;component/images/PAS_OK.PNG"));
                Image img_ko = new Image { Source = logo };
                img_ko.Height = 12; img_ko.HorizontalAlignment = System.Windows.HorizontalAlignment.Right; Grid.SetRow(img_ko, LineNum); Grid.SetColumn(img_ko, 0);
                GridDrivers.Children.Add(img_ko);
            }
            // + 1 for next loop, because we changed row
            LineNum = LineNum + 1;
            // resize header with data
            Col1Title.Width = new GridLength(Col1Data.ActualWidth, GridUnitType.Pixel);
            // ActualWidth is from the last layout pass, so the header columns follow the data
            // columns as measured before this row was laid out.
            Col2Title.Width = new GridLength(Col2Data.ActualWidth, GridUnitType.Pixel);
            // Scroll to bottom
            Scroll_Drivers.LineDown();
        }

        /// ///////////////////////////////////////////////////////////////////////////////
        /// //                           WINDOWS EVENTS / ACTIONS                      ////
        /// ///////////////////////////////////////////////////////////////////////////////

        // Enable drag for windows Drivers
        private void Drag_Win_Drivers_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove returns only when the mouse button is released, so the checks below see the
            // window's final position.
            DragMove();
            Check_horizontal_Position();
            Check_vertical_Position();
        }

        ///////////////////////////////////////////////////////////////////////////////
        //                            WINDOWS RESIZE - BOUTON HEIGHT AND WIDTH       //
        ///////////////////////////////////////////////////////////////////////////////

        // This part if for main window resize + or - w / h buttons
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Forces the width back to height × MyRatio after any size change; e.g. ratio 1.5 and
            // height 400 give width 600. Setting the same width again causes no further change, so
            // the handler does not loop.
            if (Ratio_ON)
            {
                MainWin.Width = MainWin.Height * Settings_Drivers.MyRatio;
            }
            Check_horizontal_Position();
            Check_vertical_Position();
        }

        private void Check_horizontal_Position()
        {
            // Space left between the window's right edge and the primary screen's right edge;
            // below 150 pixels, one more 150-pixel width step does not fit.
            double dist_right_width = SystemParameters.PrimaryScreenWidth - Left - Width;
            if (dist_right_width < 150)
            {
                width_inc_png.Opacity = 0.4;
                width_inc_png.IsEnabled = false;
            }
            else
            {
                // Re-enables + only while fewer than 2 width steps are taken, so moving the window
                // never unlocks the button past its limit.
                if (Settings_Drivers.incdecwidth < 2)
                {
                    width_inc_png.Opacity = 1;
                    width_inc_png.IsEnabled = true;
                }
            }

        }
        private void Check_vertical_Position()
        {
            double dist_below_height = SystemParameters.PrimaryScreenHeight - Top - Height;
            // Below 170 pixels of space under the window, the + height button is dimmed and
            // disabled.
            if (dist_below_height < 170)
            {
                height_inc_png.Opacity = 0.4;
                height_inc_png.IsEnabled = false;
            }
            else
            {
                // Same guard as for width, with a limit of 3 height steps.
                if (Settings_Drivers.incdecheight < 3)
                {
                    height_inc_png.Opacity = 1;
                    height_inc_png.IsEnabled = true;
                }
            }

        }
        ///////////////////////////////////////////////////////////////////////////////

        // RESIZE WIDTH WITH BUTTON + AND -
        private void Increase_Width_Grid(object sender, MouseButtonEventArgs e)
        {
            
            // Widens the panel, grid and window together by 150 pixels; the counter goes from 0 up
            // to 2, where + is disabled.
            Settings_Drivers.incdecwidth++;
            // Cleared while the width is set, then MyRatio is recomputed from the new size, so a
            // later size-change pass keeps the new width instead of restoring the old ratio. E.g.
            // 600×400 widened to 750×400 gives a ratio of 1.875.
            Ratio_ON = false;
            StackPanel_1.Width = StackPanel_1.Width + 150;
            Main_GRID.Width = Main_GRID.Width + 150;
            MainWin.Width = MainWin.Width + 150;
            Ratio_ON = true;
            // Recalculate MyRatio WIDTH/HEIGHT
            Settings_Drivers.MyRatio = this.Width / this.Height;
            if (Settings_Drivers.incdecwidth > 0)
            {
                width_dec_png.Opacity = 1;
                width_dec_png.IsEnabled = true;
            }
            // Disables + at the second step; the position check also disables it when the screen
            // edge is too near.
            if (Settings_Drivers.incdecwidth == 2)
            {
                width_inc_png.Opacity = 0.4;
                width_inc_png.IsEnabled = false;
            }
        }

        private void Decrease_Width_Grid(object sender, MouseButtonEventArgs e)
        {
            
            // Reverses one 150-pixel width step on the same three elements and recomputes the
            // ratio.
            Settings_Drivers.incdecwidth--;
            Ratio_ON = false;
            StackPanel_1.Width = StackPanel_1.Width - 150;
            Main_GRID.Width = Main_GRID.Width - 150;
            MainWin.Width = MainWin.Width - 150;
            Ratio_ON = true;
            // Recalculate MyRatio WIDTH/HEIGHT
            Settings_Drivers.MyRatio = this.Width / this.Height;
            // Any step below the maximum re-enables +, and reaching 0 disables −, so the counter
            // stays between 0 and 2 through the buttons.
            if (Settings_Drivers.incdecwidth < 2)
            {
                width_inc_png.Opacity = 1;
                width_inc_png.IsEnabled = true;
            }
            if (Settings_Drivers.incdecwidth == 0)
            {
                width_dec_png.Opacity = 0.4;
                width_dec_png.IsEnabled = false;
            }
        }

        // RESIZE HEIGHT WITH BUTTON + AND -
        private void Increase_Height_Grid(object sender, MouseButtonEventArgs e)
        {
            
            // Adds 125 pixels to the panel, main grid, driver grid and window; the counter goes
            // from 0 up to 3.
            Settings_Drivers.incdecheight++;
            Ratio_ON = false;
            StackPanel_1.Height = StackPanel_1.Height + 125;
            Main_GRID.Height = Main_GRID.Height + 125;
            GridDrivers.Height = GridDrivers.Height + 125;
            // MinHeight grows with Height, so the driver grid cannot shrink back below the new
            // size.
            GridDrivers.MinHeight = GridDrivers.MinHeight + 125;
            MainWin.Height = MainWin.Height + 125;
            Ratio_ON = true;
            // Recalculate MyRatio WIDTH/HEIGHT
            Settings_Drivers.MyRatio = this.Width / this.Height;
            if (Settings_Drivers.incdecheight > 0)
            {
                height_dec_png.Opacity = 1;
                height_dec_png.IsEnabled = true;
            }
            // At the third step + is disabled, leaving only − usable.
            if (Settings_Drivers.incdecheight == 3)
            {
                height_inc_png.Opacity = 0.4;
                height_inc_png.IsEnabled = false;
            }
        }

        private void Decrease_Height_Grid(object sender, MouseButtonEventArgs e)
        {
            
            // Reverses one 125-pixel height step on all five values and recomputes the ratio; − is
            // disabled again at 0.
            Settings_Drivers.incdecheight--;
            Ratio_ON = false;
            StackPanel_1.Height = StackPanel_1.Height - 125;
            Main_GRID.Height = Main_GRID.Height - 125;
            GridDrivers.Height = GridDrivers.Height - 125;
            GridDrivers.MinHeight = GridDrivers.MinHeight - 125;
            MainWin.Height = MainWin.Height - 125;
            Ratio_ON = true;
            // Recalculate MyRatio WIDTH/HEIGHT
            Settings_Drivers.MyRatio = this.Width / this.Height;
            if (Settings_Drivers.incdecheight < 3)
            {
                height_inc_png.Opacity = 1;
                height_inc_png.IsEnabled = true;
            }
            if (Settings_Drivers.incdecheight == 0)
            {
                height_dec_png.Opacity = 0.4;
                height_dec_png.IsEnabled = false;
            }
        }

        /// <summary>
        /// Writes the current sizes of the window, main grid, stack panel, main grid rows and
        /// driver grid to the console.
        /// </summary>
        void conswrite()
        {
            System.Console.WriteLine("MainWin.Width      : " + MainWin.Width + "     MainWin.Height      : " + MainWin.Height);
            System.Console.WriteLine("Main_GRID.Width    : " + Main_GRID.Width + "     Main_GRID.Height    : " + Main_GRID.Height);
            System.Console.WriteLine("StackPanel_1.Width : " + StackPanel_1.Width + "     StackPanel_1.Height : " + StackPanel_1.Height);
            System.Console.WriteLine("Main_GRID_H1 : " + Main_GRID_H1.Height + "   Main_GRID_H2 : " + Main_GRID_H2.Height + " Main_GRID_H3 : " + Main_GRID_H3.Height + " Main_GRID_H4 : " + Main_GRID_H4.Height);
            System.Console.WriteLine("GridDrivers : " + GridDrivers.Height);
            System.Console.WriteLine("-----------------------------------------------------------------------------------------------------------------");

        }

        // Error Number ID function
        public string GetErrorNumber(string ErrorText)
        {
            // Extracts the code between "(Error " and the next ')'; e.g. "Unable to load ...
            // (Error 0x0000abcd)" gives "0x0000abcd".
            int FirstIndex = ErrorText.IndexOf("(Error ");
            // When "(Error " is missing, FirstIndex is -1 and the search starts at 0, which is
            // still a valid index.
            int LastIndex = ErrorText.IndexOf(")", FirstIndex + 1);
            // Requires both markers in order, otherwise "#NA" is returned.
            if (FirstIndex > -1 && LastIndex > FirstIndex)
            {
                // The substring still starts with "(Error ", which Replace removes; the closing
                // ')' is already outside the range.
                string ErrorNum = ErrorText.Substring(FirstIndex, LastIndex - FirstIndex).Replace("(Error ", "");
                return (ErrorNum);
            }
            else
            {
                return ("#NA");
            }
        }


        ///////////////////////////////////////////////////////////////////////////////
        //                            WINDOWS CLOSE ACTION - CROSS)                  //
        ///////////////////////////////////////////////////////////////////////////////


        // Windows Drivers CLOSE
        private void Close_Win_Drivers(object sender, RoutedEventArgs e)
        {
            // Close raises the window's closing events synchronously, so the flag below is still
            // true while they run.
            this.Close();
            // Create settings = false
            Settings.Win_Drivers_Create = false;
        }

    }
}
