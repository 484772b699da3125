using System;
using BrimerelFisher.UXLibrary.Common.Logging;
using BrimerelFisher.Xcalibur.AcquireX.Parts.Helpers;

namespace BrimerelFisher.Xcalibur.AcquireX.Example;

/// <summary>
/// Opens the experiment file named by the first argument, prints it in the latest schema and, when a
/// second path is given, writes the upgraded experiment there.
/// </summary>
internal static class Program
{
    private class ConsoleLogger : ILogger
    {
        public void LogError(string message)
        {
            Console.Error.WriteLine(message);
        }
    }

    private static int Main(string[] args)
    {
        if (args.Length < 1)
        {
            Console.Error.WriteLine("usage: example <experiment file> [<file to write the upgraded experiment to>]");
            return 1;
        }

        var helper = new XsldHelper(new ConsoleLogger());
        Console.WriteLine(helper.OpenFileToLatestSchemaString(args[0]));

        if (args.Length > 1)
        {
            helper.Persist(helper.OpenFileToLatestSchema(args[0]), args[1], false);
            Console.WriteLine($"written to {args[1]}");
        }

        return 0;
    }
}
