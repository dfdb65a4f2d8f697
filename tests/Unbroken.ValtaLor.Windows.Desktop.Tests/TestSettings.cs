// The tests share static state of the program (NamingHelper.RootFolder, LocalDb, Root.DataManager): run them one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
