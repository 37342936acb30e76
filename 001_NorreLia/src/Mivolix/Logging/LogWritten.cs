/*
 * Declares a void delegate type whose handlers receive a single string of text.
 */
namespace Mivolix.Logging
{
    public delegate void LogWritten(string text);
}
