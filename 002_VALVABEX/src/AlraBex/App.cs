using System.Windows;


namespace AlraBex
{ 
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            // Sets per-monitor DPI awareness before the WPF startup runs.
            System.Windows.Forms.Application.SetHighDpiMode(

                System.Windows.Forms.HighDpiMode.PerMonitorV2);



            base.OnStartup(e);
        }


        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);
        }


    }
}
