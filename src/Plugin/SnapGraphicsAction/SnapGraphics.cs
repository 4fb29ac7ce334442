using Caliburn.Micro;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;
using VisualComponents.Create3D;
using VisualComponents.UX.Shared;
using VisualComponents.UX.Viewport;
using VisualComponents.UX.Input;
using Vector3 = VisualComponents.Create3D.Vector3;
using Matrix = VisualComponents.Create3D.Matrix;
using VisualComponents.UX;
using System.Diagnostics.CodeAnalysis;

namespace Plugin.SnapGraphicsAction
{
    [Export(typeof(IActionItem))]
    [Export(typeof(IPlugin))]
    public partial class SnapGraphics : ActionItem,  IPlugin,
         IHandle<SnapResultMessage>, IHandle<RequestActionAbortMessage>
    {
        /// <summary>
        /// Source of the SnapResult read by the mouse-move, snap and drawing methods; only the
        /// abort handler checks it for null.
        /// </summary>
        private SnapAction _snap;
        /// <summary>
        /// World placements of the edge endpoints picked so far, two per edge snap;
        /// GenerateOtherObjects draws a sphere at each.
        /// </summary>
        private List<Matrix> _recorded_positions;
        /// <summary>
        /// Result of the last edge snap, checked for a visual object and component before anything
        /// is drawn for it.
        /// </summary>
        private SnapResult _last_result;
        private IEventAggregator _eventAggregator;
        private IWindow3D _window;
        private IApplication _app;
        private List<ILayoutSchemaPropertyList> _Schemas;
        private ILayoutSchemaPropertyList _schema;


        public bool CanExecute
        {
            get { return _canExecute; }
            set
            {
                if (_canExecute != value)
                {
                    _canExecute = value;
                    NotifyOfPropertyChange(() => CanExecute);
                }
            }
        }

        private bool _canExecute;
        /// <summary>
        /// A change calls Start with the new state before the notification is raised, so setting
        /// IsChecked to false, as the abort handler does, also passes false to Start.
        /// </summary>
        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                if (value != _isChecked)
                {
                    _isChecked = value;
                    Start(_isChecked);
                    NotifyOfPropertyChange(() => IsChecked);
                }
            }
        }
        private bool _isChecked;

        /// <summary>
        /// Two separate handles, so the hover arrow and the markers left after snapping can be
        /// cleared independently in the shared layer.
        /// </summary>
        private IWpfGraphics _snappingGraphics = new WpfGraphics(); 
        private IWpfGraphics _snapCompletedGraphics = new WpfGraphics();

        /// <summary>
        /// The first argument, Snap3DGraphics, is the text that registerActionItem later looks up
        /// in the command registry.
        /// </summary>
        public SnapGraphics() : base("Snap3DGraphics", "Pick Edge", "", null, "ToggleButton", false, false)
        {
        }

        /// <summary>
        /// Success redraws the completed graphics from scratch: a full clear removes the cones and
        /// triangles drawn while snapping, then GenerateOtherObjects puts a lime sphere at every
        /// recorded position. Cancelling removes both sets and forgets the positions.
        /// </summary>
        void _snap_Completed(object sender, Caliburn.Micro.ResultCompletionEventArgs e)
        {
            if (!e.WasCancelled)
            {
                _snapCompletedGraphics.Clear(true);
                GenerateOtherObjects();
            }
            if (e.WasCancelled)
            {
                _snapCompletedGraphics.Clear(true);
                _snappingGraphics.Clear(true);
                if (_recorded_positions != null)
                    _recorded_positions.Clear();
            }
           
            // A render is requested in both cases so the viewport shows the removed or added
            // models.
            IoC.Get<IRenderService>().RequestRender();
        }
      



        /// <summary>
        /// Acts only while a snap action exists; the completed graphics end fully cleared and
        /// unregistered, while the hover arrow handle only loses its models.
        /// </summary>
        public Task HandleAsync(RequestActionAbortMessage message, CancellationToken cancellationToken)
        {
            if (_snap != null)
            {               
                IsChecked = false;
                _snapCompletedGraphics.Clear();
                _snapCompletedGraphics.Clear(true);
                _snappingGraphics.Clear();
                if (_recorded_positions != null)
                    _recorded_positions.Clear();
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Redraws the hover arrow only when the cursor is over an object with a surface position;
        /// otherwise the arrow is removed.
        /// </summary>
        void _snap_ContinuousResultMouseMove(object sender, Caliburn.Micro.ResultCompletionEventArgs e)

        {
            if (_snap.SnapResult.VisualObject != null)

            {
                
        
                if (_snap.SnapResult.SurfacePosition.HasValue)
                {
                    _surfaceNormal = _snap.SnapResult.SurfacePosition.Value;
                    _surfaceNormal.Normalize();
                    _snappingGraphics.Clear();
                    VisualizeEdgeNormalsWith3DGraphics();
                }
            }
            else

            {
                _snappingGraphics.Clear();
            }
        }

        /// <summary>
        /// Redraws the arrow because its size comes from the pixel size at the snap position, which
        /// is read again for the current view.
        /// </summary>
        public void OnCameraMoved()
        {
            VisualizeEdgeNormalsWith3DGraphics();
        }

        private void VisualizeEdgeNormalsWith3DGraphics()
        {
            //Clear graphics before each new visitation


            _snappingGraphics.Clear(false);
            Vector3 position = _snap.SnapResult.Position;
            if (_snap.SnapResult.SurfaceNormal.HasValue)
            {

                _surfaceNormal = _snap.SnapResult.SurfaceNormal.Value;
                // Normalizing keeps the normal a pure direction, so only the pixel-based length
                // sets how long the arrow is.
                _surfaceNormal.Normalize();

                var origin = (Point3D)position;
                var normal = (System.Windows.Media.Media3D.Vector3D)_surfaceNormal;
                
                var builder = new MeshBuilder();
                // All sizes scale with this pixel size: with a pixel size of 0.5 the cone starts
                // at 0.05 at the snap point, widens to 2 and is 30 long.
                var pxSize = _app.ActiveWindow.GetProjectedPointPixelSize(position);
                var baseDiameter = 0.1 * pxSize;

                //Sets arrow size separately
                var headDiameter = 4 * pxSize;
                var lenght = 60 * pxSize;

                builder.AddCone(origin, normal, baseDiameter, headDiameter, lenght, true, true, 8);
                _snappingGraphics.Add(builder.ToMesh(), Colors.White);
                
                
            }

        }
       

        

        /// <summary>
        /// Only edge-type snaps are recorded; a snap of another type removes the hover arrow, and a
        /// snap with no result ends the action and unchecks the button.
        /// </summary>
        public void OnSnap(object sender, Caliburn.Micro.ResultCompletionEventArgs e)
        {
            if (_snap.SnapResult.HasResult)
            {

                if (_snap.SnapResult.SnapType == SnapType.EdgePoint || _snap.SnapResult.SnapType == SnapType.FramedEdge || _snap.SnapResult.SnapType == SnapType.Edge || _snap.SnapResult.SnapType == SnapType.EdgeMidPoint)
                {
                    _last_result = _snap.SnapResult;

                    var edge = _snap.SnapResult.GeoPrimitive as IEdge;
                    var  endpoints = edge.Endpoints;
                    
                    
                    // If the snapped visual is not an ISimNode, nothing is drawn or recorded for
                    // this snap.
                    if (_last_result.VisualObject is ISimNode snappedNode)
                    {
                        var snappedComponent = snappedNode.Component;
                        // Endpoints are turned and moved into the world by the component's
                        // placement, whose rotation the recorded matrices also keep.
                        Vector3 locationStart = snappedComponent.TransformationInWorld * endpoints.Item1;
                        Vector3 locationEnd = snappedComponent.TransformationInWorld * endpoints.Item2;
                        Matrix startPosition = new Matrix();
                        Matrix endPosition = new Matrix();
                        startPosition.SetP(locationStart);
                        endPosition.SetP(locationEnd);
                        startPosition.SetWPR(snappedComponent.TransformationInWorld.GetWPR());
                        endPosition.SetWPR(snappedComponent.TransformationInWorld.GetWPR());

                        List<Matrix> endpointPositions = new List<Matrix>();
                        endpointPositions.Add(startPosition);
                        endpointPositions.Add(endPosition);

                        // Start is handled before end, so each edge snap adds exactly two entries
                        // in that order.
                        foreach (var position in endpointPositions)
                        {
                        Generate3DGraphicsAfterSnapping(position);
                        _recorded_positions.Add(position);


                        }



                    }

                }
                else
                {
                    _snappingGraphics.Clear();
                }

            }
            else
            {
                _snap.EndAction(false, true);
                IsChecked = false;
            }
        }
        private void SnapedComponent_TransformationChanged(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// For one recorded position, draws two thin triangles, a cone above the point along the
        /// surface normal and a small sphere at the point, but only when the current snap result
        /// has a surface normal. The cast to ISimNode holds when called from OnSnap, which checks
        /// the type first.
        /// </summary>
        public void Generate3DGraphicsAfterSnapping(Matrix Position)
        {
            if (_last_result.VisualObject == null)
                return;


            var snappedComponent = ((ISimNode)_last_result.VisualObject).Component;
            if (snappedComponent == null)
                return;

            Point3D origin = new Point3D();
            Point3D loc = new Point3D();

            if (_snap.SnapResult.SurfaceNormal.HasValue)
            {
                Vector3 _locV3 = Position.GetP();
                // Must run before _coneOrigin is read below, since it sets that field.
                CreateTrianglesAfterSnapping(Position);
                _surfaceNormal = _snap.SnapResult.SurfaceNormal.Value;
                _surfaceNormal.Normalize();

                var normal = (System.Windows.Media.Media3D.Vector3D)_surfaceNormal;
                origin.X = _locV3.X;
                origin.Y = _locV3.Y;
                // The cone starts at the point's X and Y but at the triangles' top height, 200
                // pixel sizes above: with a pixel size of 0.5 that is 100 above, the cone is 20
                // long and the sphere value is 2.
                origin.Z = _coneOrigin.Z;
                loc.X = _locV3.X;
                loc.Y = _locV3.Y;
                loc.Z = _locV3.Z;

                var pxSize = _app.ActiveWindow.GetProjectedPointPixelSize((Vector3)loc);
                var headDiameter = 4 * pxSize;
            
            
                 
                var baseDiameter = 0.1 * pxSize;
                var lenght = 40 * pxSize;

                var builder = new MeshBuilder();
                builder.AddCone(origin, normal, baseDiameter, headDiameter, lenght, true, false, 8);
                _snapCompletedGraphics.Add(builder.ToMesh(), Colors.White);
               
                var builder2 = new MeshBuilder();
                var sphereDiameter = 4 * pxSize;
                builder2.AddSphere(loc, sphereDiameter, 8, 10);
                _snapCompletedGraphics.Add(builder2.ToMesh(), Colors.White);


            }

            // Writes the Y component of the matrix's GetWPR value to the application console on
            // every call.
            IoC.Get<IConsoleViewModel>().AppendMessage((Position.GetWPR().Y).ToString());

        }

        Vector3 _coneOrigin;
        /// <summary>
        /// Builds a narrow vertical strip from two triangles rising 200 pixel sizes above the point
        /// and stores its top corner in _coneOrigin. With a pixel size of 0.5 the first triangle
        /// joins the point to (x+0.4, y+0.4, z+100) and (x, y, z+100), the second to (x+0.4, y, z)
        /// and that same top corner.
        /// </summary>
        private void CreateTrianglesAfterSnapping(Matrix Position)
        {
            var pathColor = Colors.White;
            Vector3 locV3 = Position.GetP();
            locV3.W = Position.GetWPR().W;
            var pxSize = _app.ActiveWindow.GetProjectedPointPixelSize(locV3);


            var point1IP = new Vector3();
            point1IP.X = locV3.X + 0.8 * pxSize;
            point1IP.Y = locV3.Y + 0.8 * pxSize;
            point1IP.Z = locV3.Z + 200 * pxSize;
            _coneOrigin = point1IP;
            var point2IP = new Vector3();
            point2IP.X = locV3.X + 0.0 * pxSize;
            point2IP.Y = locV3.Y + 0.0 * pxSize;
            point2IP.Z = locV3.Z + 200 * pxSize;
            var mesh = new MeshBuilder();
            mesh.AddTriangle((Point3D)locV3, (Point3D)point1IP, (Point3D)point2IP);

            MeshGeometry3D triangleMeshLine1 = mesh.ToMesh();
            _snapCompletedGraphics.Add(triangleMeshLine1, pathColor);

            var point1IPT2 = new Vector3();
            point1IPT2.X = locV3.X + 0.8 * pxSize;
            point1IPT2.Y = locV3.Y + 0 * pxSize;
            point1IPT2.Z = locV3.Z + 0 * pxSize;
            var meshT2 = new MeshBuilder();
            meshT2.AddTriangle((Point3D)locV3, (Point3D)point1IPT2, (Point3D)point1IP);

            MeshGeometry3D triangleMeshLineT2 = meshT2.ToMesh();
            _snapCompletedGraphics.Add(triangleMeshLineT2, pathColor);
        }
        /// <summary>
        /// Draws each recorded endpoint as a lime sphere sized 8 times the pixel size at that
        /// point; a visual that is not an ISimNode or has no component draws nothing.
        /// </summary>
        public void GenerateOtherObjects()
        {
            if (_last_result.VisualObject == null)
                return;


            var snappedComponent = (_last_result.VisualObject as ISimNode)?.Component;
            if (snappedComponent == null)
                return;

            foreach (var Position in _recorded_positions)
            {
  
                Point3D snappedPoint = new Point3D();
                snappedPoint.X = Position.GetP().X;
                snappedPoint.Y = Position.GetP().Y;
                snappedPoint.Z = Position.GetP().Z;
                //visualizeSnappedPoint
                var pxSize = _app.ActiveWindow.GetProjectedPointPixelSize((Vector3)snappedPoint);
                var builder = new MeshBuilder();
                var VertexDiameter = 8 * pxSize;
                builder.AddSphere(snappedPoint, VertexDiameter, 8, 10);
           
              
                _snapCompletedGraphics.Add(builder.ToMesh(), Colors.Lime);
                

            }
        }



        /// <summary>
        /// A null or empty message hides the tooltip; otherwise it is placed 50 further along X and
        /// Y than the mouse position.
        /// </summary>
        private void PostMessage(string message, string description, Point mousePosition)
        {
            bool show = !String.IsNullOrEmpty(message);
            ToolTipDisplayMessage toolTipDisplayMessage = new ToolTipDisplayMessage
                                {
                Show = show,
                Description = description,
                Title = message,
                X = mousePosition.X + 50d,
                Y = mousePosition.Y + 50d
            };
            _eventAggregator.PublishOnUIThreadAsync(toolTipDisplayMessage);
        }
       
        /// <summary>
        /// Each snap result update uses the fixed tooltip text as the title, so the tooltip is
        /// shown, with the snap's own text as the description.
        /// </summary>
        public Task HandleAsync(SnapResultMessage message, CancellationToken cancellationToken)
        {
            PostMessage(_tooltipText, message.SnapResultText, message.MousePosition);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Shared by the drawing methods, each of which overwrites it before reading it.
        /// </summary>
        Vector3 _surfaceNormal;
        string _tooltipText = "Pick a point on edge";

        /// <summary>
        /// Closing a layout drops the markers and all recorded data; the hover arrow handle is left
        /// as it is.
        /// </summary>
        void _app_LayoutClosed(object sender, LayoutClosedEventArgs e)
        {
            _snapCompletedGraphics.Clear(true);
            if (_recorded_positions != null)
                _recorded_positions.Clear();
            if (_Schemas != null)
                _Schemas.Clear();
            
            if (_schema != null)
            _schema.Clear();
            IoC.Get<IRenderService>().RequestRender();
        }

        #region IPlugin Members

        public void Initialize()
        {
            vcAppStart();
        }

        /// <summary>
        /// Registration runs first, then the aggregator subscription that routes SnapResultMessage
        /// and RequestActionAbortMessage to the HandleAsync methods; _app is set before its
        /// LayoutClosed event is hooked.
        /// </summary>
        void vcAppStart()
        {
            registerActionItem();
            // we are always on
            CanExecute = true;

            _eventAggregator = IoC.Get<IEventAggregator>();
            _eventAggregator.Subscribe(this);
            _window = IoC.Get<IApplication>().ActiveWindow;
            _app = IoC.Get<IApplication>();
            _app.LayoutClosed += _app_LayoutClosed;

        }

        public void Exit()
        {
        }

        #endregion
        /// <summary>
        /// Registers the ribbon group site, then places the item found by id inside it; FindItem
        /// must find the text given to the base constructor.
        /// </summary>
        private void registerActionItem()
        {
            ICommandRegistry registry = IoC.Get<ICommandRegistry>();
            IUXConfiguration config = IoC.Get<IUXConfiguration>();
            var toolsGroup = new UXSiteSetup { UXSiteIdPath = "VcTabTeach/VcRibbonTools", UXSiteType = UXSiteType.LargeGroup };
            config.RegisterSite(toolsGroup);

            var item = registry.FindItem("Snap3DGraphics");
            var setup = new UXSiteSetup { UXSiteIdPath = "VcTabTeach/VcRibbonTools", EntryId = item.Id };
            registry.RegisterActionItem(item, setup);
        }
    }
}
