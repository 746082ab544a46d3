/*
 * Sets up the WPF application. Startup sets per-monitor DPI, initializes globals, makes the shared
 * data folder, loads options, then merges the language dictionary those options name before
 * calling dlnet.InitLib; OnExit calls dlnet.FreeLib.
 */
using System;
using System.IO;
using System.Windows;

using VALVABEX.AlraBex;

namespace AlraBex {
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : System.Windows.Application
    {
        protected override void OnExit(System.Windows.ExitEventArgs e) {
            // Releases what OnStartup acquired through dlnet.InitLib, before base shutdown runs.
            dlnet.FreeLib();
            base.OnExit(e);
        }

        protected override void OnStartup(System.Windows.StartupEventArgs e) {
            System.Windows.Forms.Application.SetHighDpiMode(
                System.Windows.Forms.HighDpiMode.PerMonitorV2);

            Global.InitGlobal();

            // WriteOptionsFile never creates the folder, so it is made here.
            Global.ProgramDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "VALVABEX", "AlraBex");
            Directory.CreateDirectory(Global.ProgramDataPath);
            Options.InitOptions(Global.ProgramDataPath);
            Options.ReadOptionsFile();

            ResourceDictionary langDict = new ResourceDictionary();
            // Options.Language must already be read from the file, since it picks the dictionary:
            // "en" yields the relative path "en.xaml".
            langDict.Source = new Uri(Options.Language + ".xaml", UriKind.Relative);
            Resources.MergedDictionaries.Add(langDict);
            Global.InitLangVal(langDict);

            dlnet.InitLib();

            base.OnStartup(e);
        }
    }
}
