/*
 * One state of a clip-driven state machine. It plays a path's timeline on several controllers in
 * lockstep through optional in, hold and out sections marked by the frame labels "start", "hold"
 * and "out". OnEnter derives the section ranges from the first controller and starts playback.
 * Update, called each frame, advances sections by watching that controller's current frame and
 * loops the hold until holdTime runs out. TransitionToNewState plays the out section or jumps to
 * the end, and CanTransition reports FINISHED. A first frame of 0 marks a missing section.
 */
namespace com.dravevik.general.animation.flan.states
{
  public class FlAnState
  {
    public bool bIsActive;

    /// <summary>
    /// All controllers receive the same commands, but only index 0 is read for labels and current
    /// frames.
    /// </summary>
    private FlAnController[] _controllers;

    /// <summary>
    /// Target of the transitions that Update starts by itself when a section ends or the hold time
    /// expires.
    /// </summary>
    public FlAnState rootState;
    public string name;

    public FlAnStateSection inSection;
    public FlAnStateSection holdSection;
    public FlAnStateSection outSection;

    /// <summary>
    /// When not empty, OnEnter stops the root on this label and restarts the "inner" path from
    /// frame 1.
    /// </summary>
    public string frameLabel = "";

    /// <summary>
    /// Seconds to stay in hold. A negative value holds forever, and 0 exits on the first hold
    /// Update.
    /// </summary>
    public float holdTime = 0.0f;
    private float _holdTimeCount = 0.0f;

    private FlAnState _nextState = null;

    private TimelineSection _currentSection;

    /// <summary>
    /// Resolved once per controller in the constructor, because each controller maps the path
    /// string itself.
    /// </summary>
    private int[] _pathIDs;
    private int[] _innerPathIDs;

    /// <summary>
    /// With null controllers the id arrays stay null, while every other method indexes
    /// _controllers, so controllers must be supplied.
    /// </summary>
    public FlAnState(string path, string name = "", FlAnController[] controllers = null)
    {
      this.name = name;
      _controllers = controllers;
      if (null != _controllers)
      {
        _pathIDs = new int[_controllers.Length];
        _innerPathIDs = new int[_controllers.Length];

        for (var i = 0; i < _pathIDs.Length; i++)
        {
          _pathIDs[i] = _controllers[i].GetPathIDFromPath(path);
          _innerPathIDs[i] = _controllers[i].GetPathIDFromPath("inner");
        }
      }
    }

    public void TransitionToNewState(FlAnState nextState, bool immediate = false)
    {
      _nextState = nextState;

      // Immediate, or with no out section, stops on the last frame of the last existing section
      // and finishes. For example, with no out section and hold 10-20, it stops on 20; with no
      // sections at all, it stops on frame 1.
      if (immediate || outSection.firstFrame == 0)
      {
        _currentSection = TimelineSection.FINISHED;
        var lastFrame = 1;
        if (outSection.firstFrame != 0)
          lastFrame = outSection.lastFrame;
        else
        if (holdSection.firstFrame != 0)
          lastFrame = holdSection.lastFrame;
        else
        if (inSection.firstFrame != 0)
          lastFrame = inSection.lastFrame;

        for (int a = 0; a < _controllers.Length; a++)
          _controllers[a].GotoAndStop(lastFrame, _pathIDs[a]);
      }
      else
      {
        // Otherwise the out section plays only from IN or HOLD; from OUT or FINISHED, only the
        // stored next state changes.
        if (_currentSection == TimelineSection.IN ||
            _currentSection == TimelineSection.HOLD)
        {
          _currentSection = TimelineSection.OUT;
          for (int a = 0; a < _controllers.Length; a++)
            _controllers[a].GotoAndPlay(outSection.firstFrame, _pathIDs[a]);
        }
      }
    }

    public bool CanTransition()
    {
      return _currentSection == TimelineSection.FINISHED;
    }

    public void OnEnter()
    {
      bIsActive = true;
      _nextState = null;
      _holdTimeCount = 0;

      if (frameLabel != "")
      {
        for (int i = 0; i < _controllers.Length; i++)
        {
          _controllers[i].GotoAndStop(frameLabel, FlAnController.ROOT_ID);
          _controllers[i].GotoAndPlay(1, _innerPathIDs[i]);
        }
      }

      // GetLabelledFrame returns -1 when a label is missing.
      var inStart = _controllers[0].GetLabelledFrame("start", _pathIDs[0]);
      var holdStart = _controllers[0].GetLabelledFrame("hold", _pathIDs[0]);
      var outStart = _controllers[0].GetLabelledFrame("out", _pathIDs[0]);

      // For example, start 1, hold 10, out 20 and 30 total frames give in 1-9, hold 10-19 and out
      // 20-30. Without a hold label, in becomes 1-19.
      if (inStart != -1)
        inSection.firstFrame = inStart;
      else
      {
        inSection.firstFrame = 0;
        inSection.lastFrame = 0;
      }

      if (holdStart != -1)
      {
        holdSection.firstFrame = holdStart;
        if (inSection.firstFrame != 0)
          inSection.lastFrame = holdSection.firstFrame - 1;
      }
      else
      {
        holdSection.firstFrame = 0;
        holdSection.lastFrame = 0;
      }

      if (outStart != -1)
      {
        outSection.firstFrame = outStart;
        if (inSection.firstFrame != 0 && holdSection.firstFrame == 0)
          inSection.lastFrame = outSection.firstFrame - 1;
        else
        if (holdSection.firstFrame != 0)
          holdSection.lastFrame = outSection.firstFrame - 1;
      }
      else
      {
        outSection.firstFrame = 0;
        outSection.lastFrame = 0;
      }

      // The last existing section runs to the end of the timeline.
      var totalFrames = _controllers[0].GetTotalFrames(_pathIDs[0]);
      if (outSection.firstFrame != 0)
        outSection.lastFrame = totalFrames;
      else
      if (holdSection.firstFrame != 0)
        holdSection.lastFrame = totalFrames;
      else
      if (inSection.firstFrame != 0)
        inSection.lastFrame = totalFrames;


      // With no in section, playback starts directly in hold.
      if (inSection.firstFrame == 0)
      {
        _currentSection = TimelineSection.HOLD;
        for (int i = 0; i < _controllers.Length; i++)
        {
          _controllers[i].GotoAndPlay(holdSection.firstFrame, _pathIDs[i]);
        }
      }
      else
      {
        _currentSection = TimelineSection.IN;
        for (int i = 0; i < _controllers.Length; i++)
        {
          _controllers[i].GotoAndPlay(inSection.firstFrame, _pathIDs[i]);
        }
      }
    }

    public void OnExit()
    {
      bIsActive = false;
    }

    /// <summary>
    /// Section ends are found by exact equality with the first controller's current frame, so each
    /// end is seen only on an Update where that frame is current.
    /// </summary>
    public void Update()
    {
      if (_currentSection == TimelineSection.IN)
      {
        if (_controllers[0].GetCurrentFrame(_pathIDs[0]) == inSection.lastFrame)
        {
          // A finished in section moves to hold with a fresh timer; without hold, the state goes
          // straight to rootState.
          if (holdSection.firstFrame != 0)
          {
            _currentSection = TimelineSection.HOLD;
            _holdTimeCount = 0.0f;
          }
          else
            TransitionToNewState(rootState);
        }
      }
      else
      if (_currentSection == TimelineSection.HOLD)
      {
        if (_controllers[0].GetCurrentFrame(_pathIDs[0]) == holdSection.lastFrame)
        {
          // A single-frame hold, such as 10-10, is stopped rather than replayed.
          if (holdSection.lastFrame == holdSection.firstFrame)
          {
            for (int i = 0; i < _controllers.Length; i++)
            {
              _controllers[i].GotoAndStop(holdSection.firstFrame, _pathIDs[i]);
            }
          }
          else
          {
            for (int i = 0; i < _controllers.Length; i++)
            {
              _controllers[i].GotoAndPlay(holdSection.firstFrame, _pathIDs[i]);
            }
          }
        }

        // The timer runs while the hold loops; for example, with holdTime 2, the state leaves on
        // the first Update after more than 2 s.
        if (holdTime >= 0)
        {
          _holdTimeCount += UnityEngine.Time.deltaTime;
          if (_holdTimeCount > holdTime)
            TransitionToNewState(rootState);
        }
      }
      else
      if (_currentSection == TimelineSection.OUT)
      {
        if (_controllers[0].GetCurrentFrame(_pathIDs[0]) == outSection.lastFrame)
        {
          // Stopping on the last out frame and marking FINISHED is what makes CanTransition return
          // true.
          _currentSection = TimelineSection.FINISHED;
          for (int i = 0; i < _controllers.Length; i++)
          {
            _controllers[i].GotoAndStop(outSection.lastFrame, _pathIDs[i]);
          }
        }
      }
    }

    public void FixedUpdate() { }

    public void LateUpdate() { }

    // ResetHoldTimer
    // Use this to prevent a hold animation from ending before you're expecting it to
    public void ResetHoldTimer()
    {
      _holdTimeCount = 0.0f;
    }

    /// <summary>
    /// Missing sections show as 0-0.
    /// </summary>
    public override string ToString()
    {
      return "[FlAnState " + name + " - in: " + inSection.firstFrame + "-" + inSection.lastFrame + ", " +
              "hold: " + holdSection.firstFrame + "-" + holdSection.lastFrame + ", " +
              "out: " + outSection.firstFrame + "-" + outSection.lastFrame + "]";
    }
  }
}
