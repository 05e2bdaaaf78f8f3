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
                QuickballGame game = null;
                try
                {
                    game = new QuickballGame();
                    game.Run();
                }
                catch (Exception e)
                {
                    // Any crash in the main game is shown by a separate error game. It runs before
                    // the failed game is disposed: disposing a game shuts SDL down and leaves its
                    // GL context for the next game's loop to delete, which crashes there.
                    using (ExceptionGame g = new ExceptionGame(e))
                        g.Run();
                }
                finally
                {
                    if (game != null)
                        game.Dispose();
                }
            }
        }
    }
}
