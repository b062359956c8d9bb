using Xunit;

// Tests run one at a time, as in every test project of the solution.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
