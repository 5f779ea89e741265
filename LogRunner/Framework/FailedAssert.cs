/*
 * Holds one failed check, namely the assembly, fixture and test it ran in plus its message, and
 * renders these as text for the console report.
 */
using System;

namespace LogRunner.Framework
{
    public class FailedAssert
    {
        #region Private Fields
        private string _testName = null;
        private string _message;
        private string _testFixture = null;
        private string _assemblyName = null;
        #endregion

        #region Constructors
        public FailedAssert()
        {
        }

        /// <summary>
        /// Leaves the assembly name null.
        /// </summary>
        public FailedAssert(string testFixture, string testName, string message)
            : this(null, testFixture, testName, message)
        {
        }

        public FailedAssert(string assemblyName, string testFixture, string testName, string message)
        {
            AssemblyName = assemblyName;
            TestFixture = testFixture;
            TestName = testName;
            Message = message;
        } 
        #endregion

        public string AssemblyName
        {
            get { return _assemblyName; }
            set { _assemblyName = value; }
        }

        public string TestName
        {
            get { return _testName; }
            set { _testName = value; }
        }

        public string Message
        {
            get { return _message; }
            set { _message = value; }
        }

        public string TestFixture
        {
            get { return _testFixture; }
            set { _testFixture = value; }
        }

        /// <summary>
        /// Prints fixture, test name and message on separate tab-aligned lines ending in CRLF; the
        /// assembly name is left out, and null fields print as empty text.
        /// </summary>
        public override string ToString()
        {
            string format = "Fixture:\t{0}\r\nMethod:\t\t{1}\r\nMessage:\t{2}\r\n";
            return String.Format(format, TestFixture, TestName, Message);
        }
    }
}
