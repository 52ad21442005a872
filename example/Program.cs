using System;

// The start: loads the logo scene, then runs typed commands from standard input until quit.
public static class Program
{
    public static void Main()
    {
        Host.Start();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (!Host.Execute(line, Console.Out)) break;
        }
    }
}
