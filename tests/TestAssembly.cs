// The areas share process-wide state (WinForms' open forms, the clipboard, the registry, singletons):
// their tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
