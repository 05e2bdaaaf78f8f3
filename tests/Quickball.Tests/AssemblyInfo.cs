using Xunit;

// The game tests share one process-wide window, pad and HOME: run one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
