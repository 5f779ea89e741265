/*
 * Command-line entry point that parses options and test file paths, then drives a TestRunner. When
 * the arguments are invalid it prints help; otherwise it attaches console handlers to every runner
 * event, adds each file, executes all tests and writes the XML results. Progress text goes through
 * WriteMessage to standard output or the -o file, while load and execution errors always go to
 * standard error. The parsed options live in a static property that the handlers read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Reflection;
using LogRunner.Framework;

namespace LogRunner
{
    class Program
    {
        #region Private Vars
        private static CommandLineArgs _myArgs = null;
        #endregion

        #region Properties
        public static CommandLineArgs MyArgs
        {
            get { return Program._myArgs; }
            set { Program._myArgs = value; }
        }
        #endregion

        [STAThread]
        static void Main(string[] args)
        {
            MyArgs = new CommandLineArgs(args);

            // Valid means at least one test file and no -?; otherwise only usage help is shown and
            // no tests run.
            if (!MyArgs.ArgsAreValid())
            {
                Console.Out.WriteLine(GenerateHelpString(MyArgs));
            }
            else
            {
                // Send standard output to the -o file; errors stay on standard error.
                if (MyArgs.OutputPath != null)
                {
                    // AutoFlush pushes each write straight to the file, so text already written
                    // reaches it without an explicit flush.
                    Console.SetOut(new StreamWriter(MyArgs.OutputPath) { AutoFlush = true });
                }

                // Build the test runner
                TestRunner runner = new TestRunner();

                // Attach event handlers before the test files load, so load failures are reported
                AttachRunnerEvents(runner);
                foreach (string testFile in MyArgs.TestFiles)
                {
                    runner.AddAssembly(testFile);
                }

                // Execute tests
                WriteMessage(GetExecutionHeader(MyArgs.TestFiles.ToArray()));
                runner.ExecuteAllAssemblyTests();
                WriteMessage("\n*****************************\n  Complete\n*****************************\n");

                // Write results file
                WriteTestResultsXml(runner);
            }
        }

        /// <summary>
        /// The parameterless write always runs; with -f xml results are also written to standard
        /// output, or to the -o file when one was given, since Console.Out was redirected.
        /// </summary>
        private static void WriteTestResultsXml(TestRunner runner)
        {
            runner.WriteTestResultsXml();
            if (MyArgs.OutputFormat == "xml")
            {
                runner.WriteTestResultsXml(Console.Out);
            }
        }

        /// <summary>
        /// Builds the banner with today's date in long form and one tab-indented line per assembly;
        /// two paths give two lines under Assemblies.
        /// </summary>
        private static string GetExecutionHeader(string[] assemblies)
        {
            string format = "\r\n*************************************************\r\n*  LogRunner Execution\r\n*\r\n*  Run Date: {0}\r\n*************************************************\r\nAssemblies:\r\n{1}\r\n";
            StringBuilder assemblyNames = new StringBuilder();
            foreach (string s in assemblies)
            {
                assemblyNames.AppendFormat("\t{0}\n", s);
            }
            return string.Format(format, 
                DateTime.Now.ToLongDateString(), 
                assemblyNames.ToString());
        }

        private static void AttachRunnerEvents(TestRunner runner)
        {
            runner.AssemblyLoadFailed += new AssemblyLoadFailureDelegate(runner_AssemblyLoadFailed);
            runner.AssemblyTestsStarted += new TestExecutionDelegate(runner_AssemblyTestsStarted);
            runner.AssemblyTestsComplete += new TestExecutionDelegate(runner_AssemblyTestsComplete);
            runner.TestFixtureStarted += new TestExecutionDelegate(runner_TestFixtureStarted);
            runner.TestFixtureComplete += new TestExecutionDelegate(runner_TestFixtureComplete);
            runner.TestStarted += new TestExecutionDelegate(runner_TestStarted);
            runner.TestComplete += new TestExecutionDelegate(runner_TestComplete);
            runner.TestExecutionException += new TestExecutionExceptionDelegate(runner_TestExecutionException);
        }

        static void runner_AssemblyLoadFailed(AssemblyLoadFailureEventArgs args)
        {
            WriteError(String.Format("** Assembly Load Failed **\n\tAssembly: \t{0}\n\nMessage: \t{1}",
                args.AssemblyPath, args.Message));
        }

        private static void WriteMessage(string message)
        {
            // With -f xml the output is the results document alone.
            if (MyArgs.OutputFormat != "xml")
                Console.Out.WriteLine(message);
        }

        private static void WriteError(string message)
        {
            Console.Error.WriteLine(message);
        }

        /// <summary>
        /// Writes the exception and then each inner exception on its own tab-indented line, type
        /// name first; a wrapper around an InvalidOperationException gives two lines. A null
        /// exception prints only the test name.
        /// </summary>
        private static void runner_TestExecutionException(TestExecutionExceptionEventArgs args)
        {
            Exception e = args.ExecutionException;
            StringBuilder eMessage = new StringBuilder();
            if(e != null)
            {
                eMessage.AppendFormat("{0}: {1}\n", e.GetType().FullName, e.Message);
                while (e.InnerException != null)
                {
                    e = e.InnerException;
                    eMessage.AppendFormat("\t{0}: {1}\n", e.GetType().FullName, e.Message);
                }
            }
            WriteError(String.Format("Execution Error: {0}\n{1}", args.TestName, eMessage.ToString()));
        }

        /// <summary>
        /// The log getter never returns null, so the outcome rests on the count: no entries prints
        /// SUCCESS, otherwise FAILURE followed by each FailedAssert's text.
        /// </summary>
        private static void runner_TestComplete(TestExecutionEventArgs args)
        {
            WriteMessage("\t- Test Complete: " + args.TestName);
            if (args.FailedAssertLog == null || args.FailedAssertLog.Count == 0)
            {
                WriteMessage("\tResult:\tSUCCESS");
            }
            else
            {
                WriteMessage("\tResult:\tFAILURE");
                foreach (FailedAssert fa in args.FailedAssertLog)
                {
                    WriteMessage(fa.ToString());
                }
            }
        }

        private static void runner_TestStarted(TestExecutionEventArgs args)
        {
            WriteMessage("\n\t- Start Test: " + args.TestName);
        }

        private static void runner_TestFixtureComplete(TestExecutionEventArgs args)
        {
            WriteMessage("++ Fixture Complete: " + args.TestFixtureName);
        }

        private static void runner_TestFixtureStarted(TestExecutionEventArgs args)
        {
            WriteMessage("\n++ Fixture Started: " + args.TestFixtureName);
        }

        private static void runner_AssemblyTestsComplete(TestExecutionEventArgs args)
        {
            WriteMessage("Assembly Tests Complete: " + args.AssemblyName);
        }

        private static void runner_AssemblyTestsStarted(TestExecutionEventArgs args)
        {
            WriteMessage("Assembly Tests Started: " + args.AssemblyName);
        }

        #region CommandLineArgs Class
        /// <summary>
        /// Parsed options; after parsing, OutputFormat is always either plain or xml.
        /// </summary>
        internal class CommandLineArgs
        {
            #region Public Variables
            public string OutputPath = null;
            public string OutputFormat = "plain";
            #endregion

            #region Private Variables
            
            private List<string> _testFiles = new List<string>();
            #endregion

            #region Constructors
            public CommandLineArgs()
            {
            }

            /// <summary>
            /// Scans tokens left to right. The -o and -f switches consume the following token, and
            /// every other token, including -? and any unknown switch, is added to TestFiles. For
            /// example, -f XML a.dll b.dll gives format xml and two test files. No arguments leave
            /// TestFiles empty, which ArgsAreValid rejects.
            /// </summary>
            public CommandLineArgs(string[] args)
            {
                if (args.Length == 0) return;
                for (int i = 0; i < args.Length; i++)
                {
                    switch (args[i])
                    {
                        case "-o":
                            // A trailing -o with no value leaves OutputPath null, so output stays
                            // on the console.
                            OutputPath = GetArgOptionValue(args, ref i);
                            break;
                        case "-f":
                            OutputFormat = GetArgOptionValue(args, ref i);
                            // A missing value, or anything other than xml in any letter case,
                            // falls back to plain; -f Text becomes plain.
                            if (OutputFormat == null) OutputFormat = "plain";
                            OutputFormat = OutputFormat.ToLower();
                            if (OutputFormat != "xml") OutputFormat = "plain";
                            break;                        
                        default:
                            TestFiles.Add(args[i]);
                            break;
                    }
                }
            }
            #endregion

            #region Support functions
            /// <summary>
            /// Advances the caller's index past the value so the loop does not also treat it as a
            /// test file: for -o out.txt at positions 0 and 1 it returns out.txt and leaves the
            /// index at 1. At the last position it returns null and leaves the index alone.
            /// </summary>
            private string GetArgOptionValue(string[] args, ref int optPosition)
            {
                if (optPosition+1 < args.Length)
                {
                    return args[++optPosition];
                }
                return null;
            }

            public string ToHelpString()
            {
                return " [-o <file>] [-f plain|xml] <test_fixture_file_list>\r\n\r\n-o \tOutput File name/path.  If not specifed output to std out\r\n-f \tFormat for output - xml or plain (default)\r\n-wr \tWrite XML results to file TestResult.xml\r\n-? \tDisplay help\r\n";
            }

            /// <summary>
            /// Summarises the parsed options for display; an absent output path is omitted and an
            /// empty file list shows a placeholder line.
            /// </summary>
            public override string ToString()
            {
                StringBuilder sb = new StringBuilder();

                if (OutputPath != null)
                {
                    sb.AppendLine("Output: \t" + OutputPath);
                }
                sb.Append("Format: \t");
                if (OutputFormat == "xml")
                {
                    sb.AppendLine("XML");
                }
                else
                {
                    sb.AppendLine("plain text");
                }
                sb.AppendLine("\nTest File List\n-------------------------");
                if (TestFiles.Count == 0)
                {
                    sb.AppendLine("[No Files Specified]");
                }
                else
                {
                    foreach (string s in TestFiles)
                    {
                        sb.Append("  ").AppendLine(s);
                    }
                }
                return sb.ToString();
            }

            /// <summary>
            /// Since -? lands in TestFiles like any other token, checking for it here is what turns
            /// it into a help request.
            /// </summary>
            public bool ArgsAreValid()
            {
                return TestFiles.Count > 0 && !TestFiles.Contains("-?");
            }
            #endregion

            #region Properties
            public List<string> TestFiles
            {
                get { return _testFiles; }
                set { _testFiles = value; }
            }
            #endregion
        }
        #endregion

        #region Support Functions
        private static string GenerateHelpString(CommandLineArgs argsObject)
        {
            return "\r\n\r\nUsage: LogRunner.exe " + argsObject.ToHelpString();
        }
        #endregion
    }
}
