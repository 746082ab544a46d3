/*
 * Dialog for choosing the IPv4 address that scans start from. It offers every IPv4 unicast address
 * of the machine's interfaces, with the saved one preselected.
 */
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Controls;


namespace VALVABEX.AlraBex
{
    public partial class SettingsWnd : Window
    {
        public string SelectedInterface;


        public SettingsWnd()
        {
            InitializeComponent();
            Global.SetLanguageDictionary(this);

            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
                foreach (UnicastIPAddressInformation ua in ni.GetIPProperties().UnicastAddresses)
                    if (ua.Address.AddressFamily == AddressFamily.InterNetwork) cbInterface.Items.Add(ua.Address.ToString());
            cbInterface.SelectedItem = Options.sInterface;

        }


        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Without a selection the dialog stays open. Setting DialogResult closes it and makes
            // ShowDialog return true, after which the caller reads SelectedInterface.
            if (cbInterface.SelectedItem == null) return;

            SelectedInterface = (string)cbInterface.SelectedItem;
            DialogResult = true;
        }
    }
}
