/*
 * ResourceLoader's set-up and the parsers of the text forms its resource files use: colours are
 * "R, G, B" or "A, R, G, B" (or a colour name), points "X, Y" and sizes "Width, Height".
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Windows.Forms;

namespace GalmeNia
{
    public partial class ResourceLoader
    {
        /// <summary>
        /// Opens the three resource files that RuntimeEnvironment names, in the program's folder, and
        /// takes the language from the product key's LangID (else from the user's language).
        /// </summary>
        private ResourceLoader()
        {
            string folder = Application.StartupPath;
            m_stringsManager = ResourceManager.CreateFileBasedResourceManager(RuntimeEnvironment.StringsFileBaseName, folder, null);
            m_untranslatedManager = ResourceManager.CreateFileBasedResourceManager(RuntimeEnvironment.UntranslatedFileBaseName, folder, null);
            m_imageManager = ResourceManager.CreateFileBasedResourceManager(RuntimeEnvironment.ResourceBaseName,
                Path.Combine(folder, RuntimeEnvironment.SkinFolder), null);

            m_nLangID = CultureInfo.CurrentUICulture.LCID;
            try
            {
                object langID = CRegistryAccess.GetInstance().GetAppValue(null, "LangID", false);
                if (langID != null)
                    m_nLangID = Convert.ToInt32(langID);
            }
            catch (stRegError)
            {
            }
            m_cultureInfo = new CultureInfo(m_nLangID);
            SetLangResourceTag();
        }

        private static int[] NumbersFromInfo(string information)
        {
            string[] parts = information.Split(',');
            int[] numbers = new int[parts.Length];
            for (int i = 0; i < parts.Length; i++)
                numbers[i] = int.Parse(parts[i].Trim(), CultureInfo.InvariantCulture);
            return numbers;
        }

        public Color ColorFromInfo(string information)
        {
            if (information.IndexOf(',') < 0)
                return Color.FromName(information.Trim());
            int[] argb = NumbersFromInfo(information);
            return argb.Length == 4 ? Color.FromArgb(argb[0], argb[1], argb[2], argb[3])
                                    : Color.FromArgb(argb[0], argb[1], argb[2]);
        }

        public Point LocationFromInfo(string information)
        {
            int[] xy = NumbersFromInfo(information);
            return new Point(xy[0], xy[1]);
        }

        public Size SizeFromInfo(string information)
        {
            int[] size = NumbersFromInfo(information);
            return new Size(size[0], size[1]);
        }

        /// <summary>
        /// The region of the image's pixels whose alpha is at least alphaThreshold; with scale, the
        /// region is scaled as RuntimeEnvironment scales the windows.
        /// </summary>
        public static Region AlphaBitmapToRegion(Image image, byte alphaThreshold, bool scale)
        {
            Bitmap bitmap = new Bitmap(image);
            Rectangle bounds = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
            BitmapData data = bitmap.LockBits(bounds, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            byte[] pixels = new byte[data.Stride * data.Height];
            System.Runtime.InteropServices.Marshal.Copy(data.Scan0, pixels, 0, pixels.Length);
            bitmap.UnlockBits(data);

            GraphicsPath path = new GraphicsPath();
            for (int y = 0; y < bounds.Height; y++)
            {
                int x = 0;
                while (x < bounds.Width)
                {
                    while (x < bounds.Width && pixels[y * data.Stride + x * 4 + 3] < alphaThreshold)
                        x++;
                    int start = x;
                    while (x < bounds.Width && pixels[y * data.Stride + x * 4 + 3] >= alphaThreshold)
                        x++;
                    if (x > start)
                        path.AddRectangle(new Rectangle(start, y, x - start, 1));
                }
            }
            bitmap.Dispose();

            Region region = new Region(path);
            if (scale)
            {
                Matrix matrix = new Matrix();
                matrix.Scale(RuntimeEnvironment.ScaleX, RuntimeEnvironment.ScaleY);
                region.Transform(matrix);
            }
            return region;
        }
    }
}
