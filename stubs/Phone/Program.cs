// Stand-in for the phone: taps the app's icon, then takes one action a line from standard input and
// prints the screen after each.
var phone = Android.Phone.Launch(typeof(Solsavex.MainApplication).Assembly);
Console.WriteLine(phone.Screen());
while (Console.ReadLine() is { } line)
{
    if (line.Trim().Length == 0)
        continue;
    Console.WriteLine($"> {line}");
    if (phone.Do(line.Trim()) is { } refused)
        Console.WriteLine(refused);
    Console.WriteLine(phone.Screen());
}
