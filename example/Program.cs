/*
 * Composes the plug-in assembly and the host API assembly through MEF and points Caliburn's IoC at
 * that container. It then creates every manipulator, adds each to the helper viewport, and
 * initializes every plug-in. Next it prints the ribbon sites and entries those calls registered.
 * After that it turns on the "Snap3DGraphics" item and drives the running snap action through a
 * hover, a camera move, clicks on two component edges and a click on empty space. After each step
 * it prints how many models the geometry holder's group holds, and it ends with an abort message
 * and a layout close.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using Caliburn.Micro;
using Plugin.SnapGraphicsAction;
using VisualComponents.Create3D;
using VisualComponents.UX;
using VisualComponents.UX.Input;
using VisualComponents.UX.Shared;
using VisualComponents.UX.Viewport;

/// <summary>
/// Does the host application's part with the stand-ins of stubs/: loads the plug-in, then plays one
/// user picking two edges. Runs on Windows only.
/// </summary>
static class Program
{
    [STAThread]
    static void Main()
    {
        // Both catalogs are needed: the host's exports, such as the application, registry and
        // viewport, live in the IApplication assembly, not in the plug-in's.
        var container = new CompositionContainer(new AggregateCatalog(
            new AssemblyCatalog(typeof(SnapGraphics).Assembly), new AssemblyCatalog(typeof(IApplication).Assembly)));
        var events = new EventAggregator();
        // The aggregator must be in the container before any export that imports IEventAggregator
        // is first created.
        container.ComposeExportedValue<IEventAggregator>(events);
        // A type is resolved by its MEF contract name; First throws when nothing is exported under
        // it.
        IoC.GetInstance = (type, key) => container.GetExportedValues<object>(key ?? AttributedModelServices.GetContractName(type)).First();
        events.SubscribeOnPublishedThread(container.GetExportedValue<ToolTipViewModel>());

        // The casts here and below assume the exports are exactly these host classes, so any other
        // implementation throws InvalidCastException.
        var helperViewport = ((ViewportViewModel)IoC.Get<IViewport>()).HelperViewport;
        foreach (var manipulator in container.GetExportedValues<IManipulator>())
        {
            manipulator.OnCreate();
            helperViewport.Children.Add((Visual3D)manipulator);
        }
        foreach (var plugin in container.GetExportedValues<IPlugin>())
            plugin.Initialize();
        foreach (var site in ((UXConfiguration)IoC.Get<IUXConfiguration>()).Sites)
            Console.WriteLine("Ribbon site: " + site.UXSiteIdPath + " (" + site.UXSiteType + ")");
        foreach (var entry in ((CommandRegistry)IoC.Get<ICommandRegistry>()).Entries)
            Console.WriteLine("Ribbon entry: " + entry.UXSiteIdPath + "/" + entry.EntryId);

        var group = ((GeometryHolder)IoC.Get<IGeometryHolder>())._visualChildrenGroup;
        Action<string> count = step => Console.WriteLine(step + ": " + group.Children.Count + " models");
        // Builds a component at (x, 200, 0) whose edge runs from (0,0,100) to (100,0,100) relative
        // to it; for x = 500 the snap point (550, 200, 100) is that edge's midpoint in world
        // space.
        Func<double, SnapResult> edgeOfComponentAt = x =>
        {
            var component = new SimComponent();
            component.TransformationInWorld.SetP(new Vector3(x, 200, 0));
            var edge = new Edge { Endpoints = Tuple.Create(new Vector3(0, 0, 100), new Vector3(100, 0, 100)) };
            var onEdge = new Vector3(x + 50, 200, 100);
            return new SnapResult { SnapType = SnapType.Edge, Position = onEdge, SurfacePosition = onEdge,
                SurfaceNormal = new Vector3(0, 0, 1), VisualObject = component, GeoPrimitive = edge };
        };

        var pickEdge = (SnapGraphics)IoC.Get<ICommandRegistry>().FindItem("Snap3DGraphics");
        pickEdge.IsChecked = true;
        count("Pick Edge on");
        var first = edgeOfComponentAt(500);
        // Active is null when no snap action is executing, so this call would throw if the item
        // had not started one.
        SnapAction.Active.MouseMove(first);
        events.PublishOnUIThreadAsync(new SnapResultMessage { SnapResultText = "Edge", MousePosition = new Point(320, 240) });
        count("Hover over an edge");
        helperViewport.MoveCamera(new Point3D(0, 0, 4000));
        count("Camera moved");
        SnapAction.Active.Click(first);
        count("First edge picked");
        SnapAction.Active.Click(edgeOfComponentAt(-800));
        count("Second edge picked");
        // A default SnapResult has no VisualObject, so HasResult is false.
        SnapAction.Active.Click(new SnapResult());
        count("Empty space clicked, Pick Edge " + (pickEdge.IsChecked ? "on" : "off"));

        events.PublishOnUIThreadAsync(new RequestActionAbortMessage());
        count("Action aborted");
        ((HostApplication)IoC.Get<IApplication>()).CloseLayout();
        count("Layout closed");
    }
}
