/*
 * Event payload for an exception raised while running a test, carrying the exception alongside the
 * usual assembly, fixture and test names.
 */
using System;
using LogRunner.Framework;

namespace LogRunner
{
    public class TestExecutionExceptionEventArgs:TestExecutionEventArgs
    {
        #region Private Variables

        private Exception _executionException;
        
        #endregion

        #region Constructors
        public TestExecutionExceptionEventArgs()
        {
        }

        public TestExecutionExceptionEventArgs(Exception exception)
        {
            ExecutionException = exception;            
        }

        /// <summary>
        /// Sets only the test name, leaving assembly and fixture names null.
        /// </summary>
        public TestExecutionExceptionEventArgs(Exception exception, string testName)
        {
            ExecutionException = exception;
            TestName = testName;   
        }

        public TestExecutionExceptionEventArgs(Exception exception, string assemblyName, string testFixtureName, string testName)
            :base (assemblyName, testFixtureName, testName)
        {
            ExecutionException = exception;
        }
        #endregion

        #region Properties
        public Exception ExecutionException
        {
            get { return _executionException; }
            set { _executionException = value; }
        }
        #endregion
    }
}
