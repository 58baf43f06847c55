using System;

namespace RaltaRix.Lugh
{
    /// <summary>
    /// Allows us to bind to the person choosing something
    /// in the specific tab or slot we're in.
    /// ex: choosing a spell.
    /// </summary>
    [Serializable]
    public class ISetBindingProxy : IProxy<ISetBinding, ISetBindingProxy> { }
}
