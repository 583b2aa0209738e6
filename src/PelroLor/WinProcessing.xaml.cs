/*
 * A modal progress window for a BackgroundWorker. RunProgress builds it, the constructor wires the
 * worker's events and starts the worker, and ShowDialog then blocks until the window closes. A
 * worker that reports progress drives a progress bar and state text; one that does not gets a
 * loading animation instead. On completion, a non-empty string result replaces the message, and
 * the window either closes itself or waits for OK.
 */
using System.ComponentModel;
using System.Windows;

namespace PelroLor {
    public partial class WinProcessing : Window {

        public static void RunProgress(BackgroundWorker worker, string message=null, bool isAutoClose = false){
            var f = new WinProcessing(worker, message, isAutoClose);
            f.ShowDialog();
        }

        /// <summary>
        /// Set to true only by the completion handler. It gates both the OK button and
        /// Window_Closing.
        /// </summary>
        bool _canClose = false;
        bool canClose {
            get { return _canClose; }
            set {
                _canClose = value;
                btnOk.IsEnabled = value;
            }
        }

        bool _canReport = true;
        bool canReport {
            get { return _canReport; }
            set {
                _canReport = value;
                progressBar.Visibility = (value) ? Visibility.Visible : Visibility.Collapsed;
                panelProgress.Visibility = (value) ? Visibility.Visible : Visibility.Hidden;
                rectLoading.Visibility = (!value) ? Visibility.Visible : Visibility.Collapsed;
	        }
        }

        bool _autoClose = false;
        bool autoClose {
            get { return _autoClose; }
            set {
                _autoClose = value;
                btnOk.Visibility = (!value) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        double progressValue {
            get { return progressBar.Value; }
            set { progressBar.Value = value; }
        }

        string DisplayMessage {
            get { return textMessage.Text; }
            set { textMessage.Text = value; }
        }

        string State {
            get { return txtState.Text; }
            set { txtState.Text = value; }
        }

        private WinProcessing(BackgroundWorker worker, string message = null, bool isAutoClose=false) {
            InitializeComponent();

            DisplayMessage = message;
            autoClose = isAutoClose;

            // Handlers are attached before the worker starts, so no progress or completion event
            // is missed.
            RunProgressBatch(worker);
        }

        private void Window_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            DragMove();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e) {
            // Setting DialogResult closes a window shown with ShowDialog. The button is enabled
            // only once closing is allowed.
            DialogResult = true;
        }

        /// <summary>
        /// Refuses every close, including a DialogResult close, until the worker completes.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            e.Cancel = !_canClose;
        }

        private void RunProgressBatch(BackgroundWorker worker) {
            canReport = worker.WorkerReportsProgress;
            if (canReport) {
                worker.ProgressChanged += (sender, arg) => {
                    progressValue = arg.ProgressPercentage;
                    var newState = arg.UserState as string;
                    if (!string.IsNullOrEmpty(newState)) {
                        State = newState;
                    }
                };
            } else {
                // loading image.
                (Resources["loadingStart"] as System.Windows.Media.Animation.BeginStoryboard)
                .Storyboard.Begin();
            }

            // For a worker started from the UI thread, this handler runs on that thread, so it can
            // update controls directly.
            worker.RunWorkerCompleted += (sender, arg) => {
                var result = arg.Result as string;
                if (!string.IsNullOrEmpty(result)) {
                    DisplayMessage = result;
                }
                canClose = true;
                if (autoClose) {
                    (Resources["loadingStart"] as System.Windows.Media.Animation.BeginStoryboard)
                    .Storyboard.Stop();
                    Close();
                }
            };

            worker.RunWorkerAsync();
        }
    }
}
