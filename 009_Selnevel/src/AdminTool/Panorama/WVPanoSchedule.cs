namespace Selnevel.AdminTool.Panorama
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// The capture schedule of one panorama. Angles are in 1/100 degree, as the camera gives them.
    /// The canvas is equirectangular: x grows with pan and y falls with tilt, at TakeImageWidth
    /// pixels per frame view (the zoom's Wide limit) on both axes. The area that the pan/tilt
    /// limits let the camera see (Takearea) is cut into equal blocks, each at most hrate percent
    /// of a frame wide and wrate percent high, so that neighbouring frames overlap. Blocks are
    /// numbered row by row from the top, left to right on even rows and right to left on odd rows.
    /// </summary>
    public class WVPanoSchedule
    {
        private const int FULL_TURN = 36000;
        private const int POLE = 9000;

        private List<WVPanoScheduleData> scheduleData = new List<WVPanoScheduleData>();
        private int takeCountWidth;
        private int takeCountHeight;
        private int bandTop;
        private int bandBottom;
        private double frameRate = 1;

        /// <summary>Width in pixels of one frame as it is merged.</summary>
        public int TakeImageWidth { get; set; }

        /// <summary>Canvas size in pixels; the canvas covers Takearea.</summary>
        public int Twidth { get; private set; }
        public int Theight { get; private set; }

        /// <summary>Area covered by the blocks, in angles (Top is the upper tilt).</summary>
        public WvPanoRect Takearea { get; private set; }

        /// <summary>
        /// Takearea with the margins the camera cannot see: widened to a full turn and, on the
        /// tilt side farther from the limits, up to the pole.
        /// </summary>
        public WvPanoRect Areamax { get; private set; }

        /// <summary>
        /// Dome mode: height of the black band above or below Areamax, up to the other pole, in the
        /// scale of the last GetFrameData (the grid's pixels); in canvas pixels before it.
        /// </summary>
        public int ImageTop
        {
            get { return (int)Math.Round(this.bandTop * this.frameRate); }
        }
        public int ImageBottom
        {
            get { return (int)Math.Round(this.bandBottom * this.frameRate); }
        }

        public WVOmniImage OmniImg { get; private set; }

        public WVPanoSchedule()
        {
            this.Takearea = new WvPanoRect();
            this.Areamax = new WvPanoRect();
            this.OmniImg = new WVOmniImage();
        }

        /// <summary>
        /// Builds the blocks for the given limits. Block centres that lie past a pan or tilt limit
        /// are shot from the limit; Pan - Centerpan and Tilt - Centertilt tell the merge how far.
        /// </summary>
        public bool CreateSchedule(WVPanoPTZHLimit limit, int hrate, int wrate, bool addMargin, bool dome)
        {
            this.scheduleData.Clear();
            int view = limit.Wide;
            if (view <= 0 || this.TakeImageWidth <= 0 || hrate <= 0 || hrate > 100 || wrate <= 0 || wrate > 100 ||
                limit.Right < limit.Left || limit.Up < limit.Down)
            {
                return false;
            }

            // The frame is 4:3, so its vertical view follows from the horizontal one.
            double rad = Math.PI / 18000;
            int vview = (int)(2 * Math.Atan(Math.Tan(view * rad / 2) * 3 / 4) / rad);
            double scale = (double)this.TakeImageWidth / view;

            this.Takearea = new WvPanoRect();
            this.Takearea.Left = limit.Left - view / 2;
            this.Takearea.Right = limit.Right + view / 2;
            this.Takearea.Top = Math.Min(limit.Up + vview / 2, POLE);
            this.Takearea.Bottom = Math.Max(limit.Down - vview / 2, -POLE);
            this.Twidth = Math.Max(1, ToPixel(this.Takearea.Width(), scale));
            this.Theight = Math.Max(1, ToPixel(this.Takearea.Height(), scale));

            List<WVPanoSchSub> columns = Divide(this.Takearea.Left, 1, this.Takearea.Width(), view * hrate / 100, this.Twidth);
            List<WVPanoSchSub> rows = Divide(this.Takearea.Top, -1, this.Takearea.Height(), vview * wrate / 100, this.Theight);
            this.takeCountWidth = columns.Count;
            this.takeCountHeight = rows.Count;

            // Neighbours blend over 2 * margin pixels around their common edge: half of the
            // overlap that each frame has beyond its block, and no more than half a block.
            int marginX = Math.Min(ToPixel((view - this.Takearea.Width() / columns.Count) / 4, scale), this.Twidth / columns.Count / 2);
            int marginY = Math.Min(ToPixel((vview - this.Takearea.Height() / rows.Count) / 4, scale), this.Theight / rows.Count / 2);

            for (int r = 0; r < rows.Count; r++)
            {
                for (int k = 0; k < columns.Count; k++)
                {
                    WVPanoSchSub column = columns[r % 2 == 0 ? k : columns.Count - 1 - k];
                    WVPanoSchSub row = rows[r];
                    WVPanoScheduleData data = new WVPanoScheduleData();
                    data.Centerpan = column.angle;
                    data.Centertilt = row.angle;
                    data.Pan = Math.Min(Math.Max(column.angle, limit.Left), limit.Right);
                    data.Tilt = Math.Min(Math.Max(row.angle, limit.Down), limit.Up);
                    data.Zoom = view;
                    data.Pos.Left = column.pos1;
                    data.Pos.Right = column.pos2;
                    data.Pos.Top = row.pos1;
                    data.Pos.Bottom = row.pos2;
                    data.Margin.Left = column.fmargin1 ? Math.Max(marginX, 0) : 0;
                    data.Margin.Right = column.fmargin2 ? Math.Max(marginX, 0) : 0;
                    data.Margin.Top = row.fmargin1 ? Math.Max(marginY, 0) : 0;
                    data.Margin.Bottom = row.fmargin2 ? Math.Max(marginY, 0) : 0;
                    this.scheduleData.Add(data);
                }
            }

            this.Areamax = new WvPanoRect(this.Takearea);
            this.frameRate = 1;
            this.bandTop = 0;
            this.bandBottom = 0;
            if (addMargin)
            {
                if (this.Takearea.Width() < FULL_TURN)
                {
                    int side = (FULL_TURN - this.Takearea.Width()) / 2;
                    this.Areamax.Left -= side;
                    this.Areamax.Right += side;
                }
                bool marginOnTop = POLE - this.Takearea.Top >= this.Takearea.Bottom + POLE;
                if (marginOnTop)
                {
                    this.Areamax.Top = POLE;
                }
                else
                {
                    this.Areamax.Bottom = -POLE;
                }
                if (dome)
                {
                    // A dome shows the whole height; the side without the margin gets the band.
                    if (marginOnTop)
                    {
                        this.bandBottom = ToPixel(this.Areamax.Bottom + POLE, scale);
                    }
                    else
                    {
                        this.bandTop = ToPixel(POLE - this.Areamax.Top, scale);
                    }
                }
            }

            this.OmniImg.OriginPan = this.Takearea.Left;
            this.OmniImg.OriginTilt = this.Takearea.Top;
            this.OmniImg.Scale = scale;
            this.OmniImg.ViewAngle = view;
            return true;
        }

        public int GetDataCnt()
        {
            return this.scheduleData.Count;
        }

        /// <summary>Null when id is not a block of the schedule.</summary>
        public WVPanoScheduleData GetScheduleDataFromID(int id)
        {
            if (id < 0 || id >= this.scheduleData.Count)
            {
                return null;
            }
            return this.scheduleData[id];
        }

        public int GetTakeCountWidth()
        {
            return this.takeCountWidth;
        }

        public int GetTakeCountHeight()
        {
            return this.takeCountHeight;
        }

        /// <summary>The block's rectangle scaled so that the canvas is ctrlWidth wide.</summary>
        public bool GetFrameData(int id, int ctrlWidth, ref WvPanoRect rect)
        {
            WVPanoScheduleData data = GetScheduleDataFromID(id);
            if (data == null)
            {
                return false;
            }
            this.frameRate = (double)ctrlWidth / this.Twidth;
            rect.Left = (int)Math.Round(data.Pos.Left * this.frameRate);
            rect.Right = (int)Math.Round(data.Pos.Right * this.frameRate);
            rect.Top = (int)Math.Round(data.Pos.Top * this.frameRate);
            rect.Bottom = (int)Math.Round(data.Pos.Bottom * this.frameRate);
            return true;
        }

        private static int ToPixel(int angle, double scale)
        {
            return (int)Math.Round(angle * scale);
        }

        /// <summary>
        /// Cuts length (angles from first, in direction) into equal parts no longer than maxPart;
        /// each part gets its centre angle and its pixel span, and a flag on each side that has a
        /// neighbour.
        /// </summary>
        private static List<WVPanoSchSub> Divide(int first, int direction, int length, int maxPart, int pixels)
        {
            int count = Math.Max(1, (length + Math.Max(maxPart, 1) - 1) / Math.Max(maxPart, 1));
            List<WVPanoSchSub> parts = new List<WVPanoSchSub>();
            for (int i = 0; i < count; i++)
            {
                WVPanoSchSub part = new WVPanoSchSub();
                part.angle = first + direction * (int)Math.Round((i + 0.5) * length / count);
                part.pos1 = (int)Math.Round((double)i * pixels / count);
                part.pos2 = (int)Math.Round((double)(i + 1) * pixels / count);
                part.fmargin1 = i > 0;
                part.fmargin2 = i < count - 1;
                parts.Add(part);
            }
            return parts;
        }
    }

    /// <summary>One block of the schedule: where the camera points and where its frame goes.</summary>
    public class WVPanoScheduleData
    {
        public int Pan { get; set; }
        public int Tilt { get; set; }
        public int Zoom { get; set; }

        /// <summary>Centre of the block in the panorama; differs from Pan/Tilt past a limit.</summary>
        public int Centerpan { get; set; }
        public int Centertilt { get; set; }

        /// <summary>The block on the canvas, in pixels (Top above Bottom).</summary>
        public WvPanoRect Pos { get; set; }

        /// <summary>Pixels blended with the neighbour on each side; 0 where there is none.</summary>
        public WvPanoRect Margin { get; set; }

        /// <summary>The frame taken for this block, kept so that a retake can merge all again.</summary>
        public WV32PIX WVPIXImage { get; set; }

        public WVPanoScheduleData()
        {
            this.Pos = new WvPanoRect();
            this.Margin = new WvPanoRect();
        }
    }
}
