/*
 * Extends Bitmap with a method that returns a faded copy of an image by drawing it through a GDI+
 * color matrix whose alpha scale is the given opacity; the source is left untouched and the caller
 * owns the returned bitmap.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;

namespace ObbeNix
{
    public static class BitmapExtensions
    {
        /// <summary>
        /// Identity 5x5 matrix used as the starting point, so with only Matrix33 changed, red,
        /// green and blue pass through unchanged.
        /// </summary>
        private static float[][] fadeMatrix = new float[][]{
              new float[]{1, 0, 0, 0, 0},
              new float[]{0, 1, 0, 0, 0},
              new float[]{0, 0, 1, 0, 0},
              new float[]{0, 0, 0, 1, 0},
              new float[]{0, 0, 0, 0, 1}
          };

        public static Bitmap SetOpacity(this Bitmap bitmap, float Opacity, float Gamma = 1)
        {
            var colorMatrix = new ColorMatrix(fadeMatrix);
            // Scales each pixel's alpha: 0.5 turns alpha 255 into about 128, 1 keeps the image as
            // it is, and 0 makes it fully transparent.
            colorMatrix.Matrix33 = Opacity;
            //create a blank bitmap the same size as original
            Bitmap newBitmap = new Bitmap(bitmap.Width, bitmap.Height);

            //get a graphics object from the new image
            using (Graphics gfx = Graphics.FromImage(newBitmap))
            using (ImageAttributes attributes = new ImageAttributes())
            {

                //set the color(opacity) of the image
                attributes.SetGamma(Gamma, ColorAdjustType.Bitmap);
                attributes.SetColorMatrix(colorMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);

                // Starts fully transparent so that faded pixels show nothing behind them.
                gfx.Clear(Color.Transparent);

                //now draw the image
                gfx.DrawImage(bitmap,
                    new Rectangle(0, 0, newBitmap.Width, newBitmap.Height),
                    0,
                    0,
                    bitmap.Width,
                    bitmap.Height,
                    GraphicsUnit.Pixel,
                    attributes);

                return newBitmap;
            }
        }
    }
}
