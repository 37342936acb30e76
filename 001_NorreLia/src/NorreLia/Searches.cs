/*
 * Enumerates search kinds; NONE is zero, so it is what an unset field holds.
 */
namespace NorreLia {
    public enum Searches {
        NONE,
        SEARCH_TEXT,
        SEARCH_PATTERN,
        BETWEEN
    }
}
