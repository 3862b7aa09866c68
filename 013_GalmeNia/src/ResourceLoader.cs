using System;
using System.Text;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using System.Globalization;
using System.Runtime.InteropServices;

namespace GalmeNia
{
    public partial class ResourceLoader
    {
        /// <summary>
        /// Singleton GetInstance.
        /// </summary>
        /// <returns>ResourceLoader instance.</returns>
        public static ResourceLoader GetInstance()
        {
            if (s_instance == null)
                s_instance = new ResourceLoader();
            return s_instance;
        }

        /// <summary>
        /// Loads a string from the resource file.
        /// </summary>
        /// <param name="resourceName">Resource key.</param>
        /// <returns>Resource string.</returns>
        public string LoadString(string resourceName)
        {
            return m_stringsManager.GetString(resourceName, m_cultureInfo);
        }

        /// <summary>
        /// Loads a un-traslated string from the "other strings" resource file.
        /// </summary>
        /// <param name="resourceName">Resource key.</param>
        /// <returns>Resource string.</returns>
        public string LoadUntranslatedString(string resourceName)
        {
            return m_untranslatedManager.GetString(resourceName);
        }
        
        /// <summary>
        /// Loads a BitMap from the resource file.
        /// If a "Variant" tag has been set, the Variant image
        /// is loaded if it exists, otherwise the default image
        /// is loaded.
        /// </summary>
        /// <param name="resourceName">Bitmap key.</param>
        /// <returns>Requested bitmap, or null.</returns>
        public Bitmap LoadBitmap(string resourceName)
        {
            Bitmap rtnBitmap = null;
            try
            {
                object objResource = null;
                if (m_variantTag != null)
                {
                    StringBuilder variantKey = new StringBuilder(resourceName);
                    variantKey.Append(".Variant.");
                    variantKey.Append(m_variantTag);
                    objResource = m_imageManager.GetObject(variantKey.ToString());
                }

                if (objResource == null)
                {
                    objResource = m_imageManager.GetObject(resourceName);
                    if (objResource == null)
                        return rtnBitmap;
                }
                Bitmap bmp = objResource as Bitmap;

                if (RuntimeEnvironment.GetInstance().IsHighDPI())
                {
                    // on a high DPI system, we must scale the image
                    // this means we will create a new image which is scaled in addition 
                    // to the resource manager returning another instance of the image 
                    Size unscaledSize = bmp.Size;
                    Size scaledSize = this.ScaleSize(unscaledSize);
                    rtnBitmap = new Bitmap(bmp, scaledSize);
                    bmp.Dispose();
                }
                else
                {
                    // the resource manager always returns us a new instance of the bitmap
                    // so save it off for the caller
                    rtnBitmap = bmp;
                }
            }
            catch (Exception)
            {
            }

            return rtnBitmap;
        }

        /// <summary>
        /// Returns font for a super-ordinate control, of the requested point size.
        /// This method is useful for increasing a button's font size on a high 
        /// resolution display.
        /// </summary>
        /// <param name="control">Reference control.</param>
        /// <param name="pointSize">Desired point size for new font.</param>
        /// <returns>New font with the requested point size, or the font from 
        /// reference control.</returns>
        public Font GetButtonFontWithPointSize(Control control, float pointSize)
        {
            Font font = null;
            if (control.Font.Size == pointSize)
            {
                font = control.Font;
            }
            if (font == null)
            {
                font = new Font(
                    control.Font.Name,
                    pointSize,
                    control.Font.Style,
                    control.Font.Unit,
                    control.Font.GdiCharSet,
                    control.Font.GdiVerticalFont);
            }
            return font;
        }

        /// <summary>
        /// Sets a variant tag which can be used with named resources to 
        /// load special instrument variant images.
        /// </summary>
        /// <param name="tag">Tag to identify variant.</param>
        public void SetUIVariant(string tag)
        {
            m_variantTag = tag;
        }

        /// <summary>
        /// Loads color information for a named region from the resource file.
        /// </summary>
        /// <param name="resourceName">Color key.</param>
        /// <returns>Color information.</returns>
        public Color LoadRegionColor(string resourceName)
        {
            string tmpString = resourceName + ".Color";
            return LoadColor(tmpString);
        }

        /// <summary>
        /// Loads color information for a named resource from the resource file.
        /// </summary>
        /// <param name="resourceName">Color key.</param>
        /// <returns>Color information.</returns>
        public Color LoadColor(string resourceName)
        {
            Color forecolor = Color.Empty;
            string colorInformation = null;
            if (m_variantTag != null)
            {
                StringBuilder variantKey = new StringBuilder(resourceName);
                variantKey.Append(".Variant.");
                variantKey.Append(m_variantTag);
                colorInformation = m_imageManager.GetString(variantKey.ToString());
            }

            if (colorInformation == null)
            {
                colorInformation = m_imageManager.GetString(resourceName);
                if (colorInformation == null)
                    return forecolor;
            }

            forecolor = ColorFromInfo(colorInformation);

            return forecolor;
        }

        /// <summary>
        /// Loads a string from the resource file. This method does not
        /// accept a variant tag or Culture Info.
        /// </summary>
        /// <param name="resourceName">key to help text</param>
        /// <returns>loaded help text or null if not found</returns>
        public string LoadHelp(string resourceName)
        {
            return m_imageManager.GetString(resourceName);
        }

        /// <summary>
        /// Loads an image which represents the requested state.
        /// </summary>
        /// <param name="resourceName">Identifies which resource name to load</param>
        /// <param name="state">Click or mouse over.</param>
        /// <returns>Requested button state resource</returns>
        public Bitmap LoadStateImage(string resourceName, string state)
        {
            StringBuilder key = new StringBuilder(resourceName);
            key.Append(".");
            key.Append(state);
            return LoadBitmap(key.ToString());
        }

        /// <summary>
        /// Loads and returns a ContentAlignment enum from the resource file.
        /// </summary>
        /// <param name="resourceName">Resource key.</param>
        /// <returns>Value to use for ContentAlignment property.</returns>
        public ContentAlignment LoadTextAlign(string resourceName)
        {
            string tmpString;
            tmpString = m_imageManager.GetString(resourceName);
            if (String.Compare(tmpString, "TopLeft") == 0)
                return ContentAlignment.TopLeft;
            if (String.Compare(tmpString, "TopCenter") == 0)
                return ContentAlignment.TopCenter;
            if (String.Compare(tmpString, "TopRight") == 0)
                return ContentAlignment.TopRight;

            if (String.Compare(tmpString, "MiddleLeft") == 0)
                return ContentAlignment.MiddleLeft;
            if (String.Compare(tmpString, "MiddleCenter") == 0)
                return ContentAlignment.MiddleCenter;
            if (String.Compare(tmpString, "MiddleRight") == 0)
                return ContentAlignment.MiddleRight;

            if (String.Compare(tmpString, "BottomLeft") == 0)
                return ContentAlignment.BottomLeft;
            if (String.Compare(tmpString, "BottomCenter") == 0)
                return ContentAlignment.BottomCenter;
            if (String.Compare(tmpString, "BottomRight") == 0)
                return ContentAlignment.BottomRight;

            return ContentAlignment.MiddleCenter;
        }

        /// <summary>
        /// Loads a floating point number from the resource file.
        /// </summary>
        /// <param name="resourceName">Resource key.</param>
        /// <returns>Floating point value.</returns>
        public float LoadFloat(string resourceName)
        {
            return (float)Convert.ToDouble(m_imageManager.GetString(resourceName), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Loads location information from the resource file. 
        /// If a "Variant" has been set the corresponding Variant 
        /// location is loaded, otherwise the default location
        /// is loaded.
        /// </summary>
        /// <param name="resourceName">Location key.</param>
        /// <returns>Location information.</returns>
        public Point LoadPoint(string resourceName)
        {
            Point location = Point.Empty;
            string locationInformation = null;

            StringBuilder suffix = new StringBuilder(resourceName);
            suffix.Append(".Location");

            if (m_variantTag != null)
            {
                StringBuilder variantKey = new StringBuilder(suffix.ToString());
                variantKey.Append(".Variant.");
                variantKey.Append(m_variantTag);
                locationInformation = m_imageManager.GetString(variantKey.ToString());
            }

            if (locationInformation == null)
            {
                locationInformation = m_imageManager.GetString(suffix.ToString());
                if (locationInformation == null)
                    return location;
            }

            location = LocationFromInfo(locationInformation);
            return location;
        }

        /// <summary>
        /// Loads location information from the resource file. 
        /// If a "Variant" has been set the corresponding Variant 
        /// location is loaded, otherwise the default location
        /// is loaded.
        /// If RuntimeEnvironment indicates a high DPI resolution, the point will
        /// be scaled upon return.
        /// </summary>
        /// <param name="resourceName">Location key.</param>
        /// <returns>Location information.</returns>
        public Point LoadPointScaled(string resourceName)
        {
            Point location = this.LoadPoint(resourceName);
            if (RuntimeEnvironment.GetInstance().IsHighDPI())
            {
                location = this.ScalePoint(location);
            }
            return location;
        }

        /// <summary>
        /// Loads size information from the resource file. 
        /// If a "Variant" has been set the corresponding Variant 
        /// size is loaded, otherwise the default size
        /// is loaded.
        /// </summary>
        /// <param name="resourceName">Size key.</param>
        /// <returns>Size information.</returns>
        public Size LoadSize(string resourceName)
        {
            Size size = Size.Empty;
            string sizeInformation = null;

            StringBuilder suffix = new StringBuilder(resourceName);
            suffix.Append(".Size");

            if (m_variantTag != null)
            {
                StringBuilder variantKey = new StringBuilder(suffix.ToString());
                variantKey.Append(".Variant.");
                variantKey.Append(m_variantTag);
                sizeInformation = m_imageManager.GetString(variantKey.ToString());
            }

            if (sizeInformation == null)
            {
                sizeInformation = m_imageManager.GetString(suffix.ToString());
                if (sizeInformation == null)
                    return size;
            }

            size = SizeFromInfo(sizeInformation);
            return size;
        }

        /// <summary>
        /// Loads size information from the resource file. 
        /// If a "Variant" has been set the corresponding Variant 
        /// size is loaded, otherwise the default size
        /// is loaded.
        /// If RuntimeEnvironment indicates a high DPI resolution, the size will
        /// be scaled upon return.
        /// </summary>
        /// <param name="resourceName">Size key.</param>
        /// <returns>Size information.</returns>
        public Size LoadSizeScaled(string resourceName)
        {
            Size size = this.LoadSize(resourceName);
            if (RuntimeEnvironment.GetInstance().IsHighDPI())
            {
                size = this.ScaleSize(size);
            }
            return size;
        }

        /// <summary>
        /// Returns scaled point, scaled according to the scaling
        /// factors returned by RuntimeEnvironment
        /// </summary>
        /// <param name="unscaledPoint">point to scale</param>
        /// <returns>Scaled point.</returns>
        public Point ScalePoint(Point unscaledPoint)
        {
            Point scaledPoint;
            int newX;
            int newY;

            newY = (int)((double)RuntimeEnvironment.ScaleY * (float)unscaledPoint.Y);
            newX = (int)((double)RuntimeEnvironment.ScaleX * (float)unscaledPoint.X);

            scaledPoint = new Point(newX, newY);

            return scaledPoint;
        }

        /// <summary>
        /// Returns scaled size, scaled according to the scaling
        /// factors returned by RuntimeEnvironment
        /// </summary>
        /// <param name="unscaledSize">Size to scale.</param>
        /// <returns>Scaled size.</returns>
        public Size ScaleSize(Size unscaledSize)
        {
            Size scaledSize;
            int newWidth;
            int newHeight;

            newWidth = (int)((double)RuntimeEnvironment.ScaleX * (float)unscaledSize.Width);
            newHeight = (int)((double)RuntimeEnvironment.ScaleY * (float)unscaledSize.Height);

            scaledSize = new Size(newWidth, newHeight);

            return scaledSize;
        }

        /// <summary>
        /// Scales the unscaled width.
        /// </summary>
        /// <param name="unscaledWidth">Width to scale.</param>
        /// <returns>Scaled width</returns>
        public int ScaleWidth(int unscaledWidth)
        {
            return (int)((double)RuntimeEnvironment.ScaleX *
                (float)unscaledWidth);
        }

        /// <summary>
        /// Scales the unscaled height.
        /// </summary>
        /// <param name="unscaledHeight">Height to scale.</param>
        /// <returns>Scaled height.</returns>
        public int ScaleHeight(int unscaledHeight)
        {
            return (int)((double)RuntimeEnvironment.ScaleY *
                (float)unscaledHeight);
        }

        /// <summary>
        /// Gets a SizeF object for the current scaling factor.
        /// </summary>
        /// <returns>SizeF include scaling factors.</returns>
        public SizeF GetScalingFactor()
        {
            SizeF scalingFactor;

            scalingFactor = new SizeF(RuntimeEnvironment.ScaleX, RuntimeEnvironment.ScaleY);

            return scalingFactor;
        }

        /// <summary>
        /// Gets the current Language ID.
        /// </summary>
        /// <returns>Current Language ID.</returns>
        public int GetLangID()
        {
            return m_nLangID;
        }

        /// <summary>
        /// Gets the current Language Resource Tag.
        /// </summary>
        /// <returns>Current Language Resource Tag.</returns>
        public string GetLangResourceTag()
        {
            return m_langResourceTag;
        }

        /// <summary>
        /// Gets the current culture.
        /// </summary>
        /// <returns>Current culture.</returns>
        public CultureInfo GetCulture()
        {
            return m_cultureInfo;
        }

        private void SetLangResourceTag()
        {
            switch (m_nLangID)
            {
                case 1032: // greek
                case 1033: // English
                case 3081: // Australian 
                case 5129: // New Zealand
                default:
                    m_langResourceTag = null;
                    break;
                case 1041: // Japanese
                    m_langResourceTag = ".ja";
                    break;
                case 1031: // German
                    m_langResourceTag = ".de";
                    break;
                case 1034: // Spanish
                case 3082:
                    m_langResourceTag = ".es";
                    break;
                case 1040: // Italian 
                    m_langResourceTag = ".it";
                    break;
                case 1043: // Netherlands 
                    m_langResourceTag = ".nl";
                    break;
                case 1036: // French
                    m_langResourceTag = ".fr";
                    break;
            }
        }

        private static ResourceLoader s_instance = null;
        private ResourceManager m_stringsManager;
        private ResourceManager m_untranslatedManager;
        private ResourceManager m_imageManager;
        private CultureInfo m_cultureInfo;
        private int m_nLangID;
        private string m_variantTag;
        private string m_langResourceTag;
    } // end class
}
