using UnityEngine;
using UnityEngine.UI;

namespace Zenlevik.Ui
{
    public class RatioBarDisplay : MonoBehaviour, RaltaRix.Lugh.IDisplay<float>, RaltaRix.Lugh.IDisplay<int>
    {
        public Image bar;
        public float min = 0.0f;
        public float max = 1.0f;

        void Reset()
        {
            bar = GetComponent<Image>();
        }

        /// <summary>
        /// Data points are read as numbers and converted to float, so int bindings also pass
        /// through here. An invalid point reads 0.
        /// </summary>
        bool RaltaRix.Lugh.IField.Set(RaltaRix.Lugh.DataPoint point)
        {
            return Set(point.isValid ? System.Convert.ToSingle(point.Get()) : 0f);
        }

        public bool Set(float value)
        {
            return SetValue(value);
        }

        public bool Set(int value)
        {
            return SetValue(value);
        }

        bool SetValue(float value)
        {
            // Maps min..max linearly onto 0..1 and clamps. With min 0 and max 10, a value of 4
            // fills 0.4. min and max must differ.
            var ratio = Mathf.Clamp01((value-min)/(max-min));

            bar.fillAmount=ratio;

            return false;
        }
    }
}
