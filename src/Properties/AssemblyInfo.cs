using System.Runtime.CompilerServices;

// The tests reopen the database in each test's own folder through DataManager.Instance.
[assembly: InternalsVisibleTo("LoneWolf.Tests")]
