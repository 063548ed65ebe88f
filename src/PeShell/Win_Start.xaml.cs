/*
 * Builds a launcher window from the folder tree at Settings.StartPath_x64, starts the programs it
 * lists, and offers shutdown, reboot, refresh and about actions. Each top-level folder gets a
 * normal button, a selected-style button and a hidden WrapPanel, stored at the same index in three
 * parallel arrays. Each subfolder's .exe, .hta and .vbs files become icon buttons in that folder's
 * panel. SelectMenu uses a button's index to show one panel at a time, and LaunchIcon starts the
 * clicked file by extension, then hides the window.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.IO;
using System.Diagnostics;
using System.Windows.Interop;
using System.Drawing;
using System.Windows.Media.Imaging;
using System.Reflection;


namespace PeShell
{
    /// <summary>
    /// Logique d'interaction pour Win_Start.xaml
    /// </summary>
    public partial class Win_Start : Window
    {
        /// <summary>
        /// ButtonMenu, ButtonSelect and WrapMenu are parallel: index i in each belongs to the i-th
        /// top-level folder, and CreateMenu reallocates all three.
        /// </summary>
        private System.Windows.Controls.Button[] ButtonMenu;
        private System.Windows.Controls.Button[] ButtonSelect;
        private System.Windows.Controls.WrapPanel[] WrapMenu;
        /// <summary>
        /// Number of top-level folders found by the last CreateMenu call; it sets the length of the
        /// three arrays.
        /// </summary>
        private int NbeDir = 0;
        /// <summary>
        /// The wait window is created with this window and reused: StartMenuLoaded shows it, then
        /// hides it without closing it.
        /// </summary>
        private System.Windows.Window Win_Wait_Show = new Win_Wait();

        public Win_Start()
        {
            InitializeComponent();

            // Only the height follows the content, so the window grows with the number of folder
            // buttons while its width stays as declared.
            SizeToContent = SizeToContent.Height;
        }

        //----------------------------------------------
        // Procedure d'initialisation du menu
        //----------------------------------------------
        public void StartMenuLoaded(object sender, EventArgs e)
        {
            // Affiche la fenetre d'attente
            Win_Wait_Show.Show();
            Win_Wait_Show.Left = 150;
            // Places the wait window 150 units below the height given by Settings.MyWindowHeight.
            Win_Wait_Show.Top = Settings.MyWindowHeight + 150;
            // Controle du chemin des documents puis création du menu si tout est OK    
            if (Settings.StartPath_x64 != null)
            {
                // Si le chemin commence par \ alors on le préfixe avec le chemin racine
                if (Settings.StartPath_x64.StartsWith("\\"))
                {
                    // The string is concatenated, not path-combined. For example, RootPath "D:"
                    // and "\Tools" give "D:\Tools". The setting is overwritten, so later checks
                    // see the full path.
                    Settings.StartPath_x64 = Settings.RootPath + Settings.StartPath_x64;
                }

                // If the folder is missing, no menu is built and the window shows only its fixed
                // content.
                if (Directory.Exists(Settings.StartPath_x64))
                {
                    CreateMenu();
                }
            }
            // on supprime la fenêtre d'attente
            Win_Wait_Show.Visibility = Visibility.Hidden;

            // Version du programme
            StartTextTitle.Text = AssemblyProduct + " - " + String.Format("Version {0}", AssemblyVersion);
            
        }

        //----------------------------------------------
        // Gestion des icônes du Menu
        //----------------------------------------------
        // Shut down task
        public void ShutDownPE(object sender, MouseEventArgs e)
        {
            // Runs WPEUTIL SHUTDOWN with no console window. Any failure to start the process is
            // silently ignored, so nothing is shown if the command cannot be found.
            ProcessStartInfo Infos = new ProcessStartInfo();
            Infos.FileName = "WPEUTIL";
            Infos.Arguments = "SHUTDOWN";
            Infos.RedirectStandardOutput = true;
            Infos.RedirectStandardError = true;
            Infos.UseShellExecute = false;
            Infos.CreateNoWindow = true;
            Process WpeutilProcess = new Process();
            WpeutilProcess.StartInfo = Infos;
            WpeutilProcess.EnableRaisingEvents = true;
            try { WpeutilProcess.Start(); } catch { }
        }
        // Restart System
        public void RestartPE(object sender, MouseEventArgs e)
        {
            // Same as ShutDownPE but passes REBOOT; start failures are likewise swallowed.
            ProcessStartInfo Infos = new ProcessStartInfo();
            Infos.FileName = "WPEUTIL";
            Infos.Arguments = "REBOOT";
            Infos.RedirectStandardOutput = true;
            Infos.RedirectStandardError = true;
            Infos.UseShellExecute = false;
            Infos.CreateNoWindow = true;
            Process WpeutilProcess = new Process();
            WpeutilProcess.StartInfo = Infos;
            WpeutilProcess.EnableRaisingEvents = true;
            try { WpeutilProcess.Start(); } catch { }
        }

        //-------------------------------------------------
        // Lancement des icônes
        //------------------------------------------------- 

        // Bouton de sélection des répertoires
        private void SelectMenu(object sender, RoutedEventArgs e)
        {
            // Only ButtonMenu buttons have this handler. Their Tag holds the boxed int index set
            // in CreateMenu, which is turned back into a number through ToString and int.Parse.
            string number = (sender as System.Windows.Controls.Button).Tag.ToString();
            // Every panel is hidden first, so exactly one folder's icons are visible after a
            // click.
            foreach (System.Windows.Controls.WrapPanel aWrap in WrapMenu)
            {
                aWrap.Visibility = Visibility.Hidden;
            }
            WrapMenu[int.Parse(number)].Visibility = Visibility.Visible;

            // Swaps the two buttons of each folder. Clicking index 2 shows ButtonSelect[2] and
            // hides ButtonMenu[2], while every other folder shows its normal button instead.
            foreach (System.Windows.Controls.Button aBut in ButtonSelect)
            {
                aBut.Visibility = Visibility.Hidden;
            }
            ButtonSelect[int.Parse(number)].Visibility = Visibility.Visible;
            foreach (System.Windows.Controls.Button aBut in ButtonMenu)
            {
                aBut.Visibility = Visibility.Visible;
            }
            ButtonMenu[int.Parse(number)].Visibility = Visibility.Hidden;

        }

        //------------------------------------------------
        // Création du Menu
        //------------------------------------------------
        private void CreateMenu()
        {

            // Lists only the immediate subfolders of the start path; each one becomes a menu
            // entry, in the order GetDirectories returns them.
            DirectoryInfo FolderMenu = new DirectoryInfo(Settings.StartPath_x64);
            DirectoryInfo[] MenuExplore = FolderMenu.GetDirectories();
            // Compte les répertoires
            NbeDir = FolderMenu.GetDirectories().Count();
            WrapMenu = new System.Windows.Controls.WrapPanel[NbeDir];
            ButtonMenu = new System.Windows.Controls.Button[NbeDir];
            ButtonSelect = new System.Windows.Controls.Button[NbeDir];

            // Clear Menu stacks        
            StackSubFolder.Children.Clear();


            // Lancement Dossiers
            for (int i = 0; i < NbeDir; i++)
            {
                // Boutons de menu principaux
                ButtonMenu[i] = new System.Windows.Controls.Button();
                // Styles are looked up by key in this window's resources.
                ButtonMenu[i].Style = (System.Windows.Style)this.Resources["StyleMenuButton"];
                ButtonMenu[i].Content = MenuExplore[i].Name;
                ButtonMenu[i].Click += new System.Windows.RoutedEventHandler(SelectMenu);
                // The loop index stored here is what SelectMenu reads back to find the matching
                // panel and buttons.
                ButtonMenu[i].Tag = i;
                StackFolder.Children.Add(ButtonMenu[i]);
                // The selected-style twin has no click handler; it only marks the current folder.
                ButtonSelect[i] = new System.Windows.Controls.Button();
                ButtonSelect[i].Style = (System.Windows.Style)this.Resources["StyleMenuButtonSelected"];
                ButtonSelect[i].Content = MenuExplore[i].Name;
                StackFolder.Children.Add(ButtonSelect[i]);

                // The panel starts hidden and becomes visible only when its folder button is
                // clicked.
                WrapMenu[i] = new System.Windows.Controls.WrapPanel();
                WrapMenu[i].Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Transparent);
                WrapMenu[i].Visibility = Visibility.Hidden;
                StackSubFolder.Children.Add(WrapMenu[i]);


                // Lancement sous-dossiers
                DirectoryInfo[] Subdir = MenuExplore[i].GetDirectories();
                foreach (System.IO.DirectoryInfo IconFolder in Subdir)
                {
                    // One search per pattern, so within a subfolder all .exe buttons come first,
                    // then .hta, then .vbs.
                    string[] ExtType = { "*.exe", "*.hta", "*.vbs" };
                    foreach (string type in ExtType)
                    {
                        // The try wraps a whole pattern. Any exception, from reading the folder or
                        // extracting an icon, shows one message and drops the remaining files of
                        // that pattern in that subfolder. The loop then goes on with the next
                        // pattern.
                        try
                        {
                            System.IO.FileSystemInfo[] IconMenu = IconFolder.GetFiles(type);
                            foreach (System.IO.FileSystemInfo IconFile in IconMenu)
                            {
                                System.Windows.Controls.Button IconButton = new System.Windows.Controls.Button();
                                // The full path is kept in Tag for LaunchIcon.
                                IconButton.Tag = IconFile.FullName;
                                IconButton.Click += new System.Windows.RoutedEventHandler(LaunchIcon);
                                IconButton.Style = (System.Windows.Style)this.Resources["StyleIconButton"];
                                System.Windows.Controls.StackPanel IconStack = new System.Windows.Controls.StackPanel();
                                IconStack.Orientation = Orientation.Vertical;
                                IconStack.Margin = new Thickness(0);
                                IconButton.Content = IconStack;
                                System.Windows.Controls.Image IconImage = new System.Windows.Controls.Image();
                                // Taking into account .vbs and .hta file extentions
                                Icon SmallIcon = System.Drawing.Icon.ExtractAssociatedIcon(IconFile.FullName);
                                // Converts the GDI+ icon to a WPF image by saving it as PNG into a
                                // memory stream, rewinding it, and decoding the first frame.
                                Bitmap bmp = SmallIcon.ToBitmap();
                                MemoryStream ms = new MemoryStream();
                                bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                                bmp.Dispose(); SmallIcon.Dispose();
                                ms.Seek(0, System.IO.SeekOrigin.Begin);
                                System.Windows.Media.Imaging.PngBitmapDecoder decoder = new System.Windows.Media.Imaging.PngBitmapDecoder(ms, System.Windows.Media.Imaging.BitmapCreateOptions.None, System.Windows.Media.Imaging.BitmapCacheOption.Default);
                                IconImage.Source = decoder.Frames[0];
                                // Select png if vbs or hta file
                                if (System.IO.Path.GetExtension(IconButton.Tag.ToString()) == ".vbs")
                                {
                                    BitmapImage myBitmapImage = new BitmapImage(new Uri("ExtVBS.png", UriKind.Relative));
                                    IconImage.Source = myBitmapImage;
                                }
                                // Same replacement for .hta files, using ExtHTA.png.
                                if (System.IO.Path.GetExtension(IconButton.Tag.ToString()) == ".hta")
                                {
                                    BitmapImage myBitmapImage = new BitmapImage(new Uri("ExtHTA.png", UriKind.Relative));
                                    IconImage.Source = myBitmapImage;
                                }
                                // Only the width is fixed; the height scales with the image.
                                IconImage.Width = 48;
                                IconImage.HorizontalAlignment = HorizontalAlignment.Center;
                                IconStack.Children.Add(IconImage);
                                System.Windows.Controls.TextBlock IconText = new System.Windows.Controls.TextBlock();
                                // The label is the file name without its extension, such as
                                // "setup" for "setup.exe".
                                IconText.Text = System.IO.Path.GetFileNameWithoutExtension(IconFile.FullName);
                                IconText.HorizontalAlignment = HorizontalAlignment.Center;
                                IconText.Style = (System.Windows.Style)this.Resources["StyleTextBlockIcon"];
                                IconStack.Children.Add(IconText);
                                WrapMenu[i].Children.Add(IconButton);
                            }
                        }

                        catch
                        {
                            System.Windows.MessageBox.Show("Some directory cannot be read.");
                        }
                    }
                }
            }
        }
        //-------------------------------------------------
        // Lancement des Icon
        //------------------------------------------------- 
        public void LaunchIcon(object sender, RoutedEventArgs e)
        {
            string IconPath = (sender as System.Windows.Controls.Button).Tag.ToString();
            string ExtType = System.IO.Path.GetExtension(IconPath);

            // Matching is case-sensitive, so an extension like ".EXE" falls to the default branch.
            switch (ExtType)
            {
                case ".exe":
                    try
                    {
                        Process.Start(IconPath);
                    }
                    catch (Exception ex)
                    {
                        // Shows the exception's HResult and message instead of failing the click.
                        MessageBox.Show(ex.HResult + " : " + ex.Message);
                    }
                    break;

                case ".vbs":

                    // Runs the script through cscript. The path is quoted so that paths with
                    // spaces reach cscript as one argument.
                    Process VbsProcess = new Process();
                    VbsProcess.StartInfo.FileName = "cscript";
                    VbsProcess.StartInfo.Arguments = "\"" + IconPath + "\"";
                    VbsProcess.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
                    VbsProcess.Start();
                    // Close frees this Process object's resources; it does not stop or wait for
                    // the script.
                    VbsProcess.Close();
                    break;

                case ".hta":
                    // Runs the HTA through MSHTA with the same quoting as the .vbs case.
                    Process HtaProcess = new Process();
                    HtaProcess.StartInfo.FileName = "MSHTA";
                    HtaProcess.StartInfo.Arguments = "\"" + IconPath + "\"";
                    HtaProcess.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
                    HtaProcess.Start();
                    HtaProcess.Close();

                    break;

                default:
                    // Any other extension only shows the path and extension; nothing is started.
                    System.Windows.MessageBox.Show(IconPath + "\n\r" + ExtType);
                    break;

            }

            
            // Runs after every branch, including a failed .exe start or an unknown extension, so
            // each icon click hides the menu.
            Hide();

        }
        // Refresh directory
        public void Refresh(object sender, MouseEventArgs e)
        {
            // Controle du chemin des documents puis création du menu si tout est OK    
            if (Settings.StartPath_x64 != null)
            {
                // Si le chemin commence par \ alors on le préfixe avec le chemin racine
                if (Settings.StartPath_x64.StartsWith("\\"))
                {
                    // Same prefixing as StartMenuLoaded. After a first run the setting already
                    // holds the full path, unless RootPath itself starts with a backslash.
                    Settings.StartPath_x64 = Settings.RootPath + Settings.StartPath_x64;
                }

                if (Directory.Exists(Settings.StartPath_x64))
                {
                    // Both panels are emptied before CreateMenu rebuilds them, so folder buttons
                    // are not duplicated.
                    StackFolder.Children.Clear();
                    StackSubFolder.Children.Clear();
                    CreateMenu();
                }
            }            
        }

        // Shows the about box
        public void DisplayAboutBox(object sender, MouseEventArgs e)
        {
            // Opens the about box at a fixed screen position as a modal dialog, blocking this
            // window until it closes.
            Window AboutBox = new About();
            AboutBox.Left = 300;
            AboutBox.Top = 160;
            AboutBox.ShowDialog();
        }
           
        // Product name shown in the title bar.
        public string AssemblyProduct
        {
            get
            {
                // Reads the product attribute from the executing assembly and returns an empty
                // string when there is none, so the title then starts with " - ".
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyProductAttribute), false);
                if (attributes.Length == 0)
                {
                    return "";
                }
                return ((AssemblyProductAttribute)attributes[0]).Product;
            }
        }

        public string AssemblyVersion
        {
            get
            {
                return Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
        }

        // Hide on Leave
        private void MouseLeaveQuit(object sender, MouseEventArgs e)
        {
            // Hides the menu as soon as the mouse leaves the window.
            Hide();
        }
    }
}
