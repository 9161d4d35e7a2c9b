// The start: boots the stand-in device with the app (flags as in DESIGN.md), prints the first screen,
// then runs the device command on each line of standard input and prints the screen after it.
using System;
using StandIn;

var device = new Device(typeof(Valledex.MainActivity).Assembly, args);
Console.WriteLine(device.Start());
string line;
while ((line = Console.ReadLine()?.Trim()) != null && line != "quit")
{
    try
    {
        Console.WriteLine(line == "" ? "" : device.Run(line));
    }
    catch (Exception ex)
    {
        Console.WriteLine("error " + ex.Message);
    }
}
