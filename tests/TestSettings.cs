using Xunit;

// The tests share the host's static service registry and Windows Forms state: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
