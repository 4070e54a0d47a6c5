using Xunit;

// The program keeps one church database connection (PrineZoDatabase.Instance) and one signed-in
// user for the whole process, and many tests point them at their own scratch database, so the test
// classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
