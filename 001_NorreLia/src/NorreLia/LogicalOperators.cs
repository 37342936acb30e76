/*
 * Two logical operators; AND is zero and therefore the default value of the enum.
 */
namespace NorreLia {
    public enum LogicalOperators {
        AND,
        OR
    }
}
