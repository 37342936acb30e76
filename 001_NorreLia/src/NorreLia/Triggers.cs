/*
 * Enumerates trigger kinds; ALWAYS is zero, so an unset Triggers value means ALWAYS.
 */
namespace NorreLia {
    public enum Triggers {
        ALWAYS,
        BETWEEN_DATES,
        WEEKDAY,
        MONTH,
        STATE,
        TEXT_EXISTS,
        COUNT_LIMIT
    }
}
