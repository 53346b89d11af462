/*
 * Wraps the list of analysis sets and creates an empty list on first read, so AnalysisSets never
 * returns null, even after null is assigned.
 */
namespace GALDEVIOInternal.Objects
{
	using System.Collections.Generic;
	using System.Xml.Serialization;

	public class AnalysisSetItems
	{
		private List<AnalysisSetItem> analysisSetItems;

		public List<AnalysisSetItem> AnalysisSets
		{
			get
			{
				if (this.analysisSetItems == null)
				{
					this.analysisSetItems = new List<AnalysisSetItem>();
				}
				return this.analysisSetItems;
			}

			set { this.analysisSetItems = value; }
		}
	}
}
