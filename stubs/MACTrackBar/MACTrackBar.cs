// Stand-in for the outside MACTrackBar slider control, which cannot be had: a slider drawn by
// itself (track line, ticks, tracker) that a click or a drag moves, with the properties that
// RegisterWindowBuilder sets.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EConTech.Windows.MACUI
{
    public delegate void ValueChangedHandler(object sender, decimal value);

    public class MACTrackBar : Control
    {
        private int _value;
        private Color _trackerColor;

        public MACTrackBar()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint
                | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            Maximum = 10;
            TickFrequency = 1;
            TrackerSize = new Size(16, 16);
        }

        public event ValueChangedHandler ValueChanged;

        public int Minimum { get; set; }
        public int Maximum { get; set; }
        public int TickFrequency { get; set; }
        public int TickHeight { get; set; }
        public int IndentHeight { get; set; }
        public int TrackLineHeight { get; set; }
        public Size TrackerSize { get; set; }
        public Color BorderColor { get; set; }
        public Color TickColor { get; set; }
        public Color TrackLineColor { get; set; }

        public Color TrackerColor
        {
            get { return _trackerColor; }
            set { _trackerColor = value; Invalidate(); }
        }

        /// <summary>
        /// The value this slider started from, the register it edits, the index of its field in
        /// that register, and the index its cell has in the register grid.
        /// </summary>
        public int DefaultValue { get; set; }
        public string RegisterName { get; set; }
        public int Field { get; set; }
        public int ControlIndex { get; set; }

        public int Value
        {
            get { return _value; }
            set
            {
                int clamped = Math.Max(Minimum, Math.Min(Maximum, value));
                if (clamped == _value)
                    return;
                _value = clamped;
                Invalidate();
                if (ValueChanged != null)
                    ValueChanged(this, clamped);
            }
        }

        private int Left0
        {
            get { return IndentHeight + TrackerSize.Width / 2; }
        }

        private int XOf(int value)
        {
            int span = Math.Max(1, Maximum - Minimum);
            return Left0 + (value - Minimum) * (Width - 2 * Left0) / span;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int y = Height / 2;
            using (Pen border = new Pen(BorderColor))
                e.Graphics.DrawRectangle(border, 0, 0, Width - 1, Height - 1);
            using (Brush line = new SolidBrush(TrackLineColor))
                e.Graphics.FillRectangle(line, Left0, y - TrackLineHeight / 2, Width - 2 * Left0, Math.Max(1, TrackLineHeight));
            using (Pen tick = new Pen(TickColor))
            {
                for (int v = Minimum; TickFrequency > 0 && v <= Maximum; v += TickFrequency)
                    e.Graphics.DrawLine(tick, XOf(v), y + TrackerSize.Height / 2 + 1, XOf(v), y + TrackerSize.Height / 2 + 1 + TickHeight);
            }
            using (Brush tracker = new SolidBrush(TrackerColor))
                e.Graphics.FillEllipse(tracker, XOf(Value) - TrackerSize.Width / 2, y - TrackerSize.Height / 2, TrackerSize.Width, TrackerSize.Height);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            MoveTo(e.X);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (e.Button == MouseButtons.Left)
                MoveTo(e.X);
        }

        private void MoveTo(int x)
        {
            int span = Math.Max(1, Width - 2 * Left0);
            Value = Minimum + (int)Math.Round((double)(x - Left0) * (Maximum - Minimum) / span);
        }
    }
}
