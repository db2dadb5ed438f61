// The start: a console program doing the Unity player's part (see README).
using System;

public static class Program
{
    public static int Main(string[] args)
    {
        return 0;
    }
}
