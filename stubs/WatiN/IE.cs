// Stand-in for WatiN's IE driver (WatiN.Core): Internet Explorer can't run here, so this browses
// for real over HTTP through AngleSharp, whose loader honours the http_proxy setting.
using System;
using System.Linq;
using AngleSharp;
using AngleSharp.Dom;

namespace WatiN.Core
{
    /// <summary>
    /// One browser window: an AngleSharp browsing context whose active document is the page shown.
    /// </summary>
    public class IE
    {
        #region Private Fields
        private const string TEXT_FIELDS = "input:not([type]), input[type=text], input[type=search], input[type=password]";
        private const string BUTTONS = "input[type=submit], input[type=button], input[type=image], button";
        private IBrowsingContext _context;
        #endregion

        #region Constructors
        public IE()
        {
            _context = BrowsingContext.New(Configuration.Default.WithDefaultLoader());
            _context.OpenNewAsync("about:blank").GetAwaiter().GetResult();
        }
        #endregion

        #region Properties
        public string Url
        {
            get { return Document.Url; }
        }

        public string Title
        {
            get { return Document.Title; }
        }

        private IDocument Document
        {
            get { return _context.Active; }
        }
        #endregion

        #region Navigation
        public void GoTo(string url)
        {
            _context.OpenAsync(url).GetAwaiter().GetResult();
        }

        public void WaitForComplete()
        {
            Document.WaitForReadyAsync().GetAwaiter().GetResult();
        }

        public bool ContainsText(string text)
        {
            return Document.Body != null && Document.Body.TextContent.Contains(text);
        }

        public void Close()
        {
            _context.Dispose();
        }
        #endregion

        #region Element Lookup
        public Link Link(Constraint constraint)
        {
            return new Link(FindElement("a", constraint));
        }

        public TextField TextField(string id)
        {
            return TextField(new Constraint("id", id));
        }

        public TextField TextField(Constraint constraint)
        {
            return new TextField(FindElement(TEXT_FIELDS, constraint));
        }

        public Button Button(string id)
        {
            return Button(new Constraint("id", id));
        }

        public Button Button(Constraint constraint)
        {
            return new Button(FindElement(BUTTONS, constraint));
        }

        /// <summary>
        /// The first element of the page that the selector and the constraint both match; finding
        /// none fails, naming what was sought.
        /// </summary>
        private IElement FindElement(string selector, Constraint constraint)
        {
            IElement element = Document.QuerySelectorAll(selector).FirstOrDefault(constraint.Matches);
            if (element == null)
            {
                throw new InvalidOperationException(String.Format("No element ({0}) with {1} on {2}", selector, constraint, Url));
            }
            return element;
        }
        #endregion
    }
}
