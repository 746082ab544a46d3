namespace AlraBex {
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : System.Windows.Application
    {
        protected override void OnExit(System.Windows.ExitEventArgs e) {
            base.OnExit(e);
        }

        /// <summary>
        /// Runs before StartupUri opens MainWindow, so shared state exists when it loads.
        /// </summary>
        protected override void OnStartup(System.Windows.StartupEventArgs e) {
            VALVABEX.AlraBex.Global.InitGlobal();
        }
    }
}
