/*
 * Rect helpers for UI and sprite layout: building a rect from a texture, converting pixel rects to
 * normalized UV rects, copying a rect with one field changed, and aligning a sprite-sized rect
 * inside a padded frame. Every method returns a new Rect.
 */
using UnityEngine;

namespace RaltaRix
{
    public static class RectX
    {
        public static Rect FromTexture(Texture texture, Vector2 at = default) =>
            new(at.x, at.y, texture.width, texture.height);

        /// <summary>
        /// Divides position and size by the parent size, so (32,0,16,16) in a 64×64 parent gives
        /// (0.5,0,0.25,0.25). A zero parent dimension yields infinity or NaN.
        /// </summary>
        public static Rect AsUV(this Rect rect, Vector2 parentSize)
            => new(rect.x / parentSize.x, rect.y / parentSize.y, rect.width / parentSize.x, rect.height / parentSize.y);
        public static Rect AsUV(this Rect rect, float x, float y)
            => new(rect.x / x, rect.y / y, rect.width / x, rect.height / y);

        // Updating values:
        public static Rect Offset(this Rect rect, float x, float y) => new(rect.x + x, rect.y + y, rect.width, rect.height);
        /// <summary>
        /// Moves the position and grows the size by the given amounts; a negative width or height
        /// shrinks it.
        /// </summary>
        public static Rect Offset(this Rect rect, float x, float y, float width, float height)
            => new(rect.x + x, rect.y + y, rect.width + width, rect.height + height);

        public static Rect WithX(this Rect rect, float x) => new(x, rect.y, rect.width, rect.height);
        public static Rect WithY(this Rect rect, float y) => new(rect.x, y, rect.width, rect.height);
        /// <summary>
        /// Setting xMax keeps x and changes width to xMax - x; WithYMax does the same for height.
        /// </summary>
        public static Rect WithXMax(this Rect rect, float xMax) => new(rect.x, rect.y, rect.width, rect.height) { xMax = xMax };
        public static Rect WithYMax(this Rect rect, float yMax) => new(rect.x, rect.y, rect.width, rect.height) { yMax = yMax };
        public static Rect WithW(this Rect rect, float width) => new(rect.x, rect.y, width, rect.height);
        public static Rect WithH(this Rect rect, float height) => new(rect.x, rect.y, rect.width, height);

        /// Assume rect is size of sprite and we just need position, and that this function returns a new one.
        public static Rect AnchoredTo(this Rect rect, Rect frame, SpriteAlignment alignment, float padding = 0, Vector2 iconOffset = default)
        {
            // Shrinks the frame by padding on every side, so (0,0,100,100) with padding 10 becomes
            // (10,10,80,80). The rect starts centered in it, and the checks below override y and
            // x; center alignments leave it centered.
            frame = frame.Offset(padding, padding, -padding * 2, -padding * 2);
            rect.center = frame.center;

            // Bottom alignments move the rect to the frame's yMax, which assumes y grows downward, as
            // in GUI coordinates.
            if (alignment == SpriteAlignment.BottomCenter ||
                alignment == SpriteAlignment.BottomLeft   ||
                alignment == SpriteAlignment.BottomRight

            ) rect.y = frame.yMax - rect.height;

            if (alignment == SpriteAlignment.TopCenter    ||
                alignment == SpriteAlignment.TopLeft      ||
                alignment == SpriteAlignment.TopRight
            ) rect.y = frame.y;

            if (alignment == SpriteAlignment.LeftCenter ||
                alignment == SpriteAlignment.TopLeft    ||
                alignment == SpriteAlignment.BottomLeft
            ) rect.x = frame.x;

            if (alignment == SpriteAlignment.RightCenter ||
                alignment == SpriteAlignment.TopRight    ||
                alignment == SpriteAlignment.BottomRight
            ) rect.x = frame.xMax - rect.width;
            
            // The icon offset is applied after alignment, so it can push the rect past the padded
            // frame.
            return rect.Offset(iconOffset.x, iconOffset.y);
        }
    }
}
