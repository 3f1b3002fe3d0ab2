// The start: plays the engine player's part (written by issue [Q]).
public static class Program
{
    public static int Main(string[] args)
    {
        return 0;
    }
}
