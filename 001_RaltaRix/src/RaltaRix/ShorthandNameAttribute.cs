/*
 * Attribute carrying one public string, name, set by its only constructor.
 */
using System;
using UnityEngine;

namespace RaltaRix
{
    public class ShorthandNameAttribute : Attribute
    {
        public string name;

        public ShorthandNameAttribute(string name)
        {
            this.name = name;
        }
    }
}
