using UnityEngine;

namespace RaltaRix
{
    public static class Guard
    {
        /// <summary>
        /// Returns false and raises the flag on the first call; every later call returns true,
        /// logging errorMsg if one is given, until Release clears the flag.
        /// </summary>
        public static bool IsRaised(ref bool flag, string errorMsg = null)
        {
            // logic is reversed here so that we don't need an earlier return;
            // also shouldn't be a problem since anything raising a flag should be able to expect it to be changed
            if (!flag)
            {
                return !(flag = true);
            }

            if (errorMsg != null)
            {
                Debug.LogError(errorMsg);
            }

            return true;
        }

        public static void Release(out bool flag)
        {
            flag = false;
        }
    }
}
