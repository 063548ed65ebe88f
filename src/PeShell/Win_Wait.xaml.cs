/*
 * Loading-notice window whose text is filled from Settings.Win_Wait_Text when OnLoad runs;
 * Win_Start shows and hides it.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace PeShell
{
    /// <summary>
    /// Logique d'interaction pour Win_Wait.xaml
    /// </summary>
    public partial class Win_Wait : Window
    {
        public Win_Wait()
        {
            InitializeComponent();
        }

        public void OnLoad(object sender, EventArgs e)
        {
            Wait_Text_Item.Text = Settings.Win_Wait_Text; 
        }
    }
}
