/*
 * Keeps one shared 3D layer that separate WpfGraphics handles fill with models and empty again.
 * OnCreate must run first, since it builds the Model3DGroup inside a ModelVisual3D that every Add
 * and Clear works on. Each Add also records the model in the handle's own list, so Clear removes
 * only what that handle added. The first Add hooks the helper viewport's camera changes, which
 * OnCameraChanged passes on to every handle currently holding models.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Caliburn.Micro;
using HelixToolkit.Wpf;
using VisualComponents.Create3D;
using VisualComponents.UX;
using VisualComponents.UX.Input;
using VisualComponents.UX.Viewport;
using Point3D = System.Windows.Media.Media3D.Point3D;

    /// <summary>
    /// The Shared creation policy makes both exports resolve to one instance, so every handle that
    /// looks up IGeometryHolder draws into the same group.
    /// </summary>
    [Export(typeof(IManipulator))]
    [Export(typeof(IGeometryHolder))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class GeometryHolder : ManipulatorBase,IGeometryHolder

    {
        /// <summary>
        /// Lets EnsureAdded subscribe to camera changes only once, however many handles are added.
        /// </summary>
        private bool listeningToCamera;

        public void OnCameraChanged(object sender, ICamera camera)
        {
            // Iterates over a copy because a CameraMoved handler may call Add or Clear, which
            // change wpfGraphicsList, and changing a list during a foreach over it throws
            // InvalidOperationException.
            WpfGraphics[] wpfgraphicsarray = wpfGraphicsList.ToArray();
            foreach (WpfGraphics graphics in wpfgraphicsarray)
            {
                graphics.OnCameraMoved();
            }
        }

        #region Manipulator Members

        public ModelVisual3D _visualChildren;
        public Model3DGroup _visualChildrenGroup;

        List<WpfGraphics> wpfGraphicsList = new List<WpfGraphics> ();
        /// <summary>
        /// With everything false only the handle's models leave the group and its lists are
        /// emptied; with everything true its CameraMoved subscribers are also dropped and it leaves
        /// wpfGraphicsList, so it gets no camera changes until its next Add.
        /// </summary>
        public void Clear(WpfGraphics wpfGraphics, bool everything)
        {
            if (everything)
            {
                wpfGraphics.ClearCameraMoved();
                if (wpfGraphics.IsAdded)
                {
                    wpfGraphics.IsAdded = false;
                    wpfGraphicsList.Remove(wpfGraphics);
                }
            }
            // Models are removed from the group by reference, so only the instances this handle
            // added are taken out.
            if (wpfGraphics.GeometryModel3Ds != null)
                if (wpfGraphics.GeometryModel3Ds.Count > 0)
                {
                    foreach (GeometryModel3D geometrys in wpfGraphics.GeometryModel3Ds)
                    {
                        _visualChildrenGroup.Children.Remove(geometrys);
                    }
                    wpfGraphics.GeometryModel3Ds.Clear();
                }
            if (wpfGraphics.Models3Ds != null)
                if (wpfGraphics.Models3Ds.Count > 0)
                {
                    foreach (Model3D geometrys in wpfGraphics.Models3Ds)
                    {
                        _visualChildrenGroup.Children.Remove(geometrys);
                    }
                    wpfGraphics.Models3Ds.Clear();
                }
        }

        public void Add(WpfGraphics wpfGraphics, GeometryModel3D model)
        {

            EnsureAdded(wpfGraphics);
            wpfGraphics.GeometryModel3Ds.Add(model);
            this._visualChildrenGroup.Children.Add(model);
            RenderOptions.SetBitmapScalingMode(model, BitmapScalingMode.NearestNeighbor);
        }
        public void Add(WpfGraphics wpfGraphics, Model3D model)
        {

            EnsureAdded(wpfGraphics);
            wpfGraphics.Models3Ds.Add(model);
            this._visualChildrenGroup.Children.Add(model);
            RenderOptions.SetBitmapScalingMode(model, BitmapScalingMode.NearestNeighbor);
        }
        /// <summary>
        /// Wraps the mesh in a new GeometryModel3D that uses one material for both faces, so the
        /// surface is coloured from either side.
        /// </summary>
        public void Add(WpfGraphics wpfGraphics, MeshGeometry3D mesh, Color color)
        {
            EnsureAdded(wpfGraphics);

            GeometryModel3D geometryModel = new GeometryModel3D();
            geometryModel.Geometry = mesh;
            geometryModel.Material = GetMaterial(color);
            geometryModel.BackMaterial = geometryModel.Material;

            wpfGraphics.GeometryModel3Ds.Add(geometryModel);
            this._visualChildrenGroup.Children.Add(geometryModel);

            RenderOptions.SetBitmapScalingMode(geometryModel, BitmapScalingMode.NearestNeighbor);

        }

        private void EnsureAdded(WpfGraphics wpfGraphics)
        {
            if (!listeningToCamera)
            {
                listeningToCamera = true;
                // Looks up the HelperViewport inside the view of the viewport screen in order to
                // hook its CameraChanged event.
                var ivp = IoC.Get<IViewport>() as Screen;
                var helperViewport = (ivp.GetView() as FrameworkElement).FindChild<HelperViewport>();
                helperViewport.CameraChanged += OnCameraChanged;
            }
            if (!wpfGraphics.IsAdded)
            {
                wpfGraphics.IsAdded = true;
                wpfGraphicsList.Add(wpfGraphics);
            }
        }

        /// <summary>
        /// Puts a diffuse and an emissive material on the same brush; the emissive part adds the
        /// colour regardless of lighting, so unlit sides still show it.
        /// </summary>
        private static MaterialGroup GetMaterial(Color color)
        {
            MaterialGroup material = new MaterialGroup();
            SolidColorBrush brush = new SolidColorBrush(color);
            material.Children.Add(new DiffuseMaterial(brush) { });
            material.Children.Add(new EmissiveMaterial(brush) { });
            return material;
        }

        public override bool OnShow()
        {
            return true;
        }

        public override void OnPosition()
        {
        }

        public override void OnCreate()
        {
            _visualChildren = new ModelVisual3D();
            _visualChildrenGroup = new Model3DGroup();
            _visualChildren.Content = _visualChildrenGroup;
            Children.Add(_visualChildren);
            RenderOptions.SetBitmapScalingMode(_visualChildren, BitmapScalingMode.NearestNeighbor);
        }
        #endregion
    }
