// Stand-in for UnityEngine.Quaternion: a rotation, computed with System.Numerics.
using System;
using Numerics = System.Numerics;

namespace UnityEngine {
    public struct Quaternion {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w) {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        // The rotation that turns the z axis to forward, with its y axis as near upwards as it goes.
        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards) {
            Numerics.Vector3 z = Numerics.Vector3.Normalize(ToNumerics(forward));
            Numerics.Vector3 x = Numerics.Vector3.Normalize(Numerics.Vector3.Cross(ToNumerics(upwards), z));
            Numerics.Vector3 y = Numerics.Vector3.Cross(z, x);
            // System.Numerics matrices take row vectors, so each row is where an axis turns to.
            var basis = new Numerics.Matrix4x4(x.X, x.Y, x.Z, 0f, y.X, y.Y, y.Z, 0f, z.X, z.Y, z.Z, 0f, 0f, 0f, 0f, 1f);
            return From(Numerics.Quaternion.CreateFromRotationMatrix(basis));
        }

        public static Quaternion Slerp(Quaternion a, Quaternion b, float t) {
            return From(Numerics.Quaternion.Slerp(a.ToNumerics(), b.ToNumerics(), Math.Clamp(t, 0f, 1f)));
        }

        // Degrees about z, then x, then y, as Unity applies them.
        public static Quaternion Euler(float x, float y, float z) {
            const float radians = (float)(Math.PI / 180.0);
            return From(Numerics.Quaternion.CreateFromYawPitchRoll(y * radians, x * radians, z * radians));
        }

        // a * b turns by b first, then by a.
        public static Quaternion operator *(Quaternion a, Quaternion b) => From(a.ToNumerics() * b.ToNumerics());

        public static Vector3 operator *(Quaternion rotation, Vector3 point) {
            Numerics.Vector3 turned = Numerics.Vector3.Transform(ToNumerics(point), rotation.ToNumerics());
            return new Vector3(turned.X, turned.Y, turned.Z);
        }

        private Numerics.Quaternion ToNumerics() => new Numerics.Quaternion(x, y, z, w);
        private static Numerics.Vector3 ToNumerics(Vector3 v) => new Numerics.Vector3(v.x, v.y, v.z);
        private static Quaternion From(Numerics.Quaternion q) => new Quaternion(q.X, q.Y, q.Z, q.W);
    }
}
