// Stand-in for the host application's viewport: its view with the helper viewport that holds the
// manipulators, the camera, and the manipulator base class. Nothing is rendered.
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Caliburn.Micro;

namespace VisualComponents.UX.Viewport
{
    public interface ICamera
    {
        Point3D Position { get; }
        double FieldOfView { get; }
    }

    public class ViewCamera : ICamera
    {
        public Point3D Position { get; set; }
        public double FieldOfView { get; set; } = 45;
    }

    public delegate void CameraChangedEventHandler(object sender, ICamera camera);

    public class HelperViewport : Viewport3D
    {
        public event CameraChangedEventHandler CameraChanged;
        public ViewCamera ViewCamera { get; } = new ViewCamera { Position = new Point3D(0, 0, 2000) };

        public void MoveCamera(Point3D position)
        {
            ViewCamera.Position = position;
            if (CameraChanged != null)
                CameraChanged(this, ViewCamera);
        }
    }

    public interface IViewport
    {
    }

    /// <summary>
    /// Its view is a border holding the helper viewport.
    /// </summary>
    [Export(typeof(IViewport))]
    public class ViewportViewModel : Screen, IViewport
    {
        public HelperViewport HelperViewport { get; } = new HelperViewport();

        public ViewportViewModel()
        {
            ((IViewAware)this).AttachView(new Border { Child = HelperViewport }, null);
        }
    }

    public interface IManipulator
    {
        bool OnShow();
        void OnPosition();
        void OnCreate();
    }

    /// <summary>
    /// The host calls OnCreate, then adds the manipulator to the helper viewport.
    /// </summary>
    public abstract class ManipulatorBase : ModelVisual3D, IManipulator
    {
        public abstract bool OnShow();
        public abstract void OnPosition();
        public abstract void OnCreate();
    }

    public static class VisualTreeExtensions
    {
        /// <summary>
        /// The first descendant of type T, depth first.
        /// </summary>
        public static T FindChild<T>(this DependencyObject parent) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                T found = child as T ?? child.FindChild<T>();
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}
