/*
 * Appends one line, built from two non-empty command-line values, to the hosts file under the
 * Windows system folder, and returns 0 on success or 1 for wrong arguments or any failed write.
 */
using System;
using System.IO;

class Program
{
    static int Main(string[] args)
    {
        var filePath = Path.Combine(Environment.SystemDirectory, "drivers\\etc\\hosts");

        if (args.Length != 2 || String.IsNullOrEmpty(args[0]) || String.IsNullOrEmpty(args[1]))
        {
            return 1; // invalid args
        }

        try
        {
            string mapFromAddress = args[0];
            string mapToAddress = args[1];

            // Two leading spaces come first, then the values in order: "a" and "b" give "  a b".
            var line = "  " + mapFromAddress + " " + mapToAddress;

            File.AppendAllText(filePath, line + Environment.NewLine);

            return 0;
        }
        catch (Exception)
        {
            return 1;
        }
    }
}
