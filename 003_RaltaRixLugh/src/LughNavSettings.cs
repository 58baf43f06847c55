using System;
using UnityEngine;

namespace RaltaRix.Lugh
{
    /// <summary>
    /// How a selectable is left by directional navigation: the axes searched on screen, whether the
    /// search wraps around, or the explicit targets per direction.
    /// </summary>
    [Serializable]
    public class LughNavSettings
    {
        public static LughNavSettings defaultNavigation => new LughNavSettings { mode = LughNavMode.ALL };

        public LughNavMode mode;
        public bool wrapAround;

        [SerializeField] ILughSelectableProxy _selectOnUp = new ILughSelectableProxy();
        [SerializeField] ILughSelectableProxy _selectOnDown = new ILughSelectableProxy();
        [SerializeField] ILughSelectableProxy _selectOnLeft = new ILughSelectableProxy();
        [SerializeField] ILughSelectableProxy _selectOnRight = new ILughSelectableProxy();

        public ILughSelectable selectOnUp { get => _selectOnUp.value; set => _selectOnUp.value = value; }
        public ILughSelectable selectOnDown { get => _selectOnDown.value; set => _selectOnDown.value = value; }
        public ILughSelectable selectOnLeft { get => _selectOnLeft.value; set => _selectOnLeft.value = value; }
        public ILughSelectable selectOnRight { get => _selectOnRight.value; set => _selectOnRight.value = value; }
    }
}
