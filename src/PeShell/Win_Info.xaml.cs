/*
 * Collects hardware and operating-system details through WMI queries, the registry and DriveInfo,
 * and writes them into the info window. The constructor stores a first width-to-height ratio in
 * the static Settings_Info.MyRatio. Start_Win_Info is an event handler: it shows a wait window,
 * fills named TextBlocks or adds rows of new TextBlocks to GridMem, GridHDD and StackNet section
 * by section (DMI, BIOS, chassis, CPU, memory, disks, network, OS), then hides the wait window and
 * stores the ratio again. Win_info_SizeChanged reads that ratio to set the width from the height.
 * Close_Win_Info closes the window and resets Settings.Win_Info_Create.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Management;

namespace PeShell
{
    /// <summary>
    /// Holds a static value that the constructor, Start_Win_Info and Win_info_SizeChanged share, so
    /// every Win_Info instance reads and writes the same ratio.
    /// </summary>
    public class Settings_Info
    {
        /// <summary>
        /// Width divided by height. For example, a width of 400 and a height of 500 give 0.8, and
        /// Win_info_SizeChanged then turns a height of 600 into a width of 480.
        /// </summary>
        public static Double MyRatio;
    }

    public partial class Win_Info : Window
    {
        // Declaration de la fenêtre attente
        Window Win_Wait_Show = new Win_Wait();

        // CONSTRUCTEUR DE LA FENETRE
        public Win_Info()
        {
            // Creates the named elements declared in XAML. It must run before any code below
            // touches them.
            InitializeComponent();

            // The height follows the content while the width stays as set, so the window grows as
            // Start_Win_Info adds rows to the grids and the stack panel.
            this.SizeToContent = SizeToContent.Height;

            // Recupere le Ratio de la fenetre pour l'AutoHeight
            Settings_Info.MyRatio = this.ActualWidth / this.ActualHeight;

        }

        // Fermer la fenêtre Info
        public void Close_Win_Info(object sender, MouseEventArgs e)
        {
            // After Close, Settings.Win_Info_Create is set back to false, which marks that this
            // window is no longer open.
            this.Close();
            Settings.Win_Info_Create = false;
        }

        // Evenement de drag de la fenêtre
        private void Drag_Win_Info_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove moves the window with the mouse for as long as the button is held. WPF
            // requires the left mouse button to be down when it is called.
            this.DragMove();
        }

        // Affichage des infos
        private void Start_Win_Info(object sender, RoutedEventArgs e)
        {
            // Writes the stored width to console output. It has no effect on the layout.
            Console.Write(Settings.MyWindowWidth);
            // Places the wait window relative to Settings.MyWindowWidth and MyWindowHeight. For
            // example, a width of 1920 and a height of 600 give Left 1540 and Top 650.
            Win_Wait_Show.Left = Settings.MyWindowWidth - 380;
            Win_Wait_Show.Top = Settings.MyWindowHeight + 50;
            // Show is non-modal and returns at once, so the queries below start while the wait
            // window is up.
            Win_Wait_Show.Show();


            // ---------------------------------------------- DMI ----------------------------------------------
            ManagementObjectSearcher DMI_Object = new ManagementObjectSearcher(@"root\CIMV2", "SELECT * FROM Win32_ComputerSystemProduct");
            // Each returned object overwrites the same four TextBlocks, so the last object wins if
            // there are several. If there are none, the texts keep their XAML values.
            foreach (ManagementObject DMI_Info in DMI_Object.Get())
            {
                DMI_Brand.Text = DMI_Info.GetPropertyValue("Vendor").ToString();
                DMI_Model.Text = DMI_Info.GetPropertyValue("Name").ToString();
                DMI_SN.Text = DMI_Info.GetPropertyValue("IdentifyingNumber").ToString();
                DMI_PN.Text = DMI_Info.GetPropertyValue("Version").ToString();
            }

            // ---------------------------------------------- BIOS ----------------------------------------------

            ManagementObjectSearcher BIOS_Object = new ManagementObjectSearcher(@"root\CIMV2", "SELECT * FROM Win32_BIOS");
            // format rdf : 20160318000000.000000+000
            string BIOS_Format_Date;
            // As with DMI, the last BIOS object wins.
            foreach (ManagementObject BIOS_Info in BIOS_Object.Get())
            {
                // ReleaseDate is a WMI datetime string whose first eight characters are the year,
                // the month and the day.
                BIOS_Format_Date = BIOS_Info.GetPropertyValue("ReleaseDate").ToString();
                // Keeps characters 0-3, 4-5 and 6-7 and joins them with hyphens into
                // year-month-day form. The time and offset part is dropped.
                BIOS_Format_Date = BIOS_Format_Date.Substring(0, 4) + "-" + BIOS_Format_Date.Substring(4, 2) + "-" + BIOS_Format_Date.Substring(6, 2);
                // The BIOS Name is added in parentheses, with a space after the opening
                // parenthesis and none before the closing one.
                BIOS_Format_Date = BIOS_Format_Date + " ( " + BIOS_Info.GetPropertyValue("Name").ToString() + ")";
                BIOS_Manufacturer.Text = BIOS_Info.GetPropertyValue("Manufacturer").ToString();
                // Removes the word "Version" wherever it appears and trims, so a value such as
                // "Version X" is shown as "X".
                BIOS_Version.Text = BIOS_Info.GetPropertyValue("SMBIOSBIOSVersion").ToString().Replace("Version", "").Trim();
                BIOS_Date.Text = BIOS_Format_Date;
            }

            // ---------------------------------------------- DMI ----------------------------------------------
            ManagementObjectSearcher DMI_Chassis_Type_Object = new ManagementObjectSearcher(@"root\CIMV2", "SELECT * FROM Win32_SystemEnclosure");
            foreach (ManagementObject DMI_Info in DMI_Chassis_Type_Object.Get())
            {
                // Recuperation des infos
                BIOS_AssetTag.Text = DMI_Info.GetPropertyValue("SMBIOSAssetTag").ToString();

                // ChassisTypes is read as an array of shorts. Only its first element is used for
                // the label.
                var chassisArr = DMI_Info.Properties["ChassisTypes"].Value as short[];
                var chassisType = chassisArr[0].ToString();
                // The switch compares the string form of the code. Codes 1 to 36 each get a label.
                // Any other value falls to default and shows "(Unknown)", the same label as code
                // 2. For example, code 9 gives "9  (Laptop)", with two spaces before the
                // parenthesis.
                switch (chassisType)
                {
                    case "1":
                        DMI_Chassis.Text = chassisType + "  (Other)";
                        break;
                    case "2":
                        DMI_Chassis.Text = chassisType + "  (Unknown)";
                        break;
                    case "3":
                        DMI_Chassis.Text = chassisType + "  (Desktop)";
                        break;
                    case "4":
                        DMI_Chassis.Text = chassisType + "  (Low Profile Desktop)";
                        break;
                    case "5":
                        DMI_Chassis.Text = chassisType + "  (Pizza Box)";
                        break;
                    case "6":
                        DMI_Chassis.Text = chassisType + "  (Mini Tower)";
                        break;
                    case "7":
                        DMI_Chassis.Text = chassisType + "  (Tower)";
                        break;
                    case "8":
                        DMI_Chassis.Text = chassisType + "  (Portable)";
                        break;
                    case "9":
                        DMI_Chassis.Text = chassisType + "  (Laptop)";
                        break;
                    case "10":
                        DMI_Chassis.Text = chassisType + "  (Notebook)";
                        break;
                    case "11":
                        DMI_Chassis.Text = chassisType + "  (Hand Held)";
                        break;
                    case "12":
                        DMI_Chassis.Text = chassisType + "  (Docking Station)";
                        break;
                    case "13":
                        DMI_Chassis.Text = chassisType + "  (All in One)";
                        break;
                    case "14":
                        DMI_Chassis.Text = chassisType + "  (Sub Notebook)";
                        break;
                    case "15":
                        DMI_Chassis.Text = chassisType + "  (Space-saving)";
                        break;
                    case "16":
                        DMI_Chassis.Text = chassisType + "  (Lunch Box)";
                        break;
                    case "17":
                        DMI_Chassis.Text = chassisType + "  (Main Server Chassis)";
                        break;
                    case "18":
                        DMI_Chassis.Text = chassisType + "  (Expansion Chassis)";
                        break;
                    case "19":
                        DMI_Chassis.Text = chassisType + "  (SubChassis)";
                        break;
                    case "20":
                        DMI_Chassis.Text = chassisType + "  (Bus Expansion Chassis)";
                        break;
                    case "21":
                        DMI_Chassis.Text = chassisType + "  (Peripheral Chassis)";
                        break;
                    case "22":
                        DMI_Chassis.Text = chassisType + "  (RAID Chassis)";
                        break;
                    case "23":
                        DMI_Chassis.Text = chassisType + "  (Rack Mount Chassis)";
                        break;
                    case "24":
                        DMI_Chassis.Text = chassisType + "  (Sealed-case PC)";
                        break;
                    case "25":
                        DMI_Chassis.Text = chassisType + "  (Multi-system chassis)";
                        break;
                    case "26":
                        DMI_Chassis.Text = chassisType + "  (Compact PCI)";
                        break;
                    case "27":
                        DMI_Chassis.Text = chassisType + "  (Advanced TCA)";
                        break;
                    case "28":
                        DMI_Chassis.Text = chassisType + "  (Blade)";
                        break;
                    case "29":
                        DMI_Chassis.Text = chassisType + "  (Blade Enclosure)";
                        break;
                    case "30":
                        DMI_Chassis.Text = chassisType + "  (Tablet)";
                        break;
                    case "31":
                        DMI_Chassis.Text = chassisType + "  (Convertible)";
                        break;
                    case "32":
                        DMI_Chassis.Text = chassisType + "  (Detachable)";
                        break;
                    case "33":
                        DMI_Chassis.Text = chassisType + "  (IoT Gateway)";
                        break;
                    case "34":
                        DMI_Chassis.Text = chassisType + "  (Embedded PC)";
                        break;
                    case "35":
                        DMI_Chassis.Text = chassisType + "  (Mini PC)";
                        break;
                    case "36":
                        DMI_Chassis.Text = chassisType + "  (Stick PC)";
                        break;
                    default:
                        DMI_Chassis.Text = chassisType + "  (Unknown)";
                        break;
                }
            }

            // ---------------------------------------------- CPU ----------------------------------------------
            string Proc, Proc2;

            // Each processor object overwrites the same TextBlocks, so with several processors the
            // last one is displayed.
            ManagementObjectSearcher Proc_Object = new ManagementObjectSearcher(@"root\CIMV2", "SELECT * FROM Win32_Processor");
            foreach (ManagementObject Proc_Info in Proc_Object.Get())
            {
                string Proc_Info_Name = Proc_Info.GetPropertyValue("Name").ToString();

                // Definition du Manufacturer CPU avec pass par les Chaine car base différente
                string Proc_Info_Name_Manufac = "Other";
                // Both checks run in turn and ignore case. A name containing both "AMD" and
                // "INTEL" ends up as "INTEL" because the second check overwrites the first. A name
                // with neither stays "Other".
                if (Proc_Info_Name.IndexOf("AMD", StringComparison.CurrentCultureIgnoreCase) != -1) // AMD
                {
                    Proc_Info_Name_Manufac = "AMD";
                }
                if (Proc_Info_Name.IndexOf("INTEL", StringComparison.CurrentCultureIgnoreCase) != -1) // INTEL
                {
                    Proc_Info_Name_Manufac = "INTEL";
                }

                // Traitement INTEL CPU
                if (Proc_Info_Name_Manufac == "INTEL")
                {
                    // Intel names are split at '@' into a model part and a clock part.
                    int Index = Proc_Info_Name.IndexOf("@"); // Find the @ symbol
                    if (Index != -1) // si '@' detecté
                    {
                        // Index - 1 also drops the character just before '@'. For "Intel(R)
                        // Core(TM) X @ 3.20GHz", Proc is "Intel(R) Core(TM) X" and Proc2 is "
                        // 3.20GHz". After the replacements the text reads "Intel® Core™ X - 3.20
                        // GHz".
                        Proc = Proc_Info_Name.Substring(0, Index - 1);
                        Proc2 = Proc_Info_Name.Substring(Index + 1, Proc_Info_Name.Length - Index - 1);

                        // Remplace les caractères
                        Proc = Proc.Replace("(R)", "®").Replace("(TM)", "™").Replace("CPU ", "").Trim();
                        Proc2 = Proc2.Replace("GHz", " GHz").Trim();

                        Hard_Proc.Text = Proc + " - " + Proc2;
                    }
                    else // si pas de '@' detecté
                    {
                        // With no '@', the whole name gets the symbol replacements, " CPU" is
                        // removed and a space is put before "GHz".
                        Proc = Proc_Info_Name.Replace("(R)", "®").Replace("(TM)", "™").Replace(" CPU", "").Replace("GHz", " GHz");

                        Hard_Proc.Text = Proc;
                    }
                }

                // Traitement AMD CPU
                if (Proc_Info_Name_Manufac == "AMD")
                {
                    // AMD names that contain a comma are cut there. The clock speed then comes
                    // from MaxClockSpeed instead of the name.
                    int Index2 = Proc_Info_Name.IndexOf(","); // Find the , symbol
                    if (Index2 != -1) // si ',' detecté
                    {
                        // Keeps the text before the comma, minus its last character.
                        Proc = Proc_Info_Name.Substring(0, Index2 - 1);
                        // MaxClockSpeed is in MHz. Decimal division gives, for example, 3600 /
                        // 1000 = 3.6, and any comma becomes a period so cultures with a decimal
                        // comma also show "3.6".
                        Proc2 = (Convert.ToDecimal(Proc_Info.GetPropertyValue("MaxClockSpeed")) / 1000).ToString().Replace(",", ".");

                        // Remplace les caractères
                        Proc = Proc.Replace("(R)", "®").Replace("(TM)", "™").Replace("CPU ", "").Trim();
                        Proc2 += " GHz";

                        Hard_Proc.Text = Proc + " - " + Proc2;
                    }
                    else // si pas de ',' detecté
                    {   // Pour optimiser l'affichage en fonction des marques et des models
                        // ex : AMD Ryzen 7 5800X3D 8-Core Processor
                        // ex : AMD Ryzen 7 5800X3D 8-Core
                        Proc = Proc_Info_Name.Replace("(R)", "®").Replace("(TM)", "™").Replace(" CPU", "").Replace("GHz", " GHz");
                        // Same cleanup as the Intel branch without '@'. The existing example shows
                        // the kind of name it is meant for.
                        Hard_Proc.Text = Proc;
                    }
                }

                // Traitement Autre CPU
                if (Proc_Info_Name_Manufac == "Other")
                {
                    // Names that match neither brand get only the generic symbol and "GHz"
                    // cleanup.
                    Proc = Proc_Info_Name.Replace("(R)", "®").Replace("(TM)", "™").Replace(" CPU", "").Replace("GHz", " GHz");
                    Hard_Proc.Text = Proc;
                }
                // The cache sizes are in KB and are divided by 1024: 2048 gives "2 Mo", 1536 gives
                // "1.5 Mo" (with the culture's decimal separator). If either property is null or
                // cannot be parsed, both TextBlocks fall back to "??? Mo", even when L2 was
                // already set.
                try
                {
                    Hard_ProcL2.Text = (Double.Parse(Proc_Info.GetPropertyValue("L2CacheSize").ToString()) / 1024).ToString() + " Mo";
                    Hard_ProcL3.Text = (Double.Parse(Proc_Info.GetPropertyValue("L3CacheSize").ToString()) / 1024).ToString() + " Mo";
                }
                catch
                {
                    Hard_ProcL2.Text = "??? Mo";
                    Hard_ProcL3.Text = "??? Mo";
                }
                // Core and thread counts go into two TextBlocks. The " /" suffix here joins them
                // visually into one line.
                Hard_ProcCore.Text = Proc_Info.GetPropertyValue("NumberOfCores").ToString() + " Cores /";
                Hard_ProcThread.Text = Proc_Info.GetPropertyValue("NumberOfLogicalProcessors").ToString() + " Threads";
            }

            // ---------------------------------------------- MEM ----------------------------------------------

            // Champs GridRow
            int i = 0;

            // Couleur des textes
            var bc = new BrushConverter();

            // Récuperation du nombre de banks dispo
            ManagementObjectSearcher MEM_Object = new ManagementObjectSearcher(@"root\CIMV2", "SELECT * FROM Win32_PhysicalMemory");
            // Each memory module adds one grid row with three TextBlocks in columns 0, 1 and 2.
            // The counter i is the row index and goes up by one at the end of each pass, so rows
            // follow WMI's enumeration order.
            foreach (ManagementObject MEM_Info in MEM_Object.Get())
            {
                // Nouvelle ligne pour chaque GRID resultat
                GridMem.RowDefinitions.Add(new RowDefinition());
                // Création textblock 1
                TextBlock RAM_Slot = new TextBlock();
                //  Options
                RAM_Slot.FontSize = 12;
                // The left padding of 5 applies only to the first column.
                RAM_Slot.Padding = new Thickness(5, 0, 0, 0); // Padding éléments avec de la marge
                RAM_Slot.FontWeight = FontWeights.Normal;
                RAM_Slot.FontFamily = new FontFamily("Segoe UI");
                // BrushConverter parses the hex ARGB string into a brush. The same converter
                // serves every TextBlock created in this method.
                RAM_Slot.Foreground = (Brush)bc.ConvertFromString("#FF324873");
                // "BANK" is changed to "Bank" only in upper case, so "BANK 0" becomes "Bank 0 : ".
                RAM_Slot.Text = MEM_Info.GetPropertyValue("BankLabel").ToString().Replace("BANK", "Bank") + " : ";
                //  Positionner de l'elements dans la cellule de la GRID
                RAM_Slot.SetValue(Grid.ColumnProperty, 0);
                // Row i ties all three TextBlocks of this module to the RowDefinition just added.
                RAM_Slot.SetValue(Grid.RowProperty, i);
                // Ajout textblock dans la grid
                GridMem.Children.Add(RAM_Slot);

                // Création textblock 2
                TextBlock RAM_Size = new TextBlock();
                //  Options
                RAM_Size.FontSize = 12;
                RAM_Size.FontWeight = FontWeights.SemiBold;
                RAM_Size.FontFamily = new FontFamily("Segoe UI");
                RAM_Size.Foreground = (Brush)bc.ConvertFromString("#FF324873");
                // Capacity is in bytes and divided by 1024 three times. 8589934592 gives "8 GB",
                // and a size that is not a whole number of GiB shows a fraction.
                RAM_Size.Text = ((Double.Parse(MEM_Info.GetPropertyValue("Capacity").ToString()) / 1024 / 1024 / 1024)).ToString() + " GB";
                //  Positionner de l'elements dans la cellule de la GRID
                RAM_Size.SetValue(Grid.ColumnProperty, 1);
                RAM_Size.SetValue(Grid.RowProperty, i);
                // Ajout textblock dans la grid
                GridMem.Children.Add(RAM_Size);

                // Création textblock 3
                TextBlock RAM_Info = new TextBlock();
                //  Options
                RAM_Info.FontSize = 12;
                RAM_Info.FontWeight = FontWeights.Normal;
                RAM_Info.FontFamily = new FontFamily("Segoe UI");
                RAM_Info.Foreground = (Brush)bc.ConvertFromString("#FF324873");
                // If Speed is null, ToString throws and the catch shows "???" in place of the
                // speed while still reading Manufacturer.
                try
                {
                    RAM_Info.Text = " - (" + MEM_Info.GetPropertyValue("Speed").ToString() + " MHz - " + MEM_Info.GetPropertyValue("Manufacturer").ToString() + ")";
                }
                catch
                {
                    RAM_Info.Text = " - (??? MHz - " + MEM_Info.GetPropertyValue("Manufacturer").ToString() + ")";
                }
                //  Positionner de l'elements dans la cellule de la GRID
                RAM_Info.SetValue(Grid.ColumnProperty, 2);
                RAM_Info.SetValue(Grid.RowProperty, i);
                // Ajout textblock dans la grid
                GridMem.Children.Add(RAM_Info);


                i = i + 1;
            }

            // ---------------------------------------------- HDD ----------------------------------------------

            // Liste des index global
            var IndexDisks = new System.Collections.Generic.List<int>();

            // A first pass collects every disk Index and sorts them, so the rows below come out in
            // ascending index order whatever order WMI returns.
            ManagementObjectSearcher IndexHDD_Object = new ManagementObjectSearcher(@"root\CIMV2", "SELECT * FROM Win32_DiskDrive");
            foreach (ManagementObject IndexHDD_Info in IndexHDD_Object.Get())
            {
                // Index is parsed from its string form, so any non-integer value would throw.
                var DiskIndex = int.Parse(IndexHDD_Info.GetPropertyValue("Index").ToString());

                IndexDisks.Add(DiskIndex);
            }
            IndexDisks.Sort();

            // Champs GridRow
            int j = 0;

            foreach (int iD in IndexDisks)
            {
                // A separate query fetches each disk by its index. Column j is the row counter for
                // GridHDD, in the same way as i for GridMem.
                ManagementObjectSearcher HDD_Object = new ManagementObjectSearcher(@"root\CIMV2", "SELECT * FROM Win32_DiskDrive where (index = '" + iD + "')");
                foreach (ManagementObject HDD_Info in HDD_Object.Get())
                {
                    // Erreur is set when Size or MediaType cannot be read. The partitions column
                    // then shows "(empty)" instead of a count.
                    Boolean Erreur = false;

                    // Nouvelle ligne pour chaque GRID resultat
                    GridHDD.RowDefinitions.Add(new RowDefinition());
                    // Création textblock 1
                    TextBlock HDD_Label = new TextBlock();
                    //  Options
                    HDD_Label.FontSize = 12;
                    HDD_Label.Padding = new Thickness(5, 0, 0, 0); // Padding éléments avec de la marge
                    HDD_Label.FontWeight = FontWeights.Normal;
                    HDD_Label.FontFamily = new FontFamily("Segoe UI");
                    HDD_Label.Foreground = (Brush)bc.ConvertFromString("#FF324873");
                    HDD_Label.Text = "#" + HDD_Info.GetPropertyValue("Index").ToString() + " : ";
                    //  Positionner de l'elements dans la cellule de la GRID
                    HDD_Label.SetValue(Grid.ColumnProperty, 0);
                    HDD_Label.SetValue(Grid.RowProperty, j);
                    // Ajout textblock dans la grid
                    GridHDD.Children.Add(HDD_Label);

                    // Création textblock 2
                    TextBlock HDD_Size = new TextBlock();
                    //  Options
                    HDD_Size.FontSize = 12;
                    HDD_Size.FontWeight = FontWeights.SemiBold;
                    // The size is right-aligned and the media type left-aligned, so the two
                    // columns meet in the middle.
                    HDD_Size.HorizontalAlignment = HorizontalAlignment.Right;
                    HDD_Size.FontFamily = new FontFamily("Segoe UI");
                    HDD_Size.Foreground = (Brush)bc.ConvertFromString("#FF324873");
                    try
                    {
                        // Size is in bytes, divided by 10^9 (decimal GB, unlike the 1024-based
                        // memory sizes) and truncated to an int. 500107862016 gives "500 GB  ". A
                        // missing size leaves the text empty.
                        HDD_Size.Text = ((int)(Double.Parse(HDD_Info.GetPropertyValue("Size").ToString()) / 1000000000)).ToString() + " GB  ";
                    }
                    catch (Exception)
                    {
                        HDD_Size.Text = "";
                        Erreur = true;
                    }

                    //  Positionner de l'elements dans la cellule de la GRID
                    HDD_Size.SetValue(Grid.ColumnProperty, 1);
                    HDD_Size.SetValue(Grid.RowProperty, j);
                    // Ajout textblock dans la grid
                    GridHDD.Children.Add(HDD_Size);

                    // Création textblock 3
                    TextBlock HDD_Model = new TextBlock();
                    //  Options
                    HDD_Model.FontSize = 12;
                    HDD_Model.FontWeight = FontWeights.Normal;
                    HDD_Model.HorizontalAlignment = HorizontalAlignment.Left;
                    HDD_Model.FontFamily = new FontFamily("Segoe UI");
                    HDD_Model.Foreground = (Brush)bc.ConvertFromString("#FF324873");
                    try
                    {
                        // Removes "Media" and "media" from MediaType and trims, so "Removable
                        // Media" becomes "Removable".
                        HDD_Model.Text = HDD_Info.GetPropertyValue("MediaType").ToString().Replace("Media", "").Replace("media", "").Trim() + " ";
                    }
                    catch (Exception)
                    {
                        // If MediaType is null, the Model string is shown instead, with
                        // "Generic-", "USB" and "Device" removed.
                        HDD_Model.Text = HDD_Info.GetPropertyValue("Model").ToString().Replace("Generic-", "").Replace("USB", "").Replace("Device", "").Trim() + " ";
                        Erreur = true;
                    }

                    //  Positionner de l'elements dans la cellule de la GRID
                    HDD_Model.SetValue(Grid.ColumnProperty, 2);
                    HDD_Model.SetValue(Grid.RowProperty, j);
                    // Ajout textblock dans la grid
                    GridHDD.Children.Add(HDD_Model);

                    // Création textblock 4
                    TextBlock HDD_Parts = new TextBlock();
                    //  Options
                    HDD_Parts.FontSize = 12;
                    HDD_Parts.FontWeight = FontWeights.SemiBold;
                    HDD_Parts.HorizontalAlignment = HorizontalAlignment.Left;
                    HDD_Parts.FontFamily = new FontFamily("Segoe UI");
                    HDD_Parts.Foreground = (Brush)bc.ConvertFromString("#FF324873");
                    // Partitions is read only when both earlier reads succeeded.
                    if (Erreur == false)
                    {
                        HDD_Parts.Text = HDD_Info.GetPropertyValue("Partitions").ToString() + " Part.";
                    }
                    else
                    {
                        HDD_Parts.Text = "(empty)";
                    }

                    //  Positionner de l'elements dans la cellule de la GRID
                    HDD_Parts.SetValue(Grid.ColumnProperty, 3);
                    HDD_Parts.SetValue(Grid.RowProperty, j);
                    // Ajout textblock dans la grid
                    GridHDD.Children.Add(HDD_Parts);

                    // Moves on to the next grid row for the next disk.
                    j = j + 1;
                }
            }

            // ---------------------------------------------- NET ----------------------------------------------

            ManagementObjectSearcher NET_Object = new ManagementObjectSearcher(@"root\CIMV2", "SELECT * From Win32_NetworkAdapterConfiguration Where IPEnabled = True");
            // Only adapters whose IPEnabled is true are returned. Each one adds two TextBlocks to
            // StackNet: its description, then an address line.
            foreach (ManagementObject NET_Info in NET_Object.Get())
            {
                TextBlock NET_Card = new TextBlock();
                //  Options
                NET_Card.FontSize = 12;
                NET_Card.Padding = new Thickness(5, 0, 0, 0); // Padding éléments avec de la marge
                NET_Card.FontWeight = FontWeights.SemiBold;
                NET_Card.FontFamily = new FontFamily("Segoe UI");
                NET_Card.Foreground = (Brush)bc.ConvertFromString("#FF324873");
                NET_Card.Text = NET_Info["Description"].ToString();
                // Ajout textblock dans le panel Stack
                StackNet.Children.Add(NET_Card);


                // IPAddress and IPSubnet are parallel string arrays. Only their first entries are
                // paired and shown.
                string[] addresses = (string[])NET_Info["IPAddress"];
                string[] subnets = (string[])NET_Info["IPSubnet"];


                TextBlock NET_InfosIP = new TextBlock();
                //  Options
                NET_InfosIP.FontSize = 12;
                NET_InfosIP.Padding = new Thickness(5, 0, 0, 0); // Padding éléments avec de la marge
                NET_InfosIP.FontWeight = FontWeights.Normal;
                NET_InfosIP.FontFamily = new FontFamily("Segoe UI");
                NET_InfosIP.Foreground = (Brush)bc.ConvertFromString("#FF324873");

                // 192.168.1.150 / 255.255.255.0
                NET_InfosIP.Text = addresses[0].ToString() + " / " + subnets[0].ToString();
                // Ajout textblock dans le panel Stack
                StackNet.Children.Add(NET_InfosIP);
            }
            
            // ---------------------------------------------- OS ----------------------------------------------

            // Reference registry
            Microsoft.Win32.RegistryKey ReferenceKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control");
            // ReferenceKey is opened read-only on HKLM. Both branches below read from it or from
            // WMI.
            if (ReferenceKey != null)
            {
                object BootType = ReferenceKey.GetValue("PEBootType");
                // In this branch the boot drive comes from the registry, and the OS label comes
                // from a BuildNumber table.
                if (BootType != null) // Key detecté si Booté en PeBootType
                {
                    OS_Boot_Drive.Text = ReferenceKey.GetValue("PEBootRamdiskSourceDrive").ToString();

                    ManagementObjectSearcher OS_Object = new ManagementObjectSearcher(@"root\CIMV2", "SELECT * FROM Win32_OperatingSystem");
                    foreach (ManagementObject OS_Info in OS_Object.Get())
                    {
                        string OS_Version_Info = OS_Info.GetPropertyValue("BuildNumber").ToString();
                        // The placeholder with "??.?" stays unless one of the build numbers below
                        // matches, since each matching if overwrites it.
                        OS_Boot_OS.Text = "Windows PE ??.?  - " + OS_Info.GetPropertyValue("OSArchitecture").ToString();
                        if (OS_Version_Info == "7600") { OS_Boot_OS.Text = "Windows PE 3.0 - " + OS_Info.GetPropertyValue("OSArchitecture").ToString(); }
                        if (OS_Version_Info == "7601") { OS_Boot_OS.Text = "Windows PE 3.1 - " + OS_Info.GetPropertyValue("OSArchitecture").ToString(); }
                        if (OS_Version_Info == "9200") { OS_Boot_OS.Text = "Windows PE 4.0 - " + OS_Info.GetPropertyValue("OSArchitecture").ToString(); }
                        if (OS_Version_Info == "9600") { OS_Boot_OS.Text = "Windows PE 5.0 - " + OS_Info.GetPropertyValue("OSArchitecture").ToString(); }
                        if (OS_Version_Info == "10240") { OS_Boot_OS.Text = "Windows PE 10 (Build 1507) - " + OS_Info.GetPropertyValue("OSArchitecture").ToString(); }
                        if (OS_Version_Info == "10586") { OS_Boot_OS.Text = "Windows PE 10 (Build 1511) - " + OS_Info.GetPropertyValue("OSArchitecture").ToString(); }
                        if (OS_Version_Info == "14393") { OS_Boot_OS.Text = "Windows PE 10 (Build 1607) - " + OS_Info.GetPropertyValue("OSArchitecture").ToString(); }
                        if (OS_Version_Info == "15063") { OS_Boot_OS.Text = "Windows PE 10 (Build 1703) - " + OS_Info.GetPropertyValue("OSArchitecture").ToString(); }
                        if (OS_Version_Info == "16299") { OS_Boot_OS.Text = "Windows PE 10 (Build 1709) - " + OS_Info.GetPropertyValue("OSArchitecture").ToString(); }
                        if (OS_Version_Info == "17134") { OS_Boot_OS.Text = "Windows PE 10 (Build 1803) - " + OS_Info.GetPropertyValue("OSArchitecture").ToString(); }
                        if (OS_Version_Info == "17763") { OS_Boot_OS.Text = "Windows PE 10 (Build 1809) - " + OS_Info.GetPropertyValue("OSArchitecture").ToString(); }

                        // The Version string is shown as is in this branch, without a build label.
                        OS_Boot_OS_Version.Text = OS_Info.GetPropertyValue("Version").ToString();

                        // Populate Bios Mode
                        OS_Bios_ModeLabel.Visibility = Visibility.Visible;
                        OS_Bios_Mode.Visibility = Visibility.Visible;

                        // pour error out of try
                        try
                        {
                            // PEFirmwareType "1" gives CSM and "2" gives UEFI. Any other value
                            // leaves the text as it was. A missing value makes ToString throw, and
                            // the catch shows "#N/A".
                            string firmware = ReferenceKey.GetValue("PEFirmwareType").ToString();
                            if (firmware == "1")
                            {
                                OS_Bios_Mode.Text = "CSM (legacy)";
                            }
                            if (firmware == "2")
                            {
                                OS_Bios_Mode.Text = "UEFI";
                            }
                        }
                        catch
                        {
                            OS_Bios_Mode.Text = "#N/A";
                        }
                    }
                }
                else // si Booté en Windows Normal
                {
                    // Recherche des infos de l'OS via WMI Classique
                    ManagementObjectSearcher OS_Object = new ManagementObjectSearcher(@"root\CIMV2", "SELECT * FROM Win32_OperatingSystem");
                    foreach (ManagementObject OS_Info in OS_Object.Get())
                    {
                        // Caption and OSArchitecture are joined with " - ".
                        OS_Boot_OS.Text = OS_Info.GetPropertyValue("Caption").ToString() + " - " + OS_Info.GetPropertyValue("OSArchitecture").ToString();
                        // SystemDrive such as "C:" gets a trailing backslash, giving "C:\", which
                        // has the same form as DriveInfo.Name in the drive loop below.
                        OS_Boot_Drive.Text = OS_Info.GetPropertyValue("SystemDrive").ToString() + @"\";
                        string OS_Version_Info = OS_Info.GetPropertyValue("BuildNumber").ToString();
                        // "Build ????" stays unless one of the build numbers below matches.
                        OS_Boot_OS_Version.Text = OS_Info.GetPropertyValue("Version") + " - Build ????";
                        if (OS_Version_Info == "10240") { OS_Boot_OS_Version.Text = OS_Info.GetPropertyValue("Version") + " - (Build 1507)"; }
                        if (OS_Version_Info == "10586") { OS_Boot_OS_Version.Text = OS_Info.GetPropertyValue("Version") + " - (Build 1511)"; }
                        if (OS_Version_Info == "14393") { OS_Boot_OS_Version.Text = OS_Info.GetPropertyValue("Version") + " - (Build 1607)"; }
                        if (OS_Version_Info == "15063") { OS_Boot_OS_Version.Text = OS_Info.GetPropertyValue("Version") + " - (Build 1703)"; }
                        if (OS_Version_Info == "16299") { OS_Boot_OS_Version.Text = OS_Info.GetPropertyValue("Version") + " - (Build 1709)"; }
                        if (OS_Version_Info == "17134") { OS_Boot_OS_Version.Text = OS_Info.GetPropertyValue("Version") + " - (Build 1803)"; }
                        if (OS_Version_Info == "17763") { OS_Boot_OS_Version.Text = OS_Info.GetPropertyValue("Version") + " - (Build 1809)"; }
                    }
                }
            }
            // Releases the registry key after both branches have read from it.
            ReferenceKey.Close();
            // ---------------------------------------------- OS Bis ----------------------------------------------
            // Reference drive Type
            DriveInfo[] allDrives = DriveInfo.GetDrives();
            // The drive whose Name exactly matches the boot drive text (case-sensitive) gets its
            // DriveType shown, for example "Fixed Drive". If nothing matches, OS_Boot_Type keeps
            // its XAML text.
            foreach (DriveInfo d in allDrives)
            {
                if (d.Name == OS_Boot_Drive.Text)
                {
                    OS_Boot_Type.Text = d.DriveType + " Drive";
                }
            }


            // Masque éléments de chargement
            Win_Wait_Show.Visibility = Visibility.Hidden;

            // The ratio is stored again after all the rows have been added, so it reflects the
            // filled window rather than the one measured in the constructor.
            Settings_Info.MyRatio = Win_info.ActualWidth / Win_info.ActualHeight;
        }

        /// <summary>
        /// Runs on every size change of Win_info and keeps the width equal to the height times the
        /// stored ratio.
        /// </summary>
        private void Win_info_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // With a ratio of 0.8 and a height of 600, the width becomes 480.
            Win_info.Width = Win_info.Height * Settings_Info.MyRatio;
        }
    }
}
