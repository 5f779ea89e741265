/*
 * Builds the results report as an in-memory XML tree. A test-results root holds test-suite
 * elements; each suite has a results child that holds nested suites or test-case elements, and
 * failed asserts go under a failures child of a test-case. Two cursors, the current suite and the
 * current test, decide where the next test case and failure land. Calls must therefore come in
 * order: a suite, then its tests, then their failures. Adding a suite moves both cursors, and
 * adding a test moves the test cursor. WriteTo serialises the whole document as it stands.
 */
using System.Xml;

namespace LogRunner
{
    public class TestResultXml
    {
        #region Private Fields
        /// <summary>
        /// Owns every node; nodes are made with this document's CreateNode so they can be appended
        /// inside it.
        /// </summary>
        private XmlDocument _resultDoc;
        private XmlNode _currentTestSuite;
        private XmlNode _currentTest;
        #endregion

        #region Public Properties
        public XmlDocument ResultDoc
        {
            get { return _resultDoc; }
            set { _resultDoc = value; }
        }
        public XmlNode ResultsRootNode
        {
            // The test-results element, which InitResultsXml appends as the document's only
            // top-level node.
            get { return ResultDoc.FirstChild; }
        }
        public XmlNode CurrentTestSuite
        {
            get { return _currentTestSuite; }
        }
        public XmlNode CurrentTest
        {
            get { return _currentTest; }
        }
        #endregion

        /// <summary>
        /// Null namespace, so every element is created without a namespace URI.
        /// </summary>
        private string nsUri = null;
        #region Constructors
        public TestResultXml()
        {
            InitResultsXml();
        }
        #endregion

        #region XML Manipulation Methods
        

        private void InitResultsXml()
        {
            ResultDoc = new System.Xml.XmlDocument();
            XmlNode node = ResultDoc.CreateNode(XmlNodeType.Element, "test-results", nsUri);
            ResultDoc.AppendChild(node);
        }

        public XmlNode AddTestSuite(string testSuiteName, XmlNode parentNode)
        {
            XmlNode testSuite = ResultDoc.CreateNode(XmlNodeType.Element, "test-suite", nsUri);

            testSuite.Attributes.Append(CreateAttribute("name", testSuiteName));
            testSuite.AppendChild(ResultDoc.CreateNode(XmlNodeType.Element, "results", nsUri));

            // The new suite becomes current even before it is attached, so following test cases go
            // into it, and it has no current test until one is added.
            _currentTestSuite = testSuite;
            _currentTest = null;


            
            // AppendChild returns the node it attached, so callers receive the new suite element.
            return parentNode.AppendChild(testSuite);

        }
        public XmlNode AddTestSuite(string testSuiteName)
        {


            return AddTestSuite(testSuiteName, ResultsRootNode);
        }
        private XmlAttribute CreateAttribute(string name, string value)
        {
            XmlAttribute attr = ResultDoc.CreateAttribute(name);
            attr.Value = value;

            return attr;
        } 

        public XmlNode AddTestToCurrentSuite(string testName)
        {
            // With no current suite the test is not recorded and null is returned.
            if (CurrentTestSuite == null) return null;

            
            // FirstChild is the results element that AddTestSuite puts in each suite, so test
            // cases sit beside any nested suites.
            XmlNode node = CurrentTestSuite.FirstChild.AppendChild(ResultDoc.CreateNode(XmlNodeType.Element, "test-case", nsUri));
            node.Attributes.Append(CreateAttribute("name", testName));
            // Starts as passed; AddTestAssertFailureToCurrentTest turns it to false.
            node.Attributes.Append(CreateAttribute("success", "true"));

            _currentTest = node;
            return node;
        }

        public XmlNode AddTestAssertFailureToCurrentTest(string message)
        {
            // Failures arriving with no current test, such as right after a new suite is added,
            // are dropped and null is returned.
            if (CurrentTest == null) return null;

            if (CurrentTest.Attributes["success"] != null)
            {
                CurrentTest.Attributes["success"].Value = "false";
            }
            else
            {
                CurrentTest.Attributes.Append(CreateAttribute("success", "false"));
            }

            XmlNode failureNode;
            // A test case's first child can only be the failures element made here, so later
            // failures reuse it. For example, two failed asserts give one failures element holding
            // two assert children.
            if (CurrentTest.FirstChild == null)
            {
                failureNode = CurrentTest.AppendChild(ResultDoc.CreateNode(XmlNodeType.Element, "failures", nsUri));
            }
            else
            {
                failureNode = CurrentTest.FirstChild;
            }
            XmlNode node = failureNode.AppendChild(ResultDoc.CreateNode(XmlNodeType.Element, "assert", nsUri));
            node.Attributes.Append(CreateAttribute("success", "false"));

            // The message goes in as a text node, so the writer escapes characters such as < and &
            // instead of treating them as markup.
            XmlNode messageNode = ResultDoc.CreateNode(XmlNodeType.Text, string.Empty, nsUri);
            messageNode.Value = message;
            node.AppendChild(messageNode);

            return node;
        }


        public void WriteTo(XmlWriter writer)
        {
            ResultDoc.WriteTo(writer);
        }
        #endregion
    }
}
