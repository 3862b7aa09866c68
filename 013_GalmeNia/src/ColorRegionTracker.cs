/*
 * Maps mouse positions on an owner control to clickable image regions by reading the pixel at that
 * point from a color-coded bitmap and looking the color up among registered regions. The owner
 * passes its mouse-down, move, mouse-up and paint calls to the tracker. The tracker remembers
 * which region is under the pointer and which one was pressed. Each ColorRegion switches between
 * normal, rollover, pressed and disabled images and invalidates its own rectangle. Regions live in
 * named groups held by RegionManager, and in a radio-style group, checking one checkbox unchecks
 * the others. Clicks and a hover timer call registered handlers through BeginInvoke, and a static
 * event lets other code clear the highlight of every idle tracker.
 */
namespace GalmeNia
{
using System;
using System.Drawing;
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Forms;

public class ColorRegionTracker
{
	
	/// <summary>
	/// Control that receives the invalidations, cursor restores and tooltips, and on whose thread
	/// the click and hover handlers are queued.
	/// </summary>
	private Control m_owner;
	/// <summary>
	/// Color-coded hit map: the color of the pixel under the mouse picks the region. If it is null,
	/// MouseDown and MouseMove find nothing and return false.
	/// </summary>
	private Bitmap m_regionMap;
	private RegionManager m_regionManager;
	/// <summary>
	/// Maps a region name to its handler. Hashtable.Add throws on a duplicate key, so each name can
	/// hold only one handler.
	/// </summary>
	private Hashtable m_clickHandlers;
	private Hashtable m_hoverHandlers;
	/// <summary>
	/// Cursor the owner had at construction, put back whenever the pointer leaves all regions.
	/// </summary>
	private Cursor m_ownerCursor;
	/// <summary>
	/// Region under the pointer as of the last MouseMove, or null.
	/// </summary>
	private ColorRegion m_currentRegion;
	/// <summary>
	/// Set from MouseDown until MouseUp. While it is set, other regions are not highlighted and
	/// StopTracking does nothing.
	/// </summary>
	private ColorRegion m_mouseDownRegion;
	private Timer m_hoverTimer;
	/// <summary>
	/// Name of the region the running hover timer belongs to. It is cleared once the timer fires.
	/// </summary>
	private string m_hoverRegionName;
	private ToolTip m_toolTip;
	
	public ColorRegionTracker(Control owner, string regionMap)
	{
		m_owner = owner;
		m_currentRegion = null;
		m_mouseDownRegion = null;
		m_hoverRegionName = null;
		
		m_regionManager = new RegionManager();
		m_clickHandlers = new Hashtable();
		m_hoverHandlers = new Hashtable();
		
		m_toolTip = new ToolTip();
		m_toolTip.AutoPopDelay = 5000;
		
		m_hoverTimer = new Timer();
		m_hoverTimer.Interval = kHoverInterval;
		// The tick fires once per arming because FireHoverEvent stops the timer before doing
		// anything else.
		m_hoverTimer.Tick += new EventHandler(FireHoverEvent);
		
		ResourceLoader loader = ResourceLoader.GetInstance();
		
		m_regionMap = loader.LoadBitmap(regionMap);
		
		m_ownerCursor = m_owner.Cursor;
		
		// The static event holds a reference to this tracker until OwnerDisposed removes it.
		ColorRegionTracker.MouseMovedMaintenance += new MouseMovedMaintenanceHandler(StopTracking);
		m_owner.Disposed += new EventHandler(OwnerDisposed);
	}
	
	private void OwnerDisposed(object sender, EventArgs e)
	{
		// A new delegate instance still removes the earlier subscription, because delegate removal
		// matches on target and method.
		ColorRegionTracker.MouseMovedMaintenance -= new MouseMovedMaintenanceHandler(StopTracking);
	}
	
	/// <summary>
	/// Builds the region, which loads its color, location and images, and files it under groupName;
	/// the group is created on first use. With appTransfer set, the location is read from the
	/// region's Transfer entry.
	/// </summary>
	public void AddRegion(string groupName, string resourceName, RegionStyle style, bool appTransfer)
	{
		ColorRegion newRegion = new ColorRegion
		(
			m_owner,
			groupName,
			resourceName,
			style,
			appTransfer
		);
					
		m_regionManager.AddRegion(groupName, newRegion);
	}
	
	/// <summary>
	/// Same as the five-argument overload with appTransfer false.
	/// </summary>
	public void AddRegion(string groupName, string resourceName, RegionStyle style)
	{
		ColorRegion newRegion = new ColorRegion
		(
			m_owner,
			groupName,
			resourceName,
			style,
			false
		);
					
		m_regionManager.AddRegion(groupName, newRegion);
	}
	
	/// <summary>
	/// Unknown group names are ignored because the lookup never creates groups. Styles combine as
	/// flags: turning Radio on for an Independent group gives 1|2 = 3, which counts as radio.
	/// </summary>
	public void SetGroupStyle(string groupName, GroupStyle style, bool turnOn)
	{
		Group regionGroup = m_regionManager.GetGroupByName(groupName, false);
		if (regionGroup != null)
		{
			regionGroup.SetStyle(style, turnOn);
		}
	}
	
	/// <summary>
	/// Enables every region in the group. An unknown name does nothing.
	/// </summary>
	public void EnableGroup(string groupName)
	{
		Group regionGroup = m_regionManager.GetGroupByName(groupName, false);
		if (regionGroup != null)
		{
			regionGroup.Enable(true);
		}
	}
	
	public void DisableGroup(string groupName)
	{
		Group regionGroup = m_regionManager.GetGroupByName(groupName, false);
		if (regionGroup != null)
		{
			regionGroup.Enable(false);
		}
	}
	
	/// <summary>
	/// The name lookup scans groups in insertion order and takes the first match. Unknown names are
	/// ignored here and in the other per-region setters below.
	/// </summary>
	public void EnableRegion(string regionName)
	{
		ColorRegion region = m_regionManager.FindRegionByName(regionName);
		if (region != null)
		{
			region.Enable(true);
		}
	}
	
	public void DisableRegion(string regionName)
	{
		ColorRegion region = m_regionManager.FindRegionByName(regionName);
		if (region != null)
		{
			region.Enable(false);
		}
	}
	
	/// <summary>
	/// Takes effect only on checkbox-style regions. It does not uncheck radio siblings; only
	/// MouseUp does that.
	/// </summary>
	public void SetRegionChecked(string regionName, bool @checked)
	{
		ColorRegion region = m_regionManager.FindRegionByName(regionName);
		if (region != null)
		{
			region.SetChecked(@checked);
		}
	}
	
	/// <summary>
	/// The tip is shown by the hover timer, not at once. Clearing it stops later tips but still
	/// lets the hover handler run.
	/// </summary>
	public void SetRegionToolTip(string regionName, string tipText)
	{
		ColorRegion region = m_regionManager.FindRegionByName(regionName);
		if (region != null)
		{
			region.SetToolTip(tipText);
		}
	}
	
	public void ClearRegionToolTip(string regionName)
	{
		ColorRegion region = m_regionManager.FindRegionByName(regionName);
		if (region != null)
		{
			region.ClearToolTip();
		}
	}
	
	/// <summary>
	/// While highlight is true and the region is enabled, the rollover image is drawn wherever the
	/// pointer is. Disabled regions ignore the call.
	/// </summary>
	public void SimulateRegionRollover(string regionName, bool highlight)
	{
		ColorRegion region = m_regionManager.FindRegionByName(regionName);
		if (region != null)
		{
			region.SimulateRollover(highlight);
		}
	}
	
	/// <summary>
	/// Returns true when the point hits a registered color. x and y must lie inside the bitmap,
	/// because Bitmap.GetPixel throws for points outside it and nothing here catches. A disabled
	/// region is still recorded and returns true, but its look does not change.
	/// </summary>
	public bool MouseDown(int x, int y)
	{
		bool acquired = false;
		ColorRegion region;
		
		Bitmap region_map = m_regionMap;
		
		if (region_map != null)
		{
			Color pixel = region_map.GetPixel(x, y);
			
			region = m_regionManager.FindRegionByColor(pixel);
			
			if (region != null)
			{
				m_mouseDownRegion = region;
				region.MouseDown();
				acquired = true;
			}
		}
		
		return acquired;
	}
	
	/// <summary>
	/// Finishes a press begun by MouseDown and returns false when none was recorded. region.MouseUp
	/// must run first: it toggles a checkbox, and only the new checked state can decide whether
	/// radio siblings are cleared.
	/// </summary>
	public bool MouseUp(int x, int y)
	{
		bool released = false;
		
		ColorRegion region = m_mouseDownRegion;
		
		if (region != null)
		{
			region.MouseUp();
			
			region = m_mouseDownRegion;
			
			// Example: in a radio group where A is checked, releasing on unchecked box B checks B
			// here, and RadioRegionClicked then unchecks A.
			if (region.GetEnabled() && region.IsCheckBox() && region.GetChecked())
			{
				Group group = m_regionManager.GetGroupByName(region.GetGroupName(), false);
				if (group != null && group.IsRadioGroup())
				{
					group.RadioRegionClicked(m_mouseDownRegion.GetName());
				}
			}
			
			// A click fires only when the release lands on the same enabled region that was
			// pressed. If released over another region, that region gets the rollover it was
			// denied while the press was held.
			ColorRegion currentRegion = m_currentRegion;
			
			if (currentRegion != null)
			{
				if (currentRegion == region && region.GetEnabled())
				{
					FireClickedEvent(currentRegion.GetName());
				}
				else
				{
					currentRegion.MouseEntered();
				}
			}
			
			m_mouseDownRegion = null;
			released = true;
		}
		
		return released;
	}
	
	/// <summary>
	/// Returns true when the pointer is over a region, while a press is held, or when hit testing
	/// threw. Points with x or y of zero or less are not sampled and count as outside every region.
	/// </summary>
	public bool MouseMove(int x, int y)
	{
		ColorRegion new_region = null;
		Exception except = null;
		bool moved = false;
		
		try
		{
			Bitmap region_map = m_regionMap;
			
			if (region_map != null)
			{
				Color pixel = Color.Empty;
				if (x > 0 && y > 0)
					pixel = region_map.GetPixel(x, y);

				new_region = null;
				// Color.Empty stands for "not sampled", so those points skip the lookup.
				if (pixel != Color.Empty)
					new_region = m_regionManager.FindRegionByColor(pixel);
				
				if (new_region != null)
				{
					ColorRegion currentRegion = m_currentRegion;
					
					// Only a change of region does any work, so moves within one region cause no
					// repaint or timer restart.
					if (new_region != currentRegion)
					{
						if (currentRegion != null)
						{
							currentRegion.MouseLeft();
							
							m_hoverTimer.Stop();
							m_toolTip.Hide(m_owner);
						}
						
						m_currentRegion = new_region;

						ColorRegion mouseDownRegion = m_mouseDownRegion;
						// While a press is held, only the pressed region lights up again when
						// re-entered. Other regions stay normal until MouseUp.
						if (mouseDownRegion == null || mouseDownRegion == new_region)
						{
							new_region.MouseEntered();
							
							// Arming is skipped while a press is held.
							if (m_mouseDownRegion == null)
							{
								ArmHoverEvent(m_currentRegion);
							}
						}
					}
					
					moved = true;
				}
				else
				{
					ColorRegion currentRegion = m_currentRegion;
					
					if (currentRegion != null)
					{
						currentRegion.MouseLeft();
						
						m_hoverTimer.Stop();
						m_toolTip.Hide(m_owner);
						
						m_currentRegion = null;
					}
					
					// Away from every region, the move still counts as handled while a press is
					// held.
					if (m_mouseDownRegion != null)
					{
						moved = true;
					}
					
					m_owner.Cursor = m_ownerCursor;
				}
			}
		}
		catch (Exception e)
		{
			// On any exception the tracker forgets the current region without calling MouseLeft,
			// resets the cursor and reports the move as handled.
			except = e;
			moved = true;
			
			m_currentRegion = null;
			
			Cursor.Current = Cursors.Default;
		}
		
		return (moved);
	}

	/// <summary>
	/// Clears the highlight, hover timer and tooltip of an idle tracker. It does nothing while a
	/// press is held, so a drag keeps its state. Every subscribed tracker runs it each time
	/// MouseMovedMaintenance is raised.
	/// </summary>
	public void StopTracking()
	{
		if (m_mouseDownRegion == null)
		{
			ColorRegion region = m_currentRegion;
			if (region != null)
			{
				region.MouseLeft();
				
				m_hoverTimer.Stop();
				
				m_toolTip.Hide(m_owner);
				
				m_currentRegion = null;
				m_owner.Cursor = m_ownerCursor;
			}
		}
	}
	
	public void Paint(PaintEventArgs e)
	{
		m_regionManager.Paint(e);
	}

	/// <summary>
	/// A second handler for the same name makes Add throw.
	/// </summary>
	public void AddClickHandler(string regionName, RegionEventHandler handler)
	{
		m_clickHandlers.Add(regionName, handler);
	}
	
	public void AddHoverHandler(string regionName, RegionEventHandler handler)
	{
       m_hoverHandlers.Add(regionName, handler);
	}
	
	public delegate void RegionEventHandler();
	public delegate void MouseMovedMaintenanceHandler();
	
	/// <summary>
	/// Runs StopTracking on every tracker still subscribed. With no subscribers, nothing happens.
	/// </summary>
	public static void Private_RaiseMouseMovedMaintenanceEvent()
	{
		if (MouseMovedMaintenance != null)
		{
			MouseMovedMaintenance();
		}
	}
	
	#region Color Region private classes
	
	/// <summary>
	/// Tested as bit flags with &amp;. Only the CheckBox bit (2) makes a region toggle and keep a
	/// checked state; PushButton (1) has no effect of its own.
	/// </summary>
	public enum RegionStyle
	{
		PushButton = 1,
		CheckBox = 2
	}
	
	/// <summary>
	/// Also tested as flags. Only the Radio bit (2) matters, so Independent|Radio still behaves as
	/// radio.
	/// </summary>
	public enum GroupStyle
	{
		Independent = 1,
		Radio = 2
	}
	
	/// <summary>
	/// One clickable area: its hit color, drawing position and four state images, plus pressed,
	/// inside, checked, enabled and simulated-rollover flags that choose the image to draw. Each
	/// repaint it requests covers a rectangle at its location with the normal image's size.
	/// </summary>
	private class ColorRegion
	{
		private Control m_control;
		private string m_groupName;
		private string m_name;
		private string m_tipText;
		private RegionStyle m_style;
		private Color m_color;
		private Point m_location;
		private Bitmap m_normalImage;
		private Bitmap m_rolloverImage;
		private Bitmap m_pressedImage;
		private Bitmap m_disabledImage;
		/// <summary>
		/// Image for the enabled, non-simulated state. DrawSelf may draw the disabled or rollover
		/// image instead.
		/// </summary>
		private Bitmap m_currentImage;
		private bool m_mouseDown;
		/// <summary>
		/// True between MouseEntered and MouseLeft. MouseUp uses it to decide whether to toggle a
		/// checkbox.
		/// </summary>
		private bool m_mouseInside;
		private bool m_checked;
		private bool m_enabled;
		private bool m_simulateRollover;
		
		public ColorRegion(Control owner, string groupName, string name, RegionStyle style, bool appTransfer)
		{
			m_control = owner;
			m_groupName = groupName;
			m_name = name;
			m_tipText = null;
			m_style = style;
			m_mouseDown = false;
			m_mouseInside = false;
			m_checked = false;
			m_enabled = true;
			m_simulateRollover = false;
			
			ResourceLoader loader = ResourceLoader.GetInstance();
			
			string resourceName;
			
			Color regionColor = loader.LoadRegionColor(name);
			
			m_color = regionColor;
			
			// A region named X reads its position from "X.Transfer" instead of "X". Either
			// position is scaled on high-DPI displays.
			if (appTransfer)
			{
				string resName = string.Format("{0}.Transfer", name);
				
				Point loc = loader.LoadPoint(resName);
				if (RuntimeEnvironment.GetInstance().IsHighDPI())
					loc = loader.ScalePoint(loc);
				
				m_location = loc;
			}
			else
			{
				Point loc = loader.LoadPoint(name);
				if (RuntimeEnvironment.GetInstance().IsHighDPI())
					loc = loader.ScalePoint(loc);
				
				m_location = loc;
			}
			
			// Images are first looked up under the name plus the language tag. If no tagged Normal
			// image exists, resourceName reverts to the plain name so the other states load
			// untagged as well. If a tagged Normal exists, the other states are tried only under
			// the tagged name.
			resourceName = name + loader.GetLangResourceTag();
			
			Bitmap normalImage = loader.LoadStateImage(resourceName, "Normal");
			
			m_normalImage = normalImage;
			if (normalImage == null)
			{
				resourceName = String.Copy(name);
				
				m_normalImage = loader.LoadStateImage(name, "Normal");
			}
			
			// Fallback chain: Rollover falls back to Normal, Pressed to Rollover (and so to Normal
			// when both are missing), and Disabled to Normal.
			Bitmap rolloverImage = loader.LoadStateImage(resourceName, "Rollover");
			
			m_rolloverImage = rolloverImage;
			if (rolloverImage == null)
			{
				m_rolloverImage = m_normalImage;
			}
			
			Bitmap pressedImage = loader.LoadStateImage(resourceName, "Pressed");
			
			m_pressedImage = pressedImage;
			if (pressedImage == null)
			{
				m_pressedImage = m_rolloverImage;
			}
			
			Bitmap disabledImage = loader.LoadStateImage(resourceName, "Disabled");
			
			m_disabledImage = disabledImage;
			if (disabledImage == null)
			{
				m_disabledImage = m_normalImage;
			}
			
			m_currentImage = m_normalImage;
		}
		
		public string GetGroupName()
		{
			return m_groupName;
		}
		
		public string GetName()
		{
			return m_name;
		}
		
		public Point GetLocation()
		{
			return m_location;
		}
		
		/// <summary>
		/// Uses the normal image's size, and Paint skips the region when the clip rectangle misses
		/// this area.
		/// </summary>
		public Rectangle GetBoundary()
		{
			Rectangle bounds = new Rectangle(m_location, m_normalImage.Size);
			
			return bounds;
		}
		
		public Color GetColor()
		{
			return m_color;
		}
		
		public bool IsCheckBox()
		{
			bool checkBox = ((m_style & RegionStyle.CheckBox) != 0);
			
			return checkBox;
		}
		
		/// <summary>
		/// Push-button regions always report unchecked.
		/// </summary>
		public bool GetChecked()
		{
			bool isChecked = false;
			if ((m_style & RegionStyle.CheckBox) != 0)
			{
				isChecked = m_checked;
			}
			
			return isChecked;
		}
		
		/// <summary>
		/// Repaints only when the state actually changes. The current image is left alone, because
		/// DrawSelf picks the disabled image at paint time.
		/// </summary>
		public void Enable(bool enable)
		{
			if (m_enabled != enable)
			{
				m_enabled = enable;
				
				Rectangle bounds = new Rectangle(m_location, m_normalImage.Size);
				
				m_control.Invalidate(bounds);
			}
		}
		
		public bool GetEnabled()
		{
			return m_enabled;
		}
		
		/// <summary>
		/// Ignored for push buttons. Unchecking shows rollover if the pointer is inside, otherwise
		/// normal.
		/// </summary>
		public void SetChecked(bool @checked)
		{
			if ((m_style & RegionStyle.CheckBox) != 0)
			{
				m_checked = @checked;
				if (@checked)
				{
					m_currentImage = m_pressedImage;
				}
				else
				{
					if (m_mouseInside)
					{
						m_currentImage = m_rolloverImage;
					}
					else
					{
						m_currentImage = m_normalImage;
					}
				}
				
				Rectangle bounds = new Rectangle(m_location, m_normalImage.Size);
				
				m_control.Invalidate(bounds);
			}
		}
		
		public void SetToolTip(string tip)
		{
			m_tipText = tip;
		}
		
		public string GetToolTip()
		{
			return m_tipText;
		}
		
		public void ClearToolTip()
		{
			m_tipText = null;
		}
		
		public void SimulateRollover(bool highlight)
		{
			if (m_enabled)
			{
				m_simulateRollover = highlight;
				
				Rectangle bounds = new Rectangle(m_location, m_normalImage.Size);
				
				m_control.Invalidate(bounds);
			}
		}
		
		public Bitmap GetNormalImage()
		{
			return m_normalImage;
		}
		
		public Bitmap GetRolloverImage()
		{
			return m_rolloverImage;
		}
		
		public Bitmap GetPressedImage()
		{
			return m_pressedImage;
		}
		
		public Bitmap GetDisabledImage()
		{
			return m_disabledImage;
		}
		
		/// <summary>
		/// Priority: simulated rollover when enabled; otherwise the disabled image, except that a
		/// disabled checked checkbox keeps its current image; otherwise the current image.
		/// </summary>
		public void DrawSelf(System.Drawing.Graphics g)
		{
			bool enabled = m_enabled;
			
			if (enabled && m_simulateRollover)
			{
				g.DrawImage(m_rolloverImage, m_location.X, m_location.Y, m_rolloverImage.Width, m_rolloverImage.Height);
			}
			else if (!enabled && !((m_style & RegionStyle.CheckBox) != 0 && m_checked))
			{
				g.DrawImage(m_disabledImage, m_location.X, m_location.Y, m_disabledImage.Width, m_disabledImage.Height);
			}
			else
			{
				g.DrawImage(m_currentImage, m_location.X, m_location.Y, m_currentImage.Width, m_currentImage.Height);
			}
		}
		
		/// <summary>
		/// Sets the inside flag even when disabled, so a later MouseUp knows where the pointer is.
		/// The image changes only when enabled: a checked checkbox or a held press shows pressed,
		/// anything else shows rollover.
		/// </summary>
		public void MouseEntered()
		{
			m_mouseInside = true;
			
			if (m_enabled)
			{
				if ((m_style & RegionStyle.CheckBox) != 0)
				{
					if (m_checked)
					{
						m_currentImage = m_pressedImage;
					}
					else
					{
						if (m_mouseDown)
						{
							m_currentImage = m_pressedImage;
						}
						else
						{
							m_currentImage = m_rolloverImage;
						}
					}
				}
				else
				{
					if (m_mouseDown)
					{
						m_currentImage = m_pressedImage;
					}
					else
					{
						m_currentImage = m_rolloverImage;
					}
				}
				
				Rectangle bounds = new Rectangle(m_location, m_normalImage.Size);
				
				m_control.Invalidate(bounds);
			}
		}
		
		/// <summary>
		/// A checked checkbox keeps the pressed image after the pointer leaves; everything else
		/// goes back to normal.
		/// </summary>
		public void MouseLeft()
		{
			if (m_enabled)
			{
				if ((m_style & RegionStyle.CheckBox) != 0)
				{
					if (m_checked)
					{
						m_currentImage = m_pressedImage;
					}
					else
					{
						m_currentImage = m_normalImage;
					}
				}
				else
				{
					m_currentImage = m_normalImage;
				}
				
				Rectangle bounds = new Rectangle(m_location, m_normalImage.Size);
				
				m_control.Invalidate(bounds);
			}
			
			m_mouseInside = false;
		}
		
		/// <summary>
		/// The press flag is set even when the region is disabled; MouseUp clears it in either
		/// case.
		/// </summary>
		public void MouseDown()
		{
			m_mouseDown = true;
			
			if (m_enabled)
			{
				m_currentImage = m_pressedImage;
				
				Rectangle bounds = new Rectangle(m_location, m_normalImage.Size);
				
				m_control.Invalidate(bounds);
			}
		}
		
		/// <summary>
		/// Released inside, a checkbox flips its checked state (pressed if now checked, rollover if
		/// not) and a push button shows rollover. Released outside, the image returns to its
		/// resting state and nothing toggles.
		/// </summary>
		public void MouseUp()
		{
			if (m_enabled)
			{
				if (m_mouseInside)
				{
					if ((m_style & RegionStyle.CheckBox) != 0)
					{
						bool isChecked = !m_checked;
						m_checked = isChecked;
						if (isChecked)
						{
							m_currentImage = m_pressedImage;
						}
						else
						{
							m_currentImage = m_rolloverImage;
						}
					}
					else
					{
						m_currentImage = m_rolloverImage;
					}
				}
				else
				{
					if ((m_style & RegionStyle.CheckBox) != 0)
					{
						if (m_checked)
						{
							m_currentImage = m_pressedImage;
						}
						else
						{
							m_currentImage = m_normalImage;
						}
					}
					else
					{
						m_currentImage = m_normalImage;
					}
				}
				
				Rectangle bounds = new Rectangle(m_location, m_normalImage.Size);
				
				m_control.Invalidate(bounds);
			}
			
			m_mouseDown = false;
		}
	}
	
	/// <summary>
	/// Named set of regions keyed by hit color. A duplicate color within one group makes
	/// Hashtable.Add throw.
	/// </summary>
	private class Group
	{
		private string m_name;
		private GroupStyle m_style;
		private Hashtable m_regions;
		
		public Group(string name)
		{
			m_name = name;
			m_style = GroupStyle.Independent;
			m_regions = new Hashtable();
		}
		
		public string GetName()
		{
			return m_name;
		}
		
		public bool IsRadioGroup()
		{
			bool style = ((m_style & GroupStyle.Radio) != 0);
			
			return style;
		}
		
		public void SetStyle(GroupStyle style, bool turnOn)
		{
			if (turnOn) 
			{
				m_style = m_style | style;
			}
			else
			{
				m_style = m_style & ~style;
			}
		}
		
		public void AddRegion(Color pixel, ColorRegion region)
		{
			m_regions.Add(pixel, region);
		}
		
		public ColorRegion FindRegionByColor(Color pixel)
		{
			ColorRegion region = (ColorRegion)m_regions[pixel];
			
			return region;
		}
		
		/// <summary>
		/// Linear scan by name that returns null for an empty group or when nothing matches.
		/// String.CompareTo compares using the current culture.
		/// </summary>
		public ColorRegion FindRegionByName(string name)
		{
			IDictionaryEnumerator enumerator;
			ColorRegion found = null;
			
			enumerator = m_regions.GetEnumerator();
			if (enumerator.MoveNext())
			{
				while (found == null)
				{
					ColorRegion region = (ColorRegion)enumerator.Value;
					
					if (region.GetName().CompareTo(name) == 0)
					{
						found = region;
					}
					
					if (!enumerator.MoveNext())
						break;
				}
			}
			
			return found;
		}
		
		public void Enable(bool enable)
		{
			IDictionaryEnumerator enumerator = m_regions.GetEnumerator();
			if (enumerator.MoveNext())
			{
				do
				{
					ColorRegion region = (ColorRegion) enumerator.Value;
					
					region.Enable(enable);
				}
				while (enumerator.MoveNext());
			}
		}
		
		public void Paint(PaintEventArgs e)
		{
			IDictionaryEnumerator enumerator = m_regions.GetEnumerator();
			Rectangle clipRectangle = e.ClipRectangle;
			if (enumerator.MoveNext())
			{
				do
				{
					ColorRegion region = (ColorRegion) enumerator.Value;
					
					Rectangle bounds = region.GetBoundary();
					
					if (clipRectangle.IntersectsWith(bounds))
					{
						region.DrawSelf(e.Graphics);
					}
				}
				while (enumerator.MoveNext());
			}
		}
		
		/// <summary>
		/// Unchecks every other checked checkbox in the group. The named region keeps the state
		/// MouseUp gave it.
		/// </summary>
		public void RadioRegionClicked(string regionName)
		{
			ColorRegion region;
			IDictionaryEnumerator enumerator = m_regions.GetEnumerator();
			if (enumerator.MoveNext())
			{
				do
				{
					region = (ColorRegion) enumerator.Value;
					
					if (region.GetName().CompareTo(regionName) != 0 && region.IsCheckBox())
					{
						if (region.GetChecked())
						{
							region.SetChecked(false);
						}
					}
				}
				while (enumerator.MoveNext());
			}
		}
	}
	
	/// <summary>
	/// Groups are kept in a ListDictionary keyed by name, which enumerates in insertion order. The
	/// searches below therefore return the match from the earliest added group.
	/// </summary>
	private class RegionManager
	{
		private ListDictionary m_groups;

		public RegionManager()
		{
			m_groups = new ListDictionary();
		}

		public void AddRegion(string groupName, ColorRegion region)
		{
			if (m_groups.Contains(groupName))
			{
				object grp = m_groups[groupName];
				
				Color color = region.GetColor();
				((Group)grp).AddRegion(color, region);
			}
			else
			{
				Group newGroup = new Group(groupName);
				
				Color color = region.GetColor();
				newGroup.AddRegion(color, region);
					
				m_groups.Add(groupName, newGroup);
			}
		}

		/// <summary>
		/// Stops at the first group whose table holds the color, and returns null if none does.
		/// </summary>
		public ColorRegion FindRegionByColor(Color pixel)
		{
			IDictionaryEnumerator enumerator;
			ColorRegion found = null;
			
			enumerator = m_groups.GetEnumerator();
			if (enumerator.MoveNext())
			{
				while (found == null)
				{
					found = ((Group)enumerator.Value).FindRegionByColor(pixel);
					
					if (!enumerator.MoveNext())
						break;
				}
			}
			
			return found;
		}
		
		public ColorRegion FindRegionByName(string name)
		{
			IDictionaryEnumerator enumerator;
			ColorRegion found = null;
			
			enumerator = m_groups.GetEnumerator();
			if (enumerator.MoveNext())
			{
				while (found == null)
				{
					found = ((Group)enumerator.Value).FindRegionByName(name);
					
					if (!enumerator.MoveNext())
						break;
				}
			}
			
			return found;
		}
		
		public void Paint(PaintEventArgs e)
		{
			IDictionaryEnumerator enumerator = m_groups.GetEnumerator();
			if (enumerator.MoveNext())
			{
				do
				{
					((Group)enumerator.Value).Paint(e);
				}
				while (enumerator.MoveNext());
			}
		}
		
		/// <summary>
		/// With createIfNotFound false, an unknown name returns null. The tracker's callers all
		/// pass false, so groups are created only through AddRegion.
		/// </summary>
		public Group GetGroupByName(string name, bool createIfNotFound)
		{
			Group group = null;
			
			if (m_groups.Contains(name))
			{
				group = (Group)m_groups[name];
			}
			else if (createIfNotFound)
			{
				group = new Group(name);
				m_groups.Add(name, group);
			}
			
			return group;
		}
	};
	
	#endregion
	
	/// <summary>
	/// BeginInvoke queues the handler on the owner's UI thread, so it runs after the current mouse
	/// handling returns rather than inside it.
	/// </summary>
	private void FireClickedEvent(string regionName)
	{
		object handler = m_clickHandlers[regionName];
		if (handler != null)
		{
			m_owner.BeginInvoke((RegionEventHandler)handler);
		}
	}
	
	/// <summary>
	/// Starts the kHoverInterval countdown (500 ms). MouseMove stops the timer when the pointer
	/// leaves, so the hover fires only after the pointer stays on one region that long.
	/// </summary>
	private void ArmHoverEvent(ColorRegion region)
	{
		m_hoverRegionName = region.GetName();
		
		m_hoverTimer.Start();
	}
	
	/// <summary>
	/// Fires once: it stops the timer, shows the region's tip if it has one, queues the hover
	/// handler, then clears the name so a stray tick does nothing.
	/// </summary>
	private void FireHoverEvent(Object sender, EventArgs args)
	{
		m_hoverTimer.Stop();
		
		string region_name = m_hoverRegionName;
		if (region_name != null)
		{
			ColorRegion region = m_regionManager.FindRegionByName(region_name);
			if (region != null)
			{
				string tip = region.GetToolTip();
				if (tip != null)
				{
					m_toolTip.Show(tip, m_owner);
				}
			}
			
			object handler = m_hoverHandlers[m_hoverRegionName];
			if (handler != null)
			{
				m_owner.BeginInvoke((RegionEventHandler)handler);
			}
			
			m_hoverRegionName = null;
		}
	}
	
	public static event MouseMovedMaintenanceHandler MouseMovedMaintenance;
	/// <summary>
	/// Unknown names count as enabled.
	/// </summary>
	public bool IsRegionEnabled(string regionName)
	{
		bool enabled;
		
		ColorRegion region = m_regionManager.FindRegionByName(regionName);
		if (region != null)
		{
			enabled = region.GetEnabled();
		}
		else
		{
			enabled = true;
		}
		
		return (enabled);
	}
	public const int kHoverInterval = 500;
}
}
