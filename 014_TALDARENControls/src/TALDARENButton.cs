/*
 * A WinForms button that paints itself from four state bitmaps (normal, rollover, pressed,
 * disabled) when a normal image can be found, and otherwise leaves drawing to Button.
 * OnCreateControl reads DrawingMethod once and takes the images from the image properties, a
 * file-based resource set or a ResourceLoader skin key; success sets m_DrawCustom. SetupGeometry
 * scales those images to the control size and builds the control's Region from the normal image's
 * non-transparent pixels. Mouse handlers track hover and press for OnPaint, which picks a bitmap
 * and then draws the text. Image settings take effect only if set before the control is created.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;
using GalmeNia;

namespace TALDARENControls {
	public class TALDARENButton : System.Windows.Forms.Button
	{
		// used to announce mouse "roll-in" or "roll-out"
		public delegate void RolloverEventDelegate(bool over);
		/// <summary>
		/// Raised with true from OnMouseEnter and false from OnMouseLeave; OnMouseMove never raises
		/// it, even when the region test changes the hover flag.
		/// </summary>
		public event RolloverEventDelegate	Rollover;

		/// <summary>
		/// Read only in OnCreateControl; UsingSystem and any value not listed there leave painting
		/// to Button.
		/// </summary>
		public enum DrawMethod
		{
			UsingSystem,
			UsingImages,
			Resource,
			UsingResourceFile
		};

		private DrawMethod							m_DrawingMethod = DrawMethod.UsingSystem;
		
		/// <summary>
		/// Gates every custom path; m_VisibleRegion and the Actual bitmaps exist only once this is
		/// true, and OnMouseMove, OnPaint and DrawText rely on that.
		/// </summary>
		private bool								m_DrawCustom = false;
		/// <summary>
		/// Set only by the left button, but cleared by any button release.
		/// </summary>
		private bool								m_MouseDown = false;
		private bool								m_MouseInRegion = false;
		private bool								m_WantShadow = false;
		/// <summary>
		/// Inset the text box from the visible region's bounds in DrawText; these setters do not
		/// invalidate, so changes show at the next paint.
		/// </summary>
		private float								m_leftMargin = 0.0f;
		private float								m_topMargin = 0.0f;
		private float								m_rightMargin = 0.0f;
		private float								m_bottomMargin = 0.0f;

		private string								m_NormalImageName = string.Empty;
		private string								m_RolloverImageName = string.Empty;
		private string								m_PressedImageName = string.Empty;
		private string								m_DisabledImageName = string.Empty;

		private Bitmap								m_NormalImage = null;
		private Bitmap								m_RolloverImage = null;
		private Bitmap								m_PressedImage = null;
		private Bitmap								m_DisabledImage = null;

		/// <summary>
		/// Copies of the Canon bitmaps scaled to the control size; SetupGeometry owns and disposes
		/// them.
		/// </summary>
		private Bitmap								m_NormalActual = null;
		private Bitmap								m_RolloverActual = null;
		private Bitmap								m_PressedActual = null;
		private Bitmap								m_DisabledActual = null;
		
		/// <summary>
		/// Source image chosen for each state after fallback; these may be the caller's bitmaps or
		/// resource objects, and nothing here disposes them.
		/// </summary>
		private Bitmap								m_NormalCanon = null;
		private Bitmap								m_RolloverCanon = null;
		private Bitmap								m_PressedCanon = null;
		private Bitmap								m_DisabledCanon = null;
		
		private string								m_ResFileBaseName = string.Empty;
		private string								m_ResourceName = string.Empty;
		private System.Resources.ResourceManager	m_ResManager = null;

		private System.Drawing.Region				m_VisibleRegion = null;
		/// <summary>
		/// Images are drawn at the top-left because each Actual bitmap matches the control size.
		/// </summary>
		private static readonly System.Drawing.Point	kOrigin = new Point( 0, 0 );
		private System.Drawing.SolidBrush			m_TextBrush = null;
		private System.Drawing.SolidBrush			m_DisabledBrush = null;
		private System.Drawing.SolidBrush			m_ShadowBrush = null;


		public TALDARENButton()
		{
			// indicate we'll handle our painting
			SetStyle( ControlStyles.UserPaint, true );

			// paint only in response to WM_PAINT
			SetStyle( ControlStyles.AllPaintingInWmPaint, true );
				
			// indicate we want double buffering
			SetStyle( ControlStyles.DoubleBuffer, true );
		}

		public DrawMethod DrawingMethod
		{
			get { return m_DrawingMethod; }
			set { m_DrawingMethod = value; }
		}

		public Bitmap NormalImage
		{
			get { return m_NormalImage; }
			set { m_NormalImage = value; }
		}

		public Bitmap RolloverImage
		{
			get { return m_RolloverImage; }
			set { m_RolloverImage = value; }
		}

		public Bitmap PressedImage
		{
			get { return m_PressedImage; }
			set { m_PressedImage = value; }
		}

		public Bitmap DisabledImage
		{
			get { return m_DisabledImage; }
			set { m_DisabledImage = value; }
		}

		public string ResFileBaseName
		{
			get { return m_ResFileBaseName; }
			set { m_ResFileBaseName = value; }
		}
		
		/// <summary>
		/// A skin key: the button draws the key's Normal, Rollover, Pressed and Disabled images
		/// from the skin that ResourceLoader reads.
		/// </summary>
		public string ResourceName
		{
			get { return m_ResourceName; }
			// Only a non-empty value switches to Resource; clearing the name leaves DrawingMethod
			// as it was.
			set
			{
				m_ResourceName = value;
				if (!string.IsNullOrEmpty(value))
					m_DrawingMethod = DrawMethod.Resource;
			}
		}

		/// <summary>
		/// The skin file that the form designer shows the button from; not used at run time.
		/// </summary>
		public string DesignModeResourceFile { get; set; }

		public string NormalImageName
		{
			get { return m_NormalImageName; }
			set { m_NormalImageName = value; }
		}

		public string RolloverImageName
		{
			get { return m_RolloverImageName; }
			set { m_RolloverImageName = value; }
		}

		public string PressedImageName
		{
			get { return m_PressedImageName; }
			set { m_PressedImageName = value; }
		}

		public string DisabledImageName
		{
			get { return m_DisabledImageName; }
			set { m_DisabledImageName= value; }
		}

		public bool WantShadow
		{
			get { return m_WantShadow; }
			// The only setter here that repaints at once.
			set { m_WantShadow = value; Invalidate(); }
		}

		public float LeftMargin
		{
			get { return m_leftMargin; }
			set { m_leftMargin = value; }
		}

		public float TopMargin
		{
			get { return m_topMargin; }
			set { m_topMargin = value; }
		}

		public float RightMargin
		{
			get { return m_rightMargin; }
			set { m_rightMargin = value; }
		}

		public float BottomMargin
		{
			get { return m_bottomMargin; }
			set { m_bottomMargin = value; }
		}

		//****************************
		// Overrides
		
		protected override void OnCreateControl()
		{
			switch(m_DrawingMethod) 
			{
				case  DrawMethod.UsingImages:
				{
					// Without a normal image the button keeps system drawing; each missing state
					// image falls back to the normal one.
					if(m_NormalImage != null)
					{
						m_NormalCanon = m_NormalImage;

						m_PressedCanon = (m_PressedImage != null) ? m_PressedImage : m_NormalImage;
						m_RolloverCanon = (m_RolloverImage != null) ? m_RolloverImage : m_NormalImage;
						m_DisabledCanon = (m_DisabledImage != null) ? m_DisabledImage : m_NormalImage;
						
						m_DrawCustom = true;
					}
				}
					break;

				case  DrawMethod.UsingResourceFile:
				{
					m_DrawCustom = LoadFileBasedImages();
				}
					break;

				case  DrawMethod.Resource:
				{
					m_DrawCustom = LoadSkinImages();
				}
					break;

				case  DrawMethod.UsingSystem:
				default:
				{
					m_DrawCustom = false;
				}
					break;
			}

			// Turning off Opaque and using a transparent back color lets the parent show through
			// transparent pixels. The brushes are made once, so a later ForeColor change does not
			// alter the text color.
			if(m_DrawCustom) 
			{
				// turn-off system drawing so we can handle it
				SetStyle( ControlStyles.Opaque, false );

				// set the colors
				BackColor = Color.Transparent;
				m_TextBrush = new SolidBrush( ForeColor );
				m_DisabledBrush = new SolidBrush( SystemColors.GrayText );
				m_ShadowBrush = new SolidBrush( Color.FromArgb( 128, Color.Gray ) );
				
				// setup our shape
				SetupGeometry();
			}
		}
		
		protected override void OnMouseDown(MouseEventArgs args)
		{
			// check for left mouse
			if( args.Button == MouseButtons.Left )
			{
				m_MouseDown = true;
			}
			base.OnMouseDown (args);
		}

		protected override void OnMouseUp(MouseEventArgs args)
		{
			m_MouseDown = false;
			base.OnMouseUp (args);
		}

		protected override void OnMouseMove(MouseEventArgs args)
		{
			// Hover counts only over non-transparent pixels. Repainting on every move lets the
			// image switch between rollover and normal as the cursor crosses the shape's edge.
			if(m_DrawCustom) 
			{
				// determine if the mouse is in our visible region
				Point pos = new Point( args.X, args.Y );
				m_MouseInRegion = m_VisibleRegion.IsVisible( pos );
				Invalidate();
				base.OnMouseMove (args);
			}
			else 
			{
				base.OnMouseMove (args);
			}
		}

		protected override void OnMouseEnter(EventArgs args)
		{
			// Entering is treated as being in the region until the next move tests the pixel.
			m_MouseInRegion = true;
			Invalidate();
			raise_Rollover( true );
			base.OnMouseEnter (args);
		}

		protected override void OnMouseLeave(EventArgs args)
		{
			m_MouseInRegion = false;
			Invalidate();
			raise_Rollover( false );
			base.OnMouseLeave (args);
		}

		protected override void OnSizeChanged (EventArgs args)
		{
			// Rescales the bitmaps and rebuilds the region for the new size.
			if(m_DrawCustom) 
			{
				SetupGeometry();
			}
			base.OnSizeChanged (args);
		}
		
		protected override void OnPaint(PaintEventArgs args)
		{
			if(m_DrawCustom) 
			{
				Graphics g = args.Graphics;

				// Disabled overrides everything. Pressed needs both the hover flag and a held left
				// button, so dragging off the shape while pressing shows the normal image.
				if( Enabled ) 
				{	
					if( m_MouseInRegion ) 
					{
						if( m_MouseDown ) 
						{
							g.DrawImage( m_PressedActual, kOrigin );
						}
						else 
						{
							g.DrawImage( m_RolloverActual, kOrigin );
						}
					}
					else 
					{
						g.DrawImage( m_NormalActual, kOrigin );
					}
				}
				else 
				{
					g.DrawImage( m_DisabledActual, kOrigin );
				}

				// The text is drawn after the image so it sits on top.
				string text = Text;
				if( text != null && text.Length > 0 ) 
				{
					DrawText( g, text );
				}
			}
			else 
			{
				base.OnPaint (args);	// let Button do the drawing
			}
		}

		//****************************
		// Functions
		Region ToRegion( Bitmap bitmap )
		{
			// Adds one 1x1 rectangle per pixel with alpha above zero; a 2x2 bitmap opaque only at
			// (0,0) and (1,1) gives a region of two unit squares. Rectangle is a struct, so
			// reusing r does not alter rectangles already added.
			System.Drawing.Drawing2D.GraphicsPath gp = new System.Drawing.Drawing2D.GraphicsPath();
			System.Drawing.Rectangle r = new Rectangle( 0, 0, 1, 1 );
			Color pixel;

			for( int y = 0; y < bitmap.Height; y++ ) 
			{
				for( int x = 0; x < bitmap.Width; x++ ) 
				{
					pixel = bitmap.GetPixel( x, y );
					if( pixel.A > 0 ) 
					{
						r.X = x;
						r.Y = y;
						gp.AddRectangle( r );
					}
				}
			}
			// The path is disposed once the region is built; the caller owns the returned region.
			Region rgn = new Region( gp );
			gp.Dispose();
			return rgn;
		}

		void SetupGeometry()
		{
			System.Drawing.Size size = Size;
			// Each Actual bitmap is rebuilt only when missing or of the wrong size. new
			// Bitmap(image, size) stretches, so a 64x32 image on a 128x32 button is doubled in
			// width.
			if(m_NormalActual == null || m_NormalActual.Height != size.Height || m_NormalActual.Width != size.Width) 
			{
				if(m_NormalActual != null) m_NormalActual.Dispose();
				m_NormalActual		= new Bitmap( m_NormalCanon, size );
			}

			if(m_RolloverActual == null || m_RolloverActual.Height != size.Height || m_RolloverActual.Width != size.Width) 
			{
				if(m_RolloverActual != null) m_RolloverActual.Dispose();
				m_RolloverActual	= new Bitmap( m_RolloverCanon, size );
			}

			if(m_PressedActual == null || m_PressedActual.Height != size.Height || m_PressedActual.Width != size.Width) 
			{
				if(m_PressedActual != null) m_PressedActual.Dispose();
				m_PressedActual		= new Bitmap( m_PressedCanon, size );
			}

			if(m_DisabledActual == null || m_DisabledActual.Height != size.Height || m_DisabledActual.Width != size.Width) 
			{
				if(m_DisabledActual != null) m_DisabledActual.Dispose();
				m_DisabledActual	= new Bitmap( m_DisabledCanon, size );
			}

			// The hit shape always follows the normal image, whichever state is shown. The old
			// region is disposed only after Region points to the new one.
			System.Drawing.Region oldRegion = m_VisibleRegion;
			m_VisibleRegion = ToRegion( m_NormalActual );
			Region = m_VisibleRegion;
			if(oldRegion != null) oldRegion.Dispose();
		}

		/// <summary>
		/// Success depends only on finding the normal image. The resource set is looked up by base
		/// name in the application's startup folder, and each missing state falls back to the
		/// normal image.
		/// </summary>
		bool LoadFileBasedImages()
		{
			bool result = false;
			if( m_ResFileBaseName != null && m_ResFileBaseName.Length > 0 )
			{
			    m_ResManager = ResourceManager.CreateFileBasedResourceManager(m_ResFileBaseName,System.Windows.Forms.Application.StartupPath,null);
				if(m_ResManager != null)
				{
					if( m_NormalImageName.Length > 0 )
					{
						object resImage = m_ResManager.GetObject( m_NormalImageName );
						if(resImage != null) 
						{
							m_NormalCanon = (Bitmap)resImage;
							result = true;
						}
					}

					if( m_PressedImageName.Length > 0 )
					{
						object resImage = m_ResManager.GetObject( m_PressedImageName );
						if(resImage != null) 
						{
							m_PressedCanon = (Bitmap)resImage;
						}
					}
					// Fallback applies only when the normal image was found; otherwise the result
					// is false and the Canon fields go unused.
					if(m_PressedCanon == null && result)
					{
						m_PressedCanon = m_NormalCanon;
					}

					if( m_RolloverImageName.Length > 0 )
					{
						object resImage = m_ResManager.GetObject( m_RolloverImageName );
						if(resImage != null) 
						{
							m_RolloverCanon = (Bitmap)resImage;
						}
					}
					if(m_RolloverCanon == null && result)
					{
						m_RolloverCanon = m_NormalCanon;
					}

					if( m_DisabledImageName.Length > 0 )
					{
						object resImage = m_ResManager.GetObject( m_DisabledImageName );
						if(resImage != null) 
						{
							m_DisabledCanon = (Bitmap)resImage;
						}
					}
					if(m_DisabledCanon == null && result)
					{
						m_DisabledCanon = m_NormalCanon;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Loads the state images of ResourceName; a missing state falls back as ColorRegionTracker's
		/// regions do (Rollover to Normal, Pressed to Rollover, Disabled to Normal).
		/// </summary>
		bool LoadSkinImages()
		{
			// Returns false without touching the other states when the key has no Normal image.
			ResourceLoader loader = ResourceLoader.GetInstance();
			m_NormalCanon = loader.LoadStateImage( m_ResourceName, "Normal" );
			if( m_NormalCanon == null )
				return false;
			m_RolloverCanon = loader.LoadStateImage( m_ResourceName, "Rollover" ) ?? m_NormalCanon;
			m_PressedCanon = loader.LoadStateImage( m_ResourceName, "Pressed" ) ?? m_RolloverCanon;
			m_DisabledCanon = loader.LoadStateImage( m_ResourceName, "Disabled" ) ?? m_NormalCanon;
			return true;
		}

		private void DrawText( Graphics g, string text )
		{
			Font font = Font;
			System.Drawing.StringFormat sf = new System.Drawing.StringFormat();
				
			// Text is laid out in the bounds of the visible region, not the client rectangle;
			// region bounds (4,2,92,28) with left and right margins of 6 give (10,2,80,28).
			RectangleF origbounds = this.m_VisibleRegion.GetBounds( g );
			RectangleF bounds = new RectangleF( 
				origbounds.Left + this.m_leftMargin,
				origbounds.Top + this.m_topMargin,
				origbounds.Width - this.m_leftMargin - this.m_rightMargin,
				origbounds.Height - this.m_topMargin - this.m_bottomMargin
				);

			// The horizontal part of TextAlign maps to Alignment and the vertical part to
			// LineAlignment; a value not listed keeps StringFormat's defaults.
			switch(this.TextAlign)
			{
				case ContentAlignment.TopLeft:
				{
					sf.Alignment = StringAlignment.Near;
					sf.LineAlignment = StringAlignment.Near;
				}
					break;

				case ContentAlignment.TopCenter:
				{
					sf.Alignment = StringAlignment.Center;
					sf.LineAlignment = StringAlignment.Near;
				}
					break;

				case ContentAlignment.TopRight:
				{
					sf.Alignment = StringAlignment.Far;
					sf.LineAlignment = StringAlignment.Near;
				}
					break;

				case ContentAlignment.MiddleLeft:
				{
					sf.Alignment = StringAlignment.Near;
					sf.LineAlignment = StringAlignment.Center;
				}
					break;

				case ContentAlignment.MiddleCenter:
				{
					sf.Alignment = StringAlignment.Center;
					sf.LineAlignment = StringAlignment.Center;
				}
					break;

				case ContentAlignment.MiddleRight:
				{
					sf.Alignment = StringAlignment.Far;
					sf.LineAlignment = StringAlignment.Center;
				}
					break;

				case ContentAlignment.BottomLeft:
				{
					sf.Alignment = StringAlignment.Near;
					sf.LineAlignment = StringAlignment.Far;
				}
					break;

				case ContentAlignment.BottomCenter:
				{
					sf.Alignment = StringAlignment.Center;
					sf.LineAlignment = StringAlignment.Far;
				}
					break;

				case ContentAlignment.BottomRight:
				{
					sf.Alignment = StringAlignment.Far;
					sf.LineAlignment = StringAlignment.Far;
				}
					break;
			}

			// The shadow is drawn one pixel right and down in half-transparent gray, then the box
			// is shifted back so the main text lands on top; disabled buttons get no shadow.
			if( m_WantShadow && Enabled ) 
			{
				bounds.Offset( 1.0f, 1.0f );
				g.DrawString( text, font, m_ShadowBrush, bounds, sf );
				bounds.Offset( -1.0f, -1.0f );
			}
		
			g.DrawString( text, font, (Enabled) ? m_TextBrush : m_DisabledBrush, bounds, sf );
			sf.Dispose();
		}
		
		//****************************
		// Events
		protected void raise_Rollover( bool over )
		{
			// The check skips the call when nothing has subscribed.
			if( Rollover != null ) 
			{
				Rollover( over );
			}
		}
	}
}
