using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace RaltaRix
{
    public static class TransformX
    {
        public static Quaternion InverseTransformRotation(this Transform transform, Quaternion worldRotation)
            => Quaternion.Inverse(transform.rotation) * worldRotation;

        /// <summary>
        /// Instantiates a blank GameObject as a child of the given Transform.
        /// </summary>
        /// <param name="root">The parent Transform.</param>
        /// <param name="name">If specified, the name to assign to the new child.</param>
        /// <param name="dummyName">If specified, the name of a child of this transform to instantiate the prefab as.</param>
        public static GameObject InstantiateChild(this Transform root, string name = null, string dummyName = null)
        {
            // dummyName is looked up with Transform.Find among children of root; a missing one
            // throws.
            var dummyRoot = dummyName == null ? root : root.Find(dummyName);
            if (dummyRoot == null)
                throw new ArgumentException($"Child '{dummyName}' not found.");

            var go = new GameObject();
            var tr = go.transform;
            // Parenting with the parent property keeps world space, so local position and rotation
            // are reset after.
            tr.parent = dummyRoot;
            tr.localPosition = Vector3.zero;
            tr.localRotation = Quaternion.identity;
            if (name != null) go.name = name;
                
            return go;
        }
        /// <summary>
        /// Instantiates a prefab as a child of the given Transform.
        /// </summary>
        /// <param name="root">The parent Transform.</param>
        /// <param name="prefab">The prefab to instantiate.</param>
        /// <param name="pivot">The local position and rotation to give the child.</param>
        /// <param name="name">If specified, the name to assign to the new child.</param>
        /// <param name="dummyName">If specified, the name of a child of this transform to instantiate the prefab as.</param>
        public static Component InstantiateChild(this Transform root, Component prefab, Pivot pivot, string name = null, string dummyName = null)
        {
            if (root == null) throw new NullReferenceException();
            if (prefab == null) throw new ArgumentException("The prefab you want to instantiate is null.");
            
            var dummyRoot = dummyName == null ? root : root.Find(dummyName);
            if (dummyRoot == null) throw new ArgumentException($"Child '{dummyName}' not found.");

            var instance = UnityEngine.Object.Instantiate(prefab);
            var iTransform = instance.transform;
            // Keeps world position for plain transforms but not for UI ones, so RectTransforms
            // keep their layout values.
            iTransform.SetParent(dummyRoot, dummyRoot.transform as RectTransform == null);
            iTransform.localPosition = pivot.position;
            iTransform.localRotation = pivot.rotation;
            if (name != null) instance.name = name;
            
            return instance;
        }

        /// <inheritdoc cref="InstantiateChild(Transform, Component, Pivot, string, string)"/>
        public static Component InstantiateChild(this Transform root, Component prefab, string name = null, string dummyName = null)
            => InstantiateChild(root, prefab, Pivot.identity, name, dummyName);

        /// <inheritdoc cref="InstantiateChild(Transform,Component,Pivot,string,string)"/>
        public static GameObject InstantiateChild(this Transform root, GameObject prefab, Pivot pivot, string name = null, string dummyName = null)
            => root.InstantiateChild(prefab.transform, pivot, name, dummyName)?.gameObject;

        /// <inheritdoc cref="InstantiateChild(Transform,Component,string,string)"/>
        public static GameObject InstantiateChild(this Transform root, GameObject prefab, string name = null, string dummyName = null)
            => root.InstantiateChild(prefab.transform, name, dummyName)?.gameObject;

        /// <summary>
        /// Pins a child Component to its parent. Resets spatial transformations.
        /// </summary>
        /// <param name="root"></param>
        /// <param name="child">A component on the child GameObject. This is a convenience type to avoid using GetComponent.</param>
        /// <param name="dummyName">If specified, the name of a child of this transform to attach the component to.</param>
        public static Component Attach(this Transform root, Component child, string dummyName = null)
        {
            var dummyRoot = dummyName == null ? root : root.Find(dummyName);
            if (dummyRoot == null) throw new ArgumentException($"Child '{dummyName}' not found.");

            // Same rule as InstantiateChild: world position kept only for non-UI parents.
            child.transform.SetParent(dummyRoot, dummyRoot.transform as RectTransform == null);
            child.transform.localPosition = Vector3.zero;
            child.transform.localRotation = Quaternion.identity;
            return child;
        }
        /// <summary>
        /// Pins a child GameObject to its parent. Resets spatial transformations.
        /// </summary>
        /// <param name="root"></param>
        /// <param name="child">The child GameObject.</param>
        /// <param name="dummyName">If specified, the name fo a child of this transform to attach the GameObject to.</param>
        /// <returns></returns>
        public static GameObject Attach(this Transform root, GameObject child, string dummyName = null)
        {
            root.Attach(child.transform, dummyName);
            return child;
        }

        /// <summary>
        /// Find a specific component of a child of the given component.
        /// </summary>
        public static TComponent Find<TComponent>(this Transform t, string name)
            where TComponent : Component
        {
            var tr = t.Find(name);
            // Null when the child is missing or lacks the component.
            return tr ? tr.GetComponent<TComponent>() : null;
        }

        /// <summary>
        /// Find all children with a specific name, even under other children.
        /// </summary>
        public static IEnumerable<Transform> FindAll(this Transform t, string name)
        {
            // Depth first; a match is yielded before its own descendants.
            foreach (Transform child in t)
            {
                if (child.name == name) yield return child;

                foreach (Transform c in child.FindAll(name)) yield return c;
            }
        }

        /// <summary>
        /// Copy a Transform.
        /// </summary>
        public static void Copy(this Transform t, Transform transform)
        {
            // SetParent keeps world position by default, and the world values are copied again
            // after it anyway.
            t.SetParent(transform.parent);
            t.position = transform.position;
            t.rotation = transform.rotation;
            t.localScale = transform.localScale;
        }

        /// <summary>
        /// Replace a Transform with another Transform, deleting the old one.
        /// </summary>
        public static void ReplaceWith(this Transform t, Transform replacement)
        {
            // The replacement takes t's place and world pose, then t's object is destroyed at the
            // end of the frame.
            Copy(replacement, t);
            UnityEngine.Object.Destroy(t.gameObject);
        }

        /// <summary>
        /// Get all the parents of a Transform, in descending order (root to parent).
        /// </summary>
        public static Transform[] GetHierarchy(this Transform t)
        {
            var depth = 0;
            var tr = t;

            // First pass counts ancestors so the array is sized exactly.
            while (tr.parent != null)
            {
                tr = tr.parent;
                depth++;
            }

            var hierarchy = new Transform[depth];
            tr = t;

            while (depth-- > 0) tr = hierarchy[depth] = tr.parent;

            return hierarchy;
        }
        
        /// <summary>
        /// Get all the parents of a Transform, in descending order (root to parent).
        /// </summary>
        public static int GetHierarchyNA(this Transform t, Transform[] results)
        {
            var depth = 0;
            var tr = t;

            while (tr.parent != null)
            {
                tr = tr.parent;
                depth++;
            }

            // Holds at most results.Length entries; the nearest ancestors are kept when cut short.
            depth = Mathf.Min(depth, results.Length);
            tr = t;

            for(int i = depth-1; i >= 0; i--)
                tr = results[i] = tr.parent;
        
            return depth;
        }

        /// <summary>
        /// Find the lowest shared parent of the given Transforms.
        /// </summary>
        public static Transform FindCommonRoot(params Transform[] transforms)
        {
            if (transforms.Length == 0) return null;

            if (transforms.Length == 1) return transforms[0];

            // Intersect keeps the order of the first hierarchy, so the last common entry is the
            // deepest shared parent. A single transform is returned as its own root.
            IEnumerable<Transform> hierarchy = transforms[0].transform.GetHierarchy();

            foreach (var transform in transforms)
                hierarchy = hierarchy.Intersect(transform.GetHierarchy());

            // Null when the transforms share no ancestor.
            return hierarchy.ToArray().LastOrDefault();
        }

        /// <summary>
        /// Checks if the distance between two Transforms is closer than a given distance. Faster than normal distance.
        /// </summary>
        public static bool CloserThan(this Transform transformA, Transform transformB, float distance)
            => Vector3.SqrMagnitude(transformA.position - transformB.position) < (distance * distance);
        /// <summary>
        /// Checks if the distance between a Transform and a point is closer than a given distance. Faster than normal distance.
        /// </summary>
        public static bool CloserThan(this Transform transformA, Vector3 pointB, float distance)
            => Vector3.SqrMagnitude(transformA.position - pointB) < (distance * distance);

        /// <summary>
        /// Checks if the distance between two Transforms is further than a given distance. Faster than normal distance.
        /// </summary>
        public static bool FurtherThan(this Transform transformA, Transform transformB, float distance)
            => Vector3.SqrMagnitude(transformA.position - transformB.position) > (distance * distance);
        /// <summary>
        /// Checks if the distance between a Transform and a point is further than a given distance. Faster than normal distance.
        /// </summary>
        public static bool FurtherThan(this Transform transformA, Vector3 pointB, float distance)
            => Vector3.SqrMagnitude(transformA.position - pointB) > (distance * distance);

        // ----- Matrix4x4
        //

        /// <summary>
        /// Creates a Matrix4x4 from XSTL without skewing.
        /// </summary>
        public static Matrix4x4 ToWorldTRS(this Transform transform)
            => Matrix4x4.TRS(transform.position, transform.rotation, transform.lossyScale);
        public static Matrix4x4 ToLocalTRS(this Transform transform)
            => Matrix4x4.TRS(transform.localPosition, transform.localRotation, transform.localScale);

        public enum ScalePolicy
        {
            IGNORE,
            UNROTATED,
            LOSSY
        }

        public static void FromTRS(this Transform transform, Matrix4x4 trs, ScalePolicy scalePolicy = ScalePolicy.IGNORE)
        {
            // Translation is the image of the origin.
            transform.position = trs.MultiplyPoint3x4(Vector3.zero);
            transform.rotation = trs.rotation;
            switch(scalePolicy)
            {
                case ScalePolicy.IGNORE:
                    break;
                case ScalePolicy.UNROTATED:
                    // Scale is reset first so worldToLocalMatrix reflects only the parent chain.
                    transform.localScale = Vector3.one;

                    var inverseFinder = transform.worldToLocalMatrix;
                    // Clearing the translation column makes MultiplyPoint apply only rotation and
                    // scale.
                    inverseFinder.SetColumn(3, new Vector4(0f, 0f, 0f, 1f));
                    
                    transform.localScale = inverseFinder.MultiplyPoint(trs.lossyScale);
                break;
                case ScalePolicy.LOSSY:
                    transform.localScale = Vector3.one;

                    var preNormaliseInv = transform.worldToLocalMatrix;
                    // Column lengths keep parent scale per axis and drop rotation, so local scale
                    // divides out parent scale without mixing axes.
                    preNormaliseInv.SetColumn(0, new Vector4(preNormaliseInv.GetColumn(0).magnitude, 0f));
                    preNormaliseInv.SetColumn(1, new Vector4(0f, preNormaliseInv.GetColumn(1).magnitude));
                    preNormaliseInv.SetColumn(2, new Vector4(0f, 0f, preNormaliseInv.GetColumn(2).magnitude));
                    preNormaliseInv.SetColumn(3, new Vector4(0f, 0f, 0f, 1f));

                    transform.localScale = preNormaliseInv.MultiplyPoint(trs.lossyScale);

                break;
            }
        }

        // ----- Utility functions
        //

        public static void DestroyChildren(this Transform transform)
        {
            // Iterates backward so indices stay valid; Destroy is deferred, so childCount drops
            // only at frame end.
            for(var i = transform.childCount-1; i >=0; i--)
                GameObject.Destroy(transform.GetChild(i).gameObject);
        }
    }

}
