/*
 * Acts as a handle owning a set of models in the shared IGeometryHolder layer. Each Add and Clear
 * resolves the holder through IoC on first use and passes itself along, and the holder fills or
 * empties GeometryModel3Ds, Models3Ds and IsAdded. The holder calls OnCameraMoved on each
 * registered handle when the camera changes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;
using System.Windows.Media;
using Caliburn.Micro;

    public class  WpfGraphics : IWpfGraphics
    {
        public event Action   CameraMoved;
        public IGeometryHolder GeomHolder;


        public void Clear()
        {
            if (GeomHolder == null)
                GeomHolder = IoC.Get<IGeometryHolder>();
            // Clear() with no argument is the partial clear, same as Clear(false).
            GeomHolder.Clear(this, false);

        }
        public void Clear(bool everything)
        {
            if (GeomHolder == null)
                GeomHolder = IoC.Get<IGeometryHolder>();
            GeomHolder.Clear(this, everything);
        }

        public void Add(Model3D model)
        {
            if (GeomHolder == null)
                GeomHolder = IoC.Get<IGeometryHolder>();
            GeomHolder.Add(this, model);
        }
        public void Add(GeometryModel3D model)
        {
            if (GeomHolder == null)
                GeomHolder = IoC.Get<IGeometryHolder>();
            GeomHolder.Add(this, model);
        }

        /// <summary>
        /// The loop variable is typed Model3D, so every item goes to Add(Model3D) and lands in
        /// Models3Ds, even one that is a GeometryModel3D.
        /// </summary>
        public void Add(params Model3D[] models)
        {
            foreach (Model3D model in models)
            {
                Add(model);
            }
        }
        public void Add(params GeometryModel3D[] models)
        {
            foreach (GeometryModel3D model in models)
            {
                Add(model);
            }
        }
        public void Add(MeshGeometry3D mesh, Color color)
        {
            if (GeomHolder == null)
                GeomHolder = IoC.Get<IGeometryHolder>();
            GeomHolder.Add(this, mesh, color);
        }

        public void OnCameraMoved()
        {
            if (CameraMoved != null)
            {
                CameraMoved();
            }
        }
        /// <summary>
        /// Called by the holder on a full clear, so handlers must subscribe again after it.
        /// </summary>
        public void ClearCameraMoved()
        {
            CameraMoved = null;
        }
        public bool IsAdded = false;
        public List<GeometryModel3D> GeometryModel3Ds = new List<GeometryModel3D>();
        public List<Model3D> Models3Ds = new List<Model3D>();
        public WpfGraphics()
        {
        }
    }
