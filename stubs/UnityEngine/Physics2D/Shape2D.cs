// Stand-in helper for UnityEngine's 2D physics geometry (engine not available here): world-space boxes and circles.
using System;

namespace UnityEngine
{
    /// <summary>
    /// One convex piece of a collider in world space: an axis-aligned box (centre and half extents)
    /// or a circle (centre and radius). Not Unity API.
    /// </summary>
    internal struct Shape2D
    {
        public bool isCircle;
        public float cx;
        public float cy;
        public float hx;
        public float hy;
        public float r;

        public static Shape2D Box(float cx, float cy, float hx, float hy)
        {
            return new Shape2D { isCircle = false, cx = cx, cy = cy, hx = Math.Abs(hx), hy = Math.Abs(hy) };
        }

        public static Shape2D Circle(float cx, float cy, float r)
        {
            return new Shape2D { isCircle = true, cx = cx, cy = cy, r = Math.Abs(r) };
        }

        public float MinX { get { return isCircle ? cx - r : cx - hx; } }
        public float MaxX { get { return isCircle ? cx + r : cx + hx; } }
        public float MinY { get { return isCircle ? cy - r : cy - hy; } }
        public float MaxY { get { return isCircle ? cy + r : cy + hy; } }

        public Shape2D Offset(float dx, float dy)
        {
            Shape2D s = this;
            s.cx += dx;
            s.cy += dy;
            return s;
        }

        public bool Contains(float px, float py)
        {
            if (isCircle)
            {
                float dx = px - cx;
                float dy = py - cy;
                return dx * dx + dy * dy <= r * r;
            }
            return px >= cx - hx && px <= cx + hx && py >= cy - hy && py <= cy + hy;
        }
    }

    /// <summary>Distance, sweep and ray tests between <see cref="Shape2D"/>s. Not Unity API.</summary>
    internal static class Geometry2D
    {
        /// <summary>Overlaps and gaps smaller than this count as touching.</summary>
        public const float Epsilon = 1e-4f;

        /// <summary>
        /// Signed distance between a and b (negative when they overlap, by the penetration depth),
        /// the normal pointing from b towards a, and a contact point on b's surface.
        /// </summary>
        public static float Distance(Shape2D a, Shape2D b, out float nx, out float ny, out float px, out float py)
        {
            if (!a.isCircle && !b.isCircle)
            {
                return BoxBox(a, b, out nx, out ny, out px, out py);
            }
            if (a.isCircle && !b.isCircle)
            {
                return CircleBox(a, b, out nx, out ny, out px, out py);
            }
            if (!a.isCircle && b.isCircle)
            {
                // Measure from the circle's side, then turn the normal round; the point goes on b's rim.
                float d = CircleBox(b, a, out nx, out ny, out px, out py);
                nx = -nx;
                ny = -ny;
                px = b.cx - nx * b.r;
                py = b.cy - ny * b.r;
                return d;
            }
            float ddx = a.cx - b.cx;
            float ddy = a.cy - b.cy;
            float len = (float)Math.Sqrt(ddx * ddx + ddy * ddy);
            if (len > 1e-6f)
            {
                nx = ddx / len;
                ny = ddy / len;
            }
            else
            {
                nx = 0f;
                ny = 1f;
            }
            px = b.cx + nx * b.r;
            py = b.cy + ny * b.r;
            return len - a.r - b.r;
        }

        public static float Distance(Shape2D a, Shape2D b)
        {
            float nx, ny, px, py;
            return Distance(a, b, out nx, out ny, out px, out py);
        }

        static float BoxBox(Shape2D a, Shape2D b, out float nx, out float ny, out float px, out float py)
        {
            float gx = Math.Max(b.MinX - a.MaxX, a.MinX - b.MaxX);
            float gy = Math.Max(b.MinY - a.MaxY, a.MinY - b.MaxY);
            float sx = a.cx >= b.cx ? 1f : -1f;
            float sy = a.cy >= b.cy ? 1f : -1f;
            if (gx > 0f && gy > 0f)
            {
                float d = (float)Math.Sqrt(gx * gx + gy * gy);
                nx = sx * gx / d;
                ny = sy * gy / d;
                px = sx > 0f ? b.MaxX : b.MinX;
                py = sy > 0f ? b.MaxY : b.MinY;
                return d;
            }
            if (gx >= gy)
            {
                nx = sx;
                ny = 0f;
                px = sx > 0f ? b.MaxX : b.MinX;
                py = (Math.Max(a.MinY, b.MinY) + Math.Min(a.MaxY, b.MaxY)) * 0.5f;
                return gx;
            }
            nx = 0f;
            ny = sy;
            px = (Math.Max(a.MinX, b.MinX) + Math.Min(a.MaxX, b.MaxX)) * 0.5f;
            py = sy > 0f ? b.MaxY : b.MinY;
            return gy;
        }

        static float CircleBox(Shape2D c, Shape2D b, out float nx, out float ny, out float px, out float py)
        {
            float qx = Math.Clamp(c.cx, b.MinX, b.MaxX);
            float qy = Math.Clamp(c.cy, b.MinY, b.MaxY);
            float dx = c.cx - qx;
            float dy = c.cy - qy;
            float len = (float)Math.Sqrt(dx * dx + dy * dy);
            if (len > 1e-6f)
            {
                nx = dx / len;
                ny = dy / len;
                px = qx;
                py = qy;
                return len - c.r;
            }
            // Centre inside the box: leave by the nearest side.
            float left = c.cx - b.MinX;
            float right = b.MaxX - c.cx;
            float down = c.cy - b.MinY;
            float up = b.MaxY - c.cy;
            float m = Math.Min(Math.Min(left, right), Math.Min(down, up));
            nx = 0f;
            ny = 0f;
            px = c.cx;
            py = c.cy;
            if (m == up)
            {
                ny = 1f;
                py = b.MaxY;
            }
            else if (m == down)
            {
                ny = -1f;
                py = b.MinY;
            }
            else if (m == right)
            {
                nx = 1f;
                px = b.MaxX;
            }
            else
            {
                nx = -1f;
                px = b.MinX;
            }
            return -m - c.r;
        }

        /// <summary>
        /// How far a can move along one axis (0 = x, 1 = y) in the given direction (+1/-1) before it
        /// touches b. Infinity if it never does; negative if they already overlap or b lies behind.
        /// </summary>
        public static float Gap(Shape2D a, Shape2D b, int axis, float sign)
        {
            a = ToSweepFrame(a, axis, sign);
            b = ToSweepFrame(b, axis, sign);
            if (!a.isCircle && !b.isCircle)
            {
                if (a.MinY < b.MaxY - Epsilon && a.MaxY > b.MinY + Epsilon)
                {
                    return b.MinX - a.MaxX;
                }
                return float.PositiveInfinity;
            }
            if (a.isCircle && !b.isCircle)
            {
                return CircleBoxGap(a, b);
            }
            if (!a.isCircle && b.isCircle)
            {
                // The box moving towards the circle is the circle moving the other way: mirror x.
                return CircleBoxGap(Mirror(b), Mirror(a));
            }
            float dy = Math.Abs(a.cy - b.cy);
            float rr = a.r + b.r;
            if (dy >= rr - Epsilon)
            {
                return float.PositiveInfinity;
            }
            float w = (float)Math.Sqrt(rr * rr - dy * dy);
            return b.cx - w - a.cx;
        }

        static float CircleBoxGap(Shape2D c, Shape2D b)
        {
            float dy = Math.Max(0f, Math.Max(b.MinY - c.cy, c.cy - b.MaxY));
            if (dy >= c.r - Epsilon)
            {
                return float.PositiveInfinity;
            }
            float w = (float)Math.Sqrt(c.r * c.r - dy * dy);
            return b.MinX - (c.cx + w);
        }

        static Shape2D ToSweepFrame(Shape2D s, int axis, float sign)
        {
            if (axis == 1)
            {
                float t = s.cx;
                s.cx = s.cy;
                s.cy = t;
                t = s.hx;
                s.hx = s.hy;
                s.hy = t;
            }
            if (sign < 0f)
            {
                s.cx = -s.cx;
            }
            return s;
        }

        static Shape2D Mirror(Shape2D s)
        {
            s.cx = -s.cx;
            return s;
        }

        /// <summary>
        /// Ray from (ox, oy) along the unit direction (dx, dy) against a shape. Returns the distance to
        /// the first hit (0 when the ray starts inside), or -1 when there is none within maxDistance.
        /// The normal is the surface normal at the hit (the reversed direction when starting inside).
        /// </summary>
        public static float Ray(float ox, float oy, float dx, float dy, float maxDistance, Shape2D s, out float nx, out float ny)
        {
            nx = -dx;
            ny = -dy;
            if (s.Contains(ox, oy))
            {
                return 0f;
            }
            if (dx == 0f && dy == 0f)
            {
                return -1f;
            }
            float t;
            if (s.isCircle)
            {
                float fx = ox - s.cx;
                float fy = oy - s.cy;
                float b = fx * dx + fy * dy;
                float c = fx * fx + fy * fy - s.r * s.r;
                float disc = b * b - c;
                if (disc < 0f)
                {
                    return -1f;
                }
                t = -b - (float)Math.Sqrt(disc);
                if (t < 0f || t > maxDistance)
                {
                    return -1f;
                }
                nx = (ox + dx * t - s.cx) / s.r;
                ny = (oy + dy * t - s.cy) / s.r;
                return t;
            }
            float tMin = float.NegativeInfinity;
            float tMax = float.PositiveInfinity;
            float enterNx = 0f;
            float enterNy = 0f;
            if (!Slab(ox, dx, s.MinX, s.MaxX, ref tMin, ref tMax, out bool xEnters))
            {
                return -1f;
            }
            float tAfterX = tMin;
            if (!Slab(oy, dy, s.MinY, s.MaxY, ref tMin, ref tMax, out bool yEnters))
            {
                return -1f;
            }
            if (tMin > tMax || tMax < 0f)
            {
                return -1f;
            }
            t = Math.Max(tMin, 0f);
            if (t > maxDistance)
            {
                return -1f;
            }
            if (yEnters && tMin > tAfterX)
            {
                enterNy = dy > 0f ? -1f : 1f;
            }
            else
            {
                enterNx = dx > 0f ? -1f : 1f;
            }
            nx = enterNx;
            ny = enterNy;
            return t;
        }

        static bool Slab(float o, float d, float min, float max, ref float tMin, ref float tMax, out bool changedMin)
        {
            changedMin = false;
            if (Math.Abs(d) < 1e-9f)
            {
                return o >= min && o <= max;
            }
            float t1 = (min - o) / d;
            float t2 = (max - o) / d;
            if (t1 > t2)
            {
                float t = t1;
                t1 = t2;
                t2 = t;
            }
            if (t1 > tMin)
            {
                tMin = t1;
                changedMin = true;
            }
            if (t2 < tMax)
            {
                tMax = t2;
            }
            return true;
        }

        /// <summary>
        /// A box (half extents hx, hy) centred at (ox, oy) swept along the unit direction (dx, dy)
        /// against a shape: the distance travelled before it touches, 0 when it starts overlapping,
        /// -1 when it never touches within maxDistance.
        /// </summary>
        public static float BoxSweep(float ox, float oy, float hx, float hy, float dx, float dy, float maxDistance, Shape2D s)
        {
            Shape2D box = Shape2D.Box(ox, oy, hx, hy);
            if (Distance(box, s) <= Epsilon)
            {
                return 0f;
            }
            if (dx == 0f && dy == 0f)
            {
                return -1f;
            }
            float nx;
            float ny;
            if (!s.isCircle)
            {
                return Ray(ox, oy, dx, dy, maxDistance, Shape2D.Box(s.cx, s.cy, s.hx + hx, s.hy + hy), out nx, out ny);
            }
            // Box against circle: the ray from the box centre against the rounded rectangle around the circle.
            float best = -1f;
            Consider(ref best, Ray(ox, oy, dx, dy, maxDistance, Shape2D.Box(s.cx, s.cy, hx + s.r, hy), out nx, out ny));
            Consider(ref best, Ray(ox, oy, dx, dy, maxDistance, Shape2D.Box(s.cx, s.cy, hx, hy + s.r), out nx, out ny));
            for (int i = 0; i < 4; i++)
            {
                float cx = s.cx + ((i & 1) == 0 ? -hx : hx);
                float cy = s.cy + ((i & 2) == 0 ? -hy : hy);
                Consider(ref best, Ray(ox, oy, dx, dy, maxDistance, Shape2D.Circle(cx, cy, s.r), out nx, out ny));
            }
            return best;
        }

        static void Consider(ref float best, float t)
        {
            if (t >= 0f && (best < 0f || t < best))
            {
                best = t;
            }
        }
    }
}
