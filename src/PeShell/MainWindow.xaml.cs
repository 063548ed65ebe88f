/*
 * Runs a launcher bar docked at the top of the primary screen. Start_MainWindow reads
 * Settings.ini, or writes a default one if it is absent, then sizes the bar from screen
 * percentages, applies the chosen keyboard layout through WPEUTIL and builds quick-launch buttons.
 * Pop-up windows (start menu, info, drivers, settings, keyboard list) are toggled from mouse
 * handlers and placed just below the bar. State shared with those windows lives in static fields
 * on Settings. While the settings window is open, a one-second timer polls Settings.ApplyChange
 * and, once it is set, rebuilds the bar by rerunning ReadIni, CreateCmdButton and CreateQuickIcon
 * in the same order as at startup.
 */
using PeShell.Properties;
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Management;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Image = System.Windows.Controls.Image;
using Point = System.Windows.Point;

namespace PeShell
{
    /// <summary>
    /// Logique d'interaction pour MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Created lazily by Launch_Info_Fn and Launch_Drivers_Fn; Settings.Win_Info_Create and
        /// Settings.Win_Drivers_Create record whether they exist yet.
        /// </summary>
        Window Win_Info;
        Window Win_Drivers;

        /// <summary>
        /// AutoHide starts from the ini value but is then rewritten by ShowMainWindows and
        /// HideMainWindows, so at run time it reflects the pin state that HideMyLauncher checks.
        /// </summary>
        bool AutoHide;
        bool StartHide;
        /// <summary>
        /// Percentages of the primary screen that ReadIni applies to the bar; the defaults of 100
        /// and 6 give 1920 x 64 on a 1920 x 1080 screen.
        /// </summary>
        int PercentWidth;
        int PercentHeight;

        /// <summary>
        /// Each Task flag shows or collapses one icon in ReadIni; TaskUSB also decides, in
        /// Start_MainWindow only, whether the USB watchers are started.
        /// </summary>
        bool TaskKeyboard;
        bool TaskUSB;
        bool TaskInfo;
        bool TaskAutoRunInfo;
        bool TaskSettings;
        bool DisplayCMD;
        bool DisplayRegedit;
        bool TaskAddDriver;
        string Driverpath;

        /// <summary>
        /// Loaded from the WmiCar, WmiItem and WmiClass keys, defaulting to 4, "model" and
        /// "Win32_ComputerSystem".
        /// </summary>
        int WMICar;
        string WMIItem;
        string WMIClass;

        bool TaskFolderALL;
        string StartPath;
        /// <summary>
        /// Built once with the main window and reused on every toggle; it is replaced only in
        /// CheckApplyChange when Settings.ReloadStartPath is set.
        /// </summary>
        Window Win_Start = new Win_Start();

        double MainScreenWidth;
        double MainScreenHeight;
        Window Browse_Win = new Browse_Win();
        /// <summary>
        /// False until Launch_Start first positions Win_Start; resetting it to false makes the next
        /// open set the position again.
        /// </summary>
        bool Win_Start_Create = false;
        /// <summary>
        /// Filled from index 0 in file order by QuickLaunch lines, so non-null entries always form
        /// a prefix; lines after the ninth are dropped.
        /// </summary>
        string[] PathIcon = new string[9];
        /// <summary>
        /// Replaced by a fresh timer each time the settings window opens.
        /// </summary>
        DispatcherTimer WaitSettings = new DispatcherTimer();
        DispatcherTimer ChangeStart = new DispatcherTimer();

        public MainWindow()
        {
            InitializeComponent();

            // get the screen dimension 
            MainScreenWidth = SystemParameters.PrimaryScreenWidth;
            // Primary screen size in device-independent units, the base for every percentage-based
            // size below.
            MainScreenHeight = SystemParameters.PrimaryScreenHeight;

            // config main MinWidth
            MyWindow.MinWidth = MainScreenWidth * 50 / 100;
            MyWindow.MaxWidth = MainScreenWidth;
            MyWindow.MinHeight = MainScreenHeight * 3 / 100;
            MyWindow.MaxHeight = MainScreenHeight * 10 / 100;

            // launch clock
            DispatcherTimer uiTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            uiTimer.Tick += timer_Tick;
            uiTimer.Start();
        }

        /// <summary>
        /// Runs on the WMI watcher's thread rather than the UI thread; it lists every property of
        /// the inserted Win32_USBHub instance, one "Name = Value" line each, in a message box.
        /// </summary>
        private void DeviceInsertedEvent(object sender, EventArrivedEventArgs e)
        {
            string WMIList = "";
            ManagementBaseObject Result = (ManagementBaseObject)e.NewEvent["TargetInstance"];
            foreach (PropertyData data in Result.Properties)
            {
                WMIList += data.Name + " = " + data.Value + "\n\r";
            }
            MessageBox.Show(WMIList);
        }

        /// <summary>
        /// Same listing for a removed hub; TargetInstance carries the deleted instance's last
        /// property values.
        /// </summary>
        private void DeviceRemovedEvent(object sender, EventArrivedEventArgs e)
        {
            string WMIList = "";
            ManagementBaseObject Result = (ManagementBaseObject)e.NewEvent["TargetInstance"];
            foreach (PropertyData data in Result.Properties)
            {
                WMIList += data.Name + " = " + data.Value + "\n\r";
            }
            MessageBox.Show(WMIList);
        }

        /// <summary>
        /// Time uses a 24-hour "HH:mm" pattern; the date uses the current culture's short format.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            // CLOCK 
            TextBox_Time.Text = DateTime.Now.ToString("HH:mm");
            TextBox_Date.Text = DateTime.Now.ToShortDateString();

        }

        private void ShutDownApp(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }

        /// <summary>
        /// ReadIni must run first, because TaskUSB, DisplayCMD, DisplayRegedit and PathIcon all
        /// come from it.
        /// </summary>
        private void Start_MainWindow(object sender, RoutedEventArgs e)
        {

            ReadIni();                  // Read Ini File
            if (TaskUSB)                // USB events
            {
                // WITHIN 2 asks WMI to poll for hub creation and deletion every 2 seconds; both
                // watchers are held only in locals once started.
                ManagementEventWatcher USBInserted = new ManagementEventWatcher("root\\CIMV2", "SELECT * FROM __InstanceCreationEvent WITHIN 2 WHERE TargetInstance ISA 'Win32_USBHub'");
                USBInserted.EventArrived += DeviceInsertedEvent;
                USBInserted.Start();
                ManagementEventWatcher USBRemoved = new ManagementEventWatcher("root\\CIMV2", "SELECT * FROM __InstanceDeletionEvent WITHIN 2 WHERE TargetInstance ISA 'Win32_USBHub'");
                USBRemoved.EventArrived += DeviceRemovedEvent;
                USBRemoved.Start();
            }
            // CMD and Regedit go into Stack_Quick before the configured paths, so they always
            // appear first.
            CreateCmdButton();          // create CMD
            CreateQuickIcon();          // create QuickIcon

        }

        /// <summary>
        /// Every field and the keyboard table are reset to defaults before parsing, so keys missing
        /// from the file keep their defaults, and a reread through CheckApplyChange drops earlier
        /// values.
        /// </summary>
        public void ReadIni()
        {

            MyWindow.Top = 0; MyWindow.Left = 0;

            AutoHide = false;
            StartHide = false;
            PercentWidth = 100;
            PercentHeight = 6;

            TaskKeyboard = true;
            TaskUSB = false;
            TaskInfo = true;
            TaskAutoRunInfo = false;
            TaskSettings = true;

            DisplayCMD = true;
            DisplayRegedit = true;
            TaskAddDriver = false;
            Driverpath = "";
            WMICar = 4;
            WMIItem = "model";
            WMIClass = "Win32_ComputerSystem";

            TaskFolderALL = false;
            StartPath = "";

            // Five default layouts in the slots addressed by Settings.ActualKeyb; KeybDis_n and
            // KeybLay_n keys override slot n.
            Settings.KeybDisplay[0] = "en-US";
            Settings.KeybLayout[0] = "0409:00000409";
            Settings.KeybDisplay[1] = "en-GB";
            Settings.KeybLayout[1] = "0809:00000809";
            Settings.KeybDisplay[2] = "fr-FR";
            Settings.KeybLayout[2] = "040c:0000040c";
            Settings.KeybDisplay[3] = "de-DE";
            Settings.KeybLayout[3] = "0407:00000407";
            Settings.KeybDisplay[4] = "es-ES";
            Settings.KeybLayout[4] = "040a:0000040a";
            Settings.ActualKeyb = 0;

            // The ini file lives in the executable's folder (Settings.MyPath).
            if (File.Exists(Settings.MyPath + "\\Settings.ini"))
            {
                string line;
                int PathCount = 0;
                int I = 0;

                // lecture du fichier ini
                StreamReader sr = new StreamReader(Settings.MyPath + "\\Settings.ini");
                // Each line is split on '='. Headers and blank lines give a one-element array
                // whose key matches nothing, so tmpline[1] is never read for them. bool.Parse and
                // int.Parse accept the padding spaces around values, but a value that fails to
                // parse throws out of ReadIni.
                while ((line = sr.ReadLine()) != null)
                {
                    string[] tmpline = line.Split('=');

                    if (tmpline[0].Trim() == "AutoHide") { AutoHide = bool.Parse(tmpline[1]); }
                    if (tmpline[0].Trim() == "StartHide") { StartHide = bool.Parse(tmpline[1]); }
                    if (tmpline[0].Trim() == "PercentWidth") { PercentWidth = int.Parse(tmpline[1]); }
                    if (tmpline[0].Trim() == "PercentHeight") { PercentHeight = int.Parse(tmpline[1]); }

                    if (tmpline[0].Trim() == "TaskKeyboard") { TaskKeyboard = bool.Parse(tmpline[1]); }
                    if (tmpline[0].Trim() == "TaskUSB") { TaskUSB = bool.Parse(tmpline[1]); }
                    if (tmpline[0].Trim() == "TaskInfo") { TaskInfo = bool.Parse(tmpline[1]); }
                    if (tmpline[0].Trim() == "TaskAutoRunInfo") { TaskAutoRunInfo = bool.Parse(tmpline[1]); }
                    if (tmpline[0].Trim() == "TaskSettings") { TaskSettings = bool.Parse(tmpline[1]); }

                    if (tmpline[0].Trim() == "DisplayCMD") { DisplayCMD = bool.Parse(tmpline[1]); }
                    if (tmpline[0].Trim() == "DisplayRegedit") { DisplayRegedit = bool.Parse(tmpline[1]); }

                    if (tmpline[0].Trim() == "StartMenuPath") { StartPath = tmpline[1].Trim(); Settings.StartPath_x64 = StartPath; }
                    // Repeated QuickLaunch keys fill PathIcon in order until its nine slots are
                    // used.
                    if (tmpline[0].Trim() == "QuickLaunch") { if (PathCount < PathIcon.Length) { PathIcon[PathCount] = tmpline[1].Trim(); PathCount++; } }

                    // For every line, checks the keys KeybDis_0..KeybDis_4 and
                    // KeybLay_0..KeybLay_4.
                    for (I = 0; I < 5; I++)
                    {
                        if (tmpline[0].Trim() == "KeybDis_" + I) { Settings.KeybDisplay[I] = tmpline[1].Trim(); }
                        if (tmpline[0].Trim() == "KeybLay_" + I) { Settings.KeybLayout[I] = tmpline[1].Trim(); }
                    }

                    // Must stay within 0..4, since it later indexes the five-slot keyboard arrays.
                    if (tmpline[0].Trim() == "ActualKeyb") { Settings.ActualKeyb = int.Parse(tmpline[1]); }

                    if (tmpline[0].Trim() == "TaskAddDriver") { TaskAddDriver = bool.Parse(tmpline[1]); }
                    if (tmpline[0].Trim() == "DriverPath") { Driverpath = tmpline[1].Trim(); }

                    if (tmpline[0].Trim() == "WmiCar") { WMICar = int.Parse(tmpline[1]); }
                    if (tmpline[0].Trim() == "WmiItem") { WMIItem = tmpline[1].Trim(); }
                    if (tmpline[0].Trim() == "WmiClass") { WMIClass = tmpline[1].Trim(); }

                    if (tmpline[0].Trim() == "TaskFolderALL") { TaskFolderALL = bool.Parse(tmpline[1]); }

                }

                sr.Close();
            }
            else
            {

                // Create File
                using (StreamWriter sw = File.CreateText(Settings.MyPath + "\\Settings.ini"))
                {
                    sw.WriteLine("Create By MainWindows");
                    sw.WriteLine("");
                    sw.WriteLine("[Display]");
                    sw.WriteLine("AutoHide      = False");
                    sw.WriteLine("StartHide     = False");
                    sw.WriteLine("PercentWidth  = 100");
                    sw.WriteLine("PercentHeight = 6");
                    sw.WriteLine("");
                    sw.WriteLine("[TaskBar Icons]");
                    sw.WriteLine("TaskKeyboard    = True");
                    sw.WriteLine("TaskUSB         = False");
                    sw.WriteLine("TaskInfo        = True");
                    sw.WriteLine("TaskAutoRunInfo = False");
                    sw.WriteLine("TaskSettings    = True");
                    sw.WriteLine("");
                    sw.WriteLine("[Quick launch]");
                    sw.WriteLine("DisplayCMD      = True");
                    sw.WriteLine("DisplayRegedit  = True");
                    sw.WriteLine("");
                    sw.WriteLine("[Start Menu]");
                    sw.WriteLine("StartMenuPath   =");
                    sw.WriteLine("");

                    sw.WriteLine("[Keyboard]");
                    for (int I = 0; I < 5; I++)
                    {
                        // Writes the keyboard table as it stands at this point, which is the
                        // default table set at the top of ReadIni.
                        sw.WriteLine("KeybDis_" + I + "     = " + Settings.KeybDisplay[I]);
                        sw.WriteLine("KeybLay_" + I + "     = " + Settings.KeybLayout[I]);
                    }
                    sw.WriteLine("ActualKeyb    = " + Settings.ActualKeyb);

                    sw.WriteLine("");

                    sw.WriteLine("TaskAddDriver = False");
                    sw.WriteLine("DriverPath    =");
                    sw.WriteLine("WmiCar        = 4");
                    sw.WriteLine("WmiItem       = model");
                    sw.WriteLine("WmiClass      = Win32_ComputerSystem");
                    sw.WriteLine("TaskFolderALL = False");

                    sw.Close();
                }
            }

            // application de pourcentage
            MyWindow.Width = Math.Truncate(MainScreenWidth * PercentWidth / 100);
            MyWindow.Height = Math.Truncate(MainScreenHeight * PercentHeight / 100);

            // Set AutoHide Mode
            if (AutoHide) { HideMainWindows(); }
            else { ShowMainWindows(); };

            // Set StartHide Mode
            if (StartHide) { MyWindow.Top = 3 - MyWindow.Height; }
            else { MyWindow.Top = 0; };

            // Set TaskKeyboard Mode
            if (TaskKeyboard) { Keyboard_png.Visibility = Visibility.Visible; }
            else { Keyboard_png.Visibility = Visibility.Collapsed; }
            // Set TaskUSB Setting
            if (TaskUSB) { USB_png.Visibility = Visibility.Visible; }
            else { USB_png.Visibility = Visibility.Collapsed; }
            // Set TaskInfo Setting
            if (TaskInfo) { Info_png.Visibility = Visibility.Visible; }
            else { Info_png.Visibility = Visibility.Collapsed; }
            // Set TaskSettings Mode
            if (TaskSettings) { Settings_png.Visibility = Visibility.Visible; }
            else { Settings_png.Visibility = Visibility.Collapsed; }

            // Lauch Win_Info and Win_Drivers
            if (TaskAutoRunInfo) { Launch_Info_Fn(); }
            if (TaskAddDriver) { Launch_Drivers_Fn(); }

            // Example: slot 0 sends "SetKeyboardLayout 0409:00000409" after spaces and double
            // quotes are removed. If WPEUTIL cannot be started, the empty catch lets the bar
            // finish loading.
            SelectedKeyb.Text = Settings.KeybDisplay[Settings.ActualKeyb];
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.FileName = "WPEUTIL";
            startInfo.Arguments = "SetKeyboardLayout " + Settings.KeybLayout[Settings.ActualKeyb].Replace(" ", "").Replace("\"", "");
            startInfo.RedirectStandardOutput = true;
            startInfo.RedirectStandardError = true;
            startInfo.UseShellExecute = false;
            startInfo.CreateNoWindow = true;

            var proc = new System.Diagnostics.Process();
            proc.StartInfo = startInfo;
            proc.EnableRaisingEvents = true;

            try
            {
                proc.Start();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Each button sits in its own transparent Grid in Stack_Quick. Its Tag must match a case
        /// label in LaunchQuickIcon.
        /// </summary>
        public void CreateCmdButton()
        {

            // Create Me QuickIcon
            if (DisplayCMD)
            {
                Grid QGridCMD = new Grid(); QGridCMD.Background = new SolidColorBrush(Colors.Transparent);
                Stack_Quick.Children.Add(QGridCMD);

                Button MyButtonCMD = new Button();
                MyButtonCMD.Click += LaunchQuickIcon;
                MyButtonCMD.Tag = "CMD Prompt";

                Image MyImageCMD = new Image();
                BitmapImage BitmapImageCMD = new BitmapImage(new Uri("images\\CMD.png", UriKind.Relative));
                MyImageCMD.Source = BitmapImageCMD;
                MyImageCMD.ToolTip = "Command Prompt";

                MyButtonCMD.Content = MyImageCMD;
                MyButtonCMD.Style = (Style)FindResource("QuickButton");

                QGridCMD.Children.Add(MyButtonCMD);
            }

            // Create Me QuickIcon
            if (DisplayRegedit)
            {
                Grid QGridREG = new Grid(); QGridREG.Background = new SolidColorBrush(Colors.Transparent);
                Stack_Quick.Children.Add(QGridREG);

                Button MyButtonREG = new Button();
                MyButtonREG.Click += LaunchQuickIcon;
                MyButtonREG.Tag = "Regedit";

                Image MyImageRegedit = new Image();
                BitmapImage BitmapImageRegedit = new BitmapImage(new Uri("images\\Regedit.png", UriKind.Relative));
                MyImageRegedit.Source = BitmapImageRegedit;
                MyImageRegedit.ToolTip = "Regedit";

                MyButtonREG.Content = MyImageRegedit;

                MyButtonREG.Style = (Style)FindResource("QuickButton");

                QGridREG.Children.Add(MyButtonREG);
            }
        }

        /// <summary>
        /// The number of non-null entries is also the index bound, which holds because PathIcon is
        /// filled as a prefix. Paths starting with '\' get the executable's drive: "\Tools\a.exe"
        /// run from "X:\PeShell" becomes "X:\Tools\a.exe".
        /// </summary>
        public void CreateQuickIcon()
        {

            int PathNumber = PathIcon.Where(s => s != null).Count();  // count real path
            string QuickPath;

            Grid[] QGridIco = new Grid[PathNumber];
            Array.Clear(QGridIco, 0, QGridIco.Length);

            // Create QuickIcon
            for (int i = 0; i < PathNumber; i++)
            {
                QuickPath = PathIcon[i];
                if (QuickPath.StartsWith(@"\")) { QuickPath = Settings.RootPath + QuickPath; }

                QGridIco[i] = new Grid();
                QGridIco[i].Name = "GridIco" + i;
                QGridIco[i].Background = new SolidColorBrush(Colors.Transparent);
                Stack_Quick.Children.Add(QGridIco[i]);

                Button MyButtonPath = new Button();
                MyButtonPath.Click += LaunchQuickIcon;

                // The resolved path goes into Tag, so LaunchQuickIcon's default branch starts
                // exactly what is shown in the tooltip.
                MyButtonPath.Tag = QuickPath;
                MyButtonPath.ToolTip = QuickPath;

                Image MyImagePath = new Image();

                // The GDI icon is turned into a WPF image by saving it as PNG to memory and
                // decoding it. The bitmap and icon are disposed once saved, and the Seek back to 0
                // lets the decoder read from the start.
                if (File.Exists(QuickPath))
                {
                    Icon iconForFile = System.Drawing.Icon.ExtractAssociatedIcon(QuickPath);
                    Bitmap bmp = iconForFile.ToBitmap();

                    MemoryStream stream = new MemoryStream();
                    bmp.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                    bmp.Dispose(); iconForFile.Dispose();
                    stream.Seek(0, SeekOrigin.Begin);

                    PngBitmapDecoder decoder = new PngBitmapDecoder(stream, BitmapCreateOptions.None, BitmapCacheOption.Default);
                    MyImagePath.Source = decoder.Frames[0];
                    MyImagePath.ToolTip = Path.GetFileNameWithoutExtension(QuickPath);
                }
                else
                {
                    // A missing file still gets a button with a placeholder image; clicking it
                    // shows the file-not-found warning.
                    BitmapImage BitmapImagePath = new BitmapImage(new Uri("FileNotFound.png", UriKind.Relative));
                    MyImagePath.Source = BitmapImagePath;
                    MyImagePath.ToolTip = "File not found - Check your settings";
                }

                MyButtonPath.Content = MyImagePath;
                MyButtonPath.Style = (Style)FindResource("QuickButton");

                QGridIco[i].Children.Add(MyButtonPath);
            }
        }

        /// <summary>
        /// Brings the bar fully on screen whatever the pin state.
        /// </summary>
        public void ShowMyLauncher(object sender, MouseEventArgs e)
        {
            if (MyWindow.Top != 0) { MyWindow.Top = 0; }

        }

        /// <summary>
        /// Hides the bar only when it is unpinned, leaving the same 3-unit strip as StartHide.
        /// </summary>
        public void HideMyLauncher(object sender, MouseEventArgs e)
        {
            if (AutoHide)
            {
                MyWindow.Top = 3 - MyWindow.Height;
            }
        }

        private void PinLauncher(object sender, MouseEventArgs e)
        {
            ShowMainWindows();
        }

        private void UnPinLauncher(object sender, MouseEventArgs e)
        {
            HideMainWindows();
        }

        /// <summary>
        /// Pinned state: the bar can be resized with the grip, and because AutoHide is false,
        /// HideMyLauncher leaves it in place.
        /// </summary>
        public void ShowMainWindows()
        {
            Pin_png.Visibility = Visibility.Visible;
            UnPin_png.Visibility = Visibility.Hidden;
            MyWindow.ResizeMode = ResizeMode.CanResizeWithGrip;
            AutoHide = false;
        }

        public void HideMainWindows()
        {
            Pin_png.Visibility = Visibility.Hidden;
            UnPin_png.Visibility = Visibility.Visible;
            MyWindow.ResizeMode = ResizeMode.NoResize;
            AutoHide = true;
        }

        /// <summary>
        /// Builds a new Keyb_List on each call and places it 30 units left of the keyboard icon,
        /// just below the bar. A new Window starts Collapsed, so the else branch, which makes it
        /// Visible, is what shows it.
        /// </summary>
        public void Launch_Keyb(object sender, MouseEventArgs e)
        {
            // Calculation of position
            Point pos = Keyboard_img.TransformToAncestor(MyWindow).Transform(new Point(0, 0));

            Window Win_Keyb = new Keyb_List();
            Win_Keyb.Left = pos.X - 30;
            Win_Keyb.Top = MyWindow.Height + 5;
            Win_Keyb.ShowInTaskbar = false;

            if (Win_Keyb.Visibility == Visibility.Visible)
            {
                Win_Keyb.Visibility = Visibility.Collapsed;
                Win_Keyb.Close();
            }
            else
            {
                Win_Keyb.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Polled once a second by WaitSettings. Stack_Quick and PathIcon are cleared before
        /// rereading, so QuickLaunch entries fill again from slot 0 and buttons are not duplicated.
        /// The timer stops after one applied change. When ReloadStartPath is set, a new start menu
        /// is built so its contents are read again, and its position is cleared.
        /// </summary>
        public void CheckApplyChange(object sender, EventArgs e)
        {
            if (Settings.ApplyChange)
            {
                Stack_Quick.Children.Clear();
                Array.Clear(PathIcon, 0, PathIcon.Length);

                ReadIni();                  // Read Ini File
                CreateCmdButton();          // create CMD
                CreateQuickIcon();          // create QuickIcon

                WaitSettings.Stop();
                Settings.ApplyChange = false;

                if (Settings.ReloadStartPath)
                {
                    Win_Start.Close();
                    Win_Start = new Win_Start();
                    Win_Start_Create = false;
                    Settings.ReloadStartPath = false;
                }
            }
        }

        /// <summary>
        /// "CMD Prompt" and "Regedit" are fixed tags. Any other tag is a full path, checked for
        /// existence before it is started, and start errors are shown as "HResult : message".
        /// </summary>
        private void LaunchQuickIcon(object sender, RoutedEventArgs e)
        {
            switch ((sender as Button).Tag.ToString())
            {
                case "CMD Prompt":
                    Process.Start("cmd");
                    break;

                case "Regedit":
                    try
                    {
                        Process.Start("Regedit");
                    }
                    catch (Exception f)
                    {
                        MessageBox.Show(f.HResult + " : " + f.Message);
                    }
                    break;

                default:
                    if (File.Exists((sender as Button).Tag.ToString()))
                    {
                        try
                        {
                            {
                                Process.Start((sender as Button).Tag.ToString());
                            }
                        }
                        catch (Exception f)
                        {
                            MessageBox.Show(f.HResult + " : " + f.Message);
                        }
                    }

                    else
                    {
                        MessageBox.Show("File Not Found :\n\r" + (sender as Button).Tag.ToString(), "Check Settings.ini", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                    break;
            }
        }


        /// <summary>
        /// Marks the start menu for rebuilding; the rebuild itself happens on the next applied
        /// change in CheckApplyChange.
        /// </summary>
        public void MainWindowChange(object sender, RoutedEventArgs e)
        {
            Win_Start_Create = false;
            Settings.ReloadStartPath = true;
        }


        public void Launch_Info(object sender, MouseEventArgs e)
        {
            Launch_Info_Fn();
        }

        public void Launch_Drivers(object sender, MouseEventArgs e)
        {
            Launch_Drivers_Fn();
        }

        /// <summary>
        /// The first call passes the bar size through Settings.MyWindowWidth and
        /// Settings.MyWindowHeight, then creates and shows the window. For a 1920 x 64 bar that
        /// places it at Left 1500, Top 84. Later calls only toggle its visibility.
        /// </summary>
        public void Launch_Info_Fn()
        {
            Settings.Win_Wait_Text = "System Information";

            if (!Settings.Win_Info_Create)
            {
                Settings.MyWindowWidth = MyWindow.Width; Settings.MyWindowHeight = MyWindow.Height;
                Win_Info = new Win_Info();
                Win_Info.Left = MyWindow.Width - 420; Win_Info.Top = MyWindow.Height + 20;
                Win_Info.Show();
                Settings.Win_Info_Create = true;
            }
            else
            {
                if (Win_Info.Visibility == Visibility.Visible)
                {
                    Win_Info.Visibility = Visibility.Collapsed;
                }
                else
                {
                    Win_Info.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Same create-then-toggle pattern as Launch_Info_Fn. Both coordinates come from the bar
        /// height: a 64-high bar gives Left 214, Top 114.
        /// </summary>
        public void Launch_Drivers_Fn()
        {

            if (!Settings.Win_Drivers_Create)
            {
                Settings.MyWindowWidth = MyWindow.Width; Settings.MyWindowHeight = MyWindow.Height;
                Win_Drivers = new Win_Drivers();
                Win_Drivers.Left = MyWindow.Height + 150; Win_Drivers.Top = MyWindow.Height + 50;
                Win_Drivers.Show();
                Settings.Win_Drivers_Create = true;
            }
            else
            {
                if (Win_Drivers.Visibility == Visibility.Visible)
                {
                    Win_Drivers.Visibility = Visibility.Collapsed;
                }
                else
                {
                    Win_Drivers.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Win_Wait_Text is set before the toggle. On the first call, or after a rebuild, the start
        /// menu is placed 5 units in from the left, just below the bar.
        /// </summary>
        public void Launch_Start(object sender, MouseEventArgs e)
        {
            Settings.Win_Wait_Text = "Start Menu";

            if (!Win_Start_Create)
            {
                Win_Start.Left = 5; Win_Start.Top = MyWindow.Height + 5;
                Win_Start.ShowInTaskbar = false;
                Win_Start_Create = true;
            }

            if (Win_Start.Visibility == Visibility.Visible)
            {
                Win_Start.Visibility = Visibility.Collapsed;
            }
            else
            {
                Win_Start.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Settings.Win_Settings_Open stops a second settings window from opening. Each open starts
        /// a new one-second WaitSettings timer that runs CheckApplyChange.
        /// </summary>
        public void Launch_Settings(object sender, MouseEventArgs e)
        {

            if (!Settings.Win_Settings_Open)
            {
                Settings.Win_Settings_Open = true;
                Window Win_Settings = new Win_Settings();

                Win_Settings.Left = MyWindow.Width / 2 - 250; Win_Settings.Top = MyWindow.Height + 50;
                Win_Settings.ShowInTaskbar = false;
                Win_Settings.Topmost = true;
                Win_Settings.Show();

                WaitSettings = new DispatcherTimer();
                WaitSettings.Interval = TimeSpan.FromSeconds(1);
                WaitSettings.Tick += CheckApplyChange;
                WaitSettings.Start();
            }
        }
    }
}
