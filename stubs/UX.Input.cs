// Stand-in for the host application's input API: the snap action that picks points under the mouse,
// and the message that the host publishes on each snap.
using System;
using System.Windows;
using Caliburn.Micro;
using VisualComponents.Create3D;

namespace VisualComponents.UX.Input
{
    public enum SnapType
    {
        Face,
        EdgePoint,
        FramedEdge,
        Edge,
        EdgeMidPoint
    }

    /// <summary>
    /// What lies under the mouse; the default value is "nothing".
    /// </summary>
    public struct SnapResult
    {
        public bool HasResult { get { return VisualObject != null; } }
        public SnapType SnapType { get; set; }
        public Vector3 Position { get; set; }
        public Vector3? SurfacePosition { get; set; }
        public Vector3? SurfaceNormal { get; set; }
        public object VisualObject { get; set; }
        public object GeoPrimitive { get; set; }
    }

    public class SnapResultMessage
    {
        public string SnapResultText { get; set; }
        public Point MousePosition { get; set; }
    }

    /// <summary>
    /// Runs from Execute until it is ended; meanwhile the host hands it the snap under the mouse on
    /// each move and click. Ending it again does nothing.
    /// </summary>
    public class SnapAction : IResult
    {
        /// <summary>
        /// The running action, which the host's mouse input goes to.
        /// </summary>
        public static SnapAction Active { get; private set; }

        public SnapResult SnapResult { get; private set; }
        public event EventHandler<ResultCompletionEventArgs> Completed;
        public event EventHandler<ResultCompletionEventArgs> ContinuousResultMouseMove;
        public event EventHandler<ResultCompletionEventArgs> Snap;

        public void Execute(CoroutineExecutionContext context)
        {
            Active = this;
        }

        public void MouseMove(SnapResult result)
        {
            Raise(ContinuousResultMouseMove, result);
        }

        public void Click(SnapResult result)
        {
            Raise(Snap, result);
        }

        public void EndAction(bool cancelled, bool raiseCompleted)
        {
            if (Active != this)
                return;
            Active = null;
            if (raiseCompleted && Completed != null)
                Completed(this, new ResultCompletionEventArgs { WasCancelled = cancelled });
        }

        private void Raise(EventHandler<ResultCompletionEventArgs> handler, SnapResult result)
        {
            SnapResult = result;
            if (handler != null)
                handler(this, new ResultCompletionEventArgs());
        }
    }
}
