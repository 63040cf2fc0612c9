// The device: starts the app on the Android stand-in and reads commands, one a line, from standard input.
using System;
using System.IO;

namespace Norritor.PPM.Device
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string data = Path.Combine(Directory.GetCurrentDirectory(), "device-data");
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--data" && i + 1 < args.Length) { data = args[++i]; }
            }
            var device = new DeviceCommands(data);
            device.Start();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim() == "quit") { break; }
                var output = device.Execute(line);
                if (output.Length > 0) { Console.WriteLine(output); }
                Console.Out.Flush();
            }
            return 0;
        }
    }
}
