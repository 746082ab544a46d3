/*
 * Keeps the program's settings in static fields and stores them as options.xml under
 * ProgramDataPath. InitOptions must run first: it sets the path and the defaults that stay in
 * place for any element the file lacks. ReadOptionsFile writes the file from the current values
 * when it is absent, then copies each known element into its field. WriteOptionsFile writes all
 * fields back, and MainWindow calls it after changing the geometry or the interface.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.IO;
using System.Xml.Linq;
using System.Windows;

namespace VALVABEX.AlraBex
{
    public static class Options
    {
        public static string Language;
        public static string ProgramDataPath;

        public static double WTop;
        public static double WLeft;
        public static double WHeight;
        public static double WWidth;
        public static bool Maximized;
        public static string sInterface;


        public static bool BroadcastGlobal;

        public static void InitOptions(string ConfigPath)
        {

            Language = "en-us";
            ProgramDataPath = ConfigPath;


            sInterface = "127.0.0.1";

            // -1 and 0 are the "nothing saved" values that make MainWindow keep its default
            // geometry.
            WTop = -1;
            WLeft = -1;
            WHeight = 0;
            WWidth = 0;
            Maximized = false;


            BroadcastGlobal = false;

        }

        public static bool ReadOptionsFile()
        {
            //ConfigFile
            Console.WriteLine("Reading Config File from" + ProgramDataPath);
            string configPath = ProgramDataPath + @"\" + "options.xml";
            // Returns false only when the directory is missing; a missing or broken file still
            // ends in true.
            if (!Directory.Exists(ProgramDataPath)) { Console.WriteLine("Directory not exists" + ProgramDataPath); return false; }

            if (!File.Exists(configPath))
            {

                Console.WriteLine("File not exists, writing " + configPath);

                WriteOptionsFile();

            }

            Console.WriteLine("Reading config file");
            try
            {


                XDocument xmlDoc = XDocument.Load(configPath);

                // Descendants walks every depth below Root, and elements with other names are
                // ignored.
                IEnumerable<XElement> el = xmlDoc.Root.Descendants();


                foreach (XElement tElement in el)
                {

                    if (tElement.Name == "Language") { Language = (string)tElement ; continue; }
                    // The invariant culture matches the culture-independent form in which XElement
                    // writes doubles, so a decimal point reads back the same under any locale.
                    if (tElement.Name == "WindowTop") { WTop = Convert.ToDouble((string)tElement, CultureInfo.InvariantCulture); continue; }
                    if (tElement.Name == "WindowLeft") { WLeft = Convert.ToDouble((string)tElement, CultureInfo.InvariantCulture); continue; }
                    if (tElement.Name == "WindowHeight") { WHeight = Convert.ToDouble((string)tElement, CultureInfo.InvariantCulture); continue; }
                    if (tElement.Name == "WindowWidth") { WWidth = Convert.ToDouble((string)tElement, CultureInfo.InvariantCulture); continue; }
                    if (tElement.Name == "WindowMaximize") { Maximized = Convert.ToBoolean((string)tElement); continue; }
                    if (tElement.Name == "Interface") { sInterface = (string)tElement; continue; }
                    if (tElement.Name == "BroadcastGlobal") { BroadcastGlobal = Convert.ToBoolean((string)tElement); continue; }

                }

            }
            catch (Exception e)
            {
                // Fields read before the failing element keep those values and go into the
                // rewritten file; the later ones keep their previous values.
                Console.WriteLine("Error reading xml options, recreating a default one. \r\n" + e.ToString());
                File.Delete(configPath);
                WriteOptionsFile();

            }


            return true;
        }

        public static bool WriteOptionsFile()
        {

            string configPath = ProgramDataPath + @"\" + "options.xml";

            if (!Directory.Exists(ProgramDataPath)) return false;

            // Booleans are written as true/false, which Convert.ToBoolean reads back.
            XElement xmlBody = new XElement("Root",

                new XElement("Language", Language),
                new XElement("WindowTop", WTop),
                new XElement("WindowLeft", WLeft),
                new XElement("WindowHeight", WHeight),
                new XElement("WindowWidth", WWidth),
                new XElement("WindowMaximize", Maximized),
                new XElement("Interface", sInterface),
                new XElement("BroadcastGlobal", BroadcastGlobal)


                    );

            XDocument xmlDoc = new XDocument(new XComment("PelmeMex Finder - Options"), xmlBody);

            xmlDoc.Save(configPath);

            return true;
        }

    }
}
