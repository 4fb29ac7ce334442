/*
 * Contract through which WpfGraphics handles add models to a shared 3D layer and remove them.
 */
using System.Windows.Media;
using System.Windows.Media.Media3D;

    public interface IGeometryHolder
    {
        void Clear(WpfGraphics wpfGraphics, bool everything);
        void Add(WpfGraphics wpfGraphics, GeometryModel3D model);
        void Add(WpfGraphics wpfGraphics, MeshGeometry3D mesh, Color color);
        void Add(WpfGraphics wpfGraphics, Model3D mesh);
    }
