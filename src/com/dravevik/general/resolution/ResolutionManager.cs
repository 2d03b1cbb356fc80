/*
 * Tracks the screen and keeps the game at a resolution chosen from the monitor's supported list.
 * Init starts a coroutine that checks DPI, game size and, when windowed, desktop size each frame.
 * On a change, DetectMonitorRes leaves fullscreen if needed, rebuilds the supported list, keeps
 * the target if still listed or else picks one by strategy, then restores fullscreen and applies
 * the target. _isDetectingMonitorChange stops a second detection from starting while one runs;
 * coroutines go through StaticCoroutinableObject, since this class is not a MonoBehaviour.
 */
using System.Collections;
using System.Collections.Generic;
using com.dravevik.general.promises;
using UnityEngine;

namespace com.dravevik.general.resolution
{
	public class ResolutionManager
	{
        /// <summary>
        /// Desktop size, read only while windowed; no pick may be wider or taller than it.
        /// </summary>
        private Resolution _monitorRes;
        /// <summary>
        /// Size the game should run at; 0x0 until the first pick, which is how PickBestResolution
        /// tells the first pick from later ones.
        /// </summary>
        private Resolution _targetRes;
        /// <summary>
        /// Last size the game was seen at or set to, compared with Screen.width and Screen.height
        /// to notice changes.
        /// </summary>
        private Resolution _gameRes;

        public List<AspectRatio> validAspectRatios;

        /// <summary>
        /// Not set in the constructor, so it holds the enum's first member, CLOSEST, unless
        /// assigned.
        /// </summary>
        public BestResolutionStrategy firstResPick;
        public BestResolutionStrategy changeResPick;

        public int maxHeight;

        private float _dpi;
        private bool _fullscreen;
        private List<Resolution> _availableResolutions;
        /// <summary>
        /// Index of the target in _availableResolutions, -1 while none is chosen.
        /// </summary>
        private int _currentResolutionID;

        private bool _isDetectingMonitorChange;
        private bool _isSwitchingFullscreen;

        private bool _isResolutionDirty;


        public ResolutionManager()
		{
            this.validAspectRatios = new List<AspectRatio>();
            this.validAspectRatios.Add(AspectRatio._16X9);
            this.validAspectRatios.Add(AspectRatio._16X10);
            this.validAspectRatios.Add(AspectRatio._4x3);

            this.changeResPick = BestResolutionStrategy.CLOSEST;
            this.maxHeight = 2160;

            this._monitorRes = new Resolution(0, 0, AspectRatio.NONE);
            this._targetRes = new Resolution(0, 0, AspectRatio.NONE);
            this._gameRes = new Resolution(0, 0, AspectRatio.NONE);

            // -1 differs from any non-negative Screen.dpi reading by more than 0.01, so the first
            // check reports a change.
            this._dpi = -1;
        }

        /// <summary>
        /// Returns the distinct supported sizes whose height lies in [minHeight, maxHeight], whose
        /// ratio is within 0.1 of a known one and, when ratios is given, is in that list;
        /// duplicates are found by field-wise struct equality.
        /// </summary>
        public static List<Resolution> GetResolutions(int maxHeight = 9999999, int minHeight = 0, List<AspectRatio> ratios = null)
        {
            List<Resolution> resolutions = new List<Resolution>();
            foreach(UnityEngine.Resolution res in Screen.resolutions)
            {
                int w = res.width;
                int h = res.height;
                Resolution myRes = new Resolution(w, h, Resolution.GetNearestAspectRatio(w, h, true));
                if (!resolutions.Contains(myRes) && myRes.h >= minHeight && myRes.h <= maxHeight && myRes.aspectRatio != AspectRatio.NONE)
                {
                    if(ratios == null || ratios.Contains(myRes.aspectRatio))
                    {
                        resolutions.Add(myRes);
                    }
                }
            }
            return resolutions;
        }
		/// <summary>
		/// Must be called once; nothing is detected or applied before it.
		/// </summary>
		public void Init()
		{
            StaticCoroutinableObject.StartACoroutine(this.WatchForMonitorChange());
        }

        /// <summary>
        /// Coroutine that runs the monitor check once a frame, for good, and starts DetectMonitorRes
        /// on a change unless a detection is already running. The first check always reports a
        /// change, so the first detection starts at once.
        /// </summary>
        private IEnumerator WatchForMonitorChange()
        {
            while (true)
            {
                if (!this._isDetectingMonitorChange && this.CheckForMonitorChange())
                {
                    StaticCoroutinableObject.StartACoroutine(this.DetectMonitorRes());
                }
                yield return null;
            }
        }

        private bool CheckForMonitorChange()
        {
            bool hasChanged = false;

            float myDPI = Screen.dpi;
            if(Mathf.Abs(myDPI - this._dpi) > 0.01f)
            {
                this._dpi = myDPI;
                hasChanged = true;
            }

            int gw = Screen.width;
            int gh = Screen.height;
            if(gw != this._gameRes.w || gh != this._gameRes.h)
            {
                this._gameRes.w = gw;
                this._gameRes.h = gh;
                this._gameRes.UpdateAspectRatio();
                hasChanged = true;
            }
            
            // In fullscreen the desktop size is not read here; DetectMonitorRes leaves fullscreen
            // before reading Screen.currentResolution.
            if(Screen.fullScreen)
            {
                this._fullscreen = true;
            }
            else
            {
                this._fullscreen = false;
                int w = Screen.currentResolution.width;
                int h = Screen.currentResolution.height;
                if (w != this._monitorRes.w || h != this._monitorRes.h)
                {
                    this._monitorRes.w = w;
                    this._monitorRes.h = h;
                    this._monitorRes.UpdateAspectRatio();
                    hasChanged = true;
                }
            }

            return hasChanged;
            
        }

        /// <summary>
        /// Copies the entry at _currentResolutionID; an index of -1, left when the list is empty,
        /// makes the list indexer throw.
        /// </summary>
        private void UpdateTargetRes()
        {
            this._targetRes = this._availableResolutions[this._currentResolutionID];
        }
        
        /// <summary>
        /// force reapplies even when sizes match, as DetectMonitorRes does after toggling
        /// fullscreen. _gameRes takes the requested size, so if the screen later reports another
        /// size the watcher sees a change and detects again.
        /// </summary>
        private void SetResToTarget(bool force = false)
        {
            if(force || this._gameRes.w != this._targetRes.w || this._gameRes.h != this._targetRes.h)
            {
                Screen.SetResolution(this._targetRes.w, this._targetRes.h, this._fullscreen);
                this._gameRes.w = this._targetRes.w;
                this._gameRes.h = this._targetRes.h;
            }
        }

        private IEnumerator DetectMonitorRes()
        {
            this._isDetectingMonitorChange = true;

            this._fullscreen = Screen.fullScreen;
            if(this._fullscreen)
            {

                // Leaving fullscreen and waiting two frames lets currentResolution be read in
                // windowed mode, matching how CheckForMonitorChange reads it.
                Screen.fullScreen = false;
                yield return new WaitForEndOfFrame();
                yield return new WaitForEndOfFrame();
            }

            this._monitorRes.w = Screen.currentResolution.width;
            this._monitorRes.h = Screen.currentResolution.height;

            this._availableResolutions = new List<Resolution>();
            this._currentResolutionID = -1;
            for(int i = 0; i < Screen.resolutions.Length; i++)
            {
                int w = Screen.resolutions[i].width;
                int h = Screen.resolutions[i].height;
                Resolution myRes = new Resolution(w, h, Resolution.GetNearestAspectRatio(w, h, true));
                
                // Keeps distinct sizes wider than 600 whose ratio is within 0.1 of a known one;
                // the entry equal to the current target sets the index. On the first run the
                // target is 0x0, so nothing matches and a pick follows.
                if(!this._availableResolutions.Contains(myRes) && myRes.w > 600 && myRes.aspectRatio != AspectRatio.NONE)
                {
                    this._availableResolutions.Add(myRes);
                    if(myRes.w == this._targetRes.w && myRes.h == this._targetRes.h)
                    {
                        this._currentResolutionID = this._availableResolutions.Count - 1;
                    }
                }
            }

            if (this._currentResolutionID == -1)
            {
                this.PickBestResolution();
            }

            if (this._fullscreen)
            {
                Screen.fullScreen = true;
                yield return new WaitForEndOfFrame();
            }


            // Fullscreen is already restored here, and SetResolution passes _fullscreen so the
            // mode is kept.
            this.SetResToTarget(true);
            yield return new WaitForEndOfFrame();

            this._isDetectingMonitorChange = false;
        }

        /// <summary>
        /// Chooses a new target when the old one is not listed: later picks use changeResPick
        /// against the old target, the first uses firstResPick against the monitor size. The chosen
        /// entry is then copied into _targetRes.
        /// </summary>
        private void PickBestResolution()
        {
            BestResolutionStrategy strategy = this.changeResPick;
            if (this._targetRes.w == 0 && this._targetRes.h == 0)
            {
                strategy = this.firstResPick;
                // Nothing picked yet: the monitor's size and ratio stand in for the target.
                this._targetRes = new Resolution(this._monitorRes.w, this._monitorRes.h);
            }

            
            UseResolutionStrategy(strategy, this.maxHeight);
            this.UpdateTargetRes();
        }

        private void UseResolutionStrategy(BestResolutionStrategy strategy, int maxH = 2160, bool onlySameAspectRatio = true)
        {
            switch (strategy)
            {
                case BestResolutionStrategy.HIGHEST:
                    // Walks from the end and takes the first entry with the target's ratio that
                    // fits under maxH and inside the monitor, so it is the last such entry in list
                    // order.
                    for (int i = this._availableResolutions.Count - 1; i >= 0; i--)
                    {
                        if (!onlySameAspectRatio || this._availableResolutions[i].aspectRatio == this._targetRes.aspectRatio)
                        {
                            if(this._availableResolutions[i].h <= maxH && this._availableResolutions[i].w <= this._monitorRes.w && this._availableResolutions[i].h <= this._monitorRes.h)
                            {
                                this._currentResolutionID = i;
                                break;
                            }
                        }
                    }
                    break;
                case BestResolutionStrategy.CLOSEST:
                    // Both differences start high so the first fitting entry wins; strict < keeps
                    // the earliest entry on ties.
                    int curW = 100000;
                    int curH = 100000;

                    for (int i = 0; i < this._availableResolutions.Count; i++)
                    {
                        if (!onlySameAspectRatio || this._availableResolutions[i].aspectRatio == this._targetRes.aspectRatio)
                        {
                            if (this._availableResolutions[i].h <= maxH && this._availableResolutions[i].w <= this._monitorRes.w && this._availableResolutions[i].h <= this._monitorRes.h)
                            {
                                int dif_w = Mathf.Abs(this._targetRes.w - this._availableResolutions[i].w);
                                int dif_h = Mathf.Abs(this._targetRes.h - this._availableResolutions[i].h);

                                // Example on a 1920x1080 monitor, target 1920x1080, maxH 900, 16:9
                                // entries 1280x720 and 1600x900: sums 1000 and 500, so 1600x900 is
                                // chosen.
                                if (dif_w + dif_h < curW + curH)
                                {
                                    curW = dif_w;
                                    curH = dif_h;
                                    this._currentResolutionID = i;
                                }
                            }
                        }
                    }
                    // With no fit, retries with HIGHEST, which uses the default maxH of 2160
                    // rather than the one passed in and still requires the target's ratio.
                    if(this._currentResolutionID == -1)
						{
                        //no matches found
                        this.UseResolutionStrategy(BestResolutionStrategy.HIGHEST);
						}
                    break;
            }

            // Last resort: the final listed entry, or -1 when the list is empty.
            if (this._currentResolutionID == -1)
            {
                this._currentResolutionID = this._availableResolutions.Count - 1;
            }
        }
    }


}
