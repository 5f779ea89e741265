/*
 * Runs browser tests against a news site's home page, movies page and site search, all driving one
 * lazily created IE window that every test in the fixture shares. The property opens the window on
 * first use, each test's setup brings it back to the home page, and the fixture teardown closes it
 * and clears the field so that a later get would open a new one.
 */
using LogRunner.Framework;
using WatiN.Core;

namespace MyWatinSample
{
    [TestFixture]
    public class EntertainmentWeeklyTest
    {
        private IE _browser = null;

        /// <summary>
        /// This is compared as an exact string with the browser's current Url, so a redirect or a
        /// trailing-slash difference makes setup navigate again before every test.
        /// </summary>
        const string ewHomeUrl = "http://www.ew.com/ew";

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
            // Tests leave the window on whatever page they ended on, so this returns it home and
            // skips the load when it is already there.
            if (Browser.Url != ewHomeUrl)
            {
                Browser.GoTo(ewHomeUrl);
            }
        }

        [TearDown]
        public void TestTeardown()
        { }

        [Test]
        public void EWMoviesTest()
        {
            Assert.IsTrue(Browser.ContainsText("Entertainment Weekly"), "Entertainment Weekly does not state its name on home page.");
            Assert.IsTrue(Browser.ContainsText("Movies"), "Movie test not found on home page");

            // Clicks the link whose text is exactly the menu label, and the next check reads the
            // page it lands on.
            Browser.Link(Find.ByText("Movies")).Click();
            Assert.IsTrue(Browser.ContainsText("Upcoming Movies"), "EW Movie page does not announce upcoming movies.");
        }

        /// <summary>
        /// check that new movie by Chris Cole is listed
        /// </summary>
        /// <remarks>
        /// pre-condition, movie hits at least one theater, by 
        /// it doesn't matter which one.
        /// 
        /// Film:
        /// http://www.imdb.com/name/nm0168465/
        /// 
        /// </remarks>
        [Test]
        public void ChrisColeMoviesTest()
        {
            Assert.IsTrue(Browser.ContainsText("Entertainment Weekly"), "Entertainment Weekly does not state its name on home page.");
            Assert.IsTrue(Browser.ContainsText("Movies"), "Movie test not found on home page");

            Browser.Link(Find.ByText("Movies")).Click();
            Assert.IsTrue(Browser.ContainsText("Chris Cole"), "Entertainment Weekly does not have Chris Cole's new indie film listed on their movie site.");
        }

        [Test]
        public void BriteySpearsTest()
        {
            Assert.IsTrue(Browser.ContainsText("Britney Spears"), "Entertainment Weekly does not have anything about Britney Spears on its home page.");
            // The search box and the button are looked up by element id, so renaming either id on
            // the site makes this test fail here.
            Browser.TextField("searchbox").Value = "Britney Spears";
            Browser.Button("btn_search").Click();
            Assert.IsTrue(Browser.ContainsText("All about"),  "EW does not talk all about Britney Spears");
            Browser.Link(Find.ByText("Britney Spears")).Click();
            Assert.IsTrue(Browser.Title.IndexOf("Britney Spears") > -1, "About Britney page mis-titled");
        }


    }
}
