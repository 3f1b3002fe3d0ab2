// The engine stand-in is one static world per process: tests run one after another (each starts with EngineHost.Reset()).
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
