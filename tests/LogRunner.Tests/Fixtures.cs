using System;
using LogRunner.Framework;

namespace LogRunner.Tests
{
    /// <summary>
    /// Input for LogRunner's runs. Set-up, tear-down and the code after a failed assert write a
    /// marker to standard error, so a test can read what ran and in which order.
    /// </summary>
    [TestFixture]
    public class SampleFixture
    {
        [TestFixtureSetUp]
        public void FixtureSetUp() { Console.Error.WriteLine("~FixtureSetUp"); }

        [TestFixtureTearDown]
        public void FixtureTearDown() { Console.Error.WriteLine("~FixtureTearDown"); }

        [SetUp]
        public void SetUp() { Console.Error.WriteLine("~SetUp"); }

        [TearDown]
        public void TearDown() { Console.Error.WriteLine("~TearDown"); }

        [Test]
        public void PassingTest() { Assert.IsNotNull(this, "never shown"); }

        [Test]
        public void FailingTest()
        {
            Assert.AreEqual(1, 2, "one is not two");
            Console.Error.WriteLine("~AfterFailedAssert");
        }

        [Test]
        public void ThrowingTest() { throw new InvalidOperationException("thrown on purpose"); }
    }

    [TestFixture]
    public class FailingFixtureSetUpFixture
    {
        [TestFixtureSetUp]
        public void FixtureSetUp() { Assert.IsTrue(false, "fixture set-up failed"); }
    }

    [Ignore("never runs")]
    [TestFixture]
    public class IgnoredFixture
    {
        [Test]
        public void IgnoredTest() { Console.Error.WriteLine("~IgnoredTest"); }
    }
}
