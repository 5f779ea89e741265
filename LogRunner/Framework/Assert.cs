/*
 * Collects check results in shared static state. Each public check reduces to a boolean and goes
 * through the private IsTrue, which fills in defaults before PerformPostAssertActions builds an
 * AssertEventArgs stamped with the current assembly, class and method under test. A passing check
 * raises AssertSucceeded. A failing one raises AssertFailed and then appends a FailedAssert to
 * FailedAsserts. The three context properties must be set before a test's checks run, because
 * every result reads them when it is raised.
 */
using System;
using System.Reflection;
using System.Collections.Generic;

namespace LogRunner.Framework
{
    public static class Assert
    {
        #region Private Vairables
        /// <summary>
        /// Substituted wherever a check receives a null message, so results published from here
        /// never carry a null message.
        /// </summary>
        private const string NO_MESSAGE = "[No message for error]";
        /// <summary>
        /// Context for the check now running, copied into every event args and FailedAssert; a
        /// value left from an earlier test is attributed to new results until reassigned.
        /// </summary>
        private static string _classUnderTest = null;
        private static string _methodUnderTest = null;
        private static List<FailedAssert> _failedAsserts = null;
        private static string _assemblyUnderTest = null;

        private static AssertExecutedDelegate assertSucceeded;
        private static AssertExecutedDelegate assertFailed; 
        #endregion

        #region Events

        public static event AssertExecutedDelegate AssertSucceeded
        {
            add
            {
                lock (typeof(Assert))
                {
                    Assert.assertSucceeded += value;
                }
            }

            remove
            {
                lock (typeof(Assert))
                {
                    Assert.assertSucceeded -= value;
                }
            }
        }

        public static event AssertExecutedDelegate AssertFailed
        {
            add
            {
                lock (typeof(Assert))
                {
                    Assert.assertFailed += value;
                }
            }

            remove
            {
                lock (typeof(Assert))
                {
                    Assert.assertFailed -= value;
                }
            }
        }

        private static void OnAssertSucceeded(AssertEventArgs args)
        {
            if (Assert.assertSucceeded != null)
            {
                Assert.assertSucceeded(args);
            }
        }

        private static void OnAssertFailed(AssertEventArgs args)
        {
            if (Assert.assertFailed != null)
            {
                Assert.assertFailed(args);
            }
        } 
        #endregion

        #region Properties

        public static string AssemblyUnderTest
        {
            get { return _assemblyUnderTest; }
            set { _assemblyUnderTest = value; }
        }

        public static string ClassUnderTest
        {
            get { return _classUnderTest; }
            set { _classUnderTest = value; }
        }

        public static string MethodUnderTest
        {
            get { return _methodUnderTest; }
            set { _methodUnderTest = value; }
        }

        /// <summary>
        /// Created on first read, so callers always get a list; assigning null only makes the next
        /// read start a fresh, empty one.
        /// </summary>
        public static List<FailedAssert> FailedAsserts
        {
            get
            {
                if (_failedAsserts == null)
                {
                    _failedAsserts = new List<FailedAssert>();
                }
                return _failedAsserts;
            }
            set { _failedAsserts = value; }
        } 
        #endregion

        #region IsTrue

        public static void IsTrue(bool test)
        {
            IsTrue(test, null);
        }

        public static void IsTrue(bool test, string message)
        {
            // GetCurrentMethod here yields this overload's own name, so every check routed through
            // it, including both string AreEqual overloads, reports its type as IsTrue.
            IsTrue(test, message, MethodInfo.GetCurrentMethod().Name);
        }

        #region Implementation
        /// <summary>
        /// Common end point of every check: a null source name becomes empty and a null message
        /// becomes the no-message text before the result is published.
        /// </summary>
        private static void IsTrue(bool test, string message, string sourceMethod)
        {
            if (sourceMethod == null) sourceMethod = string.Empty;
            if (message == null) message = NO_MESSAGE;

            PerformPostAssertActions(sourceMethod, test, message);
        } 
        #endregion
        #endregion

        #region AreEqual
        /// <summary>
        /// Both parameters are typed string, so == compares text rather than references; two
        /// separately built "abc" strings pass.
        /// </summary>
        public static void AreEqual(String expected, String actual)
        {
            Assert.IsTrue(expected == actual);
        }

        public static void AreEqual(string expected, string actual, string message)
        {
            Assert.IsTrue(expected == actual, message);
        }

        public static void AreEqual(Object expected, Object actual)
        {
            AreEqual(expected, actual, NO_MESSAGE);
        }

        /// <summary>
        /// Two nulls return before any event or record is produced. Otherwise Equals runs on the
        /// non-null side: expected null with actual "x" gives "x".Equals(null), which fails.
        /// </summary>
        public static void AreEqual(Object expected, Object actual, string message)
        {
            if (expected == null && actual == null) return;
            if (expected != null)
            {
                IsTrue(expected.Equals(actual), message, MethodInfo.GetCurrentMethod().Name);
            }
            else
            {
                IsTrue(actual.Equals(expected), message, MethodInfo.GetCurrentMethod().Name);
            }
        }
        #endregion

        #region IsNotNull

        public static void IsNotNull(object anObject)
        {
            IsNotNull(anObject, null);
        }

        public static void IsNotNull(object anObject, string message)
        {
            IsTrue(!(anObject == null), message, MethodInfo.GetCurrentMethod().Name);
        }
        #endregion

        #region IsNull

        public static void IsNull(object anObject)
        {
            IsNull(anObject, null);
        }

        public static void IsNull(object anObject, string message)
        {
            IsTrue(anObject == null, message, MethodInfo.GetCurrentMethod().Name);
        }
        #endregion

        #region Support Functions
        /// <summary>
        /// On failure the AssertFailed handlers run before the FailedAsserts entry is added, so a
        /// handler reading FailedAsserts does not yet see this failure.
        /// </summary>
        private static void PerformPostAssertActions(string assertType, bool success, string message)
        {
            AssertEventArgs args = new AssertEventArgs(assertType, success, message, AssemblyUnderTest, ClassUnderTest, MethodUnderTest);
            if(success)
            {
                OnAssertSucceeded(args);
            }
            else
            {
                OnAssertFailed(args);
                AddTestFailureMessage(message);
            }
        }

        private static void AddTestFailureMessage(string message)
        {
            FailedAsserts.Add(new FailedAssert(AssemblyUnderTest, ClassUnderTest, MethodUnderTest, message));
        }

        /// <summary>
        /// Nothing here empties the list, so failures from earlier tests count until a caller
        /// clears or replaces FailedAsserts.
        /// </summary>
        public static bool RunWasSuccessful()
        {
            return FailedAsserts.Count == 0;
        }
        #endregion
    }
}
