/*
 * Draws 2D screen text on a solid rounded-rectangle mask. The three outer overloads only adapt
 * their input. A Point3d is reduced to its X and Y, and an offset vector is added to the point.
 * All of them end in the overload that measures the text, fills the mask and then draws the text
 * over it.
 */
using Rhino.Display;
using Rhino.Geometry;
using System;
using System.Drawing;

namespace TELSAZO.Grade.Extensions
{
    public static class DisplayPipeline_ExtensionMethods
    {
        #region Conduit drawing

        public static void Draw2dText(this DisplayPipeline dp, string text, Color colour, Point3d point, bool middleJustified, Font font, Color maskColour, float maskOffset, float cornerRadius)
        {
            Point2d point2D = new Point2d(point);

            dp.Draw2dText(text, colour, point2D, middleJustified, font, maskColour, maskOffset, cornerRadius);
        }

        public static void Draw2dText(this DisplayPipeline dp, string text, Color colour, Point3d point, bool middleJustified, Font font, Vector2d offset, Color maskColour, float maskOffset, float cornerRadius)
        {
            Point2d point2D = new Point2d(point);

            dp.Draw2dText(text, colour, point2D, middleJustified, font, offset, maskColour, maskOffset, cornerRadius);
        }

        public static void Draw2dText(this DisplayPipeline dp, string text, Color colour, Point2d point, bool middleJustified, Font font, Vector2d offset, Color maskColour, float maskOffset, float cornerRadius)
        {
            dp.Draw2dText(text, colour, point + offset, middleJustified, font, maskColour, maskOffset, cornerRadius);
        }

        /// <summary>
        /// The mask must be drawn before the text, or it would cover it. Text is measured as
        /// centred at the point, using the font's height and family name.
        /// </summary>
        public static void Draw2dText(this DisplayPipeline dp, string text, Color colour, Point2d point, bool middleJustified, Font font, Color maskColour, float maskOffset, float cornerRadius)
        {
            Rectangle textBounds = dp.Measure2dText(text, point, true, 0, font.Height, font.FontFamily.Name);

            if (middleJustified)
            {
                // The rectangle is centred on the middle of the measured bounds and grows by
                // maskOffset in total on each axis. Math.Abs keeps the height positive whatever
                // sign the measurement returns.
                dp.DrawRoundedRectangle(new System.Drawing.PointF(textBounds.X + (float)(textBounds.Width * 0.5), textBounds.Y + (float)(textBounds.Height * 0.5)), textBounds.Width + maskOffset, Math.Abs(textBounds.Height) + maskOffset, cornerRadius,
                    maskColour, 0, maskColour);
            }
            else
            {
                // Without middle justification, the anchor sits at the right edge and top of the
                // bounds, and the padding is twice maskOffset.
                dp.DrawRoundedRectangle(new System.Drawing.PointF((float)textBounds.X + (float)textBounds.Width, (float)textBounds.Y), textBounds.Width + (maskOffset * 2), Math.Abs(textBounds.Height) + (maskOffset * 2), cornerRadius,
                    maskColour, 0, maskColour);
            }
            dp.Draw2dText(text, colour, point, middleJustified, font.Height, font.FontFamily.Name);
        }

        #endregion Conduit drawing
    }
}
