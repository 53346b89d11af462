/*
 * Loads and saves lists of OutputSettings as XML files through one shared instance. The instance
 * holds no data, so the lock in Instance only guards its one-time creation. The load and save
 * methods run unlocked, and each keeps the given file open only for the length of the call.
 */
namespace GALDEVIOInternal.Objects
{
	using System.Collections.Generic;
	using System.IO;
	using System.Xml.Serialization;

	/// <summary>
	/// Represents the singleton instance of the type that keeps track of the
	/// attributes of the worksheets that are written to in the Excel
	/// workbook.
	/// </summary>
	public sealed class OutputSettingsManager
	{
		/// <summary>
		/// Created on the first read of Instance and kept for the life of the process.
		/// </summary>
		private static OutputSettingsManager instance = null;
		private static readonly object lockObject = new object();

		/// <summary>
		/// Initializes a new instance of the OutputSettingsManager class.
		/// This is set to private so the engine cannot be constructed directly
		/// and must be accesed using the singleton property. 
		/// This initialization does not allow it in outside code.
		/// </summary>
		private OutputSettingsManager()
		{
		}

		/// <summary>
		/// Gets the singleton instance of this class, creating it on first use.
		/// </summary>
		public static OutputSettingsManager Instance
		{
			get
			{
				lock (lockObject)
				{
					if (instance == null)
					{
						instance = new OutputSettingsManager();
					}

					return instance;
				}
			}
		}

		/// <summary>
		/// Gets a list of the Output Settings from the XML file on disk.
		/// </summary>
		/// <returns>A list of Output Settings items.</returns>
		public List<OutputSettings> LoadOutputSettings(string outputSettingsFile)
		{
			// A missing file gives an empty list rather than an error. A file that exists but does
			// not hold a serialized List of OutputSettings makes Deserialize throw
			// InvalidOperationException.
			List<OutputSettings> settings = new List<OutputSettings>();

			// Check to see if the file exists
			if (File.Exists(outputSettingsFile))
			{
				using (StreamReader sr = new StreamReader(outputSettingsFile))
				{
					XmlSerializer xms = new
						XmlSerializer(typeof(List<OutputSettings>));
					settings = (List<OutputSettings>)xms.Deserialize(sr);
				}
			}

			return settings;
		}

		/// <summary>
		/// Writes out the settings list to a file on disk using serialization.
		/// </summary>
		public void SaveOutputSettings(List<OutputSettings> outputSettings,
			string outputSettingsFile)
		{
			// Save the new settings object out to file.
			using (StreamWriter sw = new StreamWriter(outputSettingsFile))
			{
				// The StreamWriter opened above replaces any existing file at this path and writes
				// UTF-8.
				XmlSerializer xms = new XmlSerializer(
					typeof(List<OutputSettings>));
				xms.Serialize(sw, outputSettings);
			}
		}
	}
}
