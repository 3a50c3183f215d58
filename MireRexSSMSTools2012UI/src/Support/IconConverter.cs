/*
 * Converts a Windows Forms Icon into a WPF ImageSource. It draws the icon to a GDI bitmap handle
 * and then builds a BitmapSource from that handle.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace MireRex.SSMSTools2012.UI.Support
{
    /// <summary>
    /// This is needed to conver an icon to imagesorce
    /// </summary>
    internal static class IconConverter
    {
        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        internal static ImageSource ConvertToImageSorce(Icon Value, IServiceProvider ServiceProvider)
        {
            IntPtr handle = IntPtr.Zero;
            ImageSource ims = null;
            try
            {
                handle = ((Icon)Value).ToBitmap().GetHbitmap();
                ims = Imaging.CreateBitmapSourceFromHBitmap(
                    handle,
                    IntPtr.Zero,
                    Int32Rect.Empty,
                    BitmapSizeOptions.FromEmptyOptions());

            }
            catch (System.Exception exception)
            {
                // On any failure, including a null icon, the message is shown in a box and the
                // method returns null instead of throwing.
                System.Windows.Forms.MessageBox.Show(exception.Message, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
            finally
            {
                // The handle from GetHbitmap is a GDI object that the garbage collector does not
                // free, so finally releases it whether or not the conversion succeeded.
                if (handle != IntPtr.Zero)
                {
                    DeleteObject(handle);
                }
            }
            return ims;
        }
    }
}
