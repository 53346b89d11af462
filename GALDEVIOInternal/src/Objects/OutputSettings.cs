/*
 * One saved output: the renderer that produces it and the settings it is initialized with, as
 * OutputSettingsManager writes them to XML.
 */
namespace GALDEVIOInternal.Objects
{
	using System;
	using GALDEVIOCommon;

	[Serializable]
	public class OutputSettings
	{
		public string Name { get; set; }
		public string RendererId { get; set; }
		public SerializableDictionary<string, string> RendererSettings { get; set; }
	}
}
