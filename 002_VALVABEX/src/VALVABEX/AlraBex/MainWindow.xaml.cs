using VALVABEX.AlraBex;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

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
        /// Entries match on IP address alone; with ForceUpdate an existing entry is removed and the
        /// new one appended at the end, which changes its order.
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




        public void RefreshTable(bool reloadData)
        {

            // Only the Clear is done under the lock; the adds that follow are not.
            lock (this){
                sData.Clear();  
            
            }

            for (int i = 0; i < dlnet.ListScan.Length; i++)
            {

                if ((dlnet.ListScan[i].IPAddress != null) && (dlnet.ListScan[i].IPAddress != ""))
                {

                    SearchData sr = new SearchData();

                    // Loopback entries are left out of the table.
                    if (dlnet.ListScan[i].IPAddress == "127.0.0.1")
                        continue;

                       

                    sr.sIpAddr = dlnet.ListScan[i].IPAddress;
                    sr.sName = dlnet.ListScan[i].Name;
                    sr.sMacAddr = dlnet.ListScan[i].MAC;
                    sr.sVersion = "";

                    // On a reload, existing rows are kept; otherwise newer scan data replaces
                    // them.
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
