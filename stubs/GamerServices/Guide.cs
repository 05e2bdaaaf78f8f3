// Stand-in for XNA's Guide (Microsoft.Xna.Framework.GamerServices), which MonoGame does not have.
// The console's system UI is not rebuilt: the game answers as a trial (unpaid) unless a test sets
// SimulateTrialMode to false, sign-in and marketplace do nothing, a message box answers with its
// focus button, and text typed into the game window stands in for the on-screen keyboard.
using System;
using System.Collections.Generic;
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
        static AsyncCallback _keyboardCallback;
        static object _keyboardState;

        public static bool IsTrialMode { get { return SimulateTrialMode; } }

        /// <summary>True while the keyboard input stands open.</summary>
        public static bool IsVisible { get { return _keyboardCallback != null; } }

        internal static void attachWindow(GameWindow window)
        {
            if (_window != null)
                _window.TextInput -= onTextInput;
            _window = window;
            _window.TextInput += onTextInput;
        }

        public static IAsyncResult BeginShowMessageBox(PlayerIndex player, string title, string text,
            IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            IAsyncResult result = new StubAsyncResult(state, (int?)focusButton);
            if (callback != null)
                callback(result);
            return result;
        }

        public static int? EndShowMessageBox(IAsyncResult result)
        {
            return (int?)((StubAsyncResult)result).Value;
        }

        public static IAsyncResult BeginShowKeyboardInput(PlayerIndex player, string title, string description,
            string defaultText, AsyncCallback callback, object state)
        {
            if (IsVisible)
                throw new InvalidOperationException("The keyboard input is already open.");
            _prompt = title;
            _text = defaultText ?? string.Empty;
            _keyboardCallback = callback;
            _keyboardState = state;
            if (_window != null)
            {
                _windowTitle = _window.Title;
                showText();
            }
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

        static void showText()
        {
            _window.Title = _prompt + ": " + _text;
        }

        static void onTextInput(object sender, TextInputEventArgs e)
        {
            if (!IsVisible)
                return;
            if (e.Key == Keys.Enter)
                closeKeyboard(_text);
            else if (e.Key == Keys.Escape)
                closeKeyboard(null);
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

        static void closeKeyboard(string answer)
        {
            AsyncCallback callback = _keyboardCallback;
            IAsyncResult result = new StubAsyncResult(_keyboardState, answer);
            _keyboardCallback = null;
            _keyboardState = null;
            _window.Title = _windowTitle;
            if (callback != null)
                callback(result);
        }
    }
}
