/*
 * Checks a documentation site's home page, a link from it and its search-to-results flow, using
 * one lazily created IE window that the fixture shares. Each test starts from a freshly loaded
 * home page and ends on a blank page, so no test depends on where another one left off.
 */
using LogRunner.Framework;
using WatiN.Core;

namespace MyWatinSample
{
    /// <summary>
    /// The whole fixture is skipped by LogRunner, so none of these tests run until this attribute is
    /// removed.
    /// </summary>
    [Ignore("MSDN site is too slow and times out IE")]
    [TestFixture]
    public class MSDNTest
    {
        private IE _browser = null;

        const string msdnHomeUrl = "http://msdn2.microsoft.com/en-us/";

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
        { }

        [TestFixtureTearDown]
        public void TearDownTestFixture()
        {
            Browser.Close();
            Browser = null;
        }

        [SetUp]
        public void TestSetup()
        {
            Browser.GoTo(msdnHomeUrl);
            // Waits for the page to finish loading so that the tests' text checks see the whole
            // home page.
            Browser.WaitForComplete();
        }

        [TearDown]
        public void TestTeardown()
        {
            // Leaves a blank page so that the next setup always does a full load of the home page.
            Browser.GoTo("about:blank");
        }

        [Test]
        public void AspNetSiteTest()
        {
            Assert.IsTrue(Browser.ContainsText("ASP.NET"), "ASP.Net text not found on MSDN site page");
            Browser.Link(Find.ByText("ASP.NET")).Click();
            Assert.IsTrue(Browser.ContainsText("ASP.NET"), "ASP.Net text not found on ASP.NET MSDN page");
        }

        [Test]
        public void CertificationPageCheck()
        {
            // The box is located by its title attribute, and the assert message reports a changed
            // title.
            TextField searchTextField = Browser.TextField(Find.ByTitle("Search MSDN"));
            Assert.IsNotNull(searchTextField, "Search box has been re-titled.  Test fails");
            if (searchTextField == null) return;

            searchTextField.Value = "certification";
            Browser.Button(Find.ByTitle("Click here to search")).Click();

            Assert.IsTrue(Browser.ContainsText("Search Results"), "Not on search results page");

            Browser.Link(Find.ByText("Microsoft Certification Overview")).Click();
            // Waits for the linked page to finish loading before its text is checked.
            Browser.WaitForComplete();
            Assert.IsTrue(Browser.ContainsText("Certification"),  "Certification page does not include word 'Certification'");
        }
    }
}
