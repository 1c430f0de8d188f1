// The start: loads Menu, then reads commands from standard input, one a line, and prints the screen
// after each: "click NAME [N]", "click" and "wait SECONDS" (see Host.Run).
using System;

Host host = new Host();
Console.Write(host.Screen());
string line;
while ((line = Console.ReadLine()) != null)
{
    Console.Write(host.Run(line));
}
