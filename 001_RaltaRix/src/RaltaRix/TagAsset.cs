/*
 * Empty ScriptableObject type whose asset instances carry no data of their own.
 */
using UnityEngine;

namespace RaltaRix
{
    public class TagAsset : ScriptableObject
    {
    }
}
