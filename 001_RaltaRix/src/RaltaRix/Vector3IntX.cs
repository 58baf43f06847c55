/*
 * Extension methods returning a copy of a Vector3Int with one component replaced.
 */
using UnityEngine;

namespace RaltaRix
{
    public static class Vector3IntX
    {
        public static Vector3Int WithX(this Vector3Int v, int x)
        {
            // v is a copy, so Set leaves the caller's vector unchanged.
            v.Set(x, v.y, v.z);
            return v;
        }  
        public static Vector3Int WithY(this Vector3Int v, int y)
        {
            v.Set(v.x, y, v.z);
            return v;
        }  
        public static Vector3Int WithZ(this Vector3Int v, int z)
        {
            v.Set(v.x, v.y, z);
            return v;
        }
    }
}
