/*
 * Declares enums and delegate types for logging: activation kinds, configuration triggers, event
 * levels and the configuration event handlers.
 */
namespace Logger
{
    public enum KnownLogActivations
    {
        None,
        ApplicationInstance,
        Day
    }

    public enum LogWriterConfigurationTrigger
    {
        Once,
        Activation,
    }

    /// <summary>
    /// Each level has its own bit (1, 4, 8, 16, 32, 64, 128); 0 and 2 have no name.
    /// </summary>
    public enum LogEventLevel
    {
        Critical = 1,
        Error = 4,
        Normal = 8,
        Warning = 16,
        Information = 32,
        Verbose = 64,
        VeryVerbose = 128,
    }

    public delegate void ProcessConfigurationHandler(object sender, ProcessConfigurationArgs args);
    public delegate void ProcessConfigurationTagHandler(object sender, ProcessConfigurationTagArgs args);

}
