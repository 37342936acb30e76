/*
 * Enumerates the action kinds; NONE is zero, so an unset Actions value equals NONE.
 */
namespace NorreLia {
    public enum Actions {
        NONE,
        INSERT_IMAGE,
        REPLACE_TEXT,
        COLOR_TEXT,
        HIGHLIGHT_TEXT,
        CHANGE_FONT
    }
}
