using Xunit;

// The app keeps its state in statics (App.CurrentCharacter, the database connection, the private
// folder), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
