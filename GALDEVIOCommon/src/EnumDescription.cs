/*
 * An attribute that attaches a free-text description to whatever it marks.
 */
using System;

namespace GALDEVIOCommon
{
    public class EnumDescription : Attribute
    {
        public string Text { get; set; }

        public EnumDescription(string text)
        {
            Text = text;
        }
    }
}
