using Xunit;

// The app and the Unity stand-in keep static state (singletons, the frame loop), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
