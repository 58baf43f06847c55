/*
 * Collects GUI components and initializes them. On Awake, if fillOnAwake is set, it fills the
 * serialized list from every IGuiComponent under this object. Each time the object is enabled, it
 * calls Init on every listed component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace RaltaRix.Lugh {
    public class GuiInitializer : MonoBehaviour {
        public bool fillOnAwake = true;

        [SerializeField] IGuiComponentProxy.IList _components = new IGuiComponentProxy.IList();

        public IList<IGuiComponent> components {
            get => _components;
        }

        void Awake() {
            if (fillOnAwake) {
                components.ForceFill(GetComponentsInChildren<IGuiComponent>());
            }
        }

        void OnEnable() {
            foreach (var component in components) {
                component.Init();
            }
        }
    }
}
