using Xunit;

// libgdiplus text drawing under Mono is not thread-safe: run the tests one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
