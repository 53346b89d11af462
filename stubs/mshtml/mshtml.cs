// Stand-in for the MSHTML interop assembly (namespace mshtml), used where Internet Explorer's engine cannot run.
// Interfaces only: in the real program the WPF WebBrowser hands over the document that implements them.
using System.Collections;

namespace mshtml
{
    public interface IHTMLDOMNode
    {
        IHTMLDOMNode appendChild(IHTMLDOMNode newChild);
    }

    public interface IHTMLElement
    {
        string innerText { get; set; }
        string innerHTML { get; set; }
        string className { get; set; }
        IHTMLElement parentElement { get; }
    }

    public interface IHTMLElement2
    {
        IHTMLElementCollection getElementsByTagName(string v);
    }

    public interface IHTMLElementCollection : IEnumerable
    {
        int length { get; }
    }

    public interface IHTMLDocument2
    {
        IHTMLElement body { get; }
        IHTMLElement createElement(string eTag);
    }

    public interface IHTMLDocument3
    {
        IHTMLElement documentElement { get; }
    }

    public interface IHTMLTableRow
    {
        IHTMLElementCollection cells { get; }
    }

    public interface HTMLDocument : IHTMLDocument2, IHTMLDocument3 { }
    public interface HTMLBody : IHTMLElement, IHTMLElement2, IHTMLDOMNode { }
    public interface HTMLTable : IHTMLElement, IHTMLElement2, IHTMLDOMNode { }
    public interface HTMLTableSection : IHTMLElement, IHTMLElement2, IHTMLDOMNode { }
    public interface HTMLTableRow : IHTMLElement, IHTMLElement2, IHTMLDOMNode, IHTMLTableRow { }
    public interface HTMLTableCell : IHTMLElement, IHTMLElement2, IHTMLDOMNode { }
}
