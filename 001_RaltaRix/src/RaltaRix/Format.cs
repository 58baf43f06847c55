/*
 * Declares text case styles and combinable formatting option flags.
 */
using System;

namespace RaltaRix
{
    public enum Format
    {
        NONE, UPPER, LOWER, TITLE, CAMEL, PASCAL
    }
    
    [Flags]
    public enum FormatOps
    {
        NONE = 0, UP_SPACE = 0b0001, NO_SPACE = 0b0010, NO_CRLN = 0b0100,
    }
}
