/*
 * Searches a public search engine for a phrase, follows the expected result link and checks that
 * it lands on an exact URL. The test navigates by itself, so it needs no per-test setup, and the
 * window is created lazily and closed once by the fixture teardown.
 */
using LogRunner.Framework;
using WatiN.Core;

namespace MyWatinSample
{
    [TestFixture]
    public class GoogleTest
    {
        private IE _browser = null;

        public IE Browser
        {
            set { _browser = value; }
            get
            {
                if (_browser == null)
                {
                    _browser = new IE();
                }
                return _browser;
            }            
        }

        [TestFixtureSetUp]
        public void SetupTestFixture()
        {}

        [TestFixtureTearDown]
        public void TearDownTestFixture()
        {
            Browser.Close();
            Browser = null;
        }

        [Test]
        public void SearchForWatinHome()
        {
            string searchString = "WatiN Test";
            string findString = "WatiN Home";
            string watinUrl = "http://watin.sourceforge.net/";

            Browser.GoTo("http://www.google.com");
                        
            Assert.IsTrue(Browser.ContainsText("Google"), "Google page does not contain Google Name");

            Browser.TextField(Find.ByName("q")).Value = searchString;
            // The button is found by its visible caption, which is held in its value attribute.
            Browser.Button(Find.ByValue("Google Search")).Click();
            Assert.IsTrue(Browser.ContainsText(findString), "Search result did not find " + findString);
            Browser.Link(Find.ByText(findString)).Click();

            // This is an exact comparison, so the trailing slash in the expected URL must match
            // what the browser reports.
            Assert.AreEqual(watinUrl, Browser.Url, "WatiN Home not at sourceforge URL");
        }
    }
}
