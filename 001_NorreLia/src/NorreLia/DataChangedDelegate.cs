/*
 * Declares a parameterless void delegate, so handlers learn only that something changed, not what.
 */
namespace NorreLia
{
    public delegate void DataChangedDelegate();
}
