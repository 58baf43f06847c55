/*
 * Declares enums naming type kinds and a type mapping target.
 */
namespace RaltaRix {
    public enum TypePatterns {
        CLASS,
        CONCRETE,
        ABSTRACT,
        STATIC,
        INTERFACE,
        ATTRIBUTE
    }
    public enum TypeMaps {
        UNITY,
    }
}
