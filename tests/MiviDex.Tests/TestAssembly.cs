// The program keeps its data folder and service state in statics (ConfigUtils and friends), so the
// test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
