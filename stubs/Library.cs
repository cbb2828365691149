// Stand-in for the game's TaleWorlds.Library assembly: plain math and console output, no engine.
using System;

namespace TaleWorlds.Library
{
    public struct Vec3
    {
        public float x, y, z;

        public Vec3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vec3 operator +(Vec3 a, Vec3 b) => new Vec3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vec3 operator -(Vec3 a, Vec3 b) => new Vec3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vec3 operator *(Vec3 v, float f) => new Vec3(v.x * f, v.y * f, v.z * f);

        public static Vec3 CrossProduct(Vec3 a, Vec3 b) => new Vec3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

        // Scales this vector to length one and returns the length it had.
        public float Normalize()
        {
            float length = (float)Math.Sqrt(x * x + y * y + z * z);
            if (length > 0f)
            {
                this = this * (1f / length);
            }
            return length;
        }

        public override string ToString() => $"({x:0.##}, {y:0.##}, {z:0.##})";
    }

    public struct Mat3
    {
        public Vec3 s, f, u;

        public static Mat3 Identity => new Mat3 { s = new Vec3(1, 0, 0), f = new Vec3(0, 1, 0), u = new Vec3(0, 0, 1) };

        public Vec3 TransformToParent(Vec3 v) => s * v.x + f * v.y + u * v.z;

        // Rebuilds side and up at right angles around the forward axis.
        public void Orthonormalize()
        {
            f.Normalize();
            s = Vec3.CrossProduct(f, u);
            s.Normalize();
            u = Vec3.CrossProduct(s, f);
        }
    }

    public struct MatrixFrame
    {
        public Mat3 rotation;
        public Vec3 origin;

        public MatrixFrame(Mat3 rotation, Vec3 origin)
        {
            this.rotation = rotation;
            this.origin = origin;
        }

        // Puts a frame given in this frame's space into the parent's space.
        public MatrixFrame TransformToParent(MatrixFrame m)
        {
            Mat3 r = new Mat3 { s = rotation.TransformToParent(m.rotation.s), f = rotation.TransformToParent(m.rotation.f), u = rotation.TransformToParent(m.rotation.u) };
            return new MatrixFrame(r, origin + rotation.TransformToParent(m.origin));
        }
    }

    public static class MBDebug
    {
        public static void Print(string message) => Console.WriteLine(message);
    }

    public static class Debug
    {
    }
}
