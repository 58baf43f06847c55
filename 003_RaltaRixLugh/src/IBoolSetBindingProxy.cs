/*
 * Closes IProxy over ISetBinding<bool> as a serializable, non-generic class.
 */
using System;

namespace RaltaRix.Lugh
{
    [Serializable]
    public class IBoolSetBindingProxy : IProxy<ISetBinding<bool>, IBoolSetBindingProxy>
    {
        
    }
}
