/*
 * Declares marker attributes for fixture classes and their lifecycle methods, plus Category and
 * Ignore, which can carry a name or reason string. The runner treats a class as a fixture only
 * when TestFixtureAttribute is applied directly to it, and skips it when IgnoreAttribute is also
 * applied there. AttributeUsage limits each marker to classes or methods. No attribute sets
 * AllowMultiple, so each may appear at most once per target.
 */
using System;

namespace LogRunner.Framework
{
    [AttributeUsage(AttributeTargets.Class)]
    public class TestFixtureAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public class TestFixtureSetUpAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public class TestFixtureTearDownAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public class SetUpAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public class TearDownAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public class TestAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class CategoryAttribute : Attribute
    {
        private string _name;
        public CategoryAttribute() { }
        public CategoryAttribute(string name) { Name = name; }

        public string Name { 
            get { return _name; }
            set { _name = value; }
        }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class IgnoreAttribute : Attribute 
    {
        private string _reason;
        public IgnoreAttribute() { }
        public IgnoreAttribute(string reason) { Reason = reason; }

        public string Reason
        {
            get { return _reason; }
            set { _reason = value; }
        }
    }


}
