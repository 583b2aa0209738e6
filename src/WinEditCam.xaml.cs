/*
 * Lets the user rename camera entries from App.ConfigCam and pick a capture device for each, then
 * writes the choices back. The constructor builds one row per entry with a non-empty name.
 * listName, listCombo and listIndex are filled in step, so position i in each list refers to the
 * same row, and listIndex[i] gives that row's ConfigCam entry. Finishing stores the names,
 * devices, indexes and types, while the default button deletes both ini files and restarts the
 * application.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.IO;

namespace PelroLor
{
	public partial class WinEditCam : Window
	{
		#region Variables

		List<TextBox> listName;
		List<ComboBox> listCombo;
		List<int> listIndex; // the App.ConfigCam entry of each row

		#endregion

		#region Constructor

		public WinEditCam(string[] listDevice)
		{
			InitializeComponent();

			listName = new List<TextBox>();
			listCombo = new List<ComboBox>();
			listIndex = new List<int>();

			for (int i = 0; i < App.ConfigCam.Count; i++)
			{
				string camName = App.ConfigCam[i]["Name"];

				// Entries with empty names get no row and are left untouched on finish.
				if (camName == string.Empty)
					continue;

				string deviceName = App.ConfigCam[i]["DeviceName"];
				try
				{
					// A CamIndex that fails conversion throws before NewItem runs, so after the
					// message the entry is skipped and the three lists stay aligned.
					int deviceIndex = Convert.ToInt16(App.ConfigCam[i]["CamIndex"]);
					panelCam.Children.Add(NewItem(camName, listDevice, deviceIndex, deviceName));
					listIndex.Add(i);
				}
				catch (Exception e)
				{
					MessageBox.Show(e.Message);
				}
			}

			// Scales the whole window by the application UI scale.
			mainScale.ScaleX = App.uiScale;
			mainScale.ScaleY = App.uiScale;
		}

		#endregion

		#region Method

		/// <summary>
		/// Adds the text box and combo box to their lists in the same order that the caller adds to
		/// listIndex.
		/// </summary>
		StackPanel NewItem(string value, string[] array, int select, string deviceName)
		{
			StackPanel panel = new StackPanel();

			TextBox textbox = new TextBox();
			ComboBox combobox = NewComboBox(array, select, deviceName);
			textbox.Width = 80;
			textbox.VerticalAlignment = System.Windows.VerticalAlignment.Center;
			textbox.Text = value;

			listName.Add(textbox);
			listCombo.Add(combobox);

			panel.Orientation = Orientation.Horizontal;
			panel.Children.Add(textbox);
			panel.Children.Add(combobox);

			return panel;
		}

		ComboBox NewComboBox(string[] array, int select, string deviceName)
		{
			ComboBox combo = new ComboBox();
			combo.Width = 120;

			// index counts only non-empty device names, so it matches the combo's SelectedIndex,
			// which finish saves as CamIndex.
			int index = 0;
			foreach (string cam in array)
			{
				if (cam != string.Empty)
				{
					combo.Items.Add(cam);

					// A device is selected when its name matches and either it is the NICap USB
					// device, which is matched by name alone, or its position equals the stored
					// index; e.g. devices {"A", "", "B"} with name "B" and index 1 select B.
					if (cam == deviceName && (deviceName == App.ConfigMain["NICapUsbName"] || index == select))
					{
						combo.SelectedItem = cam;
					}
					index++;
				}
			}
			
			return combo;
		}

		#endregion

		#region UI event

		private void btnFinish_Click(object sender, RoutedEventArgs e)
		{
			for (int i = 0; i < listName.Count; i++)
			{
				string name = listName[i].Text;

				// An empty text box keeps the stored name.
				if (name != string.Empty)
					App.ConfigCam[listIndex[i]]["Name"] = name;
			}

			for (int i = 0; i < listCombo.Count; i++)
			{
				// With nothing selected the device name is null and CamIndex falls back to "0";
				// PID and VID are cleared in either case.
				string deviceName = listCombo[i].SelectedItem as string;

				App.ConfigCam[listIndex[i]]["DeviceName"] = deviceName;
				App.ConfigCam[listIndex[i]]["CamIndex"] = listCombo[i].SelectedIndex < 0 ? "0" : listCombo[i].SelectedIndex.ToString();
				App.ConfigCam[listIndex[i]]["PID"] = "";
				App.ConfigCam[listIndex[i]]["VID"] = "";
			}

			// Only the first row that uses the NICap USB device gets that type, and later rows
			// with the same device get DirectShow, so at most one row is NICap.
			bool firstNICap = true;
			string nicapName = App.ConfigMain["NICapUsbName"];
			for (int i = 0; i < listCombo.Count; i++)  // 檢查是否有兩組 NICapUSB 同時啟用
			{
				string deviceName = App.ConfigCam[listIndex[i]]["DeviceName"];
				if (firstNICap && deviceName == nicapName)
				{
					App.ConfigCam[listIndex[i]]["DeviceType"] = VideoProperty.DeviceType.NICapUSB.ToString();
					firstNICap = false;
				}
				else
					App.ConfigCam[listIndex[i]]["DeviceType"] = VideoProperty.DeviceType.DirectShow.ToString();
			}

			DialogResult = true;
		}

		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = false;
		}

		private void btnDefault_Click(object sender, RoutedEventArgs e)
		{
			string msgDefault = FindResource("m_msgDefaultSetting") as string;
			string msgRestore = FindResource("m_msgRestore") as string;
			string msg = string.Format("{0}\n\n{1}", msgDefault, msgRestore);
			if (MessageBox.Show(msg, "", MessageBoxButton.OKCancel, MessageBoxImage.Exclamation) != MessageBoxResult.OK)
				return;

			// Both files are deleted before the restart, so the next start runs without them.
			string mainIni = Path.Combine(App.iniFolder, App.iniPath);
			string camIni = Path.Combine(App.iniFolder, VideoChannel.CAM_INI);
			if (File.Exists(mainIni))
				File.Delete(mainIni);
			if (File.Exists(camIni))
				File.Delete(camIni);
			//
			// restart application for load default setting file.
			//
			App.RestartApp();
		}
		#endregion
	}
}
