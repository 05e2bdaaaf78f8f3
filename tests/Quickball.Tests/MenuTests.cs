using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
using Quickball.Menus;
using Xunit;

namespace Quickball.Tests
{
    public class MenuTests
    {
        [Fact]
        public void TheGameStartsThroughTheSplashAndStartScreenToTheMainMenu()
        {
            using (GameDriver d = new GameDriver())
            {
                d.Run(Script);
            }
        }

        static IEnumerable<Wait> Script(GameDriver d)
        {
            yield return Wait.Seconds(1);
            yield return d.Press(Buttons.A);
            yield return Wait.Until(() => d.Top is QuickballStartScreen, 10, "the start screen");
            yield return Wait.Seconds(1);
            yield return d.Press(Buttons.A);
            yield return Wait.Until(() => d.Top is MainMenu, 10, "the main menu");
        }
    }
}
