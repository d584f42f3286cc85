using Xunit;

// The tests share the machine's registry, the X display, the simulated devices' timing and the
// Mono thread pool: they run one collection at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
