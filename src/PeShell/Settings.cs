/*
 * Holds static state shared between the launcher bar and its pop-up windows: install paths, a
 * five-slot keyboard table, window-created flags, change flags and file-browse fields. The class
 * has no instance fields.
 */
using PeShell.Properties;
using System;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace PeShell
{
    public class Settings
    {
        public static string MyPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        /// <summary>
        /// Keeps the first segment of the executable's folder, so "X:\PeShell" gives "X:", which
        /// CreateQuickIcon puts in front of paths that start with '\'.
        /// </summary>
        public static string RootPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location).Split('\\').First();

        /// <summary>
        /// Five slots, matching ReadIni's loops over 0..4; ActualKeyb indexes both arrays.
        /// </summary>
        public static string[] KeybDisplay = new string[5];
        public static string[] KeybLayout = new string[5];
        public static int ActualKeyb;
        public static bool Win_Info_Create = false;
        public static bool Win_Drivers_Create = false;

        public Settings()
        {
        }
        public static bool AutoHide;
        public static bool Win_Settings_Open;
        public static bool ApplyChange;
        public static bool BrowseFile;
        public static string BrowsePreviousPath;
        public static string BrowseSelectedPath;
        public static string BrowsePreviousFile;
        public static string BrowseSelectedFile;
        public static string BrowseDefaultExt;
        public static string BrowseFiltertExt;

        public static string StartPath_x64;
        public static bool ReloadStartPath;

        public static string Win_Wait_Text;
        public static double MyWindowWidth;
        public static double MyWindowHeight;
    }
}
