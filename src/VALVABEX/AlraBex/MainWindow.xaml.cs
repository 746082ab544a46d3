/*
 * Shows the hosts found on the IPv4 subnet of the chosen interface in a grid, and keeps the
 * window's geometry between runs. The constructor localizes the window, binds sData to dgHosts and
 * restores the saved size and position. Scan_Click derives the subnet from Options.sInterface,
 * then starts dlnet.Scan and a 500 ms timer. Each tick rebuilds sData from dlnet.ListScan until
 * the scan ends. Settings_Click stores the chosen interface, and Window_Closing writes the
 * geometry back to Options.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace VALVABEX.AlraBex
{
    public class SearchData
    {
        public string sIpAddr { get; set; }
        public string sMacAddr { get; set; }
        public string sName { get; set; }

        public string sVersion { get; set; }

    }

    public class SearchDataC : ObservableCollection<SearchData>
    {

        /// <summary>
        /// Rows are matched by sIpAddr only. A new address is appended. An existing one is replaced
        /// only when ForceUpdate is set, by removing it and appending d, which moves the row to the
        /// end; otherwise d is dropped.
        /// </summary>
        public void TryAdd(SearchData d, bool ForceUpdate)
        {

            bool bFound = false;
            SearchData found = null;


            foreach (SearchData data in this)
            {

                if (data.sIpAddr == d.sIpAddr) { bFound = true; found = data; break; }


            }


            if ((bFound == false) || (ForceUpdate))
            {

                if (bFound == true) this.Remove(found);

                this.Add(d);

            }

        }

    }

    public partial class MainWindow : Window
    {


        public SearchDataC sData;

        private DispatcherTimer ScanTimer;


        public MainWindow()
        {
            InitializeComponent();
            Global.SetLanguageDictionary(this);

            sData = new SearchDataC();
            dgHosts.ItemsSource = sData;

            // A negative position or zero size means no geometry was saved yet.
            if ((Options.WTop >= 0) && (Options.WLeft >= 0) && (Options.WHeight > 0) && (Options.WWidth > 0))
            {
                Top = Options.WTop;
                Left = Options.WLeft;
                Height = Options.WHeight;
                Width = Options.WWidth;
            }
            if (Options.Maximized) WindowState = WindowState.Maximized;

            ScanTimer = new DispatcherTimer();
            ScanTimer.Interval = TimeSpan.FromMilliseconds(500);
            ScanTimer.Tick += ScanTimer_Tick;
        }


        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Options.Maximized = (WindowState == WindowState.Maximized);
            // RestoreBounds holds the normal-state bounds, so a maximized window saves the size it
            // returns to rather than the screen size.
            Options.WTop = RestoreBounds.Top;
            Options.WLeft = RestoreBounds.Left;
            Options.WHeight = RestoreBounds.Height;
            Options.WWidth = RestoreBounds.Width;
            Options.WriteOptionsFile();
        }


        private void Scan_Click(object sender, RoutedEventArgs e)
        {
            // A click during a scan is ignored, so ListScan is not replaced while threads still
            // fill it.
            if (dlnet.Running) return;

            IPAddress mask = null;
            // The mask comes from whichever unicast address matches sInterface as text, the last
            // one if several match; with no match the click does nothing.
            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
                foreach (UnicastIPAddressInformation ua in ni.GetIPProperties().UnicastAddresses)
                    if (ua.Address.ToString() == Options.sInterface) mask = ua.IPv4Mask;
            if (mask == null) return;

            // The network address under the mask, and how many host addresses follow it.
            byte[] bAddr = dlnet.ConvertIPAddressToBytes(Options.sInterface);
            byte[] bMask = mask.GetAddressBytes();
            long lHosts = 0;
            for (int i = 0; i < 4; i++)
            {
                bAddr[i] &= bMask[i];
                lHosts = (lHosts << 8) | (byte)~bMask[i];
            }

            string sFirst = dlnet.increment_address(dlnet.ConvertIPAddress(bAddr));
            // lHosts - 1 leaves out the top address, so a /24 scans 254 addresses. A /16 is cut to
            // MAX_HOST (1024), and a /32 (lHosts 0) clamps to zero.
            dlnet.Scan(sFirst, (int)Math.Min(Math.Max(lHosts - 1, 0), dlnet.MAX_HOST));
            ScanTimer.Start();
        }


        private void ScanTimer_Tick(object sender, EventArgs e)
        {
            // Read before the refresh, so the last refresh shows the finished scan.
            bool bRunning = dlnet.Running;
            RefreshTable(false);
            if (!bRunning) ScanTimer.Stop();
        }


        private void Settings_Click(object sender, RoutedEventArgs e)
        {
            SettingsWnd wnd = new SettingsWnd();
            wnd.Owner = this;
            if (wnd.ShowDialog() == true)
            {
                Options.sInterface = wnd.SelectedInterface;
                Options.WriteOptionsFile();
            }
        }


        private void Info_Click(object sender, RoutedEventArgs e)
        {
            InfoWnd wnd = new InfoWnd();
            wnd.Owner = this;
            wnd.ShowDialog();
        }

        /// <summary>
        /// Reads dlnet.ListScan, which only dlnet.Scan creates, so this must not run before a scan;
        /// its caller here, the timer, starts only after Scan.
        /// </summary>
        public void RefreshTable(bool reloadData)
        {

            lock (this){
                sData.Clear();  
            
            }

            for (int i = 0; i < dlnet.ListScan.Length; i++)
            {

                // ListScan has MAX_HOST slots and only the first ScanPointer of them are filled.
                // The rest keep null strings and are skipped, as is the loopback address.
                if ((dlnet.ListScan[i].IPAddress != null) && (dlnet.ListScan[i].IPAddress != ""))
                {

                    SearchData sr = new SearchData();

                    if (dlnet.ListScan[i].IPAddress == "127.0.0.1")
                        continue;

                    sr.sIpAddr = dlnet.ListScan[i].IPAddress;
                    sr.sName = dlnet.ListScan[i].Name;
                    sr.sMacAddr = dlnet.ListScan[i].MAC;
                    sr.sVersion = "";

                    // The table was just cleared, so ForceUpdate only decides which of two equal
                    // addresses in ListScan wins: with reloadData false, the later one replaces
                    // the earlier.
                    sData.TryAdd(sr, !reloadData);
                }

            }

        }


        public struct ResponseData{
            public string Owner;
            public string MAC;
            public string IPAddress;
            public string Version;
            public string Name;
        }

    }
}
