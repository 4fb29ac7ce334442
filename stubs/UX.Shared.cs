// Stand-in for the host application's shared services: rendering, the console, the tooltip, and
// the messages and layout lists that go with them. Console and tooltip write to standard output.
using System;
using System.ComponentModel.Composition;
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;

namespace VisualComponents.UX.Shared
{
    public interface ILayoutSchemaPropertyList
    {
        void Clear();
    }

    public class RequestActionAbortMessage
    {
    }

    public class ToolTipDisplayMessage
    {
        public bool Show { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
    }

    public interface IRenderService
    {
        void RequestRender();
    }

    public interface IConsoleViewModel
    {
        void AppendMessage(string message);
    }

    [Export(typeof(IRenderService))]
    public class RenderService : IRenderService
    {
        public void RequestRender()
        {
            Console.WriteLine("Render requested");
        }
    }

    [Export(typeof(IConsoleViewModel))]
    public class ConsoleViewModel : IConsoleViewModel
    {
        public void AppendMessage(string message)
        {
            Console.WriteLine("Console: " + message);
        }
    }

    /// <summary>
    /// Shows each ToolTipDisplayMessage that it is subscribed to.
    /// </summary>
    [Export]
    public class ToolTipViewModel : IHandle<ToolTipDisplayMessage>
    {
        public Task HandleAsync(ToolTipDisplayMessage message, CancellationToken cancellationToken)
        {
            if (message.Show)
                Console.WriteLine("Tooltip at (" + message.X + ", " + message.Y + "): " + message.Title + " - " + message.Description);
            return Task.CompletedTask;
        }
    }
}
