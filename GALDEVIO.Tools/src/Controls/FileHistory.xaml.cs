/*
 * A WPF user control that keeps a list of recently used file paths in a combo box and lets the
 * user pick a new file through a Windows Forms open dialog. Browsing adds the chosen path once,
 * drops the oldest entry when the list grows past MaxHistory, then selects it. Setting
 * SelectedFile adds a path without any trimming. Any selection change or key release in the combo
 * box raises the bubbling FileSelectionChanged routed event.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GALDEVIO.Tools.Controls
{
	/// <summary>
	/// Interaction logic for FileHistory.xaml
	/// </summary>
	public partial class FileHistory : UserControl
	{
		#region Constructor

		public FileHistory()
		{
			// Defaults to ten entries; only the Browse path trims the list against this limit.
			MaxHistory = 10;
			InitializeComponent();
		}

		#endregion // Constructor

		#region Event

		/// <summary>
		/// Bubble routing lets handlers on ancestor elements receive the event as well.
		/// </summary>
		public static readonly RoutedEvent FileSelectionChangedEvent = EventManager.RegisterRoutedEvent("FileSelectionChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(FileHistory));

		public event RoutedEventHandler FileSelectionChanged
		{
			add { AddHandler(FileSelectionChangedEvent, value); }
			remove { RemoveHandler(FileSelectionChangedEvent, value); }
		}

		#endregion

		#region Property

		public int MaxHistory { get; set; }

		public ObservableCollection<string> FileNameHistory
		{
			get
			{
				// Created on first access so the getter never returns null. A collection assigned
				// after loading does not reach the combo box, which keeps the instance taken in
				// Loaded.
				if (fileHistory == null)
				{
					fileHistory = new ObservableCollection<string>();
				}
				return fileHistory;
			}
			set
			{
				this.fileHistory = value;
			}
		}

		public string FileOpenFilter { get; set; }

		/// <summary>
		/// The selected project file.
		/// </summary>
		public string SelectedFile
		{
			get
			{
				// Gives an empty string, not null, when nothing is selected or the combo box does
				// not exist yet.
				if (comboBoxFileList != null && comboBoxFileList.SelectedItem != null)
				{
					return comboBoxFileList.SelectedItem.ToString();
				}
				else
				{
					return "";
				}
			}

			set
			{
				// Before the combo box exists, the assignment is ignored and the path is not
				// added.
				if (comboBoxFileList != null)
				{
					// Add the new file into the FileNameHistory, therefore the file will appear in the FileList also.
					// That is to avoid mismatch when the new file is set, but the combobox list and selected item shows otherwise.
					if (!FileNameHistory.Contains(value))
					{
						this.FileNameHistory.Add(value);
					}
					comboBoxFileList.SelectedItem = value;
				}
			}
		}

		#endregion // Property

		#region Private Field

		private ObservableCollection<string> fileHistory;

		#endregion // Private Field

		#region Event Handler

		private void buttonBrowse_Click(object sender, RoutedEventArgs e)
		{
			System.Windows.Forms.OpenFileDialog fileDialog = new System.Windows.Forms.OpenFileDialog();
			fileDialog.Multiselect = false;
			if (!string.IsNullOrEmpty(FileOpenFilter))
			{
				fileDialog.Filter = FileOpenFilter;
			}
			else
			{
				fileDialog.Filter = "Project Files (*.mpp)|*.mpp|All Files (*.*)|*.*";
			}

			if (fileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				if (!this.FileNameHistory.Contains(fileDialog.FileName))
				{
					this.FileNameHistory.Add(fileDialog.FileName);
					// With MaxHistory 10, adding an 11th path removes index 0, the earliest added
					// entry.
					if (FileNameHistory.Count > MaxHistory)
					{
						FileNameHistory.RemoveAt(0);
					}
				}
				// Selects the path even if it was already listed.
				comboBoxFileList.SelectedItem = fileDialog.FileName;
			}
			fileDialog.Dispose();
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			comboBoxFileList.ItemsSource = FileNameHistory; // FileNameHistory and Selected Item are reverted when the user control is loaded from Xaml
		}

		private void comboBoxFileList_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			RoutedEventArgs newEventArgs = new RoutedEventArgs(FileHistory.FileSelectionChangedEvent);
			RaiseEvent(newEventArgs);
		}

		private void comboBoxFileList_KeyUp(object sender, KeyEventArgs e)
		{
			// Fires on every key release, whether or not the selection changed.
			RoutedEventArgs newEventArgs = new RoutedEventArgs(FileHistory.FileSelectionChangedEvent);
			RaiseEvent(newEventArgs);
		}

		#endregion // Event Handler
	}
}
