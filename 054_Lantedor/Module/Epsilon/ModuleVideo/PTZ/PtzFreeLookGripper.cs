// Written from its callers in 054 (the PTZ video control, whose XAML holds it): the free-look gripper. Once free look
// starts (DoFreeLook), the mouse's offset from where it started, over half the size of the video the gripper covers,
// is the pan/tilt velocity (-1 to 1 on each of the screen's axes), reported as the mouse moves and as 0,0 when the
// button is released.
using System;
using System.Windows;
using System.Windows.Input;

namespace Lantedor.Epsilon.ModuleVideo.PTZ
{
    public partial class PtzFreeLookGripper : System.Windows.Controls.Control
    {
        private Point m_origin;
        private bool m_isFreeLooking;

        /// <summary>Raised with the velocity as the gripper moves; 0,0 when free look ends.</summary>
        public event EventHandler<EventArgs<Point>> FreeLookGripperMoved;

        /// <summary>Gets or sets whether a click anywhere on the video may start free look.</summary>
        public bool CanStartFreeLookAnywhere { get; set; }

        /// <summary>Gets or sets whether free look may start anywhere on the video now.</summary>
        public bool CanFreelookAnywhere { get; set; }

        /// <summary>Starts free look where the mouse is.</summary>
        public void DoFreeLook()
        {
            m_origin = Mouse.GetPosition(this);
            m_isFreeLooking = CaptureMouse();
            Opacity = 1;
        }

        /// <summary>Ends any free look (the camera or content changed).</summary>
        public void Update()
        {
            if (m_isFreeLooking)
                StopFreeLook();
        }

        /// <summary>Shows the gripper while free look is possible or under way, and hides it otherwise.</summary>
        public void UpdateGripperOpacity(MouseEventArgs e)
        {
            Opacity = m_isFreeLooking || CanFreelookAnywhere ? 1 : 0;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (!m_isFreeLooking)
                return;

            Point position = e.GetPosition(this);
            double halfWidth = Math.Max(ActualWidth / 2, 1);
            double halfHeight = Math.Max(ActualHeight / 2, 1);
            var velocity = new Point(Clamp((position.X - m_origin.X) / halfWidth), Clamp((position.Y - m_origin.Y) / halfHeight));
            FreeLookGripperMoved?.Invoke(this, new EventArgs<Point>(velocity));
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (m_isFreeLooking)
                StopFreeLook();
        }

        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            base.OnLostMouseCapture(e);
            if (m_isFreeLooking)
                StopFreeLook();
        }

        private void StopFreeLook()
        {
            m_isFreeLooking = false;
            if (IsMouseCaptured)
                ReleaseMouseCapture();
            FreeLookGripperMoved?.Invoke(this, new EventArgs<Point>(new Point(0, 0)));
        }

        private static double Clamp(double value)
        {
            return Math.Max(-1, Math.Min(1, value));
        }
    }
}
