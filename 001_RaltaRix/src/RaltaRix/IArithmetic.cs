/*
 * Declares a generic interface for comparable values with bounds, addition, subtraction and
 * ordering tests.
 */
using System;

namespace RaltaRix
{
    public interface IArithmetic<T> : IComparable<T>, IEquatable<T>
    {
        T MinValue { get; }
        T MaxValue { get; }
        T ADD (T op2);
        T SUB (T op2);
        bool LT (T op2);
        bool GT (T op2);
        bool LTE (T op2);
        bool GTE (T op2);
    }
}
