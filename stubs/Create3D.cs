// Stand-in for the host application's geometry API: vectors, transforms, components and their edges.
using System;
using System.Windows.Media.Media3D;

namespace VisualComponents.Create3D
{
    public struct Vector3
    {
        public double X, Y, Z, W;

        public Vector3(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
            W = 0;
        }

        /// <summary>
        /// Scales X, Y and Z to unit length; a zero vector stays as it is.
        /// </summary>
        public void Normalize()
        {
            double length = Math.Sqrt(X * X + Y * Y + Z * Z);
            if (length > 0)
            {
                X /= length;
                Y /= length;
                Z /= length;
            }
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z) { W = a.W + b.W };
        }

        public static explicit operator Point3D(Vector3 v)
        {
            return new Point3D(v.X, v.Y, v.Z);
        }

        public static explicit operator Vector3D(Vector3 v)
        {
            return new Vector3D(v.X, v.Y, v.Z);
        }

        public static explicit operator Vector3(Point3D p)
        {
            return new Vector3(p.X, p.Y, p.Z);
        }
    }

    /// <summary>
    /// A placement: a position (P) and angles in degrees (WPR) that turn about the fixed X, Y and Z
    /// axes, in that order.
    /// </summary>
    public class Matrix
    {
        private Vector3 position;
        private Vector3 angles;

        public Vector3 GetP() { return position; }
        public void SetP(Vector3 value) { position = value; }
        public Vector3 GetWPR() { return angles; }
        public void SetWPR(Vector3 value) { angles = value; }

        /// <summary>
        /// Places a point given relative to this placement: turned, then moved.
        /// </summary>
        public static Vector3 operator *(Matrix m, Vector3 v)
        {
            var rotation = new Matrix3D();
            rotation.Rotate(new Quaternion(new Vector3D(1, 0, 0), m.angles.X));
            rotation.Rotate(new Quaternion(new Vector3D(0, 1, 0), m.angles.Y));
            rotation.Rotate(new Quaternion(new Vector3D(0, 0, 1), m.angles.Z));
            return (Vector3)rotation.Transform((Point3D)v) + m.position;
        }
    }

    public interface ISimComponent
    {
        Matrix TransformationInWorld { get; }
    }

    public interface ISimNode
    {
        ISimComponent Component { get; }
    }

    /// <summary>
    /// A component in the layout, and its own node in the scene.
    /// </summary>
    public class SimComponent : ISimNode, ISimComponent
    {
        public Matrix TransformationInWorld { get; set; } = new Matrix();
        public ISimComponent Component { get { return this; } }
    }

    public interface IEdge
    {
        /// <summary>
        /// Both ends, relative to the component's origin.
        /// </summary>
        Tuple<Vector3, Vector3> Endpoints { get; }
    }

    public class Edge : IEdge
    {
        public Tuple<Vector3, Vector3> Endpoints { get; set; }
    }
}
