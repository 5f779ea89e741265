/*
 * Describes the outcome of one check: its type, whether it passed, and its message. When a failure
 * is built with full context, it also gets a FailedAssert record that is placed in the inherited
 * FailedAssertLog.
 */
namespace LogRunner.Framework
{
    public class AssertEventArgs:TestExecutionEventArgs
    {
        #region Private Variables
        private string _assertType = null;
        private bool _success = true;
        private FailedAssert _assertFailure = null;
        #endregion

        #region Constructors
        public AssertEventArgs()
        {
        }

        /// <summary>
        /// A supplied FailedAssert means a failed check, so its failure is attached and logged.
        /// </summary>
        public AssertEventArgs(string assertType, FailedAssert assertFailure)
            :this (assertType, false, assertFailure.Message, assertFailure.AssemblyName, assertFailure.TestFixture, assertFailure.TestName)
        {
        }        

        /// <summary>
        /// Sets no assembly, fixture or test name and creates no FailedAssert even when success is
        /// false, so the log stays empty and Message returns exactly the value given.
        /// </summary>
        public AssertEventArgs(string assertType, bool success, string message)
        {
            _assertType = assertType;
            _success = success;
            Message = message;
        }

        public AssertEventArgs(string assertType, bool success, string message, string assemblyName, string testFixtureName, string testName)
            :base(assemblyName, testFixtureName, testName)
        {
            _assertType = assertType;
            _success = success;
            Message = message;
            // Only failures get a record; a passing check leaves AssertFailure null and the log
            // empty.
            if (!success)
            {
                AssertFailure = new FailedAssert(assemblyName, testFixtureName, testName, message);
                FailedAssertLog.Add(AssertFailure);
            }
        }
        #endregion

        #region Properties
        public string AssertType
        {
            get { return _assertType; }
            set { _assertType = value; }
        }

        public bool Success
        {
            get { return _success; }
            set { _success = value; }
        }

        public FailedAssert AssertFailure
        {
            get { return _assertFailure; }
            set { _assertFailure = value; }
        }
        #endregion

        #region Overridden Properties
        /// <summary>
        /// Once a failure has a record, Message is read from AssertFailure, so assigning Message
        /// afterwards changes only the base value and reading it still returns the record's
        /// message.
        /// </summary>
        public override string Message
        {
            get
            {
                if (Success || AssertFailure == null)
                {
                    return base.Message;
                }
                return this.AssertFailure.Message;
            }
            set
            {
                base.Message = value;
            }
        } 
        #endregion
    }
}
