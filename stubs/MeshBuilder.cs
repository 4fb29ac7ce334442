// Stand-in for the mesh builder library: builds the triangle meshes of the shapes that the plug-in draws.
using System;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf
{
    public class MeshBuilder
    {
        private readonly Point3DCollection positions = new Point3DCollection();
        private readonly Int32Collection triangleIndices = new Int32Collection();

        /// <summary>
        /// Each triangle gets three new positions of its own and no normals or texture coordinates,
        /// unlike the library's default MeshBuilder, which also generates normals and texture
        /// coordinates.
        /// </summary>
        public void AddTriangle(Point3D p0, Point3D p1, Point3D p2)
        {
            int first = positions.Count;
            positions.Add(p0);
            positions.Add(p1);
            positions.Add(p2);
            triangleIndices.Add(first);
            triangleIndices.Add(first + 1);
            triangleIndices.Add(first + 2);
        }

        /// <summary>
        /// Runs from origin along direction for length; baseDiameter at the origin, topDiameter at
        /// the far end; thetaDiv sides around the axis.
        /// </summary>
        public void AddCone(Point3D origin, Vector3D direction, double baseDiameter, double topDiameter,
            double length, bool baseCap, bool topCap, int thetaDiv)
        {
            direction.Normalize();
            Vector3D u = Vector3D.CrossProduct(direction, Math.Abs(direction.Z) < 0.9 ? new Vector3D(0, 0, 1) : new Vector3D(1, 0, 0));
            u.Normalize();
            Vector3D v = Vector3D.CrossProduct(direction, u);
            Point3D top = origin + direction * length;
            for (int i = 0; i < thetaDiv; i++)
            {
                double a0 = 2 * Math.PI * i / thetaDiv, a1 = 2 * Math.PI * (i + 1) / thetaDiv;
                Vector3D r0 = u * Math.Cos(a0) + v * Math.Sin(a0), r1 = u * Math.Cos(a1) + v * Math.Sin(a1);
                Point3D b0 = origin + r0 * baseDiameter / 2, b1 = origin + r1 * baseDiameter / 2;
                Point3D t0 = top + r0 * topDiameter / 2, t1 = top + r1 * topDiameter / 2;
                AddTriangle(b0, b1, t1);
                AddTriangle(b0, t1, t0);
                if (baseCap)
                    AddTriangle(origin, b1, b0);
                if (topCap)
                    AddTriangle(top, t0, t1);
            }
        }

        /// <summary>
        /// thetaDiv divides around the Z axis, phiDiv from pole to pole.
        /// </summary>
        public void AddSphere(Point3D center, double diameter, int thetaDiv, int phiDiv)
        {
            for (int j = 0; j < phiDiv; j++)
            {
                for (int i = 0; i < thetaDiv; i++)
                {
                    Point3D p00 = OnSphere(center, diameter, i, thetaDiv, j, phiDiv);
                    Point3D p10 = OnSphere(center, diameter, i + 1, thetaDiv, j, phiDiv);
                    Point3D p01 = OnSphere(center, diameter, i, thetaDiv, j + 1, phiDiv);
                    Point3D p11 = OnSphere(center, diameter, i + 1, thetaDiv, j + 1, phiDiv);
                    AddTriangle(p00, p01, p11);
                    AddTriangle(p00, p11, p10);
                }
            }
        }

        private static Point3D OnSphere(Point3D center, double diameter, int i, int thetaDiv, int j, int phiDiv)
        {
            double theta = 2 * Math.PI * i / thetaDiv, phi = Math.PI * j / phiDiv;
            return center + new Vector3D(Math.Cos(theta) * Math.Sin(phi), Math.Sin(theta) * Math.Sin(phi), Math.Cos(phi)) * diameter / 2;
        }

        /// <summary>
        /// The mesh carries only positions and triangle indices; the library's ToMesh would also
        /// fill Normals and TextureCoordinates from a default builder.
        /// </summary>
        public MeshGeometry3D ToMesh()
        {
            return new MeshGeometry3D { Positions = positions, TriangleIndices = triangleIndices };
        }
    }
}
