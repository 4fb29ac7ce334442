// Stand-in for the host application's UX API: the application and its 3D window, plug-ins, and the
// ribbon's command registry and configuration.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Media.Media3D;
using Caliburn.Micro;
using VisualComponents.Create3D;
using VisualComponents.UX.Viewport;

namespace VisualComponents.UX
{
    public class LayoutClosedEventArgs : EventArgs
    {
    }

    public interface IWindow3D
    {
        /// <summary>
        /// World size of one screen pixel at the point.
        /// </summary>
        double GetProjectedPointPixelSize(Vector3 point);
    }

    public interface IApplication
    {
        IWindow3D ActiveWindow { get; }
        event EventHandler<LayoutClosedEventArgs> LayoutClosed;
    }

    public interface IPlugin
    {
        void Initialize();
        void Exit();
    }

    public interface IActionItem
    {
        string Id { get; }
    }

    public class ActionItem : PropertyChangedBase, IActionItem
    {
        public ActionItem(string id, string text, string icon, object command, string itemType, bool isChecked, bool isEnabled)
        {
            Id = id;
            Text = text;
        }

        public string Id { get; private set; }
        public string Text { get; private set; }
    }

    public enum UXSiteType
    {
        LargeGroup
    }

    public class UXSiteSetup
    {
        public string UXSiteIdPath { get; set; }
        public UXSiteType UXSiteType { get; set; }
        public string EntryId { get; set; }
    }

    public interface ICommandRegistry
    {
        IActionItem FindItem(string id);
        void RegisterActionItem(IActionItem item, UXSiteSetup setup);
    }

    public interface IUXConfiguration
    {
        void RegisterSite(UXSiteSetup site);
    }

    /// <summary>
    /// A pixel's world size is the height that the camera sees at the point's distance, divided by the
    /// window's height in pixels.
    /// </summary>
    public class Window3D : IWindow3D
    {
        private const double HeightInPixels = 1000;
        private readonly ViewCamera camera;

        public Window3D(ViewCamera camera)
        {
            this.camera = camera;
        }

        public double GetProjectedPointPixelSize(Vector3 point)
        {
            double distance = ((Point3D)point - camera.Position).Length;
            return 2 * distance * Math.Tan(camera.FieldOfView * Math.PI / 360) / HeightInPixels;
        }
    }

    [Export(typeof(IApplication))]
    public class HostApplication : IApplication
    {
        [ImportingConstructor]
        public HostApplication(IViewport viewport)
        {
            ActiveWindow = new Window3D(((ViewportViewModel)viewport).HelperViewport.ViewCamera);
        }

        public IWindow3D ActiveWindow { get; private set; }
        public event EventHandler<LayoutClosedEventArgs> LayoutClosed;

        public void CloseLayout()
        {
            if (LayoutClosed != null)
                LayoutClosed(this, new LayoutClosedEventArgs());
        }
    }

    [Export(typeof(ICommandRegistry))]
    public class CommandRegistry : ICommandRegistry
    {
        [ImportMany]
        public IEnumerable<IActionItem> Items { get; set; }
        public List<UXSiteSetup> Entries = new List<UXSiteSetup>();

        public IActionItem FindItem(string id)
        {
            return Items.FirstOrDefault(item => item.Id == id);
        }

        public void RegisterActionItem(IActionItem item, UXSiteSetup setup)
        {
            Entries.Add(setup);
        }
    }

    [Export(typeof(IUXConfiguration))]
    public class UXConfiguration : IUXConfiguration
    {
        public List<UXSiteSetup> Sites = new List<UXSiteSetup>();

        public void RegisterSite(UXSiteSetup site)
        {
            Sites.Add(site);
        }
    }
}
