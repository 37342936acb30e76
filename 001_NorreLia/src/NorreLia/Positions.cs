/*
 * Four positions; N_A comes first, so it is the enum's default zero value.
 */
namespace NorreLia {
    public enum Positions {
        N_A,
        TOP,
        BOTTOM,
        BACKGROUND
    }
}
