using System;

namespace Quickball
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            // With a debugger attached, exceptions are left unhandled so the debugger breaks where
            // they are thrown.
            if (System.Diagnostics.Debugger.IsAttached)
            {
                using (var game = new QuickballGame())
                    game.Run();
            }
            else
            {
                try
                {
                    using (QuickballGame game = new QuickballGame())
                        game.Run();
                }
                catch (Exception e)
                {
                    // Any crash in the main game is shown by a separate error game, which is
                    // started only after the failed game has been disposed.
                    using (ExceptionGame g = new ExceptionGame(e))
                        g.Run();
                }
            }
        }
    }
}
