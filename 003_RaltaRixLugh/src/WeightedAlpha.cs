/*
 * Maps a weight through curve onto the CanvasGroup's alpha; the default curve passes it through
 * unchanged.
 */
using UnityEngine;

namespace RaltaRix.Lugh
{
	public class WeightedAlpha : MonoBehaviour, IWeightedWidget {
		public CanvasGroup group;
		public float weight {
			set => group.alpha = curve.Evaluate(value);
		}

		public AnimationCurve curve = AnimationCurve.Linear(0, 0, 1, 1);
	}
}
