// Stand-in for XNA's Guide (Microsoft.Xna.Framework.GamerServices), which MonoGame does not have.
// The console's system UI is not rebuilt: the game answers as a trial (unpaid) unless a test sets
// SimulateTrialMode to false, sign-in and marketplace do nothing, and text typed into the game window
// stands in for the on-screen keyboard and answers the message box (shown in the window title).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Stubs;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum MessageBoxIcon
    {
        Error
    }

    public static class Guide
    {
        /// <summary>Only a test sets this to false; the game itself never does.</summary>
        public static bool SimulateTrialMode = true;

        static GameWindow _window;
        static string _windowTitle;
        static string _prompt;
        static string _text;
        static bool _open;
        static AsyncCallback _callback;
        static object _state;
        /// <summary>The open message box's button count; 0 while the keyboard input is open.</summary>
        static int _boxButtons;
        static int _boxFocus;

        public static bool IsTrialMode { get { return SimulateTrialMode; } }

        /// <summary>True while the keyboard input or a message box stands open.</summary>
        public static bool IsVisible { get { return _open; } }

        /// <summary>
        /// Listens to the window of the game that runs now (MonoGame's internal Game.Instance, the
        /// newest game): XNA's guide belongs to no window, and the crash screen runs with the
        /// component of the game that failed.
        /// </summary>
        static void attachWindow()
        {
            Game game = (Game)typeof(Game).GetProperty("Instance", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            if (game == null || game.Window == _window)
                return;
            if (_window != null)
                _window.TextInput -= onTextInput;
            _window = game.Window;
            _window.TextInput += onTextInput;
        }

        /// <summary>Opens the box: a button's number typed picks it (1 is the first), Enter the focus button, Escape none.</summary>
        public static IAsyncResult BeginShowMessageBox(PlayerIndex player, string title, string text,
            IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            open(callback, state);
            _boxButtons = buttons.Count();
            _boxFocus = focusButton;
            _window.Title = title + ": " + text + " " + string.Join(" ", buttons.Select((b, i) => "[" + (i + 1) + "] " + b));
            return new StubAsyncResult(state, null);
        }

        public static int? EndShowMessageBox(IAsyncResult result)
        {
            return (int?)((StubAsyncResult)result).Value;
        }

        public static IAsyncResult BeginShowKeyboardInput(PlayerIndex player, string title, string description,
            string defaultText, AsyncCallback callback, object state)
        {
            open(callback, state);
            _boxButtons = 0;
            _prompt = title;
            _text = defaultText ?? string.Empty;
            showText();
            return new StubAsyncResult(state, null);
        }

        public static string EndShowKeyboardInput(IAsyncResult result)
        {
            return (string)((StubAsyncResult)result).Value;
        }

        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
        }

        public static void ShowMarketplace(PlayerIndex player)
        {
        }

        static void open(AsyncCallback callback, object state)
        {
            if (_open)
                throw new InvalidOperationException("The guide is already open.");
            attachWindow();
            _open = true;
            _callback = callback;
            _state = state;
            _windowTitle = _window.Title;
        }

        static void showText()
        {
            _window.Title = _prompt + ": " + _text;
        }

        static void onTextInput(object sender, TextInputEventArgs e)
        {
            if (!_open)
                return;
            if (_boxButtons > 0)
            {
                int button = e.Character - '1';
                if (e.Key == Keys.Enter)
                    close((int?)_boxFocus);
                else if (e.Key == Keys.Escape)
                    close(null);
                else if (button >= 0 && button < _boxButtons)
                    close((int?)button);
            }
            else if (e.Key == Keys.Enter)
                close(_text);
            else if (e.Key == Keys.Escape)
                close(null);
            else if (e.Key == Keys.Back)
            {
                if (_text.Length > 0)
                    _text = _text.Substring(0, _text.Length - 1);
                showText();
            }
            else if (!char.IsControl(e.Character))
            {
                _text += e.Character;
                showText();
            }
        }

        static void close(object answer)
        {
            AsyncCallback callback = _callback;
            IAsyncResult result = new StubAsyncResult(_state, answer);
            _open = false;
            _callback = null;
            _state = null;
            _window.Title = _windowTitle;
            if (callback != null)
                callback(result);
        }
    }
}
