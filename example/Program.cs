// The start: the catalogue at VOXEL_SERVER, the Loading scene, then commands from standard input, one a line.
using System;

public static class Program
{
    public static void Main()
    {
        Host.realTime = true;
        Host.Start(Environment.GetEnvironmentVariable("VOXEL_SERVER") is string s && s != "" ? s : "http://127.0.0.1:8085");
        string line, result;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            if ((result = Host.Do(line)) == null)
            {
                break;
            }
            Console.Write(result == "" ? "" : result + "\n");
        }
    }
}
