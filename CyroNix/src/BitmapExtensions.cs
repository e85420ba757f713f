/*
 * Adds a Bitmap extension that returns a faded copy by drawing the source onto a new transparent
 * bitmap through an alpha-scaling colour matrix and a gamma setting.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace CyroNix
{
    public static class BitmapExtensions
    {
        private static float[][] fadeMatrix = new float[][]{
            new float[]{1, 0, 0, 0, 0},
            new float[]{0, 1, 0, 0, 0},
            new float[]{0, 0, 1, 0, 0},
            new float[]{0, 0, 0, 1, 0},
            new float[]{0, 0, 0, 0, 1}
        };


        public static Bitmap SetOpacity(this Bitmap bitmap, float Opacity, float Gamma = 1)
        {
            var CurrentMatrix = new ColorMatrix(fadeMatrix);
            // Matrix33 scales alpha, so an Opacity of 0.5 turns an opaque pixel (alpha 255) into
            // about 128.
            CurrentMatrix.Matrix33 = Opacity;

            var resultBitmap = new Bitmap(bitmap.Width, bitmap.Height);
            using (Graphics g = Graphics.FromImage(resultBitmap))
            using (ImageAttributes attributes = new ImageAttributes())
            {
                attributes.SetGamma(Gamma, ColorAdjustType.Bitmap);
                attributes.SetColorMatrix(CurrentMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);

                g.Clear(Color.Transparent);
                g.DrawImage(
                    bitmap,
                    new Rectangle(0, 0, resultBitmap.Width, resultBitmap.Height),
                    0,
                    0,
                    bitmap.Width,
                    bitmap.Height,
                    GraphicsUnit.Pixel,
                    attributes);

                // The Graphics and ImageAttributes are disposed on return, but the caller must
                // dispose both the returned bitmap and the source.
                return resultBitmap;
            }
        }
    }
}
