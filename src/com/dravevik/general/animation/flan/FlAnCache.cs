/*
 * Holds animation clips and their sprite arrays in two static dictionaries keyed by the same
 * location string, shared by every caller for the life of the process. AddToCache fills them
 * through a promise chain. First the clip is read from the binary at the location plus "Clip" and
 * stored, then the resource at the location plus "Sprites" is loaded and its sprites are stored.
 * The getters answer null for a location not yet stored, so a caller should wait for the returned
 * promise before reading.
 */
using System.Collections.Generic;
using com.dravevik.general.loading;
using com.dravevik.general.promises;
using UnityEngine;

namespace com.dravevik.general.animation.flan
{
    public class FlAnCache
    {
        private static readonly Dictionary<string, data.FlAnClip> FlAnClipCache =
            new Dictionary<string, data.FlAnClip>();

        private static readonly Dictionary<string, Sprite[]> FlAnSpriteCache =
            new Dictionary<string, Sprite[]>();

        /// <summary>
        /// Returns null, not a promise, when a clip for this location is already cached; only the
        /// clip dictionary is checked. For "Anims/Hero" it reads "Anims/HeroClip" and then loads
        /// "Anims/HeroSprites".
        /// </summary>
        public static IPromise<object> AddToCache(string flAnLocation)
        {
            if (!FlAnClipCache.ContainsKey(flAnLocation))
            {
                return FlAnFormat.GetFromFlAnBinary(flAnLocation + "Clip").ThenDo(delegate(data.FlAnClip o)
                {
                    CacheClip(flAnLocation, o);
                }).Then(delegate(data.FlAnClip o)
                {
                    return LoadingManager.LoadResources(
                        new string[] {flAnLocation + "Sprites"});
                }).ThenDo(delegate(object o)
                {
                    // Takes the first loaded resource, which must be a GameObject carrying an
                    // ObjectCache, and stores its Sprite entries; the clip was cached in the
                    // earlier step.
                    CacheSprites(flAnLocation, (((o as LoadedCollection).resources[0]).resource as GameObject)
                        .GetComponent<ObjectCache>().GetCacheAs<Sprite>());
                });
            }

            return null;
        }

        private static void CacheClip(string flAnLocation, data.FlAnClip clip)
        {
            FlAnClipCache[flAnLocation] = clip;
        }

        private static void CacheSprites(string flAnLocation, Sprite[] sprites)
        {
            FlAnSpriteCache[flAnLocation] = sprites;
        }

        /// <summary>
        /// Only the clip entry is removed, so the next AddToCache loads again while
        /// GetCachedFlAnSprites still returns the old array.
        /// </summary>
        public static void RemoveFromCache(string flAnLocation)
        {
            FlAnClipCache.Remove(flAnLocation);
        }

        public static data.FlAnClip GetCachedFlAnClip(string flAnLocation)
        {
            if (!FlAnClipCache.ContainsKey(flAnLocation))
                return null;
            return FlAnClipCache[flAnLocation];
        }

        public static Sprite[] GetCachedFlAnSprites(string flAnLocation)
        {
            if (!FlAnSpriteCache.ContainsKey(flAnLocation))
                return null;
            return FlAnSpriteCache[flAnLocation];
        }
    }
}
