/*
 * Declares two exception types that hold only a message and pass it straight to the base Exception
 * constructor.
 */
using System;

namespace RaltaRix.Lugh.Binding {
    public class IncompatibleDataHookException: Exception {
        public IncompatibleDataHookException(string message) : base(message) {}
    }

    public class IllegalDataHookOperationException: Exception {
        public IllegalDataHookOperationException(string message) : base(message) {}
    }
}
