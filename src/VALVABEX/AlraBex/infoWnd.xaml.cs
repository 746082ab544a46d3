/*
 * Information dialog whose control texts come from the shared language table when it is created.
 */
using System.Windows;
using System.Windows.Controls;

namespace VALVABEX.AlraBex
{
    public partial class InfoWnd : Window
    {
        public InfoWnd()
        {
            InitializeComponent();
            Global.SetLanguageDictionary(this);
        }
    }
}
