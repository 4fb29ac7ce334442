using System.Collections.Generic;
using Caliburn.Micro;
using VisualComponents.UX.Input;
using Matrix = VisualComponents.Create3D.Matrix;

namespace Plugin.SnapGraphicsAction
{
    public partial class SnapGraphics
    {
        /// <summary>
        /// On: starts a new snap action with the hover, pick and completion handlers, and redraws
        /// the hover arrow on camera moves. Off: ends the action and fully clears the hover
        /// graphics, dropping the camera listener so the next start adds it once.
        /// </summary>
        private void Start(bool start)
        {
            if (start)
            {
                // Positions persist until cancel, abort or layout close.
                if (_recorded_positions == null)
                    _recorded_positions = new List<Matrix>();
                _snap = new SnapAction();
                _snap.ContinuousResultMouseMove += _snap_ContinuousResultMouseMove;
                _snap.Snap += OnSnap;
                _snap.Completed += _snap_Completed;
                _snappingGraphics.CameraMoved += OnCameraMoved;
                _snap.Execute(new CoroutineExecutionContext());
            }
            else
            {
                _snap.EndAction(false, true);
                _snappingGraphics.Clear(true);
            }
        }
    }
}
