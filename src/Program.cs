namespace YCOM
{
#if WINDOWS || XBOX
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            // "--arcade" starts the arcade edition.
            Engine.ARCADE = args.Length > 0 && args[0] == "--arcade";
            using (Engine game = new Engine())
            {
                game.Run();
            }
        }
    }
#endif
}
