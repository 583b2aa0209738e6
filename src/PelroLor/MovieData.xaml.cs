/*
 * One entry in a list of recordings, showing the file name with the full path as its tooltip.
 * Selection is shared through static members: currentSelection holds the one highlighted entry,
 * and the static callbacks let the owning list react to clicks on any entry without subscribing to
 * each one. When the checkbox is visible, a click toggles the check instead of selecting.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PelroLor
{
    /// <summary>
    /// 影片清單中的一段錄影 (V#####.wmv)
    /// </summary>
    public partial class MovieData : UserControl
    {
        public delegate void DataClick();

        /// <summary>
        /// Static so that highlighting one entry can clear the border of the previously selected
        /// one.
        /// </summary>
        public static MovieData currentSelection;
        public static DataClick MovieDataClick;
        /// <summary>
        /// The int is an action code; delete passes 1.
        /// </summary>
        public static Action<MovieData, int> MovieMenuClick;

        public string filePath;
        public int index;

        public bool IsChecked
        {
            get { return checkBox.IsChecked == true; }
            set { checkBox.IsChecked = value; }
        }

        public MovieData(string path, int listIndex)
        {
            InitializeComponent();
            filePath = path;
            index = listIndex;
            textName.Text = Path.GetFileName(path);
            ToolTip = path;
        }

        /// <summary>
        /// Clears the check both when entering and when leaving choice mode, so no old checks carry
        /// over.
        /// </summary>
        public void ChoiceMode(bool choice)
        {
            IsChecked = false;
            checkBox.Visibility = choice ? Visibility.Visible : Visibility.Collapsed;
        }

        private void UserControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // In choice mode a click only toggles the check and neither changes the selection nor
            // raises MovieDataClick.
            if (checkBox.Visibility == Visibility.Visible)
            {
                IsChecked = !IsChecked;
                return;
            }
            if (currentSelection != null)
            {
                // The old border is reset first so that only one entry shows the blue border.
                currentSelection.border.BorderBrush = Brushes.Transparent;
            }
            currentSelection = this;
            border.BorderBrush = Brushes.DodgerBlue;
            if (MovieDataClick != null)
            {
                MovieDataClick();
            }
        }

        private void menuDelete_Click(object sender, RoutedEventArgs e)
        {
            if (MovieMenuClick != null)
            {
                MovieMenuClick(this, 1);
            }
        }
    }
}
