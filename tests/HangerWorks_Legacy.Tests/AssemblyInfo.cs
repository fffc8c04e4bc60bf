// The add-in keeps its state in statics, as Revit runs it on one thread: the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
