/*
 * A WPF dialog that holds three task mapping settings, for LOE, discrete and PPkg tasks. Each
 * mapping is stored as a relationship, a field name and a value. Each hyperlink opens a
 * TaskMappingDefinition dialog seeded with that mapping's current values and its own captions, and
 * it copies the edited values back only if the user accepts. The caller sets the properties before
 * showing this window and reads them after OK closes it with a true result.
 */
using System.Windows;
using System.Windows.Controls;
using GALDEVIOInternal;

namespace Renderers
{
    /// <summary>
    /// Interaction logic for StatisticsReport.xaml
    /// </summary>
    public partial class StatisticsReport : Window
    {
        public string LastError { get; set; }
        /// <summary>
        /// These nine properties form three groups, one per task kind, and each group is read and
        /// written only by its own hyperlink handler.
        /// </summary>
        public MappingRelationship PPkgMappingRelationship { get; set; }
        public MappingRelationship LOEMappingRelationship { get; set; }
        public MappingRelationship DiscreteMappingRelationship { get; set; }
        public string LOEFieldName { get; set; }
        public string LOETextFieldValue { get; set; }
        public string PPkgFieldName { get; set; }
        public string PPkgFieldValue { get; set; }
        public string DiscreteFieldName { get; set; }
        public string DiscreteFieldValue { get; set; }

        public StatisticsReport()
        {
            // Owner is set before InitializeComponent so the dialog belongs to the main window.
            // This requires Application.Current to be non-null, otherwise a NullReferenceException
            // is thrown.
            Owner = Application.Current.MainWindow;
            InitializeComponent();
        }

        private void hyperLinkSetLOETasks_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            TaskMappingDefinition mappingDefinition = new TaskMappingDefinition(LOEMappingRelationship, LOEFieldName, LOETextFieldValue);
            mappingDefinition.MappingHeaderText = "LOE Tasks";
            mappingDefinition.NotIdentifiedText = "LOE Tasks are not identified in this file:";
            mappingDefinition.CustomFlagText = "LOE is a Custom flag field:";
            mappingDefinition.CustomTextFieldText = "LOE is a custom text field:";
            mappingDefinition.CustomFilterText = "LOE is a filter:";

            // On cancel, the three LOE properties keep their previous values.
            if (mappingDefinition.ShowDialog() == true)
            {
                this.LOEMappingRelationship = mappingDefinition.Relationship;
                this.LOETextFieldValue = mappingDefinition.TextValue;
                this.LOEFieldName = mappingDefinition.FieldName;
            }
        }

        /// <summary>
        /// Same flow as the LOE handler, applied to the Discrete properties.
        /// </summary>
        private void hyperLinkSetDiscreteTasks_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            TaskMappingDefinition mappingDefinition = new TaskMappingDefinition(DiscreteMappingRelationship, DiscreteFieldName, DiscreteFieldValue);
            mappingDefinition.MappingHeaderText = "Discrete Tasks";
            mappingDefinition.NotIdentifiedText = "Discrete Tasks are not identified in this file:";
            mappingDefinition.CustomFlagText = "Discrete is a Custom flag field:";
            mappingDefinition.CustomTextFieldText = "Discrete is a custom text field:";
            mappingDefinition.CustomFilterText = "Discrete is a filter:";

            if (mappingDefinition.ShowDialog() == true)
            {
                this.DiscreteMappingRelationship = mappingDefinition.Relationship;
                this.DiscreteFieldValue = mappingDefinition.TextValue;
                this.DiscreteFieldName = mappingDefinition.FieldName;
            }
        }

        /// <summary>
        /// Same flow as the LOE handler, applied to the PPkg properties.
        /// </summary>
        private void hyperLinkSetPPkgTasks_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            TaskMappingDefinition mappingDefinition = new TaskMappingDefinition(PPkgMappingRelationship, PPkgFieldName, PPkgFieldValue);
            mappingDefinition.MappingHeaderText = "PPkg Tasks";
            mappingDefinition.NotIdentifiedText = "PPkg Tasks are not identified in this file:";
            mappingDefinition.CustomFlagText = "PPkg is a Custom flag field:";
            mappingDefinition.CustomTextFieldText = "PPkg is a custom text field:";
            mappingDefinition.CustomFilterText = "PPkg is a filter:";

            if (mappingDefinition.ShowDialog() == true)
            {
                this.PPkgMappingRelationship = mappingDefinition.Relationship;
                this.PPkgFieldValue = mappingDefinition.TextValue;
                this.PPkgFieldName = mappingDefinition.FieldName;
            }
        }

        private void buttonOK_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // A true DialogResult makes ShowDialog return true so the caller knows to read the
            // mappings. WPF throws InvalidOperationException if this window was opened with Show
            // rather than ShowDialog.
            this.DialogResult = true;
            this.Close();
        }

        
    }
}
