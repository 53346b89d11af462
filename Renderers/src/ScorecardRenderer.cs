/*
 * Implements an output renderer that shows project scorecards on screen and writes no files.
 * RenderOutput adds one scorecard per project key to a single shared ScorecardOutput control and
 * records a matching OutputDefinition for each key in FinalOutputs. When the host later calls
 * DoOutputDisplay with one of those definitions, the same control is switched to that project's
 * scores and returned. Filter-link clicks raised by the control are forwarded to the host through
 * the OutputRequest event, so RenderOutput must run before either display or forwarding can
 * happen.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using GALDEVIOCommon;

using System.Diagnostics;
using GALDEVIOInternal;
using GALDEVIOCommon.Outputs;
using GALDEVIOCommon.Objects;
using System.Windows.Forms;
using System.Linq;

namespace Renderers
{
    public class ScorecardRenderer : IOutputRenderer
    {
        #region Constructors

        /// <summary>
        /// Does no work; the fields below are set up by their initialisers.
        /// </summary>
        public ScorecardRenderer()
        {
        }
        #endregion
        #region Private Fields

        /// <summary>
        /// One control is shared by every project, so each project's scores are looked up inside it
        /// by key rather than kept in separate controls.
        /// </summary>
        private ScorecardOutput scorecardOutput = new ScorecardOutput();
        /// <summary>
        /// Created on first read of FinalOutputs; RenderOutput only appends to it, so its entries
        /// build up over repeated calls.
        /// </summary>
        private List<OutputDefinition> finalOutputs;
        /// <summary>
        /// Holds the message from the last failed RenderOutput; it is not reset on success.
        /// </summary>
        private string lastError = "";
        #endregion

        #region IOutputRenderer Members

        /// <summary>
        /// Raised by FilterClicked with the control's own event arguments, so the host receives the
        /// request unchanged and the sender is this renderer.
        /// </summary>
        public event OutputRequestDelegate OutputRequest;
        
        public string LastError
        {
            get { return this.lastError; }
        }
        public string Id
        {
            get { return "{7E77349D-E33D-4458-9736-63CA183E5F8F}"; }
        }

        public string RendererName
        {
            get { return "Scorecard"; }
        }

        public string Author
        {
            get { return Globals.Author; }
        }
        public string Company
        {
            get { return Globals.Author; }
        }
        
        public string ImageFileName
        {
            get { return "Office-64.png"; }
        }
        
        public string SmallImageFileName
        {
            get { return "scorecard.png"; }
        }

        public string Version
        {
            get { return Globals.Version; }
        }
        
        public bool RequiresOutput
        {
            get { return true; }
        }

        public bool HasCustomSettings
        {
            get { return false; }
        }

        /// <summary>
        /// Does not open a form and leaves the settings alone; it reports success because there are
        /// no custom settings.
        /// </summary>
        public bool ShowCustomSettingsForm(ref Dictionary<string, string> settings)
        {
            return true;
        }

        public bool Initialize(Dictionary<string, string> settings)
        {
            return true;
        }

        public bool RenderOutput(ReportOutput reportOutput, FinalReportOutputInformation finalReportInfo)
        {
            // An empty report is treated as a failure here, and LastError tells the caller why.
            if (reportOutput.OutputItems.Count() == 0)
            {
                this.lastError = "No report items to generate";
                return false;
            }

            bool success = true;

            try
            {
                GALDEVIOInternal.Globals.Log.WriteLogLine(LogType.Info, "Rendering scorecard output");
                if (reportOutput.OutputItems.Count == 0)
                {
                    GALDEVIOInternal.Globals.Log.WriteLogLine(LogType.Info, "Scorecard - Report Output Items == 0");
                    return true;
                }
                foreach (string projectKey in reportOutput.ProjectKeys)
                {
                    // ProjectKey could be full path or just "current project" for export
                    // Need to set up output with name of project to make lookups later easier
                    GALDEVIOInternal.Globals.Log.WriteLogLine(LogType.Info, "Adding scorecard for Project " + projectKey);
                    // The project key is also the InputName below, which later lets
                    // DoOutputDisplay find this scorecard again.
                    scorecardOutput.AddScorecard(reportOutput, projectKey);
                    // The display name is the key's file name without its extension, so a key of
                    // "C:\Plans\Alpha.mpp" shows as "Alpha", while a key with no path or
                    // extension, such as "current project", is shown as it is.
                    this.FinalOutputs.Add(new OutputDefinition
                    {
                        HasOutputFile = false,
                        InputName = projectKey,
                        DisplayName = System.IO.Path.GetFileNameWithoutExtension(projectKey),
                        HasOutputDisplay = true 
                    });
                    
                }
                // The handler is attached after all the scorecards have been added, on the single
                // shared output control, once however often RenderOutput runs.
                this.scorecardOutput.FilterLinkClicked -=
                                new EventHandler<RendererEventArgs>(FilterClicked);
                this.scorecardOutput.FilterLinkClicked +=
                                new EventHandler<RendererEventArgs>(FilterClicked);

            }
            catch (Exception ex)
            {
                // The stack trace is kept along with the message; any scorecards and output
                // definitions added before the exception stay in place.
                this.lastError = ex.Message + System.Environment.NewLine + ex.StackTrace;
                success = false;
            }

            return success;
        }
        /// <summary>
        /// Relays a filter-link click from the shared control to the host; if nobody subscribes to
        /// OutputRequest, the click is dropped.
        /// </summary>
        public void FilterClicked(object sender, RendererEventArgs e)
        {
            if (OutputRequest != null)
            {
                OutputRequest(this,e);
            }
        }
        public System.Windows.Controls.UserControl DoOutputDisplay(OutputDefinition outputDefinition)
        {
            // Because one control serves every project, this call replaces what the control shows,
            // and callers always get back the same instance.
            scorecardOutput.DisplayScores(outputDefinition.InputName);
            return scorecardOutput;
        }

        /// <summary>
        /// Nothing is written because every definition made by RenderOutput has HasOutputFile set
        /// to false.
        /// </summary>
        public bool DoOutputFile(OutputDefinition outputDefinition)
        {
            // No output file
            return true;
        }

        public bool CanCopy
        {
            get { return true; }
        }

        public bool CanPrint
        {
            get { return true; }
        }
        
        public void DoCopy()
        {
        }
        public void DoPrint()
        {
        }
        #endregion

     


        public bool HasDefaultSettings
        {
            get { return false; }
        }

        /// <summary>
        /// Returns null for every report id, which matches HasDefaultSettings being false.
        /// </summary>
        public Dictionary<string, string> GetDefaultSettings(string reportId)
        {
            return null;
        }

        public List<OutputDefinition> FinalOutputs
        {
            get
            {
                if (this.finalOutputs == null)
                {
                    this.finalOutputs = new List<OutputDefinition>();
                }

                return this.finalOutputs;
            }
        }
    }
}
