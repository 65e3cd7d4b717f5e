/*
 * Lets painting code draw in local coordinates. A GraphicsWrapper pairs a Graphics with an offset
 * and a base clip, and each drawing call shifts its coordinates by the offset before handing them
 * to the Graphics. The extension methods give VisualStyleRenderer and Font overloads that take the
 * wrapper. Only the calls that draw are offset; size and metric queries pass straight through.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms.VisualStyles;

namespace torneTec.BusNavigator.BusNavigatorVirtualTreeListView.Exp
{
    public static class GraphicsExtensions
    {
        /// <summary>
        /// Bounds is a copy, so offsetting it here leaves the caller's rectangle unchanged.
        /// </summary>
        public static void DrawBackground(this VisualStyleRenderer r, GraphicsWrapper wrapper, Rectangle bounds)
        {
            bounds.Offset(wrapper.offset);
            r.DrawBackground(wrapper.graphics, bounds);
        }

        public static Size GetPartSize(this VisualStyleRenderer r, GraphicsWrapper wrapper, ThemeSizeType t)
        {
            return r.GetPartSize(wrapper.graphics, t);
        }

        public static TextMetrics GetTextMetrics(this VisualStyleRenderer r, GraphicsWrapper wrapper)
        {
            return r.GetTextMetrics(wrapper.graphics);
        }

        /// <summary>
        /// The returned extent is not offset, so it stays in the caller's local coordinates.
        /// </summary>
        public static Rectangle GetTextExtent(this VisualStyleRenderer r, GraphicsWrapper dc, string textToDraw, TextFormatFlags flags)
        {
            return r.GetTextExtent(dc.graphics, textToDraw, flags);
        }

        public static void DrawText(this VisualStyleRenderer r, GraphicsWrapper wrapper, Rectangle bounds, string text, bool disabled, TextFormatFlags flags)
        {
            bounds.Offset(wrapper.offset);
            r.DrawText(wrapper.graphics, bounds, text, disabled, flags);
        }

        public static float GetHeight(this Font f, GraphicsWrapper wrapper)
        {
            return f.GetHeight(wrapper.graphics);
        }
    }

    /// <summary>
    /// Being a struct, each copy carries its own offset and base clip but shares the same Graphics,
    /// so Dispose on any copy disposes it for all of them.
    /// </summary>
    public struct GraphicsWrapper
    {
        internal System.Drawing.Graphics graphics;
        private Rectangle baseClip;
        internal Point offset;

        public GraphicsWrapper(Graphics graphics, Point offset, Rectangle baseClip)
        {
            this.graphics = graphics;
            this.offset = offset;
            this.baseClip = baseClip;
        }
        
        /// <summary>
        /// Uses a zero offset and an empty base clip, so SetClip intersects with an empty rectangle
        /// and ResetClip clips to an empty rectangle.
        /// </summary>
        public GraphicsWrapper(Graphics graphics)
        {
            this.graphics = graphics;
            this.offset = new Point(0, 0);
            this.baseClip = Rectangle.Empty;
        }

        
        /// <summary>
        /// With offset (10, 5), DrawLine(pen, 0, 0, 20, 0) draws from (10, 5) to (30, 5).
        /// </summary>
        public void DrawLine(Pen pen, int x0, int y0, int x1, int y1)
        {
            graphics.DrawLine(pen, x0 + offset.X, y0 + offset.Y, x1 + offset.X, y1 + offset.Y);
        }

        public void DrawImageUnscaled(Image img, int x, int y)
        {
            graphics.DrawImage(img, x + offset.X, y + offset.Y,
                img.Width, img.Height);
        }


        public void DrawImage(Image image, Rectangle r, GraphicsUnit srcUnit,
                ImageAttributes imageAttr)
        {
            r.Offset(offset);
            graphics.DrawImage(image, r, 0, 0, image.Width, image.Height, srcUnit, imageAttr);
        }


        public void DrawRectangle(Pen p, Rectangle r)
        {
            r.Offset(offset);
            graphics.DrawRectangle(p, r);
        }


        public void FillRectangle(Brush b, Rectangle r)
        {
            r.Offset(offset);
            graphics.FillRectangle(b, r);
        }

        /// <summary>
        /// Shared by every DrawString call: text starts at the left, is centred vertically, never
        /// wraps, gets an ellipsis when too long, and may draw outside the layout rectangle.
        /// </summary>
        static readonly StringFormat stringFormat = new StringFormat
        {
            Alignment = StringAlignment.Near,
            LineAlignment = StringAlignment.Center,
            Trimming = StringTrimming.EllipsisCharacter,
            FormatFlags = StringFormatFlags.NoWrap | StringFormatFlags.NoClip
        };

        public void DrawString(string s, Font font, Brush brush, Rectangle layoutRectangle)
        {
            layoutRectangle.Offset(offset);
            graphics.DrawString(s, font, brush, layoutRectangle, stringFormat);
        }

        /// <summary>
        /// Rounds each dimension up so the size covers the text; for example, 12.2 by 15.0 becomes
        /// 13 by 15. No offset applies to a size.
        /// </summary>
        public Size MeasureString(string s, Font font)
        {
            SizeF sizef = graphics.MeasureString(s, font);
            return new Size((int)Math.Ceiling(sizef.Width), (int)Math.Ceiling(sizef.Height));
        }

        public void DrawButton(Rectangle bounds, ButtonState buttonState)
        {
            bounds.Offset(offset);
            ControlPaint.DrawButton(graphics, bounds, buttonState);
        }

        /// <summary>
        /// Builds a translated copy so the caller's point array is left unchanged.
        /// </summary>
        public void FillPolygon(Brush brush, Point[] points)
        {
            Point[] translatedPoints = new Point[points.Length];
            for (int i = 0; i < points.Length; i++)
                translatedPoints[i] = new Point(points[i].X + offset.X, points[i].Y + offset.Y);
            graphics.FillPolygon(brush, translatedPoints);
        }

        /// <summary>
        /// Graphics applies this transform on top of the wrapper offset, which is added to
        /// coordinates separately.
        /// </summary>
        public Matrix Transform
        {
            get { return graphics.Transform; }
            set { graphics.Transform = value;  }
        }

        public void TranslateTransform(float dx, float dy)
        {
            graphics.TranslateTransform(dx, dy);
        }

        /// <summary>
        /// The rectangle is offset first and then intersected with the base clip, so the clip can
        /// never extend past the base clip; if they do not overlap, the clip is empty.
        /// </summary>
        public void SetClip(Rectangle r)
        {
            r.Offset(offset);
            graphics.SetClip(Rectangle.Intersect(r, baseClip));
        }

        public void ResetClip()
        {
            graphics.SetClip(baseClip);
        }

        public IntPtr GetHdc()
        {
            return graphics.GetHdc();
        }

        public void ReleaseHdc()
        {
            graphics.ReleaseHdc();
        }

        public void Dispose()
        {
            graphics.Dispose();
        }
    }
}
