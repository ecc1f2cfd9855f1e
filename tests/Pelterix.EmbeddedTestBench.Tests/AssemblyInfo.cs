using Xunit;

// The core keeps its providers in the process-wide ServiceLocator and the plugins' serial ports are shared,
// so the test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
