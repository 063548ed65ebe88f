// Stand-in de devcon.exe (Windows Device Console) : seule la commande "listclass <classe>", telle que Win_Drivers la lit.
using System;
using System.Management;
using Microsoft.Win32;

namespace DevCon
{
    class Program
    {
        static void Main(string[] args)
        {
            if (args.Length < 2 || !args[0].Equals("listclass", StringComparison.OrdinalIgnoreCase))
            {
                Console.WriteLine("devcon listclass <class>");
                return;
            }
            string ClassName = args[1];

            // La classe d'installation doit exister sous Control\Class (valeur "Class" de l'une des sous-clés)
            bool ClassExists = false;
            using (RegistryKey ClassKey = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Class"))
            {
                foreach (string Guid in ClassKey.GetSubKeyNames())
                {
                    using (RegistryKey SubKey = ClassKey.OpenSubKey(Guid))
                    {
                        if (SubKey != null && string.Equals(SubKey.GetValue("Class") as string, ClassName, StringComparison.OrdinalIgnoreCase)) { ClassExists = true; }
                    }
                }
            }
            if (!ClassExists)
            {
                Console.WriteLine("There is no \"" + ClassName + "\" setup class on the local machine.");
                return;
            }

            // Une ligne par périphérique présent de la classe : <DeviceID> : <Name>
            ManagementObjectSearcher Search = new ManagementObjectSearcher(@"root\CIMV2", "SELECT * FROM Win32_PnPEntity WHERE PNPClass = '" + ClassName + "'");
            foreach (ManagementObject Device in Search.Get())
            {
                Console.WriteLine(Device["DeviceID"] + " : " + Device["Name"]);
            }
        }
    }
}
