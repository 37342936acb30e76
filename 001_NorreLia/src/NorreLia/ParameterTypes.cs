/*
 * Enumerates parameter kinds; NONE is zero and the default, followed by eleven other kinds.
 */
namespace NorreLia {
    public enum ParameterTypes {
        NONE,
        TEXT,
        NUMBER,
        COLOR,
        DATE,
        WEEKDAY,
        MONTH,
        STATE,
        YESNO,
        FILENAME,
        POSITION,
        FONT
    }
}
