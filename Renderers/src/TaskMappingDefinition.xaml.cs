/*
 * Runs a modal dialog for choosing how tasks are identified: not mapped, by membership of a
 * filter, by a flag field being true, or by a text field matching a value. The constructor takes
 * the current relationship, field name and text value. On load, the three combo boxes are filled
 * and the matching radio button and list entry are preselected. Clicking OK reads the chosen radio
 * button and combo box back into those three values for the caller to read through Relationship,
 * FieldName and TextValue. Dependency properties let the caller set the window title and the radio
 * button captions.
 */
namespace Renderers
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using GALDEVIOInternal;

    /// <summary>
    /// Interaction logic for TaskMappingDefinition.xaml
    /// </summary>
    public partial class TaskMappingDefinition : Window
    {
        /// <summary>
        /// Starts as the relationship passed in and is overwritten by buttonOK_Click;
        /// UpdateFilterText also reads it to choose which combo box to preselect.
        /// </summary>
        private MappingRelationship relationship;
        /// <summary>
        /// Supplies the filter list through an instance call; the flag and text field lists come
        /// from static members.
        /// </summary>
        private ProjectUtils projectUtils = new ProjectUtils();
        private string fieldName = "";
        private string textValue = "";

        public string MappingHeaderText
        {
            get { return (string)GetValue(MappingHeaderTextProperty); }
            set { SetValue(MappingHeaderTextProperty, value); }
        }

        public string NotIdentifiedText
        {
            get { return (string)GetValue(NotIdentifiedTextProperty); }
            set { SetValue(NotIdentifiedTextProperty, value); }
        }
        public string CustomFlagText
        {
            get { return (string)GetValue(CustomFlagTextProperty); }
            set { SetValue(CustomFlagTextProperty, value); }
        }
        public string CustomTextFieldText
        {
            get { return (string)GetValue(CustomTextFieldTextProperty); }
            set { SetValue(CustomTextFieldTextProperty, value); }
        }
        public string CustomFilterText
        {
            get { return (string)GetValue(CustomFilterTextProperty); }
            set { SetValue(CustomFilterTextProperty, value); }
        }
        public MappingRelationship Relationship
        {
            get { return relationship; }
        }
        public string FieldName
        {
            get { return fieldName; }
        }
        public string TextValue
        {
            get { return textValue; }
        }

        public TaskMappingDefinition(MappingRelationship relationship, string fieldName, string textValue)
        {
            this.fieldName = fieldName;
            this.textValue = textValue;
            this.relationship = relationship;
            // Ties the dialog to the application's main window before the XAML content is built.
            this.Owner = Application.Current.MainWindow;

            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The lists are filled before anything is selected, because UpdateFilterText sets
            // SelectedItem, and that only selects a value the combo box already holds.
            this.comboBoxFilterList.ItemsSource = projectUtils.GetFilterList();
            this.comboBoxFlagFields.ItemsSource = ProjectUtils.GetUserDefinableFlagFields();
            this.comboBoxTextFields.ItemsSource = ProjectUtils.GetUserDefinableStringFields();
            // Setting the radio's IsChecked raises its Checked event.
            SetRelationshipRadioButton(this.relationship);
            this.UpdateFilterText(this.fieldName);
            this.textBoxCustomTextValue.Text = this.textValue;
            this.Activate();
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            // All three results are cleared first, so choosing "not identified" gives NotMapped
            // with empty strings. The checks then run for filter, flag and text in turn, and a
            // later match overwrites an earlier one.
            textValue = "";
            fieldName = "";
            relationship = MappingRelationship.NotMapped;
            if (radioButtonCustomFilter.IsChecked == true)
            {
                // The combo box's Text is used, so the result is whatever the box shows, which can
                // be empty if nothing was picked.
                fieldName = comboBoxFilterList.Text;
                relationship = MappingRelationship.TaskInFilter;
            }
            if (radioButtonCustomFlag.IsChecked == true)
            {
                fieldName = comboBoxFlagFields.Text;
                relationship = MappingRelationship.FlagFieldTrue;
            }
            if (radioButtonCustomText.IsChecked == true)
            {
                fieldName = comboBoxTextFields.Text;
                relationship = MappingRelationship.TextFieldTrue;
                // The text value is kept only for the text-field option; the other options return
                // it empty.
                textValue = textBoxCustomTextValue.Text;
            }

            // Setting DialogResult closes a dialog opened with ShowDialog and makes that call
            // return true.
            this.DialogResult = true;
        }

        /// <summary>
        /// A relationship with no case here leaves every radio button as it is.
        /// </summary>
        private void SetRelationshipRadioButton(MappingRelationship relationship)
        {
            switch (relationship)
            {
                case MappingRelationship.TaskInFilter:
                    this.radioButtonCustomFilter.IsChecked = true;
                    break;
                case MappingRelationship.FlagFieldTrue:
                    this.radioButtonCustomFlag.IsChecked = true;
                    break;
                case MappingRelationship.NotMapped:
                    this.radioButtonNotIdentified.IsChecked = true;
                    break;
                case MappingRelationship.TextFieldTrue:
                    this.radioButtonCustomText.IsChecked = true;
                    break;
            }
        }

        #region Dependency Properties 

        // Using a DependencyProperty as the backing store for MappingHeaderTextProperty.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty MappingHeaderTextProperty =
            DependencyProperty.Register("MappingHeaderText", typeof(String), typeof(TaskMappingDefinition), new UIPropertyMetadata(string.Empty, MappingHeaderTextChanged));

        /// <summary>
        /// Change callback for MappingHeaderText. It casts the source to this window and passes the
        /// new value on, so setting the property changes the window title.
        /// </summary>
        private static void MappingHeaderTextChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            TaskMappingDefinition tmd = source as TaskMappingDefinition;
            tmd.UpdateMappingHeaderText(e.NewValue.ToString());
        }

        private void UpdateMappingHeaderText(string newText)
        {
            this.Title = newText;
        }



        // Using a DependencyProperty as the backing store for NotIdentifiedTextProperty.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty NotIdentifiedTextProperty =
            DependencyProperty.Register("NotIdentifiedText", typeof(String), typeof(TaskMappingDefinition), new UIPropertyMetadata(string.Empty, NotIdentifiedTextChanged));

        /// <summary>
        /// Change callback that copies the new NotIdentifiedText value into the caption of the "not
        /// identified" radio button.
        /// </summary>
        private static void NotIdentifiedTextChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            TaskMappingDefinition tmd = source as TaskMappingDefinition;
            tmd.UpdateNotIdentifiedText(e.NewValue.ToString());
        }

        private void UpdateNotIdentifiedText(string newText)
        {
            this.radioButtonNotIdentified.Content = newText;
        }


        // Using a DependencyProperty as the backing store for CustomFlagTextProperty.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty CustomFlagTextProperty =
            DependencyProperty.Register("CustomFlagText", typeof(String), typeof(TaskMappingDefinition), new UIPropertyMetadata(string.Empty, CustomFlagTextChanged));

        /// <summary>
        /// Change callback that copies the new CustomFlagText value into the flag option's radio
        /// button caption.
        /// </summary>
        private static void CustomFlagTextChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            TaskMappingDefinition tmd = source as TaskMappingDefinition;
            tmd.UpdateCustomFlagTextChanged(e.NewValue.ToString());
        }

        private void UpdateCustomFlagTextChanged(string newText)
        {
            this.radioButtonCustomFlag.Content = newText;
        }


        // Using a DependencyProperty as the backing store for CustomTextFieldTextProperty.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty CustomTextFieldTextProperty =
            DependencyProperty.Register("CustomTextFieldText", typeof(String), typeof(TaskMappingDefinition), new UIPropertyMetadata(string.Empty, CustomTextFieldTextChanged));

        /// <summary>
        /// Change callback that copies the new CustomTextFieldText value into the text field
        /// option's radio button caption.
        /// </summary>
        private static void CustomTextFieldTextChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            TaskMappingDefinition tmd = source as TaskMappingDefinition;
            tmd.UpdateCustomTextFieldTextChanged(e.NewValue.ToString());
        }

        private void UpdateCustomTextFieldTextChanged(string newText)
        {
            this.radioButtonCustomText.Content = newText;
        }


        // Using a DependencyProperty as the backing store for CustomFilterTextProperty.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty CustomFilterTextProperty =
            DependencyProperty.Register("CustomFilterText", typeof(String), typeof(TaskMappingDefinition), new UIPropertyMetadata(string.Empty, CustomFilterTextChanged));

        /// <summary>
        /// Change callback that copies the new CustomFilterText value into the filter option's
        /// radio button caption.
        /// </summary>
        private static void CustomFilterTextChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            TaskMappingDefinition tmd = source as TaskMappingDefinition;
            tmd.UpdateCustomFilterTextChanged(e.NewValue.ToString());
        }

        private void UpdateCustomFilterTextChanged(string newText)
        {
            this.radioButtonCustomFilter.Content = newText;
        }

        private static void TextFieldValueChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            TaskMappingDefinition tmd = source as TaskMappingDefinition;
            tmd.UpdateTextFieldValue(e.NewValue.ToString());
        }

        private void UpdateTextFieldValue(string newText)
        {
            this.textBoxCustomTextValue.Text = newText;
        }

        private static void FieldNameValueChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            TaskMappingDefinition tmd = source as TaskMappingDefinition;
            tmd.UpdateFieldNameValue(e.NewValue.ToString());
        }

        private void UpdateFieldNameValue(string newText)
        {
            this.UpdateFilterText(newText);
        }
        
		#endregion
        /// <summary>
        /// Chooses the combo box from the relationship field, not from a parameter, and sets its
        /// SelectedItem to the given name. For NotMapped, no list is touched. A name missing from
        /// the chosen list leaves that list with no selection.
        /// </summary>
        private void UpdateFilterText(string filterName)
        {
            switch (relationship)
            {
                case MappingRelationship.TaskInFilter:
                    this.comboBoxFilterList.SelectedItem = filterName;
                    break;
                case MappingRelationship.FlagFieldTrue:
                    this.comboBoxFlagFields.SelectedItem = filterName;
                    break;
                case MappingRelationship.TextFieldTrue:
                    this.comboBoxTextFields.SelectedItem = filterName;
                    break;
            }
        }

        /// <summary>
        /// Each of the four Checked handlers below does the same thing, calling UpdateControls so
        /// that the enabled state follows the current choice.
        /// </summary>
        private void radioButtonNotIdentified_Checked(object sender, RoutedEventArgs e)
        {
            UpdateControls();
        }

        private void radioButtonCustomText_Checked(object sender, RoutedEventArgs e)
        {
            UpdateControls();
        }

        private void radioButtonCustomFilter_Checked(object sender, RoutedEventArgs e)
        {
            UpdateControls();
        }

        private void radioButtonCustomFlag_Checked(object sender, RoutedEventArgs e)
        {
            UpdateControls();
        }

        /// <summary>
        /// Enables only the combo box for the checked option, so with "not identified" checked all
        /// three are disabled. The text value box is not changed here.
        /// </summary>
        private void UpdateControls()
        {
            comboBoxFilterList.IsEnabled = (radioButtonCustomFilter.IsChecked == true);
            comboBoxFlagFields.IsEnabled = (radioButtonCustomFlag.IsChecked == true);
            comboBoxTextFields.IsEnabled = (radioButtonCustomText.IsChecked == true);
        }
    }
}
