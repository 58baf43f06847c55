/*
 * Serializable holder for left, top, right and bottom margins and a Pattern value, for use in
 * inspector fields.
 */
using System;

namespace RaltaRix.Lugh
{
    [Serializable]
    public class Margins
    {
        #region Enums
        public enum Pattern
        {
            /// <summary>
            /// Unity stores enum fields by number, so these values must stay fixed.
            /// </summary>
            ALL = 0,
            VERTICAL = 1,
            HORIZONTAL = 2,
            NONE = 3
        }
        #endregion

        // Settings
        public float left;
        public float top;
        public float right;
        public float bottom;

        [Hidden] public Pattern pattern;
    }
}
