/*
 * Holds the font, colour and style settings that ReportUtils.SetCellText applies to a cell; the
 * constructor fills in the defaults.
 */
namespace GALDEVIOInternal
{
	using System.Drawing;

	public class OfficeFontAttributes
	{
		#region Public Properties

		/// <summary>
		/// Gets or sets the font name that is used when generating the content.
		/// </summary>
		public string FontName { get; set; }

		/// <summary>
		/// Gets or sets the font size that is used when generating the content.
		/// </summary>
		public int FontSize { get; set; }

		/// <summary>
		/// Gets or sets the foreground, or text color.
		/// </summary>
		public Color ForegroundColor { get; set; }

		/// <summary>
		/// Gets or sets the background color the font draws upon.
		/// </summary>
		public Color BackgroundColor { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the font is drawn with a bold
		/// style.
		/// </summary>
		public bool Bold { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the font is drawn with an
		/// italic style.
		/// </summary>
		public bool Italic { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the font is drawn with an
		/// underline.
		/// </summary>
		public bool Underline { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the font is drawn with a line
		/// through the text.
		/// </summary>
		public bool Strikethrough { get; set; }

		#endregion
	
		/// <summary>
		/// Initializes a new instance of the OfficeFontAttributes class.
		/// </summary>
		public OfficeFontAttributes()
		{
			// With these defaults, an unchanged instance still sets the cell's fill to white and
			// its font to 10-point Arial, black, with no bold, italic, underline or strikethrough.
			// Only whole-point sizes can be expressed, since FontSize is an int.
			this.FontName = "Arial";
			this.FontSize = 10;
			this.ForegroundColor = Color.Black;
			this.BackgroundColor = Color.White;
			this.Bold = false;
			this.Italic = false;
			this.Underline = false;
			this.Strikethrough = false;
		}
	}
}
