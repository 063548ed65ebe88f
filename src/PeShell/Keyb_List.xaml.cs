/*
 * Shows up to five keyboard layout rows from Settings.KeybDisplay, collapsing rows whose text is
 * empty and showing a check mark only on the row whose index equals Settings.ActualKeyb.
 * FeedKeybList fills the rows when the window loads. ChangeLayout handles a row button: it reads
 * the index from the button's Tag, moves the check mark and updates MainWindow's SelectedKeyb
 * text. It then runs WPEUTIL SetKeyboardLayout with the matching Settings.KeybLayout entry and
 * rewrites the ActualKeyb line of Settings.ini. The window is hidden rather than closed, on mouse
 * leave or after a choice.
 */
using PeShell;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace PeShell
{
    public partial class Keyb_List : Window
    {
		public Keyb_List()
		{
			InitializeComponent();
		}
		
		void MouseLeaveQuit (object sender, MouseEventArgs e)
		{
			this.Hide();
		}
		
		void Window_Loaded (object sender, RoutedEventArgs e)
		{
			FeedKeybList();
		}
		
		void FeedKeybList()
		{
			// Indexes 0 to 4 are read directly, so KeybDisplay must hold at least five entries or
			// this throws.
			KeybTxt_0.Text = Settings.KeybDisplay[0];
			KeybTxt_1.Text = Settings.KeybDisplay[1];
			KeybTxt_2.Text = Settings.KeybDisplay[2];
			KeybTxt_3.Text = Settings.KeybDisplay[3];
			KeybTxt_4.Text = Settings.KeybDisplay[4];
			
			// An empty display string collapses the whole row; the check marks below use Hidden
			// instead, so they keep their layout space.
			if (Settings.KeybDisplay[0] != "")
			{
				keyb0.Visibility = Visibility.Visible;
			}
			else
			{
				keyb0.Visibility = Visibility.Collapsed;
			}
			if (Settings.KeybDisplay[1] != "")
			{
				keyb1.Visibility = Visibility.Visible;
			}
			else
			{
				keyb1.Visibility = Visibility.Collapsed;
			}
			if (Settings.KeybDisplay[2] != "")
			{
				keyb2.Visibility = Visibility.Visible;
			}
			else
			{
				keyb2.Visibility = Visibility.Collapsed;
			}
			if (Settings.KeybDisplay[3] != "")
			{
				keyb3.Visibility = Visibility.Visible;
			}
			else
			{
				keyb3.Visibility = Visibility.Collapsed;
			}
			if (Settings.KeybDisplay[4] != "")
			{
				keyb4.Visibility = Visibility.Visible;
			}
			else
			{
				keyb4.Visibility = Visibility.Collapsed;
			}
			
			// Only the row equal to ActualKeyb shows its check; a value outside 0 to 4 leaves
			// every check hidden.
			if (Settings.ActualKeyb == 0)
			{
				KeybChk_0.Visibility = Visibility.Visible;
			}
			else
			{
				KeybChk_0.Visibility = Visibility.Hidden;
			}
			if (Settings.ActualKeyb == 1)
			{
				KeybChk_1.Visibility = Visibility.Visible;
			}
			else
			{
				KeybChk_1.Visibility = Visibility.Hidden;
			}
			if (Settings.ActualKeyb == 2)
			{
				KeybChk_2.Visibility = Visibility.Visible;
			}
			else
			{
				KeybChk_2.Visibility = Visibility.Hidden;
			}
			if (Settings.ActualKeyb == 3)
			{
				KeybChk_3.Visibility = Visibility.Visible;
			}
			else
			{
				KeybChk_3.Visibility = Visibility.Hidden;
			}
			if (Settings.ActualKeyb == 4)
			{
				KeybChk_4.Visibility = Visibility.Visible;
			}
			else
			{
				KeybChk_4.Visibility = Visibility.Hidden;
			}
		}
		
		void ChangeLayout (object sender, RoutedEventArgs e)
		{
			// Tag holds the row index as text, e.g. Tag "2" sets ActualKeyb to 2; a non-numeric
			// Tag makes Int32.Parse throw.
			Settings.ActualKeyb = Int32.Parse(((Button)sender).Tag.ToString());
			if (Settings.ActualKeyb == 0)
			{
				KeybChk_0.Visibility = Visibility.Visible;
			}
			else
			{
				KeybChk_0.Visibility = Visibility.Hidden;
			}
			if (Settings.ActualKeyb == 1)
			{
				KeybChk_1.Visibility = Visibility.Visible;
			}
			else
			{
				KeybChk_1.Visibility = Visibility.Hidden;
			}
			if (Settings.ActualKeyb == 2)
			{
				KeybChk_2.Visibility = Visibility.Visible;
			}
			else
			{
				KeybChk_2.Visibility = Visibility.Hidden;
			}
			if (Settings.ActualKeyb == 3)
			{
				KeybChk_3.Visibility = Visibility.Visible;
			}
			else
			{
				KeybChk_3.Visibility = Visibility.Hidden;
			}
			if (Settings.ActualKeyb == 4)
			{
				KeybChk_4.Visibility = Visibility.Visible;
			}
			else
			{
				KeybChk_4.Visibility = Visibility.Hidden;
			}
			
			//Change choosed keyboard into main window
            foreach (Window win in Application.Current.Windows)
            {
                // Exact type comparison, so only windows of type MainWindow itself are updated,
                // not subclasses.
                if (win.GetType() == typeof(MainWindow))
                {
					(win as MainWindow).SelectedKeyb.Text = Settings.KeybDisplay[Settings.ActualKeyb];
                }
            }
			
			//Applying new keyboard
			System.Diagnostics.ProcessStartInfo procStartInfo = new System.Diagnostics.ProcessStartInfo();
			procStartInfo.FileName = "WPEUTIL";
			// KeybLayout is indexed with the same value as KeybDisplay, so the two must list
			// layouts in the same order.
			procStartInfo.Arguments = "SetKeyboardLayout " + Settings.KeybLayout[Settings.ActualKeyb];
			procStartInfo.RedirectStandardOutput = true;
			procStartInfo.RedirectStandardError = true;
			procStartInfo.UseShellExecute = false;
			procStartInfo.CreateNoWindow = true;
			System.Diagnostics.Process process = new System.Diagnostics.Process();
			process.StartInfo = procStartInfo;
			process.EnableRaisingEvents = true;
			// A failed start is swallowed and not waited on; the choice is still shown and saved
			// below.
			try {
				process.Start();
			}
			catch {
    		}
			
			if (System.IO.File.Exists(Settings.MyPath + "\\Settings.ini"))
			{
				//Changing "Settings.ini"
				List<string> lines = new List<string>(System.IO.File.ReadAllLines(Settings.MyPath + "\\Settings.ini"));
				// Only the first line starting with "ActualKeyb" is replaced; if none exists the
				// file is left unchanged.
				int lineIndex = lines.FindIndex(line => line.StartsWith("ActualKeyb"));
				if (lineIndex != -1)
				{
					lines[lineIndex] = "ActualKeyb    = " + Settings.ActualKeyb;
					System.IO.File.WriteAllLines(Settings.MyPath + "\\Settings.ini", lines);
				}
			}
			
			// Hiding keeps this instance alive so it can be shown again.
			this.Hide();
		}
    }
}
