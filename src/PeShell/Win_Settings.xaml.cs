/*
 * Shows the shell's settings in a window, loads them from Settings.ini under Settings.MyPath, lets
 * the user edit them, and writes them back to the same file. Start_Win_Settings must run its three
 * steps in order: the quick-launch labels are built first because ReadIniFile writes into them,
 * then the file is read into the Set* fields, then those fields are pushed onto the controls.
 * After loading, each on/off option lives only in which of its paired _On/_Off images is visible,
 * and saving reads that visibility back. The folder pickers share data with Browse_Win through
 * static Settings fields: BrowsePreviousPath/File going in, BrowseSelectedFile/Path coming out.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.IO;
using System.Windows.Input;
using System.Windows.Threading;
using System.Management;
using System.Windows.Controls;
using System.Text.RegularExpressions;

namespace PeShell
{
    public partial class Win_Settings : Window
    {
        /// <summary>
        /// Values read from the ini file, used only to set the initial state of the controls in
        /// Set_Win_Settings_Ctrl. SetTaskSettings is parsed, but the save step always writes
        /// TaskSettings as True.
        /// </summary>
        bool SetAutoHide, SetStartHide, SetTaskKeyboard, SetTaskUSB, SetTaskInfo, SetTaskAutoRunInfo, SetTaskSettings;
        bool SetDisplayCMD, SetDisplayRegedit, SetTaskAddDriver, SetTaskFolderALL;
        /// <summary>
        /// SetWMICar is the number of leading characters of the WMI property value that
        /// WMI_Local_Refresh splits off, and validation keeps it within 4 to 6.
        /// </summary>
        int SetPercentWidth, SetPercentHeight, SetWMICar;

        string SetWMIItem, SetWMIClass;
        /// <summary>
        /// These defaults match the SetWMI* start values in ReadIniFile; WMI_Default_Search copies
        /// them back into the WMI text boxes.
        /// </summary>
        int DefaultSetWMICar;
        string DefaultSetWMIItem, DefaultSetWMIClass;

        /// <summary>
        /// Each holds the result of int.TryParse from the last validation pass and is overwritten
        /// on every save or refresh.
        /// </summary>
        bool PercentWidth_isnumeric, PercentHeight_isnumeric, WMICar_isnumeric;
        /// <summary>
        /// There are ten quick-launch slots, and each slot's index is both its Tag and its grid
        /// row. A NewPath label whose Content is exactly "Add Icon ..." counts as an empty slot
        /// everywhere in this class.
        /// </summary>
        Label[] NewPath = new Label[10];
        Label[] DelPath = new Label[10];

        /// <summary>
        /// This is the normal text and border colour, restored on fields that pass validation;
        /// failing fields are painted Brushes.Red instead.
        /// </summary>
        SolidColorBrush Mybrush = new SolidColorBrush(Color.FromArgb(255, 50, 72, 115));

        /// <summary>
        /// Set by any failed check in Save_Ini_Apply so that later checks know not to reset the
        /// shared Main colour and the write can be skipped. WMI_Local_Refresh also clears it.
        /// </summary>
        bool NumericError;

        void Drag_Win_Settings_MouseDown(object sender, MouseButtonEventArgs e) { DragMove(); }

        public Win_Settings()
        {
            InitializeComponent();
            // Only the height follows the content, so the width set in XAML stays fixed.
            SizeToContent = SizeToContent.Height;
        }

        void Start_Win_Settings(object sender, RoutedEventArgs e)
        {
            // The order matters: ReadIniFile fills NewPath/DelPath, which must already exist, and
            // Set_Win_Settings_Ctrl reads the fields that ReadIniFile sets.
            CreateQuickLaunchList();
            ReadIniFile();
            Set_Win_Settings_Ctrl();
        }

        /// <summary>
        /// Adds 20 labels to GridListQuick: a hidden "X" delete label in column 0 and an "Add Icon
        /// ..." label in column 1 for rows 0–9. Both get their Tag set to the row, so the click
        /// handlers can find the slot.
        /// </summary>
        void CreateQuickLaunchList()
        {
            for (int i = 0; i <= 9; i++)
            {
                // DELETE PATH
                DelPath[i] = new Label(); DelPath[i].Tag = i;
                // Styles are looked up by key in the window's own Resources and cast; a missing
                // key yields a null style rather than an exception.
                DelPath[i].Style = (Style)Resources["MyDelete"];
                DelPath[i].ToolTip = "Delete this icon"; DelPath[i].Content = "X";
                DelPath[i].Visibility = Visibility.Hidden;
                Grid.SetRow(DelPath[i], i); Grid.SetColumn(DelPath[i], 0);
                GridListQuick.Children.Add(DelPath[i]);

                // BROWSE PATH
                NewPath[i] = new Label(); NewPath[i].Tag = i;
                NewPath[i].Style = (Style)Resources["MyLabel"];
                NewPath[i].ToolTip = "Click to add an Application in Quick Launch Area";
                NewPath[i].Content = "Add Icon ...";
                // Only rows 0–2 start visible; ReadIniFile, BrowseExeForIcon and
                // DelQuickLaunchItem show and hide rows 3–9 later.
                if (i > 2) { NewPath[i].Visibility = Visibility.Hidden; }
                Grid.SetRow(NewPath[i], i); Grid.SetColumn(NewPath[i], 1);
                GridListQuick.Children.Add(NewPath[i]);
            }
        }

        void ReadIniFile()
        {
            // Every field is reset to its default first, so any key missing from the file, or a
            // missing file, keeps these values.
            SetAutoHide = false; SetStartHide = false;
            SetPercentWidth = 100; SetPercentHeight = 6;
            SetTaskKeyboard = true; SetTaskUSB = false; SetTaskInfo = true; SetTaskAutoRunInfo = false; SetTaskSettings = true;
            SetDisplayCMD = true; SetDisplayRegedit = true;
            SetTaskAddDriver = false;
            SetWMICar = 4; SetWMIItem = "model"; SetWMIClass = "Win32_ComputerSystem";
            SetTaskFolderALL = false;

            DefaultSetWMICar = 4; DefaultSetWMIItem = "model"; DefaultSetWMIClass = "Win32_ComputerSystem";
            SetTaskFolderALL = false;

            // Without the file, nothing else changes: three empty quick-launch slots stay visible
            // and the path labels keep their XAML content.
            if (File.Exists(Settings.MyPath + "\\Settings.ini") == true)
            {
                string Elements;
                // Counts the QuickLaunch entries read so far; entries fill the slots in file
                // order, and any beyond the tenth are ignored.
                int IniLine = 0;

                StreamReader myFile = new StreamReader(Settings.MyPath + "\\Settings.ini");
                while ((Elements = myFile.ReadLine()) != null)
                {
                    // Blank lines and section headers like "[Display]" split into a single element
                    // that matches no key, so Ligne[1] is never touched for them. A value that
                    // itself contains '=' keeps only the text before that second '='.
                    string[] Ligne = Elements.Split('=');
                    // Keys are trimmed because the writer pads them with spaces. Boolean.Parse and
                    // int.Parse accept the leading space left after "= ", but an unparsable value
                    // throws out of ReadIniFile.
                    if (Ligne[0].Trim() == "AutoHide") { SetAutoHide = Boolean.Parse(Ligne[1]); }
                    if (Ligne[0].Trim() == "StartHide") { SetStartHide = Boolean.Parse(Ligne[1]); }
                    if (Ligne[0].Trim() == "PercentWidth") { SetPercentWidth = int.Parse(Ligne[1]); }
                    if (Ligne[0].Trim() == "PercentHeight") { SetPercentHeight = int.Parse(Ligne[1]); }
                    if (Ligne[0].Trim() == "TaskKeyboard") { SetTaskKeyboard = Boolean.Parse(Ligne[1]); }
                    if (Ligne[0].Trim() == "TaskUSB") { SetTaskUSB = Boolean.Parse(Ligne[1]); }
                    if (Ligne[0].Trim() == "TaskInfo") { SetTaskInfo = Boolean.Parse(Ligne[1]); }
                    if (Ligne[0].Trim() == "TaskAutoRunInfo") { SetTaskAutoRunInfo = Boolean.Parse(Ligne[1]); }
                    if (Ligne[0].Trim() == "TaskSettings") { SetTaskSettings = Boolean.Parse(Ligne[1]); }

                    if (Ligne[0].Trim() == "DisplayCMD") { SetDisplayCMD = Boolean.Parse(Ligne[1]); }
                    if (Ligne[0].Trim() == "DisplayRegedit") { SetDisplayRegedit = Boolean.Parse(Ligne[1]); }
                    
                    if (Ligne[0].Trim() == "StartMenuPath") { Start_Path_x64.Content = Ligne[1].Trim(); }
                    if (Ligne[0].Trim() == "QuickLaunch")
                    {
                        if (IniLine <= 9)
                        {
                            NewPath[IniLine].Visibility = Visibility.Visible;
                            // An entry literally equal to "Add Icon ..." shows the slot but no
                            // delete button, because it counts as empty.
                            if (Ligne[1].Trim() != "Add Icon ...") { DelPath[IniLine].Visibility = Visibility.Visible; }
                            NewPath[IniLine].Content = Ligne[1].Trim(); IniLine += 1;
                        }
                    }

                    // Keyboard entries go both into the static Settings arrays, for the rest of
                    // the shell, and into the matching text boxes.
                    if (Ligne[0].Trim() == "KeybDis_0") { Settings.KeybDisplay[0] = Ligne[1].Trim(); KeybDisplay0.Text = Ligne[1].Trim(); }
                    if (Ligne[0].Trim() == "KeybDis_1") { Settings.KeybDisplay[1] = Ligne[1].Trim(); KeybDisplay1.Text = Ligne[1].Trim(); }
                    if (Ligne[0].Trim() == "KeybDis_2") { Settings.KeybDisplay[2] = Ligne[1].Trim(); KeybDisplay2.Text = Ligne[1].Trim(); }
                    if (Ligne[0].Trim() == "KeybDis_3") { Settings.KeybDisplay[3] = Ligne[1].Trim(); KeybDisplay3.Text = Ligne[1].Trim(); }
                    if (Ligne[0].Trim() == "KeybDis_4") { Settings.KeybDisplay[4] = Ligne[1].Trim(); KeybDisplay4.Text = Ligne[1].Trim(); }
                    if (Ligne[0].Trim() == "KeybLay_0") { Settings.KeybLayout[0] = Ligne[1].Trim(); KeybLayout0.Text = Ligne[1].Trim(); }
                    if (Ligne[0].Trim() == "KeybLay_1") { Settings.KeybLayout[1] = Ligne[1].Trim(); KeybLayout1.Text = Ligne[1].Trim(); }
                    if (Ligne[0].Trim() == "KeybLay_2") { Settings.KeybLayout[2] = Ligne[1].Trim(); KeybLayout2.Text = Ligne[1].Trim(); }
                    if (Ligne[0].Trim() == "KeybLay_3") { Settings.KeybLayout[3] = Ligne[1].Trim(); KeybLayout3.Text = Ligne[1].Trim(); }
                    if (Ligne[0].Trim() == "KeybLay_4") { Settings.KeybLayout[4] = Ligne[1].Trim(); KeybLayout4.Text = Ligne[1].Trim(); }
                    // Only values 0 to 4 check a radio button; any other number is still stored in
                    // Settings.ActualKeyb but leaves every radio as it was.
                    if (Ligne[0].Trim() == "ActualKeyb")
                    {
                        Settings.ActualKeyb = int.Parse(Ligne[1]);
                        if (Settings.ActualKeyb == 0) { RadBtn0.IsChecked = true; }
                        if (Settings.ActualKeyb == 1) { RadBtn1.IsChecked = true; }
                        if (Settings.ActualKeyb == 2) { RadBtn2.IsChecked = true; }
                        if (Settings.ActualKeyb == 3) { RadBtn3.IsChecked = true; }
                        if (Settings.ActualKeyb == 4) { RadBtn4.IsChecked = true; }
                    }

                    if (Ligne[0].Trim() == "TaskAddDriver") { SetTaskAddDriver = Boolean.Parse(Ligne[1]); }
                    if (Ligne[0].Trim() == "DriverPath") { Drivers_Path.Content = Ligne[1].Trim(); }

                    if (Ligne[0].Trim() == "WmiCar") { SetWMICar = int.Parse(Ligne[1]); }
                    if (Ligne[0].Trim() == "WmiItem") { SetWMIItem = Ligne[1].Trim(); }
                    if (Ligne[0].Trim() == "WmiClass") { SetWMIClass = Ligne[1].Trim(); }
                    if (Ligne[0].Trim() == "TaskFolderALL") { SetTaskFolderALL = Boolean.Parse(Ligne[1]); }
                }
                myFile.Close();

                // Shows one empty slot after the last loaded entry so another icon can be added.
                // For example, 4 entries fill slots 0–3 and this shows slot 3's successor, slot 4.
                // With 10 entries IniLine ends at 10 and nothing is shown.
                if (IniLine <= 9) { NewPath[IniLine].Visibility = Visibility.Visible; }
            }
        }

        /// <summary>
        /// Makes exactly one image of each On/Off pair visible from its field. It also enables or
        /// dims the dependent controls: the auto-run row follows TaskInfo, the driver panel follows
        /// TaskAddDriver, and the folder-all row follows its own flag.
        /// </summary>
        void Set_Win_Settings_Ctrl()
        {
            if (SetAutoHide == true) { AutoHide_On.Visibility = Visibility.Visible; AutoHide_Off.Visibility = Visibility.Hidden; }
            else { AutoHide_On.Visibility = Visibility.Hidden; AutoHide_Off.Visibility = Visibility.Visible; }
            if (SetStartHide == true) { StartHide_On.Visibility = Visibility.Visible; StartHide_Off.Visibility = Visibility.Hidden; }
            else { StartHide_On.Visibility = Visibility.Hidden; StartHide_Off.Visibility = Visibility.Visible; }

            WidthAnswer.Text = SetPercentWidth.ToString();
            HeightAnswer.Text = SetPercentHeight.ToString();

            if (SetTaskKeyboard == true) { Task_Keyboard_On.Visibility = Visibility.Visible; Task_Keyboard_Off.Visibility = Visibility.Hidden; }
            else { Task_Keyboard_On.Visibility = Visibility.Hidden; Task_Keyboard_Off.Visibility = Visibility.Visible; }
            if (SetTaskUSB == true) { Task_USB_On.Visibility = Visibility.Visible; Task_USB_Off.Visibility = Visibility.Hidden; }
            else { Task_USB_On.Visibility = Visibility.Hidden; Task_USB_Off.Visibility = Visibility.Visible; }
            if (SetTaskInfo == true) { Task_Information_On.Visibility = Visibility.Visible; Task_Information_Off.Visibility = Visibility.Hidden; EnableAutoRunInfo(); }
            else { Task_Information_On.Visibility = Visibility.Hidden; Task_Information_Off.Visibility = Visibility.Visible; DisableAutoRunInfo(); }
            if (SetTaskAutoRunInfo == true) { Task_AutoRun_Info_On.Visibility = Visibility.Visible; Task_AutoRun_Info_Off.Visibility = Visibility.Hidden; }
            else { Task_AutoRun_Info_On.Visibility = Visibility.Hidden; Task_AutoRun_Info_Off.Visibility = Visibility.Visible; }

            if (SetDisplayCMD == true) { DisplayCMD_On.Visibility = Visibility.Visible; DisplayCMD_Off.Visibility = Visibility.Hidden; }
            else { DisplayCMD_On.Visibility = Visibility.Hidden; DisplayCMD_Off.Visibility = Visibility.Visible; }
            if (SetDisplayRegedit == true) { DisplayRegedit_On.Visibility = Visibility.Visible; DisplayRegedit_Off.Visibility = Visibility.Hidden; }
            else { DisplayRegedit_On.Visibility = Visibility.Hidden; DisplayRegedit_Off.Visibility = Visibility.Visible; }
            if (SetTaskAddDriver == true) { Task_AddDrv_On.Visibility = Visibility.Visible; Task_AddDrv_Off.Visibility = Visibility.Hidden; EnableAddDrivers(); }
            else { Task_AddDrv_On.Visibility = Visibility.Hidden; Task_AddDrv_Off.Visibility = Visibility.Visible; DisableAddDrivers(); }

            WMI_Car.Text = SetWMICar.ToString(); WMI_Item.Text = SetWMIItem; WMI_Class.Text = SetWMIClass;
            if (SetTaskFolderALL == true) { Task_FolderALL_On.Visibility = Visibility.Visible; Task_FolderALL_Off.Visibility = Visibility.Hidden; EnableFolderALL(); }
            else { Task_FolderALL_On.Visibility = Visibility.Hidden; Task_FolderALL_Off.Visibility = Visibility.Visible; DisableFolderALL(); }
        }

        /// <summary>
        /// Disabled parts are also dimmed to half opacity; EnableAutoRunInfo reverses both.
        /// </summary>
        void DisableAutoRunInfo()
        {
            Task_AutoRun_Info_On.IsEnabled = false; Task_AutoRun_Info_On.Opacity = 0.5;
            Task_AutoRun_Info_Off.IsEnabled = false; Task_AutoRun_Info_Off.Opacity = 0.5;
            Task_AutoRun_Info.IsEnabled = false; Task_AutoRun_Info.Opacity = 0.5;
        }
        void EnableAutoRunInfo()
        {
            Task_AutoRun_Info_On.IsEnabled = true; Task_AutoRun_Info_On.Opacity = 1;
            Task_AutoRun_Info_Off.IsEnabled = true; Task_AutoRun_Info_Off.Opacity = 1;
            Task_AutoRun_Info.IsEnabled = true; Task_AutoRun_Info.Opacity = 1;
        }
        /// <summary>
        /// Switches the whole driver stack panel at once, including its path and WMI controls.
        /// </summary>
        void DisableAddDrivers() { Stack_DRV_All.IsEnabled = false; Stack_DRV_All.Opacity = 0.5; }
        void EnableAddDrivers() { Stack_DRV_All.IsEnabled = true; Stack_DRV_All.Opacity = 1; }

        /// <summary>
        /// The two images are disabled and dimmed, but Task_FolderALL and Task_FolderALL_Text are
        /// only dimmed and stay enabled.
        /// </summary>
        void DisableFolderALL() {
            Task_FolderALL_On.IsEnabled = false; Task_FolderALL_On.Opacity = 0.5;
            Task_FolderALL_Off.IsEnabled = false; Task_FolderALL_Off.Opacity = 0.5;
            Task_FolderALL.Opacity = 0.5; Task_FolderALL_Text.Opacity = 0.5;
        }

        void EnableFolderALL() {
            Task_FolderALL_On.IsEnabled = true; Task_FolderALL_On.Opacity = 1;
            Task_FolderALL_Off.IsEnabled = true; Task_FolderALL_Off.Opacity = 1;
            Task_FolderALL.Opacity = 1; Task_FolderALL_Text.Opacity = 1;
        }

// CHOOSE OPTION
        void ChangeSettingItem(object sender, MouseEventArgs e)
        {
            string WichInfo = "";

            if (sender.GetType().Name == "Image")
            {
                WichInfo = (sender as Image).Name.Replace("_On", "").Replace("_Off", "");
            }
            if (sender.GetType().Name == "TextBlock")
            {
                WichInfo = (sender as TextBlock).Name;
            }

            // Each case flips which image of the pair is visible; the visible _On image is what
            // Save_Ini_Apply later writes as True.
            switch (WichInfo)
            {
                case "AutoHide":
                    if (AutoHide_Off.Visibility == Visibility.Visible) { AutoHide_Off.Visibility = Visibility.Hidden; AutoHide_On.Visibility = Visibility.Visible; }
                    else { AutoHide_Off.Visibility = Visibility.Visible; AutoHide_On.Visibility = Visibility.Hidden; }
                    break;

                case "StartHide":
                    if (StartHide_Off.Visibility == Visibility.Visible) { StartHide_Off.Visibility = Visibility.Hidden; StartHide_On.Visibility = Visibility.Visible; }
                    else { StartHide_Off.Visibility = Visibility.Visible; StartHide_On.Visibility = Visibility.Hidden; }
                    break;

                case "Task_Keyboard":
                    if (Task_Keyboard_Off.Visibility == Visibility.Visible) { Task_Keyboard_Off.Visibility = Visibility.Hidden; Task_Keyboard_On.Visibility = Visibility.Visible; }
                    else { Task_Keyboard_Off.Visibility = Visibility.Visible; Task_Keyboard_On.Visibility = Visibility.Hidden; }
                    break;

                case "Task_USB":
                    if (Task_USB_Off.Visibility == Visibility.Visible) { Task_USB_Off.Visibility = Visibility.Hidden; Task_USB_On.Visibility = Visibility.Visible; }
                    else { Task_USB_Off.Visibility = Visibility.Visible; Task_USB_On.Visibility = Visibility.Hidden; }
                    break;

                case "Task_Information":
                    // Turning the information icon on or off also enables or dims the dependent
                    // auto-run option, matching what Set_Win_Settings_Ctrl does at load.
                    if (Task_Information_Off.Visibility == Visibility.Visible) { Task_Information_Off.Visibility = Visibility.Hidden; Task_Information_On.Visibility = Visibility.Visible; EnableAutoRunInfo(); }
                    else { Task_Information_Off.Visibility = Visibility.Visible; Task_Information_On.Visibility = Visibility.Hidden; DisableAutoRunInfo(); }
                    break;

                case "Task_AutoRun_Info":
                    if (Task_AutoRun_Info_Off.Visibility == Visibility.Visible) { Task_AutoRun_Info_Off.Visibility = Visibility.Hidden; Task_AutoRun_Info_On.Visibility = Visibility.Visible; }
                    else { Task_AutoRun_Info_Off.Visibility = Visibility.Visible; Task_AutoRun_Info_On.Visibility = Visibility.Hidden; }
                    break;

                case "DisplayCMD":
                    if (DisplayCMD_Off.Visibility == Visibility.Visible) { DisplayCMD_Off.Visibility = Visibility.Hidden; DisplayCMD_On.Visibility = Visibility.Visible; }
                    else { DisplayCMD_Off.Visibility = Visibility.Visible; DisplayCMD_On.Visibility = Visibility.Hidden; }
                    break;

                case "DisplayRegedit":
                    if (DisplayRegedit_Off.Visibility == Visibility.Visible) { DisplayRegedit_Off.Visibility = Visibility.Hidden; DisplayRegedit_On.Visibility = Visibility.Visible; }
                    else { DisplayRegedit_Off.Visibility = Visibility.Visible; DisplayRegedit_On.Visibility = Visibility.Hidden; }
                    break;

                case "Task_AddDrv":
                    if (Task_AddDrv_Off.Visibility == Visibility.Visible) { Task_AddDrv_Off.Visibility = Visibility.Hidden; Task_AddDrv_On.Visibility = Visibility.Visible; EnableAddDrivers(); }
                    else { Task_AddDrv_Off.Visibility = Visibility.Visible; Task_AddDrv_On.Visibility = Visibility.Hidden; DisableAddDrivers(); }
                    break;

                case "Task_FolderALL":
                    if (Task_FolderALL_Off.Visibility == Visibility.Visible) { Task_FolderALL_Off.Visibility = Visibility.Hidden; Task_FolderALL_On.Visibility = Visibility.Visible; EnableFolderALL(); }
                    else { Task_FolderALL_Off.Visibility = Visibility.Visible; Task_FolderALL_On.Visibility = Visibility.Hidden; DisableFolderALL(); }
                    break;
            }
        }

// QUICK LAUNCH LIST

        void DelQuickLaunchItem(object sender, RoutedEventArgs e)
        {
            // The slot index comes from the delete label's Tag, which was set to its row in
            // CreateQuickLaunchList.
            int Wich = Convert.ToInt32(((Label)sender).Tag);
            NewPath[Wich].Content = "Add Icon ..."; NewPath[Wich].FlowDirection = FlowDirection.LeftToRight;
            DelPath[Wich].Visibility = Visibility.Hidden;

            // Hides trailing empty slots from the end and stops at the first slot where it or the
            // one before it is filled, so slots 0–2 are never hidden here. For example, with 0–4
            // filled and 5 empty, deleting 4 hides 5 and keeps 4 as the add slot. Deleting 1
            // instead stops at i=5 and leaves slot 1 as an empty gap; the save skips empty slots,
            // so the gap closes on the next load.
            for (int i = 9; i >= 3; i--)
            {
                if (NewPath[i].Content.ToString() == "Add Icon ..." && NewPath[i - 1].Content.ToString() == "Add Icon ...")
                { NewPath[i].Visibility = Visibility.Hidden; }
                else { return; }
            }
        }

        /// <summary>
        /// Opens Browse_Win in file mode for one quick-launch slot. Stored paths starting with "\\"
        /// are relative to Settings.RootPath and are joined to it before being checked on disk.
        /// </summary>
        void BrowseExeForIcon(object sender, RoutedEventArgs e)
        {
            Settings.BrowseFile = true; Settings.BrowsePreviousFile = ((Label)sender).Content.ToString();
            if (Settings.BrowsePreviousFile.StartsWith("\\")) { Settings.BrowsePreviousFile = Settings.RootPath + Settings.BrowsePreviousFile; }
            // A current entry that no longer exists is treated like an empty slot, so the dialog
            // starts in the start-menu folder instead.
            if (File.Exists(Settings.BrowsePreviousFile) == false) { Settings.BrowsePreviousFile = "Add Icon ..."; }

            Settings.BrowseDefaultExt = ".exe";
            Settings.BrowseFiltertExt = "Executable Files (*.exe)|*.exe" +
                                        "|VBScript Files (*.vbs)|*.vbs" +
                                        "|HTA Application (*.hta)|*.hta" +
                                        "|Command Files (*.cmd)|*.cmd" +
                                        "|PowerShell Files (*.ps1)|*.ps1";

            // The slot index is captured from the clicked label before the modal dialog runs.
            string Index = ((Label)sender).Tag.ToString();

            if (Settings.BrowsePreviousFile == "Add Icon ...")
            {
                // For an empty slot the dialog starts in the start-menu folder, resolved the same
                // way, with no file preselected; if that label is null, the dialog starts with no
                // folder at all.
                if (Start_Path_x64.Content != null) { Settings.BrowsePreviousPath = Start_Path_x64.Content.ToString();
                if (Settings.BrowsePreviousPath.StartsWith("\\")) { Settings.BrowsePreviousPath = Settings.RootPath + Settings.BrowsePreviousPath; }
                Settings.BrowsePreviousFile = ""; }
                else { Settings.BrowsePreviousPath = ""; Settings.BrowsePreviousFile = ""; }
            }
            else
            {
                if (File.Exists(Settings.BrowsePreviousFile) == true)
                {
                    // An existing file is split into folder and file name, which is how the dialog
                    // receives a preselected file.
                    Settings.BrowsePreviousPath = System.IO.Path.GetDirectoryName(Settings.BrowsePreviousFile);
                    Settings.BrowsePreviousFile = System.IO.Path.GetFileName(Settings.BrowsePreviousFile);
                }
                else { Settings.BrowsePreviousPath = ""; Settings.BrowsePreviousFile = ""; }
            }

            Window wBrowse = new Browse_Win();
            Settings.BrowseFile = true;
            wBrowse.ShowInTaskbar = false; wBrowse.Topmost = true;
            wBrowse.ShowDialog();

            int Wich = Convert.ToInt32(Index);

            // An empty selection leaves the slot unchanged. A selection under RootPath is stored
            // with that root removed; for example, with RootPath "D:", "D:\\Tools\\a.exe" becomes
            // "\\Tools\\a.exe", which the "\\" check above turns back into a full path.
            if (Settings.BrowseSelectedFile != "")
            {
                if (Settings.BrowseSelectedFile.StartsWith(Settings.RootPath)) { Settings.BrowseSelectedFile = Settings.BrowseSelectedFile.Replace(Settings.RootPath, ""); }
                NewPath[Wich].Content = Settings.BrowseSelectedFile;
                DelPath[Wich].Visibility = Visibility.Visible; 
    
                // Filling a slot reveals the next one if it was hidden, so an empty add slot
                // follows the last entry, up to slot 9.
                if (Wich < 9 && NewPath[Wich + 1].Visibility == Visibility.Hidden)
                { NewPath[Wich + 1].Visibility = Visibility.Visible; }
            }
        }
// BROWSER STARTPATH
        void BrowseStart(object sender, RoutedEventArgs e)
        {
            // Folder mode: a stored path that no longer exists is dropped, and the label is also
            // cleared.
            Settings.BrowseFile = false;
            if (Start_Path_x64.Content != null) { Settings.BrowsePreviousPath = Start_Path_x64.Content.ToString();
                if (Settings.BrowsePreviousPath.StartsWith("\\")) { Settings.BrowsePreviousPath = Settings.RootPath + Settings.BrowsePreviousPath; }
                if (Directory.Exists(Settings.BrowsePreviousPath) == false) { Settings.BrowsePreviousPath = ""; Start_Path_x64.Content = null; }
            }
            else { Settings.BrowsePreviousPath = ""; }

            Window wBrowse = new Browse_Win();
            wBrowse.ShowInTaskbar = false; wBrowse.Topmost = true;
            wBrowse.ShowDialog();
            
            if (Settings.BrowseSelectedPath != "")
            {
                if (Settings.BrowseSelectedPath.StartsWith(Settings.RootPath)) { Settings.BrowseSelectedPath = Settings.BrowseSelectedPath.Replace(Settings.RootPath, ""); }
                // Unlike the quick-launch and driver paths, this one is pushed straight into
                // Settings.StartPath_x64 and flags a reload. This happens at once, before
                // Save_Ini_Apply, and Cancel_Button does not undo it.
                Start_Path_x64.Content = Settings.BrowseSelectedPath; Settings.StartPath_x64 = Settings.BrowseSelectedPath; Settings.ReloadStartPath = true;
            }
        }

// BROWSER DRIVER
        void BrowseDrivers(object sender, RoutedEventArgs e)
        {
            // Same folder-mode flow as BrowseStart, but the result only updates Drivers_Path and
            // reaches the shell through the ini file when saved.
            Settings.BrowseFile = false;

            if (Drivers_Path.Content != null) { Settings.BrowsePreviousPath = Drivers_Path.Content.ToString();
            if (Settings.BrowsePreviousPath.StartsWith("\\")) { Settings.BrowsePreviousPath = Settings.RootPath + Settings.BrowsePreviousPath; }
            if (Directory.Exists(Settings.BrowsePreviousPath) == false) { Settings.BrowsePreviousPath = ""; Drivers_Path.Content = null; }
            }
            else { Settings.BrowsePreviousPath = ""; }

            Window wBrowse = new Browse_Win();
            wBrowse.ShowInTaskbar = false; wBrowse.Topmost = true;
            wBrowse.ShowDialog();

            if (Settings.BrowseSelectedPath != "")
            {
                if (Settings.BrowseSelectedPath.StartsWith(Settings.RootPath)) { Settings.BrowseSelectedPath = Settings.BrowseSelectedPath.Replace(Settings.RootPath, ""); }
                Drivers_Path.Content = Settings.BrowseSelectedPath;
            }
        }

// SAVE SETTINGS
        void Save_Ini_Apply(object sender, RoutedEventArgs e)
        {
            // Checks the three numeric fields first, with ranges of width 50–100, height 3–10 and
            // WMI character count 4–6. Any failure turns its field red and stops before the file
            // is touched, so the window stays open.
            NumericError = false;
            int chk_num;
            // CHECK NUMERIC %WIDTH
            PercentWidth_isnumeric = int.TryParse(WidthAnswer.Text, out chk_num);
            if (PercentWidth_isnumeric == false || chk_num < 50 || chk_num > 100)
            {
                // Main's colour is shared by the width and height checks. Width sets it either
                // way, and the height check below only restores it when no earlier error was
                // found, so a bad width keeps Main red.
                Main.Foreground = Brushes.Red; WidthAnswer.Foreground = Brushes.Red; WidthAnswer.BorderBrush = Brushes.Red;
                TxtW2.Foreground = Brushes.Red; NumericError = true;
            }
            else { Main.Foreground = Mybrush; WidthAnswer.Foreground = Mybrush; WidthAnswer.BorderBrush = Mybrush; TxtW2.Foreground = Mybrush; }
            // CHECK NUMERIC %HEIGHT
            PercentHeight_isnumeric = int.TryParse(HeightAnswer.Text, out chk_num);
            if (PercentHeight_isnumeric == false || chk_num < 3 || chk_num > 10)
            {
                Main.Foreground = Brushes.Red; HeightAnswer.Foreground = Brushes.Red; HeightAnswer.BorderBrush = Brushes.Red;
                TxtH2.Foreground = Brushes.Red; NumericError = true;
            }
            else
            {
                if (NumericError == false) { Main.Foreground = Mybrush; }
                HeightAnswer.Foreground = Mybrush; HeightAnswer.BorderBrush = Mybrush; TxtH2.Foreground = Mybrush;
            }

            // CHECK NUMERIC COMPUTER CAR
            WMICar_isnumeric = int.TryParse(WMI_Car.Text, out chk_num);
            // A bad character count colours the AddDrivers header and shows TxtWMI, which
            // WMI_Local_Refresh also uses for the same check.
            if (WMICar_isnumeric == false || chk_num < 4 || chk_num > 6)
            { AddDrivers.Foreground = Brushes.Red; 
                WMI_Car.Foreground = Brushes.Red; WMI_Car.BorderBrush = Brushes.Red; TxtWMI.Visibility = Visibility.Visible; NumericError = true; }
            else
            { AddDrivers.Foreground = Mybrush;
                WMI_Car.Foreground = Mybrush; WMI_Car.BorderBrush = Mybrush; TxtWMI.Visibility = Visibility.Hidden; }

            if (NumericError) { return; }

            // FILE INI WRITE
            StreamWriter IniFile = File.CreateText(Settings.MyPath + "\\Settings.ini");
            IniFile.WriteLine("Create By Win_Settings"); IniFile.WriteLine("");

            IniFile.WriteLine("[Display]");
            // Each option is saved from which image is visible, not from the Set* fields, which
            // still hold the values loaded at open.
            IniFile.WriteLine("AutoHide        = " + (AutoHide_On.Visibility == Visibility.Visible).ToString());
            IniFile.WriteLine("StartHide       = " + (StartHide_On.Visibility == Visibility.Visible).ToString());
            IniFile.WriteLine("PercentWidth    = " + WidthAnswer.Text);
            IniFile.WriteLine("PercentHeight   = " + HeightAnswer.Text);IniFile.WriteLine("");

            IniFile.WriteLine("[TaskBar Icons]");
            IniFile.WriteLine("TaskKeyboard    = " + (Task_Keyboard_On.Visibility == Visibility.Visible).ToString());
            IniFile.WriteLine("TaskUSB         = " + (Task_USB_On.Visibility == Visibility.Visible).ToString());
            IniFile.WriteLine("TaskInfo        = " + (Task_Information_On.Visibility == Visibility.Visible).ToString());
            IniFile.WriteLine("TaskAutoRunInfo = " + (Task_AutoRun_Info_On.Visibility == Visibility.Visible).ToString());
            IniFile.WriteLine("TaskSettings    = True" ); IniFile.WriteLine("");

            IniFile.WriteLine("[Quick launch]");
            IniFile.WriteLine("DisplayCMD      = " + (DisplayCMD_On.Visibility == Visibility.Visible).ToString());
            IniFile.WriteLine("DisplayRegedit  = " + (DisplayRegedit_On.Visibility == Visibility.Visible).ToString());

            // Only filled slots are written, so empty gaps in the list disappear; ReadIniFile
            // refills slots from 0 in this order.
            for (int i = 0; i <= 9; i++)
            { if (NewPath[i].Content.ToString() != "Add Icon ...") { IniFile.WriteLine("QuickLaunch     = " + NewPath[i].Content.ToString()); } }
            IniFile.WriteLine("");

            IniFile.WriteLine("[Start Menu]");
            // A null Content is concatenated as an empty string, and ReadIniFile then loads that
            // line back as an empty label.
            IniFile.WriteLine("StartMenuPath   = " + Start_Path_x64.Content); IniFile.WriteLine("");

            IniFile.WriteLine("[Keyboard]");
            IniFile.WriteLine("KeybDis_0     = " + KeybDisplay0.Text); IniFile.WriteLine("KeybLay_0     = " + KeybLayout0.Text);
            IniFile.WriteLine("KeybDis_1     = " + KeybDisplay1.Text); IniFile.WriteLine("KeybLay_1     = " + KeybLayout1.Text);
            IniFile.WriteLine("KeybDis_2     = " + KeybDisplay2.Text); IniFile.WriteLine("KeybLay_2     = " + KeybLayout2.Text);
            IniFile.WriteLine("KeybDis_3     = " + KeybDisplay3.Text); IniFile.WriteLine("KeybLay_3     = " + KeybLayout3.Text);
            IniFile.WriteLine("KeybDis_4     = " + KeybDisplay4.Text); IniFile.WriteLine("KeybLay_4     = " + KeybLayout4.Text);
            // Taken from the static Settings.ActualKeyb, which radioButton_Checked updates, rather
            // than read from the radio buttons.
            IniFile.WriteLine("ActualKeyb    = " + Settings.ActualKeyb); IniFile.WriteLine("");

            IniFile.WriteLine("[Drivers]");
            IniFile.WriteLine("TaskAddDriver = " + (Task_AddDrv_On.Visibility == Visibility.Visible).ToString());
            IniFile.WriteLine("DriverPath    = " + Drivers_Path.Content); 
            IniFile.WriteLine("WmiCar        = " + WMI_Car.Text);
            IniFile.WriteLine("WmiItem       = " + WMI_Item.Text); IniFile.WriteLine("WmiClass      = " + WMI_Class.Text);
            IniFile.WriteLine("TaskFolderALL = " + (Task_FolderALL_On.Visibility == Visibility.Visible).ToString());
            IniFile.Close();
            // ApplyChange and Win_Settings_Open are left in Settings as flags for the rest of the
            // shell to read after this window closes.
            Settings.ApplyChange = true; Settings.Win_Settings_Open = false; this.Close();
        }

        /// <summary>
        /// Nothing is written to the file, but values already pushed into Settings by BrowseStart
        /// or by the radio handler stay changed.
        /// </summary>
        void Cancel_Button(object sender, RoutedEventArgs e) { Settings.ApplyChange = false; Settings.Win_Settings_Open = false; Close(); }

// Diplay About Box
        public void DisplayAboutBox(Object sender, MouseEventArgs e)
        {
            // The About window opens at a fixed screen position and blocks this window until it
            // closes.
            Window wAbout = new About();
            wAbout.Left = 300; wAbout.Top = 160;
            wAbout.ShowDialog();
        }

        /// <summary>
        /// The keyboard index is the radio button's name with "RadBtn" removed; for example,
        /// "RadBtn3" gives 3. A name without a numeric suffix makes int.Parse throw.
        /// </summary>
        private void radioButton_Checked(object sender, RoutedEventArgs e) { Settings.ActualKeyb = int.Parse(((RadioButton)sender).Name.Replace("RadBtn", "")); }

        /// <summary>
        /// Puts the default WMI class, property and character count back, then raises Click on
        /// Wmi_Refresh so its handler runs again with them.
        /// </summary>
        private void WMI_Default_Search(object sender, RoutedEventArgs e)
        {
            WMI_Car.Text = DefaultSetWMICar.ToString();
            WMI_Item.Text = DefaultSetWMIItem;
            WMI_Class.Text = DefaultSetWMIClass;
            Wmi_Refresh.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }
        /// <summary>
        /// Previews how the chosen WMI property is split: the first WMI_Car characters go to
        /// WMI_Car_Actual and the rest to WMI_Model_Actual. All colours are reset first, so only
        /// the errors found by this run stay red.
        /// </summary>
        private void WMI_Local_Refresh(object sender, RoutedEventArgs e)
        {
            NumericError = false;

            WMI_Class.Foreground = Mybrush; WMI_Class.BorderBrush = Mybrush;
            WMI_Item.Foreground = Mybrush; WMI_Item.BorderBrush = Mybrush;
            AddDrivers.Foreground = Mybrush;
            WMI_Car.Foreground = Mybrush; WMI_Car.BorderBrush = Mybrush;
            TxtWMI.Foreground = Mybrush; TxtWMI.Visibility = Visibility.Hidden; 

            // The class name must be a single identifier of letters, digits or underscores,
            // because it is concatenated directly into the WQL query below.
            if (!Regex.IsMatch(WMI_Class.Text ?? "", "^[A-Za-z0-9_]+$"))
            {
                WMI_Class.Foreground = Brushes.Red; WMI_Class.BorderBrush = Brushes.Red;
                System.Windows.MessageBox.Show(WMI_Class.Text + ' ' + "class doesn't exist.", "WMI Error", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            try
            {
                // A bad class name fails when Get() is enumerated, and the outer catch reports it
                // as a missing class.
                ManagementObjectSearcher moSearcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM " + WMI_Class.Text);
                foreach (ManagementObject mo in moSearcher.Get())            
                {
                    int chk_num;

                    // A missing property makes GetPropertyValue throw, and a null value makes
                    // ToString throw; either goes to the item-error catch below, once for each
                    // returned instance.
                    try { string SearchString = mo.GetPropertyValue(WMI_Item.Text).ToString();
                        WMICar_isnumeric = int.TryParse(WMI_Car.Text, out chk_num);

                        // The count is checked only after the property has been read, so a missing
                        // property is reported before a bad count.
                        if (WMICar_isnumeric == false || chk_num < 4 || chk_num > 6)
                        {
                            WMI_Car.Foreground = Brushes.Red; WMI_Car.BorderBrush = Brushes.Red;
                            TxtWMI.Foreground = Brushes.Red; TxtWMI.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            // Math.Min keeps short values from throwing: with a count of 4,
                            // "ABCD1234" gives "ABCD" and "1234", while "AB" gives "AB" and "".
                            // With several instances, each one overwrites these boxes and the last
                            // one stays.
                            WMI_Car_Actual.Text = SearchString.Substring(0, Math.Min(chk_num, SearchString.Length));
                            WMI_Model_Actual.Text = SearchString.Substring(Math.Min(chk_num, SearchString.Length)); 
                        }
                    }
                    catch { WMI_Item.Foreground = Brushes.Red; WMI_Item.BorderBrush = Brushes.Red;
                    System.Windows.MessageBox.Show(WMI_Item.Text + " item doesn't exist in" + Environment.NewLine + WMI_Class.Text + ' ' + "Class", "WMI Error", MessageBoxButton.OK, MessageBoxImage.Exclamation); }
                }
            }
            catch { WMI_Class.Foreground = Brushes.Red; WMI_Class.BorderBrush = Brushes.Red;
            System.Windows.MessageBox.Show(WMI_Class.Text + ' ' + "class doesn't exist.", "WMI Error", MessageBoxButton.OK, MessageBoxImage.Exclamation); }
        }
    }
}
