using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using System.Management;
using System.Windows.Controls.Primitives;
using System.IO;

namespace PeShell
{
    public partial class Browse_Win : Window
    {
        /// <summary>
        /// Tree item id to full path, e.g. "C" to "C:\" or "C_3" to "C:\Data". FindFolder,
        /// SelectFolder and ToggleDrive all look items up here by value or by key.
        /// </summary>
        private Dictionary<string, string> Path_Dict = new Dictionary<string, string>();
        /// <summary>
        /// File id ("File_1", "File_2", …) to full file path; cleared and refilled by each GetFile
        /// call, so ids restart at 1 for every listing.
        /// </summary>
        private Dictionary<string, string> File_Name_Dict = new Dictionary<string, string>();
        /// <summary>
        /// True when the item had subfolders at build time, meaning ToggleDrive should try to build
        /// and toggle a child panel for it.
        /// </summary>
        private Dictionary<string, bool> IsScanable_Dict = new Dictionary<string, bool>();
        /// <summary>
        /// False when the item's volume name or subfolder count could not be read; such buttons get
        /// no Click handler, so they cannot be selected or expanded.
        /// </summary>
        private Dictionary<string, bool> IsSelectable_Dict = new Dictionary<string, bool>();
        /// <summary>
        /// Set true once a child panel has been built for the item, so ToggleDrive does not call
        /// GetFolder again, which would add duplicate keys.
        /// </summary>
        private Dictionary<string, bool> IsScanned_Dict = new Dictionary<string, bool>();
        /// <summary>
        /// Keyed "List_" + id; the hidden-or-visible panel holding an item's child folder buttons,
        /// existing only for items that had at least one subfolder.
        /// </summary>
        private Dictionary<string, StackPanel> List_Dict = new Dictionary<string, StackPanel>();
        /// <summary>
        /// The three arrow dictionaries are keyed by "ArrowOff_", "ArrowOn_" or "ArrowEmpty_" plus
        /// the item id, so ToggleDrive can switch the closed/open images without searching the
        /// visual tree.
        /// </summary>
        private Dictionary<string, FrameworkElement> ArrowOff_Dict = new Dictionary<string, FrameworkElement>();
        private Dictionary<string, FrameworkElement> ArrowOn_Dict = new Dictionary<string, FrameworkElement>();
        private Dictionary<string, FrameworkElement> ArrowEmpty_Dict = new Dictionary<string, FrameworkElement>();
        /// <summary>
        /// Tree item id to its button; used to restyle the previous selection and to raise Click
        /// programmatically.
        /// </summary>
        private Dictionary<string, FrameworkElement> Button_Dict = new Dictionary<string, FrameworkElement>();
        /// <summary>
        /// File id to its button in the right-hand list, used by SelectFile to move the highlight.
        /// </summary>
        private Dictionary<string, FrameworkElement> Button_File_Dict = new Dictionary<string, FrameworkElement>();
        /// <summary>
        /// Copy of Settings.BrowseFile taken in OnLoad; true means file mode, false means folder
        /// mode.
        /// </summary>
        private bool BrowseFile;
        /// <summary>
        /// The item panel of the tree button last clicked, set by ToggleDrive before GetFolder
        /// runs; GetFolder attaches the new child panel here so it appears just below that button.
        /// </summary>
        private StackPanel ActualParent;

        public Browse_Win()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Lets the window be moved by dragging the element wired to this handler.
        /// </summary>
        private void Drag_Browse_Win_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        /// <summary>
        /// Configures the dialog for file or folder mode, then either shows the bare drive list or
        /// reopens the stored previous location.
        /// </summary>
        private void OnLoad(object sender, RoutedEventArgs e)
        {
            // In folder mode the file column is given zero width, so only the tree is shown.
            if (Settings.BrowseFile)
            {
                Col_Files.Width = new GridLength(200, GridUnitType.Star);
                ResultPath_Label.Content = "File Name :";
                SelectWhat.Text = "Select a File";
                this.Title = "Browse for File";
                BrowseFile = true;
            }
            else
            {
                Col_Files.Width = new GridLength(0, GridUnitType.Star);
                ResultPath_Label.Content = "Folder Name :";
                SelectWhat.Text = "Select a Folder";
                this.Title = "Browse for Folder";
                BrowseFile = false;
            }
            // An empty previous path means there is nothing to reopen. FindFolder calls
            // DisplayVolume itself after clearing the dictionaries, so DisplayVolume runs exactly
            // once on either branch.
            if (Settings.BrowsePreviousPath == "")
            {
                DisplayVolume();
            }
            else
            {
                if (Settings.BrowseFile)
                {
                    FindFile();
                }
                else
                {
                    FindFolder(Settings.BrowsePreviousPath);
                }
            }
        }

        private void OnClose(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Adds one top-level button per logical disk returned by WMI for Settings.RootPath,
        /// registering it in every per-item dictionary. It must only run on empty dictionaries,
        /// because each Add would throw on a duplicate drive id.
        /// </summary>
        private void DisplayVolume()
        {
            bool ScanNeeded;
            bool IsSelectable;
            string driveLetterOnly;
            string VolumeName;
            string VolumeNameFull;

            // Escapes backslashes and single quotes so the root path can sit inside a quoted WQL
            // string literal; a null RootPath becomes an empty string, which matches no disk.
            string rootPath = (Settings.RootPath ?? "").Replace("\\", "\\\\").Replace("'", "\\'");
            ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_LogicalDisk where DeviceID ='" + rootPath + "'");
            foreach (ManagementObject managementObject in managementObjectSearcher.Get())
            {
                // DeviceID has the form "C:", so this gives the path "C:\" and the id "C".
                string driveLetter = managementObject.GetPropertyValue("DeviceID").ToString() + "\\";
                driveLetterOnly = driveLetter.Replace(":", "").Replace("\\", "");
                Path_Dict.Add(driveLetterOnly, driveLetter);
                string driveType = managementObject.GetPropertyValue("DriveType").ToString();
                // If VolumeName is null, ToString throws, and the drive is then shown as "Empty"
                // and marked neither scannable nor selectable.
                try
                {
                    VolumeName = managementObject.GetPropertyValue("VolumeName").ToString();
                    IsScanable_Dict.Add(driveLetterOnly, true);
                    ScanNeeded = true;
                    IsSelectable_Dict.Add(driveLetterOnly, true);
                    IsSelectable = true;
                }
                catch
                {
                    VolumeName = "Empty";
                    IsScanable_Dict.Add(driveLetterOnly, false);
                    ScanNeeded = false;
                    IsSelectable_Dict.Add(driveLetterOnly, false);
                    IsSelectable = false;
                }

                // DriveType 4 is a network drive; ProviderName "\\server\share" splits into "",
                // "", "server", "share", so the label becomes "share  (\\server)".
                if (driveType == "4")
                {
                    string[] rootParts = managementObject.GetPropertyValue("ProviderName").ToString().Split('\\');
                    VolumeNameFull = rootParts[3] + "  (\\\\" + rootParts[2] + ")";
                }
                else
                {
                    VolumeNameFull = VolumeName;
                }

                // The per-drive panel is where ToggleDrive later finds ActualParent, so the child
                // panel is appended under this drive's button.
                StackPanel stackPanelDrive = new StackPanel();
                stackPanelDrive.Name = driveLetterOnly;
                stackPanelDrive.Margin = new Thickness(0, 0, 0, 0);
                stackPanelDrive.Background = new SolidColorBrush(Colors.Transparent);
                StackFolder.Children.Add(stackPanelDrive);

                StackPanel stackPanelButton = new StackPanel();
                stackPanelButton.Orientation = Orientation.Horizontal;

                // All three arrows are added to the button, and only one is visible at a time: a
                // closed arrow for a scannable drive, an empty arrow otherwise, and an open arrow
                // once ToggleDrive expands it.
                var Arrow_Off = new Image()
                {
                    Source = new BitmapImage(new Uri("Arrow_Close.png", UriKind.Relative)),
                    Width = 22,
                    Name = "ArrowOff_" + driveLetterOnly,
                    Margin = new Thickness(5, 0, 0, 0),
                    Visibility = Visibility.Visible
                };
                if (ScanNeeded == false) { Arrow_Off.Visibility = Visibility.Hidden; }
                stackPanelButton.Children.Add(Arrow_Off);
                ArrowOff_Dict.Add("ArrowOff_" + driveLetterOnly, Arrow_Off);

                var Arrow_On = new Image()
                {
                    Source = new BitmapImage(new Uri("Arrow_Open.png", UriKind.Relative)),
                    Width = 22,
                    Name = "ArrowOn_" + driveLetterOnly,
                    Margin = new Thickness(5, 0, 0, 0),
                    Visibility = Visibility.Hidden
                };
                stackPanelButton.Children.Add(Arrow_On);
                ArrowOn_Dict.Add("ArrowOn_" + driveLetterOnly, Arrow_On);

                var Arrow_Empty = new Image()
                {
                    Source = new BitmapImage(new Uri("Arrow_Empty.png", UriKind.Relative)),
                    Width = 22,
                    Name = "ArrowEmpty_" + driveLetterOnly,
                    Margin = new Thickness(5, 0, 0, 0),
                    Visibility = Visibility.Hidden
                };
                if (ScanNeeded == false) { Arrow_Empty.Visibility = Visibility.Visible; }
                stackPanelButton.Children.Add(Arrow_Empty);
                ArrowEmpty_Dict.Add("ArrowEmpty_" + driveLetterOnly, Arrow_Empty);

                // The drive icon file is chosen by the numeric drive type, e.g. "Media3.png" for
                // type 3.
                var Drive_Logo = new Image()
                {
                    Source = new BitmapImage(new Uri("Media" + driveType + ".png", UriKind.Relative)),
                    Width = 36,
                    Margin = new Thickness(5, 0, 0, 0)
                };
                stackPanelButton.Children.Add(Drive_Logo);

                var Drive_Name = new TextBlock()
                {
                    Text = VolumeNameFull,
                    FontSize = 18,
                    Margin = new Thickness(10, 2, 0, 0)
                };
                stackPanelButton.Children.Add(Drive_Name);

                var Drive_Letter = new TextBlock()
                {
                    Text = driveLetterOnly + ":",
                    FontSize = 18,
                    FontWeight = FontWeights.SemiBold,
                    Margin = new Thickness(5, 2, 0, 0)
                };
                stackPanelButton.Children.Add(Drive_Letter);
                // The Tag carries the id so the shared handlers can look the item up in the
                // dictionaries.
                Button Drive_Button = new Button
                {
                    Name = driveLetterOnly,
                    Tag = driveLetterOnly,
                    HorizontalContentAlignment = HorizontalAlignment.Left,
                    Style = (Style)Resources["StyleOverFolder"],
                    Content = stackPanelButton
                };
                // Only selectable drives get a handler; for the others a click, or a Click raised
                // by FindFolder, does nothing.
                if (IsSelectable == true) { Drive_Button.Click += ToggleDrive; }
                stackPanelDrive.Children.Add(Drive_Button);
                Button_Dict.Add(driveLetterOnly, Drive_Button);

                // A drive starts unscanned, so its first click makes ToggleDrive call GetFolder.
                IsScanned_Dict.Add(driveLetterOnly, false);
            }
        }

        /// <summary>
        /// Click handler for file buttons in the right-hand list: moves the highlight from the
        /// previous file to this one and, in file mode, shows the full path as the result.
        /// </summary>
        private void SelectFile(object sender, RoutedEventArgs e)
        {
            string SelectedItem = ((Button)sender).Tag.ToString();
            string SelectedFullPath = File_Name_Dict[SelectedItem];

            // PrevFile holds the id of the highlighted file, or "" when none is selected;
            // ToggleDrive resets it in file mode because the next GetFile reuses the same ids.
            if (PrevFile.Text != "")
            {
                Button_File_Dict[PrevFile.Text].Style = (Style)Resources["StyleOverFolder"];
            }
            Button_File_Dict[SelectedItem].Style = (Style)Resources["StyleSelectedFolder"];
            PrevFile.Text = SelectedItem;

            if (BrowseFile == true) { ResultPath.Content = SelectedFullPath; }
        }

        /// <summary>
        /// Click handler for every tree button, also raised by FindFolder and SelectFolder. It
        /// highlights the item, updates the result, and on first visit builds the item's children;
        /// if a child panel exists, it toggles that panel and swaps the arrow images.
        /// </summary>
        private void ToggleDrive(object sender, RoutedEventArgs e)
        {
            string SelectedItem = ((Button)sender).Tag.ToString();
            bool IsScanable = IsScanable_Dict[SelectedItem];
            bool IsSelectable = IsSelectable_Dict[SelectedItem];
            bool IsScanned = IsScanned_Dict[SelectedItem];
            string SelectedFullPath = Path_Dict[SelectedItem];
            Button ObjDrive = sender as Button;
            // Must be set before GetFolder, which attaches the new child panel to this panel.
            ActualParent = ObjDrive.Parent as StackPanel;

            // PrevFolder holds the id of the highlighted tree item, or "" before the first
            // selection.
            if (PrevFolder.Text != "")
            {
                Button_Dict[PrevFolder.Text].Style = (Style)Resources["StyleOverFolder"];
            }
            Button_Dict[SelectedItem].Style = (Style)Resources["StyleSelectedFolder"];
            PrevFolder.Text = SelectedItem;
            // In file mode, choosing a folder clears any file result, so OK only returns a file
            // picked inside the current listing.
            if (BrowseFile == false) { ResultPath.Content = SelectedFullPath; } else { ResultPath.Content = ""; PrevFile.Text = ""; };

            if (IsScanable == true)
            {
                // An unscanned item is scanned by GetFolder, which also fills the file list; an
                // already scanned item only refreshes the file list, and only in file mode.
                if (IsScanned == false) { GetFolder(SelectedItem); } else { if (IsSelectable == true && BrowseFile == true) { GetFile(SelectedItem); } }

                // A child panel exists only if GetFolder found subfolders. It is created hidden,
                // so the first click shows it; later clicks alternate between shown and hidden.
                if (List_Dict.ContainsKey("List_" + SelectedItem))
                {
                    if (List_Dict["List_" + SelectedItem].IsVisible == false)
                    {
                        List_Dict["List_" + SelectedItem].Visibility = Visibility.Visible;
                        ArrowOn_Dict["ArrowOn_" + SelectedItem].Visibility = Visibility.Visible;
                        ArrowOff_Dict["ArrowOff_" + SelectedItem].Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        List_Dict["List_" + SelectedItem].Visibility = Visibility.Hidden;
                        ArrowOn_Dict["ArrowOn_" + SelectedItem].Visibility = Visibility.Hidden;
                        ArrowOff_Dict["ArrowOff_" + SelectedItem].Visibility = Visibility.Visible;
                    }
                }
            }
            else
            {
                if (IsSelectable == true && BrowseFile == true) { GetFile(SelectedItem); }
            }
        }

        /// <summary>
        /// Builds the hidden child panel for the item, with one button per subdirectory, each
        /// registered under a new id, then lists the item's contents with GetFile. An exception
        /// from reading the item's own directory is not caught here.
        /// </summary>
        private void GetFolder(string SelectedItem)
        {
            string SelectedFullPath = Path_Dict[SelectedItem];
            bool IsSelectable;
            var dirInfo = new DirectoryInfo(SelectedFullPath);
            var dirInfoArr = dirInfo.GetDirectories();
            int folderCount = dirInfo.GetDirectories().Count();
            // With no subfolders, no panel is made and IsScanned stays false, so every later click
            // repeats this check.
            if (folderCount != 0)
            {
                StackPanel stackPanelFolders = new StackPanel();
                stackPanelFolders.Name = "List_" + SelectedItem;
                stackPanelFolders.Margin = new Thickness(10, 2, 0, 2);
                stackPanelFolders.Visibility = Visibility.Hidden;
                stackPanelFolders.Background = new SolidColorBrush(Colors.Transparent);
                // A left margin of 10 on this panel indents each level of the tree relative to its
                // parent.
                ActualParent.Children.Add(stackPanelFolders);
                List_Dict.Add("List_" + SelectedItem, stackPanelFolders);
                IsScanned_Dict[SelectedItem] = true;

                int i = 0;
                int subFolderCount = 0;
                foreach (var dir in dirInfoArr)
                {
                    // Ids are 1-based within the parent: under "C" the third subfolder becomes
                    // "C_3", and its children become "C_3_1", "C_3_2", and so on.
                    i++;
                    string btName = SelectedItem + "_" + i;
                    string Color_Name = "Folder";
                    string Color_Mode = dir.Attributes.ToString();
                    // Attributes.ToString() lists flag names such as "Hidden, System, Directory";
                    // ReparsePoint is tested last, so a hidden junction still gets the junction
                    // icon.
                    if (Color_Mode.Contains("System") || Color_Mode.Contains("Hidden")) { Color_Name = "System"; }
                    if (Color_Mode.Contains("ReparsePoint")) { Color_Name = "Junction"; }
                    IsSelectable = true;

                    // Counting the child's own subfolders can fail, for example on access denial;
                    // such a folder is then shown with an empty arrow and gets no click handler.
                    try
                    {
                        subFolderCount = dir.GetDirectories().Count();
                    }
                    catch
                    {
                        IsSelectable = false;
                        subFolderCount = 0;
                    }
                    // subFolderCount is never negative, so exactly one of the next two branches
                    // adds the IsScanable_Dict entry for this id.
                    IsSelectable_Dict.Add(btName, IsSelectable);

                    StackPanel stackPanelItems = new StackPanel();
                    stackPanelItems.Name = btName;
                    stackPanelItems.Margin = new Thickness(0, 0, 0, 0);
                    stackPanelItems.Background = new SolidColorBrush(Colors.Transparent);
                    stackPanelFolders.Children.Add(stackPanelItems);

                    StackPanel stackPanelButton = new StackPanel();
                    stackPanelButton.Orientation = Orientation.Horizontal;

                    var Arrow_Off = new Image()
                    {
                        Source = new BitmapImage(new Uri("Arrow_Close.png", UriKind.Relative)),
                        Width = 20,
                        Name = "ArrowOff_" + btName,
                        Margin = new Thickness(5, 0, 0, 0),
                        Visibility = Visibility.Hidden
                    };
                    if (subFolderCount > 0)
                    {
                        Arrow_Off.Visibility = Visibility.Visible;
                        IsScanable_Dict.Add(btName, true);
                    }
                    stackPanelButton.Children.Add(Arrow_Off);
                    ArrowOff_Dict.Add("ArrowOff_" + btName, Arrow_Off);

                    var Arrow_On = new Image()
                    {
                        Source = new BitmapImage(new Uri("Arrow_Open.png", UriKind.Relative)),
                        Width = 20,
                        Name = "ArrowOn_" + btName,
                        Margin = new Thickness(5, 0, 0, 0),
                        Visibility = Visibility.Hidden
                    };
                    stackPanelButton.Children.Add(Arrow_On);
                    ArrowOn_Dict.Add("ArrowOn_" + btName, Arrow_On);

                    var Arrow_Empty = new Image()
                    {
                        Source = new BitmapImage(new Uri("Arrow_Empty.png", UriKind.Relative)),
                        Width = 20,
                        Name = "ArrowEmpty_" + btName,
                        Margin = new Thickness(5, 0, 0, 0),
                        Visibility = Visibility.Hidden
                    };
                    if (subFolderCount == 0)
                    {
                        Arrow_Empty.Visibility = Visibility.Visible;
                        IsScanable_Dict.Add(btName, false);
                    }
                    stackPanelButton.Children.Add(Arrow_Empty);
                    ArrowEmpty_Dict.Add("ArrowEmpty_" + btName, Arrow_Empty);

                    var Folder_Logo = new Image()
                    {
                        Source = new BitmapImage(new Uri(Color_Name + ".png", UriKind.Relative)),
                        Width = 28,
                        Margin = new Thickness(5, 0, 0, 0)
                    };
                    stackPanelButton.Children.Add(Folder_Logo);

                    var Folder_Name = new TextBlock()
                    {
                        Text = dir.Name,
                        FontSize = 16,
                        Margin = new Thickness(5, 2, 0, 0)
                    };
                    stackPanelButton.Children.Add(Folder_Name);
                    // The stored full path is parent path plus name, e.g. "C:\Data"; FindFolder
                    // and SelectFolder rely on this exact string to find the id again.
                    Path_Dict.Add(btName, dir.FullName);
                    Button Folder_Button = new Button
                    {
                        Name = btName,
                        Tag = btName,
                        HorizontalContentAlignment = HorizontalAlignment.Left,
                        Style = (Style)Resources["StyleOverFolder"],
                        Content = stackPanelButton
                    };
                    // Unselectable folders get no handler, so they cannot be opened by a click or
                    // by a raised Click.
                    if (IsSelectable == true) { Folder_Button.Click += ToggleDrive; }
                    stackPanelItems.Children.Add(Folder_Button);
                    Button_Dict.Add(btName, Folder_Button);

                    IsScanned_Dict.Add(btName, false);
                }
            }
            GetFile(SelectedItem);
        }

        /// <summary>
        /// Rebuilds the right-hand list for the item: first its subfolders, each of which on click
        /// selects the matching tree button, then its files with their shell icons. It is called
        /// even in folder mode, when the file column has zero width.
        /// </summary>
        private void GetFile(string SelectedItem)
        {
            // Clearing all three first means file ids restart at "File_1" and never collide with a
            // previous listing.
            List_File.Children.Clear();
            Button_File_Dict.Clear();
            File_Name_Dict.Clear();
            string SelectedFullPath = Path_Dict[SelectedItem];
            var dirInfo = new DirectoryInfo(SelectedFullPath);
            var dirInfoArr = dirInfo.GetDirectories();
            int folderCount = dirInfo.GetDirectories().Count();
            // Folder buttons here carry the full path in Tag rather than an id, so SelectFolder
            // looks the id up in Path_Dict by value.
            if (folderCount != 0)
            {
                IsScanned_Dict[SelectedItem] = true;

                int subFolderCount = 0;
                foreach (var dir in dirInfoArr)
                {
                    string Color_Name = "Folder";
                    string Color_Mode = dir.Attributes.ToString();
                    if (Color_Mode.Contains("System") || Color_Mode.Contains("Hidden")) { Color_Name = "System"; }
                    if (Color_Mode.Contains("ReparsePoint")) { Color_Name = "Junction"; }

                    try
                    {
                        subFolderCount = dir.GetDirectories().Count();
                    }
                    catch
                    {
                        subFolderCount = 0;
                    }

                    StackPanel stackPanelItems = new StackPanel();
                    stackPanelItems.Margin = new Thickness(0, 0, 0, 0);
                    stackPanelItems.Background = new SolidColorBrush(Colors.Transparent);
                    List_File.Children.Add(stackPanelItems);

                    StackPanel stackPanelButton = new StackPanel();
                    stackPanelButton.Orientation = Orientation.Horizontal;

                    var Folder_Logo = new Image()
                    {
                        Source = new BitmapImage(new Uri(Color_Name + ".png", UriKind.Relative)),
                        Width = 28,
                        Margin = new Thickness(5, 0, 0, 0)
                    };
                    stackPanelButton.Children.Add(Folder_Logo);

                    var Folder_Name = new TextBlock()
                    {
                        Text = dir.Name,
                        FontSize = 16,
                        Margin = new Thickness(5, 2, 0, 0)
                    };
                    stackPanelButton.Children.Add(Folder_Name);

                    Button Folder_Button = new Button
                    {
                        HorizontalContentAlignment = HorizontalAlignment.Left,
                        Tag = dir.FullName,
                        Style = (Style)Resources["StyleOverFolder"],
                        Content = stackPanelButton
                    };
                    Folder_Button.Click += SelectFolder;
                    stackPanelItems.Children.Add(Folder_Button);
                }
            }

            // Files use ids "File_1", "File_2", … in GetFiles order.
            int j = 0;
            var files = dirInfo.GetFiles("*.*");
            foreach (var file in files)
            {
                j++;
                string btName = "File_" + j;

                StackPanel stackPanelItems = new StackPanel();
                stackPanelItems.Margin = new Thickness(0, 0, 0, 0);
                stackPanelItems.Background = new SolidColorBrush(Colors.Transparent);
                List_File.Children.Add(stackPanelItems);

                StackPanel stackPanelButton = new StackPanel();
                stackPanelButton.Orientation = Orientation.Horizontal;

                var File_Logo = new Image();
                // Converts the file's associated icon into a WPF image: the GDI icon is drawn to a
                // bitmap, saved as PNG into memory, and decoded back as a BitmapSource.
                System.Drawing.Icon FileIcon = System.Drawing.Icon.ExtractAssociatedIcon(file.FullName);
                System.Drawing.Bitmap Bitmap = FileIcon.ToBitmap();
                MemoryStream ImageStream = new MemoryStream();
                Bitmap.Save(ImageStream, System.Drawing.Imaging.ImageFormat.Png);
                Bitmap.Dispose(); FileIcon.Dispose();
                // Saving leaves the stream position at the end, so it is rewound before the
                // decoder reads the PNG.
                ImageStream.Seek(0, SeekOrigin.Begin);
                PngBitmapDecoder decoder = new PngBitmapDecoder(ImageStream, BitmapCreateOptions.None, BitmapCacheOption.Default);
                File_Logo.Source = decoder.Frames[0];
                File_Logo.Width = 28;
                File_Logo.Margin = new Thickness(5, 0, 0, 0);
                stackPanelButton.Children.Add(File_Logo);

                var File_Name = new TextBlock()
                {
                    Text = file.Name,
                    FontSize = 16,
                    Margin = new Thickness(5, 2, 0, 0)
                };
                stackPanelButton.Children.Add(File_Name);

                File_Name_Dict.Add(btName, file.FullName);
                Button File_Button = new Button
                {
                    HorizontalContentAlignment = HorizontalAlignment.Left,
                    Style = (Style)Resources["StyleOverFolder"],
                    Tag = btName,
                    Name = btName,
                    Content = stackPanelButton
                };
                Button_File_Dict.Add(btName, File_Button);
                File_Button.Click += SelectFile;
                stackPanelItems.Children.Add(File_Button);
            }
        }

        /// <summary>
        /// Stores the shown result in Settings and closes the dialog; the result is the file path
        /// in file mode and the folder path otherwise.
        /// </summary>
        private void OK_Button(object sender, RoutedEventArgs e)
        {
            if (BrowseFile == true)
            {
                // If nothing was ever shown, Content is null and ToString throws, so the catch
                // stores "" and still closes.
                try
                {
                    Settings.BrowseSelectedFile = ResultPath.Content.ToString();
                    this.Close();
                }
                catch
                {
                    Settings.BrowseSelectedFile = "";
                    this.Close();
                }
            }
            else
            {
                try
                {
                    Settings.BrowseSelectedPath = ResultPath.Content.ToString();
                    this.Close();
                }
                catch
                {
                    Settings.BrowseSelectedPath = "";
                    this.Close();
                }
            }
        }

        /// <summary>
        /// Cancel always stores "" for the active mode, so the caller sees no selection.
        /// </summary>
        private void Cancel_Button(object sender, RoutedEventArgs e)
        {
            if (BrowseFile == true)
            {
                Settings.BrowseSelectedFile = "";
                this.Close();
            }
            else
            {
                Settings.BrowseSelectedPath = "";
                this.Close();
            }
        }

        /// <summary>
        /// Reopens the previous folder, then highlights the previous file within the listing that
        /// the last replayed click produced.
        /// </summary>
        private void FindFile()
        {
            FindFolder(Settings.BrowsePreviousPath);
            if (Settings.BrowsePreviousFile != "") { SelectPreviousFile(Settings.BrowsePreviousFile); }
        }

        /// <summary>
        /// Clears every tree dictionary, rebuilds the drive list, then walks the path one segment
        /// at a time, raising Click on the matching button so ToggleDrive scans and expands each
        /// level. The walk stops silently at the first segment with no matching button. Matching
        /// uses exact string equality with the stored full paths.
        /// </summary>
        private void FindFolder(string ThisFolder)
        {
            // File_Name_Dict and Button_File_Dict are not cleared here; GetFile clears them when
            // it runs.
            StackFolder.Children.Clear();
            Path_Dict.Clear();
            IsScanable_Dict.Clear();
            IsSelectable_Dict.Clear();
            IsScanned_Dict.Clear();
            ArrowOn_Dict.Clear();
            ArrowOff_Dict.Clear();
            ArrowEmpty_Dict.Clear();
            Button_Dict.Clear();
            List_Dict.Clear();
            DisplayVolume();

            // For example, "C:\Data\Logs\" becomes "C:\Data\Logs" and splits into "C:", "Data",
            // "Logs".
            ThisFolder = ThisFolder.TrimEnd(Path.DirectorySeparatorChar);
            string[] FolderList = ThisFolder.Split('\\');
            string TempPath = "";
            string Result = "";
            int i = 0;

            // The first segment gets its backslash back ("C:\"), so it equals a drive's value in
            // Path_Dict.
            TempPath = FolderList[0] + "\\";
            Result = Path_Dict.FirstOrDefault(x => x.Value == TempPath).Key;
            if (Result == null) { return; }
            // RaiseEvent runs the Click handlers synchronously, so the children of this level are
            // in Path_Dict before the next segment is looked up.
            Button_Dict[Result].RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
            
            i = 1;
            while (i<FolderList.Length)
            {
                // TempPath grows from "C:\" to "C:\Data", then to "C:\Data\Logs", matching each
                // folder's DirectoryInfo.FullName.
                TempPath = TempPath + FolderList[i];
                Result = Path_Dict.FirstOrDefault(x => x.Value == TempPath).Key;
                if (Result == null) { return; }
                Button_Dict[Result].RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                Button_Dict[Result].Focus();
                // The separator is appended only after matching, because folder paths are stored
                // without a trailing backslash.
                TempPath = TempPath + "\\";
                i++;
            }
        }

        /// <summary>
        /// Finds the file id whose full path equals the combined previous path and file name, and
        /// raises its Click, so SelectFile highlights it and sets the result. It returns without
        /// change if the file is not in the current listing.
        /// </summary>
        private void SelectPreviousFile(string SelectedFile)
        {
            string FileFullPath = Path.Combine(Settings.BrowsePreviousPath, Settings.BrowsePreviousFile);
            string Result = File_Name_Dict.FirstOrDefault(x => x.Value == FileFullPath).Key;
            if (Result == null) { return; }
            Button_File_Dict[Result].RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
            Button_File_Dict[Result].Focus();
        }

        /// <summary>
        /// Click handler for folder buttons in the right-hand list: opens the matching tree item as
        /// if it had been clicked there.
        /// </summary>
        private void SelectFolder(object sender, RoutedEventArgs e)
        {
            // Reshows the current tree item's child panel, which contains the button about to be
            // clicked, in case it was collapsed; the catch covers items that have no child panel.
            try { List_Dict["List_" + PrevFolder.Text].Visibility = Visibility.Visible; } catch { };

            string SelectedFullPath = ((Button)sender).Tag.ToString();
            // First throws if no tree item has this path, for example when the folder was not
            // present when the tree level was built.
            string Result = Path_Dict.First(x => x.Value == SelectedFullPath).Key;
            Button_Dict[Result].RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
            Button_Dict[Result].Focus();
        }
    }
}
