using System.Windows;
using System.Windows.Controls;


namespace VALVABEX.AlraBex
{
    public partial class SettingsWnd : Window
    {
        /// <summary>
        /// Interface address picked in this window.
        /// </summary>
        public string SelectedInterface;


        public SettingsWnd()
        {
            InitializeComponent();



        }
    }
}
