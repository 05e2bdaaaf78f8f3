using System;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework.Input;

namespace Quickball.Tests
{
    /// <summary>
    /// A gamepad for tests: an SDL virtual game controller attached in the game's own SDL, which
    /// the game then reads as pad one. Attach it once the game has started SDL.
    /// </summary>
    public sealed class VirtualPad
    {
        const string SDL = "libSDL2-2.0.so.0";
        const int SDL_JOYSTICK_TYPE_GAMECONTROLLER = 1;

        [DllImport(SDL)] static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);
        [DllImport(SDL)] static extern IntPtr SDL_JoystickOpen(int index);
        [DllImport(SDL)] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
        [DllImport(SDL)] static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);

        // SDL's game controller button order.
        static readonly Buttons[] ButtonOrder = { Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.Back,
            Buttons.BigButton, Buttons.Start, Buttons.LeftStick, Buttons.RightStick, Buttons.LeftShoulder,
            Buttons.RightShoulder, Buttons.DPadUp, Buttons.DPadDown, Buttons.DPadLeft, Buttons.DPadRight };

        readonly IntPtr _joystick;

        public VirtualPad()
        {
            int index = SDL_JoystickAttachVirtual(SDL_JOYSTICK_TYPE_GAMECONTROLLER, 6, ButtonOrder.Length, 0);
            _joystick = SDL_JoystickOpen(index);
            if (_joystick == IntPtr.Zero)
                throw new InvalidOperationException("The virtual pad could not be attached.");
        }

        public void Set(Buttons button, bool down)
        {
            SDL_JoystickSetVirtualButton(_joystick, Array.IndexOf(ButtonOrder, button), (byte)(down ? 1 : 0));
        }

        /// <summary>Left stick, -1..1 each way; y -1 is up.</summary>
        public void LeftStick(float x, float y)
        {
            SDL_JoystickSetVirtualAxis(_joystick, 0, (short)(x * 32767));
            SDL_JoystickSetVirtualAxis(_joystick, 1, (short)(y * 32767));
        }
    }
}
