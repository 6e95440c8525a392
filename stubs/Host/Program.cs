// Stand-in of the Android host: starts the app, then reads commands line by line from standard
// input and prints the screen after each (see AppHost). End of input quits.
using IXLANO.GALTAZO.Scanner.Host;

var host = new AppHost();
Console.Write(host.Start());
string line;
while ((line = Console.ReadLine()) != null)
{
    Console.WriteLine("> " + line);
    Console.Write(host.Run(line));
}
