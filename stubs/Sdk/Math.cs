// Stand-in for the SDK's pose math: matrices to and from the tracker's float arrays (column-major, right-handed),
// position and rotation out of a matrix, placing a transform by a matrix, and the background camera's projection.
using System;
using UnityEngine;
using HIAR.SDK.Util;

namespace HIAR.SDK.Util
{
    public static class MathFunctions
    {
        public static Matrix4x4 MatrixFromFloatArray(float[] array)
        {
            var m = new Matrix4x4();
            for (int i = 0; i < 16; i++) m[i] = array[i];
            return m;
        }

        public static float[] FloatArrayFormMatirx(Matrix4x4 m)
        {
            var a = new float[16];
            for (int i = 0; i < 16; i++) a[i] = m[i];
            return a;
        }

        /// <summary>Right-handed to left-handed: the z axis flips (S * m * S with S = diag(1, 1, -1, 1)).</summary>
        public static Matrix4x4 LHMatrixFromRHMatrix(Matrix4x4 rh)
        {
            var m = rh;
            for (int i = 0; i < 4; i++) { m[2, i] = -m[2, i]; m[i, 2] = -m[i, 2]; }
            return m;
        }

        public static Vector3 PositionFromMatrix(Matrix4x4 m) { return new Vector3(m.m03, m.m13, m.m23); }

        /// <summary>The rotation of the matrix's upper 3x3, with any scale taken out of its columns.</summary>
        public static Quaternion QuaternionFromMatrix(Matrix4x4 m)
        {
            var r = new float[3, 3];
            for (int j = 0; j < 3; j++)
            {
                float len = (float)Math.Sqrt(m[0, j] * m[0, j] + m[1, j] * m[1, j] + m[2, j] * m[2, j]);
                if (len == 0) return Quaternion.identity;
                for (int i = 0; i < 3; i++) r[i, j] = m[i, j] / len;
            }
            // Solved from the largest of w, x, y, z, so the square root never nears zero.
            float t = r[0, 0] + r[1, 1] + r[2, 2], s;
            if (t > 0)
            {
                s = (float)Math.Sqrt(t + 1) * 2;
                return new Quaternion((r[2, 1] - r[1, 2]) / s, (r[0, 2] - r[2, 0]) / s, (r[1, 0] - r[0, 1]) / s, s / 4);
            }
            if (r[0, 0] > r[1, 1] && r[0, 0] > r[2, 2])
            {
                s = (float)Math.Sqrt(1 + r[0, 0] - r[1, 1] - r[2, 2]) * 2;
                return new Quaternion(s / 4, (r[0, 1] + r[1, 0]) / s, (r[0, 2] + r[2, 0]) / s, (r[2, 1] - r[1, 2]) / s);
            }
            if (r[1, 1] > r[2, 2])
            {
                s = (float)Math.Sqrt(1 + r[1, 1] - r[0, 0] - r[2, 2]) * 2;
                return new Quaternion((r[0, 1] + r[1, 0]) / s, s / 4, (r[1, 2] + r[2, 1]) / s, (r[0, 2] - r[2, 0]) / s);
            }
            s = (float)Math.Sqrt(1 + r[2, 2] - r[0, 0] - r[1, 1]) * 2;
            return new Quaternion((r[0, 2] + r[2, 0]) / s, (r[1, 2] + r[2, 1]) / s, s / 4, (r[1, 0] - r[0, 1]) / s);
        }
    }
}

namespace branerix
{
    public static class HiARMoventUtils
    {
        public static Vector3 GetPosition(Matrix4x4 m) { return MathFunctions.PositionFromMatrix(m); }

        public static Quaternion GetRotation(Matrix4x4 m) { return MathFunctions.QuaternionFromMatrix(m); }

        /// <summary>Puts the transform at the matrix's world position and rotation (its scale is left alone).</summary>
        public static void FromMatrix4x4(Transform transform, Matrix4x4 matrix)
        {
            transform.position = GetPosition(matrix);
            transform.rotation = GetRotation(matrix);
        }
    }
}

namespace HIAR.SDK.Media
{
    /// <summary>The camera picture behind the scene: a 60 degree (vertical) perspective with the screen's aspect.</summary>
    public static class BackgroundCamera
    {
        const float FovY = 60f, Near = 0.01f, Far = 1000f;

        /// <summary>The camera's projection as the tracker gives it: 16 floats, column-major.</summary>
        public static float[] originProjectMatrix
        {
            get
            {
                float f = 1f / (float)Math.Tan(FovY * Math.PI / 360.0), aspect = (float)Screen.width / Screen.height;
                var p = new float[16];
                p[0] = f / aspect;
                p[5] = f;
                p[10] = (Far + Near) / (Near - Far);
                p[11] = -1f;
                p[14] = 2f * Far * Near / (Near - Far);
                return p;
            }
        }

        /// <summary>The same projection as the engine's matrix.</summary>
        public static Matrix4x4 projectMatrix { get { return MathFunctions.MatrixFromFloatArray(originProjectMatrix); } }
    }
}
