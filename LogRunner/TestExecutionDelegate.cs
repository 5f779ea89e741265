/*
 * Signature shared by the runner's started, complete and ignored progress events.
 */
using LogRunner.Framework;

namespace LogRunner
{
    public delegate void TestExecutionDelegate(TestExecutionEventArgs args);
}
