using Xunit;

// The phone stand-in holds one device root and one running app at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
