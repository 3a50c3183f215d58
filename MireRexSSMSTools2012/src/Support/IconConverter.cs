/*
 * Converts images for COM-facing UI: one static method turns a System.Drawing image into an OLE
 * IPictureDisp, and the other scales an image to fit a box. Deriving from AxHost gives access to
 * its protected static GetIPictureDispFromPicture, and the private constructor means no instance
 * is created outside the class.
 */
using System;
using System.Windows.Forms;
using stdole;
using System.Drawing;

namespace MireRex.SSMSTools2012.Support
{
    /// <summary>
    /// Provides an iconconverter.
    /// </summary>
    public class IconConverter : AxHost
    {
        private IconConverter()
            : base(String.Empty)
        {
        }

        /// <summary>
        /// Gets the IPicture from an given image.
        /// </summary>
        /// <param name="image">The image.</param>
        /// <returns></returns>
        public static IPictureDisp GetIPictureDispFromImage(Image image)
        {
            IPictureDisp result = null;

            result = (IPictureDisp)AxHost.GetIPictureDispFromPicture(image);

            return result;
        }

        /// <summary>
        /// Resizes the given image.
        /// </summary>
        /// <param name="Image">The image.</param>
        /// <param name="Width">The width.</param>
        /// <param name="Height">The height.</param>
        /// <returns></returns>
        public static Image ResizeImage(Image Image, float Width, float Height)
        {
            Bitmap result = null;

            float xRatio = 0;
            int newWidth = 0;
            int newHeight = 0;
            System.Drawing.SolidBrush blueBrush = null;
            Graphics Graph = null;

            try
            {
                // The smaller scale factor keeps the aspect ratio while fitting both sides.
                // Example: a 200x100 image into 50x50 gives min(0.25, 0.5) = 0.25, so it is drawn
                // at 50x25.
                xRatio = Math.Min(Width / Image.Width, Height / Image.Height);

                result = new Bitmap(Convert.ToInt32(Width), Convert.ToInt32(Height));
                Graph = Graphics.FromImage(result);

                newWidth = Convert.ToInt32(Image.Width * xRatio);
                newHeight = Convert.ToInt32(Image.Height * xRatio);

                blueBrush = new System.Drawing.SolidBrush(Color.Transparent);
                Graph.FillRectangle(blueBrush, new RectangleF(0, 0, Width, Height));
                // Centers the scaled image. In the example, (50 - 25) / 2 = 12.5 rounds to 12, so
                // it is drawn at (0, 12).
                Graph.DrawImage(Image, Convert.ToInt32((Width - newWidth) / 2), Convert.ToInt32((Height - newHeight) / 2), newWidth, newHeight);
            }
            catch (Exception)
            {
                // On any exception, an unscaled copy of the source image is returned instead.
                result = new System.Drawing.Bitmap(Image);
            }

            return result;
        }

    }
}
