using Xunit;

// The tests share the current user's registry (the connection, modes and locks that the programs
// hand over there), so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
