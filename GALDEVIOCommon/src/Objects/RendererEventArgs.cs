using System;

namespace GALDEVIOCommon.Objects
{
    /// <summary>
    /// Raised by a renderer for one criterion's score, e.g. when its filter link is clicked.
    /// </summary>
    public class RendererEventArgs : EventArgs
    {
        public Score Score { get; set; }
        public Criteria Criteria { get; set; }
    }
}
