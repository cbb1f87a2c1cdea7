/*
 * Test fixture that drives the shared ZMediaConductorModel against the songs under
 * Library/Music/Songs and reports results asynchronously by posting Passed, Failed or Skipped
 * events from state-change callbacks. Fixture setup resolves the song list once, builds an
 * iterator over it and picks the last song. Per-test setup stops playback and resets counters, and
 * teardown stops playback and removes the callback held in stateChangeDel. Each test subscribes
 * one callback and starts playback; the callback checks that the position does not fall back, and
 * the action tests set the static action field that ActionsStateChangeDelegate switches on.
 */
using System;
using ZAP.Core;
using ZAP.MediaPlayer;
using ZAP.MediaUtils;
using System.Threading;
using ZAP.Tests;

namespace ZAP.MediaConductor
{
[TestFixture]
public class	ZMediaConductorTests
{
	public ZMediaConductorTests()
	{
	}
	/// <summary>
	/// Tolerance in milliseconds for backward movement; with a previous position of 10000, a new
	/// position of 9600 is accepted and 9400 counts as a regression.
	/// </summary>
	private int	allowedSlippage = 500;
	/// <summary>
	/// Static like times_called, so the list resolved by the first fixture setup remains available
	/// to later instances.
	/// </summary>
	private static IZDataList dataList;
    static TestingUtils.PublicConductorActions action;

    private ZMediaConductorModel testModelInstance; 
    private ZMediaListIterator mlIter;
    /// <summary>
    /// Last position in milliseconds recorded by a callback; setup resets it to 0, and each new
    /// state is compared against it.
    /// </summary>
    private int playTime = 0;
    /// <summary>
    /// Number of callback invocations in the current test; the first invocation is never checked
    /// for regression, and thresholds on this count end tests.
    /// </summary>
    private int timesChecked = 0;
    /// <summary>
    /// State counter returned by the latest conductor command; callbacks skip states whose
    /// StateCounter is lower, so they act only after that command has taken effect.
    /// </summary>
    private int lastChange = 0;
    /// <summary>
    /// Expected pause state for PlayPauseStateDelegate, flipped after each toggle; failure messages
    /// also report it.
    /// </summary>
    private bool isPaused = false;
    /// <summary>
    /// MediaConductorSetUp does not reset this, so it keeps counting across tests run on the same
    /// instance.
    /// </summary>
    private int counter = 0;
    private ZMediaConductorModel.StateChangeDelegate stateChangeDel = null;
    private ZAP.Core.ZString SongDataPath = new ZAP.Core.ZString("Library/Music/Songs");
    
    private ZMediaObject zmob;

	[TestFixtureSetUp]
	public void OneTimeSetup()
	{
        // Only the first call does the setup work; OneTimeTearDown decrements the same count.
        if (times_called++ == 0)
        {
            testModelInstance = ZMediaConductorModel.Instance;
            dataList = ZData.Resolve(SongDataPath);
            mlIter = ZMediaList.IteratorFor(dataList, 0);
            //Get the bottom media item (should be the shortest song) to test with, if possible.
            int lastIndex = dataList.Count - 1;
            // An empty list makes lastIndex -1, which leaves zmob null.
            if (lastIndex >= 0)
              zmob = dataList[lastIndex] as ZMediaObject;
        }

    }

    static int times_called = 0;


	[TestFixtureTearDown]
	public void OneTimeTearDown()
	{
		if (--times_called == 0)
		{
		}
	}
	
	/// <summary>
	/// When true, any backward jump outside a track change fails the test; setup sets it back to
	/// true before each test, and some tests clear it afterwards.
	/// </summary>
	bool progressRequired = true;

	[SetUp]
	public void	MediaConductorSetUp()
	{
      playTime = 0;
      timesChecked = 0;
      progressRequired = true;

      // Stops any playback left over from an earlier test.
      testModelInstance.StopMedia();
        if (dataList.Count <= 0)
        {
          // An empty song list posts a Skipped event instead of a failure.
          ZContext.Context.PostEvent(new SkippedEvent("No media"));
        }
    }

	[TearDown]
	public void	MediaConductorTearDown()
	{
      testModelInstance.StopMedia();
      // Exceptions from unsubscribing are caught so that they do not fail teardown.
      if (stateChangeDel != null)
			try
			{
				testModelInstance.OnStateChange -= stateChangeDel;
			}
			catch (Exception)
			{
			}
	}
    [Timeout(30000)]    
    [Test,HandlesEvents]
	public void	PlayOneMedia()
	{
        if (testModelInstance == null)
        {
            ZContext.Context.PostEvent(new FailedEvent("One time setup did not work, instance is null"));
          return;
        }
        if (mlIter == null)
        {
            ZContext.Context.PostEvent(new FailedEvent("Null media list iterator"));
          return;
        }
        IZDataState dState = dataList as IZDataState;
        // The count is asserted only when the list reports Ready; a list that is still loading is
        // not checked here.
        if (dState.Status == ZDataStatus.Ready)
        {
          Assert.IsTrue(dataList.Count > 0, "No songs to play");
        }

      timesChecked = 0;
      stateChangeDel = new ZMediaConductorModel.StateChangeDelegate(LookForPlayChanges);
      testModelInstance.OnStateChange += stateChangeDel;
      // The test method returns once playback starts; LookForPlayChanges later posts the result,
      // within the 30 second timeout.
      testModelInstance.PlayMedia(mlIter);

    }
	
    /// <summary>
    /// Accepts a backward move beyond allowedSlippage only when both the conductor state and the
    /// player state flag a media-object change; for example, playTime 30000 and a new track
    /// reporting 200 simply resets playTime to 200.
    /// </summary>
    public void LookForPlayChanges(ZMediaConductorState zmcState)
    {
      timesChecked++;      
      if (timesChecked > 1 && zmcState.PlayerState.MediaPositionInMs < playTime - allowedSlippage)
      {
        if (((zmcState.WhatChanged & ZMediaConductorState.ChangedFlags.PlayerState) == ZMediaConductorState.ChangedFlags.PlayerState) 
          && ((zmcState.PlayerState.WhatChanged & ZMediaPlayerState.ChangedFlags.MediaObject) == ZMediaPlayerState.ChangedFlags.MediaObject))
        {
          playTime = zmcState.PlayerState.MediaPositionInMs;
          return;
        }
        // Maybe it's a stream and the tuning info clobbered the new media state.
        if (progressRequired == true)
        {
          // Fails only when progressRequired is set; otherwise control falls through and the lower
          // position is recorded below.
          ZContext.Context.PostEvent(new FailedEvent(string.Format
                 ("MediaPosition was {0}, is {1}, should not decrease.  Check number {2}, paused was {3}, Track ID was {4}",
                   playTime, zmcState.PlayerState.MediaPositionInMs, timesChecked, isPaused, zmcState.PlayerState.MediaObject.MetaData.TrackID)));
          return;
        }
      }
      // The 11th invocation posts the pass; earlier invocations record the position for the next
      // comparison.
      if (timesChecked > 10)
      {
        testModelInstance.OnStateChange -= stateChangeDel;
        stateChangeDel = null;
        ZContext.Context.PostEvent(new PassedEvent());
      }
      else
      {
        playTime = zmcState.PlayerState.MediaPositionInMs;
      }
      
    }

    [Timeout(30000)]    
    [HandlesEvents]
    [Test]
    public void	PlayOneMediaObject()
    {
        if (testModelInstance == null)
        {
            ZContext.Context.PostEvent(new FailedEvent("One time setup did not work, instance is null"));
            return;
        }
        if (mlIter == null)
        {
            ZContext.Context.PostEvent(new FailedEvent("Null media list iterator"));
            return;
        }
        IZDataState dState = dataList as IZDataState;
        if (dState.Status == ZDataStatus.Ready)
        {
            Assert.IsTrue(dataList.Count > 0, "No songs to play");
        }

        stateChangeDel = new ZMediaConductorModel.StateChangeDelegate(LookForPlayChanges);
        testModelInstance.OnStateChange += stateChangeDel;
        // Plays the single song chosen in OneTimeSetup instead of the list iterator.
        testModelInstance.PlayMedia(zmob);

    }

    [Timeout(30000)]    
    [Test,HandlesEvents]
    public void	PlayPause()
    {
        if (testModelInstance == null)
        {
            ZContext.Context.PostEvent(new FailedEvent("One time setup did not work, instance is null"));
            return;
        }
        if (mlIter == null)
        {
            ZContext.Context.PostEvent(new FailedEvent("Null media list iterator"));
            return;
        }
        IZDataState dState = dataList as IZDataState;
        if (dState.Status == ZDataStatus.Ready)
        {
            Assert.IsTrue(dataList.Count > 0, "No songs to play");
        }


        stateChangeDel = new ZMediaConductorModel.StateChangeDelegate(PlayPauseStateDelegate);
        testModelInstance.OnStateChange += stateChangeDel;

        testModelInstance.PlayMedia(mlIter);


    }

    /// <summary>
    /// States without a media object or metadata are neither counted nor checked; any other
    /// regression outside a track change fails here, whatever progressRequired holds.
    /// </summary>
    public void PlayPauseStateDelegate(ZMediaConductorState zmcState)
    {
        if (zmcState.PlayerState.MediaObject == null || zmcState.PlayerState.MediaObject.MetaData == null) return;
        timesChecked++;
        if (timesChecked > 1 && zmcState.PlayerState.MediaPositionInMs < playTime - allowedSlippage)
        {
            if (((zmcState.WhatChanged & ZMediaConductorState.ChangedFlags.PlayerState) == ZMediaConductorState.ChangedFlags.PlayerState)
                && ((zmcState.PlayerState.WhatChanged & ZMediaPlayerState.ChangedFlags.MediaObject) == ZMediaPlayerState.ChangedFlags.MediaObject))
            {
                playTime = zmcState.PlayerState.MediaPositionInMs;
                return;
            }

            else
            {
                ZContext.Context.PostEvent(new FailedEvent(string.Format
                       ("MediaPosition was {0}, is {1}, should not decrease.  Check number {2}, paused was {3}",
                         playTime, zmcState.PlayerState.MediaPositionInMs, timesChecked, isPaused)));
                return;
            }
        }
        else
        {
            playTime = zmcState.PlayerState.MediaPositionInMs;
        }

        // Once the player reports a counter at or past the last toggle, its play mode must match
        // isPaused, and then the state is toggled again; isPaused starts false, so the first such
        // state must not be paused.
        if (zmcState.PlayerState.StateCounter >= lastChange)
        {
            if ((isPaused == true) && (zmcState.PlayerState.PlayMode != ZMediaPlayer.PlayMode.Pause))
            {
                ZContext.Context.PostEvent(new FailedEvent("Expected paused state"));
                return;
            }

            if ((isPaused == false) && (zmcState.PlayerState.PlayMode == ZMediaPlayer.PlayMode.Pause))
            {
                ZContext.Context.PostEvent(new FailedEvent("Expected non-paused state"));
                return;
            }
            
            lastChange = testModelInstance.PauseToggle();
            isPaused = !isPaused;
        }

        // More than 6 counted states end the test with a pass.
        if (timesChecked > 6)
        {
            testModelInstance.OnStateChange -= stateChangeDel;
            ZContext.Context.PostEvent(new PassedEvent());
            return;
        }

    }

    /// <summary>
    /// Shared body for the action tests: it checks the fixture state, subscribes
    /// ActionsStateChangeDelegate and starts the list, storing the returned counter so that the
    /// callback waits for playback to begin; callers must set action, and progressRequired where
    /// needed, before calling it.
    /// </summary>
    public void CommonTestSetUp()
    {

        if (testModelInstance == null)
        {
            ZContext.Context.PostEvent(new FailedEvent("One time setup did not work, instance is null"));
            return;
        }

        if (mlIter == null)
        {
            ZContext.Context.PostEvent(new FailedEvent("Null media list iterator"));
            return;
        }
        IZDataState dState = dataList as IZDataState;
        if (dState.Status == ZDataStatus.Ready)
        {
            Assert.IsTrue(dataList.Count > 0, "No songs to play");
        }
        stateChangeDel = new ZMediaConductorModel.StateChangeDelegate(ActionsStateChangeDelegate);

        testModelInstance.OnStateChange += stateChangeDel;
        lastChange = testModelInstance.PlayMedia(mlIter);
    }

    [HandlesEvents]
    [Timeout(30000)]
    [Test]
    public void FastForwardMedia()
    {
        // Clearing this after setup has reset it lets the position move backwards without failing
        // the test.
        progressRequired = false;
        action = TestingUtils.PublicConductorActions.FastForward;
        CommonTestSetUp();
    }
    [Timeout(30000)]
    [Test]    
    [HandlesEvents]
    public void SkipForwardMedia()
    {
        action = TestingUtils.PublicConductorActions.SkipForward;
        CommonTestSetUp();
    }

    [HandlesEvents]
    [Test]
    [Timeout(30000)]
    public void SkipBackwardsMedia()
    {
        // Skipping back lands at an earlier position, so backward movement has to be allowed.
        progressRequired = false;
        action = TestingUtils.PublicConductorActions.SkipBackwards;
        CommonTestSetUp();
    }

    [Timeout(30000)]
    [Test]
    [HandlesEvents]
    public void	RewindMedia()
    {
      progressRequired = false;
      action = TestingUtils.PublicConductorActions.Rewind;
      if (testModelInstance == null)
      {
        ZContext.Context.PostEvent(new FailedEvent("One time setup did not work, instance is null"));
        return;
      }

      if (mlIter == null)
      {
        ZContext.Context.PostEvent(new FailedEvent("Null media list iterator"));
        return;
      }
      IZDataState dState = dataList as IZDataState;
      if (dState.Status == ZDataStatus.Ready)
      {
        Assert.IsTrue(dataList.Count > 0, "No songs to play");
      }
      int seekPosition = 0;
      stateChangeDel = new ZMediaConductorModel.StateChangeDelegate(ActionsStateChangeDelegate);
      testModelInstance.OnStateChange += stateChangeDel;
      // Starts 2000 ms before the iterator's Duration, so an end-of-media state arrives quickly;
      // for example, a 180000 ms duration starts at 178000.
      seekPosition = mlIter.Duration - 2000 ;
      mlIter.Seek(seekPosition);
      lastChange = testModelInstance.PlayMedia(mlIter);
    }
	
    [Timeout(30000)]
    [HandlesEvents]
    [Test]
    public void	PauseMedia()
    {
        action = TestingUtils.PublicConductorActions.Pause;
        CommonTestSetUp();
    }

    [Timeout(30000)]
    [Test]
    [HandlesEvents]
    public void	PlayTheMedia()
    {
        action = TestingUtils.PublicConductorActions.Play;
        CommonTestSetUp();
    }

    [HandlesEvents]
    [Test]
    [Timeout(30000)]
    public void	PauseToggleMedia()
    {
        action = TestingUtils.PublicConductorActions.PauseToggle;
        CommonTestSetUp();
    }
    [Timeout(30000)]
    [Test]
    [HandlesEvents]
    public void	ReplayMedia()
    {
        progressRequired = false;
        action = TestingUtils.PublicConductorActions.Replay;
        CommonTestSetUp();
    }
	
    /// <summary>
    /// Applies the same regression check as LookForPlayChanges, then acts only on states at or past
    /// lastChange. At the end of media it skips back twice when the current media permits that, and
    /// otherwise passes. From the third eligible state on, it issues the command chosen by action
    /// and stores the returned counter in lastChange.
    /// </summary>
    public void ActionsStateChangeDelegate(ZMediaConductorState zmcState)
    {
      timesChecked++;
      
      if (timesChecked > 1 && zmcState.PlayerState.MediaPositionInMs < playTime - allowedSlippage)
      {
        if (((zmcState.WhatChanged & ZMediaConductorState.ChangedFlags.PlayerState) == ZMediaConductorState.ChangedFlags.PlayerState) 
          && ((zmcState.PlayerState.WhatChanged & ZMediaPlayerState.ChangedFlags.MediaObject) == ZMediaPlayerState.ChangedFlags.MediaObject))
        {
          playTime = zmcState.PlayerState.MediaPositionInMs;
          return;
        }
        else if (progressRequired == true)
        {
          ZContext.Context.PostEvent(new FailedEvent(string.Format
				("MediaPosition was {0}, is {1}, should not decrease.  Check number {2}, paused was {3}",
				 playTime, zmcState.PlayerState.MediaPositionInMs, timesChecked, isPaused)));
          return;
        }
      }
      
      // Skips states older than the last command's counter, so each command waits until the
      // previous one is reflected in the player state.
      if (zmcState.PlayerState.StateCounter < lastChange) return;
      if (zmcState == null || zmcState.PlayerState == null || zmcState.PlayerState.MediaObject == null) return;
      if (zmcState.PlayerState.AtEnd)
      {
        if ((zmcState.PlayerState.MediaObject.Permissions & ZMediaPermission.CanSkipBack) != 0)
        {
          lastChange = testModelInstance.TrackSkipReverse();
          // The second skip's counter overwrites the first, so the callback waits for both skips
          // to take effect.
          lastChange = testModelInstance.TrackSkipReverse();
        }
        else
        {
          testModelInstance.OnStateChange -= stateChangeDel;
          ZContext.Context.PostEvent(new PassedEvent());
        }
        return;
      }
      int t_counter;
      
      t_counter = counter++;
      // The first two eligible states only let playback settle before any command is issued.
      if (t_counter < 2) return;
			
      switch(action)
      {
        case TestingUtils.PublicConductorActions.Play:
          lastChange = testModelInstance.Play();
          break;
        case TestingUtils.PublicConductorActions.PlayMedia:
          // Moves to the next item, wrapping to the first item when the iterator runs past the
          // end.
          mlIter.MoveNext();
          if (mlIter.Current == null)
          {
            mlIter.Reset();
            mlIter.MoveNext();
          }
          lastChange = testModelInstance.PlayMedia(mlIter);
          break;
        case TestingUtils.PublicConductorActions.SkipForward:
          lastChange = testModelInstance.TrackSkipForward();
          break;
        case TestingUtils.PublicConductorActions.SkipBackwards:
          lastChange = testModelInstance.TrackSkipReverse();
          break;
        case TestingUtils.PublicConductorActions.DoubleSkipBackwards:
          lastChange = testModelInstance.TrackSkipReverse();
          lastChange = testModelInstance.TrackSkipReverse();
          break;
        case TestingUtils.PublicConductorActions.PauseToggle:
          lastChange = testModelInstance.PauseToggle();
          break;
        case TestingUtils.PublicConductorActions.Reset:
          lastChange = testModelInstance.Reset();
          // Only the counter from restarting playback is kept, so the callback waits for the
          // restart rather than the reset.
          lastChange = testModelInstance.PlayMedia(mlIter);
          break;
        case TestingUtils.PublicConductorActions.Replay:
          lastChange = testModelInstance.Replay();
          break;
        case TestingUtils.PublicConductorActions.StopMedia:
          lastChange = testModelInstance.StopMedia();
          break;
        case TestingUtils.PublicConductorActions.Pause:
          lastChange = testModelInstance.Pause();
          break;
        case TestingUtils.PublicConductorActions.Rewind:
          lastChange = testModelInstance.Rewind();
          break;
        case TestingUtils.PublicConductorActions.FastForward:
          lastChange = testModelInstance.FastForward();
          break;
        default:
          ZContext.Context.PostEvent(new FailedEvent("Unexpected action in ActionsStateChangeDelegate!"));
          return;
      }
      
      // More than 10 counted states stop playback and pass the test; otherwise the position is
      // recorded for the next comparison.
      if (timesChecked > 10)
      {
        testModelInstance.OnStateChange -= stateChangeDel;
        testModelInstance.StopMedia();
        ZContext.Context.PostEvent(new PassedEvent());
      }
        else
        {
          playTime = zmcState.PlayerState.MediaPositionInMs;
        }
    }
    
    /// <summary>
    /// Same checks as ActionsStateChangeDelegate, but each eligible state from the third on issues
    /// Pause followed by Play, and more than 5 counted states end the test.
    /// </summary>
    public void PauseStateChangeDelegate(ZMediaConductorState zmcState)
    {
      timesChecked++;
      
      if (timesChecked > 1 && zmcState.PlayerState.MediaPositionInMs < playTime - allowedSlippage)
      {
        if (((zmcState.WhatChanged & ZMediaConductorState.ChangedFlags.PlayerState) == ZMediaConductorState.ChangedFlags.PlayerState) 
          && ((zmcState.PlayerState.WhatChanged & ZMediaPlayerState.ChangedFlags.MediaObject) == ZMediaPlayerState.ChangedFlags.MediaObject))
        {
          playTime = zmcState.PlayerState.MediaPositionInMs;
          return;
        }
        else if (progressRequired == true)
        {
          ZContext.Context.PostEvent(new FailedEvent(string.Format
				("MediaPosition was {0}, is {1}, should not decrease.  Check number {2}, paused was {3}",
				 playTime, zmcState.PlayerState.MediaPositionInMs, timesChecked, isPaused)));
          return;
        }
      }
      
      if (zmcState.PlayerState.StateCounter < lastChange) return;
      if (zmcState == null || zmcState.PlayerState == null || zmcState.PlayerState.MediaObject == null) return;
      if (zmcState.PlayerState.AtEnd)
      {
        if ((zmcState.PlayerState.MediaObject.Permissions & ZMediaPermission.CanSkipBack) != 0)
        {
          lastChange = testModelInstance.TrackSkipReverse();
          lastChange = testModelInstance.TrackSkipReverse();
        }
        else
        {
          testModelInstance.OnStateChange -= stateChangeDel;
          ZContext.Context.PostEvent(new PassedEvent());
        }
        return;
      }
      int t_counter;
      
      t_counter = counter++;
      if (t_counter < 2) return;
      lastChange = testModelInstance.Pause();
      // Play's returned counter is discarded, so the next eligible state only has to reach the
      // counter returned by Pause.
      testModelInstance.Play();
      if (timesChecked > 5)
      {
        testModelInstance.OnStateChange -= stateChangeDel;
        testModelInstance.StopMedia();
        ZContext.Context.PostEvent(new PassedEvent());
      }
        else
        {
          playTime = zmcState.PlayerState.MediaPositionInMs;
        }
    }
    
}
}
