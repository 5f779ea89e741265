/*
 * Signature for the runner's TestAssertFailed event, fed by failing asserts.
 */
using LogRunner.Framework;

namespace LogRunner
{
    public delegate void TestAssertFailureDelegate(AssertEventArgs args);
}
