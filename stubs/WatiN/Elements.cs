// Stand-in for WatiN's IE driver (WatiN.Core): the page elements that the sample types into and
// clicks.
using AngleSharp.Dom;
using AngleSharp.Html.Dom;

namespace WatiN.Core
{
    /// <summary>
    /// An element found on the page shown; actions on it act on that page.
    /// </summary>
    public class Element
    {
        protected IElement _domElement;

        internal Element(IElement domElement)
        {
            _domElement = domElement;
        }
    }

    public class TextField : Element
    {
        internal TextField(IElement domElement) : base(domElement) { }

        public string Value
        {
            get { return ((IHtmlInputElement)_domElement).Value; }
            set { ((IHtmlInputElement)_domElement).Value = value; }
        }
    }

    public class Link : Element
    {
        internal Link(IElement domElement) : base(domElement) { }

        /// <summary>
        /// Follows the link in the same window and waits for the page it leads to.
        /// </summary>
        public void Click()
        {
            ((IHtmlAnchorElement)_domElement).NavigateAsync().GetAwaiter().GetResult();
        }
    }

    public class Button : Element
    {
        internal Button(IElement domElement) : base(domElement) { }

        /// <summary>
        /// Submits the button's form with the button as submitter and waits for the answer page.
        /// </summary>
        public void Click()
        {
            IHtmlFormElement form = (IHtmlFormElement)_domElement.Closest("form");
            form.SubmitAsync((IHtmlElement)_domElement).GetAwaiter().GetResult();
        }
    }
}
