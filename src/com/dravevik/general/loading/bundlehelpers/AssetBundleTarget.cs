namespace com.dravevik.general.loading.bundlehelpers
{
    /// <summary>
    /// The platform whose built bundles are read; each has its own folder under
    /// StreamingAssets/AssetBundles.
    /// </summary>
    public enum AssetBundleTarget
    {
        IOS,
        ANDROID,
        WIN,
        OSX,
        TVOS,
        SWITCH,
        PS4,
        XBO
    }
}
