/*
 * Places one criteria item in a report by row, column, x and y. XmlSerializer needs the empty
 * constructor.
 */
namespace GALDEVIOInternal.Objects
{
	using System;
	using System.Xml.Serialization;

	[Serializable]
	public class ReportItemInformation
	{
		public string CriteriaId { get; set; }
		public double x { get; set; }
		public double y { get; set; }
		public int ColumnNumber { get; set; }
		public int RowNumber { get; set; }

		public ReportItemInformation()
		{
		}

		public ReportItemInformation(string criteriaId)
		{
			this.CriteriaId = criteriaId;
		}
	}
}
