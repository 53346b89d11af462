using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using GALDEVIOCommon.Objects;

namespace GALDEVIOCommon
{
    /// <summary>
    /// Contract for a report output plug-in; FinalOutputs is only read after RenderOutput has run.
    /// </summary>
    public interface IOutputRenderer
    {
        /// <summary>
        /// Raised by the renderer to request output from its host.
        /// </summary>
        event OutputRequestDelegate OutputRequest;

        #region Properties
        /// <summary>
        /// If there was an error then this property will have the cause in it.
        /// </summary>
        string LastError { get; }

        /// <summary>
        /// File name of the graphical image for the renderer. Returns null if none specified.
        /// </summary>
        string ImageFileName { get; }
        /// <summary>
        /// Smaller image for the renderer, alongside ImageFileName.
        /// </summary>
        string SmallImageFileName { get; }
        
        /// <summary>
        /// Provides a name for the Renderer
        /// </summary>
        String RendererName { get; }

        /// <summary>
        /// Provides the authors name for the renderer
        /// </summary>
        String Author { get; }

        /// <summary>
        /// Provides the company name for the renderer
        /// </summary>
        String Company { get; }

        /// <summary>
        /// Provides the version number of the renderer
        /// </summary>
        String Version { get; }

        /// <summary>
        /// True if the Renderer requires an output from the report definition.
        /// (Ex. XML Client Report Renderer does not need an output, because it provides it's own output)
        /// </summary>
        bool RequiresOutput { get; }

        /// <summary>
        /// True if the Renderer can copy the current findings.
        /// </summary>
        bool CanCopy { get; }

        /// <summary>
        /// True if the Renderer can print the current findings.
        /// </summary>
        bool CanPrint { get; }

        /// <summary>
        /// Returns the GUID that provides a unique indentifier for the Renderer.
        /// </summary>
        String Id { get; }

        /// <summary>
        /// List of output definitions for each rendered report (PDF's, Excel, etc). Called only anytime AFTER RenderOutput is called. Might return 0 or more OutputDefinition objects.
        /// </summary>
        List<OutputDefinition> FinalOutputs { get; }
        #endregion

        #region Methods
        /// <summary>
        /// Instructs the Renderer to copy the current findings
        /// </summary>
        void DoCopy();

        /// <summary>
        /// Instructs the Renderer to print the current findings
        /// </summary>
        void DoPrint();

        /// <summary>
        /// True if the renderer has custom settings that the end-user can modify for the renderer.
        /// </summary>
        bool HasCustomSettings { get; }

        /// <summary>
        /// Displays the renderers settings form for the user to modify (if available). If not available, this method should never be called.
        /// </summary>
        /// <param name="settings">Out param of defined settings. If there are no settings then it will be empty.</param>
        /// <returns>True if the user saved the settings form, false if there are no settings or the user cancelled out of the form.</returns>
        bool ShowCustomSettingsForm(ref Dictionary<string, string> settings);

        /// <summary>
        /// True if the renderer has a method to retrieve a set of default settings for a given report.
        /// </summary>
        bool HasDefaultSettings { get; }

        /// <summary>
        /// Used to modify/provide a renderers defined settings for a specific report
        /// </summary>
        /// <returns>Report settings for the specified reportTypeId</returns>
        Dictionary<string, string> GetDefaultSettings(string reportTypeId);

        /// <summary>
        /// Method to initialize the renderer with the stored settings for the specific report
        /// </summary>
        /// <param name="settings">Dictionary of string KeyValuePairs</param>
        /// <returns>True if it was successful, false if there were any errors</returns>
        bool Initialize(Dictionary<string, string> settings);

        /// <summary>
        /// Method to render the final results.
        /// </summary>
        /// <returns>True if rendering was successful, false if there were exceptions during the process.</returns>
        bool RenderOutput(ReportOutput reportOutput, FinalReportOutputInformation finalOutputInformation);

        /// <summary>
        /// Method to display one of the final outpus - whether it be in an Excel viewer, HTML viewer, Word documentp, eMail client, etc.
        /// </summary>
        /// <param name="outputDefinition">The output that is going to be displayed</param>
        /// <returns>The control that displays the output.</returns>
        UserControl DoOutputDisplay(OutputDefinition outputDefinition);

        /// <summary>
        /// Method to display one of the final outputs in an external viewer - whether it be in an Excel viewer, Microsoft Project, HTML viewer, etc. 
        /// </summary>
        /// <param name="outputDefinition">The output that is going to be displayed</param>
        /// <returns>True if display was successful, false if there were exceptions during the process.</returns>
        bool DoOutputFile(OutputDefinition outputDefinition);
        #endregion
    }
}
