/*
 * Dialog that lists camera device names and, on confirmation, appends a new entry to
 * App.ConfigCam. The entry holds the chosen name, list index and device name. The suggested name
 * numbers the next entry, such as "Cam3" when two cameras are already configured.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PelroLor
{
    /// <summary>
    /// Interaction logic for WinSelectCam.xaml
    /// </summary>
    public partial class WinSelectCam : Window
    {
        public WinSelectCam(string[] cams, string ok)
        {
            InitializeComponent();
            ListBoxItem item;
            foreach (string name in cams)
            {
                // Empty names are skipped, so list positions count only non-empty names.
                if (name != string.Empty)
                {
                    item = new ListBoxItem();
                    item.Content = name;
                    listCam.Items.Add(item);
                }
            }
            textName.Text = string.Format("Cam{0}", App.ConfigCam.Count + 1);
            btnAdd.Content = ok;
        }


        private void Button_Click(object sender, RoutedEventArgs e)
        {
            ListBoxItem item = listCam.SelectedItem as ListBoxItem;
            string name = item.Content as string;
            string nicapname = App.ConfigMain["NICapUsbName"];
            // The stored CamIndex is this list position.
            int index = listCam.SelectedIndex;
            App.AddCam();
            App.ConfigCam.Last()["Name"] = textName.Text;
            App.ConfigCam.Last()["CamIndex"] = index.ToString();
            App.ConfigCam.Last()["DeviceName"] = name;
            // A DeviceType is written here only when the device name matches NICapUsbName in the
            // main config.
            if (name == nicapname)
            {
                App.ConfigCam.Last()["DeviceType"] = VideoProperty.DeviceType.NICapUSB.ToString();
            }
            DialogResult = true;
        }

        private void textName_LostFocus(object sender, RoutedEventArgs e)
        {
            // Clearing the name restores the suggested default, so the entry always gets a name.
            if (textName.Text == string.Empty)
            {
                textName.Text = string.Format("Cam{0}", App.ConfigCam.Count + 1);
            }
        }

        private void listCam_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The add button follows the selection, which lets Button_Click rely on a selected
            // item.
            btnAdd.IsEnabled = listCam.SelectedItem != null;
        }
    }
}
