/*
 * Loads test assemblies, runs their fixture classes by reflection, and records the outcome both as
 * events and as a results XML tree. Control runs from ExecuteAssemblyTests to ExecuteObjectTests
 * for each fixture, then to InvokeMethod for the setup, test and teardown methods. The start,
 * ignore and failure hooks first write to ResultsXml and then raise their event. Failing asserts
 * reach the runner through static Assert events it subscribes to when constructed, so each failure
 * is filed under whichever test case ResultsXml currently points at. Dispose removes those
 * subscriptions; WriteTestResultsXml serialises the tree once the run is over.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using LogRunner.Framework;
using System.Diagnostics;
using System.IO;
using System.Xml;

namespace LogRunner
{
    public class TestRunner : IDisposable

    {
        private const string RESULT_XMLFILE = "TestResult.xml";

        #region Private Declarations
        /// <summary>
        /// Guards Dispose so that a second call does nothing.
        /// </summary>
        bool disposing = false;
        
        private TestResultXml _resultsXml = null;
        #endregion

        #region Constructors
        public TestRunner ()
        {
            // The Assert events are static, so every undisposed runner receives failures from any
            // assert until Dispose detaches it.
            AttachAssertListeners();
        }

        public TestRunner (string[] assemblyFiles) : this()
        {
            // Load failures here raise AssemblyLoadFailed before a caller can attach a handler. A
            // bad or missing path is therefore just left out of TestAssemblies.
            foreach (string assemblyPath in assemblyFiles) {
                AddAssembly(assemblyPath);
            }
        }
        #endregion

        #region Result XML Public Properties
        public TestResultXml ResultsXml
        {
            get
            {
                // Created on first read, so after the field is set to null, as Dispose does, the
                // next read starts an empty document.
                if (_resultsXml == null)
                    _resultsXml = new TestResultXml();
                return _resultsXml;
            }
            set { _resultsXml = value; }
        }
        #endregion

        #region Result XML Writer

        /// <summary>
        /// Always writes to the fixed file name in the current working directory, replacing any
        /// earlier report. A failure while writing is raised to the caller.
        /// </summary>
        public void WriteTestResultsXml()
        {
            StreamWriter writer = null;
            try
            {
                if (File.Exists(TestRunner.RESULT_XMLFILE))
                    File.Delete(TestRunner.RESULT_XMLFILE);
                writer = new StreamWriter(TestRunner.RESULT_XMLFILE);
                WriteTestResultsXml(writer);
            }
            finally
            {
                if (writer != null)
                {
                    writer.Close();
                    writer.Dispose();
                    writer = null;
                }
            }
        }

        /// <summary>
        /// Writes the results document, the same tree that TestResult.xml gets, to any writer.
        /// </summary>
        public void WriteTestResultsXml(TextWriter writer)
        {
            // The XML writer is flushed but not closed, so the caller's TextWriter stays open and
            // remains the caller's to close.
            XmlTextWriter xmlWriter = new XmlTextWriter(writer);
            xmlWriter.Formatting = Formatting.Indented;
            // Emits the XML declaration, which the in-memory document does not contain.
            xmlWriter.WriteStartDocument();

            ResultsXml.WriteTo(xmlWriter);

            xmlWriter.WriteEndDocument();
            xmlWriter.Flush();
        }
        #endregion

        public void ExecuteAllAssemblyTests()
        {

            // Runs assemblies in the dictionary's enumeration order; each one appends its own
            // suite under the results root.
            foreach (string assemblyName in TestAssemblies.Keys)
            {
                ExecuteAssemblyTests(assemblyName);
            }
        }
        public void ExecuteAssemblyTests(string assemblyName)
        {
            // Keys are assembly full names as added by AddAssembly, not file paths.
            if (!TestAssemblies.ContainsKey(assemblyName))
                throw new ArgumentException("Assembly not defined for testing");

            Assembly curAssembly = TestAssemblies[assemblyName];
            // A null entry is skipped without raising the started or complete events.
            if (curAssembly == null) return;

            OnAssemblyTestsStarted(new TestExecutionEventArgs(assemblyName));
            // GetTypes, fixture construction and fixture setup are not guarded here, so a failure
            // in any of them propagates out before AssemblyTestsComplete is raised.
            Type[] types = curAssembly.GetTypes();

            foreach (Type curType in types)
            {


                // Inherit is false, so an attribute declared only on a base class neither makes a
                // subclass a fixture nor ignores it.
                object[] attrs = curType.GetCustomAttributes(typeof(TestFixtureAttribute), false);
                object[] attrsIgnore = curType.GetCustomAttributes(typeof(IgnoreAttribute), false);

                // check the type's attributes for a test fixture
                if (attrs.Length == 0) continue; // Not a test fixture
                // An ignored fixture is skipped with no results entry and no event.
                if (attrsIgnore.Length > 0) continue;  // Marked to be ignored.

                // Requires a public parameterless constructor; each fixture gets a fresh instance.
                object test = Activator.CreateInstance(curType);
                ExecuteObjectTests(test);
                
            }
            OnAssemblyTestsComplete(new TestExecutionEventArgs(assemblyName));
            
        }

        #region Assert Methods

        private void AttachAssertListeners()
        {
            Assert.AssertFailed += new AssertExecutedDelegate(Assert_AssertFailed);
            Assert.AssertSucceeded += new AssertExecutedDelegate(Assert_AssertSucceeded);
            
        }

        private void Assert_AssertFailed(AssertEventArgs args)
        {
            // Forwarding lets the failure be written to the current test case and then raised
            // again as this runner's own TestAssertFailed.
            OnTestAssertFailed(args);
        }

        

        private void Assert_AssertSucceeded(AssertEventArgs args)
        {
            
        }
        #endregion

        #region Event Producers
        public event TestExecutionDelegate AssemblyTestsStarted;
        public event TestExecutionDelegate AssemblyTestsComplete;
        public event TestExecutionDelegate TestFixtureStarted;
        public event TestExecutionDelegate TestFixtureComplete;
        public event TestExecutionDelegate TestFixtureIgnored;
        public event TestExecutionDelegate TestStarted;
        public event TestExecutionDelegate TestComplete;
        public event TestAssertFailureDelegate TestAssertFailed;
        public event TestExecutionExceptionDelegate TestExecutionException;
        public event AssemblyLoadFailureDelegate AssemblyLoadFailed;

        protected void OnAssemblyLoadFailed(AssemblyLoadFailureEventArgs args)
        {
            if (AssemblyLoadFailed != null)
            {
                AssemblyLoadFailed(args);
            }

        }
        protected void OnAssemblyTestsStarted(TestExecutionEventArgs args)
        {
            // Appends a new assembly suite under the root, which also makes it the current suite
            // and clears the current test.
            ResultsXml.AddTestSuite(args.AssemblyName);
            if (AssemblyTestsStarted != null)
                AssemblyTestsStarted(args);
        }
        protected void OnAssemblyTestsComplete(TestExecutionEventArgs args)
        {
            if (AssemblyTestsComplete != null)
                AssemblyTestsComplete(args);
        }
        protected void OnTestFixtureStarted(TestExecutionEventArgs args)
        {
            // Get the results node of the assembly's test suite
            // Add a new Test-Suite within it for the test fixture name
            ResultsXml.AddTestSuite(args.TestFixtureName, GetFixtureParentNode());

            if (TestFixtureStarted != null)
                TestFixtureStarted(args);
        }
        protected void OnTestFixtureComplete(TestExecutionEventArgs args)
        {
            if (TestFixtureComplete != null)
                TestFixtureComplete(args);
        }
        protected void OnTestFixtureIgnored(TestExecutionEventArgs args)
        {
            ResultsXml.AddTestSuite(args.TestFixtureName, GetFixtureParentNode());
            // Records one placeholder test case so that the ignored fixture still appears in the
            // report.
            ResultsXml.AddTestToCurrentSuite("ALL-IGNORED");
            
            if (TestFixtureIgnored != null)
                TestFixtureIgnored(args);
        }
        private XmlNode GetFixtureParentNode()
        {
            // The root's last child is the most recently added assembly suite, and its first child
            // is that suite's results element. For example, after assemblies A then B, fixture
            // suites go into B's results. The fallback applies only while the root has no child.
            XmlNode assemblySuite = ResultsXml.ResultsRootNode.LastChild;
            if (assemblySuite != null)
                return assemblySuite.FirstChild;
            return ResultsXml.CurrentTestSuite.FirstChild;
        }
        protected void OnTestStarted(TestExecutionEventArgs args)
        {
            // The test-case node exists before setup runs, so failures in setup and in the body
            // are filed under this test.
            ResultsXml.AddTestToCurrentSuite(args.TestName);

            if (TestStarted != null)
                TestStarted(args);
        }
        protected void OnTestComplete(TestExecutionEventArgs args)
        {
            if (TestComplete != null)
                TestComplete(args);
        }
        protected void OnTestAssertFailed(AssertEventArgs args)
        {

            // The XML write comes before the handlers; with no current test it records nothing,
            // but the event still fires.
            ResultsXml.AddTestAssertFailureToCurrentTest(args.Message);           
            if (TestAssertFailed != null)
                TestAssertFailed(args); 
        }
        protected void OnTestExecutionException(TestExecutionExceptionEventArgs args)
        {
            StringBuilder builder = new StringBuilder();
            int i = 0;
            Exception ex = args.ExecutionException;
            // Walks the inner-exception chain for at most 50 levels, with i checked from 0 to 49,
            // adding each message and stack trace. Reflection wraps a test's own exception in a
            // TargetInvocationException, so the useful details sit in the inner levels.
            while (ex != null && i++ < 50)
            {
                builder.AppendLine(ex.Message);
                builder.Append("--Stack Trace: ").AppendLine(ex.StackTrace);
                ex = ex.InnerException;
            }

            // Recorded as an assert failure, so the test case's success attribute becomes false.
            ResultsXml.AddTestAssertFailureToCurrentTest(builder.ToString());
            if (TestExecutionException != null)
                TestExecutionException(args);
        }
        #endregion

        private Dictionary<string, Assembly> _testAssemblies = null;
        public Dictionary<string, Assembly> TestAssemblies
        {
            get {
                if (_testAssemblies == null)
                    _testAssemblies = new Dictionary<string, Assembly>();
                return _testAssemblies; 
            }
            set { _testAssemblies = value; }
        }

        public Assembly AddAssembly(string assemblyPath)
        {
            // Null, empty or nonexistent paths return null without raising AssemblyLoadFailed.
            if (string.IsNullOrEmpty(assemblyPath))
                return null;


            if (!File.Exists(assemblyPath))
                return null;

            try
            {
                // LoadFrom resolves the assembly's own dependencies from its folder.
                assemblyPath = Path.GetFullPath(assemblyPath);
                Assembly tempAssembly = Assembly.LoadFrom(assemblyPath);
                // Keyed by full name, so adding the same assembly twice makes Add throw; the catch
                // below reports that as a load failure and returns null.
                TestAssemblies.Add(tempAssembly.FullName, tempAssembly);
                return tempAssembly;
            }
            catch (Exception ex)
            {
                // The reported path is the full path if GetFullPath succeeded; otherwise it is the
                // path as given.
                OnAssemblyLoadFailed(new AssemblyLoadFailureEventArgs(assemblyPath, ex.Message));
            }
            return null;
        }

        private List<FailedAssert> _failedAssertLog = null;
        public List<FailedAssert> FailedAssertLog
        {
            get
            {
                if (_failedAssertLog == null)
                {
                    _failedAssertLog = new List<FailedAssert>();
                    
                }
                return _failedAssertLog;
            }
            set { _failedAssertLog = value; }
        }

        public void ExecuteObjectTests (Object objectToTest)
        {
            string assemblyName = objectToTest.GetType().Assembly.FullName;
            string classUnderTest = objectToTest.GetType().FullName;
            TestClassInfo info = new TestClassInfo(objectToTest);
            // Static, so it keeps this fixture's name until the next fixture replaces it.
            LogRunner.Framework.Assert.ClassUnderTest = classUnderTest;

            OnTestFixtureStarted(new TestExecutionEventArgs(assemblyName, classUnderTest));
            // Fixture setup runs outside any try: if it throws, no tests or fixture teardown run,
            // and TestFixtureComplete is not raised.
            InvokeMethod(info.FixtureSetupMethod, info.ClassToTest);

            foreach (MethodInfo methodInfo in info.TestMethods)
            {
                try
                {
                    Debug.WriteLine(string.Format("  -Testing: {0}", methodInfo.Name));
                    Assert.MethodUnderTest = methodInfo.Name;
                    // A fresh list for each test, so TestComplete receives only this test's
                    // failures.
                    Assert.FailedAsserts = new List<FailedAssert>();
                    OnTestStarted(new TestExecutionEventArgs(assemblyName, classUnderTest, methodInfo.Name));
                    // Setup runs inside the try, so a setup failure skips both the test body and
                    // its teardown; once setup has run, teardown runs even when the body throws.
                    InvokeMethod(info.TestSetupMethod, info.ClassToTest);
                    try
                    {
                        InvokeMethod(methodInfo, info.ClassToTest);
                    }
                    finally
                    {
                        InvokeMethod(info.TestTeardownMethod, info.ClassToTest);
                    }
                }
                catch (Exception ex)
                {

                    // For exceptions thrown inside an invoked method, ex is the
                    // TargetInvocationException from Invoke, so this message is the wrapper's; the
                    // full chain goes to OnTestExecutionException.
                    Assert.FailedAsserts.Add(new FailedAssert(assemblyName, classUnderTest, methodInfo.Name, "Exception: " + ex.Message));
                    OnTestExecutionException(new TestExecutionExceptionEventArgs(ex, assemblyName, classUnderTest, methodInfo.Name));
                }
                finally
                {
                    // Runs whether the test passed, failed an assert or threw, so each test that
                    // enters the try gets a TestComplete event.
                    OnTestComplete(new TestExecutionEventArgs(assemblyName, classUnderTest, methodInfo.Name, LogRunner.Framework.Assert.FailedAsserts));
                }
            }
            // Runs only if fixture setup did not throw; exceptions from tests are caught above, so
            // they do not prevent it.
            InvokeMethod(info.FixtureTeardownMethod, info.ClassToTest);
            OnTestFixtureComplete(new TestExecutionEventArgs(assemblyName, classUnderTest));

        }

        private static void InvokeMethod(MethodInfo method, Object instance)
        {
            // A null method or instance is skipped, so optional hooks need no check where they are
            // called.
            if (method == null || instance == null)
                return;

            // Passes no arguments, so a test method with parameters makes Invoke throw
            // TargetParameterCountException, which the test loop records as an execution
            // exception.
            method.Invoke(instance, new object[] { });
        }





        #region IDisposable Members

        public void Dispose()
        {
            if (!disposing)
            {
                disposing = true;
                
                // Removing a freshly made delegate works because delegates compare equal by target
                // and method, which detaches the handlers added in the constructor.
                LogRunner.Framework.Assert.AssertFailed -= new AssertExecutedDelegate(Assert_AssertFailed);
                LogRunner.Framework.Assert.AssertSucceeded -= new AssertExecutedDelegate(Assert_AssertSucceeded);

                AssemblyTestsComplete = null;
                AssemblyTestsStarted = null;
                TestAssertFailed = null;
                TestComplete = null;
                TestExecutionException = null;
                TestFixtureComplete = null;
                TestFixtureStarted = null;
                TestStarted = null;
                
                ResultsXml = null;

            }
        }

        #endregion


    }


}
