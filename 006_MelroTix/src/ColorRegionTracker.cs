using System.Drawing;
using System.Windows.Forms;
using System.Collections;

namespace MelroTix
{
	/**
	 * Class ColorRegionDescription
	 * Abstraction for a color region. Includes trigger color and pointers 
	 * to the various color states.
	 */
	public class ColorRegionDescription
	{		
		public ColorRegionDescription(int id, Color trigger, Point origin, 
			Bitmap normalImage, Bitmap rolloverImage, 
			Bitmap pressedImage, Bitmap disabledImage)
		{
			m_id = id;
			m_trigger = trigger;
			m_origin = origin;
			m_normalImage = normalImage;
			m_rolloverImage = rolloverImage;
			m_pressedImage = pressedImage;
			m_disabledImage = disabledImage;
		} // ColorRegionDescription()

		public int ID
		{
			get { return (m_id); }
		} // ID

		public Color Trigger
		{
			get { Color trigger = m_trigger; return (trigger); }
		} // Trigger

		public Bitmap NormalImage
		{
			get { return (m_normalImage); }
		} // NormalImage

		public Bitmap RolloverImage
		{
			get { return (m_rolloverImage); }
		} // RolloverImage

		public Bitmap PressedImage
		{
			get { return (m_pressedImage); }
		} // PressedImage

		public Bitmap DisabledImage
		{
			get { return (m_disabledImage); }
		} // DisabledImage;

		private int m_id;
		private Color m_trigger;
		private Point m_origin;
		private Bitmap m_normalImage;
		private Bitmap m_rolloverImage;
		private Bitmap m_pressedImage;
		private Bitmap m_disabledImage;

	} // ColorRegionDescription


	/**
	 * Class ColorRegionTracker
	 * Provides an abstraction for an off screen bitmap with colors describing the active
	 * regions.
	*/
	public class ColorRegionTracker
	{
		public delegate void RegionClickedDelegate(int regionID);

		/**
		 * Public method AddDescription
		 * The ColorRegionTracker contains a Color-Description mapping.
		 * @param: description 
		 *			- description of one area in the bitmap color region. This description defines
		 *				the state bitmaps, the trigger color, the ID, as well as the origin of the
		 *				bitmap.
		 * 
		 **/
		public void AddDescription(ColorRegionDescription description)
		{
			Color trigger = description.Trigger;
			m_descriptionTable.Add(trigger, description);
		} // AddDescription()

		public void mouseDownHandler(object sender, MouseEventArgs e)
		{

		} // mouseDownHandler()

		public void mouseUpHandler(object sender, MouseEventArgs e)
		{

		} // mouseUpHandler()



		// Event: RegionClicked
		public event RegionClickedDelegate RegionClicked;

		// Constructor
		public ColorRegionTracker(Control owner, Bitmap colorMap)
		{
			m_owner = owner;
			m_colorMap = colorMap;
            m_descriptionTable = new Hashtable();
			
			// initial state of tracker is no active selection
			m_currentDescription = null;

            // Bind the event to null so we can check for null registrations
            RegionClicked = null;
        } // ColorRegionTracker()


		private Control m_owner;
		private Bitmap m_colorMap;
		Hashtable m_descriptionTable;
		private ColorRegionDescription m_currentDescription;
	} // ColorRegionTracker()

} // MelroTix
