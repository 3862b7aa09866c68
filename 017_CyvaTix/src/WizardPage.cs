/*
 * Provides a base UserControl for wizard pages that paints a skinned background bitmap, shapes the
 * control's Region from it, and looks up colors and fonts through keyed resources. A host first
 * sets the shared static fonts and tooltip. It then calls DoOneTimeInitialization once, and
 * DoAboutToShow before each display, which applies styles, loads the background and then runs the
 * subclass hook. Backgrounds and colors both go through the same chain: a key for this page type,
 * then one for the current wizard, then a default key, and for colors a hard-coded color last. In
 * the designer, two properties name a .resources file and a key so the background can be
 * previewed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Resources;
using System.Text;

using GalmeNia;
using MelroTix;
using RuntimeEnvironment = GalmeNia.RuntimeEnvironment;

#pragma warning disable 108

namespace CyvaTix
{
	public partial class WizardPage : UserControl
	{
		static WizardPage()
		{
			// Empty
		}

		/// <summary>
		/// Starts with no background, no mark and an empty font cache; m_firstShow starts true so
		/// the first DoAboutToShow loads styles and the background.
		/// </summary>
		public WizardPage()
		{
			m_backgroundImage = null;
			m_marked = false;
            // Gates the style, background and region loading in DoAboutToShow.
            m_firstShow = true;
            m_designModeResFile = null;
            m_designModeBackgroundKey = null;
            // Per-page cache of fonts built by GetTitleFontWithPointSize and
            // GetButtonFontWithPointSize.
            m_fontList = new List<Font>();
		}

		/// <summary>
		/// Sets the label font shared by every WizardPage. GetTitleFontWithPointSize reads it
		/// without a null check, so this must be called before any page asks for a title font.
		/// </summary>
		public static void SetDefaultLabelFont(Font font)
		{
			s_defaultLabelFont  = font;
		}

		/// <summary>
		/// Sets the button font shared by every page; GetButtonFontWithPointSize needs it set
		/// first.
		/// </summary>
		public static void SetDefaultButtonFont(Font font)
		{
			s_defaultButtonFont = font;
		}

		/// <summary>
		/// Sets the ToolTip shared by all pages; SetToolTip uses it without a null check.
		/// </summary>
		public static void SetGlobalToolTipObject(ToolTip toolTip)
		{
			s_globalToolTip = toolTip;
		}

		/// <summary>
		/// Returns the runtime type name, so each subclass gets its own name, which is the segment
		/// used in the page-level resource keys.
		/// </summary>
		public string GetName()
		{
			return GetType().Name;
		}

		/// <summary>
		/// Posts OnDoneShowingAsync to the control's message queue through BeginInvoke, so it runs
		/// after the current message finishes rather than inside this call. BeginInvoke needs the
		/// window handle to exist.
		/// </summary>
		public void InvokeDoneShowingAsync()
		{
			DoneShowingAsyncDelegate doneShowingDelegate = new DoneShowingAsyncDelegate(DoneShowingAsyncHelper);
			BeginInvoke(doneShowingDelegate);
		}
		
		/// <summary>
		/// Runs the subclass hooks in a fixed order: fonts are adjusted before the controls are
		/// initialized, so the controls see the adjusted fonts. Each call adds one more MouseMove
		/// subscription.
		/// </summary>
		public void DoOneTimeInitialization()
		{
			OnAdjustFonts();
			OnInitControls();
			this.MouseMove += new MouseEventHandler(this.OnMouseMove);
		}

		/// <summary>
		/// While m_firstShow is set, the page styles and background are loaded and the Region is
		/// rebuilt from the background before the subclass's OnAboutToShow runs.
		/// </summary>
		public void DoAboutToShow()
		{
			if (m_firstShow)
			{
				// Load all of the styles from the resource file
				OnApplyPageStyles();

                // Load the background graphic if not already done
                SetBackgroundImage(null);

				// Clips the control to a region computed from the background bitmap, so the page's
				// shape follows the image.
				this.Region = ResourceLoader.AlphaBitmapToRegion(m_backgroundImage, 255, false);
			}
			OnAboutToShow();
		}

        /// <summary>
        /// Sets a flag that the page itself never reads; other code sets, clears and queries it
        /// through these three methods.
        /// </summary>
        public void Mark()
        {
            m_marked = true;
        }

        public void ClearMark()
        {
            m_marked = false;
        }

        /// <summary>
        /// MarshalAs U1 marshals the bool as a single byte when the method is called through
        /// interop.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsMarked()
        {
            return m_marked;
        }

        // Virtual methods which sub-classes may overload

        public virtual void OnInitControls()
        {
            // Empty
        }

        /// <summary>
        /// Default hooks do nothing; subclasses override the ones they need.
        /// DoOneTimeInitialization calls OnAdjustFonts and then OnInitControls, DoAboutToShow calls
        /// OnApplyPageStyles and OnAboutToShow, and InvokeDoneShowingAsync leads to
        /// OnDoneShowingAsync.
        /// </summary>
        public virtual void OnPageScaled()
        {
            // Empty
        }

        /// <summary>
        /// Also called by the DesignModeResourceFile setter, so overrides must work in the designer
        /// as well.
        /// </summary>
        public virtual void OnApplyPageStyles()
        {
            // Empty
        }

	    public virtual void OnAdjustFonts()
	    {
            // Empty
	    }

		public virtual void OnAboutToShow()
		{
            // Empty
		}

		public virtual void OnAboutToHide()
		{
            // Empty
		}
		
		public virtual void OnDoneShowingAsync()
		{
            // Empty
		}

		public virtual void UpdateText(string pageTitle, string message1, string message2)
		{
            // Empty
		}

		public virtual void ProgressComplete()
		{
            // Empty
		}

        /// <summary>
        /// Works only in the designer; outside DesignMode the setter stores nothing. The extension
        /// is stripped because CreateFileBasedResourceManager takes a base name and
        /// GetDesignModeResourceDir appends ".resources" itself. For example, "Skin.resX" becomes
        /// "Skin" and "Skin.resources" becomes "Skin".
        /// </summary>
        public string DesignModeResourceFile
        {
            set
            {
                if (DesignMode)
                {
                    try
                    {
                        // The ".resources" check is case-sensitive, while the ".resX" check
                        // ignores case.
                        if (value.EndsWith(".resources"))
                        {
                            m_designModeResFile = value.Substring(0, value.LastIndexOf(".resources"));
                        }
                        else if (value.EndsWith(".resX", StringComparison.OrdinalIgnoreCase))
                        {
                            m_designModeResFile = value.Substring(0, value.LastIndexOf(".resX", StringComparison.OrdinalIgnoreCase));
                        }
                        else
                        {
                            m_designModeResFile = value;
                        }

                        // A failure while loading the designer background is swallowed, and page
                        // styles are still reapplied below.
                        SetDesignerBackgroundImage();
                    }
                    catch (Exception)
                    {
                        // Empty                        
                    }

                    OnApplyPageStyles();
                    // Invalidate is used only once a window handle exists, so setting this
                    // property during construction does not force one.
                    if (IsHandleCreated)
                    {
                        Invalidate();
                    }
                }
            }

            get
            {
                return m_designModeResFile;
            }
        }

        /// <summary>
        /// The key is stored in every mode, but the background is reloaded only in DesignMode. Both
        /// this key and DesignModeResourceFile must be set before SetDesignerBackgroundImage can
        /// find anything.
        /// </summary>
        public string DesignModeBackgroundKey
        {
            set
            {
                m_designModeBackgroundKey = value;

                if (DesignMode)
                {
                    SetDesignerBackgroundImage();
                    if (IsHandleCreated)
                    {
                        Invalidate();
                    }
                }
            }

            get
            {
                return m_designModeBackgroundKey;
            }
        }

        /// <summary>
        /// In the designer, loads the preview background when the control is created, which covers
        /// property values that were set before creation.
        /// </summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();

            if (DesignMode)
            {
                SetDesignerBackgroundImage();
            }
        }

		// Event handlers

		protected override void OnPaint(PaintEventArgs args)
		{
            // Draws the bitmap at its own size from the top-left corner, with no stretching.
            // Without a background, the control paints normally.
            if (m_backgroundImage != null)
            {
                args.Graphics.DrawImage(m_backgroundImage, 0, 0, m_backgroundImage.Width, m_backgroundImage.Height);
            }
            else
            {
                base.OnPaint(args);
            }
		}

		/// <summary>
		/// Any mouse movement over the page hides the current tip from PageManager and raises the
		/// tracker's maintenance event.
		/// </summary>
		protected void OnMouseMove(Object sender, MouseEventArgs e)
		{
            PageManager.GetInstance().HideTip();
            ColorRegionTracker.Private_RaiseMouseMovedMaintenanceEvent();
		}

		// Helpers

        protected string LoadString(string resourceName)
        {
            return ResourceLoader.GetInstance().LoadString(resourceName);
        }

        protected string LoadUntranslatedString(string resourceName)
        {
            return ResourceLoader.GetInstance().LoadUntranslatedString(resourceName);
        }

		/// <summary>
		/// Returns a font like the default label font at pointSize, in three steps. First, the
		/// shared default is returned if its size matches. Next, the cache is searched by size,
		/// name and style. Last, a new font is built and compared with Equals against every cached
		/// font before it is added. For example, with a 9-point default, asking for 9 returns the
		/// shared font itself, while asking for 12 twice creates one 12-point font and returns that
		/// same instance both times.
		/// </summary>
		protected Font GetTitleFontWithPointSize(float pointSize)
		{
            Font f = null;
            if (s_defaultLabelFont.Size == pointSize)
            {
                f = s_defaultLabelFont;
            }

            if (null == f)
            {
                for (int i = 0; i < m_fontList.Count; ++i)
                {
                    // Cached button fonts sit in the same list, so a matching name and style can
                    // also return a font first made for buttons.
                    if (m_fontList[i].Size == pointSize && m_fontList[i].Name == s_defaultLabelFont.Name && m_fontList[i].Style == s_defaultLabelFont.Style)
                    {
                        f = m_fontList[i];
                        break;
                    }
                }
            }

            if (null == f)
            {
                // Copies unit, character set and vertical flag from the default so that only the
                // size differs.
                Font ft = new Font(s_defaultLabelFont.Name, pointSize, s_defaultLabelFont.Style, s_defaultLabelFont.Unit, s_defaultLabelFont.GdiCharSet, s_defaultLabelFont.GdiVerticalFont);
                
                for (int i = 0; i < m_fontList.Count; ++i)
                {
                    if (m_fontList[i].Equals(ft))
                    {
                        f = m_fontList[i];
                        break;
                    }
                }

                if (null == f)
                {
                    // The page's cache keeps the new font, so later requests reuse it instead of
                    // building another.
                    m_fontList.Add(ft);
                    f = ft;
                }
            }

            return f;
		}

        /// <summary>
        /// Same three-step lookup as GetTitleFontWithPointSize, based on the shared button font and
        /// using the same m_fontList cache.
        /// </summary>
        protected Font GetButtonFontWithPointSize(float pointSize)
		{
            Font f = null;
            if (s_defaultButtonFont.Size == pointSize)
            {
                f = s_defaultButtonFont;
            }

            if (null == f)
            {
                for (int i = 0; i < m_fontList.Count; ++i)
                {
                    if (m_fontList[i].Size == pointSize && m_fontList[i].Name == s_defaultButtonFont.Name && m_fontList[i].Style == s_defaultButtonFont.Style)
                    {
                        f = m_fontList[i];
                        break;
                    }
                }
            }

            if (null == f)
            {
                Font ft = new Font(s_defaultButtonFont.Name, pointSize, s_defaultButtonFont.Style, s_defaultButtonFont.Unit, s_defaultButtonFont.GdiCharSet, s_defaultButtonFont.GdiVerticalFont);

                for (int i = 0; i < m_fontList.Count; ++i)
                {
                    if (m_fontList[i].Equals(ft))
                    {
                        f = m_fontList[i];
                        break;
                    }
                }

                if (null == f)
                {
                    m_fontList.Add(ft);
                    f = ft;
                }
            }

            return f;
		}

		/// <summary>
		/// Registers the tip on the ToolTip shared by all pages, which SetGlobalToolTipObject must
		/// have set.
		/// </summary>
		protected void SetToolTip(Control control, string tip)
		{
			s_globalToolTip.SetToolTip(control, tip);
		}

		/// <summary>
		/// Returns PageManager's static current wizard ID.
		/// </summary>
		protected int GetWizardID()
		{
			PageManager pm = PageManager.GetInstance();
			int wizardID = PageManager.GetCurrentWizardID();
			return wizardID;
		}

		/// <summary>
		/// Compares only the low byte of the language ID with the language constant, so any higher
		/// bits do not affect the result. The other language checks below work the same way.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		protected bool IsEnglish()
		{	
            return ((CMainClass.GetInstance().nLangID & 0xFF) == (uint)MelroTix.Language.LANGUAGE_ENGLISH);
		} // End of IsEnglish

        [return: MarshalAs(UnmanagedType.U1)]
        protected bool IsJapanese()
        {
            return ((CMainClass.GetInstance().nLangID & 0xFF) == (uint)MelroTix.Language.LANGUAGE_JAPANESE);
        } // End of IsJapanese

        [return: MarshalAs(UnmanagedType.U1)]
        protected bool IsDutch()
        {
            return ((CMainClass.GetInstance().nLangID & 0xFF) == (uint)MelroTix.Language.LANGUAGE_DUTCH);
        } // End of IsDutch

        [return: MarshalAs(UnmanagedType.U1)]
        protected bool IsFrench()
        {
            return ((CMainClass.GetInstance().nLangID & 0xFF) == (uint)MelroTix.Language.LANGUAGE_FRENCH);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected bool IsGerman()
        {
            return ((CMainClass.GetInstance().nLangID & 0xFF) == (uint)MelroTix.Language.LANGUAGE_GERMAN);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected bool IsItalian()
        {
            return ((CMainClass.GetInstance().nLangID & 0xFF) == (uint)MelroTix.Language.LANGUAGE_ITALIAN);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected bool IsSpanish()
        {
            return ((CMainClass.GetInstance().nLangID & 0xFF) == (uint)MelroTix.Language.LANGUAGE_SPANISH);
        }

        /// <summary>
        /// Each edition test checks one bit of nAppLevel: bit 0 Express, bit 1 Transfer, bit 3
        /// Server, bit 4 Enterprise, bit 5 Essential and bit 6 Mobile. Several can be true at once.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        protected bool IsExpress()
        {
            return ((CMainClass.GetInstance().nAppLevel & 0x01) != 0);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected bool IsEnterprise()
        {
            // In C# the shift binds tighter than the &, so this reads bit 4. For example,
            // nAppLevel 0x18 gives (0x18 >> 4) & 1 = 1, so Enterprise is true; Server is true too,
            // since bit 3 is set.
            return ((CMainClass.GetInstance().nAppLevel >> 4 & 0x01) != 0);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected bool IsServer()
        {
            return ((CMainClass.GetInstance().nAppLevel >> 3 & 0x01) != 0);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected bool IsTransfer()
        {
            return ((CMainClass.GetInstance().nAppLevel >> 1 & 0x01) != 0);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected bool IsEssential()
        {
            return ((CMainClass.GetInstance().nAppLevel >> 5 & 0x01) != 0);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected bool IsMobile()
        {
            return ((CMainClass.GetInstance().nAppLevel >> 6 & 0x01) != 0);
        }

        /// <summary>
        /// Sets only the foreground color, using the font color chain. The child is repainted only
        /// when this page already has a window handle.
        /// </summary>
        protected void ApplyFontStyles(string groupName, Control control)
        {
            Color fontColor = GetFontGroupColor(groupName);
            control.ForeColor = fontColor;

            if (IsHandleCreated)
            {
                control.Invalidate();
            }
        }

        protected void ApplyControlForeColor(string groupName, Control control)
        {
            Color color = GetControlGroupForeColor(groupName);
            control.ForeColor = color;

            if (IsHandleCreated)
            {
                control.Invalidate();
            }
        }

        protected void ApplyControlBackColor(string groupName, Control control)
        {
            Color color = GetControlGroupBackColor(groupName);
            control.BackColor = color;

            if (IsHandleCreated)
            {
                control.Invalidate();
            }
        }

        /// <summary>
        /// Walks the child tree depth first and multiplies each child's font size by scaleFactor,
        /// keeping its family and style. A child whose Font is the same object as its parent's is
        /// not given its own font. For example, at 1.25 a 10-point child becomes 12.5 points.
        /// </summary>
        private void ScaleFont(Control control, float scaleFactor)
        {
            int numControls = 0;

            if (numControls < control.Controls.Count)
            {
                do
                {
                    if (!ReferenceEquals(control.Controls[numControls].Font, control.Font))
                    {
                        // Each call builds a new Font, so running the scaling twice compounds the
                        // factor.
                        control.Controls[numControls].Font = new Font(control.Controls[numControls].Font.FontFamily, control.Controls[numControls].Font.Size * scaleFactor, control.Controls[numControls].Font.Style);
                    }

                    ScaleFont(control.Controls[numControls], scaleFactor);

                    numControls++;
                }
                while (numControls < control.Controls.Count);
            }
        }

        /// <summary>
        /// Does nothing unless custom scaling is active, and then scales by ScaleY. Every direct
        /// child whose Text is not null gets a new font, and deeper levels are scaled only when
        /// recursive is true.
        /// </summary>
        protected void ScaleFont([MarshalAs(UnmanagedType.U1)] bool recursive)
        {
            if (RuntimeEnvironment.GetInstance().IsCustomScaling())
            {
                float scaleFactor = RuntimeEnvironment.ScaleY;
                int numControls = 0;

                if (numControls < Controls.Count)
                {
                    do
                    {
                        if (Controls[numControls].Text != null)
                        {
                            Controls[numControls].Font = new Font(Controls[numControls].Font.FontFamily, Controls[numControls].Font.Size * scaleFactor, Controls[numControls].Font.Style);
                        }

                        if (recursive)
                        {
                            ScaleFont(Controls[numControls], scaleFactor);
                        }

                        numControls++;
                    }
                    while (numControls < Controls.Count);
                }
            }
        }

        /// <summary>
        /// Tries the key for this page type, then the current wizard's key, then the default key,
        /// and uses the first result that is not Color.Empty. It falls back to Black if none is
        /// found. The wizard step is skipped when there is no current wizard context.
        /// </summary>
        protected Color GetFontGroupColor(string groupName)
        {
            ResourceLoader loader = ResourceLoader.GetInstance();

            Color color = Color.Empty;

            string fontKey = GetPageFontStyleKey(groupName);
            if (fontKey != null)
            {
                color = loader.LoadColor(fontKey);
            }

            if (color == Color.Empty)
            {
                fontKey = GetWizardFontStyleKey(groupName);
                if (fontKey != null)
                {
                    color = loader.LoadColor(fontKey);
                }
            }

            if (color == Color.Empty)
            {
                fontKey = GetDefaultFontStyleKey(groupName);
                if (fontKey != null)
                {
                    color = loader.LoadColor(fontKey);
                }
            }

            if (color == Color.Empty)    // Hard code to defaults
            {
                color = Color.Black;
            }

            return color;
        }

        /// <summary>
        /// Uses the same page, wizard and default order for the BackColor keys, and falls back to
        /// White.
        /// </summary>
        protected Color GetControlGroupBackColor(string groupName)
        {
            ResourceLoader loader = ResourceLoader.GetInstance();

            Color color = Color.Empty;

            string fontKey = GetPageControlBackColorKey(groupName);
            if (fontKey != null)
            {
                color = loader.LoadColor(fontKey);
            }

            if (color == Color.Empty)
            {
                fontKey = GetWizardControlBackColorKey(groupName);
                if (fontKey != null)
                {
                    color = loader.LoadColor(fontKey);
                }
            }

            if (color == Color.Empty)
            {
                fontKey = GetDefaultControlBackColorKey(groupName);
                if (fontKey != null)
                {
                    color = loader.LoadColor(fontKey);
                }
            }

            if (color == Color.Empty)    // Hard code to defaults
            {
                color = Color.White;
            }

            return color;
        }

        /// <summary>
        /// Uses the same order for the ForeColor keys, and falls back to Black.
        /// </summary>
        protected Color GetControlGroupForeColor(string groupName)
        {
            ResourceLoader loader = ResourceLoader.GetInstance();

            Color color = Color.Empty;

            string fontKey = GetPageControlForeColorKey(groupName);
            if (fontKey != null)
            {
                color = loader.LoadColor(fontKey);
            }

            if (color == Color.Empty)
            {
                fontKey = GetWizardControlForeColorKey(groupName);
                if (fontKey != null)
                {
                    color = loader.LoadColor(fontKey);
                }
            }

            if (color == Color.Empty)
            {
                fontKey = GetDefaultControlForeColorKey(groupName);
                if (fontKey != null)
                {
                    color = loader.LoadColor(fontKey);
                }
            }

            if (color == Color.Empty)    // Hard code to defaults
            {
                color = Color.Black;
            }

            return color;
        }

        /// <summary>
        /// Any bitmap found by the explicit key is used directly. Otherwise the page key is tried
        /// first with the loader's language tag appended and then without it, followed by the
        /// wizard key and the default key. If nothing loads, the method returns early and
        /// m_backgroundImage keeps its previous value.
        /// </summary>
        protected void SetBackgroundImage(string key)
        {
            ResourceLoader loader = ResourceLoader.GetInstance();
            Bitmap bitmap = null;

            if (key != null)
            {
                bitmap = loader.LoadBitmap(key);
            }

            if (bitmap == null)
            {
                key = GetPageBackgroundKey();
                if (key != null)
                {
                    string langTag = loader.GetLangResourceTag();
                    if (langTag != null)
                    {
                        // For example, with a page key of "S.A.WizardPage.MyPage.Background" and a
                        // tag of "_fr", "S.A.WizardPage.MyPage.Background_fr" is tried first.
                        string langKey = key + langTag;
                        bitmap = loader.LoadBitmap(langKey);
                    }

                    if (bitmap == null)
                    {
                        bitmap = loader.LoadBitmap(key);
                    }
                }

                if (bitmap == null)
                {
                    key = GetWizardBackgroundKey();
                    if (key != null)
                    {
                        bitmap = loader.LoadBitmap(key);
                    }

                    if (bitmap == null)
                    {
                        key = GetDefaultBackgroundKey();
                        if (key != null)
                        {
                            bitmap = loader.LoadBitmap(key);
                        }

                        if (bitmap == null) // If control falls to here, we can't find a valid background image!
                        {
                            return;
                        }
                    }
                }
            }

            m_backgroundImage = bitmap;
        }

        /// <summary>
        /// Clears the preview first, so any failing step leaves the designer with no background.
        /// The validData chain stops at the first missing piece: the file or key not set, no folder
        /// holding the file, or no manager. Any exception, including a failed cast to Bitmap, is
        /// swallowed.
        /// </summary>
        protected void SetDesignerBackgroundImage()
        {
            m_backgroundImage = null;
            
            try
            {
                ResourceManager manager = null;

                object background = null;

                bool validData = true;

                if (m_designModeResFile == null || m_designModeBackgroundKey == null)
                {
                    validData = false;
                }

                string resDir = null;
                if (validData)
                {
                    resDir = GetDesignModeResourceDir(m_designModeResFile);
                    if (resDir == null)
                    {
                        validData = false;
                    }
                }

                if (validData)
                {
                    manager = ResourceManager.CreateFileBasedResourceManager(m_designModeResFile, resDir, null);
                    if (manager == null)
                    {
                        validData = false;
                    }
                }

                if (validData)
                {
                    background = manager.GetObject(m_designModeBackgroundKey);
                    if (background == null)
                    {
                        // Falls back to a fixed default background key when the configured key is
                        // not found in the file.
                        background = manager.GetObject("BounceBack.BBControlCenter.WizardPage.Default.Background");
                    }
                }

                if (manager != null)
                {
                    // The manager is released once the object has been fetched, so the open
                    // resource set is not kept between calls.
                    manager.ReleaseAllResources();
                }

                if (background != null)
                {
                    m_backgroundImage = (Bitmap)(background);
                }
            }
            catch (Exception)
            {
                // Empty                        
            }
        }

        // The folder that holds the design-time resource file (resFile.resources): the
        // program's folder or its skin folder, or null when neither has it.
        protected string GetDesignModeResourceDir(string resFile)
        {
            // The startup folder is checked before its "Skins" subfolder, and the first folder
            // that holds the file wins.
            string[] dirs = { Application.StartupPath, System.IO.Path.Combine(Application.StartupPath, "Skins") };
            foreach (string dir in dirs)
            {
                if (System.IO.File.Exists(System.IO.Path.Combine(dir, resFile + ".resources")))
                {
                    return dir;
                }
            }
            return null;
        }

		// Private methods

		private void DoneShowingAsyncHelper()
		{
			OnDoneShowingAsync();
		}

		/// <summary>
		/// Builds "&lt;SuiteName&gt;.&lt;AppName&gt;.Font.Default.&lt;group&gt;.Color". For
		/// example, the group "Title" gives "S.A.Font.Default.Title.Color". The 300 is only the
		/// builder's starting capacity.
		/// </summary>
		private string GetDefaultFontStyleKey(string groupName)
		{
            StringBuilder sb = new StringBuilder(RuntimeEnvironment.SuiteName, 300);
            sb.Append(".");
            sb.Append(RuntimeEnvironment.AppName);
            sb.Append(".Font.Default.");
            sb.Append(groupName);
            sb.Append(".Color");
			return sb.ToString();
		}

		/// <summary>
		/// Puts the current wizard's name where "Default" would be, and returns null when there is
		/// no current context, so the caller skips this step.
		/// </summary>
		private string GetWizardFontStyleKey(string groupName)
		{
            string key = null;

			WizardContext ctx = PageManager.GetInstance().GetCurrentContext();
			if (ctx != null)
			{
                StringBuilder sb = new StringBuilder(RuntimeEnvironment.SuiteName, 300);
                sb.Append(".");
                sb.Append(RuntimeEnvironment.AppName);
                sb.Append(".Font.");
                sb.Append(ctx.GetWizardName());
                sb.Append(".");
                sb.Append(groupName);
                sb.Append(".Color");
                key = sb.ToString();
			}

			return key;
		}

		/// <summary>
		/// Uses this page's type name, from GetName, as the middle segment.
		/// </summary>
		private string GetPageFontStyleKey(string groupName)
		{
            StringBuilder sb = new StringBuilder(RuntimeEnvironment.SuiteName, 300);
            sb.Append(".");
            sb.Append(RuntimeEnvironment.AppName);
            sb.Append(".Font.");
            sb.Append(this.GetName());
            sb.Append(".");
            sb.Append(groupName);
            sb.Append(".Color");
			return sb.ToString();
		}
        
        /// <summary>
        /// The control keys follow the font key pattern but use a ".Control." segment and end in
        /// ".BackColor" or ".ForeColor".
        /// </summary>
        private string GetDefaultControlBackColorKey(string groupName)
        {
            StringBuilder sb = new StringBuilder(RuntimeEnvironment.SuiteName, 300);
            sb.Append(".");
            sb.Append(RuntimeEnvironment.AppName);
            sb.Append(".Control.Default.");
            sb.Append(groupName);
            sb.Append(".BackColor");
            return sb.ToString();
        }

        private string GetWizardControlBackColorKey(string groupName)
        {
            string key = null;

            WizardContext ctx = PageManager.GetInstance().GetCurrentContext();
            if (ctx != null)
            {
                StringBuilder sb = new StringBuilder(RuntimeEnvironment.SuiteName, 300);
                sb.Append(".");
                sb.Append(RuntimeEnvironment.AppName);
                sb.Append(".Control.");
                sb.Append(ctx.GetWizardName());
                sb.Append(".");
                sb.Append(groupName);
                sb.Append(".BackColor");
                key = sb.ToString();
            }

            return key;
        }

        private string GetPageControlBackColorKey(string groupName)
        {
            StringBuilder sb = new StringBuilder(RuntimeEnvironment.SuiteName, 300);
            sb.Append(".");
            sb.Append(RuntimeEnvironment.AppName);
            sb.Append(".Control.");
            sb.Append(this.GetName());
            sb.Append(".");
            sb.Append(groupName);
            sb.Append(".BackColor");
            return sb.ToString();
        }

        private string GetDefaultControlForeColorKey(string groupName)
        {
            StringBuilder sb = new StringBuilder(RuntimeEnvironment.SuiteName, 300);
            sb.Append(".");
            sb.Append(RuntimeEnvironment.AppName);
            sb.Append(".Control.Default.");
            sb.Append(groupName);
            sb.Append(".ForeColor");
            return sb.ToString();
        }

        private string GetWizardControlForeColorKey(string groupName)
        {
            string key = null;

            WizardContext ctx = PageManager.GetInstance().GetCurrentContext();
            if (ctx != null)
            {
                StringBuilder sb = new StringBuilder(RuntimeEnvironment.SuiteName, 300);
                sb.Append(".");
                sb.Append(RuntimeEnvironment.AppName);
                sb.Append(".Control.");
                sb.Append(ctx.GetWizardName());
                sb.Append(".");
                sb.Append(groupName);
                sb.Append(".ForeColor");
                key = sb.ToString();
            }

            return key;
        }

        private string GetPageControlForeColorKey(string groupName)
        {
            StringBuilder sb = new StringBuilder(RuntimeEnvironment.SuiteName, 300);
            sb.Append(".");
            sb.Append(RuntimeEnvironment.AppName);
            sb.Append(".Control.");
            sb.Append(this.GetName());
            sb.Append(".");
            sb.Append(groupName);
            sb.Append(".ForeColor");
            return sb.ToString();
        }

		/// <summary>
		/// Builds "&lt;SuiteName&gt;.&lt;AppName&gt;.WizardPage.Default.Background", the last key
		/// SetBackgroundImage tries.
		/// </summary>
		private string GetDefaultBackgroundKey()
		{
            StringBuilder sb = new StringBuilder(RuntimeEnvironment.SuiteName, 300);
            sb.Append(".");
            sb.Append(RuntimeEnvironment.AppName);
            sb.Append(".WizardPage.Default.Background");
			return sb.ToString();
		}

		/// <summary>
		/// Returns null without a current wizard context, and SetBackgroundImage then goes on to
		/// the default key.
		/// </summary>
		private string GetWizardBackgroundKey()
		{
            string key = null;

			WizardContext ctx = PageManager.GetInstance().GetCurrentContext();
			if (ctx != null)
			{
                StringBuilder sb = new StringBuilder(RuntimeEnvironment.SuiteName, 300);
                sb.Append(".");
                sb.Append(RuntimeEnvironment.AppName);
                sb.Append(".WizardPage.");
                sb.Append(ctx.GetWizardName());
                sb.Append(".Background");
                key = sb.ToString();
			}

			return key;
		}

		/// <summary>
		/// This is the base key to which SetBackgroundImage appends the language tag.
		/// </summary>
		private string GetPageBackgroundKey()
		{
            StringBuilder sb = new StringBuilder(RuntimeEnvironment.SuiteName, 300);
            sb.Append(".");
            sb.Append(RuntimeEnvironment.AppName);
            sb.Append(".WizardPage.");
            sb.Append(this.GetName());
            sb.Append(".Background");
            return sb.ToString();
		}

		// Member variables
        private delegate void DoneShowingAsyncDelegate();
        /// <summary>
        /// Holds the sized fonts built by this page, shared by label and button lookups; entries
        /// are never removed.
        /// </summary>
        private List<Font> m_fontList;

		/// <summary>
		/// The static fonts are shared by all pages and used as the templates for sized fonts.
		/// </summary>
		private static Font s_defaultLabelFont;
		private static Font s_defaultButtonFont;
		/// <summary>
		/// The bitmap used for painting and for the Region; it is protected, so subclasses can also
		/// read or replace it.
		/// </summary>
		protected Bitmap m_backgroundImage;

		private static ToolTip s_globalToolTip = null;
		private bool m_marked;

        private bool m_firstShow;
        /// <summary>
        /// Holds the base name with the extension stripped, and the key looked up in that file,
        /// both used only by the designer preview.
        /// </summary>
        private string m_designModeResFile;
        private string m_designModeBackgroundKey;
	}
}
