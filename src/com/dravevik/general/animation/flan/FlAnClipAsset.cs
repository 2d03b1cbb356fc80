/*
 * Wraps one animation clip in a ScriptableObject so Unity can store it as an asset.
 */
using UnityEngine;

namespace com.dravevik.general.animation.flan
{
    public class FlAnClipAsset : ScriptableObject
    {
        public data.FlAnClip flAnClip;
    }
}
