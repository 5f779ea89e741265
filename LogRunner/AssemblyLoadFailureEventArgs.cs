/*
 * Carries the path and message of an assembly that failed to load, plus the handler signature for
 * that event. The runner fills both from the resolved path and the caught exception's message; the
 * default constructor leaves both null.
 */
using System;

namespace LogRunner
{
    public class AssemblyLoadFailureEventArgs : EventArgs
    {
        private string _message;
        private string _assemblyPath;

        public AssemblyLoadFailureEventArgs() { }
        public AssemblyLoadFailureEventArgs(string message) {
            Message = message;
        }
        public AssemblyLoadFailureEventArgs(string assemblyPath, string message) :this(message) {
            AssemblyPath = assemblyPath;
        }

        public string Message
        {
            get { return _message; }
            set { _message = value; }
        }
        public string AssemblyPath
        {
            get { return _assemblyPath; }
            set { _assemblyPath = value; }
        }
    }

    public delegate void AssemblyLoadFailureDelegate(AssemblyLoadFailureEventArgs args);
}
