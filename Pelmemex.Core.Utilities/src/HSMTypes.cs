/*
 * Small types the hierarchical state machine is built from: the signal objects (compared by
 * reference, one set per machine), the handler delegates, SafeThread, which runs a body on a
 * background thread of its own and logs any exception instead of letting it end the process, and
 * ErrorCodeException with its category.
 */
using System;
using System.Threading;

namespace Pelmemex.Core.Utilities
{
    public class HSMSignal
    {
        public HSMSignal(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// A state handler or a condition: returns true when the event is handled or the condition met.
    /// </summary>
    public delegate bool HSMEventHandler(HSMEvent eventObject);

    public delegate void HSMRunHandler(HSMEvent eventObject);

    /// <summary>
    /// previousState is null when the machine enters its first state.
    /// </summary>
    public delegate void HSMStateChanged(HSMState previousState, HSMState currentState);

    public class SafeThread
    {
        readonly Thread thread;

        public SafeThread(Action body)
        {
            thread = new Thread(() =>
            {
                try
                {
                    body();
                }
                catch (Exception ex)
                {
                    try { Logging.Log(ex, LoggerCategory.Error); } catch { }
                }
            });
            thread.IsBackground = true;
        }

        public void Start()
        {
            thread.Start();
        }
    }

    public enum ErrorCodeCategory
    {
        INFORMATIONAL
    }

    public class ErrorCodeException : Exception
    {
        public ErrorCodeException(Func<string> message, string details, ErrorCodeCategory category)
            : base(message())
        {
            Details = details;
            Category = category;
        }

        public string Details { get; private set; }

        public ErrorCodeCategory Category { get; private set; }
    }
}
