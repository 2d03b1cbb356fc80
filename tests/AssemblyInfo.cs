// Tests share static state (globals, language, Steam, the engine's scene), so they run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
