/*
 * Inspects a test fixture instance by reflection and records which of its public instance methods
 * are tests and which are fixture or per-test setup and teardown. Attributes are recognised by
 * simple class name, so an attribute class with the expected name qualifies whatever its namespace
 * or assembly. LoadClassToTest resets all recorded members first, so one instance can be reloaded
 * with a different object.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace LogRunner
{
    internal class TestClassInfo
    {
        #region Private Fields
        private object _classToTest;
        private List<MethodInfo> _testMethods = new List<MethodInfo>();
        #endregion

        #region Public Fields
        public MethodInfo FixtureSetupMethod = null;
        public MethodInfo FixtureTeardownMethod = null;
        public MethodInfo TestSetupMethod = null;
        public MethodInfo TestTeardownMethod = null; 
        #endregion

        #region Public Properties
        public object ClassToTest
        {
            get { return _classToTest; }
        } 
        #endregion

        #region Constructors
        public TestClassInfo()
        {
        }

        public TestClassInfo(object objectToTest)
        {
            LoadClassToTest(objectToTest);
        } 
        #endregion
                
        #region Load Class Methods
        public void LoadClassToTest(object objectToTest)
        {
            // Clearing first means a rejected object leaves this instance empty rather than still
            // holding the previous fixture's methods.
            ClearMembers();

            // A null object is rejected here too, since ConfirmIsTestFixture returns false for it.
            if (!ConfirmIsTestFixture(objectToTest))
            {
                throw new ArgumentException("Object is not a TestFixture.  Define with this attribute.");
            }
            _classToTest = objectToTest;

            if (objectToTest == null) return;

            // Populate methods
            Type asType = objectToTest.GetType();
            // With these flags GetMethods also returns public instance methods inherited from base
            // classes.
            MethodInfo[] methods = asType.GetMethods(BindingFlags.Public | BindingFlags.Instance);

            // Find methods with proper attributes and assign them to objects
            foreach (MethodInfo mi in methods)
            {
                object[] attributes = mi.GetCustomAttributes(true);
                foreach (object o in attributes)
                {
                    // A method's role is set by the first attribute in its list that has a known
                    // name, and the break keeps it from taking a second role. When several methods
                    // carry the same setup or teardown attribute, the last one enumerated
                    // overwrites the rest, while every Test method is kept.
                    string attributeType = o.GetType().Name;
                    if ("TestAttribute" == attributeType)
                    {
                        _testMethods.Add(mi);
                        break;
                    }
                    else if ("TestFixtureSetUpAttribute" == attributeType)
                    {
                        FixtureSetupMethod = mi;
                        break;
                    }
                    else if ("TestFixtureTearDownAttribute" == attributeType)
                    {
                        FixtureTeardownMethod = mi;
                        break;
                    }
                    else if ("SetUpAttribute" == attributeType)
                    {
                        TestSetupMethod = mi;
                        break;
                    }
                    else if ("TearDownAttribute" == attributeType)
                    {
                        TestTeardownMethod = mi;
                        break;
                    }
                }
            }
        }
        #endregion

        #region Support Functions
        private bool ConfirmIsTestFixture(object objectToTest)
        {
            if (objectToTest == null) return false;
            // Passing true includes inherited attributes, so a subclass of a marked fixture also
            // qualifies.
            object[] objAttributes = objectToTest.GetType().GetCustomAttributes(true);
            foreach (object o in objAttributes)
            {
                string attributeType = o.GetType().Name;
                if ("TestFixtureAttribute" == attributeType)
                {
                    return true;
                }
            }
            return false;
        }

        private void ClearMembers()
        {
            _classToTest = null;
            FixtureSetupMethod = null;
            FixtureTeardownMethod = null;
            TestSetupMethod = null;
            TestTeardownMethod = null;
            TestMethods.Clear();
        }

        public List<MethodInfo> TestMethods
        {
            get { return _testMethods; }
            set { _testMethods = value; }
        } 
        #endregion
    }
}
