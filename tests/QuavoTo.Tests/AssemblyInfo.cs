using Xunit;

// The Unity stand-in keeps one scene graph and one clock per process: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
