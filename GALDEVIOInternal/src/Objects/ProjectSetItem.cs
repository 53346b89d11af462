/*
 * Describes one project set in the set tree: the project files to read, the set's type, and the
 * SetBase identity, naming and icon members. ProjectFiles and Id are created lazily on first read.
 * So a freshly constructed or deserialized item never returns a null ProjectFiles or an empty Id.
 */
namespace GALDEVIOInternal.Objects
{
	using System;
	using System.Collections.Generic;
	using System.Xml.Serialization;

	/// <summary>
	/// Object representation of an item in the Project Set tree.
	/// </summary>
	[Serializable]
	public class ProjectSetItem : SetBase
	{
		private List<ProjectFileSet> projectFiles;
		private ProjectSetType projectSetType;
		private string name;
		private string description;
		private string id;

		public ProjectSetItem()
		{
			// New items default to the MicrosoftProject type; Enabled and Singleton start false.
			this.projectSetType = ProjectSetType.MicrosoftProject;
			this.CurrentProjectPlaceholder = false;
		}

		/// <summary>
		/// Gets or sets a value indicating whether this set is enabled.
		/// </summary>
		public bool Enabled { get; set; }

		/// <summary>
		/// Gets or sets the project files.
		/// </summary>
		public List<ProjectFileSet> ProjectFiles
		{
			get
			{
				// Assigning null is allowed; the next read replaces it with an empty list.
				if (this.projectFiles == null)
				{
					this.projectFiles = new List<ProjectFileSet>();
				}
				return this.projectFiles;
			}
			set { this.projectFiles = value; }
		}

		/// <summary>
		/// Gets or sets the type of the project set.
		/// </summary>
		public ProjectSetType ProjectSetType
		{
			get { return this.projectSetType; }
			set { this.projectSetType = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether this is a current project
		/// placeholder. If it is, the report processor will add the current
		/// project in the place that the packet has this placeholder item.
		/// </summary>
		public bool CurrentProjectPlaceholder { get; set; }


		#region SetBase Methods
		public override string Name
		{
			get
			{
				return this.name;
			}
			set
			{
				this.name = value;
			}
		}

		public override string Description
		{
			get
			{
				return this.description;
			}
			set
			{
				this.description = value;
			}
		}


		/// <summary>
		/// Gets or sets the unique identifier for this packet item.
		/// </summary>
		public override string Id
		{
			get
			{
				// The first read of an item with no id assigns a new GUID and keeps it, so reading
				// Id changes the item's state. An id that was set or deserialized is kept as it
				// is.
				if (string.IsNullOrEmpty(this.id))
				{
					this.id = Guid.NewGuid().ToString();
				}

				return this.id;
			}

			set
			{
				this.id = value;
			}
		}

		public override bool Singleton { get; set; }
		public override bool TopMost { get; set; }
		public override SetItemType SetType
		{
			get
			{
				return SetItemType.ProjectSet;
			}
		}
		

		/// <summary>
		/// Clones the current object.
		/// </summary>
		/// <returns>SetBase of the same type as the child class that is
		/// being clone. SetBase is the base class for all sets.</returns>
		public override SetBase Clone()
		{
			// MemberwiseClone is shallow: the clone shares the same ProjectFiles list and copies
			// the id field. A clone made after Id was read therefore compares equal under
			// ProjectSetComparer, while one made before that reads its own new GUID.
			return this.MemberwiseClone() as SetBase;
		}

		/// <summary>
		/// Gets the name of the icon file.
		/// </summary>
		public override string ImageName
		{
			get
			{
				// Singleton items use the project icon; all other items use the folder icon.
				if (!this.Singleton)
				{
					return @"/assets/images/005-folder_doc.gif";
				}
				else
				{
					return @"/assets/images/project-icon.png";
				}
			}
		}
		#endregion
	}
}
