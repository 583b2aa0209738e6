/*
 * Acts as a view model that raises PropertyChanged for its settable properties, so bound controls
 * follow the mode, file selections, output folder and progress. It saves a FlowDocument either as
 * plain UTF-16 text or as RTF, depending on the chosen extension. Encryption and decryption each
 * run on their own BackgroundWorker. The public method packs the selected files, target folder,
 * password and delete flag into a TicketSecurity, DoWork passes each file to ImageTool and reports
 * progress, and the completion handler clears the selection and writes a summary into SecurityMsg.
 * IsSecurityWorking is set before a run starts and cleared in both completion branches.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Documents;
using System.Text;
using System.IO;
using System.Windows.Forms;
using SD = System.Drawing;

namespace PelroLor
{
	public class ModelViewer : INotifyPropertyChanged
	{
		public ModelViewer()
		{
			#region 初始化處理資料

			saveDialog = new SaveFileDialog();
			// When App.FuncEnable[10] is true the filter also lists Excel; SaveDocument picks the
			// format from the file extension, not from the filter index.
			saveDialog.Filter = App.FuncEnable[10] ? "Word|*.doc|Excel|*.xls|RTF|*.rtf|Txt|*.txt" : "Word|*.doc|RTF|*.rtf|Txt|*.txt";
			// Both workers report progress so their ProgressChanged handlers can drive
			// ProgressSecurity; the handlers are attached once here, so each worker can be started
			// again later without rewiring.
			workerEncryption = new BackgroundWorker();
			workerEncryption.WorkerReportsProgress = true;
			workerEncryption.DoWork += workerEncryption_DoWork;
			workerEncryption.ProgressChanged += workerEncryption_ProgressChanged;
			workerEncryption.RunWorkerCompleted += workerEncryption_RunWorkerCompleted;
			workerDecryption = new BackgroundWorker();
			workerDecryption.WorkerReportsProgress = true;
			workerDecryption.DoWork += workerDecryption_DoWork;
			workerDecryption.ProgressChanged += workerDecryption_ProgressChanged;
			workerDecryption.RunWorkerCompleted += workerDecryption_RunWorkerCompleted;

			#endregion
		}

		#region 系統名詞的定義: OpMode 3=Briefing, 其他為 Document

		/// <summary>
		/// OpMode 3 means briefing and any other value means document; setting it also notifies
		/// IsBriefing and IsDocument because both are computed from it.
		/// </summary>
		public int OpMode
		{
			get
			{
				return opMode;
			}

			set
			{
				opMode = value;
				OnPropertyChanged("OpMode");
				OnPropertyChanged("IsBriefing");
				OnPropertyChanged("IsDocument");
			}
		}

		public bool IsBriefing
		{
			get
			{
				return OpMode == 3;
			}

			set
			{
				// Clearing IsBriefing falls back to mode 0, so an earlier non-3 mode value is not
				// kept.
				OpMode = value ? 3 : 0;
			}
		}

		public bool IsDocument
		{
			get
			{
				return OpMode != 3;
			}

			set
			{
				// Setting IsDocument to true gives mode 0, and false gives 3.
				OpMode = value ? 0 : 3;
			}
		}

		#endregion

		#region Save information methods

		/// <summary>
		/// 讓使用者選擇存檔路徑與檔名存成 Word 檔案
		/// </summary>
		/// <param name="doc">存成檔案的來源資料</param>
		public void SaveDocument(FlowDocument doc)
		{
			// A cancelled dialog leaves nothing written.
			if (saveDialog.ShowDialog() != DialogResult.OK)
			{
				return;
			}

			SaveDocument(saveDialog.FileName, doc);
		}
		/// <summary>
		/// 將來源的資料存成指定的 Word 檔案
		/// </summary>
		/// <param name="filename">要存成的 Word 檔</param>
		/// <param name="doc">來源資料</param>
		public void SaveDocument(string filename, FlowDocument doc)
		{
			// The range spans the whole document, so all of its content is saved.
			TextRange range = new TextRange(doc.ContentStart, doc.ContentEnd);
			// Lowercasing makes the match case-insensitive, e.g. "Notes.TXT" goes to the text
			// branch.
			string ext = Path.GetExtension(filename).ToLowerInvariant();
			switch (ext)
			{
				case ".txt":
					File.WriteAllText(filename, range.Text, Encoding.Unicode);
					return;

				// An .xls target gets the same plain UTF-16 text as .txt, with no spreadsheet
				// formatting.
				case ".xls":
					File.WriteAllText(filename, range.Text, Encoding.Unicode);
					return;
			}

			// Every other extension, including .doc and .rtf, falls through to RTF content;
			// File.Create overwrites an existing file.
			using (FileStream fs = File.Create(filename))
			{
				range.Save(fs, System.Windows.DataFormats.Rtf);
			}
		}
		#endregion

		#region Encrypt and Decrypt

		/// <summary>
		/// 修改安全機制工作，是否附加 MAC 的資訊
		/// </summary>
		public bool FunAppendMac // 要附加 MAC 資訊
		{
			get
			{
				return funAppendMac;
			}

			set
			{
				funAppendMac = value;
				OnPropertyChanged("FunAppendMac");
			}
		}
		/// <summary>
		/// 看到圖檔或資料夾，將其路徑存成字串陣列
		/// </summary>
		public string[] ImageFiles // 所有要安全機制處理的影像檔案與資料夾
		{
			get
			{
				return imageFiles;
			}

			set
			{
				imageFiles = value;
				OnPropertyChanged("ImageFiles");
				OnPropertyChanged("ImgsName");
			}
		}
		/// <summary>
		/// Builds a display list from file names only, each quoted and followed by a comma and
		/// space, e.g. "a.jpg", "b.png", with the trailing separator kept; a null selection gives
		/// an empty string.
		/// </summary>
		public string ImgsName
		{
			get
			{
				if (imageFiles == null)
				{
					return string.Empty;
				}

				StringBuilder names = new StringBuilder();
				foreach (var filename in imageFiles)
				{
					names.Append(string.Format("\"{0}\", ", Path.GetFileName(filename)));
				}

				return names.ToString();
			}
		}
		/// <summary>
		/// 看到圖檔或資料夾，將其路徑存成字串陣列
		/// </summary>
		public string[] ImcFiles // 所有要安全機制處理的影像檔案與資料夾
		{
			get
			{
				return imcFiles;
			}

			set
			{
				imcFiles = value;
				OnPropertyChanged("ImcFiles");
				OnPropertyChanged("ImcFilenames");
			}
		}
		/// <summary>
		/// Same format as ImgsName, but built from the encrypted-file selection.
		/// </summary>
		public string ImcFilenames
		{
			get
			{
				if (imcFiles == null)
				{
					return string.Empty;
				}

				StringBuilder names = new StringBuilder();
				foreach (var filename in imcFiles)
				{
					names.Append(string.Format("\"{0}\", ", Path.GetFileName(filename)));
				}

				return names.ToString();
			}
		}
		/// <summary>
		/// 存放目標資料夾, 加密與解密皆使用
		/// </summary>
		public string FolderOut
		{
			// Null is reported as empty for binding, while Encryption and Decryption read the
			// field itself, where a null folder fails Directory.Exists.
			get
			{
				if (string.IsNullOrEmpty(folderOut))
				{
					return string.Empty;
				}
				return folderOut;
			}

			set
			{
				folderOut = value;
				OnPropertyChanged("FolderOut");
			}
		}
		/// <summary>
		/// 安全機制處理作業完成後，是否要刪除來源檔案
		/// </summary>
		public bool IsDeleteFiles
		{
			get
			{
				return isDeleteFiles;
			}

			set
			{
				isDeleteFiles = value;
				OnPropertyChanged("IsDeleteFiles");
			}
		}
		/// <summary>
		/// 是否正在執行安全機制
		/// </summary>
		public bool IsSecurityWorking// 安全機制工作是否正在進行中
		{
			get
			{
				return isSecurityWorking;
			}

			// Both notifications are raised because IsSecurityIdle is the inverse of this flag.
			set
			{
				isSecurityWorking = value;
				OnPropertyChanged("IsSecurityWorking");
				OnPropertyChanged("IsSecurityIdle");
			}
		}
		/// <summary>
		/// 使用者是否允許操作
		/// </summary>
		public bool IsSecurityIdle
		{
			get
			{
				return isSecurityWorking == false;
			}

			set
			{
				IsSecurityWorking = !value;
			}
		}
		public int ProgressSecurity
		{
			// 取得變數
			get
			{
				return progressSecurity;
			}
			// 處理進度指示器的資料 0~100
			set
			{
				// Out-of-range values are clamped, e.g. 150 becomes 100 and -5 becomes 0.
				if (value < 0)
				{
					progressSecurity = 0;
				}
				else if (value > 100)
				{
					progressSecurity = 100;
				}
				else
				{
					progressSecurity = value;
				}

				OnPropertyChanged("ProgressSecurity");
			}
		}
		public string SecurityMsg
		{
			get
			{
				if (string.IsNullOrEmpty(securityMsg))
				{
					return string.Empty;
				}
				return securityMsg;
			}

			set
			{
				securityMsg = value;
				OnPropertyChanged("SecurityMsg");
			}
		}
		/// <summary>
		/// Uses the current ImageFiles, FolderOut and IsDeleteFiles, so those must be set before
		/// calling.
		/// </summary>
		public void Encryption(string password)
		{
			Encryption(imageFiles, folderOut, password, isDeleteFiles);
		}
		/// <summary>
		/// Uses ImcFiles instead of ImageFiles, with the same folder and delete flag.
		/// </summary>
		public void Decryption(string password)
		{
			Decryption(imcFiles, folderOut, password, isDeleteFiles);
		}
		/// <summary>
		/// 影像加密資料用，傳遞所需要加密的檔案和的資料到背景執行程序中
		/// </summary>
		struct TicketSecurity // 加密資料時傳輸到 Thead 工作所用的資料結構
		{
			public string[] Files;
			public string Folder;
			public string Password;
			public bool IsDeleteFiles;
			/// <summary>
			/// Filled in by the worker with the number of files that succeeded; the struct travels
			/// back through e.Result, so the completion handler sees the final count.
			/// </summary>
			public int Count;
		}
		/// <summary>
		/// 進行影像檔的加密處理
		/// </summary>
		/// <param name="files">來源影像檔</param>
		/// <param name="folder">存放的目標資料夾</param>
		/// <param name="password">加密的密碼</param>
		/// <param name="isDelete">完成後是否刪除來源影像</param>
		void Encryption(string[] files, string folder, string password, bool isDelete)
		{
			// A missing folder only sets a message and the worker is not started, so
			// IsSecurityWorking stays false.
			if (Directory.Exists(folder) == false)
			{
				SecurityMsg = STR_FolderNotExist;
				return;
			}

			// A null or empty list returns silently; this also keeps the worker from dividing by a
			// zero length.
			if (files == null || files.Length <= 0)
			{
				return;
			}
			IsSecurityWorking = true;
			SecurityMsg = string.Empty;
			progressSecurity = 0;

			TicketSecurity ticket = new TicketSecurity();
			ticket.Files = files;
			ticket.Folder = folder;
			ticket.Password = password;
			ticket.IsDeleteFiles = isDelete;

			// RunWorkerAsync throws if this worker is still busy; IsSecurityIdle tells when a new
			// run may start.
			workerEncryption.RunWorkerAsync(ticket);
		}

		private void workerEncryption_DoWork(object sender, DoWorkEventArgs e)
		{
			TicketSecurity ticket = (TicketSecurity)e.Argument;
			// Each file adds an equal share, e.g. 4 files give steps of 0.25 and reports of 25,
			// 50, 75 and 100; each report is truncated to an int.
			double ProgressStep = 1.0 / ticket.Files.Length;
			double ProgressPercentage = 0;
			ticket.Count = 0;
			foreach (var file in ticket.Files)
			{
				string baseName = Path.GetFileNameWithoutExtension(file);
				string imcName = string.Format("{0}.imc", baseName);
				imcName = Path.Combine(ticket.Folder, imcName);
				// Finds a free name in the target folder, e.g. if photo.imc exists it tries
				// photo(1).imc, then photo(2).imc, so earlier output is not overwritten.
				int i = 1;
				while (File.Exists(imcName))
				{
					imcName = string.Format("{0}({1}).imc", baseName, i);
					imcName = Path.Combine(ticket.Folder, imcName);
					i++;
				}
				// Only a successful encryption is counted, and only then may the source be
				// deleted; a failed file stays in place and counts as not encrypted.
				if (ImageTool.Encryption(file, imcName, ticket.Password) == true) // 加密影像檔 *.imc
				{
					ticket.Count++;
					if (ticket.IsDeleteFiles)
					{
						File.Delete(file); // 刪除來源影像檔
					}
				}
				ProgressPercentage += ProgressStep;
				workerEncryption.ReportProgress((int)(ProgressPercentage * 100));
				// Assigned on every pass so that the boxed copy carries the latest Count to the
				// completion handler.
				e.Result = ticket;
			}
		}
		private void workerEncryption_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			ProgressSecurity = e.ProgressPercentage;
		}
		private void workerEncryption_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// 安全機制界面的設定: 影像檔已經沒有 加密面板可以進行操作
			if (e.Error != null) // 背景工作失敗 (例如來源檔無法刪除)
			{
				// Result must not be read when Error is set, so this branch returns before the
				// cast, leaving the selection in place for another try.
				IsSecurityWorking = false;
				SecurityMsg = e.Error.Message;
				return;
			}
			TicketSecurity ticket = (TicketSecurity)e.Result;
			IsSecurityWorking = false;
			// Clearing the selection also notifies ImgsName, which then shows empty. The message
			// that follows is STR_Done when every file succeeded; otherwise 3 of 5 gives "Encrypt
			// 3 Files, 2 files are not encrypted."
			ImageFiles = null;
			// 加密的訊息
			SecurityMsg = ticket.Files.Length.Equals(ticket.Count) ? STR_Done : string.Format("{0} {1} {2}, {3} {4}", STR_Encrypt, ticket.Count,
				STR_Files, ticket.Files.Length - ticket.Count, STR_SuffixEncrypt);
		}
		/// <summary>
		///  進行影像檔的解密處理
		/// </summary>
		/// <param name="files">來源影像檔</param>
		/// <param name="folder">存放的目標資料夾</param>
		/// <param name="password">加密的密碼</param>
		/// <param name="isDelete">完成後是否刪除來源影像</param>
		void Decryption(string[] files, string folder, string password, bool isDelete)
		{
			// Same checks as Encryption: the folder must exist and the list must not be empty.
			if (Directory.Exists(folder) == false)
			{
				SecurityMsg = STR_FolderNotExist;
				return;
			}

			if (files == null || files.Length <= 0)
			{
				return;
			}
			IsSecurityWorking = true;
			SecurityMsg = string.Empty;
			progressSecurity = 0;

			TicketSecurity ticket = new TicketSecurity();
			ticket.Files = files;
			ticket.Folder = folder;
			ticket.Password = password;
			ticket.IsDeleteFiles = isDelete;

			workerDecryption.RunWorkerAsync(ticket);
		}

		private void workerDecryption_DoWork(object sender, DoWorkEventArgs e)
		{
			TicketSecurity ticket = (TicketSecurity)e.Argument;
			double ProgressStep = 1.0 / ticket.Files.Length;
			double ProgressPercentage = 0;
			ticket.Count = 0;
			foreach (var file in ticket.Files)
			{
				// ImageTool.Decryption receives the target folder rather than a file name, so
				// output naming is left to it; a source is deleted only after success.
				if (ImageTool.Decryption(file, ticket.Folder, ticket.Password) == true)
				{
					ticket.Count++;
					if (ticket.IsDeleteFiles)
					{
						File.Delete(file);
					}
				}
				ProgressPercentage += ProgressStep;
				workerDecryption.ReportProgress((int)(ProgressPercentage * 100));
				e.Result = ticket;
			}
		}
		private void workerDecryption_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			ProgressSecurity = e.ProgressPercentage;
		}
		private void workerDecryption_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// 安全機制界面的設定: 影像檔已經沒有 加密面板可以進行操作
			if (e.Error != null) // 背景工作失敗 (例如來源檔無法刪除)
			{
				// Same error handling as the encryption completion.
				IsSecurityWorking = false;
				SecurityMsg = e.Error.Message;
				return;
			}
			TicketSecurity ticket = (TicketSecurity)e.Result;
			IsSecurityWorking = false;
			// Clears the encrypted-file selection; the summary that follows uses the decrypt
			// strings in the same format as encryption.
			ImcFiles = null;
			// 解密的訊息
			SecurityMsg = ticket.Files.Length.Equals(ticket.Count) ? STR_Done : string.Format("{0} {1} {2}, {3} {4}", STR_Decrypt, ticket.Count,
				STR_Files, ticket.Files.Length - ticket.Count, STR_SuffixDecrypt);
		}
		#endregion

		#region property changed support

		public void OnPropertyChanged(string propertyName)
		{
			// Without subscribers the event is null and nothing is raised.
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

		#region Definition string

		// 訂義要傳送給 UI 的文字
		public string STR_Done = "Done";
		/// <summary>
		/// These are public fields, so the UI text can be replaced from outside before a run.
		/// </summary>
		public string STR_Encrypt = "Encrypt";
		public string STR_Decrypt = "Decrypt";
		public string STR_Files = "Files";
		public string STR_SuffixEncrypt = "files are not encrypted.";
		public string STR_SuffixDecrypt = "files are not decrypted.";
		public string STR_FolderNotExist = "Target folder does not exist.";
		public string STR_InvalidMac = "Invalid MAC.";

		#endregion

		#region Variables declaretion

		SaveFileDialog saveDialog;
		int opMode;
		// AES 加密功能
		bool funAppendMac;// 處理時並存 MAC 於 .imc 檔案中
		string[] imageFiles;
		string[] imcFiles;
		string folderOut;
		bool isDeleteFiles;

		bool isSecurityWorking;
		BackgroundWorker workerEncryption;
		BackgroundWorker workerDecryption;
		int progressSecurity;
		string securityMsg;

		#endregion
	}
}
