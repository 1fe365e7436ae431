using System;
using System.Collections.Generic;
using System.IO;
using Logger;
using Xunit;

namespace Pelmemex.Tests.Common
{
    // Common keeps static state (PlateReader lists, Log.ActiveLog, RegistryAccess.ApplicationKey, the clipboard):
    // its tests run alone, one after another.
    [CollectionDefinition("Common.Sequential", DisableParallelization = true)]
    public class CommonSequentialCollection { }

    public sealed class CommonTempDir : IDisposable
    {
        public readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "pmx-common-" + Guid.NewGuid().ToString("N"));
        public CommonTempDir() { Directory.CreateDirectory(Path); }
        public string File(string name, string content = null)
        {
            string p = System.IO.Path.Combine(Path, name);
            if (content != null) System.IO.File.WriteAllText(p, content);
            return p;
        }
        public void Dispose() { try { Directory.Delete(Path, true); } catch { } }
    }

    // The plainest writer a configuration can name: it keeps what it receives.
    public class CommonTestLogWriter : LogWriter
    {
        public static readonly List<string> Lines = new List<string>();
        public override void Write(LogEvent logEvent) { lock (Lines) Lines.Add(logEvent.Level + ":" + logEvent.Name + (logEvent.Contexts.Count > 0 ? "@" + logEvent.Contexts[0].Name : "")); }
        public override void Write(LogHeader header) { lock (Lines) Lines.Add("header:" + header.Name); }
    }
}
