/*
 * Shows or hides the visuals according to whether the active control scheme intersects
 * controlSchemes. It checks once on enable and again on each context broadcast it accepts.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RaltaRix.Lugh
{
	public class ContextHint : MonoBehaviour, ILughEventHandler<LughContextBroadcast> {
		public MultiTag controlSchemes = new MultiTag();
		public List<GameObject> visuals;

		bool isShortcutOn;
		
		protected void OnEnable()
		{
			LughSystem.Subscribe<LughContextBroadcast>(this);
			// Applies the current scheme at once; with no relevant system, null is passed as the
			// scheme.
			UpdateState(LughSystem.GetRelevant(gameObject)?.activeScheme);
		}

		protected void OnDisable()
		{
			LughSystem.UnsubscribeAll(this);
		}

		bool ILughEventHandler<LughContextBroadcast>.Handle(LughContextBroadcast eventData) {
			var zone = gameObject.GetActorZone();
			// An object inside an actor zone ignores broadcasts from systems whose actor is not in
			// that zone; an object outside any zone accepts all of them.
			if (!(zone == null || zone.actors[eventData.system.actor])) {
				return false;
			}
			UpdateState(eventData.scheme);
			return true;
		}

		private bool UpdateState(IAssetSelection scheme) {
			var isOn = controlSchemes.Intersects(scheme);
			visuals.ForEach(v => {
				v.gameObject.SetActive(isOn);
			});
			return false;
		}

		bool ILughEventHandler<LughContextBroadcast>.enabled => enabled;
	}
}
