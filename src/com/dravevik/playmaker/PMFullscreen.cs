/*
 * PlayMaker action that switches between a borderless full-screen window and windowed mode from a
 * bool. After WaitForEndOfFrameAsPromise(6) resolves, it resizes to a 16:9 resolution for that
 * mode. A per-action lock drops requests while a resize is pending, and a static flag forces the
 * first request of the run to apply the mode even if it already matches. UpdateResolution prefers
 * the last entry ResolutionManager returns for 16:9; if there is none, it fits 16:9 into the
 * desktop, or into the desktop minus 100 pixels when windowed.
 */
using System.Collections.Generic;
using com.dravevik.general.promises;
using com.dravevik.general.resolution;
using HutongGames.PlayMaker;
using UnityEngine;
using Resolution = com.dravevik.general.resolution.Resolution;

namespace com.dravevik.playmaker
{
    [ActionCategoryAttribute((ActionCategory)42)]
    public class PMFullscreen : FsmStateAction
    {
        public FsmBool fullscreen;
        /// <summary>
        /// Per action instance; set while a resolution update is pending, so further entries finish
        /// without changing anything.
        /// </summary>
        bool _locked = false;
        /// <summary>
        /// Static, so shared by all instances; false until the first UpdateResolution runs.
        /// </summary>
        private static bool _hasDoneFirstSet = false;

        public override void OnEnter()
        {
            Debug.Log("Change fullscreen");
            if (_locked)
            {
                Finish();
                return;
            }
            bool anyChanged = false;
            if (fullscreen.Value == true)
            {
                // The mode is written only when it differs from the current one, or on the first
                // set.
                if (Screen.fullScreenMode != FullScreenMode.FullScreenWindow || !_hasDoneFirstSet)
                {
                    Screen.fullScreenMode = FullScreenMode.FullScreenWindow;
                    anyChanged = true;
                }
            }
            else
            {
                if (Screen.fullScreenMode != FullScreenMode.Windowed || !_hasDoneFirstSet)
                {
                    Screen.fullScreenMode = FullScreenMode.Windowed;
                    anyChanged = true;
                }
            }

            if (anyChanged)
            {
                _locked = true;
                // UpdateResolution runs only after the promise resolves and reads
                // Screen.fullScreenMode at that point; the lock is released only after the update.
                StaticCoroutinableObject.WaitForEndOfFrameAsPromise(6).ThenDo(o =>
                {
                    //Update it here
                    UpdateResolution();
                }).ThenDo((o) => { _locked = false; });
            }
            // Finish is called at once, so the resize completes after the action has already
            // finished.
            Finish();
        }

        protected void SetResolution(int w,int h,FullScreenMode fullscreenMode)
        {
            Screen.SetResolution(w, h, fullscreenMode);
        }
        
        protected void UpdateResolution() {
            _hasDoneFirstSet = true;
            if (Screen.fullScreenMode == FullScreenMode.FullScreenWindow)
            {
                // These fixed values are what ResolutionManager is asked for, and the code takes
                // the last resolution in the list it returns.
                int desiredWidth = 2160;
                int desiredHeight = 400;

                List<AspectRatio> aspectRatios = new List<AspectRatio>() { AspectRatio._16X9 };
                List<Resolution> resolutions = ResolutionManager.GetResolutions(desiredWidth,
                    desiredHeight, aspectRatios);
                // In full screen the target is compared against Screen.currentResolution.
                int currentWidth = Screen.currentResolution.width;
                int currentHeight = Screen.currentResolution.height;
                if (resolutions.Count > 0)
                {
                    Resolution res = resolutions[resolutions.Count - 1];
                    if (currentWidth != res.w || currentHeight != res.h)
                    {
                        SetResolution(res.w, res.h, FullScreenMode.FullScreenWindow);
                    }
                }
                else
                {
                    // maxHeight16 is the 16:9 width that fits the current height. For 1920x1200,
                    // floor(1200*16/9) = 2133 exceeds 1920, so the width limits the size and the
                    // target is 1920 x floor(1920*9/16) = 1920x1080.
                    int maxHeight16 = Mathf.FloorToInt(currentHeight * 16f / 9f);
                    if (maxHeight16 > currentWidth)
                    {
                        int width = currentWidth;
                        int height = Mathf.FloorToInt(currentWidth * 9f / 16f);
                        if (currentWidth != width || currentHeight != height)
                        {
                            SetResolution(width, height, FullScreenMode.FullScreenWindow);
                        }
                    }
                    else
                    {
                        // Here the height limits the size: for 2560x1080, floor(1080*16/9) = 1920
                        // fits, giving 1920x1080.
                        int width = maxHeight16;
                        int height = currentHeight;
                        if (currentWidth != width || currentHeight != height)
                        {
                            SetResolution(width, height, FullScreenMode.FullScreenWindow);
                        }
                    }
                }

            }
            else if (Screen.fullScreenMode == FullScreenMode.Windowed)
            {
                // Windowed mode compares against the current window size, not the desktop.
                int currentWidth = Screen.width;
                int currentHeight = Screen.height;
                
                // A 100-pixel margin is kept from the desktop size in each dimension.
                int maxScreenWidth = Screen.currentResolution.width - 100;
                int maxScreenHeight = Screen.currentResolution.height - 100;

                // The usable desktop height is passed as the requested width here.
                int desiredWidth = maxScreenHeight;
                int desiredHeight = 400;
                List<AspectRatio> aspectRatios = new List<AspectRatio>() { AspectRatio._16X9 };
                List<Resolution> resolutions = ResolutionManager.GetResolutions(desiredWidth,
                    desiredHeight, aspectRatios);
                if (resolutions.Count > 0)
                {
                    Resolution res = resolutions[resolutions.Count - 1];
                    if (currentWidth != res.w || currentHeight != res.h)
                    {
                        SetResolution(res.w, res.h, FullScreenMode.Windowed);
                    }
                }
                else
                {
                    // Same fit as in full screen, but within the margins: a 1920x1080 desktop
                    // gives 1820x980, and floor(980*16/9) = 1742 fits, so the window becomes
                    // 1742x980.
                    int maxHeight16 = Mathf.FloorToInt(maxScreenHeight * 16f / 9f);
                    if (maxHeight16 > maxScreenWidth)
                    {
                        int width = maxScreenWidth;
                        int height = Mathf.FloorToInt(maxScreenWidth * 9f / 16f);
                        if (currentWidth != width || currentHeight != height)
                        {
                            SetResolution(width, height, FullScreenMode.Windowed);
                        }
                    }
                    else
                    {
                        int width = maxHeight16;
                        int height = maxScreenHeight;
                        if (currentWidth != width || currentHeight != height)
                        {
                            SetResolution(width, height, FullScreenMode.Windowed);
                        }
                    }
                }
            }
        }
    }

    
}
