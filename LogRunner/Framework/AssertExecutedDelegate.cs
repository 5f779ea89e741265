/*
 * Handler signature for the static Assert events, receiving the assert's event arguments.
 */
namespace LogRunner.Framework
{
    public delegate void AssertExecutedDelegate(AssertEventArgs args);
    
}
