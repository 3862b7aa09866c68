/*
 * Slices a skin bitmap into a grid of three rows of five pieces and redraws it at any size by
 * stretching the variable pieces and copying the fixed ones unchanged; it also owner-draws list
 * view column headers in a loaded color. Rectangles lays the grid out in eighths of the source
 * size, and Images crops one bitmap for each rectangle. AsymmetricalBackground builds both once
 * from a loaded resource. After that, a resize only rewrites rectangle sizes and offsets and marks
 * the rendered image and region stale, and both are rebuilt on the next GetImage or GetRegion
 * call. ListViewCustomizer keeps its ListView's draw events hooked until Release is called.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;
using Microsoft.Win32;


namespace GalmeNia
{
	#region Resource Management
	#region Structures

	/// <summary>
	/// Fifteen source rectangles in three rows of five. Across, the widths run 2, 1, 2, 1 and 2
	/// eighths of the bitmap width. Down, the heights run 2, 4 and 2 eighths of the bitmap height,
	/// so at the original size the pieces tile the whole bitmap.
	/// </summary>
	internal struct Rectangles
	{
		public Rectangle leftTopFixed;
		public Rectangle leftTopVariable;
		public Rectangle middleTopFixed;
		public Rectangle rightTopVariable;
		public Rectangle rightTopFixed;
		public Rectangle leftEdgeVariable;
		public Rectangle middleLeftVariable;
		public Rectangle middleVariable;
		public Rectangle middleRightVariable;
		public Rectangle rightEdgeVariable;
		public Rectangle leftBottomFixed;
		public Rectangle leftBottomVariable;
		public Rectangle middleBottomFixed;
		public Rectangle rightBottomVariable;
		public Rectangle rightBottomFixed;

		/// <summary>
		/// Returns count*width/8 rounded to the nearest integer, with halves rounded up because a
		/// remainder of 4 or more adds one. For example, eighths(1, 100) is 12 remainder 4, giving
		/// 13, and eighths(2, 100) is exactly 25.
		/// </summary>
		public int eighths( int count, int width )
		{
			int intResult;
			int rem;

			intResult = Math.DivRem( count * width, 8, out rem );
			if ( rem >= 4 )
				intResult += 1;

			return intResult;
		}

		/// <summary>
		/// Lays the five top-row rectangles side by side from x = 0. Each X is the running sum of
		/// the widths before it. For an 80 by 80 bitmap the fixed pieces are 20 wide and the
		/// variable ones 10, so the X offsets are 0, 20, 30, 50 and 60, and the row ends at 80.
		/// </summary>
		public void InitTopRow( int bmpWidth, int bmpHeight )
		{
			int runningOffset;
			int fixedEdgeCorners, normalFixedWidth;
			int topFixedCorners, topVariableWidth;

			// top row components
			topFixedCorners = eighths( 2, bmpWidth );
			normalFixedWidth = eighths( 1, bmpWidth );
			fixedEdgeCorners = eighths( 2, bmpHeight );
			topVariableWidth = normalFixedWidth;

			// Every top-row piece starts at y = 0 and is two eighths of the bitmap height tall.
			leftTopFixed = new Rectangle( 0, 0, topFixedCorners, fixedEdgeCorners );
			runningOffset = leftTopFixed.Width;
			leftTopVariable = new Rectangle( runningOffset, 0, topVariableWidth, fixedEdgeCorners );
			runningOffset = leftTopVariable.Width + runningOffset;
			middleTopFixed = new Rectangle( runningOffset, 0, topFixedCorners, fixedEdgeCorners );
			runningOffset = middleTopFixed.Width + runningOffset;
			rightTopVariable = new Rectangle( runningOffset, 0, topVariableWidth, fixedEdgeCorners );
			runningOffset = rightTopVariable.Width + runningOffset;
			rightTopFixed = new Rectangle( runningOffset, 0, topFixedCorners, fixedEdgeCorners );
		}

		public void InitMiddleRow( int bmpWidth, int bmpHeight )
		{
			int runningOffset;
			int fixedEdgeCorners, normalFixedWidth;
			int topFixedCorners, topVariableWidth, verticalEdgeHeight;

			// middle row components
			topFixedCorners = eighths( 2, bmpWidth );
			normalFixedWidth = eighths( 1, bmpWidth );
			fixedEdgeCorners = eighths( 2, bmpHeight );
			// The middle row starts below the top row and spans the middle four eighths of the
			// height, for example y = 20 and height 40 for an 80-pixel-high bitmap.
			verticalEdgeHeight = eighths( 4, bmpHeight );
			topVariableWidth = normalFixedWidth;

			// The X offsets and widths repeat the top row's pattern, so the columns line up
			// vertically with the pieces above.
			leftEdgeVariable = new Rectangle( 0, fixedEdgeCorners, topFixedCorners, verticalEdgeHeight );
			runningOffset = leftEdgeVariable.Width;
			middleLeftVariable = new Rectangle( runningOffset, fixedEdgeCorners, topVariableWidth, verticalEdgeHeight );
			runningOffset = middleLeftVariable.Width + runningOffset;
			middleVariable = new Rectangle( runningOffset, fixedEdgeCorners, topFixedCorners, verticalEdgeHeight );
			runningOffset = middleVariable.Width + runningOffset;
			middleRightVariable = new Rectangle( runningOffset, fixedEdgeCorners, topVariableWidth, verticalEdgeHeight );
			runningOffset = middleRightVariable.Width + runningOffset;
			rightEdgeVariable = new Rectangle( runningOffset, fixedEdgeCorners, topFixedCorners, verticalEdgeHeight );
		}

		public void InitBottomRow( int bmpWidth, int bmpHeight )
		{
			int runningOffset;
			int fixedEdgeCorners, normalFixedWidth;
			int topFixedCorners, topVariableWidth;
			int bottomOffset;

			// bottom row components
			topFixedCorners = eighths( 2, bmpWidth );
			normalFixedWidth = eighths( 1, bmpWidth );
			fixedEdgeCorners = eighths( 2, bmpHeight );
			// The bottom row starts six eighths down, right after the top row and the middle row,
			// and it reuses the top row's widths and height.
			bottomOffset = eighths( 6, bmpHeight );
			topVariableWidth = normalFixedWidth;

			leftBottomFixed = new Rectangle( 0, bottomOffset, topFixedCorners, fixedEdgeCorners );
			runningOffset = leftBottomFixed.Width;
			leftBottomVariable = new Rectangle( runningOffset, bottomOffset, topVariableWidth, fixedEdgeCorners );
			runningOffset = leftBottomVariable.Width + runningOffset;
			middleBottomFixed = new Rectangle( runningOffset, bottomOffset, topFixedCorners, fixedEdgeCorners );
			runningOffset = middleBottomFixed.Width + runningOffset;
			rightBottomVariable = new Rectangle( runningOffset, bottomOffset, topVariableWidth, fixedEdgeCorners );
			runningOffset = rightBottomVariable.Width + runningOffset;
			rightBottomFixed = new Rectangle( runningOffset, bottomOffset, topFixedCorners, fixedEdgeCorners );
		}
	}

	/// <summary>
	/// Holds one cropped bitmap for each entry in Rectangles, under the same field names. The Init
	/// methods must be given rectangles already laid out for the source bitmap.
	/// </summary>
	internal struct Images
	{
		public Bitmap leftTopFixed;
		public Bitmap leftTopVariable;
		public Bitmap middleTopFixed;
		public Bitmap rightTopVariable;
		public Bitmap rightTopFixed;
		public Bitmap leftEdgeVariable;
		public Bitmap middleLeftVariable;
		public Bitmap middleVariable;
		public Bitmap middleRightVariable;
		public Bitmap rightEdgeVariable;
		public Bitmap leftBottomFixed;
		public Bitmap leftBottomVariable;
		public Bitmap middleBottomFixed;
		public Bitmap rightBottomVariable;
		public Bitmap rightBottomFixed;

		/// <summary>
		/// Reads every pixel and plays the system beep once for each pixel whose alpha is below
		/// 255. It gives audible feedback only and returns nothing.
		/// </summary>
		public static void AssertNoTransparent( Bitmap bitmap )
		{
			for( int x = 0; x < bitmap.Width; x++ )
			{
				for( int y = 0; y < bitmap.Height; y++ )
				{
					Color pixelColor = bitmap.GetPixel( x, y );
					if( pixelColor.A < 0xFF )
						System.Media.SystemSounds.Beep.Play();
				}
			}
		}

		/// <summary>
		/// Crops the five top-row pieces out of the source using the matching rectangles. The
		/// middle and bottom methods do the same for their rows.
		/// </summary>
		public void InitTopRow( Bitmap bitmap, Rectangles rects )
		{
			leftTopFixed = CropBitmap( bitmap, rects.leftTopFixed );
			leftTopVariable = CropBitmap( bitmap, rects.leftTopVariable );
			middleTopFixed = CropBitmap( bitmap, rects.middleTopFixed );
			rightTopVariable = CropBitmap( bitmap, rects.rightTopVariable );
			rightTopFixed = CropBitmap( bitmap, rects.rightTopFixed );
		}

		public void InitMiddleRow( Bitmap bitmap, Rectangles rects )
		{
			leftEdgeVariable = CropBitmap( bitmap, rects.leftEdgeVariable );
			middleLeftVariable = CropBitmap( bitmap, rects.middleLeftVariable );
			middleVariable = CropBitmap( bitmap, rects.middleVariable );
			middleRightVariable = CropBitmap( bitmap, rects.middleRightVariable );
			rightEdgeVariable = CropBitmap( bitmap, rects.rightEdgeVariable );
		}

		public void InitBottomRow( Bitmap bitmap, Rectangles rects )
		{
			leftBottomFixed = CropBitmap( bitmap, rects.leftBottomFixed );
			leftBottomVariable = CropBitmap( bitmap, rects.leftBottomVariable );
			middleBottomFixed = CropBitmap( bitmap, rects.middleBottomFixed );
			rightBottomVariable = CropBitmap( bitmap, rects.rightBottomVariable );
			rightBottomFixed = CropBitmap( bitmap, rects.rightBottomFixed );
		}

		/// <summary>
		/// Returns a new bitmap the size of sourceBounds that holds that area of the source, copied
		/// to (0, 0) pixel for pixel. The source bitmap itself is left unchanged.
		/// </summary>
		public Bitmap CropBitmap( Bitmap source, Rectangle sourceBounds )
		{
			Bitmap bmpCropped = new Bitmap( sourceBounds.Width, sourceBounds.Height );
			Graphics grfxCropped = Graphics.FromImage( bmpCropped );
			{
				Rectangle croppedBounds = new Rectangle( 0, 0, sourceBounds.Width, sourceBounds.Height );
				grfxCropped.DrawImage( source, croppedBounds, sourceBounds, GraphicsUnit.Pixel );
				grfxCropped.Dispose();
			}
			return bmpCropped;
		}
	}
	#endregion
	#region Scalable backgrounds
	/// <summary>
	/// Resizable skin background built from a single bitmap resource. It keeps the cropped pieces
	/// from construction and lays them out again for each new width or height.
	/// </summary>
	public class AsymmetricalBackground
	{
		/// <summary>
		/// The image starts clean and the region starts dirty. Until the first resize, GetImage
		/// returns the loaded bitmap itself, and the first GetRegion builds the region from it. The
		/// rectangles must be initialized before the images, because the crops are taken from them.
		/// A missing resource throws ResourceMissingException.
		/// </summary>
		public AsymmetricalBackground( string resourceName )
		{
			mImageDirty = false;
			mRegionDirty = true;

			Bitmap bmpTemp; 
			if( null != ( bmpTemp = ResourceLoader.GetInstance().LoadBitmap( resourceName ) ) )
			{
				// Set bitmap attributes
				mImage = bmpTemp;
				mWidth = bmpTemp.Width;
				mHeight = mImage.Height;

				InitializeRectangles();
				InitializeImages();
			}
			else
				throw new ResourceMissingException( string.Format( "Can't find the resource \"{0}\"", resourceName ) );
		}

		/// <summary>
		/// Redraws the composite only when a size change has marked it dirty, then clears the flag
		/// so later calls return the cached bitmap.
		/// </summary>
		public Bitmap GetImage()
		{
			if( mImageDirty )
			{
				RenderImage();
				mImageDirty = false;
			}
			return mImage;
		}

		/// <summary>
		/// The region comes from the current image, so a pending redraw happens first. Otherwise
		/// the region would trace the image from before the last resize. The call passes 100 and
		/// false to ResourceLoader.AlphaBitmapToRegion.
		/// </summary>
		public Region GetRegion()
		{
			if( mRegionDirty )
			{
				if( mImageDirty )
				{
					RenderImage();
					mImageDirty = false;
				}

				mRegion = ResourceLoader.AlphaBitmapToRegion( mImage, 100, false );

				mRegionDirty = false;
			}
			return mRegion;
		}

		/// <summary>
		/// Applies the width (size.Width) and then the height (size.Height) separately. Only a
		/// dimension that actually changed updates its rectangles and marks both caches dirty, so
		/// setting the same size again costs nothing.
		/// </summary>
		public void SetSize( Size size )
		{
			int newHeight = size.Width;
			if( newHeight != mWidth )
			{
				mWidth = newHeight;
				UpdateRectangleWidths();
				mImageDirty = true;
				mRegionDirty = true;
			}

			int newWidth = size.Height;
			if( newWidth != mHeight )
			{
				mHeight = newWidth;
				UpdateRectangleHeights();
				mImageDirty = true;
				mRegionDirty = true;
			}
		}

		public void SetWidth( int width )
		{
			if( width != mWidth )
			{
				mWidth = width;
				UpdateRectangleWidths();
				mImageDirty = true;
				mRegionDirty = true;
			}
		}

		public void SetHeight( int height )
		{
			if( height != mHeight )
			{
				mHeight = height;
				UpdateRectangleHeights();
				mImageDirty = true;
				mRegionDirty = true;
			}
		}

		public int GetWidth()
		{
			return mWidth;
		}

		public int GetHeight()
		{
			return mHeight;
		}

		public Size GetSize()
		{
			Size size = new Size( mWidth, mHeight );
			return size;
		}

		/// <summary>
		/// Replaces mImage with a fresh bitmap of the current size and draws the pieces kept from
		/// construction into it. The variable pieces are scaled to their rectangles plus 15 extra
		/// pixels in each direction they stretch. The fixed corner and middle pieces are drawn
		/// last, at their own rectangles, so they cover that overdraw.
		/// </summary>
		private void RenderImage()
		{
			Bitmap bmpOut = new Bitmap( mWidth, mHeight );
			mImage = bmpOut;
			Graphics grfx = Graphics.FromImage( bmpOut );
			{
				// Top-row variable pieces stretch only horizontally, so only their width gets the
				// extra 15 pixels.
				grfx.DrawImage( mComponentImages.leftTopVariable, mComponentRects.leftTopVariable.X, mComponentRects.leftTopVariable.Y, mComponentRects.leftTopVariable.Width + 15, mComponentRects.leftTopVariable.Height );
				grfx.DrawImage( mComponentImages.rightTopVariable, mComponentRects.rightTopVariable.X, mComponentRects.rightTopVariable.Y, mComponentRects.rightTopVariable.Width + 15, mComponentRects.rightTopVariable.Height );

				// In the middle row, the edge pieces and the center stretch only vertically, while
				// the two pieces between them stretch both ways.
				grfx.DrawImage( mComponentImages.leftEdgeVariable, mComponentRects.leftEdgeVariable.X, mComponentRects.leftEdgeVariable.Y, mComponentRects.leftEdgeVariable.Width, mComponentRects.leftEdgeVariable.Height + 15 );
				grfx.DrawImage( mComponentImages.middleLeftVariable, mComponentRects.middleLeftVariable.X, mComponentRects.middleLeftVariable.Y, mComponentRects.middleLeftVariable.Width + 15, mComponentRects.middleLeftVariable.Height + 15 );
				grfx.DrawImage( mComponentImages.middleVariable, mComponentRects.middleVariable.X, mComponentRects.middleVariable.Y, mComponentRects.middleVariable.Width, mComponentRects.middleVariable.Height + 15 );
				grfx.DrawImage( mComponentImages.middleRightVariable, mComponentRects.middleRightVariable.X, mComponentRects.middleRightVariable.Y, mComponentRects.middleRightVariable.Width + 15, mComponentRects.middleRightVariable.Height + 15 );
				grfx.DrawImage( mComponentImages.rightEdgeVariable, mComponentRects.rightEdgeVariable.X, mComponentRects.rightEdgeVariable.Y, mComponentRects.rightEdgeVariable.Width, mComponentRects.rightEdgeVariable.Height + 15 );

				grfx.DrawImage( mComponentImages.leftBottomVariable, mComponentRects.leftBottomVariable.X, mComponentRects.leftBottomVariable.Y, mComponentRects.leftBottomVariable.Width + 15, mComponentRects.leftBottomVariable.Height );
				grfx.DrawImage( mComponentImages.rightBottomVariable, mComponentRects.rightBottomVariable.X, mComponentRects.rightBottomVariable.Y, mComponentRects.rightBottomVariable.Width + 15, mComponentRects.rightBottomVariable.Height );

				// Draw fixed images
				grfx.DrawImage( mComponentImages.leftTopFixed, mComponentRects.leftTopFixed );
				// The fixed rectangles keep the width from construction, so these pieces are drawn
				// at their cropped size without scaling.
				grfx.DrawImage( mComponentImages.middleTopFixed, mComponentRects.middleTopFixed );
				grfx.DrawImage( mComponentImages.rightTopFixed, mComponentRects.rightTopFixed );

				grfx.DrawImage( mComponentImages.leftBottomFixed, mComponentRects.leftBottomFixed );
				grfx.DrawImage( mComponentImages.middleBottomFixed, mComponentRects.middleBottomFixed );
				grfx.DrawImage( mComponentImages.rightBottomFixed, mComponentRects.rightBottomFixed );

				grfx.Dispose();
			}
		}

		/// <summary>
		/// Builds the grid from the loaded bitmap's own size. This runs once, before any resize
		/// moves the rectangles.
		/// </summary>
		private void InitializeRectangles()
		{
			mComponentRects.InitTopRow( mWidth, mHeight );
			mComponentRects.InitMiddleRow( mWidth, mHeight );
			mComponentRects.InitBottomRow( mWidth, mHeight );
		}

		private void InitializeImages()
		{
			mComponentImages.InitTopRow( mImage, mComponentRects );
			mComponentImages.InitMiddleRow( mImage, mComponentRects );
			mComponentImages.InitBottomRow( mImage, mComponentRects );
		}

		/// <summary>
		/// Shares the width left over after the three fixed top pieces between the two variable
		/// columns, then recomputes every X that depends on them. The middle row copies the top
		/// row's columns, and the bottom row repeats the split using its own fixed widths.
		/// </summary>
		private void UpdateRectangleWidths()
		{
			// For example, fixed widths of 20 and mWidth = 201 leave 141. If mWidth is smaller
			// than the sum of the fixed widths, this value and both halves come out negative.
			int totalVariableWidth = mWidth - mComponentRects.leftTopFixed.Width - mComponentRects.middleTopFixed.Width - mComponentRects.rightTopFixed.Width;
			int halfVariableWidth = totalVariableWidth  / 2;
			// The left column gets the rounded-down half and the right column the rest, so 141
			// splits into 70 and 71 and the row still sums to mWidth.
			int halfVariableWidthRemainder = totalVariableWidth - halfVariableWidth;

			mComponentRects.leftTopVariable.Width = halfVariableWidth;
			mComponentRects.rightTopVariable.Width = halfVariableWidthRemainder;

			// Each X is the sum of the widths to its left, giving 20, 90, 110 and 181 for the
			// example above.
			mComponentRects.middleTopFixed.X = mComponentRects.leftTopVariable.Width + mComponentRects.leftTopFixed.Width;
			mComponentRects.rightTopVariable.X = mComponentRects.leftTopFixed.Width + mComponentRects.middleTopFixed.Width + mComponentRects.leftTopVariable.Width;
			mComponentRects.rightTopFixed.X = mComponentRects.leftTopFixed.Width + mComponentRects.leftTopVariable.Width + mComponentRects.rightTopVariable.Width + mComponentRects.middleTopFixed.Width;

			// The middle row's columns take their X and width from the top row, so this must run
			// after the top-row values are set. The left edge stays at x = 0 with its original
			// width.
			mComponentRects.middleLeftVariable.Width = mComponentRects.leftTopVariable.Width;
			mComponentRects.middleVariable.X = mComponentRects.middleTopFixed.X;
			mComponentRects.middleVariable.Width = mComponentRects.middleTopFixed.Width;
			mComponentRects.middleRightVariable.X = mComponentRects.rightTopVariable.X;
			mComponentRects.middleRightVariable.Width = mComponentRects.rightTopVariable.Width;

			mComponentRects.rightEdgeVariable.X = mComponentRects.rightTopFixed.X;

			// The bottom row repeats the same split and the same offset sums with its own widths,
			// which equal the top row's because both come from the same eighths.
			mComponentRects.leftBottomVariable.Width = halfVariableWidth; 
			mComponentRects.rightBottomVariable.Width = halfVariableWidthRemainder;
			mComponentRects.middleBottomFixed.X = mComponentRects.leftBottomFixed.Width + mComponentRects.leftBottomVariable.Width;
			mComponentRects.rightBottomVariable.X = mComponentRects.leftBottomFixed.Width + mComponentRects.middleBottomFixed.Width + mComponentRects.leftBottomVariable.Width;
			mComponentRects.rightBottomFixed.X = mComponentRects.leftBottomFixed.Width + mComponentRects.leftBottomVariable.Width + mComponentRects.rightBottomVariable.Width + mComponentRects.middleBottomFixed.Width; 
		}

		/// <summary>
		/// Sets the middle row to whatever height remains between the top and bottom rows, then
		/// moves the whole bottom row down directly below it.
		/// </summary>
		private void UpdateRectangleHeights()
		{
			// For example, fixed rows 20 high and mHeight = 200 give a middle height of 160 and a
			// bottom-row Y of 180.
			int newVariableHeight = mHeight - mComponentRects.leftTopFixed.Height - mComponentRects.rightBottomFixed.Height;

			mComponentRects.leftEdgeVariable.Height = newVariableHeight;
			mComponentRects.middleLeftVariable.Height = newVariableHeight;
			mComponentRects.middleVariable.Height = newVariableHeight;
			mComponentRects.middleRightVariable.Height = newVariableHeight;
			mComponentRects.rightEdgeVariable.Height = newVariableHeight;

			mComponentRects.leftBottomFixed.Y = mComponentRects.leftTopFixed.Height + newVariableHeight;
			mComponentRects.leftBottomVariable.Y = mComponentRects.leftTopFixed.Height + newVariableHeight;
			mComponentRects.middleBottomFixed.Y = mComponentRects.leftTopFixed.Height + newVariableHeight;
			mComponentRects.rightBottomVariable.Y = mComponentRects.leftTopFixed.Height + newVariableHeight;
			mComponentRects.rightBottomFixed.Y = mComponentRects.leftTopFixed.Height + newVariableHeight;
		}

		/// <summary>
		/// Just for verifying parts of skins
		/// </summary>
		/// <param name="g"></param>
		private void FillRects( Graphics g )
		{
			// Fills the fixed pieces blue, the left and right edges yellow, the center red, and
			// the top and bottom variable pieces green. The two middle-row pieces beside the
			// center are not filled.
			SolidBrush blueBrush = new SolidBrush( Color.Blue );
			g.FillRectangle( blueBrush, mComponentRects.leftTopFixed );
			g.FillRectangle( blueBrush, mComponentRects.middleTopFixed );
			g.FillRectangle( blueBrush, mComponentRects.rightTopFixed );
			g.FillRectangle( blueBrush, mComponentRects.leftBottomFixed );
			g.FillRectangle( blueBrush, mComponentRects.middleBottomFixed );
			g.FillRectangle( blueBrush, mComponentRects.rightBottomFixed );
			SolidBrush yellowBrush = new SolidBrush( Color.Yellow );
			g.FillRectangle( yellowBrush, mComponentRects.leftEdgeVariable );
			g.FillRectangle( yellowBrush, mComponentRects.rightEdgeVariable );
			SolidBrush redBrush = new SolidBrush( Color.Red );
			g.FillRectangle( redBrush, mComponentRects.middleVariable );
			SolidBrush greenBrush = new SolidBrush( Color.Green );
			g.FillRectangle( greenBrush, mComponentRects.leftTopVariable );
			g.FillRectangle( greenBrush, mComponentRects.rightTopVariable );
			g.FillRectangle( greenBrush, mComponentRects.leftBottomVariable );
			g.FillRectangle( greenBrush, mComponentRects.rightBottomVariable );
		}

		/// <summary>
		/// Set when a resize changes the layout, and cleared once RenderImage has redrawn mImage.
		/// </summary>
		private bool mImageDirty;
		/// <summary>
		/// Set by every resize and at construction, and cleared once GetRegion has rebuilt mRegion
		/// from the current image.
		/// </summary>
		private bool mRegionDirty;
		private int mWidth;
		private int mHeight;
		/// <summary>
		/// Holds the loaded resource bitmap until the first redraw, and the latest rendered
		/// composite after that.
		/// </summary>
		private Bitmap mImage;
		private Region mRegion;
		/// <summary>
		/// The pieces cropped at construction. Every redraw scales these, never the current mImage.
		/// </summary>
		private Images mComponentImages;
		private Rectangles mComponentRects;
	}
	#endregion
	#region List views

	/// <summary>
	/// Turns on owner drawing for a ListView. Items and subitems are still drawn by the default
	/// renderer, and only the column headers are painted here. Release undoes the event hooks.
	/// </summary>
	public class ListViewCustomizer
	{
		public ListViewCustomizer( ListView listView )
		{
			m_listView = listView;
			listView.OwnerDraw = true;
			m_listView.DrawItem += new DrawListViewItemEventHandler(this.DrawItem);
			m_listView.DrawSubItem += new DrawListViewSubItemEventHandler(this.DrawSubItem);
			m_listView.DrawColumnHeader += new DrawListViewColumnHeaderEventHandler(this.DrawColumnHeader);

			// A lookup that gives Color.Empty falls back to the system control color, so the brush
			// always has a color.
			Color headerBackgroundColor = ResourceLoader.GetInstance().LoadColor("BounceBack.BBControlCenter.Control.Default.Header.BackColor");
			if(headerBackgroundColor == Color.Empty)
				headerBackgroundColor = SystemColors.Control;
			m_brush = new SolidBrush(headerBackgroundColor);

			// Widens or narrows the columns once so that they fill the list view's client width
			// when the customizer is attached.
			AdjustColumnWidths();
		}

		/// <summary>
		/// Spreads the difference between the client width and the current total column width
		/// evenly across all columns, and gives any leftover pixels to the last column. After one
		/// call the columns fill the client width exactly, so calling it again without a resize
		/// changes nothing.
		/// </summary>
		public void AdjustColumnWidths()
		{
			// First determine the width of the columns' fixed widths
			int totalFixedWidth = 0;
			ColumnHeader lastHeader = null;
			foreach(ColumnHeader header in m_listView.Columns)
				totalFixedWidth += header.Width;
			int numColumns = m_listView.Columns.Count;
			// With no columns this returns early, which also keeps lastHeader from being
			// dereferenced while still null.
			if(numColumns == 0)
				return;
			Size listViewClientSize = m_listView.ClientSize;
			int totalWidthToDivide = listViewClientSize.Width - totalFixedWidth;

			// Next splot the remainder to the columns
			int columnAdjustment = totalWidthToDivide / numColumns;
			int remainder = totalWidthToDivide - (columnAdjustment * numColumns);
			foreach(ColumnHeader header in m_listView.Columns)
			{
				header.Width += columnAdjustment;
				lastHeader = header;
			}
			lastHeader.Width += remainder;
		}

		private void DrawItem(object sender, DrawListViewItemEventArgs e)
		{
			e.DrawDefault = true; 
		}

		private void DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
		{
			e.DrawDefault = true;
		}

		/// <summary>
		/// Paints the header background with the configured brush and draws an outset border in the
		/// same color. The header text is then drawn by the default renderer on top of that.
		/// </summary>
		private void DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
		{
			Rectangle drawRect = e.Bounds;
			e.Graphics.FillRectangle(m_brush, drawRect);
			Color color = m_brush.Color;
			Rectangle drawRectangle = e.Bounds;
			ControlPaint.DrawBorder(e.Graphics, drawRectangle, color, ButtonBorderStyle.Outset);

			e.DrawText();
		}

		/// <summary>
		/// Detaches the three handlers. A new delegate for the same method and instance compares
		/// equal, so this removes the ones added in the constructor. It then disposes the header
		/// brush. OwnerDraw is left set to true.
		/// </summary>
		public void Release()
		{
			m_listView.DrawItem -= new DrawListViewItemEventHandler(this.DrawItem);
			m_listView.DrawSubItem -= new DrawListViewSubItemEventHandler(this.DrawSubItem);
			m_listView.DrawColumnHeader -= new DrawListViewColumnHeaderEventHandler(this.DrawColumnHeader);
			m_brush.Dispose();
			GC.SuppressFinalize(this);
		}


		// variables
		private ListView m_listView;
		private SolidBrush m_brush;		// The background brush for the header
	}
	#endregion
	#endregion

	/// <summary>
	/// Registry roots with explicit values from 0 to 3.
	/// </summary>
	public enum RegistryRoot 
	{
		LOCAL_MACHINE = 0,
		CURRENT_USER = 1, 
		USERS = 2,
		CLASSES_ROOT = 3,
	};

	/// <summary>
	/// Registry error codes. The numbering starts at 1, so the values that follow are 2, 3 and 4.
	/// </summary>
	public enum RegErrors
	{
		REGERR_RESOURCES = 1,
		REGERR_CREATEKEY,
		REGERR_OPENKEY,
		REGERR_GETVALUE
	};

	/// <summary>
	/// Backup error codes numbered from 1 to 3.
	/// </summary>
	public enum BackupErrors
	{
		BCKERR_SIZING = 1,
		BCKERR_SCANNING,
		BCKERR_PASSWORD
	};
}
