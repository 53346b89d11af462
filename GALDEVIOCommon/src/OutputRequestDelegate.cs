using GALDEVIOCommon.Objects;

namespace GALDEVIOCommon
{
    /// <summary>
    /// Handler for an output request raised by a renderer.
    /// </summary>
    /// <param name="renderer">Renderer that activated the event</param>
    /// <param name="e">Renderer event arguments</param>
    public delegate void OutputRequestDelegate(IOutputRenderer renderer, RendererEventArgs e);
}
