/*
 * Declares serializable proxy classes holding an IControlSet of bool or float; their bodies are
 * empty, so all members come from IProxy.
 */
using UnityEngine;

namespace RaltaRix.Lugh 
{
  [System.Serializable] public class IBoolControlSetProxy : IProxy<IControlSet<bool>, IBoolControlSetProxy>
  {
    
  }

  [System.Serializable] public class IFloatControlSetProxy : IProxy<IControlSet<float>, IFloatControlSetProxy>
  {
    
  }

}
