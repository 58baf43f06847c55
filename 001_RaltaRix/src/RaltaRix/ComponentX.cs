/*
 * Builds a readable identifying name for a component. Also casts its transform to RectTransform,
 * which yields null when the transform isn't one.
 */
using UnityEngine;

namespace RaltaRix
{
    public static class ComponentX
    {
        public static RectTransform rectTransform(this Component mb) => mb.transform as RectTransform;

        public static string FullName(this Component component)
        {
            var depthStack = "";
            // Each parent is prepended, giving "Root.Child.Leaf." before the trailing dot is
            // trimmed. A scene with an empty name adds no prefix, and the component's type follows
            // in parentheses.
            for (var t = component.transform; t != null; t = t.parent)
                depthStack = t.name + "." + depthStack;

            var sceneName = component.gameObject.scene.name == "" ? "" : component.gameObject.scene.name + "/";
            return sceneName + depthStack.TrimEnd('.') + $" ({component.GetType()?.ToString()})";
        }
    }
}
