using System;

namespace RaltaRix
{
    public static class Watcher
    {
        // Updates the provided varibale and returns true if the values don't equal.
        // This method assumes the current variable is the last updated known state.
        // bool hasChanged = Watcher.HasChanged( ref website , "Segue.Watcher" );
        // This is a true/false as to whether the new variable is different.
        public static bool HasChanged<T>(ref T variable, T updated)
        {
            // Equals is called on the new value, and two nulls count as unchanged. Example:
            // variable 3 and updated 3 returns false, and variable stays 3.
            bool equal = updated != null ? updated.Equals(variable) : variable == null;
            variable = updated;
            return !equal;
        }
        
        // Updates the provided variable and returns true if the values don't equal.
        // This method doesn't assume the current variable is the last updated known state.
        // bool hasChanged = Watcher.HasChanged( ref posUpdated , () => transform.position );
        // This is a true/false as to whether the new variable is different.
        public static bool HasChanged<T>(ref T variable, Func<T> evaluator)
        {
            T updated = evaluator();
            // Here Equals is called on the old value, so a type with a non-symmetric Equals can
            // answer differently from the other overload. The evaluator runs exactly once.
            bool equal = variable?.Equals(updated) ?? updated == null;
            variable = updated;
            return !equal; 
        }
    }
}
