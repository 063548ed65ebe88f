/*
 * Holds three static values shared across the program without instances.
 */
using System.Windows;
using System.Windows.Controls;

namespace PeShell
{
	public class Settings_Drivers
	{
		public static double MyRatio;
		public static int incdecwidth;
		public static int incdecheight;
	}
}
