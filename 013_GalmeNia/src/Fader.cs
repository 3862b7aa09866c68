/*
 * Fades a form by changing its opacity by 0.1 on each timer tick, up toward 1 for FadeIn or down
 * toward 0 for FadeOut, and sets mDone when the bound is reached. The blocking variants start the
 * fade, then pump messages with Application.DoEvents until a tick sets mDone. The default interval
 * is 20 ms per step.
 */
namespace GalmeNia
{
using System;
using System.Windows.Forms;

public partial class Fader
{
  System.Windows.Forms.Form mForm;
  System.Windows.Forms.Timer mTimer;
  FadeDirection mDirection;
  bool mDone;
    
  private enum FadeDirection
  {
    FadeOut = 2,
    FadeIn = 1
  }

  /* Constructor optionally allows the animation interval to be
   * specified in milliseconds.
   */
  public Fader(System.Windows.Forms.Form form, int interval)
  {
	mForm = form;
	mDone = false;
	
    mTimer = new System.Windows.Forms.Timer();
    mTimer.Tick += new EventHandler(TimerTicked);
    mTimer.Interval = interval;
  }

  public Fader(System.Windows.Forms.Form form)
  {
	mForm = form;
	mDone = false;
	
	mTimer = new System.Windows.Forms.Timer();
    mTimer.Tick += new EventHandler(TimerTicked);
    mTimer.Interval = 20;
  }
  
  //Fade by going opacity from 0 to 1.
  public void FadeIn()
  {
    mDirection = FadeDirection.FadeIn;
    // If the form is already fully opaque, or WantFading returns false, the fade finishes at once
    // and the timer is never started.
    if (mForm.Opacity < 1 && WantFading())
	{
		mDone = false;
		mTimer.Start();
	}
	else
	{
		mDone = true;
	}
  }

  public void FadeInBlocking()
  {
	FadeIn();
	if (!mDone)
	{
      // DoEvents lets the timer's ticks run on this thread; without it, mDone would never change.
      while (!mDone)
		Application.DoEvents();
	}
  }
  
  public void FadeOut()
  {
    mDirection = FadeDirection.FadeOut;
    if (mForm.Opacity > 0 && WantFading())
	{
		mDone = false;
		mTimer.Start();
	}
	else
	{
		mDone = true;
	}
  }
  
  public void FadeOutBlocking()
  {
	FadeOut();
	if (!mDone)
	{
      while (!mDone)
        Application.DoEvents();
	}
  }
  
  private void Initialize(int interval)
  {
   mTimer = new System.Windows.Forms.Timer();
	mTimer.Tick += new EventHandler(TimerTicked);
	mTimer.Interval = interval; 
  }
  
  /// <summary>
  /// Each tick moves opacity one 0.1 step in mDirection. The timer stops once the value reaches or
  /// passes the bound.
  /// </summary>
  private void TimerTicked(object sender, EventArgs e)
  {
    if (mDirection == FadeDirection.FadeOut)
    {
      mForm.Opacity -= .1;
      if(mForm.Opacity <= 0)
      {
        mTimer.Stop();
        mDone = true;
      }
    }
    else
    {
      mForm.Opacity += .1;
      if(mForm.Opacity >= 1)
      {
        mTimer.Stop();
        mDone = true;
      }
    }
  }
}
}
