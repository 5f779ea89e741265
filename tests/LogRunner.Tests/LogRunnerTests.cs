/*
 * Runs LogRunner as a separate `dotnet` process, the way a user would, and checks what it prints
 * and writes. Each fact goes through StartLogRunner, which gives every run its own temporary
 * working directory and captures both output streams. The facts then match exact console text and
 * read the XML reports. TestCases turns a report into comparable "name success" strings.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml;
using Xunit;

namespace LogRunner.Tests
{
    /// <summary>
    /// Starts LogRunner as a user does, `dotnet LogRunner.dll args` in a fresh working directory,
    /// and reads what it prints and the files it writes.
    /// </summary>
    public class LogRunnerTests
    {
        /// <summary>
        /// LogRunner.dll and MyWatinSample.dll are looked for in the same build output folder as
        /// this test assembly.
        /// </summary>
        private static readonly string OutputFolder = AppContext.BaseDirectory;
        private static readonly string FixtureAssembly = typeof(SampleFixture).Assembly.Location;

        private class Run
        {
            public string WorkDir;
            public string Out;
            public string Error;
        }

        /// <summary>
        /// Each run gets a new temporary working directory, so no run can read the TestResult.xml
        /// written by another. A null httpProxy leaves the inherited environment as it is.
        /// </summary>
        private static Run StartLogRunner(string httpProxy, params string[] args)
        {
            Run run = new Run { WorkDir = Directory.CreateTempSubdirectory("logrunner").FullName };
            ProcessStartInfo start = new ProcessStartInfo("dotnet") { WorkingDirectory = run.WorkDir, RedirectStandardOutput = true, RedirectStandardError = true };
            start.ArgumentList.Add(Path.Combine(OutputFolder, "LogRunner.dll"));
            foreach (string arg in args) start.ArgumentList.Add(arg);
            if (httpProxy != null) start.Environment["http_proxy"] = httpProxy;
            using (Process process = Process.Start(start))
            {
                // Standard error is read asynchronously while standard output is read to the end.
                // Reading the two streams one after the other could stall if the child filled the
                // unread pipe's buffer.
                Task<string> error = process.StandardError.ReadToEndAsync();
                run.Out = process.StandardOutput.ReadToEnd();
                run.Error = error.Result;
                process.WaitForExit();
            }
            return run;
        }

        private static XmlDocument LoadXml(string path)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            return doc;
        }

        /// <summary>
        /// Returns one entry per test-case in document order across all suites. For example, a
        /// failing case named FailingTest gives "FailingTest false". A test-case without a name or
        /// success attribute throws.
        /// </summary>
        private static string[] TestCases(XmlDocument results)
        {
            return results.SelectNodes("//test-case").Cast<XmlNode>()
                .Select(n => n.Attributes["name"].Value + " " + n.Attributes["success"].Value).ToArray();
        }

        [Fact]
        public void RunReportsEachTestAndWritesTestResultXml()
        {
            Run run = StartLogRunner(null, FixtureAssembly);

            // Line endings are matched exactly: the header lines end in \n and the failure detail
            // lines end in \r\n.
            Assert.Contains("- Test Complete: PassingTest\n\tResult:\tSUCCESS", run.Out);
            Assert.Contains("- Test Complete: FailingTest\n\tResult:\tFAILURE\nFixture:\tLogRunner.Tests.SampleFixture\r\nMethod:\t\tFailingTest\r\nMessage:\tone is not two\r\n", run.Out);
            Assert.Contains("Execution Error: ThrowingTest\n", run.Error);
            Assert.Contains("\n\tSystem.InvalidOperationException: thrown on purpose\n", run.Error);
            Assert.DoesNotContain("Ignored", run.Out + run.Error);
            // A failed assert lets its test go on; a test that throws still gets its tear-down.
            Assert.Equal(new[] { "~FixtureSetUp", "~SetUp", "~TearDown", "~SetUp", "~AfterFailedAssert", "~TearDown", "~SetUp", "~TearDown", "~FixtureTearDown" },
                run.Error.Split('\n').Where(line => line.StartsWith("~")));

            // The default report lands in the run's working directory, not beside LogRunner.dll.
            XmlDocument report = LoadXml(Path.Combine(run.WorkDir, "TestResult.xml"));
            // The fixture's suite is nested inside a suite named by the assembly's full name.
            XmlNode fixture = report.SelectSingleNode("/test-results/test-suite[@name='" + typeof(SampleFixture).Assembly.FullName + "']/results/test-suite[@name='LogRunner.Tests.SampleFixture']");
            Assert.Equal(new[] { "PassingTest true", "FailingTest false", "ThrowingTest false" }, TestCases(report));
            Assert.Equal(3, fixture.SelectNodes("results/test-case").Count);
            Assert.Equal("one is not two", fixture.SelectSingleNode("results/test-case[@name='FailingTest']/failures/assert").InnerText);
            // The next fixture's set-up failure does not land on this fixture's last test.
            Assert.Single(fixture.SelectNodes("results/test-case[@name='ThrowingTest']/failures/assert"));
        }

        [Fact]
        public void UsageIsShownWithNoTestFileOrWithHelpSwitch()
        {
            // There are two cases: no arguments at all, and -? given alongside a valid assembly.
            // Both must print usage, start no fixture and write no report.
            foreach (string[] args in new[] { new string[0], new[] { "-?", FixtureAssembly } })
            {
                Run run = StartLogRunner(null, args);

                Assert.Contains("Usage: LogRunner.exe  [-o <file>] [-f plain|xml] <test_fixture_file_list>", run.Out);
                Assert.DoesNotContain("Fixture Started", run.Out);
                Assert.False(File.Exists(Path.Combine(run.WorkDir, "TestResult.xml")));
            }
        }

        [Fact]
        public void AssemblyThatCannotLoadIsReportedAndRunGoesOn()
        {
            // The file holds plain text, so loading it as an assembly fails.
            string badFile = Path.Combine(Directory.CreateTempSubdirectory("logrunner").FullName, "bad.dll");
            File.WriteAllText(badFile, "not an assembly");

            // The order is a bad file, a missing file, then the fixture assembly twice. The second
            // copy of the fixture assembly must not start a second run.
            Run run = StartLogRunner(null, badFile, "missing.dll", FixtureAssembly, FixtureAssembly);

            Assert.Contains("** Assembly Load Failed **\n\tAssembly: \t" + badFile + "\n", run.Error);
            // The same assembly given twice is a load failure too; a missing file is skipped silently.
            Assert.Contains("** Assembly Load Failed **\n\tAssembly: \t" + FixtureAssembly + "\n", run.Error);
            Assert.DoesNotContain("missing.dll", run.Error);
            Assert.Single(Regex.Matches(run.Out, "Assembly Tests Started"));
            // The run still reaches its end despite the earlier load failures.
            Assert.Contains("  Complete\n", run.Out);
        }

        [Fact]
        public void OutputFileInXmlFormatHoldsTheResultsDocument()
        {
            string outputFile = Path.Combine(Directory.CreateTempSubdirectory("logrunner").FullName, "out.xml");

            Run run = StartLogRunner(null, "-o", outputFile, "-f", "xml", FixtureAssembly);

            // With -o, the results go to the named file, so standard output stays empty. The file
            // must equal the default TestResult.xml.
            Assert.Equal("", run.Out);
            XmlDocument output = LoadXml(outputFile);
            Assert.Equal(new[] { "PassingTest true", "FailingTest false", "ThrowingTest false" }, TestCases(output));
            Assert.Equal(LoadXml(Path.Combine(run.WorkDir, "TestResult.xml")).OuterXml, output.OuterXml);
        }

        [Fact]
        public void MyWatinSampleRunsAgainstTheStandInSites()
        {
            // Walks up from the output folder to the first directory that contains a stubs folder.
            string root = OutputFolder;
            while (!Directory.Exists(Path.Combine(root, "stubs"))) root = Path.GetDirectoryName(root);
            ProcessStartInfo start = new ProcessStartInfo("python3") { RedirectStandardOutput = true, RedirectStandardError = true };
            start.ArgumentList.Add(Path.Combine(root, "stubs", "sites_proxy.py"));
            using (Process server = Process.Start(start))
            {
                try
                {
                    // The server's first output line is expected to end with its port after the
                    // last space, e.g. "listening on 8123" gives "8123".
                    string port = server.StandardOutput.ReadLine().Split(' ').Last();

                    // The sample's page requests reach the server through the http_proxy variable
                    // set for the child.
                    Run run = StartLogRunner("http://127.0.0.1:" + port, Path.Combine(OutputFolder, "MyWatinSample.dll"));

                    // The sample has four tests, and all four must succeed.
                    Assert.Equal(4, Regex.Matches(run.Out, "Result:\tSUCCESS").Count);
                    Assert.DoesNotContain("FAILURE", run.Out);
                    Assert.DoesNotContain("MSDN", run.Out + run.Error);
                    Assert.Equal(new[] { "EWMoviesTest true", "ChrisColeMoviesTest true", "BriteySpearsTest true", "SearchForWatinHome true" },
                        TestCases(LoadXml(Path.Combine(run.WorkDir, "TestResult.xml"))));
                }
                finally
                {
                    // Killing the server in finally keeps it from outliving a failed assertion.
                    server.Kill();
                }
            }
        }
    }
}
