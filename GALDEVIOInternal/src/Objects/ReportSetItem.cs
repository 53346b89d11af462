/*
 * A report set in the set tree: the report items of an analysis, with the SetBase identity and
 * naming members. ReportItems and Id are created on first read, as in ProjectSetItem.
 */
namespace GALDEVIOInternal.Objects
{
	using System;
	using System.Collections.Generic;

	[Serializable]
	public class ReportSetItem : SetBase
	{
		private List<ReportItem> reportItems;
		private string id;

		public List<ReportItem> ReportItems
		{
			get
			{
				if (this.reportItems == null)
				{
					this.reportItems = new List<ReportItem>();
				}
				return this.reportItems;
			}
			set { this.reportItems = value; }
		}

		public override string Name { get; set; }
		public override string Description { get; set; }

		public override string Id
		{
			get
			{
				if (string.IsNullOrEmpty(this.id))
				{
					this.id = Guid.NewGuid().ToString();
				}
				return this.id;
			}
			set { this.id = value; }
		}

		public override bool Singleton { get; set; }
		public override bool TopMost { get; set; }

		public override SetItemType SetType
		{
			get { return SetItemType.ReportSet; }
		}

		public override SetBase Clone()
		{
			return this.MemberwiseClone() as SetBase;
		}

		public override string ImageName
		{
			get { return @"/assets/images/005-folder_doc.gif"; }
		}
	}
}
