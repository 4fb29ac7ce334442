/*
 * Contract for a handle that adds coloured meshes or models to a scene, clears them, and signals
 * camera moves.
 */
using System;
using System.Windows.Media;
using System.Windows.Media.Media3D;

    public interface IWpfGraphics
    {
        event Action CameraMoved;
        void Clear();
        void Clear(bool everything);
        void Add(GeometryModel3D model);
        void Add(params Model3D[] models);
        void Add(params GeometryModel3D[] models);
        void Add(MeshGeometry3D mesh, Color color);
    }
