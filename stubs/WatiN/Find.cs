// Stand-in for WatiN's IE driver (WatiN.Core): the element constraints that the sample looks up by.
using AngleSharp.Dom;

namespace WatiN.Core
{
    /// <summary>
    /// Builds the constraints an element lookup takes.
    /// </summary>
    public static class Find
    {
        public static Constraint ByText(string text)
        {
            return new Constraint(null, text);
        }

        public static Constraint ByName(string name)
        {
            return new Constraint("name", name);
        }

        public static Constraint ByValue(string value)
        {
            return new Constraint("value", value);
        }

        public static Constraint ByTitle(string title)
        {
            return new Constraint("title", title);
        }
    }

    /// <summary>
    /// Matches an element whose attribute, or with no attribute named its whole text, equals the
    /// value exactly.
    /// </summary>
    public class Constraint
    {
        #region Private Fields
        private string _attribute;
        private string _value;
        #endregion

        #region Constructors
        internal Constraint(string attribute, string value)
        {
            _attribute = attribute;
            _value = value;
        }
        #endregion

        internal bool Matches(IElement element)
        {
            if (_attribute == null)
            {
                return element.TextContent == _value;
            }
            return element.GetAttribute(_attribute) == _value;
        }

        public override string ToString()
        {
            return (_attribute ?? "text") + " '" + _value + "'";
        }
    }
}
