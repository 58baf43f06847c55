/*
 * Returns a GameObject's hierarchy path as "Root/Child/Leaf", without scene or type. Returns an
 * empty string for null or destroyed objects.
 */
using System.Text;
using UnityEngine;

namespace RaltaRix
{
    public static class GameObjectX
    {
        /// <summary>
        /// ヒエラルキー上の階層を含めた名称を返す. 使用頻度が高いものは避けること
        /// </summary>
        public static string FullName(this GameObject obj)
        {
            if (obj == null) return string.Empty;
            var sb = new StringBuilder(obj.name);
            for (var parent = obj.transform.parent; parent != null; parent = parent.parent)
            {
                // Each ancestor is inserted at the front, which shifts the builder's contents once
                // per level.
                sb.Insert(0, $"{parent.name}/");
            }
            return sb.ToString();
        }
    }
}
