/*
 * Describes one report with its target outputs and its per-criteria items; both lists are created
 * empty on first read. ReportInterface is excluded from XML serialization, so after a save and
 * load it is null until set again.
 */
namespace GALDEVIOInternal.Objects
{
	using System.Collections.Generic;
	using System.Xml.Serialization;
	using GALDEVIOCommon;

	public class ReportItem
	{
		private List<TargetOutputItem> targetOutputs;
		private List<ReportItemInformation> reportItems;

		public string ReportName { get; set; }
		public string ReportId { get; set; }

		public List<TargetOutputItem> TargetOutputs
		{
			get
			{
				if (this.targetOutputs == null)
				{
					this.targetOutputs = new List<TargetOutputItem>();
				}

				return this.targetOutputs;
			}

			set { this.targetOutputs = value; }
		}

		public List<ReportItemInformation> ReportItems
		{
			get
			{
				if (this.reportItems == null)
				{
					this.reportItems = new List<ReportItemInformation>();
				}

				return this.reportItems;
			}

			set { this.reportItems = value; }
		}

		[XmlIgnore]
		public ISPAReport ReportInterface { get; set; }
	}	
}
