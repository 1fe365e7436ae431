/*
 * Builds the outline shared by block fills, borders and text boxes. It is a rectangle with arc
 * corners, or a plain rectangle when the radius is zero or negative or at least half the shorter
 * side.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Pelmemex.VelnoRia.UIControls
{
    internal class DrawingUtils
    {
        public static GraphicsPath GetRoundedRect(RectangleF baseRect, float radius)
        {
            if (radius <= 0.0F)
            {
                GraphicsPath mPath = new GraphicsPath();
                mPath.AddRectangle(baseRect);
                mPath.CloseFigure();
                return mPath;
            }

            if (radius >= (Math.Min(baseRect.Width, baseRect.Height)) / 2.0)
            {
                GraphicsPath mPath = new GraphicsPath();
                mPath.AddRectangle(baseRect);
                mPath.CloseFigure();
                return mPath;
            }

            // Each corner arc sits in a diameter-by-diameter square, added clockwise from the top
            // left. Example: a 20x10 rect with radius 2 gets 4x4 corner arcs, while radius 5
            // returns the plain rect.
            float diameter = radius * 2.0F;

            GraphicsPath path = new GraphicsPath();
            path.StartFigure();
            path.AddArc(baseRect.X, baseRect.Y, diameter, diameter, 180, 90);
            path.AddArc(baseRect.X + baseRect.Width - diameter, baseRect.Y, diameter, diameter, 270, 90);
            path.AddArc(baseRect.X + baseRect.Width - diameter, baseRect.Y + baseRect.Height - diameter, diameter, diameter, 0, 90);
            path.AddArc(baseRect.X, baseRect.Y + baseRect.Height - diameter, diameter, diameter, 90, 90);
            path.CloseFigure();

            return path;
        }
    }
}
