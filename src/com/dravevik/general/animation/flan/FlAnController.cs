/*
 * Drives playback of a FlAnClip by keeping a display list of timeline and image nodes that mirrors
 * the clip's nested frames. Each node is held two ways at once: in arrays indexed by path ID,
 * split into referenceable and non-referenceable slots, and in one doubly linked list per node
 * kind, used for whole-set passes. Each Update advances playing timelines by elapsed time,
 * rebuilds the tree from the root layer so every node reached is marked active and missing ones
 * are created, then sweeps both lists and drops nodes not reached. Public calls find nodes by path
 * name or ID and change frame, play state, tint, visibility or looping.
 */
using System.Collections.Generic;
using com.dravevik.general.animation.flan.data;
using com.dravevik.general.animation.flan.nodes;
using UnityEngine;

namespace com.dravevik.general.animation.flan
{
    public class FlAnController
    {
        public delegate void FlAnControllerUpdateEvent();

        /// <summary>
        /// Raised at the start of Update, before any timeline advances.
        /// </summary>
        public event FlAnControllerUpdateEvent PreUpdate;
        /// <summary>
        /// Raised at the end of Update, after the rebuild and sweep, so handlers see this tick's
        /// display list.
        /// </summary>
        public event FlAnControllerUpdateEvent PostUpdate;

        private readonly FlAnClip _flAnClip;
        /// <summary>
        /// Maps each name in the clip's path library to its index; with duplicate names the later
        /// index wins.
        /// </summary>
        private readonly Dictionary<string, int> _pathNameToID;
        /// <summary>
        /// In path-ID parameters ROOT_ID stands for the root timeline, and the frame lookups also
        /// return it when nothing is found.
        /// </summary>
        public const int ROOT_ID = -1;
        /// <summary>
        /// Returned by GetPathIDFromPath for unknown names; being negative, the private lookups
        /// treat it as having no node.
        /// </summary>
        public const int NO_ID = -2;

        /// <summary>
        /// Slots indexed by path ID, sized maxRef + 1 and maxNonRef + 1 so IDs from 0 through each
        /// maximum fit. At a referenceable ID, creating a timeline node disposes the image node
        /// there and vice versa, so at most one of the two is held.
        /// </summary>
        private readonly FlAnTimelineNode[] _displayListTimelineReferenceable;
        private readonly FlAnTimelineNode[] _displayListTimelineNonReferenceable;

        private readonly FlAnImageNode[] _displayListImageReferenceable;
        private readonly FlAnImageNode[] _displayListImageNonReferenceable;

        /// <summary>
        /// Heads of the doubly linked lists of live nodes; new nodes are pushed at the head, and
        /// the Dispose methods unlink a node and move the head when needed.
        /// </summary>
        private FlAnTimelineNode _alltimelineNodes;
        private FlAnImageNode _allImageNodes;

        private bool _isDisplayListDirty;

        /// <summary>
        /// When true, a path whose timeline switches to another library entry restarts at frame 1;
        /// when false its current frame is wrapped into the new length.
        /// </summary>
        public bool shouldResetTimelineOnSwitch;
        
        public bool isDisplayListDirty { get { return _isDisplayListDirty; } }

        /// <summary>
        /// Frames per second, stored as frame length in milliseconds: the default 33.333332 ms
        /// reads as about 30, and setting 60 stores about 16.67 ms. Setting 0 stores positive
        /// infinity, so nothing advances on the shared length.
        /// </summary>
        public float frameRate
        {
            get
            {
                return 1000f / _frameLength;
            }
            set
            {
                _frameLength = 1000f / value;
            }
        }

        private float _frameLength = 33.333332f;


        public int rootLibraryID
        {
            get
            {
                    return _flAnClip.root.libraryID;
            }
        }

        public int rootPathID
        {
            get
            {
                    return _flAnClip.root.pathID;
            }
        }
        
        /// <summary>
        /// Maximum image count recorded for the root's timeline in the library.
        /// </summary>
        public int rootMaxImages
        {
                get
                {
                        return _flAnClip.timelineLibrary[_flAnClip.root.libraryID].maxImages;
                }
        }

        /// <summary>
        /// Builds the name lookup and allocates empty display arrays; nodes only appear once Update
        /// or a frame jump walks the tree, so path lookups before then find nothing.
        /// </summary>
        public FlAnController(FlAnClip flAnClip)
        {
            _flAnClip = flAnClip;
            
            _pathNameToID = new Dictionary<string, int>(_flAnClip.pathLibrary.Length);
            for (int i = 0, iLen = _flAnClip.pathLibrary.Length; i < iLen; i++)
            {
                _pathNameToID[_flAnClip.pathLibrary[i]] = i;
            }
            
            _displayListTimelineReferenceable = new FlAnTimelineNode[_flAnClip.maxRef + 1];
            _displayListTimelineNonReferenceable = new FlAnTimelineNode[_flAnClip.maxNonRef + 1];
            _displayListImageReferenceable = new FlAnImageNode[_flAnClip.maxRef + 1];
            _displayListImageNonReferenceable = new FlAnImageNode[_flAnClip.maxNonRef + 1];
        }

        /// <summary>
        /// Only nodes now held in the display arrays are touched; unlike GotoAndPlay, single-frame
        /// timelines are set playing too.
        /// </summary>
        public void PlayAll()
        {
            for (int i = 0, iLen = _displayListTimelineReferenceable.Length; i < iLen; i++)
            {
                FlAnTimelineNode node = _displayListTimelineReferenceable[i];
                if (node != null)
                {
                    node.isPlaying = true;
                }
            }
            for (int i = 0, iLen = _displayListTimelineNonReferenceable.Length; i < iLen; i++)
            {
                FlAnTimelineNode node = _displayListTimelineNonReferenceable[i];
                if (node != null)
                {
                    node.isPlaying = true;
                }
            }
        }

        /// <summary>
        /// Stops every timeline in the display arrays; each keeps its current frame and accumulated
        /// time.
        /// </summary>
        public void StopAll()
        {
            for (int i = 0, iLen = _displayListTimelineReferenceable.Length; i < iLen; i++)
            {
                FlAnTimelineNode node = _displayListTimelineReferenceable[i];
                if (node != null)
                {
                    node.isPlaying = false;
                }
            }
            for (int i = 0, iLen = _displayListTimelineNonReferenceable.Length; i < iLen; i++)
            {
                FlAnTimelineNode node = _displayListTimelineNonReferenceable[i];
                if (node != null)
                {
                    node.isPlaying = false;
                }
            }
        }

        #region APIs

        /// <summary>
        /// An empty path resolves to the root only if the path library holds an empty string;
        /// otherwise it becomes NO_ID, which the int overload does not map to the root, so the call
        /// returns false.
        /// </summary>
        public bool GotoAndStop(int frame, string path = "", bool onlyOnChange = false)
        {
            return GotoAndStop(frame, GetPathIDFromPath(path), onlyOnChange);
        }

        /// <summary>
        /// Returns false when the path has no timeline node in the referenceable display list;
        /// otherwise stops it and returns whether the frame was set.
        /// </summary>
        public bool GotoAndStop(int frame, int pathID = ROOT_ID, bool onlyOnChange = false)
        {
            if (pathID == ROOT_ID)
            {
                pathID = rootPathID;
            }
            FlAnTimelineNode timelineNode = GetTimelineNodeByPathID(pathID);
            if (timelineNode == null)
            {
                return false;
            }

            // Stopped before the jump so the next Update does not advance past the chosen frame.
            timelineNode.isPlaying = false;

            return SetTimelineNodeFrame(timelineNode, frame, onlyOnChange);
        }

        public bool GotoAndStop(string frameLabel, string path = "", bool onlyOnChange = false)
        {
            return GotoAndStop(frameLabel, GetPathIDFromPath(path), onlyOnChange);
        }

        public bool GotoAndStop(string frameLabel, int pathID = ROOT_ID, bool onlyOnChange = false)
        {
            if (pathID == ROOT_ID)
            {
                pathID = rootPathID;
            }
            int frameLabelled = GetLabelledFrame(frameLabel, pathID);
            // GetLabelledFrame uses ROOT_ID (-1) to mean the label was not found, not the root.
            if (frameLabelled == ROOT_ID)
            {
                return false;
            }
            
            return GotoAndStop(frameLabelled, pathID, onlyOnChange);
        }

        public bool GotoAndPlay(int frame, string path = "", bool onlyOnChange = false)
        {
            return GotoAndPlay(frame, GetPathIDFromPath(path), onlyOnChange);
        }

        public bool GotoAndPlay(int frame, int pathID = ROOT_ID, bool onlyOnChange = false)
        {
            if (pathID == ROOT_ID)
            {
                pathID = rootPathID;
            }
            FlAnTimelineNode timelineNode = GetTimelineNodeByPathID(pathID);

            if (timelineNode == null)
            {
                return false;
            }

            // A one-frame timeline is left stopped, the same rule new nodes start with.
            timelineNode.isPlaying = timelineNode.totalFrames > 1;

            return SetTimelineNodeFrame(timelineNode, frame, onlyOnChange);
        }

        public bool GotoAndPlay(string frameLabel, string path = "", bool onlyOnChange = false)
        {
            return GotoAndPlay(frameLabel, GetPathIDFromPath(path), onlyOnChange);
        }

        public bool GotoAndPlay(string frameLabel, int pathID = ROOT_ID, bool onlyOnChange = false)
        {
            if (pathID == ROOT_ID)
            {
                    pathID = rootPathID;
            }
            int frameLabelled = GetLabelledFrame(frameLabel, pathID);
            if (frameLabelled != ROOT_ID)
            {
                return GotoAndPlay(frameLabelled, pathID, onlyOnChange);
            }
            return false;
        }

        public int GetCurrentFrame(string path = "")
        {
            return GetCurrentFrame(GetPathIDFromPath(path));
        }

        /// <summary>
        /// Returns ROOT_ID (-1) when no node is found, otherwise the node's 1-based current frame.
        /// </summary>
        public int GetCurrentFrame(int pathID = ROOT_ID)
        {
            if (pathID == ROOT_ID)
            {
                pathID = rootPathID;
            }
            FlAnTimelineNode timelineNode = GetTimelineNodeByPathID(pathID);

            if (timelineNode == null)
            {
                return ROOT_ID;
            }
            return timelineNode.currentFrame;
        }

        public int GetTotalFrames(string path = "")
        {
            return GetTotalFrames(GetPathIDFromPath(path));
        }

        /// <summary>
        /// Returns 0 when the path has no timeline node.
        /// </summary>
        public int GetTotalFrames(int pathID = ROOT_ID)
        {
            if (pathID == ROOT_ID)
            {
                pathID = rootPathID;
            }
            FlAnTimelineNode timelineNode = GetTimelineNodeByPathID(pathID);

            if (timelineNode == null)
            {
                return 0;
            }
            return timelineNode.totalFrames;
        }

        public int GetLabelledFrame(string label, string path = "")
        {
            return GetLabelledFrame(label, GetPathIDFromPath(path));
        }

        /// <summary>
        /// Scans the labels of the node's current library timeline in order and returns the frame
        /// of the first exact match, so with repeated labels the earliest entry wins; ROOT_ID means
        /// not found.
        /// </summary>
        public int GetLabelledFrame(string label, int pathID = ROOT_ID)
        {
            if (pathID == ROOT_ID)
            {
                pathID = rootPathID;
            }
            FlAnTimelineNode timelineNode = GetTimelineNodeByPathID(pathID);

            if (timelineNode == null)
            {
                return ROOT_ID;
            }

            FlAnTimeline timeline = _flAnClip.timelineLibrary[timelineNode.libraryID];

            if (timeline == null)
            {
                return ROOT_ID;
            }

            for (int i = 0, iLen = timeline.frameLabelsNames.Length; i < iLen; i++)
            {
                if (timeline.frameLabelsNames[i] == label)
                {
                    return timeline.frameLabelsFrames[i];
                }
            }
            return ROOT_ID;
        }

        public void SetVisible(bool visible, string path = "")
        {
            SetVisible(visible, GetPathIDFromPath(path));
        }
        
        /// <summary>
        /// Tries the timeline node first and falls back to an image node at the same ID; since at
        /// most one of them exists at a referenceable ID, at most one changes. Unknown IDs are
        /// ignored.
        /// </summary>
        public void SetVisible(bool visible, int pathID = ROOT_ID)
        {
            if (pathID == ROOT_ID)
            {
                    pathID = rootPathID;
            }
            FlAnTimelineNode timelineNode = GetTimelineNodeByPathID(pathID);

            if (timelineNode != null)
            {
                timelineNode.isVisible = visible;
            }
            else
            {
                FlAnImageNode imageNode = GetImageNodeByPathID(pathID);
                if (imageNode != null)
                {
                    imageNode.isVisible = visible;
                }
            }
        }

        public void SetColor(Color color, string path = "")
        {
            SetColor(color, GetPathIDFromPath(path));
        }
        public void SetColor(Color color, int pathID = ROOT_ID)
        {
            if (pathID == ROOT_ID)
            {
                    pathID = rootPathID;
            }
            FlAnTimelineNode timelineNode = GetTimelineNodeByPathID(pathID);

            if (timelineNode != null)
            {
                timelineNode.color = color;
                // bHasSetColor stays false for white, so setting white counts as clearing the
                // tint.
                timelineNode.bHasSetColor = color!=Color.white;
            }
            else
            {
                FlAnImageNode imageNode = GetImageNodeByPathID(pathID);
                if(imageNode != null)
                {     
                    imageNode.color = color;
                    imageNode.bHasSetColor = color!=Color.white;
                }
            }
        }
        
        /// <summary>
        /// Resets tint on every node now in either list.
        /// </summary>
        public void ClearColors()
        {
            for (FlAnTimelineNode node = _alltimelineNodes; node != null; node = node.next)
            {
                node.color = Color.white;
                node.bHasSetColor = false;
            }

            for (FlAnImageNode node = _allImageNodes; node != null; node = node.next)
            {
                node.color = Color.white;
                node.bHasSetColor = false;
            }
        }

        /// <summary>
        /// Makes every node now in either list visible.
        /// </summary>
        public void AllVisible()
        {
            for (FlAnTimelineNode node = _alltimelineNodes; node != null; node = node.next)
            {
                node.isVisible = true;
            }

            for (FlAnImageNode node = _allImageNodes; node != null; node = node.next)
            {
                node.isVisible = true;
            }
        }
        
        /// <summary>
        /// Applies only to timeline nodes that exist now; nodes created later keep whatever looping
        /// type they start with.
        /// </summary>
        public void AllLooping()
        {
            for (FlAnTimelineNode node = _alltimelineNodes; node != null; node = node.next)
            {
                    node.loopingType = LoopingType.Loop;
            }
        }
        
        public void SetLoopingType(LoopingType type, string path = "")
        {
            SetLoopingType(type, GetPathIDFromPath(path));
        }
        
        /// <summary>
        /// Does nothing when the path has no timeline node, image paths included.
        /// </summary>
        public void SetLoopingType(LoopingType type, int pathID = ROOT_ID)
        {
            if (pathID == ROOT_ID)
            {
                pathID = rootPathID;
            }
            FlAnTimelineNode timelineNode = GetTimelineNodeByPathID(pathID);

            if (timelineNode == null)
            {
                return;
            }

            timelineNode.loopingType = type;
        }
        
        public bool HasPath(string path)
        {
                return HasPath(GetPathIDFromPath(path));
        }
        
        /// <summary>
        /// Unlike the other int overloads, ROOT_ID is not mapped to the root here, so
        /// HasPath(ROOT_ID) returns false. True only when a node exists now in the referenceable
        /// display list, not merely when the name is known.
        /// </summary>
        public bool HasPath(int pathID)
        {
                FlAnTimelineNode timelineNode = GetTimelineNodeByPathID(pathID);
                if (timelineNode != null)
                {
                        return true;
                }
                
                FlAnImageNode imageNode = GetImageNodeByPathID(pathID);
                return imageNode != null;
        }
        
        #endregion

        /// <summary>
        /// Runs one tick in a fixed order: PreUpdate, time advance, tree rebuild from the root,
        /// sweep of unreached nodes, PostUpdate. The sweep depends on the rebuild having set
        /// isActive on every node it reached.
        /// </summary>
        public void Update()
        {
            if (PreUpdate != null)
            {
                PreUpdate.Invoke();
            }

            // Time.deltaTime is in seconds, while frame lengths are in milliseconds.
            float deltaMilliseconds = (Time.deltaTime * 1000.0f);
            _isDisplayListDirty = true;

            for (FlAnTimelineNode node = _alltimelineNodes; node != null; node = node.next)
            {
                if (!node.isPlaying)
                {
                    continue;
                }

                node.frameAccumulator += deltaMilliseconds;
                float frameLength = _frameLength;
                // A positive per-node frame length overrides the controller's frame rate.
                if (node.frameLength > 0f)
                {
                    frameLength = node.frameLength;
                }

                // At most one frame advances per tick and the rest stays in the accumulator: with
                // 33.33 ms frames, a 50 ms tick steps once and carries 16.67 ms; a 100 ms tick
                // steps once and carries 66.67 ms, which steps again on later ticks. The
                // comparison is strict, so exactly one frame length does not yet step.
                if (node.frameAccumulator > frameLength)
                {
                    node.frameAccumulator -= frameLength;
                    node.currentFrame++;
                    _isDisplayListDirty = true;

                    // Frames are 1-based, so passing totalFrames is the end: Loop restarts at 1
                    // and keeps playing, Reset goes to 1 and stops, None holds the last frame and
                    // stops.
                    if (node.currentFrame > node.totalFrames)
                    {
                        switch (node.loopingType)
                        {
                            case LoopingType.Loop:
                                node.currentFrame = 1;
                                break;
                            case LoopingType.Reset:
                                node.currentFrame = 1;
                                node.isPlaying = false;
                                break;
                            case LoopingType.None:
                                //Stay on the last frame
                                node.currentFrame = node.totalFrames;
                                node.isPlaying = false;
                                break;
                        }
                    }
                }
            }

            if (_flAnClip != null)
            {
                // Rebuilds the tree for the frames just reached, marking each visited node active
                // and creating nodes for newly shown layers.
                UpdateTimelineNode(_flAnClip.root.libraryID, _flAnClip.root.pathID, true);
            }

            // Sweep: nodes the rebuild did not reach are cleared from their slot and unlinked;
            // reached nodes get isActive reset so the next rebuild must mark them again.
            FlAnTimelineNode node1 = _alltimelineNodes;
            while (node1 != null)
            {
                if (!node1.isActive)
                {
                    // The maxRef and maxNonRef checks keep the index inside the array sizes; a
                    // slot is cleared only if it still holds this very node, since another node
                    // may now own that path ID.
                    if (node1.pathID <= _flAnClip.maxRef && _displayListTimelineReferenceable[node1.pathID] == node1)
                    {
                        _displayListTimelineReferenceable[node1.pathID] = null;
                        _displayListImageReferenceable[node1.pathID] = null;
                    }
                    else if (node1.pathID <= _flAnClip.maxNonRef && _displayListTimelineNonReferenceable[node1.pathID] == node1)
                    {
                        _displayListTimelineNonReferenceable[node1.pathID] = null;
                        _displayListImageNonReferenceable[node1.pathID] = null;
                    }

                    // next is read before disposal so the walk continues from the unlinked node's
                    // successor.
                    FlAnTimelineNode nextNode = node1.next;
                    DisposeTimelineNode(node1);
                    node1 = nextNode;
                }
                else
                {
                    node1.isActive = false;
                    node1 = node1.next;
                }
            }

            FlAnImageNode node2 = _allImageNodes;
            while (node2 != null)
            {
                if (!node2.isActive)
                {
                    // Only the referenceable image slot is checked, as UpdateImageNode only fills
                    // that array.
                    if (_displayListImageReferenceable[node2.pathID] == node2)
                    {
                        _displayListImageReferenceable[node2.pathID] = null;
                    }

                    FlAnImageNode nextNode = node2.next;
                    DisposeImageNode(node2);
                    node2 = nextNode;
                }
                else
                {
                    node2.isActive = false;
                    node2 = node2.next;
                }
            }

            if (PostUpdate != null)
            {
                PostUpdate.Invoke();
            }
        }

        public FlAnTimelineNode GetTimelineNode(string path, bool referenceable)
        {
            return GetTimelineNode(GetPathIDFromPath(path), referenceable);
        }

        public FlAnImageNode GetImageNode(string path, bool referenceable)
        {
            return GetImageNode(GetPathIDFromPath(path), referenceable);
        }

        /// <summary>
        /// Indexes the array directly with no range check, so it also reaches non-referenceable
        /// nodes; an ID outside the array, such as NO_ID from an unknown path, throws
        /// IndexOutOfRangeException.
        /// </summary>
        public FlAnTimelineNode GetTimelineNode(int pathID, bool referenceable)
        {
            if (referenceable)
            {
                return _displayListTimelineReferenceable[pathID];
            }
            return _displayListTimelineNonReferenceable[pathID];
        }

        public FlAnImageNode GetImageNode(int pathID, bool referenceable)
        {
            if (referenceable)
            {
                return _displayListImageReferenceable[pathID];
            }
            return _displayListImageNonReferenceable[pathID];
        }

        /// <summary>
        /// Returns false only when onlyOnChange is set and the node already shows that frame.
        /// Frames above totalFrames clamp to the last, and the accumulator is zeroed so the new
        /// frame gets a full length. The tree is rebuilt at once so children match before the next
        /// Update, but no sweep runs here, so nodes no longer reached stay listed until the next
        /// Update removes them.
        /// </summary>
        private bool SetTimelineNodeFrame(FlAnTimelineNode timelineNode, int frame, bool onlyOnChange = false)
        {
            if (!onlyOnChange || timelineNode.currentFrame != frame)
            {
                timelineNode.frameAccumulator = 0f;
                timelineNode.currentFrame = frame;
                if (timelineNode.currentFrame > timelineNode.totalFrames)
                {
                    timelineNode.currentFrame = timelineNode.totalFrames;
                }

                UpdateTimelineNode(_flAnClip.root.libraryID, _flAnClip.root.pathID, true);

                _isDisplayListDirty = true;

                return true;
            }
            return false;
        }

        /// <summary>
        /// Exact, case-sensitive lookup giving NO_ID for unknown names; a null path makes
        /// ContainsKey throw ArgumentNullException.
        /// </summary>
        public int GetPathIDFromPath(string path)
        {
            if (_pathNameToID.ContainsKey(path))
            {
                return _pathNameToID[path];
            }
            return NO_ID;
        }

        /// <summary>
        /// Only the referenceable list is searched, and IDs above maxRef are rejected, so
        /// non-referenceable paths cannot be reached through the public APIs.
        /// </summary>
        private FlAnTimelineNode GetTimelineNodeByPathID(int pathID)
        {
            if (pathID < 0)
            {
                return null;
            }
            if (pathID > _flAnClip.maxRef)
            {
                return null;
            }
            return _displayListTimelineReferenceable[pathID];
        }

        /// <summary>
        /// Same range rules as the timeline lookup: negative IDs and IDs above maxRef give null.
        /// </summary>
        private FlAnImageNode GetImageNodeByPathID(int pathID)
        {
            if (pathID < 0)
            {
                return null;
            }
            if (pathID > _flAnClip.maxRef)
            {
                return null;
            }
            return _displayListImageReferenceable[pathID];
        }

        /// <summary>
        /// Recursively makes sure a timeline node exists for this path ID and library entry, marks
        /// it active and descends into the layers of its current frame. Recursion depth follows the
        /// clip's nesting.
        /// </summary>
        private void UpdateTimelineNode(int timelineID, int pathID, bool referenceable)
        {
            FlAnTimelineNode timelineNode;
            FlAnTimelineNode component;
            FlAnTimeline timeline = _flAnClip.timelineLibrary[timelineID];

            if (referenceable)
            {
                timelineNode = _displayListTimelineReferenceable[pathID];
            }
            else
            {
                timelineNode = _displayListTimelineNonReferenceable[pathID];
            }

            if (timelineNode == null)
            {
                // A new node is pushed on the list head, plays only if it has more than one frame,
                // and takes the slot from any image node at the same path ID, copying its tint
                // (and for referenceable slots its visibility) before unlinking that image node.
                component = new FlAnTimelineNode();
                component.libraryID = timelineID;
                component.pathID = pathID;
                component.totalFrames = timeline.framesNum;
                component.isPlaying = component.totalFrames > 1;
                if (_alltimelineNodes != null)
                {
                    _alltimelineNodes.prev = component;
                    component.next = _alltimelineNodes;
                }
                _alltimelineNodes = component;

                if (referenceable)
                {
                    _displayListTimelineReferenceable[pathID] = component;
                    if (_displayListImageReferenceable[pathID] != null)
                    {
                        component.color = _displayListImageReferenceable[pathID].color;
                        component.isVisible = _displayListImageReferenceable[pathID].isVisible;
                    }
                    DisposeImageNode(_displayListImageReferenceable[pathID]);
                    _displayListImageReferenceable[pathID] = null;
                }
                else
                {
                    _displayListTimelineNonReferenceable[pathID] = component;
                    if (_displayListImageNonReferenceable[pathID] != null)
                    {
                        component.color = _displayListImageNonReferenceable[pathID].color;
                    }

                    DisposeImageNode(_displayListImageNonReferenceable[pathID]);
                    _displayListImageNonReferenceable[pathID] = null;
                }
            }
            else
            {
                component = timelineNode;
                // The same path now shows a different library timeline. Without a reset the frame
                // is wrapped into the new length: frame 25 with 10 new frames becomes 15, then 5.
                if (component.libraryID != timelineID)
                {
                    component.libraryID = timelineID;
                    component.totalFrames = timeline.framesNum;
                    component.isPlaying = component.totalFrames > 1;
                    if (shouldResetTimelineOnSwitch)
                    {
                        component.currentFrame = 1;
                    }
                    else
                    {
                        while (component.currentFrame > component.totalFrames)
                        {
                            component.currentFrame -= component.totalFrames;
                        }
                    }

                    
                }
            }
            // Marked active so the sweep in Update keeps it.
            component.isActive = true;

            // currentFrame is 1-based, so frame n sits at index n - 1; a null frame has no layers
            // to visit.
            FlAnFrame frame = timeline.frames[component.currentFrame - 1];
            if (frame != null)
            {
                for (int i = 0, iLen = frame.layersNum; i < iLen; i++)
                {
                    FlAnLayer layer = frame.layers[i];
                    if (layer.type == FlAnLayerType.IMAGE)
                    {
                        // Non-referenceable image layers are skipped, so they never get a node.
                        if (layer.referencable)
                        {
                            UpdateImageNode(layer.libraryID, layer.pathID);
                        }
                    }
                    else
                    {
                        UpdateTimelineNode(layer.libraryID, layer.pathID, layer.referencable);
                    }
                }
            }
        }

        /// <summary>
        /// Makes sure a referenceable image node exists at this path ID; a new one takes the slot
        /// from any timeline node there, copying its tint and visibility, and unlinks that timeline
        /// node.
        /// </summary>
        private void UpdateImageNode(int imageID, int pathID)
        {
            FlAnImageNode imageNode = _displayListImageReferenceable[pathID];
            if (imageNode == null)
            {
                // A new node starts active (the field's default), so the next sweep keeps it.
                FlAnImageNode component = new FlAnImageNode();
                component.libraryID = imageID;
                component.pathID = pathID;
                if (_allImageNodes != null)
                {
                    _allImageNodes.prev = component;
                    component.next = _allImageNodes;
                }

                _allImageNodes = component;
                _displayListImageReferenceable[pathID] = component;
                if (_displayListTimelineReferenceable[pathID] != null)
                {
                    component.color = _displayListTimelineReferenceable[pathID].color;
                    component.isVisible = _displayListTimelineReferenceable[pathID].isVisible;
                }


                DisposeTimelineNode(_displayListTimelineReferenceable[pathID]);
                _displayListTimelineReferenceable[pathID] = null;
            }
            else
            {
                // An existing node just takes the current library ID, so a changed image at the
                // same path reuses the node and keeps its tint and visibility.
                imageNode.libraryID = imageID;
                imageNode.isActive = true;
            }
        }

        /// <summary>
        /// Unlinks the node from the timeline list and moves the head if it was first; null is
        /// ignored so callers can pass empty slots. Clearing the array slot is left to the caller.
        /// </summary>
        private void DisposeTimelineNode(FlAnTimelineNode node)
        {
            if (node != null)
            {
                if (node.prev != null)
                {
                    node.prev.next = node.next;
                }
                if (node.next != null)
                {
                    node.next.prev = node.prev;
                }

                if (_alltimelineNodes == node)
                {
                    _alltimelineNodes = node.next;
                }
            }
        }

        /// <summary>
        /// Image-list counterpart of DisposeTimelineNode, with the same null handling.
        /// </summary>
        private void DisposeImageNode(FlAnImageNode node)
        {
            if (node != null)
            {
                if (node.prev != null)
                {
                    node.prev.next = node.next;
                }
                if (node.next != null)
                {
                    node.next.prev = node.prev;
                }

                if (_allImageNodes == node)
                {
                    _allImageNodes = node.next;
                }
            }
        }
    }
}
