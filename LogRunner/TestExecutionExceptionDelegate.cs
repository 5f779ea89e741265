/*
 * Signature for the runner's event raised when a test method throws.
 */
namespace LogRunner
{
    public delegate void TestExecutionExceptionDelegate(TestExecutionExceptionEventArgs args);
}
