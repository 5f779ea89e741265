/*
 * Event payload for test-run progress: assembly, fixture and test names, an optional message, and
 * the failures gathered for that scope. Most constructors set the names directly, while the
 * list-based ones can take fixture and test names from the first failure. Dispose empties and
 * drops the failure list, and only the first call has any effect.
 */
using System;
using System.Collections.Generic;

namespace LogRunner.Framework
{
    public class TestExecutionEventArgs : EventArgs, IDisposable
    {
        #region Private Variables
        /// <summary>
        /// Set by the first Dispose so later calls do nothing.
        /// </summary>
        private bool disposing = false; 
        #endregion

        #region Private Variables
        private string _message;
        private string _assemblyName = null;
        private string _testFixtureName = null;
        private string _testName = null;
        private List<FailedAssert> _failedAssertLog = null;
        #endregion

        #region Constructors
        public TestExecutionEventArgs()
        {
        }

        public TestExecutionEventArgs(string assemblyName, string testFixtureName, string testName)
        {
            AssemblyName = assemblyName;
            TestFixtureName = testFixtureName;
            TestName = testName;
        }

        public TestExecutionEventArgs(string assemblyName)
            : this(assemblyName, null, null)
        { }

        public TestExecutionEventArgs(string assemblyName, string testFixtureName)
            : this(assemblyName, testFixtureName, null)
        { }

        /// <summary>
        /// Runs the list constructor first, then overrides whatever test name it copied from the
        /// first failure.
        /// </summary>
        public TestExecutionEventArgs(string testName, List<FailedAssert> assertFailures)
            : this(assertFailures)
        {
            TestName = testName;
        }

        /// <summary>
        /// Names come from the first entry alone: first item with fixture "F" and test "T" gives
        /// those names with AssemblyName null, while an empty or null list leaves all three unset.
        /// The given list object is kept, not copied.
        /// </summary>
        public TestExecutionEventArgs(List<FailedAssert> assertFailures)
        {
            FailedAssertLog = assertFailures;
            if (FailedAssertLog != null && FailedAssertLog.Count > 0)
            {
                FailedAssert fa = FailedAssertLog[0];
                if (fa != null)
                {
                    AssemblyName = null;
                    TestFixtureName = fa.TestFixture;
                    TestName = fa.TestName;
                }
            }
        }

        public TestExecutionEventArgs(string assemblyName, string testFixtureName, string testName, List<FailedAssert> assertFailures)
            :this(assemblyName, testFixtureName, testName)
        {
            FailedAssertLog = assertFailures;
        }
        #endregion

        #region Properties
        public string AssemblyName
        {
            get { return _assemblyName; }
            set { _assemblyName = value; }
        }

        public string TestFixtureName
        {
            get { return _testFixtureName; }
            set { _testFixtureName = value; }
        }

        public string TestName
        {
            get { return _testName; }
            set { _testName = value; }
        }

        /// <summary>
        /// Created on first read when unset, so the getter never returns null, even after Dispose.
        /// </summary>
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
        #endregion

        #region Virtual Properties
        public virtual string Message
        {
            get { return _message; }
            set { _message = value; }
        } 
        #endregion

        #region IDisposable
        /// <summary>
        /// Clear empties the list object itself, so any other holder of that same list, such as a
        /// caller that passed it in, sees it emptied too.
        /// </summary>
        public void Dispose()
        {
            if (!disposing)
            {
                disposing = true;
                if (FailedAssertLog != null)
                {
                    FailedAssertLog.Clear();
                    FailedAssertLog = null;
                }
            }
        } 
        #endregion
    }
}
