using System;
using System.Collections.Generic;
using System.Drawing;
using System.Resources;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using GalmeNia;

namespace CyvaTix
{
	public class PageManager
	{
		/// <summary>
		/// private constructor - this is a singleton class
		/// </summary>
		private PageManager()
		{
			m_pageMap = new Dictionary<string, WizardPage>();
			m_pageStack = new Stack<WizardPage>();
			m_contextStack = new Stack<WizardContext>();
			m_transientPage = null;
			m_tipShowing = false;
			m_updatesSuspended = false;
			ContextChangedEventDelegates = null;
		}

		/// <summary>
		/// GetInstance() - singleton accessor
		/// </summary>
		/// <returns>the only PageManager instance</returns>
		public static PageManager GetInstance()
		{
			if (s_onlyInstance == null)
			{
				s_onlyInstance = new PageManager();
			}
			return s_onlyInstance;
		}

		/// <summary>
		/// GetPageNamed() - find a page in the table
		/// </summary>
		/// <param name="name">the page to find</param>
		/// <returns>the named page (or NULL)</returns>
		public WizardPage GetPageNamed(String name)
		{
			WizardPage page = null;
			if (!m_pageMap.TryGetValue(name, out page))
			{
				// we don't have it in the cache - construct it and add it
				page = ConstructPageNamed(name);
				if (page != null)
				{
					InsertPageIntoForm(page);
					m_pageMap.Add(name, page);
				}
			}
			return page;
		}

		/// <summary>
		/// IsPageInPath() - determinme if a page already exists in the page stack
		/// </summary>
		/// <param name="page">the page to look for</param>
		/// <returns></returns>
		public bool IsPageInPath(WizardPage page)
		{
			return m_pageStack.Contains(page);
		}

		/// <summary>
		/// LaunchWizard() - push the wizard context for the given wizard AND
		///  push the start page
		/// </summary>
		/// <param name="startPage"></param>
		/// <param name="context"></param>
		public void LaunchWizard(WizardPage startPage, WizardContext context)
		{
			int oldWizardID = GetCurrentWizardID();
			m_contextStack.Push(context);
			if (startPage != null)
			{
				// NOTE: You must always mark the bottom-most page explicitly
				startPage.Mark();
				// push the start page
				PushPage(startPage);
				if (context.GetWizardID() != 3)
				{
					int newWizardID = context.GetWizardID();
					ContextChangedEventDelegate eventHandler = this.ContextChangedEventDelegates;
					if (eventHandler != null)
					{
						eventHandler(oldWizardID, newWizardID);
					}
				}
			}
		}

		/// <summary>
		/// LaunchWizard() - push the wizard context for the given wizard AND
		///  push the start page
		/// </summary>
		/// <param name="startPageName">the name of the wizard start page</param>
		/// <param name="context"></param>
		public void LaunchWizard(String startPageName, WizardContext context)
		{
			WizardPage page = GetPageNamed(startPageName);
			if (page != null)
			{
				LaunchWizard(page, context);
			}
		}

		/// <summary>
		/// PushPage() - make the given page the top page on the page stack
		/// </summary>
		/// <param name="page">the page to push</param>
		public void PushPage(WizardPage page)
		{
			if (page != null)
			{
				WizardPage previousPage = null;
				if (m_transientPage != null)
				{
					previousPage = m_transientPage;
				}
				else
				{
					if (m_pageStack.Count > 0)
					{
						previousPage = m_pageStack.Peek();
					}
				}
				if (previousPage != null)
				{
					previousPage.OnAboutToHide();
				}
				// actually, do the pushing and fix up the pages...
				m_pageStack.Push(page);
				page.DoAboutToShow();
				page.BringToFront();
				page.Show();
				if (previousPage != null && previousPage != page)
				{
					previousPage.Hide();
					previousPage.SendToBack();
				}
				if (!m_updatesSuspended)
				{
					page.Update();
				}
				// async
				page.InvokeDoneShowingAsync();
				// clear the transient
				if (m_transientPage != null)
				{
					m_tipShowing = false;
					m_transientPage = null;
				}
			}
		}

		/// <summary>
		/// PushPage() - make the act of making the given page the top page in the page stack
		/// </summary>
		/// <param name="pageName"></param>
		public void PushPage(String pageName)
		{	
			WizardPage page = GetPageNamed(pageName);
			if (page != null)
			{
				PushPage(page);
			}
		}

		/// <summary>
		/// PopPage() - TOS pops off of the stack...
		/// </summary>		
		public void PopPage()
		{
			if (m_pageStack.Count > 0)
			{
				WizardPage removedPage = m_pageStack.Pop();	// remove the TOS page
				WizardPage popFromPage = m_transientPage;	// see if there is a transient page
				if (popFromPage == null)
				{
					popFromPage = removedPage;				// no, so use the pulled page
				}
				popFromPage.OnAboutToHide();
				if (removedPage.IsMarked())
				{
					WizardContext removedContext = m_contextStack.Pop();	// remove the related context
					int oldWizardID = removedContext.GetWizardID();
					removedContext.ReleaseResources();
					removedPage.ClearMark();
					int newWizardID = GetCurrentWizardID();

					ContextChangedEventDelegate eventHandler = this.ContextChangedEventDelegates;
					if (eventHandler != null)
					{
						eventHandler(oldWizardID, newWizardID);
					}
				}
				WizardPage pushToPage = null;
				if (m_pageStack.Count > 0)
				{
					pushToPage = m_pageStack.Peek();			// see what the next page is
				}
				else
				{
					pushToPage = m_defaultPage;					// use default
				}
				if (pushToPage != null)
				{
					pushToPage.DoAboutToShow();					// switch
					pushToPage.BringToFront();
					pushToPage.Show();
				}
				popFromPage.Hide();								// hide
				popFromPage.SendToBack();
				if (pushToPage != null)
				{
					if (!m_updatesSuspended)
					{
						pushToPage.Update();
					}
					pushToPage.InvokeDoneShowingAsync();
				}
				if (m_transientPage != null)
				{
					m_tipShowing = false;
					m_transientPage = null;
				}
			}
		}

		/// <summary>
		/// RewindStack() - pop pages from the stack until the top-most page is the given page
		///               - pop the context when a marked-page is removed
		/// </summary>
		/// <param name="stopPage">the page to rewind to</param>
		public void RewindStack(WizardPage stopPage)
		{
			if (m_pageStack.Count > 0)
			{
				WizardPage tosPage = m_pageStack.Peek();	// look for the TOS page removed OnAboutToHide
																//  if the page is not the stopPage, for now we assume that
																//  the TOS page is always the page we rewind from
				WizardPage popFromPage = m_transientPage;	// see if there is a transient page
				if (popFromPage == null)
				{
					popFromPage = tosPage;					// no, so use the pulled page
				}
				popFromPage.OnAboutToHide();
				bool markFound = false;						// if there are pages to pop, find the mark
				if (m_pageStack.Count > 0)
				{
					while (tosPage != stopPage)
					{
						WizardPage removedPage = m_pageStack.Pop();		// remove the TOS page
						if (removedPage.IsMarked())
						{													// if this is a mark-page, pop context
							markFound = true;
							WizardContext removedContext = m_contextStack.Pop();
							int newWizardID = GetCurrentWizardID();			//  and call OnWizardContext
							int oldWizardID = removedContext.GetWizardID();
							removedContext.ReleaseResources();
							removedPage.ClearMark();

							ContextChangedEventDelegate eventHandler = this.ContextChangedEventDelegates;
							if (eventHandler != null)
							{
								eventHandler(oldWizardID, newWizardID);
							}
						}
						if (m_pageStack.Count == 0)
						{
							tosPage = null;
						}
						else
						{
							tosPage = m_pageStack.Peek();	// look at the next page down the stack
						}
						if (stopPage == null && markFound)
						{								// if the stack is exhausted, -and-
							stopPage = tosPage;			//  a stopPage wasn't specified use
						}								//  the next page down the stack as the
														//  stop page...
						if (m_pageStack.Count == 0)
						{
							break;
						}
					}
				}
				if (tosPage == null)
				{
					if (stopPage == null)
					{
						stopPage = m_defaultPage;
					}
					m_pageStack.Push(stopPage);
					tosPage = stopPage;
				}
				popFromPage.Hide();			// hide
				popFromPage.SendToBack();

				tosPage.DoAboutToShow();	// switch
				tosPage.BringToFront();
				tosPage.Show();
				if (!m_updatesSuspended)
				{
					tosPage.Update();
				}
				// async
				tosPage.InvokeDoneShowingAsync();
				// clear transients
				if (m_transientPage != null)
				{
					m_tipShowing = false;
					m_transientPage = null;
				}
			}
		}

		/// <summary>
		/// RewindStack() - pop pages off the stack until you find the named page
		/// </summary>
		/// <param name="pageName">the page name</param>
		public void RewindStack(String pageName)
		{
			WizardPage stopPage = GetPageNamed(pageName);
			if (stopPage != null)
			{
				RewindStack(stopPage);
			}
		}

		/// <summary>
		/// RewindStackToMark() - pop pages off the stack until there is one left
		/// </summary>
		public void RewindStackToMark()
		{
			RewindStack((WizardPage)null);
		}

		/// <summary>
		/// SetDefaultPage() - set default page (page to show when no wizard chosen)
		/// </summary>
		/// <param name="pageName">name of the default page</param>
		public void SetDefaultPage(String pageName)
		{
			m_defaultPage = GetPageNamed(pageName);
		}

		/// <summary>
		/// SuspendUpdates() - turn on and off update calls
		/// </summary>
		/// <param name="suspend">true to suspend updates</param>
		public void SuspendUpdates(bool suspend)
		{
			m_updatesSuspended = suspend;
		}

		/// <summary>
		/// GetCurrentContext() - get the current context in use
		/// </summary>
		/// <returns>the current wizard context object</returns>
		public WizardContext GetCurrentContext()
		{
			WizardContext context = null;
			if (m_contextStack.Count > 0)
			{
				context = m_contextStack.Peek();
			}
			return context;
		}

		/// <summary>
		/// GetCurrentWizardID() - get the wizard ID for the current context
		/// </summary>
		/// <returns>the ID for the current wizard</returns>
		public static int GetCurrentWizardID()
		{
			int wizardID = -1;
			if (s_onlyInstance == null)
			{
				s_onlyInstance = new PageManager();
			}
			PageManager pageMgr = s_onlyInstance;
			WizardContext context = null;
			if (pageMgr.m_contextStack.Count > 0)
			{
				context = pageMgr.m_contextStack.Peek();
			}
			if (context != null)
			{
				wizardID = context.GetWizardID();
			}
			return wizardID;
		}

		/// <summary>
		/// CancelCurrentWizard() - call OnWizardCanceled() on the current wizard and empty
		///                       - the stack
		/// </summary>
		/// <param name="suspendUpdates">true to suspend updates</param>
		public void CancelCurrentWizard(bool suspendUpdates)
		{
			WizardContext context = null;
			if (m_contextStack.Count > 0)
			{
				context = m_contextStack.Peek();
			}
			if (context != null)
			{
				context.OnWizardCanceled();
				if (suspendUpdates)
				{
					m_updatesSuspended = true;
				}
				RewindStack((WizardPage)null);	// null says that you wanna get off this train!
				if (suspendUpdates)
				{
					m_updatesSuspended = false;
				}
			}
		}

		/// <summary>
		/// CancelAllWizards() - call OnWizardCanceled() on the current wizard then empty
		///                    - the stack, repeat until no contexts are left
		/// </summary>
		/// <param name="suspendUpdates">true to suspend updates</param>
		public void CancelAllWizards(bool suspendUpdates)
		{
			while (true)
			{
				WizardContext context = null;
				if (m_contextStack.Count > 0)
				{
					context = m_contextStack.Peek();
				}
				if (context == null)
				{
					break;
				}
				int contextCount = m_contextStack.Count;
				CancelCurrentWizard(suspendUpdates);
				if (m_contextStack.Count == contextCount && m_contextStack.Peek() == context)
				{
					m_contextStack.Pop();		// no marked page removed this context
					context.ReleaseResources();
				}
			}
		}

		#region TOOL TIP SUPPORT

		/// <summary>
		/// ShowTip() - title it says it all.../ if a tip is currently show, update the transient page if it is visible
		/// </summary>
		/// <param name="pageName">name of the transient page to show</param>
		public void ShowTip(String pageName)
		{
			if (m_transientPage == null || m_tipShowing)
			{
				WizardPage tipPage = GetPageNamed(pageName);
				if (tipPage != null && tipPage != m_transientPage)
				{
					ShowTransientPage(tipPage);
					m_tipShowing = true;
				}
			}
		}

		/// <summary>
		/// HideTip() - if a tip was showing, hide it and go back to what was showing before...
		/// </summary>
		public void HideTip()
		{
			if (m_tipShowing == true)
			{
				HideTransientPage();
			}
		}

		/// <summary>
		/// ShowTransientPage() - a way to show the transient page (more generic way to call ShowTip())
		/// </summary>
		/// <param name="page">the page to show temporarily</param>
		public void ShowTransientPage(WizardPage page)
		{
			if (page != null)
			{
				WizardPage currentTransient = m_transientPage;
				if (page == currentTransient)
				{
					page.Update();			// just try update the current transient - may be suspending
											// calls to OnEachX simply to get a new tip in there...
				}
				else
				{
					m_tipShowing = false;	// clear the current transient and show the new one
					WizardPage previousPage = null;
					if (currentTransient != null)
					{
						previousPage = currentTransient;
					}
					else
					{
						if (m_pageStack.Count > 0)
						{
							previousPage = m_pageStack.Peek();
						}
					}
					if (previousPage != null)
					{
						previousPage.OnAboutToHide();
					}
					page.DoAboutToShow();
					page.BringToFront();
					page.Show();
					if (previousPage != null)
					{
						previousPage.Hide();
						previousPage.SendToBack();
					}
					if (!m_updatesSuspended)
					{
						page.Update();
					}
					// async
					page.InvokeDoneShowingAsync();
					// set the transient
					m_transientPage = page;
				}
			}
		}

		/// <summary>
		/// ShowTransientPage() - a way to show the transient page (more generic than ShowTip())
		/// </summary>
		/// <param name="pageName">the name of the page to show</param>
		public void ShowTransientPage(String pageName)
		{
			WizardPage page = GetPageNamed(pageName);
			if (page != null)
			{
				ShowTransientPage(page);
			}
		}

		/// <summary>
		/// HideTransientPage() - if a transient page was showing, hide it and go back
		///                       to what we were doing before
		/// </summary>
		public void HideTransientPage()
		{
			if (m_transientPage != null)
			{
				m_tipShowing = false;
				WizardPage pushToPage;
				if (m_pageStack.Count > 0)
				{
					pushToPage = m_pageStack.Peek();		// see what the next page is
				}
				else
				{
					pushToPage = m_defaultPage;				// use default
				}
				m_transientPage.OnAboutToHide();
				if (pushToPage != null)
				{
					pushToPage.DoAboutToShow();				// switch
					pushToPage.BringToFront();
					pushToPage.Show();
				}
				m_transientPage.Hide();						// hide
				m_transientPage.SendToBack();
				m_transientPage = null;						// clear the member

				if (pushToPage != null)
				{									// OnEachX will only do something if the
					if (!m_updatesSuspended)		//  page was NOT suspended...
					{
						pushToPage.Update();
					}
					pushToPage.InvokeDoneShowingAsync();
				}
			}
		}

		#endregion TOOLTIP SUPPORT

		/// <summary>
		/// ClearCachedPages() - clear the cached pages - for class clean-up in case there are still references that
		///                      are keeping the pages alive...
		/// </summary>
		public void ClearCachedPages()
		{
			m_pageStack.Clear();
			m_contextStack.Clear();
			m_pageMap.Clear();
		}

		/// <summary>
		/// Compat_GetTopPage() - get the page currently showing (the transient page or the TOS page)
		/// </summary>
		/// <returns>the top page (or NULL)</returns>
		public WizardPage Compat_GetTopPage()
		{
			WizardPage topPage = null;
			if (m_transientPage != null)
			{
				topPage = m_transientPage;
			}
			else if (m_pageStack.Count > 0)
			{
				topPage = m_pageStack.Peek();
			}
			return topPage;
		}

#region Internal Utility Functions

		/// <summary>
		/// ConstructPageNamed() - create a given wizard page based on a name
		/// </summary>
		/// <param name="name">the short name of the page, ex. "ST1"</param>
		/// <returns>the newly created wizard page object (or NULL)</returns>
		private WizardPage ConstructPageNamed(String name)
		{
			IntPtr mainFormHandle = IntPtr.Zero;
			Form activeForm = Form.ActiveForm;
			if (activeForm != null)
			{
				if (activeForm.IsHandleCreated)
				{
					mainFormHandle = activeForm.Handle;
				}
			}
			if (mainFormHandle != IntPtr.Zero)
			{
				PageLibrary.PumpMouseMessages(mainFormHandle);		// pump extra stuff...
			}
			WizardPage newPage = null;
			String startPageAssemblyName = WizardApp.GetApp().GetPageLibBaseName();
			Assembly wizPageLibrary = Assembly.Load(startPageAssemblyName);
			if (wizPageLibrary != null)
			{
				StringBuilder libSpecifier = new StringBuilder(startPageAssemblyName);
				libSpecifier.Append(".");
				libSpecifier.Append(name);
				if (mainFormHandle != IntPtr.Zero)
				{
					PageLibrary.PumpMouseMessages(mainFormHandle);	// pump extra stuff...
				}
				object pageObj = wizPageLibrary.CreateInstance(libSpecifier.ToString());
				if (pageObj != null)
				{
					newPage = (WizardPage)pageObj;
				}
			}
			if (mainFormHandle != IntPtr.Zero)
			{
				PageLibrary.PumpMouseMessages(mainFormHandle);		// pump extra stuff...
			}
			return newPage;
		}

		/// <summary>
		/// InsertPageIntoForm() - actually add the page to the form and set the initial state
		/// </summary>
		/// <param name="page">the page to add</param>
		private void InsertPageIntoForm(WizardPage page)
		{
			Form mainForm = RuntimeEnvironment.MainForm;
			page.SuspendLayout();
			page.DoOneTimeInitialization();
			WizardApp app = WizardApp.GetApp();
			Point panelOffset = app.GetPanelOrigin();
			page.Location = panelOffset;
			if (RuntimeEnvironment.GetInstance().IsHighDPI())
			{
				SizeF scalingFactor = ResourceLoader.GetInstance().GetScalingFactor();
				page.Scale(scalingFactor);
				// Scale doesn't resize the control, only scales it.
				page.OnPageScaled(); // the page should resize itself...
			}
			mainForm.Controls.Add(page);
			page.ResumeLayout();
		}

		/// <summary>
		/// RemovePageFromForm() - remove the page from the form for good
		/// </summary>
		/// <param name="page">the page to remove</param>
		private void RemovePageFromForm(WizardPage page)
		{
			Form mainForm = RuntimeEnvironment.MainForm;
			page.SuspendLayout();
			mainForm.Controls.Remove(page);
		}

#endregion Internal Utility Functions

		public delegate void ContextChangedEventDelegate(int oldWizardID, int newWizardID);

		/// <summary>
		/// ContextChangedEventDelegates - the wizard context has changed...
		/// </summary>
		public event ContextChangedEventDelegate ContextChangedEventDelegates;

		private static PageManager s_onlyInstance = null;				// singleton accessor
		private Dictionary<String, WizardPage> m_pageMap;				// WizardPage ID and WizardPage ptr (the "cache")
		private Stack<WizardPage> m_pageStack;							// the page stack
		private Stack<WizardContext> m_contextStack;					// the context stack
		private WizardPage m_defaultPage;								// the default page shown when not in a wizard
		private WizardPage m_transientPage;								// the "transient" page shown by ShowTip() and ShowTransientPage()
		private bool m_tipShowing;										// the "transient" page is currently displayed from a tip and not
																		//  from being on the stack...
		private bool m_updatesSuspended;								// whether or not to allow updating		
	}
}
